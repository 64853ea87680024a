/*
 * Tests of membership through the running site: registering, signing in and out, password recovery
 * by mail, the public home page, and refusals of a wrong password, an empty name and a stale form
 * token. Tests that need an existing member use Fixture.Member with the fixed name memfix, which
 * registers it at most once per run. The extern alias reaches the library's Security class to
 * build a token.
 */
extern alias lib;
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    public class MemberTests
    {
        private const string Name = "memfix";

        [Fact]
        public void RegisterThenSignIn()
        {
            string Username = Browser.Unique("mem");
            Browser Guest = new Browser();
            string Form = Guest.Get("Main/Member/JoinIn.aspx");
            Browser.Clean(Form);
            string Html = Guest.Post("Main/Member/JoinIned.aspx", ("Username", Username), ("Password", "pw1"), ("Sex", "2"), ("BirthdayYear", "1990"),
                ("BirthdayMonth", "5"), ("BirthdayDay", "6"), ("Email", Username + "@localhost"), ("VerityId", Browser.VerityId(Form)));
            Browser.Clean(Html);
            Assert.Contains("注册成功", Html);
            Guest.SignIn(Username, "pw1");
            // After sign-in, the member bar on the home page must show the new name.
            Assert.Contains("class=\"username\">" + Username + "<", Guest.Get("Default.aspx"));
        }

        [Fact]
        public void AdministratorSeesTheMemberBar()
        {
            string Html = Browser.Admin().Get("Default.aspx");
            Browser.Clean(Html);
            Assert.Contains("class=\"username\">admin<", Html);
            Assert.Contains("Main/Member/SignOut.aspx", Html);
        }

        [Fact]
        public void SignOutShowsTheAnonymousBar()
        {
            Browser Admin = Browser.Admin();
            string Html = Admin.Get("Main/Member/SignOut.aspx");
            Assert.Contains("您好，欢迎访问！", Html);
            // The same browser, holding whatever cookies sign-out left, must see the anonymous
            // bar.
            Assert.DoesNotContain("class=\"username\"", Admin.Get("Default.aspx"));
        }

        [Fact]
        public void ForgottenPasswordIsMailed()
        {
            Fixture.Member(Name);
            Browser Guest = new Browser();
            string Form = Guest.Get("Main/Member/Forget.aspx");
            string Html = Guest.Post("Main/Member/Forgeted.aspx", ("Username", Name), ("Email", Name + "@localhost"), ("VerityId", Browser.VerityId(Form)));
            Browser.Clean(Html);
            Assert.Contains("密码找回成功", Html);
            // SITE_MAIL must be set, and mails are expected as files in its new subfolder.
            string Mails = Path.Combine(Environment.GetEnvironmentVariable("SITE_MAIL"), "new");
            // Among the mails to this member, one must have a body that, taken after the first
            // blank line with whitespace removed, Base64-decodes to UTF-8 text containing the
            // password.
            Assert.Contains(Directory.GetFiles(Mails).Select(File.ReadAllText).Where(m => m.Contains("To: " + Name + "@localhost")), m =>
                Encoding.UTF8.GetString(Convert.FromBase64String(Regex.Replace(Regex.Split(m, @"\r?\n\r?\n", RegexOptions.None)[1], @"\s", ""))).Contains(Fixture.Password));
        }

        [Fact]
        public void HomePageShowsNameAndCounts()
        {
            string Html = new Browser().Get("Main/Home/Default.aspx?UserId=1");
            Browser.Clean(Html);
            Assert.Contains("用户名：admin", Html);
            // Counts elements shaped like data-class="N">N</b>, and the page must show exactly
            // seven.
            Assert.Equal(7, Regex.Matches(Html, "data-class=\"\\d+\">\\d+</b>").Count);
        }

        [Fact]
        public void WrongPasswordIsRefused() => Assert.Contains("密码不正确。", new Browser().SignIn("admin", "wrong"));

        [Fact]
        public void EmptyUserNameIsRefused()
        {
            Browser Guest = new Browser();
            string Form = Guest.Get("Main/Member/JoinIn.aspx");
            Assert.Contains("用户名不能为空", Guest.Post("Main/Member/JoinIned.aspx", ("Username", ""), ("Password", "pw1"), ("VerityId", Browser.VerityId(Form))));
        }

        [Fact]
        public void StaleVerityIdIsRefused()
        {
            // Encrypts the file time for the start of the previous hour, for example 13:00:00 when
            // run at 14:37. This gives an hour-old token that sign-in must refuse.
            string Stale = lib::Belsalia.Security.Encrypt(DateTime.Parse(DateTime.Now.AddHours(-1).ToString("yyyy-MM-dd HH:00:00")).ToFileTime().ToString(), null);
            Browser Guest = new Browser();
            Guest.Get("Main/Member/SignIn.aspx");
            // The correct admin password is posted, so the refusal comes from the token alone.
            string Html = Guest.Post("Main/Member/SignIned.aspx", ("Username", "admin"), ("Password", "admin888"), ("VerityId", Stale));
            Assert.Contains("非正常意外操作", Html);
        }

        [Fact]
        public void RememberedMemberStaysSignedInByCookie()
        {
            Fixture.Member(Name);
            Browser Member = new Browser();
            Member.SignIn(Name, Fixture.Password, true);
            Browser Returning = new Browser();
            // Only the EasyFRMS_Ticket cookie is copied into a fresh browser. Signing in with
            // Remember=true above must have set it, and it alone must sign the member in.
            Returning.Cookies.Add(Member.Cookies.GetCookies(new Uri(Browser.Root))["EasyFRMS_Ticket"]);
            Assert.Contains("class=\"username\">" + Name + "<", Returning.Get("Default.aspx"));
        }
    }
}
