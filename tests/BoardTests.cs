/*
 * Exercises the Board, Album and Music category pages of a running site through Browser sessions
 * and asserts on the HTML they return. A lazily built fixture uploads two generated JPEGs and an
 * mp3 into a new administrator folder once. Every test reads those ids and shares the folder and
 * the administrator session. PostBoard follows the board's link chain to create a text post, and
 * PostedId reads the new id back from the page that comes back. Several tests depend on the
 * fixture's upload order and on Photo keeping its first name, so edits target Photo2.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>Category boards Board, Album and Music: posting, reading, filters, paging, edits, attributes, permissions, comments and their rules.</summary>
    public class BoardTests
    {
        /// <summary>A file made by ffmpeg from a lavfi source (-f lavfi -i …).</summary>
        private static byte[] Ffmpeg(string Input, string Ext)
        {
            // The temp file gets a unique name with the requested extension, and ffmpeg picks the
            // output format from that extension, so "jpg" yields a JPEG.
            string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), Browser.Unique("brd") + "." + Ext);
            // Input is spliced unquoted into the argument string, so callers can add further
            // ffmpeg options after the lavfi source, such as "-frames:v 1" or "-metadata
            // artist=…". The -y flag overwrites an existing file, and WaitForExit makes sure the
            // file is complete before it is read.
            using (Process p = Process.Start(new ProcessStartInfo("ffmpeg", $"-v quiet -f lavfi -i {Input} -y {Path}") { UseShellExecute = false })) p.WaitForExit();
            byte[] Data = File.ReadAllBytes(Path);
            // The bytes are kept in memory and the temp file is removed, so only the uploaded copy
            // remains.
            File.Delete(Path);
            return Data;
        }

        /// <summary>The administrator's folder holding two 38×26 JPEGs and an mp3 with singer and album, made once per run.</summary>
        private static readonly Lazy<(Browser Admin, int Storage, int Folder, int Photo, int Photo2, int Song)> Files = new Lazy<(Browser, int, int, int, int, int)>(() =>
        {
            // This runs inside Lazy, so the first test that reads Files.Value pays for generating
            // and uploading; later tests reuse the same ids and session.
            Browser Admin = Browser.Admin();
            int Storage = Fixture.StorageId(), Folder = Fixture.Folder(Admin, Storage, 0, Browser.Unique("brd"));
            // One JPEG byte array is uploaded twice under two names. The 38x26 size is what
            // brdAlbum and brdFilter later find as "38×26" and width 38, and the mp3 tags feed the
            // singer and album columns that brdMusic checks.
            byte[] Jpeg = Ffmpeg("color=c=red:s=38x26 -frames:v 1", "jpg"), Mp3 = Ffmpeg("sine=duration=1 -metadata artist=brdSinger -metadata album=brdAlbum", "mp3");
            // Tuple elements are evaluated left to right, so brd1.jpg is uploaded before brd2.jpg;
            // brdPaging expects Photo on the second page when sorting by FileId descending.
            return (Admin, Storage, Folder, Fixture.Upload(Admin, Storage, Folder, "brd1.jpg", Jpeg), Fixture.Upload(Admin, Storage, Folder, "brd2.jpg", Jpeg),
                Fixture.Upload(Admin, Storage, Folder, "brd.mp3", Mp3));
        });

        /// <summary>The board's post link → folder picker → Post.aspx; returns the page the post lands on.</summary>
        private static string PostBoard(string Name, string Text)
        {
            var f = Files.Value;
            // Each step asserts the link the previous page offers before following it, so a broken
            // link fails here rather than as a puzzling post error. The folder picker is opened at
            // FolderId=0 and must list the fixture folder.
            Assert.Contains("Main/Board/FolderQuery.aspx?ClassId=1", f.Admin.Get("Main/Board/Default.aspx?ClassId=1"));
            // The expected href uses &amp; because query separators are HTML-encoded inside the
            // markup.
            Assert.Contains($"Post.aspx?ClassId=1&amp;StorageId={f.Storage}&amp;FolderId={f.Folder}", f.Admin.Get($"Main/Board/FolderQuery.aspx?ClassId=1&StorageId={f.Storage}&FolderId=0"));
            // The form page is requested before the POST; its HTML is only passed to Browser.Clean
            // and is not asserted.
            Browser.Clean(f.Admin.Get($"Main/Board/Post.aspx?ClassId=1&StorageId={f.Storage}&FolderId={f.Folder}"));
            // Returns the response HTML, which callers search for the success message and for the
            // new item's link.
            return f.Admin.Post("Main/Board/Post.aspx", ("ClassId", "1"), ("StorageId", f.Storage.ToString()), ("FolderId", f.Folder.ToString()), ("Name", Name), ("Remark", Text));
        }

        /// <summary>
        /// Finds the link whose text is exactly Name and parses its FileId, so
        /// "Detail.aspx?FileId=42\"&gt;brd…&lt;" gives 42. Name goes into the pattern unescaped,
        /// and a missing link leaves an empty group that makes int.Parse throw.
        /// </summary>
        private static int PostedId(string Board, string Name) => int.Parse(Regex.Match(Board, $"Detail.aspx\\?FileId=(\\d+)\">{Name}<").Groups[1].Value);

        [Fact]
        public void brdPostAndRead()
        {
            // The remark holds a newline and a tag so that one post checks two conversions: the
            // newline must become <br /> and the tag must be escaped.
            string Name = Browser.Unique("brd"), Board = PostBoard(Name, "第一行\n<b>第二行</b>");
            Assert.Contains("提交文件成功", Board);
            int Id = PostedId(Board, Name);
            // A new Browser with no login reads the post, so the detail page must be open to
            // guests.
            Browser Guest = new Browser();
            Assert.Contains("第一行<br />&lt;b&gt;第二行&lt;/b&gt;", Guest.Get($"Main/Board/Detail.aspx?FileId={Id}"));
            // The site's home page lists the new post with a link to BoardDetail.aspx, a second
            // reader apart from Main/Board/Detail.aspx.
            Assert.Contains($"BoardDetail.aspx?FileId={Id}\">{Name}<", Guest.Get("Default.aspx"));
            string Detail = Guest.Get($"BoardDetail.aspx?FileId={Id}");
            Browser.Clean(Detail);
            Assert.Contains("第一行<br />", Detail);
        }

        [Fact]
        public void brdMarkupIsShownAsText()
        {
            var f = Files.Value;
            // The add page is fetched first because its HTML supplies the VerityId that the
            // following POST must carry.
            string P = Browser.Unique("brd"), App = "Main/System/Application/", Add = f.Admin.Get(App + "AttributeAdd.aspx?ClassId=1");
            // The attribute name and the remark both carry markup, so the post form has to escape
            // them.
            f.Admin.Post(App + "AttributeAdd.aspx?ClassId=1", ("ClassId", "1"), ("Name", P + "<b>"), ("Remark", "<i>r"), ("Type", "1"), ("DefaultValue", ""), ("VerityId", Browser.VerityId(Add)));
            string Form = f.Admin.Get($"Main/Board/Post.aspx?ClassId=1&StorageId={f.Storage}&FolderId={f.Folder}");
            // The attribute number is read before try so that finally can delete the attribute.
            // The pattern matches on P alone because the rest of the label text arrives escaped.
            string Attribute = Regex.Match(Form, $"for=\"Attribute(\\d+)\">{P}").Groups[1].Value;
            try
            {
                Assert.Contains($">{P}&lt;b&gt;：", Form);
                Assert.Contains(">&lt;i&gt;r</span>", Form);
                // The post name also holds <b>, so the new link is found by its escaped form
                // rather than through PostedId.
                int Id = int.Parse(Regex.Match(PostBoard(P + "<b>", "text"), $"Detail.aspx\\?FileId=(\\d+)\">{P}&lt;b&gt;<").Groups[1].Value);
                Assert.DoesNotContain("<i>r", f.Admin.Get($"Main/Board/Edit.aspx?FileId={Id}"));
                Assert.DoesNotContain(P + "<b>", new Browser().Get($"BoardDetail.aspx?FileId={Id}"));
                // A board item's log can be opened through the Music logs page by FileId, and its
                // entry shows the escaped name.
                Assert.Contains($"浏览文件（{P}&lt;b&gt;）", f.Admin.Get($"Main/Music/Logs.aspx?FileId={Id}"));
                // Posting a comment on the song checks that comment titles are escaped too.
                Assert.Contains($">{P}&lt;i&gt;<", f.Admin.Post("Main/Music/TopicPost.aspx", ("FileId", f.Song.ToString()), ("Name", P + "<i>"), ("Remark", "c")));
            }
            finally
            {
                // Deletes the temporary attribute even when an assertion fails. The delete link
                // with its hex VerityId is taken from the attribute list, &amp; is turned back
                // into &, and the application path is put in front.
                f.Admin.Get(Regex.Match(f.Admin.Get(App + "Attributes.aspx?ClassId=1"), $"AttributeDelete\\.aspx\\?AttributeId={Attribute}&amp;VerityId=[0-9A-F]+").Value.Replace("&amp;", "&").Insert(0, App));
            }
        }

        [Fact]
        public void brdPostEmptyTitle() => Assert.Contains("文件名称不能为空", PostBoard("", "text"));

        [Fact]
        public void brdAlbum()
        {
            var f = Files.Value;
            string Board = f.Admin.Get("Main/Album/Default.aspx?ClassId=2");
            Browser.Clean(Board);
            // The list shows the image's pixel size next to its name; \s* allows any whitespace
            // between the link and the size span.
            Assert.Matches($"Detail.aspx\\?FileId={f.Photo}\">brd1.jpg</a>\\s*<span class=\"size\">38×26</span>", Board);
            // The preview image's src is read from the detail page without its leading slash, as a
            // Reader.ashx path for this file.
            string Preview = Regex.Match(f.Admin.Get($"Main/Album/Detail.aspx?FileId={f.Photo}"), "<img src=\"/(Main/Handler/Reader.ashx\\?FP/" + f.Photo + "/[^\"]+)\"").Groups[1].Value;
            // The src is HTML-decoded before the request. Every JPEG begins with FF D8, so byte 1
            // being 0xD8 shows the preview is served as a JPEG.
            Assert.Equal(0xD8, f.Admin.GetBytes(WebUtility.HtmlDecode(Preview))[1]);
            // The tags page reports width 38, which matches the generated image.
            Assert.Contains("<tr><th>宽度</th><td>38</td></tr>", f.Admin.Get($"Main/Album/Tags.aspx?FileId={f.Photo}"));
            // The log page lists a browse entry for brd1.jpg.
            Assert.Contains("浏览文件（brd1.jpg）", f.Admin.Get($"Main/Album/Logs.aspx?FileId={f.Photo}"));
        }

        [Fact]
        public void brdMusic()
        {
            var f = Files.Value;
            string Board = f.Admin.Get("Main/Music/Default.aspx?ClassId=3");
            Browser.Clean(Board);
            // The singer and album spans come from the artist and album tags that Ffmpeg wrote
            // into the mp3.
            Assert.Matches($"Detail.aspx\\?FileId={f.Song}\">brd.mp3</a>\\s*<span class=\"singer\">brdSinger</span> <span class=\"album\">brdAlbum</span>", Board);
            Assert.Contains("<tr><th>歌手</th><td>brdSinger</td></tr>", f.Admin.Get($"Main/Music/Detail.aspx?FileId={f.Song}"));
            // The preview page plays the song through an audio element that points at Reader.ashx.
            Assert.Contains($"<audio controls=\"controls\" src=\"/Main/Handler/Reader.ashx?FP/{f.Song}/", f.Admin.Get($"Main/Music/Preview.aspx?FileId={f.Song}"));
            Assert.Contains("浏览文件（brd.mp3）", f.Admin.Get($"Main/Music/Logs.aspx?FileId={f.Song}"));
        }

        [Fact]
        public void brdFilter()
        {
            var f = Files.Value;
            string Panel = f.Admin.Get("Main/Album/SelectAttributes.aspx?ClassId=2");
            // The search starts at the width heading, so the first checkbox labelled 38 is the
            // width value and not a value of an earlier attribute. Its value is the tag id sent as
            // Tags.
            string Width = Regex.Match(Panel.Substring(Panel.IndexOf("宽度：")), "value=\"(\\d+)\"[^>]*/>38</label>").Groups[1].Value;
            string List = f.Admin.Get($"Main/Handler/FileList.ashx?ClassName=Album&ClassId=2&Tags={Width}&JustOwner=1&PageId=1&PageSize=100");
            Assert.Contains($"FileId={f.Photo}\"", List);
            // Every list item must show 38×26, so the number of <li> elements equals the number of
            // times that size text appears; an item of another size breaks the equality.
            Assert.Equal(Regex.Matches(List, "<li ").Count, Regex.Matches(List, "38×26").Count);
            // A member account is offered the option to show only its own files.
            Assert.Contains("只看我的", Fixture.Member("brdmember").Get("Main/Album/Default.aspx?ClassId=2"));
        }

        [Fact]
        public void brdFilterEmpty()
        {
            // The member is expected to own no album files, so JustOwner=1 must yield an empty
            // list. Key, Tags and even PageSize are sent empty and must not cause an error.
            string List = Fixture.Member("brdmember").Get("Main/Handler/FileList.ashx?ClassName=Album&ClassId=2&JustOwner=1&Key=&Tags=&PageId=1&PageSize=");
            Assert.Matches("<ul class=\"files\" data-class=\"2\">\\s*</ul>", List);
        }

        [Fact]
        public void brdPaging()
        {
            var f = Files.Value;
            // A separate administrator session keeps the page-size and order cookies away from the
            // shared fixture browser.
            Browser Admin = Browser.Admin();
            Admin.Cookies.Add(new Uri(Browser.Root), new Cookie("_LISTVIEW_ALBUM_PAGESIZE", "1"));
            Admin.Cookies.Add(new Uri(Browser.Root), new Cookie("_LISTVIEW_ALBUM_ORDER", "FileId%20Desc"));
            string Page = Admin.Get("Main/Album/Default.aspx?ClassId=2");
            // With page size 1, only one row checkbox is rendered.
            Assert.Single(Regex.Matches(Page, "name=\"FilesId\""));
            Assert.Contains("__LISTVIEW.Repaint(2);", Page);
            // Page 2 of the "brd" search, one item per page with the highest id first, must hold
            // Photo. Photo2 was uploaded after it, so with ids rising in upload order Photo2 fills
            // page 1.
            string Second = Admin.Get("Main/Handler/FileList.ashx?ClassName=Album&ClassId=2&Key=brd&PageId=2&PageSize=1&Order=FileId%20Desc");
            Assert.Contains($"value=\"{f.Photo}\"", Second);
        }

        [Fact]
        public void brdEditPost()
        {
            string Name = Browser.Unique("brd");
            int Id = PostedId(PostBoard(Name, "old text"), Name);
            var f = Files.Value;
            Assert.Contains("old text</textarea>", f.Admin.Get($"Main/Board/Edit.aspx?FileId={Id}"));
            // The edit's response marks success with data-result="true".
            Assert.Contains("data-result=\"true\"", f.Admin.Post("Main/Board/Edit.aspx", ("FileId", Id.ToString()), ("Name", Name), ("Remark", "new text")));
            Assert.Contains("new text", f.Admin.Get($"Main/Board/Detail.aspx?FileId={Id}"));
        }

        [Fact]
        public void brdEditPhoto()
        {
            var f = Files.Value;
            Browser.Clean(f.Admin.Get($"Main/Album/Edit.aspx?FileId={f.Photo2}"));
            (string, string)[] Form = { ("ResourceId", f.Photo2.ToString()), ("ResourceType", "3"), ("Name", "brd-renamed.jpg"), ("Remark", "brd"), ("Topic", "1"), ("Vote", "1") };
            // The same form is posted first as a member, who must be refused, and then as the
            // administrator, who must succeed.
            Assert.Contains("您没有编辑此资源的权限", Fixture.Member("brdmember").Post("Main/Dialog/ResourceEdit.aspx", Form));
            Assert.Contains("data-result=\"true\"", f.Admin.Post("Main/Dialog/ResourceEdit.aspx", Form));
            // Only Photo2 is renamed, which leaves brd1.jpg in place for the list checks in
            // brdAlbum.
            Assert.Contains("<tr><th>名称</th><td>brd-renamed.jpg</td></tr>", f.Admin.Get($"Main/Album/Tags.aspx?FileId={f.Photo2}"));
        }

        [Fact]
        public void brdSetAttributes()
        {
            var f = Files.Value;
            string Name = Browser.Unique("brd"), Add = f.Admin.Get("Main/System/Application/AttributeAdd.aspx?ClassId=2");
            // A new attribute with a unique name is created on the Album category; its input field
            // name is then read from the batch form.
            f.Admin.Post("Main/System/Application/AttributeAdd.aspx?ClassId=2", ("ClassId", "2"), ("Name", Name), ("Remark", ""), ("Type", "1"), ("DefaultValue", ""), ("VerityId", Browser.VerityId(Add)));
            string Form = f.Admin.Get($"Main/Album/SetAttributes.aspx?FilesId={f.Photo},{f.Photo2}&ClassId=2");
            // The label's for value, in the form "Attribute12", is also the field name the dialog
            // expects.
            string Field = Regex.Match(Form, $"<label for=\"(Attribute\\d+)\">{Name}：").Groups[1].Value;
            // FilesId takes both ids separated by a comma, so one post sets the value on both
            // photos, and the loop checks each tags page.
            Assert.Contains("data-result=\"true\"", f.Admin.Post("Main/Dialog/SetAttributes.aspx", ("FilesId", $"{f.Photo},{f.Photo2}"), (Field, "brdPlace")));
            foreach (int Id in new[] { f.Photo, f.Photo2 })
                Assert.Contains($"<tr><th>{Name}</th><td>brdPlace</td></tr>", f.Admin.Get($"Main/Album/Tags.aspx?FileId={Id}"));
        }

        [Fact]
        public void brdPopem()
        {
            var f = Files.Value;
            Browser.Clean(f.Admin.Get($"Main/Music/PopemAdd.aspx?FileId={f.Song}"));
            // Adds a permission row for owner 3 of type 2 with only the read flag set.
            string List = f.Admin.Post("Main/Music/PopemAdd.aspx", ("FileId", f.Song.ToString()), ("OwnerId", "3"), ("OwnerType", "2"), ("PopemRead", "1"));
            Assert.Contains("添加资源（brd.mp3）权限设置成功", List);
            // With only read set, the fifth cell shows 有 and the sixth 无; after the edit adds
            // download, the sixth cell turns to 有.
            Assert.Contains("<td>普通用户</td><td>分级</td><td>无</td><td>无</td><td>有</td><td>无</td>", List);
            // The edit page shows the stored read flag as data-value="1".
            Assert.Contains("data-value=\"1\"", f.Admin.Get($"Main/Music/PopemEdit.aspx?FileId={f.Song}&OwnerId=3&OwnerType=2"));
            List = f.Admin.Post("Main/Music/PopemEdit.aspx", ("FileId", f.Song.ToString()), ("OwnerId", "3"), ("OwnerType", "2"), ("PopemRead", "1"), ("PopemDownload", "1"));
            Assert.Contains("<td>普通用户</td><td>分级</td><td>无</td><td>无</td><td>有</td><td>有</td>", List);
            // Deletion goes through Action.ashx, which reports "Result":0; the permission page
            // must then no longer list the row's user group.
            Assert.Contains("\"Result\":0", f.Admin.Get($"Main/Handler/Action.ashx?Do=PopemDelete&ResourceId={f.Song}&ResourceType=3&OwnerId=3&OwnerType=2"));
            Assert.DoesNotContain("普通用户", f.Admin.Get($"Main/Music/Popem.aspx?FileId={f.Song}"));
        }

        [Fact]
        public void brdTopics()
        {
            var f = Files.Value;
            Browser.Clean(f.Admin.Get($"Main/Album/TopicPost.aspx?FileId={f.Photo}"));
            // Posting a comment returns the comment list, and the new TopicId is read from it by
            // the comment's unique title.
            string Name = Browser.Unique("brd"), Topics = f.Admin.Post("Main/Album/TopicPost.aspx", ("FileId", f.Photo.ToString()), ("Name", Name), ("Remark", "brd comment"));
            Assert.Contains("添加评论成功", Topics);
            string TopicId = Regex.Match(Topics, $"TopicId=(\\d+)\">{Name}<").Groups[1].Value;
            Assert.Contains("brd comment", f.Admin.Get($"Main/Album/TopicDetail.aspx?FileId={f.Photo}&TopicId={TopicId}"));
            // Vouch records a vote on the photo. The comment is then removed, and the topics page
            // must show a vote count of 1 without the removed title.
            Assert.Contains("\"Result\":0", f.Admin.Get($"Main/Handler/Action.ashx?Do=Vouch&FileId={f.Photo}"));
            Assert.Contains("\"Result\":0", f.Admin.Get($"Main/Handler/Action.ashx?Do=RemoveTopic&FileId={f.Photo}&TopicId={TopicId}"));
            Topics = f.Admin.Get($"Main/Album/Topics.aspx?FileId={f.Photo}");
            Assert.Contains("票数：1", Topics);
            Assert.DoesNotContain(Name, Topics);
        }
    }
}
