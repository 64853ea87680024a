/*
 * Renders parts of the default page. Each method loads an HTML template through WebCache with an
 * expiry one hour ahead, replaces $Name$ placeholders in a StringBuilder, and writes the result
 * straight to the current HTTP response. Taskbar and Content read the ticket and choose a
 * signed-in or anonymous template. A ticket with a positive UserId whose user record is gone falls
 * back to the anonymous template. Content writes the current URL into the session after its
 * output. BoardDetail reads a stored file's text from disk and appends a view log before filling
 * its template.
 */
using System;
using System.Web;
using System.Data;
using System.Text;
using Belsalia;
using Belsalia.IO;
using Belsalia.Data;
using Belsalia.Handler;
using Belsalia.Extand;
using Belsalia.Component;

namespace Partial
{
    public class Default
    {
        /// <summary>
        /// 在页面输出 - SEO优化标签（关键字和描述）
        /// </summary>
        public static void Meta()
        {
            string sTemplate = Current.PhysicalPath + "Template\\Default\\Meta.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

            StringBuilder sbResult = new StringBuilder(sTemp);            
            sbResult.Replace("$Title$", Setting.Name);
            sbResult.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(sbResult.ToString());
        }

        /// <summary>
        /// 在页面输出 - 顶部工具栏
        /// </summary>
        public static void Taskbar()
        {
            DbTicket Ticket =  Process.User.GetTicket(false);
            // A UserId of zero or less means nobody is signed in, so the plain Taskbar.htm is
            // used.
            if (Ticket.UserId > 0)
            {
                DbUser User = SqlDbUser.Detail(Ticket.UserId, false);
                // The ticket can name a user whose record no longer exists. That case renders the
                // same anonymous taskbar as a signed-out visitor.
                if (User == null)
                {
                    string sTemplate = Current.PhysicalPath + "Template\\Common\\Taskbar.htm";
                    string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));
                    StringBuilder sbResult = new StringBuilder(sTemp);
                    sbResult.Replace("$Local$", Current.Path);
                    HttpContext.Current.Response.Write(sbResult.ToString());
                }
                else
                {
                    string sTemplate = Current.PhysicalPath + "Template\\Common\\Person.htm";
                    string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));
                    StringBuilder sbResult = new StringBuilder(sTemp);
                    sbResult.Replace("$Local$", Current.Path);
                    // The message count is wrapped in bold tags and inserted as markup, not
                    // encoded.
                    sbResult.Replace("$Messages$", "<b>(" + User.Messages + ")</b>");
                    sbResult.Replace("$Username$",User.Username);
                    sbResult.Replace("$Capacity$",Base.ToSize(User.Capacity));
                    sbResult.Replace("$Used$", Base.ToSize(User.Used));
                    // The usage percentage is Used divided by Capacity, times 100, rounded down.
                    // For example, Used 300 and Capacity 1000 give "30%", and Used 999 of 1000
                    // gives "99%". A Capacity of 0 shows "0%" instead of dividing by zero.
                    sbResult.Replace("$Present$", (User.Capacity > 0 ? Math.Floor((double)User.Used / User.Capacity * 100) : 0).ToString() + "%"); 
                    HttpContext.Current.Response.Write(sbResult.ToString());
                }
            }
            else
            {
                string sTemplate = Current.PhysicalPath + "Template\\Common\\Taskbar.htm";
                string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));

                StringBuilder sbResult = new StringBuilder(sTemp);
                sbResult.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(sbResult.ToString());
            }
        }

        /// <summary>
        /// 在页面输出 - 模块版块列表
        /// </summary>
        public static void Content(string BoardName)
        {
            // The board is found by name. If Class comes back null, $BoardUrl$ becomes empty and
            // the page still renders.
            int iBoardId = SqlDbClass.GetId(BoardName);

            DbTicket Ticket = Process.User.GetTicket(false); DbClass Class = SqlDbClass.Detail(iBoardId);
            if (Ticket.UserId > 0)
            {
                DbUser User = SqlDbUser.Detail(Ticket.UserId, true);

                if (User == null)
                {
                    string sTemplate = Current.PhysicalPath + "Template\\Default\\ContentOut.htm";
                    string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));
                    StringBuilder sbResult = new StringBuilder(sTemp);
                    sbResult.Replace("$Local$", Current.Path);
                    sbResult.Replace("$BoardUrl$", (Class == null) ? "" : Class.Url);
                    // All three branches fill $BoardUrl$, $Boards$, $Logs$ and $VerityId$ with the
                    // same calls. Keep them in step when one changes.
                    sbResult.Replace("$Boards$", Process._File.GetFileList(null, null, "Default", iBoardId, null, null, 0, 0, 1, 6, "Last Desc"));
                    sbResult.Replace("$Logs$", Process.Log.GetLogs(-1));
                    sbResult.Replace("$VerityId$", Process.Common.GetVerityId());
                    HttpContext.Current.Response.Write(sbResult.ToString());
                }
                else
                {
                    string sTemplate = Current.PhysicalPath + "Template\\Default\\ContentIn.htm";
                    string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));
                    StringBuilder sbResult = new StringBuilder(sTemp);
                    // Grade and level are looked up from the user's ids. A missing record shows
                    // fixed placeholder text instead of a name.
                    DbGrade Grade = SqlDbGrade.Detail(User.GradeId);
                    DbLevel Level = SqlDbLevel.Detail(User.LevelId);
                    sbResult.Replace("$Local$", Current.Path);
                    sbResult.Replace("$BoardUrl$", (Class == null) ? "" : Class.Url);
                    sbResult.Replace("$Boards$", Process._File.GetFileList(null, null, "Default", iBoardId, null, null, 0, 0, 1, 6, "Last Desc"));
                    sbResult.Replace("$Logs$", Process.Log.GetLogs(-1));
                    sbResult.Replace("$VerityId$", Process.Common.GetVerityId());
                    sbResult.Replace("$Username$", User.Username);
                    sbResult.Replace("$SexName$", User.SexName);
                    sbResult.Replace("$BirthdayName$", User.Birthday.ToLongDateString());
                    sbResult.Replace("$GradeName$", (Grade == null) ? "未分组" : Grade.Name);
                    sbResult.Replace("$LevelName$", (Level == null) ? "未分级" : Level.Name);
                    // A user without a header image gets the default header_not.gif path.
                    sbResult.Replace("$Header$", Base.IsNull(User.Header) ? "Template/Image/header_not.gif" : User.Header);
                    // Each row of this list names one extension field. The loop turns it into a
                    // $Extand[Name]$ placeholder, so a row named Phone fills $Extand[Phone]$ with
                    // the user's encoded value. Placeholders with no matching row stay in the
                    // output literally.
                    SDataSet DS = SqlDbExtand.List();
                    for (int i = 0; i < DS.RowCount; i++)
                    {
                        sbResult.Replace("$Extand[" + DS.GetString(i, "Name") + "]$", (User == null || User.Extand == null) ? "" : HttpUtility.HtmlEncode(User.Extand.GetString(DS.GetString(i, "Name"))));
                    }
                    HttpContext.Current.Response.Write(sbResult.ToString());
                }
            }
            else
            {
                string sTemplate = Current.PhysicalPath + "Template\\Default\\ContentOut.htm";
                string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));
                StringBuilder sbResult = new StringBuilder(sTemp);
                sbResult.Replace("$Local$", Current.Path);
                sbResult.Replace("$BoardUrl$", (Class == null) ? "" : Class.Url);
                sbResult.Replace("$Boards$", Process._File.GetFileList(null, null, "Default", iBoardId, null, null, 0, 0, 1, 6, "Last Desc"));
                sbResult.Replace("$Logs$", Process.Log.GetLogs(-1));
                sbResult.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(sbResult.ToString());
            }

            //页面最后
            Current.Session("EasyFRMS_Return", Current.Url);
        }

        /// <summary>
        /// 在页面输出 - 版块文件详情
        /// </summary>
        public static void BoardDetail(int FileId)
        {
            // The ticket is read only to record who viewed the file in the log.
            DbTicket Ticket = Process.User.GetTicket(false);

            string sTemplate = Current.PhysicalPath + "Template\\Default\\BoardDetail.htm";
            string sTemp = WebCache.GetTemplate(sTemplate, DateTime.Now.AddHours(1));
            StringBuilder sbResult = new StringBuilder(sTemp);

            DbFile File = SqlDbFile.Detail(FileId);
            sbResult.Replace("$Local$", Current.Path);
            // For a missing file, every field is blanked, FileId becomes "0", and nothing is
            // logged or read from disk.
            if (File == null)
            {
                sbResult.Replace("$FileId$", "0");
                sbResult.Replace("$Name$", "");
                sbResult.Replace("$Remark$", "");
                sbResult.Replace("$Last$", "");
                sbResult.Replace("$Attributes$", "");

            }
            else
            {
                // The physical path comes from the file's storage path and stored file name.
                // ReadAllText uses the system default encoding and throws if the file is absent,
                // in which case nothing is written to the response.
                string sFilePath = SFile.GetPhysicalPath(File.StoragePath, File.Filename);
                string sFileText = global::System.IO.File.ReadAllText(sFilePath, Encoding.Default);
                // The view is logged before the response is written, so each render of an existing
                // file counts as one read.
                Process.Log.Append(File.Name, "浏览文件（" + File.Name + "）", Ticket.UserId, Current.UserAddress, FileId, (int)DbLogMaster.File, (int)DbLogChild._File_Read, (int)DbLogLevel.Middle);
                sbResult.Replace("$FileId$", FileId.ToString());
                sbResult.Replace("$Name$", HttpUtility.HtmlEncode(File.Name));
                // The file text goes through Base.ToHTML rather than HtmlEncode, so its formatting
                // becomes markup. The name on the line before is encoded.
                sbResult.Replace("$Remark$", Base.ToHTML(sFileText));
                sbResult.Replace("$Last$", File.Last.ToString());                
                // The attribute block is built from the file's class for the "Board" context.
                sbResult.Replace("$Attributes$", Process.Class.GetDetailAttributes(FileId, File.ClassId, "Board"));
            }
            HttpContext.Current.Response.Write(sbResult.ToString());
        }
    }
}
