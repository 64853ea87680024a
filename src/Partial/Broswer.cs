/*
 * Writes HTML fragments for browser pages straight into the current HTTP response. Each fragment
 * comes from a cached .htm template under the site's physical path, with its $Name$-style
 * placeholders replaced. Meta fills in the page title. Taskbar picks a guest bar or a personal
 * panel from the visitor's ticket, and Default builds the main listing from the folder tree and
 * resource list helpers. The class keeps no state of its own; it reads the request's cookies,
 * ticket and settings, and Default also writes the current URL to session.
 */
namespace Partial
{
    
    public class Broswer
    {

        
        public static void Meta(string Title)
        {
            string m_Url = Belsalia.Current.PhysicalPath + "Template\\Broswer\\Meta.htm";
            // Templates are fetched through the web cache for up to an hour; an .htm file changed
            // on disk is read again at once.
            string m_Html = Belsalia.Handler.WebCache.GetTemplate(m_Url, global::System.DateTime.Now.AddHours(1));
            global::System.Text.StringBuilder Template = new global::System.Text.StringBuilder(m_Html);

            // For Title "Files" and site name "Home" this gives "Files - Home"; when
            // Belsalia.Base.IsNull(Title) is true, only the site name remains, with no separator.
            Template.Replace("$Title$", (Belsalia.Base.IsNull(Title) ? "" : Title + " - ") + Belsalia.Component.Setting.Name);
            Template.Replace("$Local$", Belsalia.Current.Path);

            global::System.Web.HttpContext.Current.Response.Write(Template.ToString());
        }

        // Taskbar
        public static void Taskbar()
        {
            // GetTicket(false) is used only for its UserId: a value above zero leads to a user
            // lookup, anything else goes to the guest taskbar below.
            Belsalia.Component.DbTicket ticket = Process.User.GetTicket(false);

            if (ticket.UserId > 0)
            {
                Belsalia.Component.DbUser user = Belsalia.Component.SqlDbUser.Detail(ticket.UserId, false);
                // A ticket whose user record cannot be found gets the same guest taskbar as a
                // visitor with no ticket.
                if (user == null)
                {
                    string m_Url = Belsalia.Current.PhysicalPath + "Template\\Common\\Taskbar.htm";
                    string m_Html = Belsalia.Handler.WebCache.GetTemplate(m_Url, global::System.DateTime.Now.AddHours(1));
                    global::System.Text.StringBuilder Template = new global::System.Text.StringBuilder(m_Html);

                    Template.Replace("$Local$", Belsalia.Current.Path);

                    global::System.Web.HttpContext.Current.Response.Write(Template.ToString());
                }
                else
                {
                    string m_Url = Belsalia.Current.PhysicalPath + "Template\\Common\\Person.htm";
                    string m_Html = Belsalia.Handler.WebCache.GetTemplate(m_Url, global::System.DateTime.Now.AddHours(1));
                    global::System.Text.StringBuilder Template = new global::System.Text.StringBuilder(m_Html);

                    Template.Replace("$Local$", Belsalia.Current.Path);

                    // The unread count is wrapped in bold markup, so a count of 3 appears as "(3)"
                    // in bold.
                    Template.Replace("$Messages$", "<b>(" + user.Messages + ")</b>");
                    Template.Replace("$Username$", user.Username);
                    Template.Replace("$Capacity$", Belsalia.Base.ToSize(user.Capacity));
                    Template.Replace("$Used$", Belsalia.Base.ToSize(user.Used));
                    // Share of quota used, rounded down: Used 300 and Capacity 1000 give 0.3 × 100
                    // = 30, written as "30%".
                    Template.Replace("$Present$", global::System.Math.Floor((double)user.Used / user.Capacity * 100D) + "%");
                    
                    global::System.Web.HttpContext.Current.Response.Write(Template.ToString());
                }
            }
            else
            {
                string m_Url = Belsalia.Current.PhysicalPath + "Template\\Common\\Taskbar.htm";
                string m_Html = Belsalia.Handler.WebCache.GetTemplate(m_Url, global::System.DateTime.Now.AddHours(1));
                global::System.Text.StringBuilder Template = new global::System.Text.StringBuilder(m_Html);

                Template.Replace("$Local$", Belsalia.Current.Path);

                global::System.Web.HttpContext.Current.Response.Write(Template.ToString());
            }
        }

        // Default
        public static void Default(int StorageId, int FolderId, string Keyword)
        {

            Belsalia.Component.DbTicket ticket = Process.User.GetTicket(false);

            //根据Cookie返回列表
            int pagesize = Belsalia.Base.ToInt(Belsalia.Current.Cookie("_LISTVIEW_PAGESIZE"));
            // The list layout flag is true only when the view cookie holds exactly "false"; any
            // other value, or no cookie, gives false.
            bool islist = Belsalia.Current.Cookie("_LISTVIEW_VIEW") == "false";
            string orderby = global::System.Web.HttpContext.Current.Server.UrlDecode(Belsalia.Current.Cookie("_LISTVIEW_ORDER"));

            //设置
            string m_Url = Belsalia.Current.PhysicalPath + "Template\\Broswer\\Default.htm";
            string m_Html = Belsalia.Handler.WebCache.GetTemplate(m_Url, global::System.DateTime.Now.AddHours(1));
            global::System.Text.StringBuilder Template = new global::System.Text.StringBuilder(m_Html);

            Template.Replace("$Local$", Belsalia.Current.Path);
            Template.Replace("$Name$", Belsalia.Component.Setting.Name);

            // The keyword shown in the page is HTML-encoded, but the resource query below receives
            // the unencoded value.
            Template.Replace("$Keyword$", global::System.Web.HttpUtility.HtmlEncode(Keyword));
            Template.Replace("$Result$", Control.Result());

            Template.Replace("$Ticket$", ticket.UserId > 0 ? "true" : "false");
            Template.Replace("$StorageTree$", Process.Folder.GetParentTree(ticket, StorageId, FolderId));
            // Only page 1 is rendered here. A page-size cookie value that ToInt turns into zero or
            // less falls back to 12 items, and the order cookie is URL-decoded before it is passed
            // on.
            Template.Replace("$StorageList$", Process.Resource.GetResourceList(ticket, islist, Keyword, StorageId, FolderId, 1, pagesize > 0 ? pagesize : 12, orderby));

            global::System.Web.HttpContext.Current.Response.Write(Template.ToString());

            // The session entry is written only after the whole listing has been sent to the
            // response.
            Belsalia.Current.Session("EasyFRMS_Return", Belsalia.Current.Url);
        }
    }
}
