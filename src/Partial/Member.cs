/*
 * Renders the member-area pages (meta tags, header, registration, sign-in and password recovery)
 * by loading HTML templates from Template\Member under the site's physical path through WebCache,
 * filling their $Name$ placeholders and writing the text straight to the current HTTP response.
 * The form pages JoinIn, SignIn and Forget embed a value from Process.Common.GetVerityId. The
 * result pages JoinIned and Forgeted read that value back from the request with the form fields
 * and hand everything to Process.User. Every method is static and relies on HttpContext.Current,
 * so each works only while a request is being served.
 */
using System;
using System.Web;
using System.Text;
using Belsalia;
using Belsalia.Data;
using Belsalia.Handler;
using Belsalia.Extand;
using Belsalia.Component;

namespace Partial
{
    public class Member
    {
        /// <summary>
        /// 在页面输出 - SEO优化标签（关键字和描述）
        /// </summary>
        public static void Meta(string Title)
        {
            string sTemplate = Current.PhysicalPath + "Template\\Member\\Meta.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            // When Base.IsNull(Title) is true the placeholder becomes just Setting.Name; otherwise
            // the page title is prefixed, e.g. Title "Login" and Setting.Name "Site" give "Login -
            // Site". StringBuilder.Replace swaps every occurrence, so the template may use $Title$
            // more than once.
            sbResult.Replace("$Title$", ((Base.IsNull(Title)) ? "" : Title + " - ") + Setting.Name);
            sbResult.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(sbResult.ToString());
        }
        /// <summary>
        /// 在页面输出 - 页眉信息
        /// </summary>
        public static void Head(string Title)
        {
            string sTemplate = Current.PhysicalPath + "Template\\Member\\Head.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            // Unlike Meta, the title is inserted exactly as passed, with no site name appended and
            // no empty-title handling.
            sbResult.Replace("$Title$", Title);
            sbResult.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 新用户注册表单
        /// </summary>
        public static void JoinIn()
        {
            // The two redirects below run in this order, so a signed-in user (UserId > 0) goes to
            // the personal page even when registration is closed; only anonymous visitors are sent
            // to UnJoinIn when SetRegister is false.
            DbTicket Ticket = Process.User.GetTicket(false);
            if (Ticket.UserId > 0)
            {
                HttpContext.Current.Response.Redirect(Current.Path + "Main/Personal/Default.aspx");
                return;
            }
            if (Ticket.SetRegister == false)
            {
                HttpContext.Current.Response.Redirect(Current.Path + "Main/Member/UnJoinIn.aspx");
                return;
            }

            string sTemplate = Current.PhysicalPath + "Template\\Member\\JoinIn.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            sbResult.Replace("$Local$", Current.Path);
            // The extra profile fields rendered here are read back by JoinIned from request keys
            // that start with "UserExtand".
            sbResult.Replace("$Extands$", Process.Extand.JoinInExtands());
            sbResult.Replace("$VerityId$", Process.Common.GetVerityId());
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 新用户注册结果
        /// </summary>
        public static void JoinIned()
        {
            string Username = HttpContext.Current.Request.Params["Username"];
            string Password = HttpContext.Current.Request.Params["Password"];
            int Sex = Base.ToInt(HttpContext.Current.Request.Params["Sex"]);
            // A missing birthday part falls back to 1800, 1 or 1, so a form with only month 5 and
            // day 3 yields the string "1800-5-3" for Base.ToDateTime.
            int BirthdayYear = Base.IsNull(HttpContext.Current.Request.Params["BirthdayYear"]) ? 1800 : Base.ToInt(HttpContext.Current.Request.Params["BirthdayYear"]);
            int BirthdayMonth = Base.IsNull(HttpContext.Current.Request.Params["BirthdayMonth"]) ? 1 : Base.ToInt(HttpContext.Current.Request.Params["BirthdayMonth"]);
            int BirthdayDay = Base.IsNull(HttpContext.Current.Request.Params["BirthdayDay"]) ? 1 : Base.ToInt(HttpContext.Current.Request.Params["BirthdayDay"]);
            DateTime Birthday = Base.ToDateTime(BirthdayYear + "-" + BirthdayMonth + "-" + BirthdayDay);
            string Email = HttpContext.Current.Request.Params["Email"];
            string VerityId = HttpContext.Current.Request.Params["VerityId"];

            SHashTable Param = new SHashTable();
            //遍历个人属性数据集
            string[] Keys = HttpContext.Current.Request.Params.AllKeys;
            // Collects optional profile values: a key such as "UserExtand12" gives id 12, which is
            // looked up with SqlDbExtand.Detail. The value is stored under the extension's Name
            // only when that lookup returns an object and the posted value is not empty; any other
            // key is ignored.
            for (int i = 0; i < Keys.Length; i++)
            {
                string sKeyName = Keys[i];
                if (sKeyName.StartsWith("UserExtand"))
                {
                    int iExtandId = Base.ToInt(sKeyName.Replace("UserExtand", ""));
                    DbExtand Extand = SqlDbExtand.Detail(iExtandId);
                    if (Extand != null && !Base.IsNull(HttpContext.Current.Request.Params[sKeyName]))
                        Param.Add(Extand.Name, HttpContext.Current.Request.Params[sKeyName]);
                }
            }

            // A Result value of 0 is treated as success throughout the rest of this method; any
            // other value is treated as failure.
            ResultData Result = Process.User.DoJoinIn(Username, Password, Sex, Birthday, Email, 0, 0, Param, VerityId);

            string sTemplate = Current.PhysicalPath + "Template\\Member\\JoinIned.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            string sMessage = Result.Message;
            // On success the service message is replaced by a summary of the submitted username
            // and email, both HTML-encoded before being placed in the markup; on failure
            // Result.Message is used as returned.
            if (Result.Result == 0)
            {
                sMessage = "您的注册信息如下：<br />";
                sMessage += "&nbsp; &nbsp; &nbsp; &nbsp; &nbsp; 用户名：<label>" + HttpUtility.HtmlEncode(Username) + "</label><br />";
                sMessage += "&nbsp; &nbsp; &nbsp; &nbsp; 电子邮箱：<label>" + HttpUtility.HtmlEncode(Email) + "</label>";
            }
            sbResult.Replace("$Local$", Current.Path);
            sbResult.Replace("$Result$", Result.Result == 0 ? "success" : "failed");
            sbResult.Replace("$Title$", Result.Result == 0 ? "恭喜您！新用户注册成功。" : "很抱歉！新用户注册失败。");
            sbResult.Replace("$Message$", sMessage);
            sbResult.Replace("$Button2$", Result.Result == 0 ? "马上登录" : "返回上一页");
            // The second button leads to the sign-in page after success and steps back in browser
            // history after failure, so the user can correct the form.
            sbResult.Replace("$Button2Script$", Result.Result == 0 ? "GoUrl('" + Current.Path + "Main/Member/SignIn.aspx')" : "GoBack();");
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 注册已关闭提示
        /// </summary>
        public static void UnJoinIn()
        {
            // Target of the redirect from JoinIn when the ticket reports that registration is
            // closed; it only fills the path placeholder.
            string sTemplate = Current.PhysicalPath + "Template\\Member\\UnJoinIn.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            sbResult.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 用户登录表单
        /// </summary>
        public static void SignIn()
        {
            string sTemplate = Current.PhysicalPath + "Template\\Member\\SignIn.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            sbResult.Replace("$Local$", Current.Path);
            // The $Result$ slot is filled from Control.Result().
            sbResult.Replace("$Result$", Control.Result());
            sbResult.Replace("$VerityId$", Process.Common.GetVerityId());
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 账号密码找回表单
        /// </summary>
        public static void Forget()
        {
            string sTemplate = Current.PhysicalPath + "Template\\Member\\Forget.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            sbResult.Replace("$Local$", Current.Path);
            // The VerityId placed here must come back with the posted form, since Forgeted passes
            // it to Process.User.DoForget together with the username and email.
            sbResult.Replace("$VerityId$", Process.Common.GetVerityId());
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 账号密码找回
        /// </summary>
        public static void Forgeted()
        {
            string Username = HttpContext.Current.Request.Params["Username"];
            string Email = HttpContext.Current.Request.Params["Email"];
            string VerityId = HttpContext.Current.Request.Params["VerityId"];

            // As in JoinIned, Result == 0 selects the success title, the sign-in button and the
            // GoUrl script; here the message text is always taken from Result.Message.
            ResultData Result = Process.User.DoForget(Username, Email, VerityId);

            string sTemplate = Current.PhysicalPath + "Template\\Member\\Forgeted.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            sbResult.Replace("$Local$", Current.Path);
            sbResult.Replace("$Result$", Result.Result == 0 ? "success" : "failed");
            sbResult.Replace("$Title$", Result.Result == 0 ? "恭喜您！密码找回成功。" : "很抱歉！密码找回失败。");
            sbResult.Replace("$Message$", Result.Message);
            sbResult.Replace("$Button2$", Result.Result == 0 ? "马上登录" : "返回上一页");
            sbResult.Replace("$Button2Script$", Result.Result == 0 ? "GoUrl('" + Current.Path + "Main/Member/SignIn.aspx')" : "GoBack();");
            HttpContext.Current.Response.Write(sbResult.ToString());
        }
    }
}
