/*
 * Exercises the Video, Document, Soft and generic Unknown category pages of a running site through
 * Browser sessions and asserts on the HTML and bytes they return. A lazily built fixture generates
 * an mp4, a small PDF and a compiled library. It uploads them with a second file per category into
 * one administrator folder. For each category, Each records a page-url format, the ClassId and
 * that second file, and the loop tests run the same edit, attribute, permission and comment flow
 * over all four entries. PostText creates text items in the generic category through its link
 * chain and returns their ids.
 */
using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>Category boards Video, Document, Soft and the generic category: posting, reading, filters, paging, edits, attributes, permissions, comments and the rule.</summary>
    public class Boards2Tests
    {
        /// <summary>
        /// A one-page PDF written by hand whose content stream draws the text "bd2 hello pdf".
        /// bd2Document expects that text as the file's description, so the site must read it out of
        /// the page.
        /// </summary>
        private static readonly byte[] Pdf = Encoding.ASCII.GetBytes("%PDF-1.4\n1 0 obj<</Type/Catalog/Pages 2 0 R>>endobj 2 0 obj<</Type/Pages/Kids[3 0 R]/Count 1>>endobj " +
            "3 0 obj<</Type/Page/Parent 2 0 R/MediaBox[0 0 300 100]/Contents 4 0 R/Resources<</Font<</F1 5 0 R>>>>>>endobj 4 0 obj<</Length 44>>stream\n" +
            "BT /F1 12 Tf 10 50 Td (bd2 hello pdf) Tj ET\nendstream endobj 5 0 obj<</Type/Font/Subtype/Type1/BaseFont/Helvetica>>endobj\ntrailer<</Root 1 0 R>>\n%%EOF\n");

        /// <summary>A one-second mp4 from ffmpeg's test source, and a .NET library whose version info names its company.</summary>
        private static byte[] Made(string Ext)
        {
            // ffmpeg picks its output format from the extension, and the compiler writes to
            // whatever path it is given.
            string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Browser.Unique("bd2") + "." + Ext);
            // Only "mp4" runs ffmpeg, making a one-second 64x48 test pattern at 10 fps in yuv420p.
            // Any other extension compiles a class library whose AssemblyCompany attribute is
            // bd2Company, and the assertion stops the run if compilation reports errors.
            if (Ext == "mp4")
                using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", $"-v quiet -f lavfi -i testsrc=duration=1:size=64x48:rate=10 -pix_fmt yuv420p -y {Path}") { UseShellExecute = false })) p.WaitForExit();
            else
                Assert.False(new Microsoft.CSharp.CSharpCodeProvider().CompileAssemblyFromSource(new CompilerParameters { OutputAssembly = Path },
                    "[assembly: System.Reflection.AssemblyCompany(\"bd2Company\")] public class Bd2 {}").Errors.HasErrors);
            // The file is read into memory and deleted, so only the uploaded copy remains.
            byte[] Data = File.ReadAllBytes(Path);
            File.Delete(Path);
            return Data;
        }

        /// <summary>The administrator's folder holding a video, a PDF and a library, made once per run; Each holds, per category, its page
        /// url ({0} = page), ClassId, and a second file (id, name) for the edits.</summary>
        private static readonly Lazy<(Browser Admin, int Storage, int Folder, int Video, int Doc, int Soft, (string, int, int, string)[] Each)> Files =
            new Lazy<(Browser, int, int, int, int, int, (string, int, int, string)[])>(() =>
        {
            // Runs once, when a test first reads Files.Value; every test then shares this session,
            // this folder and the ids below.
            Browser Admin = Browser.Admin();
            int Storage = Fixture.StorageId(), Folder = Fixture.Folder(Admin, Storage, 0, Browser.Unique("bd2"));
            byte[] Mp4 = Made("mp4"), Dll = Made("dll");
            // Up uploads into the fixture folder and returns the new file id.
            int Up(string Name, byte[] Data) => Fixture.Upload(Admin, Storage, Folder, Name, Data);
            // Arguments are evaluated left to right, so bd2.mp4, bd2.pdf and bd2a.dll are uploaded
            // before their bd2b copies, and bd2FilterAndPage counts on bd2a.dll coming after
            // bd2b.dll in descending FileId order. Each page format ends in "?" or in
            // "ClassName=Unknown&", so query parameters can be appended directly.
            return (Admin, Storage, Folder, Up("bd2.mp4", Mp4), Up("bd2.pdf", Pdf), Up("bd2a.dll", Dll), new[] {
                ("Main/Video/{0}.aspx?", 4, Up("bd2b.mp4", Mp4), "bd2b.mp4"), ("Main/Document/{0}.aspx?", 5, Up("bd2b.pdf", Pdf), "bd2b.pdf"),
                ("Main/Soft/{0}.aspx?", 6, Up("bd2b.dll", Dll), "bd2b.dll"), ("Main/Unknown/{0}.aspx?ClassName=Unknown&", 7, Up("bd2.zip", Encoding.ASCII.GetBytes("PK bd2")), "bd2.zip") });
        });

        [Fact]
        public void bd2Video()
        {
            var f = Files.Value;
            string Board = f.Admin.Get("Main/Video/Default.aspx?ClassId=4");
            Browser.Clean(Board);
            // The video list shows a generated thumbnail under /Data/Thumb, named th_….jpg, in the
            // link to the detail page.
            Assert.Matches($"Detail.aspx\\?FileId={f.Video}\"><img src=\"/Data/Thumb/th_\\w+\\.jpg\"", Board);
            Assert.Contains("<tr><th>类型</th><td>MP4 视频(mp4)</td></tr>", f.Admin.Get($"Main/Video/Detail.aspx?FileId={f.Video}"));
            // The preview page embeds the player with a Reader.ashx source for this video.
            string Preview = Regex.Match(f.Admin.Get($"Main/Video/Preview.aspx?FileId={f.Video}"), "<embed [^>]*src=\"/(Main/Handler/Reader.ashx\\?FP/" + f.Video + "/[^\"]+)\"").Groups[1].Value;
            // Spaces in the src are escaped as %20 before the request. The served preview must
            // begin with the three bytes "FLV", the FLV file signature, even though an mp4 was
            // uploaded.
            Assert.Equal("FLV", Encoding.ASCII.GetString(f.Admin.GetBytes(Preview.Replace(" ", "%20")), 0, 3));
            Assert.Contains("浏览文件（bd2.mp4）", f.Admin.Get($"Main/Video/Logs.aspx?FileId={f.Video}"));
        }

        [Fact]
        public void bd2Document()
        {
            var f = Files.Value;
            Assert.Contains($"Detail.aspx?FileId={f.Doc}\">bd2.pdf</a>", f.Admin.Get("Main/Document/Default.aspx?ClassId=5"));
            // The description row shows the text drawn in the PDF, followed by a line break.
            Assert.Contains("<tr><th>说明</th><td>bd2 hello pdf<br />", f.Admin.Get($"Main/Document/Detail.aspx?FileId={f.Doc}"));
            Assert.Contains("浏览文件（bd2.pdf）", f.Admin.Get($"Main/Document/Logs.aspx?FileId={f.Doc}"));
        }

        [Fact]
        public void bd2Soft()
        {
            var f = Files.Value;
            // The company column comes from the AssemblyCompany attribute compiled into the
            // library.
            Assert.Matches($"Detail.aspx\\?FileId={f.Soft}\">bd2a.dll</a>\\s*<span class=\"company\">bd2Company</span>", f.Admin.Get("Main/Soft/Default.aspx?ClassId=6"));
            Assert.Contains("<tr><th>公司</th><td>bd2Company</td></tr>", f.Admin.Get($"Main/Soft/Detail.aspx?FileId={f.Soft}"));
            Assert.Contains("浏览文件（bd2a.dll）", f.Admin.Get($"Main/Soft/Logs.aspx?FileId={f.Soft}"));
        }

        /// <summary>The generic category's post link → folder picker → Post.aspx; returns the new item's id.</summary>
        private static int PostText(string Name, string Text)
        {
            // Mirrors PostBoard for the generic category, where every URL also carries
            // ClassName=Unknown.
            var f = Files.Value;
            const string U = "Main/Unknown/";
            // Each link is asserted before it is followed; hrefs in the HTML carry &amp; between
            // query parameters.
            Assert.Contains("FolderQuery.aspx?ClassName=Unknown&amp;ClassId=7", f.Admin.Get(U + "Default.aspx?ClassName=Unknown&ClassId=7"));
            Assert.Contains($"Post.aspx?ClassName=Unknown&amp;ClassId=7&amp;StorageId={f.Storage}&amp;FolderId={f.Folder}",
                f.Admin.Get($"{U}FolderQuery.aspx?ClassName=Unknown&ClassId=7&StorageId={f.Storage}&FolderId=0"));
            Browser.Clean(f.Admin.Get($"{U}Post.aspx?ClassName=Unknown&ClassId=7&StorageId={f.Storage}&FolderId={f.Folder}"));
            // Posts to Post.aspx with ClassName in the query string while the other fields travel
            // in the body.
            string Board = f.Admin.Post(U + "Post.aspx?ClassName=Unknown&ClassId=7", ("ClassId", "7"), ("StorageId", f.Storage.ToString()), ("FolderId", f.Folder.ToString()),
                ("Name", Name), ("Remark", Text));
            Assert.Contains("提交文件成功", Board);
            // The returned id is taken from the link whose text is Name. Name enters the pattern
            // unescaped, and a missing link makes int.Parse throw.
            return int.Parse(Regex.Match(Board, $"Detail.aspx\\?ClassName=Unknown&amp;FileId=(\\d+)\">{Name}<").Groups[1].Value);
        }

        [Fact]
        public void bd2GenericPostAndView()
        {
            string Name = Browser.Unique("bd2");
            int Id = PostText(Name, "bd2 第一行");
            Browser Admin = Files.Value.Admin;
            // The description must appear on both the detail page and the tags page.
            foreach (string Page in new[] { "Detail", "Tags" })
                Assert.Contains("<tr><th>说明</th><td>bd2 第一行</td></tr>", Admin.Get($"Main/Unknown/{Page}.aspx?ClassName=Unknown&FileId={Id}"));
            // The preview links to a ".text" file through Reader.ashx; its bytes are decoded as
            // UTF-8 so the Chinese text can be compared.
            string Preview = Regex.Match(Admin.Get($"Main/Unknown/Preview.aspx?ClassName=Unknown&FileId={Id}"), "src=\"/(Main/Handler/Reader.ashx\\?FP/[^\"]+\\.text)\"").Groups[1].Value;
            Assert.Contains("bd2 第一行", Encoding.UTF8.GetString(Admin.GetBytes(Preview.Replace(" ", "%20"))));
            Assert.Contains($"浏览文件（{Name}）", Admin.Get($"Main/Unknown/Logs.aspx?ClassName=Unknown&FileId={Id}"));
        }

        [Fact]
        public void bd2GenericEditText()
        {
            var f = Files.Value;
            string Name = Browser.Unique("bd2");
            int Id = PostText(Name, "old text");
            // The same URL, with Type=1, serves the GET and receives the POST.
            string Url = $"Main/Unknown/Edit.aspx?ClassName=Unknown&FileId={Id}&Type=1";
            // The leading ">" ties the text to the start of the textarea's content.
            Assert.Contains(">old text</textarea>", f.Admin.Get(Url));
            Assert.Contains("data-result=\"true\"", f.Admin.Post(Url, ("FileId", Id.ToString()), ("Name", Name), ("Remark", "new text")));
            Assert.Contains(">new text</textarea>", f.Admin.Get(Url));
        }

        [Fact]
        public void bd2FilterAndPage()
        {
            var f = Files.Value;
            string Panel = f.Admin.Get("Main/Soft/SelectAttributes.aspx?ClassId=6");
            // The tag id of the bd2Company value is read from the attribute panel. Today is the
            // local date as yyyy-MM-dd and serves as both the start and the end of the date
            // filter.
            string Tag = Regex.Match(Panel, "value=\"(\\d+)\"[^>]*/>bd2Company</label>").Groups[1].Value, Today = DateTime.Now.ToString("yyyy-MM-dd");
            // Filters Soft files by that tag, by the caller's own files and by today's date with
            // DateField=0; the list must include bd2a.dll.
            string List = f.Admin.Get($"Main/Handler/FileList.ashx?ClassName=Soft&ClassId=6&Tags={Tag}&JustOwner=1&StartDate={Today}&EndDate={Today}&DateField=0&PageId=1&PageSize=100");
            Assert.Contains($"value=\"{f.Soft}\"", List);
            // Each <li> must mention bd2Company, so every listed item carries the tag.
            Assert.Equal(Regex.Matches(List, "<li ").Count, Regex.Matches(List, "bd2Company").Count);
            // A separate administrator session keeps the paging cookies away from the shared
            // fixture browser.
            Browser Admin = Browser.Admin();
            Admin.Cookies.Add(new Uri(Browser.Root), new Cookie("_LISTVIEW_SOFT_PAGESIZE", "1"));
            Admin.Cookies.Add(new Uri(Browser.Root), new Cookie("_LISTVIEW_SOFT_ORDER", "FileId%20Desc"));
            string Page = Admin.Get("Main/Soft/Default.aspx?ClassId=6");
            Assert.Single(Regex.Matches(Page, "name=\"FilesId\""));
            Assert.Contains("__LISTVIEW.Repaint(2);", Page);
            // With one item per page, the highest id first and the same key and tag, page 1 holds
            // bd2b.dll and page 2 holds bd2a.dll, the library uploaded first.
            Assert.Contains($"value=\"{f.Soft}\"", Admin.Get($"Main/Handler/FileList.ashx?ClassName=Soft&ClassId=6&Key=bd2&Tags={Tag}&PageId=2&PageSize=1&Order=FileId%20Desc"));
        }

        [Fact]
        public void bd2Edit()
        {
            var f = Files.Value;
            foreach (var (Page, _, Id, Name) in f.Each)
            {
                // Each category's edit URL is built from its format. Remark is a unique value, so
                // the detail check can only match this edit.
                string Url = string.Format(Page, "Edit") + "FileId=" + Id, Remark = Browser.Unique("bd2"), Edit = f.Admin.Get(Url);
                Browser.Clean(Edit);
                // The edit page's form action, without its leading slash, is the post target; when
                // none is found, the post goes to the edit URL itself.
                string Action = Regex.Match(Edit, "<form method=\"post\" action=\"/([^\"]+)\"").Groups[1].Value;
                (string, string)[] Form = { ("FileId", Id.ToString()), ("ResourceId", Id.ToString()), ("ResourceType", "3"), ("Name", Name), ("Remark", Remark), ("Topic", "1"), ("Vote", "1") };
                // The form carries both FileId and ResourceId, so either kind of target finds the
                // file. A member must be refused before the administrator succeeds.
                Assert.Contains("您没有编辑此资源的权限", Fixture.Member("bd2member").Post(Action == "" ? Url : Action, Form));
                Assert.Contains("data-result=\"true\"", f.Admin.Post(Action == "" ? Url : Action, Form));
                // The new remark shows as the description on the category's detail page.
                Assert.Contains($"<tr><th>说明</th><td>{Remark}</td></tr>", f.Admin.Get(string.Format(Page, "Detail") + "FileId=" + Id));
            }
        }

        [Fact]
        public void bd2SetAttributes()
        {
            var f = Files.Value;
            foreach (var (Page, ClassId, Id, _) in f.Each)
            {
                // A fresh attribute is created for each category, using the VerityId read from the
                // add page.
                string Name = Browser.Unique("bd2"), Add = f.Admin.Get($"Main/System/Application/AttributeAdd.aspx?ClassId={ClassId}");
                f.Admin.Post($"Main/System/Application/AttributeAdd.aspx?ClassId={ClassId}", ("ClassId", ClassId.ToString()), ("Name", Name), ("Remark", ""), ("Type", "1"),
                    ("DefaultValue", ""), ("VerityId", Browser.VerityId(Add)));
                // The batch attribute form is opened through the category's own page with the
                // single file id.
                string Url = string.Format(Page, "SetAttributes") + $"FilesId={Id}&ClassId={ClassId}", Form = f.Admin.Get(Url);
                Browser.Clean(Form);
                // The label's for value, in the form "Attribute7", gives the field name under
                // which the value is posted to the shared dialog.
                string Field = Regex.Match(Form, $"<label for=\"(Attribute\\d+)\">{Name}：").Groups[1].Value;
                Assert.Contains("data-result=\"true\"", f.Admin.Post("Main/Dialog/SetAttributes.aspx", ("FilesId", Id.ToString()), (Field, "bd2Tag")));
                Assert.Contains($"<tr><th>{Name}</th><td>bd2Tag</td></tr>", f.Admin.Get(string.Format(Page, "Detail") + "FileId=" + Id));
            }
        }

        [Fact]
        public void bd2Popem()
        {
            var f = Files.Value;
            foreach (var (Page, _, Id, _) in f.Each)
            {
                Browser.Clean(f.Admin.Get(string.Format(Page, "PopemAdd") + "FileId=" + Id));
                // Adds the read flag for owner 3 of type 2 on the category's second file.
                string List = f.Admin.Post(string.Format(Page, "PopemAdd"), ("FileId", Id.ToString()), ("OwnerId", "3"), ("OwnerType", "2"), ("PopemRead", "1"));
                Assert.Contains("<td>普通用户</td><td>分级</td><td>无</td><td>无</td><td>有</td><td>无</td>", List);
                Assert.Contains("data-value=\"1\"", f.Admin.Get(string.Format(Page, "PopemEdit") + $"FileId={Id}&OwnerId=3&OwnerType=2"));
                // This time the edit flag is added instead of download, so the fourth cell turns
                // to 有 while the sixth stays 无.
                List = f.Admin.Post(string.Format(Page, "PopemEdit"), ("FileId", Id.ToString()), ("OwnerId", "3"), ("OwnerType", "2"), ("PopemRead", "1"), ("PopemEdit", "1"));
                Assert.Contains("<td>普通用户</td><td>分级</td><td>无</td><td>有</td><td>有</td><td>无</td>", List);
                // Removal through Action.ashx reports "Result":0, and the permission page must no
                // longer list the group.
                Assert.Contains("\"Result\":0", f.Admin.Get($"Main/Handler/Action.ashx?Do=PopemDelete&ResourceId={Id}&ResourceType=3&OwnerId=3&OwnerType=2"));
                Assert.DoesNotContain("普通用户", f.Admin.Get(string.Format(Page, "Popem") + "FileId=" + Id));
            }
        }

        [Fact]
        public void bd2Topics()
        {
            var f = Files.Value;
            foreach (var (Page, _, Id, _) in f.Each)
            {
                Browser.Clean(f.Admin.Get(string.Format(Page, "TopicPost") + "FileId=" + Id));
                // The title ends in <b>, so the comment list must not contain it raw.
                string Name = Browser.Unique("bd2") + "<b>", Topics = f.Admin.Post(string.Format(Page, "TopicPost"), ("FileId", Id.ToString()), ("Name", Name), ("Remark", "bd2 comment"));
                Assert.Contains("添加评论成功", Topics);
                Assert.DoesNotContain(Name, Topics);
                // The TopicId is found through the HTML-encoded title, which is how the link text
                // is rendered.
                string TopicId = Regex.Match(Topics, $"TopicId=(\\d+)\">{WebUtility.HtmlEncode(Name)}<").Groups[1].Value;
                Assert.Contains("bd2 comment", f.Admin.Get(string.Format(Page, "TopicDetail") + $"FileId={Id}&TopicId={TopicId}"));
                Assert.Contains("\"Result\":0", f.Admin.Get($"Main/Handler/Action.ashx?Do=RemoveTopic&FileId={Id}&TopicId={TopicId}"));
                // After removal, the raw title must be absent from the category's topics page.
                Assert.DoesNotContain(Name, f.Admin.Get(string.Format(Page, "Topics") + "FileId=" + Id));
            }
        }

        /// <summary>
        /// Each case asks the generic page for a class name the site must reject with 404 Not
        /// Found: an unknown name, and one whose %5C decodes to a backslash so that it reads as a
        /// relative path.
        /// </summary>
        [Theory]
        [InlineData("Nope")]
        [InlineData("..%5CSystem")]
        public async System.Threading.Tasks.Task bd2GenericRefusesUnknownName(string ClassName)
        {
            // A new HttpClient with no session sends the request, and only the status code is
            // checked.
            HttpResponseMessage Response = await new HttpClient().GetAsync($"{Browser.Root}Main/Unknown/Default.aspx?ClassName={ClassName}&ClassId=7");
            Assert.Equal(HttpStatusCode.NotFound, Response.StatusCode);
        }
    }
}
