/*
 * Tests file operations through the dialog pages and handlers, as the administrator and as the
 * member op1. Folder gives each test a fresh root folder with its permission rows deleted, and
 * Grant adds rows back. In these requests, type 2 means a folder and type 3 a file, and owner type
 * 2 means a level and 3 a user. Batch handles copy, move, rename and delete, which run as server
 * threads: it posts the dialog and then polls the thread state until it finishes. Read and Size
 * check file contents and JPEG dimensions after an operation.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>
    /// File operations and their rules; the permission rule of ET_POPEM_EXISTS and
    /// the result codes of ET_FILE_ADD through the pages (codes 4 and 5: BroswerTests).
    /// </summary>
    public class OperationTests
    {
        // A 4×2 JPEG.
        private static readonly byte[] Jpeg = Convert.FromBase64String("/9j/4AAQSkZJRgABAQAAAQABAAD/2wBDAFA3PEY8MlBGQUZaVVBfeMiCeG5uePWvuZHI////////////////////////////////////////////////////2wBDAVVaWnhpeOuCguv/////////////////////////////////////////////////////////////////////////wAARCAACAAQDASIAAhEBAxEB/8QAFQABAQAAAAAAAAAAAAAAAAAAAAT/xAAUEAEAAAAAAAAAAAAAAAAAAAAA/8QAFQEBAQAAAAAAAAAAAAAAAAAAAgT/xAAUEQEAAAAAAAAAAAAAAAAAAAAA/9oADAMBAAIRAxEAPwCUBYL/2Q==");
        private static readonly byte[] Old = Encoding.UTF8.GetBytes("old 内容"), New = Encoding.UTF8.GetBytes("new 内容");
        /// <summary>
        /// xUnit creates a new instance for each test, so every test signs the administrator in
        /// again and looks up S again.
        /// </summary>
        private readonly Browser Admin = Browser.Admin();
        private readonly int S = Fixture.StorageId();

        /// <summary>
        /// Action.ashx replies in JSON; the tests treat "Result":0 as success.
        /// </summary>
        private string Act(Browser Who, string Query) => Who.Get("Main/Handler/Action.ashx?" + Query);
        /// <summary>
        /// The large page size returns the whole folder in one response, so a check for absence
        /// covers every item.
        /// </summary>
        private string List(Browser Who, int Folder) => Who.Get($"Main/Handler/ResourceList.ashx?StorageId={S}&FolderId={Folder}&Thumb=false&PageSize=1000");
        private byte[] Read(int FileId) => Admin.GetBytes($"Main/Handler/Reader.ashx?FP/{FileId}/file");
        /// <summary>
        /// Shares the Browser's cookie container, so the request runs in that user's session, but
        /// returns only the raw status code. .Result blocks until the response arrives.
        /// </summary>
        private static HttpStatusCode Status(Browser Who, string Path) =>
            new HttpClient(new HttpClientHandler { CookieContainer = Who.Cookies }).GetAsync(Browser.Root + Path).Result.StatusCode;
        /// <summary>
        /// Picks the owner id from the element whose text is exactly Name. int.Parse throws if the
        /// picker page has no such entry.
        /// </summary>
        private int Owner(string Picker, string Name) => int.Parse(Regex.Match(Admin.Get(Picker), $"data-owner=\"(\\d+)\"[^>]*>{Name}<").Groups[1].Value);
        /// <summary>
        /// Makes sure member op1 exists, then resolves its user id through the user picker.
        /// </summary>
        private int Member() { Fixture.Member("op1"); return Owner("Main/System/User/GetOwners.aspx?Key=op1", "op1"); }

        /// <summary>A new folder at the storage's root without any permission row (so the files put in it have none).</summary>
        private int Folder(string Name = null)
        {
            int Id = Fixture.Folder(Admin, S, 0, Name ?? Browser.Unique("op"));
            // Each permission row is marked as data-owner="type_id" with a one-digit type. Every
            // row is deleted, and each deletion must return Result 0, so files uploaded here start
            // with no rows.
            foreach (Match m in Regex.Matches(Admin.Get($"Main/Dialog/ResourcePopem.aspx?ResourceId={Id}&ResourceType=2"), "data-owner=\"(\\d)_(\\d+)\""))
                Assert.Contains("\"Result\":0", Act(Admin, $"Do=PopemDelete&ResourceId={Id}&ResourceType=2&OwnerType={m.Groups[1]}&OwnerId={m.Groups[2]}&Mode=1"));
            return Id;
        }

        private void Grant(int Id, int Type, int OwnerType, int OwnerId, params string[] Rights) =>
            Assert.Contains("data-result=\"true\"", Admin.Post("Main/Dialog/ResourcePopemAdd.aspx", new[] { ("ResourceId", Id.ToString()), ("ResourceType", Type.ToString()),
                ("OwnerId", OwnerId.ToString()), ("OwnerType", OwnerType.ToString()), ("Mode", "1") }.Concat(Rights.Select(r => (r, "1"))).ToArray()));

        /// <summary>Confirms a batch dialog and polls its thread until done; returns the thread's log.</summary>
        private string Batch(string Page, params (string, string)[] Fields)
        {
            // The confirmation page must start a PollThread, which shows the operation was handed
            // to a server thread.
            Assert.Contains("PollThread(", Admin.Post("Main/Dialog/" + Page, Fields));
            // The first poll is immediate, and the 200 ms sleep runs between later polls. The loop
            // ends only when the state reports 2.
            for (string Logs = ""; ; System.Threading.Thread.Sleep(200))
            {
                Match m = Regex.Match(Admin.Get("Main/Handler/Thread.ashx?Do=State"), "\"State\":(\\d+),\"Logs\":\"(.*)\"");
                // Log text from every poll is added together and unescaped, so the returned log
                // covers the whole run and not just the last poll.
                Logs += Regex.Unescape(m.Groups[2].Value);
                // State 2 is taken as finished; any other state keeps polling.
                if (m.Groups[1].Value == "2") return Logs;
            }
        }

        private static (int, int) Size(byte[] Jpeg)
        {
            // Finds the first baseline (C0) or progressive (C2) frame marker. The range stops 9
            // bytes short of the end so that index i + 8 stays inside the array; First throws if
            // there is no marker.
            int i = Enumerable.Range(0, Jpeg.Length - 9).First(p => Jpeg[p] == 0xFF && (Jpeg[p + 1] == 0xC0 || Jpeg[p + 1] == 0xC2));
            // The frame header stores height at offsets 5–6 and width at offsets 7–8, big-endian.
            // The result is (width, height), so the 4×2 JPEG gives (4, 2).
            return (Jpeg[i + 7] << 8 | Jpeg[i + 8], Jpeg[i + 5] << 8 | Jpeg[i + 6]);
        }

        [Fact]
        public void opEdit()
        {
            int Folder = this.Folder(), Id = Fixture.Upload(Admin, S, Folder, "e.jpg", Jpeg);
            string Form = Admin.Get($"Main/Dialog/ResourceEdit.aspx?ResourceId={Id}&ResourceType=3");
            Browser.Clean(Form);
            // The attribute input's numbered name can differ between installs, so it is found by
            // its camera-brand title and not hard-coded.
            string Brand = Regex.Match(Form, "name=\"(Attribute\\d+)\" title=\"相机品牌\"").Groups[1].Value;
            Assert.Contains("data-result=\"true\"", Admin.Post("Main/Dialog/ResourceEdit.aspx", ("ResourceId", Id.ToString()), ("ResourceType", "3"),
                ("Name", "e2.jpg"), ("Remark", "r"), ("Topic", "1"), ("Vote", "1"), (Brand, "佳能")));
            // The file is found under its new name with the same id, so editing renames the
            // resource in place.
            Assert.Equal(Id, Fixture.Find(Admin, S, Folder, "e2.jpg", 3));
            Assert.Contains("<td>佳能</td>", Admin.Get($"Main/Dialog/ResourceTag.aspx?ResourceId={Id}&ResourceType=3"));
        }

        [Fact]
        public void opUpdate()
        {
            int Id = Fixture.Upload(Admin, S, Folder(), "u.txt", Old);
            Browser.Clean(Admin.Get($"Main/Dialog/ResourceUpdate.aspx?ResourceId={Id}&ResourceType=3"));
            // Sends the replacement file as a multipart upload that keeps the same resource id;
            // Read then returns the new bytes.
            Assert.Contains("data-result=\"true\"", Admin.Upload("Main/Dialog/ResourceUpdate.aspx", new[] { ("ResourceId", Id.ToString()), ("ResourceType", "3") }, ("File", "u.txt", New)));
            Assert.Equal(New, Read(Id));
        }

        /// <summary>A user without a space limit (the administrator set to 0 MB) still meets the storage device's capacity (1 MB here).</summary>
        [Fact]
        public void opUpdateBeyondStorageCapacity()
        {
            int Id = Fixture.Upload(Admin, S, Folder(), "c.txt", Old);
            // Both forms are read before any change, so the finally block can restore the device's
            // original capacity and both posts can reuse the same VerityIds.
            string Device = Admin.Get($"Main/System/Storage/Edit.aspx?StorageId={S}"), User = Admin.Get("Main/System/User/Edit.aspx?UserId=1");
            string Value(string Html, string Field) => Regex.Match(Html, $"name=\"{Field}\" value=\"([^\"]*)\"").Groups[1].Value;
            void Set(string Capacity, string Space)
            {
                Admin.Post($"Main/System/Storage/Edit.aspx?StorageId={S}", ("StorageId", S.ToString()), ("Name", Value(Device, "Name")), ("Path", Value(Device, "Path")),
                    ("Capacity", Capacity), ("Remark", "fm"), ("VerityId", Browser.VerityId(Device)));
                Admin.Upload("Main/System/User/Edit.aspx", new[] { ("UserId", "1"), ("Password", ""), ("Sex", "1"), ("BirthdayYear", "1980"), ("BirthdayMonth", "1"),
                    ("BirthdayDay", "1"), ("Email", "admin@localhost"), ("GradeId", "1"), ("LevelId", "2"), ("Capacity", Space), ("VerityId", Browser.VerityId(User)) });
            }
            // 2 << 20 is 2,097,152 ASCII characters, one byte each in UTF-8, so about 2 MB, which
            // is over the 1 MB capacity set next.
            string Big = new string('x', 2 << 20);
            try
            {
                // Device capacity 1 and user space 0: only the device limit applies.
                Set("1", "0");
                Assert.Contains("存储设备空间不足", Admin.Upload("Main/Dialog/ResourceUpdate.aspx", new[] { ("ResourceId", Id.ToString()), ("ResourceType", "3") }, ("File", "c.txt", Encoding.UTF8.GetBytes(Big))));
                // A board post whose remark is this large text must meet the same device limit as
                // a file upload.
                Assert.Contains("存储设备空间不足", Admin.Upload("Main/Board/Edit.aspx", new[] { ("FileId", Id.ToString()), ("Name", "c.txt"), ("Remark", Big) }));
            }
            finally { Set(Value(Device, "Capacity"), "10240"); }
            // Both refused writes must have left the file's content as it was.
            Assert.Equal(Old, Read(Id));
        }

        [Fact]
        public void opRotate()
        {
            int Id = Fixture.Upload(Admin, S, Folder(), "r.jpg", Jpeg);
            Assert.Equal((4, 2), Size(Read(Id)));
            Assert.Contains("\"Result\":0", Act(Admin, $"Do=TurnLeft&FileId={Id}"));
            // A left turn swaps width and height, so (4, 2) becomes (2, 4).
            Assert.Equal((2, 4), Size(Read(Id)));
        }

        /// <summary>A copy in the same storage shares the stored file: rotating the copy leaves the original's file.</summary>
        [Fact]
        public void opRotateCopyKeepsOriginal()
        {
            int Source = Folder(), Target = Folder(), Id = Fixture.Upload(Admin, S, Source, "rc.jpg", Jpeg);
            // Copies the file into Target. SameMode 0 makes no difference here because Target is
            // empty.
            Batch("ResourceCopy.aspx", ("StorageId", S.ToString()), ("FolderId", Target.ToString()), ("ResourcesId", Id.ToString()), ("ResourcesType", "3"), ("SameMode", "0"));
            Assert.Contains("\"Result\":0", Act(Admin, $"Do=TurnLeft&FileId={Fixture.Find(Admin, S, Target, "rc.jpg", 3)}"));
            // Only the copy was turned, so the original's stored JPEG must still measure 4×2.
            Assert.Equal((4, 2), Size(Read(Id)));
        }

        [Fact]
        public void opMove()
        {
            string Name = Browser.Unique("op");
            int Source = Folder(Name), Target = Folder();
            Fixture.Upload(Admin, S, Source, "m.txt", New);
            // Moves the whole Source folder (type 2) into Target, taking its file with it.
            Batch("ResourceMove.aspx", ("StorageId", S.ToString()), ("FolderId", Target.ToString()), ("ResourcesId", Source.ToString()), ("ResourcesType", "2"), ("SameMode", "0"));
            // The root listing must no longer link the folder's name.
            Assert.DoesNotContain($">{Name}<", List(Admin, 0));
            // The file is reached through the moved folder, found by name inside Target, and must
            // keep its bytes.
            Assert.Equal(New, Read(Fixture.Find(Admin, S, Fixture.Find(Admin, S, Target, Name, 2), "m.txt", 3)));
        }

        [Fact]
        public void opCopy()
        {
            string Name = Browser.Unique("op");
            int Source = Folder(Name), Target = Folder();
            Fixture.Upload(Admin, S, Source, "c.txt", New);
            Batch("ResourceCopy.aspx", ("StorageId", S.ToString()), ("FolderId", Target.ToString()), ("ResourcesId", Source.ToString()), ("ResourcesType", "2"), ("SameMode", "0"));
            // Looks the file up again in Source to confirm that copying left it in place.
            Fixture.Find(Admin, S, Source, "c.txt", 3);
            Assert.Equal(New, Read(Fixture.Find(Admin, S, Fixture.Find(Admin, S, Target, Name, 2), "c.txt", 3)));
        }

        [Fact]
        public void opRename()
        {
            string Name = Browser.Unique("op");
            int Folder = this.Folder(Name), Id = Fixture.Upload(Admin, S, Folder, "n.txt", New);
            // Opens the rename query dialog before confirming, as the user interface does.
            Browser.Clean(Admin.Get($"Main/Dialog/QueryRename.aspx?ResourcesId={Folder}&ResourcesType=2"));
            Batch("ResourceRename.aspx", ("Name", "x"), ("Numeric", "1"), ("FolderMode", "1"), ("ResourcesId", Folder.ToString()), ("ResourcesType", "2"));
            // The test expects the file inside the folder to take the folder's name plus the
            // suffix (1), keeping its id.
            Assert.Equal(Id, Fixture.Find(Admin, S, Folder, Name + "(1)", 3));
        }

        [Fact]
        public void opDelete()
        {
            string Name = Browser.Unique("op");
            int Folder = this.Folder(Name);
            Fixture.Upload(Admin, S, Folder, "d.txt", New);
            Browser.Clean(Admin.Get($"Main/Dialog/ResourceDelete.aspx?ResourcesId={Folder}&ResourcesType=2"));
            // The deletion thread's log must report success, and the folder must then be gone from
            // the root listing.
            Assert.Contains("删除成功", Batch("ResourceDelete.aspx", ("ResourcesId", Folder.ToString()), ("ResourcesType", "2")));
            Assert.DoesNotContain($">{Name}<", List(Admin, 0));
        }

        [Fact]
        public void opPopem()
        {
            Browser Member = Fixture.Member("op1");
            int UserId = this.Member(), Folder = this.Folder(), Id = Fixture.Upload(Admin, S, Folder, "p.txt", New);
            // Gives member op1 read access on the folder only. The file has no row of its own, so
            // the folder's row decides access to it.
            Grant(Folder, 2, 3, UserId, "PopemRead");
            Browser.Clean(Admin.Get($"Main/Dialog/ResourcePopem.aspx?ResourceId={Folder}&ResourceType=2"));
            // With the row in place, the member's listing shows the file as a normal item.
            Assert.Contains($"class=\"item\" data-id=\"{S}_{Id}\"", List(Member, Folder));
            Assert.Contains("\"Result\":0", Act(Admin, $"Do=PopemDelete&ResourceId={Folder}&ResourceType=2&OwnerId={UserId}&OwnerType=3&Mode=1"));
            // With the row removed, the file is still listed for the member but marked disabled.
            Assert.Contains($"class=\"disabled\" data-id=\"{S}_{Id}\"", List(Member, Folder));
        }

        [Fact]
        public void opStoragePopem()
        {
            int UserId = Member();
            Admin.Get($"Main/System/Storage/Popem.aspx?StorageId={S}");
            string Form = Admin.Get($"Main/System/Storage/PopemAdd.aspx?StorageId={S}");
            // Adds a storage-wide read right for the user, with the form's VerityId.
            string Page = Admin.Post($"Main/System/Storage/PopemAdd.aspx?StorageId={S}", ("StorageId", S.ToString()), ("OwnerId", UserId.ToString()), ("OwnerType", "3"),
                ("PopemRead", "1"), ("VerityId", Browser.VerityId(Form)));
            Assert.Contains("添加权限成功", Page);
            Form = Admin.Get($"Main/System/Storage/PopemEdit.aspx?StorageId={S}&OwnerId={UserId}&OwnerType=3");
            Page = Admin.Post($"Main/System/Storage/PopemEdit.aspx?StorageId={S}", ("StorageId", S.ToString()), ("OwnerId", UserId.ToString()), ("OwnerType", "3"),
                ("PopemRead", "1"), ("PopemDownload", "1"), ("VerityId", Browser.VerityId(Form)));
            // The row for this user must show five cells and then two cells marked 有, which are
            // the read and download rights set by the edit.
            Assert.Matches($"data-owner=\"3_{UserId}\">(<td>[^<]*</td>){{5}}<td>有</td><td>有</td>", Page);
            // Deletes the row by a GET request with Mode 0, reusing the VerityId from the edit
            // form.
            Page = Admin.Get($"Main/System/Storage/PopemDelete.aspx?StorageId={S}&OwnerId={UserId}&OwnerType=3&Mode=0&VerityId={Browser.VerityId(Form)}");
            Assert.Contains("权限设置成功", Page);
            Assert.DoesNotContain($"data-owner=\"3_{UserId}\"", Page);
        }

        [Fact]
        public void opTopics()
        {
            Browser Member = Fixture.Member("op1");
            int Id = Fixture.Upload(Admin, S, Folder(), "t.txt", New);
            // The member comments on a file in a folder whose permission rows were removed.
            Assert.Contains("data-result=\"true\"", Member.Post("Main/Dialog/ResourceTopicPost.aspx", ("ResourceId", Id.ToString()), ("ResourceType", "3"), ("Name", "t1"), ("Remark", "评论内容")));
            string Topics = Member.Get($"Main/Dialog/ResourceTopic.aspx?ResourceId={Id}&ResourceType=3");
            Browser.Clean(Topics);
            // The new topic's id is taken from the list so that its detail can be opened and the
            // topic removed.
            string TopicId = Regex.Match(Topics, "data-topic=\"(\\d+)\"").Groups[1].Value;
            Assert.Contains("评论内容", Member.Get($"Main/Dialog/ResourceTopicDetail.aspx?ResourceId={Id}&ResourceType=3&TopicId={TopicId}"));
            Assert.Contains("\"Result\":0", Act(Member, $"Do=RemoveTopic&FileId={Id}&TopicId={TopicId}"));
            // After removal the file has no topics left.
            Assert.DoesNotContain("data-topic=", Member.Get($"Main/Dialog/ResourceTopic.aspx?ResourceId={Id}&ResourceType=3"));
        }

        [Fact]
        public void opVote()
        {
            int Id = Fixture.Upload(Admin, S, Folder(), "v.txt", New);
            Assert.Contains("\"Result\":0", Act(Fixture.Member("op1"), $"Do=Vouch&FileId={Id}"));
            // The member's one vote shows as a vouch count of 1 to the administrator.
            Assert.Contains("class=\"vouch\">1<", Admin.Get($"Main/Dialog/ResourceTopic.aspx?ResourceId={Id}&ResourceType=3"));
        }

        [Fact]
        public void opSecondVoteRefused()
        {
            int Id = Fixture.Upload(Admin, S, Folder(), "v.txt", New);
            // The first vote's result is not checked; only the refusal of a second vote by the
            // same user on the same day is.
            Act(Admin, $"Do=Vouch&FileId={Id}");
            Assert.Contains("一天内同一用户只能为同一个文件投票 1 次", Act(Admin, $"Do=Vouch&FileId={Id}"));
        }

        [Fact]
        public void opMemberCannotEditOrDelete()
        {
            Browser Member = Fixture.Member("op1");
            int Folder = this.Folder(), Id = Fixture.Upload(Admin, S, Folder, "x.txt", New);
            // Gives the member read and download on the file itself, but no edit right.
            Grant(Id, 3, 3, this.Member(), "PopemRead", "PopemDownload");
            Assert.Contains("您没有编辑此资源的权限", Act(Member, $"Do=Delete&FileId={Id}"));
            // The edit dialog answers data-result false, and the file keeps its old name.
            Assert.Contains("data-result=\"false\"", Member.Post("Main/Dialog/ResourceEdit.aspx", ("ResourceId", Id.ToString()), ("ResourceType", "3"), ("Name", "y.txt")));
            Assert.Equal(Id, Fixture.Find(Admin, S, Folder, "x.txt", 3));
        }

        [Fact]
        public void opMoveSameMode()
        {
            int Source = Folder(), Target = Folder(), Id = Fixture.Upload(Admin, S, Source, "s.txt", New);
            // Target already holds an s.txt with different content, so the move runs into a name
            // clash.
            Fixture.Upload(Admin, S, Target, "s.txt", Old);
            (string, string)[] Move(string SameMode) => new[] { ("StorageId", S.ToString()), ("FolderId", Target.ToString()), ("ResourcesId", Id.ToString()), ("ResourcesType", "3"), ("SameMode", SameMode) };
            // SameMode 0 stops at the clash, reports it in the thread log and leaves the target's
            // file untouched.
            Assert.Contains("此路径下已有（s.txt）的同名文件", Batch("ResourceMove.aspx", Move("0")));
            Assert.Equal(Old, Read(Fixture.Find(Admin, S, Target, "s.txt", 3)));
            // SameMode 1 lets the moved file take the clashing name's place, and Source is left
            // without it.
            Batch("ResourceMove.aspx", Move("1"));
            Assert.Equal(New, Read(Fixture.Find(Admin, S, Target, "s.txt", 3)));
            Assert.DoesNotContain("s.txt", List(Admin, Source));
        }

        // ET_POPEM_EXISTS: who may read a file, through the reader.

        [Fact]
        public void opNoRowCannotRead()
        {
            Browser Member = Fixture.Member("op1");
            int Id = Fixture.Upload(Admin, S, Folder(), "a.txt", New);
            // A file with no permission rows at all is forbidden to a member.
            Assert.Equal(HttpStatusCode.Forbidden, Status(Member, $"Main/Handler/Reader.ashx?FP/{Id}/file"));
        }

        [Fact]
        public void opLevelRowGrantsRead()
        {
            Browser Member = Fixture.Member("op1");
            int Id = Fixture.Upload(Admin, S, Folder(), "b.txt", New);
            // Grants read through the member's level (owner type 2), found by its name in the
            // level picker.
            Grant(Id, 3, 2, Owner("Main/System/Level/GetOwners.aspx", "普通用户"), "PopemRead");
            Assert.Equal(HttpStatusCode.OK, Status(Member, $"Main/Handler/Reader.ashx?FP/{Id}/file"));
        }

        [Fact]
        public void opUserRowBeatsLevelRow()
        {
            Browser Member = Fixture.Member("op1");
            int Id = Fixture.Upload(Admin, S, Folder(), "c.txt", New);
            Grant(Id, 3, 2, Owner("Main/System/Level/GetOwners.aspx", "普通用户"), "PopemRead");
            // A user row that grants only download takes precedence over the level row's read, so
            // reading is forbidden.
            Grant(Id, 3, 3, this.Member(), "PopemDownload");
            Assert.Equal(HttpStatusCode.Forbidden, Status(Member, $"Main/Handler/Reader.ashx?FP/{Id}/file"));
        }

        [Fact]
        public void opSuperAdminReadsWithoutRow()
        {
            int Id = Fixture.Upload(Admin, S, Folder(), "d.txt", New);
            // The file has no permission rows at all, yet the administrator can still read its
            // bytes.
            Assert.DoesNotContain("data-owner=", Admin.Get($"Main/Dialog/ResourcePopem.aspx?ResourceId={Id}&ResourceType=3"));
            Assert.Equal(New, Read(Id));
        }

        // ET_FILE_ADD's result codes through FileUpload.aspx.

        [Fact]
        public void opUploadNoWriteRight() =>
            Assert.Contains("当前用户没有在此路径提交文件的权限", Fixture.UploadPage(Fixture.Member("op1"), S, Folder(), "w.txt", New));

        /// <summary>
        /// int.MaxValue is used as a folder id that does not exist.
        /// </summary>
        [Fact]
        public void opUploadNoFolder() =>
            Assert.Contains("上级文件包不存在或已删除", Fixture.UploadPage(Admin, S, int.MaxValue, "w.txt", New));

        /// <summary>
        /// int.MaxValue as the storage id, with the root folder 0, gives a storage that does not
        /// exist.
        /// </summary>
        [Fact]
        public void opUploadNoStorage() =>
            Assert.Contains("存储设备不存在或已删除", Fixture.UploadPage(Admin, int.MaxValue, 0, "w.txt", New));

        /// <summary>
        /// The name ends in a slash with nothing after it, and the test expects the empty-name
        /// message.
        /// </summary>
        [Fact]
        public void opUploadEmptyName() =>
            Assert.Contains("文件名称不能为空", Fixture.UploadPage(Admin, S, Folder(), "x/", New));
    }
}
