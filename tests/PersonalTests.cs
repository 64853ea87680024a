/*
 * Signs in as test members and drives the personal pages for profile, password, avatar, member
 * lists and messages, then checks the returned HTML. Local turns absolute paths found in pages
 * into paths relative to the site root that Browser accepts. Src reads such a path from an
 * element, and JpegSize measures the avatar that path serves. The message tests have the
 * administrator upload a file, grant the recipient rights on it and send it, and the recipient
 * then opens, downloads and deletes the message.
 */
using System;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>Personal space (Main/Personal/*) and messages, as a signed-in member uses them.</summary>
    public class PersonalTests
    {
        /// <summary>
        /// Cuts off as many leading characters as the site root's path has, without checking them.
        /// If the root path is "/app/", then "/app/Data/h.jpg" becomes "Data/h.jpg".
        /// </summary>
        private static string Local(string Url) => Url.Substring(new Uri(Browser.Root).AbsolutePath.Length);

        /// <summary>
        /// Expects the id attribute to be followed directly by src on the same element.
        /// </summary>
        private static string Src(string Html, string Id) => Local(Regex.Match(Html, "id=\"" + Id + "\" src=\"([^\"]*)\"").Groups[1].Value);

        /// <summary>Width and height from a JPEG's frame header.</summary>
        private static (int, int) JpegSize(byte[] Data)
        {
            // Starts after the 2-byte start marker. Each step skips the 2-byte marker plus the
            // segment's big-endian length, which counts its own two bytes.
            for (int i = 2; i + 8 < Data.Length; i += 2 + (Data[i + 2] << 8 | Data[i + 3]))
                if (Data[i + 1] >= 0xC0 && Data[i + 1] <= 0xC2) return (Data[i + 7] << 8 | Data[i + 8], Data[i + 5] << 8 | Data[i + 6]);
            // No frame header was found, for example because the data is not a JPEG, so (0, 0)
            // makes the size assertion fail.
            return (0, 0);
        }

        [Fact]
        public void DashboardShowsMyProfileMessagesAndLog()
        {
            string Html = Fixture.Member("pera").Get("Main/Personal/Default.aspx");
            Browser.Clean(Html);
            Assert.Contains("用户名：pera", Html);
            // The dashboard's log lists this member's own sign-in.
            Assert.Contains("用户（pera）登录", Html);
        }

        [Fact]
        public void MemberEditsProfileAndSeesIt()
        {
            Browser Member = Fixture.Member("pera");
            string Form = Member.Get("Main/Personal/Info/Info.aspx");
            // The form is fetched first so that its VerityId can go with the post.
            Browser.Clean(Form);
            string Html = Member.Post("Main/Personal/Info/Info.aspx", ("Sex", "2"), ("BirthdayYear", "1990"), ("BirthdayMonth", "5"), ("BirthdayDay", "6"),
                ("Email", "pera@example.org"), ("VerityId", Browser.VerityId(Form)));
            Assert.Contains("修改基本信息成功", Html);
            // The response is the form again, now filled with the saved email.
            Assert.Contains("value=\"pera@example.org\"", Html);
            Html = Member.Get("Main/Personal/Default.aspx");
            // The dashboard must show the new sex and birthday, not just the edit page.
            Assert.Contains("性别：女", Html);
            Assert.Contains("生日：1990年5月6日", Html);
        }

        [Fact]
        public void MemberChangesPasswordAndSignsInWithIt()
        {
            // Uses its own account, perpw, so changing the password does not affect members the
            // other tests sign in as.
            Browser Member = Fixture.Member("perpw");
            string Form = Member.Get("Main/Personal/Info/Safe.aspx");
            Assert.Contains("修改密码安全信息成功", Member.Post("Main/Personal/Info/Safe.aspx", ("OldPass", Fixture.Password), ("Password", "changed2"), ("VerityId", Browser.VerityId(Form))));
            // A fresh Browser with no session proves that the new password works for signing in.
            Browser Again = new Browser();
            Assert.Contains("用户名：perpw", Again.SignIn("perpw", "changed2"));
            // Sets the password back to Fixture.Password so later sign-ins as perpw still work.
            // This reuses the first form's VerityId, and the result is not checked.
            Again.Post("Main/Personal/Info/Safe.aspx", ("OldPass", "changed2"), ("Password", Fixture.Password), ("VerityId", Browser.VerityId(Form)));
        }

        [Fact]
        public void WrongOldPasswordIsRefused()
        {
            Browser Member = Fixture.Member("perpw");
            string Form = Member.Get("Main/Personal/Info/Safe.aspx");
            Assert.Contains("您提供的旧密码不正确", Member.Post("Main/Personal/Info/Safe.aspx", ("OldPass", "not-it"), ("Password", "x"), ("VerityId", Browser.VerityId(Form))));
        }

        [Fact]
        public void MemberSetsAvatarOf120And120ThenClearsIt()
        {
            Browser Member = Fixture.Member("pera");
            string Form = Member.Get("Main/Personal/Info/Header.aspx");
            byte[] Gif = Convert.FromBase64String("R0lGODlhAQABAIAAAAAAAP///yH5BAEAAAAALAAAAAABAAEAAAIBRAA7");
            string Html = Member.Upload("Main/Personal/Info/Header.aspx", new[] { ("VerityId", Browser.VerityId(Form)) }, ("UploadFile", "me.gif", Gif));
            Assert.Contains("修改用户头像图片成功", Html);
            // The uploaded GIF is served back as a JPEG measuring 120×120.
            Assert.Equal((120, 120), JpegSize(Member.GetBytes(Src(Html, "Header"))));
            // Clearing is a GET request carrying the VerityId from the upload's response page.
            Html = Member.Get("Main/Personal/Info/HeaderClear.aspx?VerityId=" + Browser.VerityId(Html));
            Assert.Contains("取消当前头像图片成功", Html);
            Assert.EndsWith("header_not.gif", Src(Html, "Header"));
        }

        [Theory]
        [InlineData("Main/Personal/User/Same.aspx")]
        [InlineData("Main/Personal/User/Online.aspx")]
        [InlineData("Main/Personal/User/Search.aspx?Key=perb")]
        public void MemberFindsAnotherMember(string Page)
        {
            // perb must exist before pera looks for it on each of the three pages.
            Fixture.Member("perb");
            string Html = Fixture.Member("pera").Get(Page);
            Browser.Clean(Html);
            Assert.Contains(">perb</a>", Html);
        }

        [Fact]
        public void AnonymousVisitorIsSentToSignIn()
        {
            Browser Guest = new Browser();
            Assert.Contains("您还没有登录或者已离开太久", Guest.Get("Main/Personal/Info/Info.aspx"));
            // The visitor ends up on the sign-in page, so LastUrl holds the URL reached after the
            // request.
            Assert.Contains("Main/Member/SignIn.aspx", Guest.LastUrl);
        }

        [Fact]
        public void MessageWithFileIsReceivedReadDownloadedAndDeleted()
        {
            Browser Member = Fixture.Member("perb"), Admin = Browser.Admin();
            string Name = Browser.Unique("per") + ".txt";
            // The 2-byte file is uploaded at the storage root (folder 0) under a unique name,
            // which also serves as the message title.
            int FileId = Fixture.Upload(Admin, Fixture.StorageId(), 0, Name, new byte[] { 104, 105 });
            // The member's user id is read from the link that the member search renders around the
            // name.
            int MemberId = int.Parse(Regex.Match(Admin.Get("Main/Personal/User/Search.aspx?Key=perb"), @"UserId=(\d+)"">perb<").Groups[1].Value);
            Assert.Contains("data-result=\"true\"", Admin.Post("Main/Dialog/ResourcePopemAdd.aspx", ("ResourceId", FileId.ToString()), ("ResourceType", "3"),
                ("OwnerId", MemberId.ToString()), ("OwnerType", "3"), ("PopemRead", "1"), ("PopemDownload", "1")));
            string Form = Admin.Get($"Main/Personal/Message/Post.aspx?RecvsId={MemberId}&ResourcesId={FileId}&ResourcesType=3");
            Browser.Clean(Form);
            // Opening the post form with the file's id fills in its name.
            Assert.Contains(Name, Form);
            Assert.Contains("向用户（perb）发送新消息成功", Admin.Post("Main/Personal/Message/Post.aspx", ("RecvsName", "perb"), ("Name", Name), ("Remark", "see file"),
                ("ResourcesId", FileId.ToString()), ("ResourcesType", "3")));

            string Inbox = Member.Get("Main/Personal/Message/Inbox.aspx");
            Browser.Clean(Inbox);
            // Finds the message by the link whose text is the unique title; Regex.Escape keeps the
            // dot in the name literal.
            string MessageId = Regex.Match(Inbox, @"MessageId=(\d+)"">" + Regex.Escape(Name) + "<").Groups[1].Value;
            string Detail = Member.Get("Main/Personal/Message/Detail.aspx?MessageId=" + MessageId);
            Browser.Clean(Detail);
            Assert.Contains("see file", Detail);
            // Takes the download link next to the file name and undoes the &amp; encoding, so the
            // query string works as a request path.
            string Link = Regex.Match(Detail, "href=\"([^\"]*Download.ashx[^\"]*)\">" + Regex.Escape(Name)).Groups[1].Value.Replace("&amp;", "&");
            Assert.Equal(new byte[] { 104, 105 }, Member.GetBytes(Local(Link)));
            // The message is deleted and must then be gone from the inbox.
            Assert.Contains("1条消息被成功删除", Member.Get("Main/Personal/Message/Delete.aspx?MessagesId=" + MessageId));
            Assert.DoesNotContain(Name, Member.Get("Main/Personal/Message/Inbox.aspx"));
        }

        [Fact]
        public void MessageTitleIsShownAsText()
        {
            Browser Member = Fixture.Member("perb");
            // Shown is how the title must appear once HTML-encoded.
            string Name = Browser.Unique("per") + "<b>", Shown = System.Net.WebUtility.HtmlEncode(Name);
            Browser.Admin().Post("Main/Personal/Message/Post.aspx", ("RecvsName", "perb"), ("Name", Name), ("Remark", "r"), ("ResourcesId", ""), ("ResourcesType", ""));
            string Inbox = Member.Get("Main/Personal/Message/Inbox.aspx"), Home = Member.Get("Main/Personal/Default.aspx");
            string MessageId = Regex.Match(Inbox, @"MessageId=(\d+)"">" + Shown + "<").Groups[1].Value;
            string Detail = Member.Get("Main/Personal/Message/Detail.aspx?MessageId=" + MessageId);
            // The message is deleted right after the pages are fetched, and the checks below run
            // on those fetched pages.
            Member.Get("Main/Personal/Message/Delete.aspx?MessagesId=" + MessageId);
            foreach (string Html in new[] { Inbox, Home, Detail })
            {
                // Inbox, dashboard and detail must each show the title only in its encoded form.
                Assert.Contains(Shown, Html);
                Assert.DoesNotContain(Name, Html);
            }
        }

        [Fact]
        public void MessageToUnknownUserIsRefused()
        {
            Browser Member = Fixture.Member("pera");
            string Html = Member.Post("Main/Personal/Message/Post.aspx", ("RecvsName", "pernobody"), ("Name", "hello"), ("Remark", "text"), ("ResourcesId", ""), ("ResourcesType", ""));
            // An unknown recipient is refused by name, and no message is sent.
            Assert.Contains("收件人（pernobody）不存在或已删除", Html);
        }
    }
}
