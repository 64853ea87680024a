using System;
using System.Collections.Concurrent;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Site.Tests
{
    /// <summary>
    /// Things several tests share within one run against one database. The unlicensed site allows 20 users
    /// (the 21st still passes) and one storage device, so tests reuse these instead of making their own.
    /// </summary>
    public static class Fixture
    {
        public const string Password = "secret1";
        private static readonly ConcurrentDictionary<string, bool> Members = new ConcurrentDictionary<string, bool>();

        /// <summary>Registers the member once (through JoinIn/JoinIned) and returns a browser signed in as him.</summary>
        public static Browser Member(string Username)
        {
            Members.GetOrAdd(Username, name =>
            {
                Browser Guest = new Browser();
                string Form = Guest.Get("Main/Member/JoinIn.aspx");
                string Result = Guest.Post("Main/Member/JoinIned.aspx", ("Username", name), ("Password", Password), ("Sex", "1"),
                    ("Email", name + "@localhost"), ("VerityId", Browser.VerityId(Form)));
                Assert.True(Result.Contains("注册成功") || Result.Contains("已被使用"), Result);
                return true;
            });
            Browser Member = new Browser();
            Member.SignIn(Username, Password);
            return Member;
        }

        private static int Storage;

        /// <summary>
        /// The one storage device of the run: the administrator adds it once, on a folder under SITE_RUN (or the temp
        /// folder), through Main/System/Storage/Add.aspx; a device already there is reused.
        /// </summary>
        public static int StorageId()
        {
            lock (Members)
            {
                if (Storage > 0) return Storage;
                Browser Admin = Browser.Admin();
                string Summary = Admin.Get("Main/System/Storage/Default.aspx");
                if (!Summary.Contains("<tr data-id="))
                {
                    string Path = System.IO.Path.Combine(Environment.GetEnvironmentVariable("SITE_RUN") ?? System.IO.Path.GetTempPath(), Browser.Unique("storage"));
                    Directory.CreateDirectory(Path);
                    string Form = Admin.Get("Main/System/Storage/Add.aspx");
                    Summary = Admin.Post("Main/System/Storage/Add.aspx", ("Name", Browser.Unique("存储")), ("Remark", ""), ("Path", Path),
                        ("Capacity", "1024"), ("VerityId", Browser.VerityId(Form)));
                    Assert.Contains("成功", Summary);
                }
                return Storage = int.Parse(Regex.Match(Summary, "<tr data-id=\"(\\d+)\">").Groups[1].Value);
            }
        }

        /// <summary>The id of the folder (Type 2) or file (3) of that name in one place, from the file manager's list.</summary>
        public static int Find(Browser Who, int StorageId, int FolderId, string Name, int Type)
        {
            string List = Who.Get($"Main/Handler/ResourceList.ashx?StorageId={StorageId}&FolderId={FolderId}&Thumb=false&PageSize=1000");
            Match Row = Regex.Match(List, $"data-id=\"{StorageId}_(\\d+)\" data-type=\"{Type}\">[^\\n]*?>{Regex.Escape(Name)}</a>");
            Assert.True(Row.Success, List);
            return int.Parse(Row.Groups[1].Value);
        }

        /// <summary>Creates a folder through Main/Dialog/FolderCreate.aspx and returns its FolderId.</summary>
        public static int Folder(Browser Who, int StorageId, int ParentId, string Name)
        {
            string Form = Who.Get($"Main/Dialog/FolderCreate.aspx?StorageId={StorageId}&FolderId={ParentId}");
            string Result = Who.Post("Main/Dialog/FolderCreate.aspx", ("StorageId", StorageId.ToString()), ("FolderId", ParentId.ToString()),
                ("Name", Name), ("Remark", ""), ("VerityId", Browser.VerityId(Form)));
            Assert.Contains("data-result=\"true\"", Result);
            return Find(Who, StorageId, ParentId, Name, 2);
        }

        /// <summary>Posts one file to Main/Dialog/FileUpload.aspx and returns the dialog's result page.</summary>
        public static string UploadPage(Browser Who, int StorageId, int FolderId, string Name, byte[] Data)
        {
            string Form = Who.Get($"Main/Dialog/FileUpload.aspx?StorageId={StorageId}&FolderId={FolderId}");
            return Who.Upload("Main/Dialog/FileUpload.aspx", new[] { ("StorageId", StorageId.ToString()), ("FolderId", FolderId.ToString()),
                ("VerityId", Browser.VerityId(Form)) }, ("File", Name, Data));
        }

        /// <summary>Uploads one file through Main/Dialog/FileUpload.aspx and returns its FileId.</summary>
        public static int Upload(Browser Who, int StorageId, int FolderId, string Name, byte[] Data)
        {
            string Result = UploadPage(Who, StorageId, FolderId, Name, Data);
            Assert.Contains("data-result=\"true\"", Result);
            return Find(Who, StorageId, FolderId, Name, 3);
        }
    }
}
