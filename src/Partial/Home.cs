/*
 * Renders the home pages with the same load, replace and write flow as the board pages. Meta
 * builds the page title. Default fills the Hi template with the user's profile, grade, level,
 * storage quota and usage, stats, logs and extension fields. Each field falls back to placeholder
 * text when the user, grade or level record is missing.
 */
using System;
using System.IO;
using System.Data;
using System.Text;
using System.Web;

using Belsalia;
using Belsalia.Util;

using Belsalia.Data;

using Belsalia.Component;

using Belsalia.Handler;

using Belsalia.Extand.Component;

namespace Partial
{
    public class Home
    {
        /// <summary>
        /// 页面元素
        /// </summary>
        public static void Meta(string Title)
        {
            string FilePath = Current.PhysicalPath + "Template\\Home\\Meta.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            sbTemplate.Replace("$Title$", (Base.IsNull(Title) ? "" : Title + " - ") + Setting.Name);

            sbTemplate.Replace("$Local$", Current.Path);

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }

        /// <summary>
        /// 默认首页
        /// </summary>
        public static void Default(int UserId)
        {
            string FilePath = Current.PhysicalPath + "Template\\Home\\Hi.htm";

            string Template = WebCache.GetTemplate(FilePath, DateTime.Now.AddHours(1));

            StringBuilder sbTemplate = new StringBuilder(Template);

            DbUser uInfo = SqlDbUser.Detail(UserId, true);

            // Grade and level are looked up only when the user exists. A missing record shows
            // "未分组" or "未分级".
            DbGrade gInfo = uInfo == null ? null : SqlDbGrade.Detail(uInfo.GradeId);

            DbLevel lInfo = uInfo == null ? null : SqlDbLevel.Detail(uInfo.LevelId);

            long Capacity = uInfo == null ? 0L : uInfo.Capacity;

            long Used = uInfo == null ? 0L : uInfo.Used;

            string Username = uInfo == null ? "未知" : uInfo.Username;

            string SexName = uInfo == null ? "未知" : uInfo.SexName;

            // A birthday more than 100 years before now, such as an unset year-1 date, is shown as
            // unknown.
            string BirthdayName = uInfo == null ? "未知" : uInfo.Birthday < DateTime.Now.AddYears(-100) ? "未知" : uInfo.Birthday.ToLongDateString();

            string GradeName = gInfo == null ? "未分组" : gInfo.Name;

            string LevelName = lInfo == null ? "未分级" : lInfo.Name;

            // Uses the default header image when there is no user or the user's Header is empty.
            string Header = uInfo == null ? "Template/Image/header_not.gif" : Base.IsNull(uInfo.Header) ? "Template/Image/header_not.gif" : uInfo.Header;

            sbTemplate.Replace("$Local$", Current.Path);

            sbTemplate.Replace("$Result$", Control.Result());

            // The verification id is inserted without HTML encoding.
            sbTemplate.Replace("$VerityId$", Process.Common.GetVerityId());

            sbTemplate.Replace("$Stats$", Process.User.GetStats(UserId));

            sbTemplate.Replace("$Logs$", Process.Log.GetLogs(UserId));

            sbTemplate.Replace("$Username$", HttpUtility.HtmlEncode(Username));

            sbTemplate.Replace("$SexName$", SexName);

            sbTemplate.Replace("$BirthdayName$", BirthdayName);

            sbTemplate.Replace("$GradeName$", HttpUtility.HtmlEncode(GradeName));

            sbTemplate.Replace("$LevelName$", HttpUtility.HtmlEncode(LevelName));

            sbTemplate.Replace("$CapacityName$", Base.ToSize(Capacity));

            sbTemplate.Replace("$UsedName$", Base.ToSize(Used));

            sbTemplate.Replace("$Capacity$", Capacity.ToString());

            sbTemplate.Replace("$Used$", Used.ToString());

            // The percentage is rounded down, so 250 used of 1000 gives "25%". A capacity of 0
            // gives "0%" and avoids dividing by zero. Usage above capacity shows more than 100%.
            sbTemplate.Replace("$Present$", (Capacity > 0 ? Math.Floor((double)Used / Capacity * 100) : 0).ToString() + "%");

            sbTemplate.Replace("$Header$", HttpUtility.HtmlEncode(Header));

            SDataSet Extands = SqlDbExtand.List();

            for (int i = 0; i < Extands.RowCount; i++)
            {
                // Each defined extension name fills its $Extand[Name]$ token with the user's
                // encoded value. The token is left empty when there is no user or no extension
                // data.
                sbTemplate.Replace("$Extand[" + Extands.GetString(i, "Name") + "]$", uInfo == null || uInfo.Extand == null ? "" : HttpUtility.HtmlEncode(uInfo.Extand.GetString(Extands.GetString(i, "Name"))));
            }

            HttpContext.Current.Response.Write(sbTemplate.ToString());
        }
    }
}
