/*
 * Writes shared page fragments straight to the HTTP response: the category navigation built from a
 * data set and a repeater template, the footer with the path and version filled in, and a one-time
 * result message taken from the session. Templates are read through WebCache with a one-hour
 * expiry, and $Local$ is replaced with the site path in each.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using Belsalia;
using Belsalia.IO;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Handler;
using Belsalia.Component;

namespace Partial
{
    public class Common
    {

        /// <summary>
        /// 分类导航:  输出页面分类导航
        /// </summary>
        public static void Navigation()
        {
            SDataSet DS = SqlDbClass.List(); string sTemplate = Current.PhysicalPath + "Template\\Common\\Navigation.htm";
            TemplateRepeater Template = WebCache.GetTemplateRepeater(sTemplate, DateTime.Now.AddHours(1));

            Template.Header.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(Template.Header.ToString());
            for (int i = 0; i < DS.RowCount; i++)
            {
                // Each row starts from a fresh copy of the item template so the placeholders
                // remain for the next row; a column named Name fills every R[Name] with that row's
                // value.
                StringBuilder sbResult = new StringBuilder(Template.Item.ToString());
                sbResult.Replace("$Local$", Current.Path);
                for (int j = 0; j < DS.Tables[0].Columns.Count; j++)
                {
                    sbResult.Replace("R[" + DS.Tables[0].Columns[j].ColumnName + "]", DS.GetString(i, DS.Tables[0].Columns[j].ColumnName));
                }
                HttpContext.Current.Response.Write(sbResult.ToString());
            }

            //--输出管理员的控制面板模块
            DbTicket Ticket = Process.User.GetTicket(true);
            // Users who may set configuration or manage users get a control-panel link; it is
            // appended before the $Local$ replacement below so its links also get the site path.
            if (Ticket.SetConfig || Ticket.SetUser)
            {
                Template.Footer.Append("<div class=\"nav-line\"></div>");
                Template.Footer.Append("<div class=\"nav-app\">");
                Template.Footer.Append(" <ul class=\"ecom\"><li>");
                Template.Footer.Append("     <img src=\"$Local$Template/Image/icon_system_setup.gif\" align=\"absmiddle\"/>");
                Template.Footer.Append("     <span class=\"item\"><a href=\"$Local$Main/System/Default.aspx\">控制面板</a></span>");
                Template.Footer.Append(" </li></ul>");
                Template.Footer.Append("</div>");
            }

            Template.Footer.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(Template.Footer.ToString());
        }

        /// <summary>
        /// 页面底部:  输出页面底部
        /// </summary>
        public static void Foot()
        {
            string sTemplate = Current.PhysicalPath + "Template\\Common\\Foot.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);
            sbResult.Replace("$Local$", Current.Path);
            // $Veritly$ receives the program version string.
            sbResult.Replace("$Veritly$", Process.Common._VERSION_NUMBER);
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 提示对话框:  输出页面执行过程的提示信息
        /// </summary>
        public static void Result()
        {
            object res = Current.Session("EasyFRMS_Result");
            if (res != null)
            {
                ResultData resultData = (ResultData)res;
                // The message is cleared from the session as soon as it is read, so it shows once;
                // a Result of 0 renders $Result$ as true and any other code as false.
                Current.Session("EasyFRMS_Result", null);

                string sTemplate = Current.PhysicalPath + "Template\\Common\\result.htm";
                string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

                StringBuilder sbResult = new StringBuilder(sTemp);
                sbResult.Replace("$Local$", Current.Path);
                sbResult.Replace("$Message$", resultData.Message);
                sbResult.Replace("$Result$", (resultData.Result == 0) ? "true" : "false");
                HttpContext.Current.Response.Write(sbResult.ToString());
            }
        }
    }
}
