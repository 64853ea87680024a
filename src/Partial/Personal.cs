/*
 * Renders the pages of a signed-in member's personal area and writes them straight into the
 * current HTTP response. Each method loads a template file from under Current.PhysicalPath through
 * WebCache with a one-hour expiry, replaces $Name$ tokens with values from the ticket, the user
 * record and other database lookups, and writes the result. The list pages use a TemplateDataList
 * split into Header, Item, Page and Footer parts, written in that order, with each SDataSet row
 * filling a fresh copy of Item through R[Column] tokens. Taskbar is the only method that deals
 * with a missing login: it clears the stored ticket, puts a result message in session and
 * redirects to the sign-in page.
 */
using Belsalia;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Handler;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;
using System.Web;
using static Belsalia.Base;

namespace Partial
{
    /// <summary>
    /// Holds only static methods and keeps no fields, so every call reads its context afresh
    /// through Current and HttpContext.Current.
    /// </summary>
    public class Personal
    {
        #region 静态方法 Meta(string Title) 生成模板首页Meta代码
        /// <summary>
        /// 生成模板首页Meta代码
        /// </summary>
        /// <param name="Title">标题</param>
        public static void Meta(string Title)
        {
            // The backslash path is joined onto PhysicalPath, so the Template folder must sit
            // under the site's physical root for the lookup to resolve.
            string templateFile = Current.PhysicalPath + "Template\\Personal\\Meta.htm";

            // The cached template string is copied into a StringBuilder, so the Replace calls
            // below work on that copy and leave the string returned by GetTemplate as it was.
            string templateContent = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
            StringBuilder templateBuilder = new StringBuilder(templateContent);

            // With Title "Inbox" and Setting.Name "Site" the token becomes "Inbox - Site"; when
            // IsNull(Title) holds, only "Site" is written, with no dangling separator.
            templateBuilder.Replace("$Title$", (IsNull(Title) ? "" : Title + " - ") + Setting.Name);
            // Current.Path is the base for relative links inside the template, and every method in
            // this class fills $Local$ with it.
            templateBuilder.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(templateBuilder.ToString());
        }
        #endregion

        #region 静态方法 Taskbar() 生成模板任务栏代码
        /// <summary>
        /// 生成模板任务栏代码
        /// </summary>
        public static void Taskbar()
        {
            // A ticket whose UserId is zero or negative skips the whole block and falls through to
            // the sign-in redirect at the end of the method.
            DbTicket ticket = Process.User.GetTicket(false);
            if (ticket.UserId > 0)
            {
                // A positive id with no matching user record means the ticket points at nobody;
                // the code after this if clears it before redirecting.
                DbUser user = SqlDbUser.Detail(ticket.UserId, false);
                if (user != null)
                {
                    //获取模板
                    string templateFile = Current.PhysicalPath + "Template\\Common\\Person.htm";

                    string templateContent = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
                    StringBuilder templateBuilder = new StringBuilder(templateContent);

                    templateBuilder.Replace("$Local$", Current.Path);
                    templateBuilder.Replace("$Messages$", "<b>(" + user.Messages + ")</b>");
                    templateBuilder.Replace("$Username$", user.Username);
                    templateBuilder.Replace("$Capacity$", ToSize(user.Capacity));
                    templateBuilder.Replace("$Used$", ToSize(user.Used));
                    // Used divided by Capacity, times 100, floored; Used 300 and Capacity 1000
                    // give "30%". The cast makes the division floating point, because two integer
                    // fields would otherwise divide to 0 whenever Used is below Capacity.
                    templateBuilder.Replace("$Present$", Math.Floor((double)user.Used / user.Capacity * 100) + "%");

                    HttpContext.Current.Response.Write(templateBuilder.ToString());

                    // Returning here keeps a signed-in request from reaching the redirect below.
                    return;
                }

                // Writes null into both the ticket cookie and the ticket session entry, so the
                // stale ticket is not read again on later requests.
                Current.Cookie("EasyFRMS_Ticket", null, DateTime.Now.AddHours(1));
                Current.Session("EasyFRMS_Ticket", null);
            }

            // The message is put into session before the redirect because Response.Redirect ends
            // the current response and no other output follows.
            ResultData data = new ResultData();
            data.Result = 1;
            data.Message = "您还没有登录或者已离开太久。";
            Current.Session("EasyFRMS_Result", data);

            // ToFileTime returns a different number on each call, so each redirect URL differs.
            HttpContext.Current.Response.Redirect(Current.Path + "Main/Member/SignIn.aspx?d=" + DateTime.Now.ToFileTime());
        }
        #endregion

        #region 静态方法 Default() 生成模板首页代码
        /// <summary>
        /// 生成模板首页代码
        /// </summary>
        public static void Default()
        {
            string templateFile = Current.PhysicalPath + "Template\\Personal\\Default.htm";

            string templateContent = WebCache.GetTemplate(templateFile, DateTime.Now.AddHours(1));
            StringBuilder templateBuilder = new StringBuilder(templateContent);

            // Unlike Taskbar, this method does not redirect when the user is missing: a null user
            // leaves grade and level null, and every token below gets its fallback text.
            DbUser user = SqlDbUser.Detail(Process.User.GetTicket(false).UserId, true);
            DbGrade grade = user == null ? null : SqlDbGrade.Detail(user.GradeId);
            DbLevel level = user == null ? null : SqlDbLevel.Detail(user.LevelId);

            string username = user == null ? "匿名访客" : user.Username;
            string sexname = user == null ? "未知" : user.SexName;
            // A birthday earlier than a hundred years before now is shown as 未知, just like a
            // missing user; any other date is shown in the long date format.
            string birthday = user == null ? "未知" : (user.Birthday < DateTime.Now.AddYears(-100)) ? "未知" : user.Birthday.ToLongDateString();
            string gradename = grade == null ? "未分组" : grade.Name;
            string levelname = level == null ? "未分级" : level.Name;
            // The default header image is used when there is no user or when the stored header is
            // empty by IsNull.
            string header = user == null ? "Template/Image/header_not.gif" : IsNull(user.Header) ? "Template/Image/header_not.gif" : user.Header;

            templateBuilder.Replace("$Local$", Current.Path);
            templateBuilder.Replace("$Result$", Control.Result());
            templateBuilder.Replace("$VerityId$", Process.Common.GetVerityId());
            templateBuilder.Replace("$Messages$", Process.Message.GetMessageList());
            templateBuilder.Replace("$Logs$", Process.Log.GetLogs(-1));
            templateBuilder.Replace("$Username$", username);
            templateBuilder.Replace("$SexName$", sexname);
            templateBuilder.Replace("$BirthdayName$", birthday);
            templateBuilder.Replace("$GradeName$", gradename);
            templateBuilder.Replace("$LevelName$", levelname);
            templateBuilder.Replace("$Header$", header);

            // 用户扩展字段 Extand[]  ExtandField
            SDataSet sDataSet = SqlDbExtand.List();
            for (int i = 0; i < sDataSet.RowCount; i++)
                templateBuilder.Replace("$Extand[" + sDataSet.GetString(i, "Name") + "]$", user == null || user.Extand == null ? "" : HttpUtility.HtmlEncode(user.Extand.GetString(sDataSet.GetString(i, "Name"))));

            HttpContext.Current.Response.Write(templateBuilder.ToString());
        }
        #endregion

        #region 静态方法 InfoBase(int UserId) 生成模板个人基本设置代码
        /// <summary>
        /// Fills the profile edit form. When the user is missing, every field is left empty rather
        /// than given the fallback text that Default uses.
        /// </summary>
        public static void InfoBase(int UserId)
        {
            //获取用户
            DbUser user = SqlDbUser.Detail(UserId, true);

            //获取模板（个人信息）
            string infoFile = Current.PhysicalPath + "Template\\Personal\\Info\\Info.htm";

            string infoContent = WebCache.GetTemplate(infoFile, DateTime.Now.AddHours(1));
            StringBuilder infoBuilder = new StringBuilder(infoContent);

            infoBuilder.Replace("$Local$", Current.Path);
            infoBuilder.Replace("$VerityId$", Process.Common.GetVerityId());

            // Each token is still replaced in this branch, so no raw $…$ marker reaches the page.
            if (user == null)
            {
                infoBuilder.Replace("$Username$", string.Empty);
                infoBuilder.Replace("$Sex$", string.Empty);
                infoBuilder.Replace("$BirthdayYear$", string.Empty);
                infoBuilder.Replace("$BirthdayMonth$", string.Empty);
                infoBuilder.Replace("$BirthdayDay$", string.Empty);
                infoBuilder.Replace("$Email$", string.Empty);
            }
            else
            {
                infoBuilder.Replace("$Username$", user.Username);
                infoBuilder.Replace("$Sex$", user.Sex.ToString());
                // The birthday is split into three tokens for year, month and day, each written as
                // a plain number.
                infoBuilder.Replace("$BirthdayYear$", user.Birthday.Year.ToString());
                infoBuilder.Replace("$BirthdayMonth$", user.Birthday.Month.ToString());
                infoBuilder.Replace("$BirthdayDay$", user.Birthday.Day.ToString());
                infoBuilder.Replace("$Email$", user.Email);
            }

            // InfoExtands receives null both when there is no user and when the user has no
            // extension data, and its output fills $Extands$ in either case.
            if (user == null || user.Extand == null)
                infoBuilder.Replace("$Extands$", Process.Extand.InfoExtands(null));
            else
                infoBuilder.Replace("$Extands$", Process.Extand.InfoExtands(user.Extand));

            HttpContext.Current.Response.Write(infoBuilder.ToString());
        }
        #endregion

        #region 静态方法 InfoSafe(int UserId) 生成模板个人安全设置代码
        /// <summary>
        /// Only $Local$ and $VerityId$ are filled; nothing in this template depends on user data.
        /// </summary>
        public static void InfoSafe(int UserId)
        {
            //获取模板（安全设置）
            string safeFile = Current.PhysicalPath + "Template\\Personal\\Info\\Safe.htm";

            string safeContent = WebCache.GetTemplate(safeFile, DateTime.Now.AddHours(1));
            StringBuilder safeBuilder = new StringBuilder(safeContent);

            safeBuilder.Replace("$Local$", Current.Path);
            safeBuilder.Replace("$VerityId$", Process.Common.GetVerityId());

            HttpContext.Current.Response.Write(safeBuilder.ToString());
        }
        #endregion

        #region 静态方法 InfoHeader(int UserId) 生成模板头像设置
        /// <summary>
        /// The header token is empty when the user is missing; otherwise it is the stored header,
        /// or the default image when that is empty.
        /// </summary>
        public static void InfoHeader(int UserId)
        {
            //获取用户
            DbUser user = SqlDbUser.Detail(UserId, true);

            //获取模板（头像设置）
            string infoFile = Current.PhysicalPath + "Template\\Personal\\Info\\Header.htm";

            string infoContent = WebCache.GetTemplate(infoFile, DateTime.Now.AddHours(1));
            StringBuilder infoBuilder = new StringBuilder(infoContent);

            infoBuilder.Replace("$Local$", Current.Path);
            infoBuilder.Replace("$VerityId$", Process.Common.GetVerityId());
            if (user == null)
                infoBuilder.Replace("$Header$", string.Empty);
            else
                infoBuilder.Replace("$Header$", user == null ? "Template/Image/header_not.gif" : IsNull(user.Header) ? "Template/Image/header_not.gif" : user.Header);
            HttpContext.Current.Response.Write(infoBuilder.ToString());
        }
        #endregion

        #region 静态方法 UserSame(int UserId, int PageId, int PageSize) 生成模板用户分类代码
        /// <summary>
        /// 生成模板用户分类代码
        /// </summary>
        /// <param name="UserId">用户编号</param>
        /// <param name="PageId">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        public static void UserSame(int UserId, int PageId, int PageSize)
        {
            //获取用户
            DbUser user = SqlDbUser.Detail(UserId, false);

            //读取用户列表
            int GradeId = user == null ? 0 : user.GradeId;
            // Without a user, both GradeId and LevelId are 0, and the list query runs with those
            // values.
            int LevelId = user == null ? 0 : user.LevelId;
            // The last argument is an image path handed to the list query together with the filter
            // and paging values.
            SDataSet sDataSet = SqlDbUser.List(GradeId, LevelId, PageId, PageSize, "Template/Image/Header_not.gif");
            // GetPages derives the page numbers from PageId and PageSize; the array is passed to
            // Control.Pages when the pager is built.
            int[] pages = sDataSet.GetPages(PageId, PageSize);

            //获取模板（相同）
            string sameFile = Current.PhysicalPath + "Template\\Personal\\User\\Same.htm";

            // The Header, Item, Page and Footer parts come from one template file and are written
            // in that order below.
            TemplateDataList templateDataList = WebCache.GetTemplateDataList(sameFile, DateTime.Now.AddHours(1));
            templateDataList.Header.Replace("$Local$", Current.Path);
            templateDataList.Header.Replace("$Result$", Control.Result());

            // The header is written before any row, so the response is built piece by piece in
            // page order.
            HttpContext.Current.Response.Write(templateDataList.Header.ToString());

            for (int i = 0; i < sDataSet.RowCount; i++)
            {
                // Each row starts from a new builder made from Item, so the values of one row
                // never carry over into the next.
                StringBuilder templateBuilder = new StringBuilder(templateDataList.Item.ToString());
                templateBuilder.Replace("$Local$", Current.Path);

                // Every column of the first table becomes a token of the form R[ColumnName],
                // without dollar signs, and its value is HTML-encoded; a Username of "a<b" is
                // written as "a&lt;b".
                for (int j = 0; j < sDataSet.Tables[0].Columns.Count; j++)
                    templateBuilder.Replace("R[" + sDataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(sDataSet.GetString(i, sDataSet.Tables[0].Columns[j].ColumnName)));

                HttpContext.Current.Response.Write(templateBuilder.ToString());
            }

            templateDataList.Page.Replace("$Local$", Current.Path);
            // The pager is built from the page array, with "PageId" as the query parameter name
            // and link mode.
            templateDataList.Page.Replace("$Pages$", Control.Pages(pages, PageId, "PageId", PageMode.Link));

            HttpContext.Current.Response.Write(templateDataList.Page.ToString());

            // The footer is written last, after the pager, which closes the output.
            templateDataList.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(templateDataList.Footer.ToString());
        }
        #endregion

        #region 静态方法 UserOnline(int PageId, int PageSize) 生成模板用户在线代码
        /// <summary>
        /// 生成模板用户在线代码
        /// </summary>
        /// <param name="PageId">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        public static void UserOnline(int PageId, int PageSize)
        {
            //读取用户列表
            SDataSet sDataSet = SqlDbUser.List(5, PageId, PageSize, "Template/Image/Header_not.gif");
            // This follows the same Header, Item, Page and Footer sequence as UserSame; only the
            // list query and the template file differ.
            int[] pages = sDataSet.GetPages(PageId, PageSize);

            //获取模板（在线）
            string onlineFile = Current.PhysicalPath + "Template\\Personal\\User\\Online.htm";

            TemplateDataList templateDataList = WebCache.GetTemplateDataList(onlineFile, DateTime.Now.AddHours(1));
            templateDataList.Header.Replace("$Local$", Current.Path);
            templateDataList.Header.Replace("$Result$", Control.Result());

            HttpContext.Current.Response.Write(templateDataList.Header.ToString());

            for (int i = 0; i < sDataSet.RowCount; i++)
            {
                StringBuilder templateBuilder = new StringBuilder(templateDataList.Item.ToString());
                templateBuilder.Replace("$Local$", Current.Path);

                for (int j = 0; j < sDataSet.Tables[0].Columns.Count; j++)
                    templateBuilder.Replace("R[" + sDataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(sDataSet.GetString(i, sDataSet.Tables[0].Columns[j].ColumnName)));

                HttpContext.Current.Response.Write(templateBuilder.ToString());
            }

            templateDataList.Page.Replace("$Local$", Current.Path);
            templateDataList.Page.Replace("$Pages$", Control.Pages(pages, PageId, "PageId", PageMode.Link));

            HttpContext.Current.Response.Write(templateDataList.Page.ToString());

            templateDataList.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(templateDataList.Footer.ToString());
        }
        #endregion

        #region 静态方法 UserSearch(string Key, int PageId, int PageSize, string Order) 生成模板用户搜索代码
        /// <summary>
        /// 生成模板用户搜索代码
        /// </summary>
        /// <param name="Key">搜索关键字</param>
        /// <param name="PageId">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        /// <param name="Order">排序</param>
        public static void UserSearch(string Key, int PageId, int PageSize, string Order)
        {
            //读取用户列表
            SDataSet sDataSet = SqlDbUser.List(Key, false, 0, 0, PageId, PageSize, Order, "Template/Image/Header_not.gif");
            // The query takes the raw Key and Order; this method encodes them only where they are
            // echoed into the header.
            int[] pages = sDataSet.GetPages(PageId, PageSize);

            //获取模板（搜索）
            string searchFile = Current.PhysicalPath + "Template\\Personal\\User\\Search.htm";

            TemplateDataList templateDataList = WebCache.GetTemplateDataList(searchFile, DateTime.Now.AddHours(1));
            templateDataList.Header.Replace("$Local$", Current.Path);
            // The keyword and sort order are HTML-encoded before being echoed back into the search
            // form. This header has no $Result$ token.
            templateDataList.Header.Replace("$Keyword$", HttpUtility.HtmlEncode(Key));
            templateDataList.Header.Replace("$Order$", HttpUtility.HtmlEncode(Order));

            HttpContext.Current.Response.Write(templateDataList.Header.ToString());

            for (int i = 0; i < sDataSet.RowCount; i++)
            {
                StringBuilder templateBuilder = new StringBuilder(templateDataList.Item.ToString());
                templateBuilder.Replace("$Local$", Current.Path);

                for (int j = 0; j < sDataSet.Tables[0].Columns.Count; j++)
                    templateBuilder.Replace("R[" + sDataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(sDataSet.GetString(i, sDataSet.Tables[0].Columns[j].ColumnName)));

                HttpContext.Current.Response.Write(templateBuilder.ToString());
            }

            templateDataList.Page.Replace("$Local$", Current.Path);
            templateDataList.Page.Replace("$Pages$", Control.Pages(pages, PageId, "PageId", PageMode.Link));

            HttpContext.Current.Response.Write(templateDataList.Page.ToString());

            templateDataList.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(templateDataList.Footer.ToString());
        }
        #endregion

        #region 静态方法 MessageInbox(string Key, int UserId, int PageId, int PageSize) 生成模板短消息收件箱代码
        /// <summary>
        /// 生成模板短消息收件箱代码
        /// </summary>
        /// <param name="Key">关键词</param>
        /// <param name="UserId">用户</param>
        /// <param name="PageId">当前页码</param>
        /// <param name="PageSize">每页大小</param>
        public static void MessageInbox(string Key, int UserId, int PageId, int PageSize)
        {
            //读取消息列表
            SDataSet sDataSet = SqlDbMessage.List(Key, UserId, 0, PageId, PageSize);
            // The listing is filtered by Key and UserId and paged by PageId and PageSize, with the
            // rows rendered the same way as in the user lists.
            int[] pages = sDataSet.GetPages(PageId, PageSize);

            //获取模板
            string messageFile = Current.PhysicalPath + "Template\\Personal\\Message\\Inbox.htm";

            TemplateDataList templateDataList = WebCache.GetTemplateDataList(messageFile, DateTime.Now.AddHours(1));
            templateDataList.Header.Replace("$Local$", Current.Path);
            templateDataList.Header.Replace("$Result$", Control.Result());
            // The search keyword is HTML-encoded when it is echoed into the inbox header.
            templateDataList.Header.Replace("$Keyword$", HttpUtility.HtmlEncode(Key));

            HttpContext.Current.Response.Write(templateDataList.Header.ToString());

            for (int i = 0; i < sDataSet.RowCount; i++)
            {
                StringBuilder templateBuilder = new StringBuilder(templateDataList.Item.ToString());
                templateBuilder.Replace("$Local$", Current.Path);

                for (int j = 0; j < sDataSet.Tables[0].Columns.Count; j++)
                    templateBuilder.Replace("R[" + sDataSet.Tables[0].Columns[j].ColumnName + "]", HttpUtility.HtmlEncode(sDataSet.GetString(i, sDataSet.Tables[0].Columns[j].ColumnName)));

                HttpContext.Current.Response.Write(templateBuilder.ToString());
            }

            templateDataList.Page.Replace("$Local$", Current.Path);
            templateDataList.Page.Replace("$Pages$", Control.Pages(pages, PageId, "PageId", PageMode.Link));

            HttpContext.Current.Response.Write(templateDataList.Page.ToString());

            templateDataList.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(templateDataList.Footer.ToString());

            // The current URL is stored in session under the return key after the page is written,
            // so each rendering of the inbox sets it again.
            Current.Session("EasyFRMS_Return", Current.Url);
        }
        #endregion

        #region 静态方法 MessageDetail(int MessageId) 生成模板短消息详细代码
        /// <summary>
        /// 生成模板短消息详细代码
        /// </summary>
        /// <param name="MessageId">消息编号</param>
        public static void MessageDetail(int MessageId)
        {
            //获取模板
            string messageFile = Current.PhysicalPath + "Template\\Personal\\Message\\Detail.htm";

            // The template is loaded before the message lookup and is used in the same way whether
            // the message is found or not.
            string messageContent = WebCache.GetTemplate(messageFile, DateTime.Now.AddHours(1));

            //访问消息
            DbMessage message = SqlDbMessage.Detail(MessageId);

            StringBuilder templateBuilder = new StringBuilder(messageContent);

            templateBuilder.Replace("$Local$", Current.Path);

            // When no message exists for the id, every token is blanked, which gives an empty
            // detail page instead of raw markers.
            if (message == null)
            {
                templateBuilder.Replace("$MessageId$", "");
                templateBuilder.Replace("$Title$", "");
                templateBuilder.Replace("$Remark$", "");
                templateBuilder.Replace("$RecvId$", "");
                templateBuilder.Replace("$RecvName$", "");
                templateBuilder.Replace("$SendId$", "");
                templateBuilder.Replace("$SendName$", "");
                templateBuilder.Replace("$First$", "");
                templateBuilder.Replace("$Last$", "");
                templateBuilder.Replace("$Affixs$", "");
            }
            else
            {
                templateBuilder.Replace("$MessageId$", message.MessageId.ToString());
                // The title is HTML-encoded, and the remark goes through ToHTML so that its text
                // is turned into markup for display.
                templateBuilder.Replace("$Title$", HttpUtility.HtmlEncode(message.Name));
                templateBuilder.Replace("$Remark$", ToHTML(message.Remark));
                templateBuilder.Replace("$RecvId$", message.RecvId.ToString());
                templateBuilder.Replace("$RecvName$", message.RecvUsername);
                templateBuilder.Replace("$SendId$", message.SendId.ToString());
                templateBuilder.Replace("$SendName$", message.SendUsername);
                templateBuilder.Replace("$First$", message.First.ToString());
                templateBuilder.Replace("$Last$", message.Last.ToString());
                // The attachment list is looked up again by MessageId rather than taken from the
                // message object.
                templateBuilder.Replace("$Affixs$", Process.Message.GetAffixsList(MessageId));
            }

            HttpContext.Current.Response.Write(templateBuilder.ToString());
        }
        #endregion

        #region 静态方法 MessagePost(string Name, string RecvsId, string ResourcesId, string ResourcesType) 生成模板短消息发送代码
        /// <summary>
        /// 生成模板短消息发送代码
        /// </summary>
        /// <param name="Name">消息主题</param>
        /// <param name="RecvsId">消息接收人</param>
        /// <param name="ResourcesId">资源</param>
        /// <param name="ResourcesType">资源类型</param>
        public static void MessagePost(string Name, string RecvsId, string ResourcesId, string ResourcesType)
        {
            // These two strings collect comma-joined receiver ids and usernames in the same order,
            // so position n in each refers to the same user.
            string _RecvsId = string.Empty;
            string _RecvsName = string.Empty;

            // Each piece of RecvsId is converted with ToInt and looked up, and pieces with no
            // matching user are skipped. For the pieces 3, 9 and 7 where user 9 is not found,
            // _RecvsId becomes "3,7". Repeated ids are kept, so 3 given twice yields "3,3".
            string[] _RecvStrs = GetStrings(RecvsId);
            for (int i = 0; i < _RecvStrs.Length; i++)
            {
                int UserId = ToInt(_RecvStrs[i]);
                DbUser user = SqlDbUser.Detail(UserId, false);
                if (user != null)
                {
                    // A comma is added only when the string already holds something, so the result
                    // has no leading separator. Ids and names are appended in the same branch,
                    // which keeps them aligned.
                    _RecvsId = _RecvsId + (_RecvsId == string.Empty ? "" : ",") + UserId.ToString();
                    _RecvsName = _RecvsName + (_RecvsName == string.Empty ? "" : ",") + user.Username;
                }
            }

            //获取模板
            string messageFile = Current.PhysicalPath + "Template\\Personal\\Message\\Post.htm";

            string messageContent = WebCache.GetTemplate(messageFile, DateTime.Now.AddHours(1));

            StringBuilder templateBuilder = new StringBuilder(messageContent);

            templateBuilder.Replace("$Local$", Current.Path);
            templateBuilder.Replace("$RecvsId$", _RecvsId);
            templateBuilder.Replace("$RecvsName$", _RecvsName);
            // A non-empty Name is prefixed with "Re:" after encoding, so "Hello" becomes
            // "Re:Hello"; an empty name leaves the subject blank.
            templateBuilder.Replace("$Title$", IsNull(Name) ? "" : "Re:" + HttpUtility.HtmlEncode(Name));
            templateBuilder.Replace("$ResourcesId$", HttpUtility.HtmlEncode(ResourcesId));
            templateBuilder.Replace("$ResourcesType$", HttpUtility.HtmlEncode(ResourcesType));

            // The attachment list comes from the resource id and type passed in, which are
            // HTML-encoded separately when they are written into their own tokens above.
            templateBuilder.Replace("$Affixs$", Process.Resource.GetAffixsList(ResourcesId, ResourcesType));
            HttpContext.Current.Response.Write(templateBuilder.ToString());
        }
        #endregion
    }
}
