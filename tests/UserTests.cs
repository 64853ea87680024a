/*
 * Exercises user administration (users, grades, levels and extension fields) by posting forms as
 * the administrator and reading ids and results back out of list and detail pages with regular
 * expressions. Find, IdOf and Delete scrape the HTML for ids and tokens, while Create, Add and
 * Move fetch their form page first so that Token can supply the VerityId. Names come from
 * Browser.Unique, so each run works on fresh records. try/finally with DeleteUsers removes users
 * by prefix, and grades, levels and fields are deleted only afterwards, because a grade or level
 * that still has users refuses deletion.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Site.Tests
{
    /// <summary>Control panel, users and their groupings, as the administrator. Every test deletes the users it creates.</summary>
    public class UserTests
    {
        /// <summary>
        /// Prefix of every page these tests visit.
        /// </summary>
        private const string Sys = "Main/System/";
        /// <summary>
        /// Image bytes sent as the avatar file a.png in the edit test.
        /// </summary>
        private static readonly byte[] Png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAQAAAAECAIAAAAmkwkpAAAAEElEQVR4nGP4z8AARwzEcQCukw/x0F8jngAAAABJRU5ErkJggg==");

        /// <summary>
        /// GETs a form page and extracts the VerityId that the following post must carry.
        /// </summary>
        private static string Token(Browser b, string Page) => Browser.VerityId(b.Get(Page));

        /// <summary>
        /// Usernames may be a comma-separated list, which creates one user per name, all with the
        /// same password; the manager test signs in with that password. A GradeId or LevelId of 0
        /// is what callers pass when they don't choose one.
        /// </summary>
        private static string Create(Browser b, string Names, int GradeId = 0, int LevelId = 0) =>
            b.Post(Sys + "User/Create.aspx", ("Usernames", Names), ("Password", "secret1"), ("GradeId", GradeId.ToString()),
                ("LevelId", LevelId.ToString()), ("VerityId", Token(b, Sys + "User/Create.aspx")));

        /// <summary>Users of the list page (UserId by name) for a query such as "Key=usr&amp;LevelId=3".</summary>
        private static Dictionary<string, int> Find(Browser b, string Query)
        {
            // Appends PageSize=100 unless the caller set a page size, so an ordinary search fits
            // on one page.
            string Html = b.Get(Sys + "User/Default.aspx?" + (Query.Contains("PageSize") ? Query : Query + "&PageSize=100"));
            Browser.Clean(Html);
            // Each Detail link yields its name and id; for example, Detail.aspx?UserId=42">usrXa<
            // gives usrXa → 42. A name that appears twice would make ToDictionary throw.
            return Regex.Matches(Html, "Detail\\.aspx\\?UserId=(\\d+)\">([^<]*)<").Cast<Match>().ToDictionary(m => m.Groups[2].Value, m => int.Parse(m.Groups[1].Value));
        }

        private static void DeleteUsers(Browser b, string Prefix)
        {
            // Removes only the users on the first result page for the prefix, so at most 100 per
            // call.
            foreach (int Id in Find(b, "Key=" + Prefix).Values) Delete(b, "User", Id);
        }

        /// <summary>The id of a grade, level or extension field by its name, from its list page.</summary>
        private static int IdOf(Browser b, string Area, string Name) =>
            int.Parse(Regex.Match(b.Get(Sys + Area + "/Default.aspx"), "Detail\\.aspx\\?" + Area + "Id=(\\d+)\">" + Name + "<").Groups[1].Value);

        /// <summary>
        /// Appends a token fetched from the same Add page to the caller's fields.
        /// </summary>
        private static string Add(Browser b, string Area, params (string, string)[] Fields) =>
            b.Post(Sys + Area + "/Add.aspx", Fields.Concat(new[] { ("VerityId", Token(b, Sys + Area + "/Add.aspx")) }).ToArray());

        /// <summary>
        /// The token is read from the source's own Move page; every user of From ends up under
        /// TargetId, as the grade and level tests show.
        /// </summary>
        private static string Move(Browser b, string Area, int From, int To) =>
            b.Post(Sys + Area + "/Move.aspx", (Area + "Id", From.ToString()), ("TargetId", To.ToString()),
                ("VerityId", Token(b, Sys + Area + "/Move.aspx?" + Area + "Id=" + From)));

        /// <summary>
        /// The detail page carries the delete link, and the first VerityId found on it is used for
        /// the delete request.
        /// </summary>
        private static string Delete(Browser b, string Area, int Id)
        {
            string Detail = b.Get(Sys + Area + "/Detail.aspx?" + Area + "Id=" + Id);
            Browser.Clean(Detail);
            return b.Get(Sys + Area + "/Delete.aspx?" + Area + "Id=" + Id + "&VerityId=" + Regex.Match(Detail, "VerityId=([0-9A-F]+)").Groups[1].Value);
        }

        [Fact]
        public void CreateThreeUsersAndFindThemBySearchGradeAndLevel()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            try
            {
                // Three users share grade 1 and level 3; the success message is checked for the
                // last name.
                string Result = Create(Admin, P + "a," + P + "b," + P + "c", 1, 3);
                Assert.Contains("注册新用户（" + P + "c）成功", Result);
                Assert.Equal(3, Find(Admin, "Key=" + P).Count);
                Assert.Equal(3, Find(Admin, "GradeId=1").Keys.Count(n => n.StartsWith(P)));
                Assert.Equal(3, Find(Admin, "LevelId=3").Keys.Count(n => n.StartsWith(P)));
                // Sorted by name descending with two per page: page one holds c then b, and page
                // two holds only a.
                Assert.Equal(new[] { P + "c", P + "b" }, Find(Admin, "Key=" + P + "&PageSize=2&Order=Username+Desc").Keys);
                Assert.Equal(new[] { P + "a" }, Find(Admin, "Key=" + P + "&PageSize=2&Order=Username+Desc&PageId=2").Keys);
                // None of the new users has level 2, so this combined filter must return nothing.
                Assert.Empty(Find(Admin, "LevelId=2&Key=" + P));
            }
            finally { DeleteUsers(Admin, P); }
        }

        [Fact]
        public void EditUserShowsOnDetailAndAvatarClears()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            Fixture.StorageId();
            try
            {
                Create(Admin, P);
                int Id = Find(Admin, "Key=" + P)[P];
                // One edit page supplies the token for the multipart upload below.
                string Edit = Admin.Get(Sys + "User/Edit.aspx?UserId=" + Id);
                Browser.Clean(Edit);
                // Level 2 shows on the detail page as 超级管理员, and Capacity 50 shows as 50 MB.
                string Detail = Admin.Upload(Sys + "User/Edit.aspx", new[] { ("UserId", Id.ToString()), ("Password", ""), ("Sex", "2"),
                    ("BirthdayYear", "1990"), ("BirthdayMonth", "5"), ("BirthdayDay", "6"), ("Email", P + "@example.com"), ("GradeId", "1"),
                    ("LevelId", "2"), ("Capacity", "50"), ("VerityId", Browser.VerityId(Edit)) }, ("UploadFile", "a.png", Png));
                Assert.Contains("修改用户（" + P + "）信息成功", Detail);
                Detail = Admin.Get(Sys + "User/Detail.aspx?UserId=" + Id);
                Browser.Clean(Detail);
                Assert.Contains(P + "@example.com", Detail);
                Assert.Contains(">超级管理员<", Detail);
                Assert.Contains(">50 MB<", Detail);
                // Takes the avatar path from the img src, with any leading slash dropped, so it
                // can be fetched relative to the site.
                string Header = Regex.Match(Detail, "src=\"/?(Data/Header/[^\"]+)\"").Groups[1].Value;
                Assert.NotEmpty(Admin.GetBytes(Header));
                // A clear without a token is refused, and the image must still be served
                // afterwards.
                Assert.Contains("非正常意外操作", Admin.Get(Sys + "User/HeaderClear.aspx?UserId=" + Id));
                Assert.NotEmpty(Admin.GetBytes(Header));
                // The token comes from the detail page fetched above; after the clear, no
                // Data/Header/ reference is left.
                Detail = Admin.Get(Sys + "User/HeaderClear.aspx?UserId=" + Id + "&VerityId=" + Regex.Match(Detail, "VerityId=([0-9A-F]+)").Groups[1].Value);
                Assert.Contains("取消用户（" + P + "）头像成功", Detail);
                Assert.DoesNotContain("Data/Header/", Admin.Get(Sys + "User/Detail.aspx?UserId=" + Id));
            }
            finally { DeleteUsers(Admin, P); }
        }

        [Fact]
        public void DeletedUserIsNoLongerFound()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            Create(Admin, P);
            int Id = Find(Admin, "Key=" + P)[P];
            Assert.Contains("非正常意外操作", Admin.Get(Sys + "User/Delete.aspx?UserId=" + Id));
            // The delete link is taken from the list page, because a bare delete without a token
            // was just refused.
            string Link = Regex.Match(Admin.Get(Sys + "User/Default.aspx?Key=" + P), "User/Delete\\.aspx\\?UserId=" + Id + "&amp;VerityId=[0-9A-F]+").Value;
            string Result = Admin.Get(Sys + Link.Replace("&amp;", "&"));
            Assert.Contains("删除用户（" + P + "）成功", Result);
            Assert.Empty(Find(Admin, "Key=" + P));
        }

        [Fact]
        public void EditWithoutAvatarShowsExtensionAsText()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            // A type 1 extension field, stored on the user below through the form field UserExtand
            // plus the field's id.
            Add(Admin, "Extand", ("Name", P), ("Remark", ""), ("Type", "1"), ("DefaultValue", ""));
            int Field = IdOf(Admin, "Extand", P);
            try
            {
                Create(Admin, P);
                int Id = Find(Admin, "Key=" + P)[P];
                string Detail = Admin.Post(Sys + "User/Edit.aspx", ("UserId", Id.ToString()), ("Password", ""), ("Sex", "1"), ("BirthdayYear", "1990"),
                    ("BirthdayMonth", "5"), ("BirthdayDay", "6"), ("Email", ""), ("GradeId", "1"), ("LevelId", "3"), ("Capacity", "10"),
                    ("UserExtand" + Field, "<b>v"), ("VerityId", Token(Admin, Sys + "User/Edit.aspx?UserId=" + Id)));
                Assert.Contains("修改用户（" + P + "）信息成功", Detail);
                Detail = Admin.Get(Sys + "User/Detail.aspx?UserId=" + Id);
                // The stored value must come back HTML-encoded, never as raw markup.
                Assert.Contains("&lt;b&gt;v", Detail);
                Assert.DoesNotContain("<b>v", Detail);
            }
            finally { DeleteUsers(Admin, P); }
            // The field is deleted only after its users have been removed.
            Delete(Admin, "Extand", Field);
        }

        [Fact]
        public void GroupManagerCannotReachAnotherGroupsUser()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            // SetUser 1 gives this level user management, and the new grade keeps the manager
            // apart from grade 1, where the other user lives.
            Add(Admin, "Level", ("Name", P), ("Remark", ""), ("SetUser", "1"), ("Capacity", "0"));
            Add(Admin, "Grade", ("Name", P), ("Remark", ""));
            int Level = IdOf(Admin, "Level", P), Grade = IdOf(Admin, "Grade", P);
            try
            {
                Create(Admin, P + "m", Grade, Level);
                Create(Admin, P + "o", 1, 3);
                int Other = Find(Admin, "Key=" + P + "o")[P + "o"];
                Browser Manager = new Browser();
                Manager.SignIn(P + "m", "secret1");
                // Edit, detail and delete pages for a user of another grade must all be refused.
                foreach (string Page in new[] { "Edit", "Detail", "Delete" })
                    Assert.Contains("很抱歉，您没有用户管理权限", Manager.Get(Sys + "User/" + Page + ".aspx?UserId=" + Other));
                // The refused delete must have left the other user in place.
                Assert.Contains(P + "o", Find(Admin, "Key=" + P).Keys);
            }
            finally { DeleteUsers(Admin, P); }
            Delete(Admin, "Level", Level);
            Delete(Admin, "Grade", Grade);
        }

        [Fact]
        public void GradeNameIsShownAsText()
        {
            Browser Admin = Browser.Admin();
            // The name carries markup, and Shown is its HTML-encoded form, which is how the list
            // and option text must present it.
            string P = Browser.Unique("usr") + "<b>", Shown = System.Net.WebUtility.HtmlEncode(P);
            Add(Admin, "Grade", ("Name", P), ("Remark", ""));
            int Grade = IdOf(Admin, "Grade", Shown), File = Fixture.Upload(Admin, Fixture.StorageId(), 0, Browser.Unique("usr") + ".zip", new byte[] { 80, 75 });
            try
            {
                Assert.Contains(">" + Shown + "</option>", Admin.Get(Sys + "User/Create.aspx"));
                // Grants the grade read permission on the uploaded file; with OwnerType 1 the
                // permission list labels the owner 分组.
                string List = Admin.Post("Main/Unknown/PopemAdd.aspx?ClassName=Unknown", ("FileId", File.ToString()), ("OwnerId", Grade.ToString()), ("OwnerType", "1"), ("PopemRead", "1"));
                Assert.Contains("<td>" + Shown + "</td><td>分组</td>", List);
            }
            finally { Admin.Get($"Main/Handler/Action.ashx?Do=PopemDelete&ResourceId={File}&ResourceType=3&OwnerId={Grade}&OwnerType=1"); }
            Delete(Admin, "Grade", Grade);
        }

        [Fact]
        public void ExtensionFieldWithPresetsAppearsOnRegistration()
        {
            Browser Admin = Browser.Admin();
            string Name = Browser.Unique("usr");
            Assert.Contains("新增用户扩展属性（" + Name + "）成功", Add(Admin, "Extand", ("Name", Name), ("Remark", ""), ("Type", "2"), ("DefaultValue", "")));
            int Id = IdOf(Admin, "Extand", Name);
            // AddItems takes a comma-separated list and adds each value as a preset.
            string Detail = Admin.Post(Sys + "Extand/Detail.aspx", ("ExtandId", Id.ToString()), ("Do", "AddItems"), ("Items", "读书,音乐"),
                ("VerityId", Token(Admin, Sys + "Extand/Detail.aspx?ExtandId=" + Id)));
            Assert.Contains("添加预设值（音乐）成功", Detail);
            // A fresh Browser without a sign-in loads the registration page, which must offer a
            // select with a -Name- placeholder and the presets in order.
            string Join = new Browser().Get("Main/Member/JoinIn.aspx");
            Assert.Matches("<select id=\"UserExtand" + Id + "\" name=\"UserExtand" + Id + "\"[^>]*><option value=\"\">-" + Name + "-</option><option value=\"读书\">读书</option><option value=\"音乐\">音乐</option>", Join);
            Assert.Contains("删除用户扩展属性（" + Name + "）成功", Delete(Admin, "Extand", Id));
            // Once the field is deleted, registration no longer shows it.
            Assert.DoesNotContain("UserExtand" + Id, new Browser().Get("Main/Member/JoinIn.aspx"));
        }

        [Fact]
        public void LevelTakesMovedUsersAndCannotBeDeletedWhileItHasThem()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            Fixture.StorageId();
            Add(Admin, "Level", ("Name", P + "a"), ("Remark", ""), ("Capacity", "0"));
            // B is the level users are moved into; its 100 capacity and SetRegister 1 come back on
            // its detail page as 100 MB and data-register="1".
            Assert.Contains("新增用户分级（" + P + "b）成功", Add(Admin, "Level", ("Name", P + "b"), ("Remark", ""), ("SetRegister", "1"), ("Capacity", "100")));
            int A = IdOf(Admin, "Level", P + "a"), B = IdOf(Admin, "Level", P + "b");
            try
            {
                Create(Admin, P + "x," + P + "y", 0, A);
                Assert.Contains("成功", Move(Admin, "Level", A, B));
                string Detail = Admin.Get(Sys + "Level/Detail.aspx?LevelId=" + B);
                // Both users moved from A now count under B.
                Assert.Contains("<span id=\"Users\">2</span>", Detail);
                Assert.Contains("100 MB", Detail);
                Assert.Contains("data-register=\"1\"", Detail);
                Assert.Equal(2, Find(Admin, "LevelId=" + B).Count);
                // A level with users refuses deletion; after the finally block has removed the
                // users, both deletes below succeed.
                Assert.Contains("用户分级还有用户不能删除", Delete(Admin, "Level", B));
            }
            finally { DeleteUsers(Admin, P); }
            Assert.Contains("删除用户分级（" + P + "b）成功", Delete(Admin, "Level", B));
            Assert.Contains("删除用户分级（" + P + "a）成功", Delete(Admin, "Level", A));
        }

        [Fact]
        public void GradeTakesMovedUsersAndCannotBeDeletedWhileItHasThem()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            Add(Admin, "Grade", ("Name", P + "a"), ("Remark", ""));
            Assert.Contains("新增用户分组（" + P + "b）成功", Add(Admin, "Grade", ("Name", P + "b"), ("Remark", "")));
            int A = IdOf(Admin, "Grade", P + "a"), B = IdOf(Admin, "Grade", P + "b");
            try
            {
                // Same flow as the level test but for grades; users get level 0 here.
                Create(Admin, P + "x," + P + "y", A, 0);
                Assert.Contains("成功", Move(Admin, "Grade", A, B));
                Assert.Contains("<span id=\"Users\">2</span>", Admin.Get(Sys + "Grade/Detail.aspx?GradeId=" + B));
                Assert.Equal(2, Find(Admin, "GradeId=" + B).Count);
                // A grade with users refuses deletion until the finally block removes them.
                Assert.Contains("用户分组还有用户不能删除", Delete(Admin, "Grade", B));
            }
            finally { DeleteUsers(Admin, P); }
            Assert.Contains("删除用户分组（" + P + "b）成功", Delete(Admin, "Grade", B));
            Assert.Contains("删除用户分组（" + P + "a）成功", Delete(Admin, "Grade", A));
        }

        [Fact]
        public void CreatingPastTheFreeLimitIsRefused()
        {
            Browser Admin = Browser.Admin();
            string P = Browser.Unique("usr");
            try
            {
                // Range(10, 22) gives the names P10 through P31, 22 users in one request.
                string Result = Create(Admin, string.Join(",", Enumerable.Range(10, 22).Select(i => P + i)));
                // The refusal names P31, the last of the 22, and the full list then holds 21
                // users, so this test depends on how many other users exist at that moment.
                Assert.Contains("创建新用户（" + P + "31）失败，非商业版授权系统最多不能超过 20 个用户", Result);
                Assert.Equal(21, Find(Admin, "").Count);
            }
            finally { DeleteUsers(Admin, P); }
            // Cleanup must leave no user with the prefix.
            Assert.Empty(Find(Admin, "Key=" + P));
        }

        [Fact]
        public void DuplicateUserNameIsRefused()
        {
            Browser Admin = Browser.Admin();
            // Creating a user named admin must fail, because the administrator already uses that
            // name.
            Assert.Contains("用户名（admin）已被使用", Create(Admin, "admin"));
        }
    }
}
