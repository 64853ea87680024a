/*
 * Signs in as the administrator and drives the storage pages, the file browser and its handlers
 * over HTTP, then checks the returned HTML or bytes. Most tests share one folder from Files, which
 * is built on first use and holds a JPEG and a text file with the same unique base name. Tests
 * read that folder or add to it, and fmDuplicateName depends on the text file already being there.
 * In these requests, ResourceType 3 marks a file.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>Storage devices and the file manager and their rules.</summary>
    public class BroswerTests
    {
        // A 40×30 red JPEG.
        private static readonly byte[] Jpeg = Convert.FromBase64String("/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAAMCAgICAgMCAgIDAwMDBAYEBAQEBAgGBgUGCQgKCgkICQkKDA8MCgsOCwkJDRENDg8QEBEQCgwSExIQEw8QEBD/2wBDAQMDAwQDBAgEBAgQCwkLEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBAQEBD/wAARCAAeACgDAREAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAj/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFgEBAQEAAAAAAAAAAAAAAAAAAAcJ/8QAFBEBAAAAAAAAAAAAAAAAAAAAAP/aAAwDAQACEQMRAD8AnRDGqYAAAAAAAAAAAAAAAAAAD//Z");
        /// <summary>
        /// The text has multi-byte UTF-8 characters, so the byte-for-byte comparison in
        /// fmOpenDownload checks that they come back unchanged.
        /// </summary>
        private static readonly byte[] Text = Encoding.UTF8.GetBytes("hello 文件管理");

        /// <summary>A folder of the administrator's holding a JPEG and a text file, made once per run.</summary>
        private static readonly Lazy<(Browser Admin, int Storage, int Folder, string Name, int JpegId, int TextId)> Files = new Lazy<(Browser, int, int, string, int, int)>(() =>
        {
            Browser Admin = Browser.Admin();
            // Parent 0 puts the folder at the storage root, and its unique name gives each run a
            // folder of its own.
            int Storage = Fixture.StorageId(), Folder = Fixture.Folder(Admin, Storage, 0, Browser.Unique("fm"));
            string Name = Browser.Unique("fm");
            // Both uploads reuse Name. The keyword search in fmSearch can then reach the JPEG, and
            // fmDuplicateName can try Name.txt again.
            return (Admin, Storage, Folder, Name, Fixture.Upload(Admin, Storage, Folder, Name + ".jpg", Jpeg), Fixture.Upload(Admin, Storage, Folder, Name + ".txt", Text));
        });

        [Fact]
        public void fmStorageAddEdit()
        {
            int Storage = Fixture.StorageId();
            Browser Admin = Browser.Admin();
            Admin.Get($"Main/System/Storage/Detail.aspx?StorageId={Storage}");
            string Form = Admin.Get($"Main/System/Storage/Edit.aspx?StorageId={Storage}");
            // Reads the current value of a form input, so the post resends name, path and capacity
            // unchanged and only the remark differs.
            string Value(string Field) => Regex.Match(Form, $"name=\"{Field}\" value=\"([^\"]*)\"").Groups[1].Value;
            string Summary = Admin.Post($"Main/System/Storage/Edit.aspx?StorageId={Storage}", ("StorageId", Storage.ToString()), ("Name", Value("Name")),
                ("Path", Value("Path")), ("Capacity", Value("Capacity")), ("Remark", "fm"), ("VerityId", Browser.VerityId(Form)));
            // The success message includes the device's existing name, which was read back from
            // the form.
            Assert.Contains($"修改存储设备信息（{Value("Name")}）成功", Summary);
            Assert.Contains("<td>fm</td>", Summary);
        }

        [Fact]
        public void fmBrowse()
        {
            var f = Files.Value;
            string Page = f.Admin.Get($"Main/Broswer/Default.aspx?StorageId={f.Storage}&FolderId={f.Folder}");
            Browser.Clean(Page);
            // The link appears HTML-encoded in the page, hence "&amp;" between the query
            // parameters.
            Assert.Contains($"Default.aspx?StorageId={f.Storage}&amp;FolderId={f.Folder}", Page);
            // Items are keyed as storage id and resource id joined by an underscore.
            Assert.Contains($"data-id=\"{f.Storage}_{f.TextId}\"", Page);
            string List = f.Admin.Get($"Main/Handler/ResourceList.ashx?StorageId={f.Storage}&FolderId={f.Folder}&Thumb=false&PageId=1&PageSize=1");
            // The request asks for a page size of 1 but expects 2 in the Repaint call; Files put
            // two files in this folder.
            Assert.Contains("__LISTVIEW.Repaint(2)", List);
        }

        [Fact]
        public void fmSearch()
        {
            var f = Files.Value;
            // Searches by keyword alone, with no storage or folder, and expects the JPEG among the
            // results.
            string Page = f.Admin.Get("Main/Broswer/Default.aspx?Keyword=" + f.Name);
            Assert.Contains("搜索关键词", Page);
            Assert.Contains($"data-id=\"{f.Storage}_{f.JpegId}\"", Page);
            string List = f.Admin.Get("Main/Handler/ResourceList.ashx?Keyword=" + Uri.EscapeDataString(f.Name + "<b>"));
            // The keyword is echoed back HTML-encoded and never raw, so markup in a search term is
            // shown as text.
            Assert.Contains(f.Name + "&lt;b&gt;", List);
            Assert.DoesNotContain(f.Name + "<b>", List);
        }

        [Fact]
        public void fmFolderCreate()
        {
            var f = Files.Value;
            // Creates a subfolder inside the shared folder, so the shared folder's listing must
            // then link to the new folder's id.
            int Folder = Fixture.Folder(f.Admin, f.Storage, f.Folder, Browser.Unique("fm"));
            Assert.Contains($"FolderId={Folder}", f.Admin.Get($"Main/Broswer/Default.aspx?StorageId={f.Storage}&FolderId={f.Folder}"));
            // The folder name ends in markup, and the dialog form is fetched first to obtain its
            // VerityId.
            string Name = Browser.Unique("fm") + "<b>", Form = f.Admin.Get($"Main/Dialog/FolderCreate.aspx?StorageId={f.Storage}&FolderId={f.Folder}");
            f.Admin.Post("Main/Dialog/FolderCreate.aspx", ("StorageId", f.Storage.ToString()), ("FolderId", f.Folder.ToString()), ("Name", Name), ("Remark", ""), ("VerityId", Browser.VerityId(Form)));
            string List = f.Admin.Get($"Main/Handler/ResourceList.ashx?StorageId={f.Storage}&FolderId={f.Folder}&Thumb=false&PageSize=1000");
            Assert.Contains(WebUtility.HtmlEncode(Name), List);
            // The listing must hold only the encoded form of the name.
            Assert.DoesNotContain(Name, List);
        }

        [Fact]
        public void fmUpload()
        {
            var f = Files.Value;
            string List = f.Admin.Get($"Main/Handler/ResourceList.ashx?StorageId={f.Storage}&FolderId={f.Folder}&Thumb=false");
            // The match must stay on one line, so the thumbnail path has to sit in the JPEG's own
            // item line.
            Assert.Matches($"data-id=\"{f.Storage}_{f.JpegId}\"[^\\n]*Data/Thumb/th_", List);
            Assert.Contains(f.Name + ".txt", List);
        }

        [Fact]
        public void fmOpenDownload()
        {
            var f = Files.Value;
            // Both the reader and the download handler must return exactly the uploaded bytes.
            Assert.Equal(Text, f.Admin.GetBytes($"Main/Handler/Reader.ashx?FP/{f.TextId}/file.txt"));
            Assert.Equal(Jpeg, f.Admin.GetBytes($"Main/Handler/Download.ashx?ResourcesId={f.JpegId}&ResourcesType=3"));
        }

        [Fact]
        public void fmDetails()
        {
            var f = Files.Value;
            Assert.Contains(f.Name + ".jpg", f.Admin.Get($"Main/Dialog/ResourceDetail.aspx?ResourceId={f.JpegId}&ResourceType=3"));
            // The width 40 shown in the tag dialog comes from the JPEG's own header.
            Assert.Matches("宽度</th><td>40<", f.Admin.Get($"Main/Dialog/ResourceTag.aspx?ResourceId={f.JpegId}&ResourceType=3"));
            Assert.Contains("上传文件（" + f.Name + ".jpg）", f.Admin.Get($"Main/Dialog/ResourceLog.aspx?ResourceId={f.JpegId}&ResourceType=3"));
        }

        [Fact]
        public void fmSecondStorageRefused()
        {
            // Makes sure one storage device exists, so adding another must be refused with the
            // single-device licence message.
            Fixture.StorageId();
            Browser Admin = Browser.Admin();
            Admin.Get("Main/System/Storage/Default.aspx");
            string Form = Admin.Get("Main/System/Storage/Add.aspx");
            string Page = Admin.Post("Main/System/Storage/Add.aspx", ("Name", Browser.Unique("fm")), ("Remark", ""), ("Path", "/tmp"), ("Capacity", "10"),
                ("VerityId", Browser.VerityId(Form)));
            Assert.Contains("非商业版授权系统只能有一个存储设备", Page);
        }

        [Fact]
        public async System.Threading.Tasks.Task fmAnonymousCannotDownload()
        {
            var f = Files.Value;
            // A bare HttpClient sends no session cookie, so the request is anonymous and must get
            // 403. Browser.Root is joined without a separator, so it ends with a slash.
            HttpResponseMessage Response = await new HttpClient().GetAsync($"{Browser.Root}Main/Handler/Download.ashx?ResourcesId={f.TextId}&ResourcesType=3");
            Assert.Equal(HttpStatusCode.Forbidden, Response.StatusCode);
        }

        [Fact]
        public void fmUnregisteredExtension()
        {
            var f = Files.Value;
            // The made-up .qqq extension should be refused as an unregistered file type.
            Assert.Contains("文件类型没有注册", Fixture.UploadPage(f.Admin, f.Storage, f.Folder, Browser.Unique("fm") + ".qqq", Text));
        }

        [Fact]
        public void fmDuplicateName()
        {
            var f = Files.Value;
            // Name.txt was already uploaded by Files, so uploading it again into the same folder
            // must report the name as taken.
            Assert.Contains($"文件名（{f.Name}.txt）已存在", Fixture.UploadPage(f.Admin, f.Storage, f.Folder, f.Name + ".txt", Text));
        }
    }
}
