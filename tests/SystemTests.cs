/*
 * Drives the administrator control panel over HTTP through Browser: it fetches pages, posts forms
 * and asserts on the HTML that comes back. Every state-changing post first loads its form page so
 * that Browser.VerityId can take the current token from it, and the token travels with the
 * request. Requests sent without a token are expected to get the 非正常意外操作 answer. Tests that add an
 * extension, attribute or tag remove it again before they end, and the Fixture helpers supply a
 * storage and uploads where a file is needed.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>The control panel, part 1: overview, settings, self-test, categories, attributes, tags, log.</summary>
    public class SystemTests
    {
        /// <summary>
        /// Prefix shared by the category, extension, attribute and tag pages.
        /// </summary>
        private const string App = "Main/System/Application/";

        /// <summary>
        /// Runs Browser.Clean over each fetched page before a test sees it; the string returned is
        /// the one Get produced.
        /// </summary>
        private static string Page(Browser b, string Path)
        {
            string Html = b.Get(Path);
            Browser.Clean(Html);
            return Html;
        }

        [Fact]
        public void ControlPanelShowsLicenceStatusAndSiteName()
        {
            string Html = Page(Browser.Admin(), "Main/System/Default.aspx");
            Assert.Contains("无正式授权", Html);
            Assert.Contains("文件资源管理系统", Html);
        }

        [Fact]
        public void SetupShowsTheConfiguredSmtpServer()
        {
            // The port is matched as any run of digits, so the test pins only the loopback host of
            // the mail server, not the port it listens on.
            Assert.Matches("name=\"SMTPServer\" value=\"127\\.0\\.0\\.1:\\d+\"", Page(Browser.Admin(), "Main/System/Setup.aspx"));
        }

        [Fact]
        public void SelfTestSendsMailAndFindsFfmpeg()
        {
            // SITE_MAIL names the mail drop folder, and its "new" subfolder gains one file per
            // delivered message; if the variable is unset, Path.Combine throws. A missing folder
            // counts as zero files.
            string Mail = Path.Combine(Environment.GetEnvironmentVariable("SITE_MAIL"), "new");
            int Before = Directory.Exists(Mail) ? Directory.GetFiles(Mail).Length : 0;
            // Loading the status page runs the self-test, which sends the test mail and reports on
            // the video, document and Flash components.
            string Html = Page(Browser.Admin(), "Main/System/Status.aspx");
            Assert.Contains("发送邮件测试成功", Html);
            Assert.Contains("视频转换组件正常", Html);
            Assert.Contains("文档转换组件正常", Html);
            Assert.Contains("没有可用的 Flash 渲染组件", Html);
            // Exactly one new file must appear, so a second mail or a failed send both fail the
            // test.
            Assert.Equal(Before + 1, Directory.GetFiles(Mail).Length);
        }

        [Fact]
        public void CategoryListShowsTheSeededCategories()
        {
            string Html = Page(Browser.Admin(), App + "Default.aspx");
            // The name is wrapped in > and </a> so that it only counts when it is the whole text
            // of a link.
            foreach (string Category in new[] { "公告", "相册", "音乐", "视频", "文档", "软件", "Unknown" })
                Assert.Contains(">" + Category + "</a>", Html);
        }

        [Fact]
        public void ExtensionIsAddedToACategoryAndRemoved()
        {
            Browser Admin = Browser.Admin();
            // Browser.Unique gives a fresh extension on each run, so leftovers from an earlier run
            // can't collide.
            string Ext = Browser.Unique("sx"), Url = App + "Extensions.aspx?ClassId=7";
            // The token comes from a fresh GET of the same page just before the post; later tests
            // follow the same pattern.
            string Html = Admin.Post(Url, ("Do", "Add"), ("Name", "测试类型"), ("Extensions", Ext), ("VerityId", Browser.VerityId(Page(Admin, Url))));
            Assert.Contains("添加扩展名（" + Ext + "）成功", Html);
            Assert.Contains("<td>" + Ext + "</td>", Html);
            int Storage = Fixture.StorageId();
            Fixture.Upload(Admin, Storage, 0, Browser.Unique("sf") + "." + Ext, new byte[] { 1, 2, 3 });
            Html = Admin.Post(Url, ("Do", "Remove"), ("Extensions", Ext), ("VerityId", Browser.VerityId(Page(Admin, Url))));
            Assert.Contains("删除扩展名（" + Ext + "）成功", Html);
            Assert.DoesNotContain("<td>" + Ext + "</td>", Html);
            Assert.Contains("文件类型没有注册", Fixture.UploadPage(Admin, Storage, 0, Browser.Unique("sf") + "." + Ext, new byte[] { 1 }));
        }

        [Fact]
        public void AttributeIsAddedEditedAndDeleted()
        {
            Browser Admin = Browser.Admin();
            string Name = Browser.Unique("sa");
            Page(Admin, App + "Attributes.aspx?ClassId=7");
            string Html = Admin.Post(App + "AttributeAdd.aspx?ClassId=7", ("ClassId", "7"), ("Name", Name), ("Remark", "说明"), ("Type", "2"),
                ("Required", "1"), ("DefaultValue", ""), ("VerityId", Browser.VerityId(Page(Admin, App + "AttributeAdd.aspx?ClassId=7"))));
            Assert.Contains("新增标签分类（" + Name + "）成功", Html);
            // The lazy .*? stops at the first edit link after the new name's cell, so the id
            // belongs to that row.
            string Id = Regex.Match(Html, "<tr><td>" + Name + "</td>.*?AttributeEdit\\.aspx\\?AttributeId=(\\d+)").Groups[1].Value;
            Assert.Contains("<td>下拉框</td><td>不能为空</td>", Html);
            // This edit sends no Required field, and the row then reads 可为空, so a missing field is
            // saved as not required.
            Html = Admin.Post(App + "AttributeEdit.aspx?AttributeId=" + Id, ("AttributeId", Id), ("Name", Name + "x"), ("Remark", "说明"),
                ("Type", "3"), ("DefaultValue", "默认"), ("VerityId", Browser.VerityId(Page(Admin, App + "AttributeEdit.aspx?AttributeId=" + Id))));
            Assert.Contains("<tr><td>" + Name + "x</td><td>说明</td><td>多选框</td><td>可为空</td><td>普通</td><td>默认</td>", Html);
            Assert.Contains("非正常意外操作", Admin.Get(App + "AttributeDelete.aspx?AttributeId=" + Id));
            Assert.Contains("<tr><td>" + Name + "x</td>", Page(Admin, App + "Attributes.aspx?ClassId=7"));
            // Takes the delete link with its token from the edit result, turns &amp; back into &,
            // and prefixes App because the link is relative to the application folder.
            Html = Admin.Get(Regex.Match(Html, "AttributeDelete\\.aspx\\?AttributeId=" + Id + "&amp;VerityId=[0-9A-F]+").Value.Replace("&amp;", "&").Insert(0, App));
            Assert.Contains("删除标签分类（" + Name + "x）成功", Html);
            Assert.DoesNotContain("<tr><td>" + Name, Html);
        }

        [Fact]
        public void AttributeTagsAreAddedEditedAndRemoved()
        {
            Browser Admin = Browser.Admin();
            string Url = App + "AttributeTags.aspx?AttributeId=1", A = Browser.Unique("t"), B = Browser.Unique("t");
            // A comma-separated list adds one tag per name, and the messages appear in input
            // order, joined by <br />.
            string Html = Admin.Post(Url, ("Do", "Add"), ("Tags", A + "," + B), ("VerityId", Browser.VerityId(Page(Admin, Url))));
            Assert.Contains("新增标签（" + A + "）成功<br />新增标签（" + B + "）成功", Html);
            string TagA = Regex.Match(Html, "<tr><td>" + A + "</td>.*?TagId=(\\d+)").Groups[1].Value;
            string TagB = Regex.Match(Html, "<tr><td>" + B + "</td>.*?TagId=(\\d+)").Groups[1].Value;
            // Near and Vouch come back as the second and third columns of the tag's row.
            Html = Admin.Post(App + "AttributeTagEdit.aspx?TagId=" + TagA, ("TagId", TagA), ("Name", A + "x"), ("Near", "近义"), ("Vouch", "5"),
                ("VerityId", Browser.VerityId(Page(Admin, App + "AttributeTagEdit.aspx?TagId=" + TagA))));
            Assert.Contains("<tr><td>" + A + "x</td><td>近义</td><td>5</td>", Html);
            // Each removal posts the token from the previous response without fetching again; the
            // first round uses the page returned by the edit.
            foreach (string Tag in new[] { TagA, TagB })
                Html = Admin.Post(Url, ("Do", "Remove"), ("TagId", Tag), ("VerityId", Browser.VerityId(Html)));
            // Only B's message can be checked, because Html holds just the last response.
            Assert.Contains("删除标签（" + B + "）成功", Html);
            Assert.DoesNotContain("<tr><td>" + A, Html);
            Assert.DoesNotContain("<tr><td>" + B, Html);
        }

        [Fact]
        public void LogListsTheSignInAndFiltersByType()
        {
            Browser Admin = Browser.Admin();
            // Signing in through Browser.Admin writes a log entry, which must show unfiltered and
            // under OperateType 10.
            Assert.Contains("用户（admin）登录", Page(Admin, "Main/System/Log/Default.aspx"));
            Assert.Contains("用户（admin）登录", Page(Admin, "Main/System/Log/Default.aspx?OperateType=10"));
            // Under OperateType 3 the filter is still marked selected through data-value, yet the
            // sign-in entry must not appear.
            string Html = Page(Admin, "Main/System/Log/Default.aspx?OperateType=3");
            Assert.Contains("data-value=\"3\"", Html);
            Assert.DoesNotContain("用户（admin）登录", Html);
        }

        [Fact]
        public void MemberWithoutSetConfigIsTurnedAway()
        {
            // This member is expected to lack application management, so the application page
            // redirects to the control panel overview with the refusal message.
            Browser Member = Fixture.Member("sysuser");
            string Html = Member.Get(App + "Default.aspx");
            Assert.EndsWith("Main/System/Default.aspx", Member.LastUrl);
            Assert.Contains("很抱歉，您没有应用管理权限，无法执行应用管理操作。", Html);
            // Neither the overview nor the setup page may show the configured mail password to
            // this member.
            Assert.DoesNotContain("<th>邮件密码</th><td>admin</td>", Member.Get("Main/System/Default.aspx"));
            Html = Member.Get("Main/System/Setup.aspx");
            Assert.EndsWith("Main/System/Default.aspx", Member.LastUrl);
            Assert.DoesNotContain("name=\"SMTPPassword\" value=\"admin\"", Html);
        }

        [Fact]
        public void AttributeWithAnEmptyNameIsRefused()
        {
            Browser Admin = Browser.Admin();
            string Form = Page(Admin, App + "AttributeAdd.aspx?ClassId=7");
            // An empty name must come back with the empty-name message.
            string Html = Admin.Post(App + "AttributeAdd.aspx?ClassId=7", ("ClassId", "7"), ("Name", ""), ("Type", "1"), ("VerityId", Browser.VerityId(Form)));
            Assert.Contains("文件分类分组名称不能为空", Html);
        }

        [Fact]
        public void SpecialAttributeCannotBeDeleted()
        {
            Browser Admin = Browser.Admin();
            string Html = Admin.Get(App + "AttributeDelete.aspx?AttributeId=1&VerityId=" + Regex.Match(Page(Admin, App + "Attributes.aspx?ClassId=2"), "AttributeId=1&amp;VerityId=([0-9A-F]+)").Groups[1].Value);
            Assert.Contains("特殊文件分类分组不能删除", Html);
            Assert.Contains("<tr><td>相机品牌</td>", Page(Admin, App + "Attributes.aspx?ClassId=2"));
        }
    }
}
