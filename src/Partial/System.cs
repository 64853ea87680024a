/*
 * Renders the system-administration screens of a web application as HTML written straight into the
 * current HTTP response. Each public method loads an HTML template through WebCache with an expiry
 * one hour ahead, swaps $Name$ placeholders for values taken from Setting, Current, the caller's
 * ticket and the SqlDb data classes, and writes the text out. List screens stream a header, then
 * one filled copy of the item block per record with R[Column] tokens replaced, then an optional
 * pager block and a footer. Most methods first read the ticket from Process.User.GetTicket(true)
 * and require its SetConfig or SetUser flag. When that flag is missing they store a ResultData
 * with Result 1 under the session key EasyFRMS_Result and redirect to Main/System/Default.aspx.
 * Many list and detail screens record the current URL under EasyFRMS_Return after writing, and
 * CanReachUser limits the user screens to the caller's own grade.
 */
using System;
using System.Text;
using System.Web;
using System.Data;
using System.Configuration;
using System.Web.Security;
using Belsalia;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Handler;
using Belsalia.Net;
using Belsalia.Component;

namespace Partial
{
    /// <summary>
    /// Only static methods and no fields, so the class keeps no state of its own; shared state
    /// lives in the session, cookies, WebCache and the data layer. Because the class is named
    /// System, a reference to System.X written inside the Partial namespace resolves to this class
    /// rather than the framework namespace. The using directives above let the members reach
    /// framework types without that prefix.
    /// </summary>
    public class System
    {
        /// <summary>
        /// Writes the page head fragment. The title slot becomes "Title - SiteName" when Title is
        /// given, or just the site name when Base.IsNull reports Title empty. For example, Title
        /// "Upload" and a site name "Files" give "Upload - Files"; a null or empty Title gives
        /// "Files".
        /// </summary>
        public static void Meta(String Title)
        {
            // The path is joined by plain concatenation with backslash separators, so
            // Current.PhysicalPath has to end with a separator for the file to be found.
            String MetaPath = Current.PhysicalPath + "Template\\System\\Meta.htm";
            // GetTemplate gets an absolute expiry one hour from now. The returned string is copied
            // into a new StringBuilder, so the Replace calls below edit a private buffer and
            // cannot alter the cached text.
            StringBuilder MetaTemplate = new StringBuilder(WebCache.GetTemplate(MetaPath, DateTime.Now.AddHours(1)));
            MetaTemplate.Replace("$Title$", (Base.IsNull(Title) ? "" : Title + " - ") + Setting.Name);
            // $Local$ takes Current.Path, the same URL prefix the redirects in this class put in
            // front of Main/... page paths, so template links resolve from the application root.
            MetaTemplate.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(MetaTemplate.ToString());
        }

        /// <summary>
        /// Writes the signed-in user's bar with message count, name and storage use, or sends the
        /// visitor to the sign-in page. Two cases lead to sign-in: the ticket carries no positive
        /// UserId, or it does but SqlDbUser.Detail finds no such user. Both cases take identical
        /// steps.
        /// </summary>
        public static void Taskbar()
        {
            // The ticket is read afresh in every method of this class rather than kept in a field,
            // so each call sees the state of the current request.
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.UserId > 0)
            {
                DbUser TicketUser = SqlDbUser.Detail(Ticket.UserId, false);
                if (TicketUser != null)
                {
                    String TaskbarPath = Current.PhysicalPath + "Template\\Common\\Person.htm";
                    StringBuilder TaskbarTemplate = new StringBuilder(WebCache.GetTemplate(TaskbarPath, DateTime.Now.AddHours(1)));
                    TaskbarTemplate.Replace("$Local$", Current.Path);
                    // The message count is wrapped in bold parentheses, so 3 unread messages
                    // render as "<b>(3)</b>".
                    TaskbarTemplate.Replace("$Messages$", "<b>(" + TicketUser.Messages + ")</b>");
                    TaskbarTemplate.Replace("$Username$", TicketUser.Username);
                    // Capacity and Used go through Base.ToSize for display, while the percentage
                    // below works on the raw numbers.
                    TaskbarTemplate.Replace("$Capacity$", Base.ToSize(TicketUser.Capacity));
                    TaskbarTemplate.Replace("$Used$", Base.ToSize(TicketUser.Used));
                    // Used is cast to Double so the division keeps its fraction instead of being
                    // cut to zero by integer division. With Used 300 and Capacity 1024 the ratio
                    // is 0.29296875, times 100 is 29.296875, and Math.Floor gives "29%". A
                    // Capacity of 0 short-circuits to "0%" and avoids dividing by zero. Used above
                    // Capacity yields more than 100, for example 1536 of 1024 gives "150%".
                    TaskbarTemplate.Replace("$Present$", (TicketUser.Capacity > 0 ? Math.Floor(((Double)TicketUser.Used / TicketUser.Capacity) * 100) : 0).ToString() + "%");
                    HttpContext.Current.Response.Write(TaskbarTemplate.ToString());
                }
                else
                {
                    // Reached when the ticket names a user that SqlDbUser.Detail no longer
                    // returns. The steps match the no-ticket branch further down, so a change to
                    // one branch needs the same change in the other.
                    ResultData TicketResult = new ResultData();
                    // Result 1 is the failure code used by every denial path in this class. The
                    // message beside it tells the visitor they are not signed in or have been away
                    // too long.
                    TicketResult.Result = 1;
                    TicketResult.Message = "您还没有登录或者已离开太久。";
                    // The name EasyFRMS_Ticket is written as null both through Current.Cookie,
                    // with a one-hour expiry, and into the session. The result is stored only
                    // after that.
                    Current.Cookie("EasyFRMS_Ticket", null, DateTime.Now.AddHours(1));
                    Current.Session("EasyFRMS_Ticket", null);
                    Current.Session("EasyFRMS_Result", TicketResult);
                    // The d parameter is DateTime.Now.ToFileTime(), a count of 100-nanosecond
                    // intervals that differs from call to call, so each redirect URL is distinct.
                    HttpContext.Current.Response.Redirect(Current.Path + "Main/Member/SignIn.aspx?d=" + DateTime.Now.ToFileTime());
                }
            }
            else
            {
                // Reached when the ticket's UserId is 0 or negative, meaning the ticket names no
                // user. The steps are the same as in the missing-user branch above.
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "您还没有登录或者已离开太久。";
                Current.Cookie("EasyFRMS_Ticket", null, DateTime.Now.AddHours(1));
                Current.Session("EasyFRMS_Ticket", null);
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/Member/SignIn.aspx?d=" + DateTime.Now.ToFileTime());
            }
        }

        /// <summary>
        /// Renders the system home page: site name, licence state, version number, machine code,
        /// watermark image, SMTP and FFMpeg settings, and the result block. No permission check
        /// guards it, but the ticket's SetConfig flag decides whether the SMTP password is shown
        /// and whether the setup element is visible.
        /// </summary>
        public static void Default()
        {
            String BasePath = Current.PhysicalPath + "Template\\System\\Default.htm";
            StringBuilder BaseTemplate = new StringBuilder(WebCache.GetTemplate(BasePath, DateTime.Now.AddHours(1)));
            DbTicket Ticket = Process.User.GetTicket(true);
            String SerialMessage;
            // SerialValidate turns the configured serial id into a code. 0 selects the
            // fully-licensed label, 1 the licence-expired label, and any other value, negative or
            // above 1, falls to the no-licence label.
            switch (Security.SerialValidate(Setting.SerialId))
            {
                case 0:
                    SerialMessage = "正式授权";
                    break;
                case 1:
                    SerialMessage = "授权已过期";
                    break;
                default:
                    SerialMessage = "无正式授权";
                    break;
            }
            BaseTemplate.Replace("$Local$", Current.Path);
            BaseTemplate.Replace("$Name$", Setting.Name);
            BaseTemplate.Replace("$Validate$", SerialMessage);
            // The placeholder is matched literally as $Veritly$, so the template must use that
            // exact spelling for the version number to appear.
            BaseTemplate.Replace("$Veritly$", Process.Common._VERSION_NUMBER);
            BaseTemplate.Replace("$MachineCode$", Current.MachineCode);
            // The watermark is stored relative to the application and prefixed with Current.Path
            // here to form a URL. Setup strips that same prefix, so the two screens stay
            // consistent for values saved either way.
            BaseTemplate.Replace("$WaterImage$", Current.Path + Setting.WaterImage);
            BaseTemplate.Replace("$SMTPServer$", Setting.SmtpServer);
            BaseTemplate.Replace("$SMTPEmail$", Setting.SmtpEmail);
            BaseTemplate.Replace("$SMTPAccount$", Setting.SmtpAccount);
            // Only a SetConfig ticket receives the stored SMTP password; every other caller gets
            // an empty string in that slot.
            BaseTemplate.Replace("$SMTPPassword$", Ticket.SetConfig ? Setting.SmtpPassword : String.Empty);
            BaseTemplate.Replace("$FFMpegThumb$", Setting.CommandForThumb);
            BaseTemplate.Replace("$FFMpegPreview$", Setting.CommandForFlv);
            // Control.Result() supplies the $Result$ block. The list and detail screens below make
            // the same call for their own $Result$ slot.
            BaseTemplate.Replace("$Result$", Control.Result());
            // $CanSetup$ becomes an inline display:none style for callers without SetConfig,
            // hiding the element that carries it, and empty text for callers with it.
            BaseTemplate.Replace("$CanSetup$", Ticket.SetConfig ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(BaseTemplate.ToString());
        }

        /// <summary>
        /// Renders the settings form pre-filled with the current values, including the full SMTP
        /// password, for callers whose ticket has SetConfig.
        /// </summary>
        public static void Setup()
        {
            String SetupPath = Current.PhysicalPath + "Template\\System\\Setup.htm";
            StringBuilder SetupTemplate = new StringBuilder(WebCache.GetTemplate(SetupPath, DateTime.Now.AddHours(1)));
            DbTicket Ticket = Process.User.GetTicket(true);
            // There is no else branch here. The filling below relies on Response.Redirect(string)
            // ending the response, which in ASP.NET stops the rest of this method for a denied
            // caller.
            if (!Ticket.SetConfig)
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                // The denial message says the caller lacks the system-settings right; it returns
                // to the system home page instead of the sign-in page.
                TicketResult.Message = "很抱歉，您没有系统设置权限，无法执行系统设置操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
            SetupTemplate.Replace("$Local$", Current.Path);
            SetupTemplate.Replace("$Name$", Setting.Name);
            // The form receives the raw serial id for editing, whereas Default shows only the
            // label derived from SerialValidate.
            SetupTemplate.Replace("$Validate$", Setting.SerialId);
            // Strips a leading Current.Path so the form edits the relative value. With
            // Current.Path "/files/" and WaterImage "/files/Attach/mark.png" the field gets
            // "Attach/mark.png"; a value without that prefix passes through unchanged.
            SetupTemplate.Replace("$WaterImage$", Setting.WaterImage.StartsWith(Current.Path) ? Setting.WaterImage.Substring(Current.Path.Length) : Setting.WaterImage);
            SetupTemplate.Replace("$SMTPServer$", Setting.SmtpServer);
            SetupTemplate.Replace("$SMTPEmail$", Setting.SmtpEmail);
            SetupTemplate.Replace("$SMTPAccount$", Setting.SmtpAccount);
            // Unlike Default, the password is inserted without a SetConfig test, because only
            // SetConfig callers get this far.
            SetupTemplate.Replace("$SMTPPassword$", Setting.SmtpPassword);
            // Double quotes become &quot; so the command fits inside a quoted HTML attribute. For
            // example, -i "a b.avi" becomes -i &quot;a b.avi&quot;. Default inserts the same
            // commands without this change.
            SetupTemplate.Replace("$FFMpegThumb$", Setting.CommandForThumb.Replace("\"", "&quot;"));
            SetupTemplate.Replace("$FFMpegPreview$", Setting.CommandForFlv.Replace("\"", "&quot;"));
            // A caller reaching this line has SetConfig, so the slot always gets empty text here.
            SetupTemplate.Replace("$CanSetup$", Ticket.SetConfig ? "" : "style=\"display:none;\"");
            HttpContext.Current.Response.Write(SetupTemplate.ToString());
        }

        /// <summary>
        /// Probes the mail, Flash, video and Office helpers and renders each outcome as a "true" or
        /// "false" flag with a message. No ticket check decides whether it runs, and each render
        /// performs the probes again.
        /// </summary>
        public static void Status()
        {
            Boolean MailHelpResult;
            String MailHelpMessage;
            // Mail is tried only when Base.IsNull reports all four SMTP settings filled. If any
            // one is empty, no connection is made and the result is false with a
            // configuration-empty message.
            if (!Base.IsNull(Setting.SmtpServer) && !Base.IsNull(Setting.SmtpAccount) && !Base.IsNull(Setting.SmtpPassword) && !Base.IsNull(Setting.SmtpEmail))
            {
                Smtp MailHelper = new Smtp(Setting.SmtpServer, Setting.SmtpAccount, Setting.SmtpPassword);
                // Sends a real test message on every render, passing SmtpEmail as both the first
                // and the third argument and Setting.Name as the second.
                MailHelpResult = MailHelper.Send(Setting.SmtpEmail, Setting.Name, Setting.SmtpEmail, "测试邮件", "收到表示测试成功");
                // On success a fixed success text is shown. On failure the text comes from
                // MailHelper.Result, which the Smtp helper fills.
                MailHelpMessage = MailHelpResult ? ("发送邮件测试成功") : (MailHelper.Result);
            }
            else
            {
                MailHelpResult = false;
                MailHelpMessage = "邮件系统配置不能为空";
            }

            SwfToJpeg FlashHelper = new SwfToJpeg();
            // The Flash probe gets a fixed source file and target file under Attach\TestFiles; its
            // ResultData is read below, where Result 0 counts as success.
            ResultData FlashHelpResult = FlashHelper.Status(Current.PhysicalPath + "Attach\\TestFiles\\test.swf", Current.PhysicalPath + "Attach\\TestFiles\\test.jpg");

            VideoToJpeg VideoHelper = new VideoToJpeg();
            // The video probe gets a folder path ending in a separator rather than a file.
            ResultData VideoHelpResult = VideoHelper.Status(Current.PhysicalPath + "Attach\\FFMpeg\\");

            OfficeToText OfficeHelper = new OfficeToText();
            ResultData OfficeHelpResult = OfficeHelper.Status(Current.PhysicalPath + "Attach\\TestFiles\\test.doc");

            String StatusPath = Current.PhysicalPath + "Template\\System\\Status.htm";
            StringBuilder StatusTemplate = new StringBuilder(WebCache.GetTemplate(StatusPath, DateTime.Now.AddHours(1)));
            DbTicket Ticket = Process.User.GetTicket(true);
            StatusTemplate.Replace("$Local$", Current.Path);
            // Each helper's Result of 0 becomes the lowercase text "true" and any other value
            // "false". Mail uses its Boolean directly.
            StatusTemplate.Replace("$OfficeResult$", OfficeHelpResult.Result == 0 ? "true" : "false");
            StatusTemplate.Replace("$OfficeMessage$", OfficeHelpResult.Message);
            StatusTemplate.Replace("$FFMpegResult$", VideoHelpResult.Result == 0 ? "true" : "false");
            StatusTemplate.Replace("$FFMpegMessage$", VideoHelpResult.Message);
            StatusTemplate.Replace("$FlashResult$", FlashHelpResult.Result == 0 ? "true" : "false");
            StatusTemplate.Replace("$FlashMessage$", FlashHelpResult.Message);
            StatusTemplate.Replace("$MailResult$", MailHelpResult ? "true" : "false");
            StatusTemplate.Replace("$MailMessage$", MailHelpMessage);
            HttpContext.Current.Response.Write(StatusTemplate.ToString());
        }

        /// <summary>
        /// Lists every class from SqlDbClass.List for a SetConfig caller, one template item per
        /// row.
        /// </summary>
        public static void ApplicationSummary()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                // VerityId is fetched once and reused for every row, so all rows in this response
                // share one value.
                String VerityId = Process.Common.GetVerityId();
                SDataSet Recordset = SqlDbClass.List();
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Application\\Summary.htm";
                // A TemplateRepeater exposes the template as Header, Item and Footer parts. The
                // header and footer are edited in place and written once, and the item is copied
                // for each row.
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                // Each row is written as soon as it is filled, so output streams out row by row
                // instead of being gathered first.
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    // A fresh StringBuilder is built from the item text for every row. Replacing
                    // on Item itself would remove its tokens after the first row, and every later
                    // row would repeat the first row's values.
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    // Every column name becomes a token of the form R[Name]. StringBuilder.Replace
                    // swaps every occurrence, so a column may appear several times in the item.
                    // The closing bracket keeps R[Name] from matching inside R[NameX], and tokens
                    // with no matching column stay as literal text.
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        // Values go in as GetString returns them; ApplicationAttributes, by
                        // contrast, passes them through HtmlEncode first.
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                // The current URL is stored under EasyFRMS_Return only after the whole list has
                // been written.
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                // The denial message names the application-management right; the same message is
                // used by every application screen below.
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one class with its items: the header comes from SqlDbClass.Detail and the rows
        /// from SqlDbClass.GetItems, both for the same ClassId.
        /// </summary>
        public static void ApplicationExtensions(Int32 ClassId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                DbClass Recordbase = SqlDbClass.Detail(ClassId);
                SDataSet Recordset = SqlDbClass.GetItems(ClassId);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Application\\Extensions.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                // The requested ClassId is echoed even when no class is found, so the page keeps
                // the id it was asked for.
                SummaryTemplate.Header.Replace("$ClassId$", ClassId.ToString());
                SummaryTemplate.Header.Replace("$Name$", Recordbase == null ? "" : Recordbase.Name);
                SummaryTemplate.Header.Replace("$Remark$", Recordbase == null ? "" : Recordbase.Remark);
                // A missing class yields empty name and remark and the fixed icon_application.gif
                // path instead of the class icon.
                SummaryTemplate.Header.Replace("$Icon$", Recordbase == null ? "Template/Icon/icon_application.gif" : Recordbase.Icon);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                // The header gets a separate GetVerityId call, while the item rows use the
                // VerityId read at the top of the method.
                SummaryTemplate.Header.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        // As in ApplicationSummary, item values are inserted without HTML
                        // encoding.
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Lists the attributes of one class from SqlDbAttribute.List(ClassId), under a header
        /// built from the class record the same way ApplicationExtensions builds it.
        /// </summary>
        public static void ApplicationAttributes(Int32 ClassId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                DbClass Recordbase = SqlDbClass.Detail(ClassId);
                SDataSet Recordset = SqlDbAttribute.List(ClassId);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Application\\Attributes.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$ClassId$", ClassId.ToString());
                SummaryTemplate.Header.Replace("$Name$", Recordbase == null ? "" : Recordbase.Name);
                SummaryTemplate.Header.Replace("$Remark$", Recordbase == null ? "" : Recordbase.Remark);
                SummaryTemplate.Header.Replace("$Icon$", Recordbase == null ? "Template/Icon/icon_application.gif" : Recordbase.Icon);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        // Each value passes through HttpUtility.HtmlEncode, so an attribute named
                        // <b> shows as the text "&lt;b&gt;" instead of becoming markup.
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the blank add-attribute form. ClassId is written as given without looking up the
        /// class, so the form posts whatever id the caller supplied.
        /// </summary>
        public static void ApplicationAttributeAdd(Int32 ClassId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String AddPropertiesPath = Current.PhysicalPath + "Template\\System\\Application\\AttributeAdd.htm";
                StringBuilder AddPropertiesTemplate = new StringBuilder(WebCache.GetTemplate(AddPropertiesPath, DateTime.Now.AddHours(1)));
                AddPropertiesTemplate.Replace("$Local$", Current.Path);
                AddPropertiesTemplate.Replace("$ClassId$", ClassId.ToString());
                AddPropertiesTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(AddPropertiesTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one attribute. When SqlDbAttribute.Detail returns null the
        /// form still renders, with both ids set to "0" and every other field empty.
        /// </summary>
        public static void ApplicationAttributeEdit(Int32 AttributeId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbAttribute RecordBase = SqlDbAttribute.Detail(AttributeId);
                String EditPropertiesPath = Current.PhysicalPath + "Template\\System\\Application\\AttributeEdit.htm";
                StringBuilder EditPropertiesTemplate = new StringBuilder(WebCache.GetTemplate(EditPropertiesPath, DateTime.Now.AddHours(1)));
                EditPropertiesTemplate.Replace("$Local$", Current.Path);
                EditPropertiesTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditPropertiesTemplate.Replace("$AttributeId$", "0");
                    EditPropertiesTemplate.Replace("$ClassId$", "0");
                    EditPropertiesTemplate.Replace("$Name$", String.Empty);
                    EditPropertiesTemplate.Replace("$Remark$", String.Empty);
                    EditPropertiesTemplate.Replace("$Type$", String.Empty);
                    EditPropertiesTemplate.Replace("$Required$", String.Empty);
                    EditPropertiesTemplate.Replace("$DefaultValue$", String.Empty);
                }
                else
                {
                    EditPropertiesTemplate.Replace("$AttributeId$", RecordBase.AttributeId.ToString());
                    EditPropertiesTemplate.Replace("$ClassId$", RecordBase.ClassId.ToString());
                    EditPropertiesTemplate.Replace("$Name$", RecordBase.Name);
                    EditPropertiesTemplate.Replace("$Remark$", RecordBase.Remark);
                    // Type is written as its numeric value and Required as "1" or "0", the same
                    // encoding the level and extension forms use for flags.
                    EditPropertiesTemplate.Replace("$Type$", RecordBase.Type.ToString());
                    EditPropertiesTemplate.Replace("$Required$", RecordBase.Required ? "1" : "0");
                    EditPropertiesTemplate.Replace("$DefaultValue$", RecordBase.DefaultValue);
                }
                HttpContext.Current.Response.Write(EditPropertiesTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one attribute with a paged, searchable and sortable list of its tags. Key, PageId,
        /// PageSize and Order go straight to SqlDbAttribute.GetItems.
        /// </summary>
        public static void ApplicationAttributeTags(String Key, Int32 AttributeId, Int32 PageId, Int32 PageSize, String Order)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                DbAttribute RecordBase = SqlDbAttribute.Detail(AttributeId);
                SDataSet Recordset = SqlDbAttribute.GetItems(Key, AttributeId, PageId, PageSize, Order);
                // GetPages derives the pager numbers from the returned set and the requested page
                // and size; Control.Pages turns them into markup below.
                Int32[] Pages = Recordset.GetPages(PageId, PageSize);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Application\\AttributeTags.htm";
                // A TemplateDataList adds a Page part, written between the items and the footer.
                TemplateDataList SummaryTemplate = WebCache.GetTemplateDataList(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                // The search key and sort order are echoed into the header HTML-encoded, so a
                // quote in Key becomes &quot; and cannot break out of an attribute.
                SummaryTemplate.Header.Replace("$Keyword$", HttpUtility.HtmlEncode(Key));
                SummaryTemplate.Header.Replace("$Order$", HttpUtility.HtmlEncode(Order));
                SummaryTemplate.Header.Replace("$AttributeId$", AttributeId.ToString());
                // Without an attribute record the ClassId slot is empty text rather than "0",
                // unlike the edit forms.
                SummaryTemplate.Header.Replace("$ClassId$", RecordBase == null ? "" : RecordBase.ClassId.ToString());
                SummaryTemplate.Header.Replace("$Name$", RecordBase == null ? "" : RecordBase.Name);
                SummaryTemplate.Header.Replace("$Remark$", RecordBase == null ? "" : RecordBase.Remark);
                // A missing attribute shows the unknown label as its type name, Required "0" and
                // the no label as its required name.
                SummaryTemplate.Header.Replace("$TypeName$", RecordBase == null ? "未知" : RecordBase.TypeName);
                SummaryTemplate.Header.Replace("$Required$", RecordBase == null ? "0" : (RecordBase.Required ? "1" : "0"));
                SummaryTemplate.Header.Replace("$RequiredName$", RecordBase == null ? "否" : RecordBase.RequiredName);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                // As in ApplicationExtensions, the header takes a new GetVerityId value while the
                // rows share the one read at the top.
                SummaryTemplate.Header.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Page.Replace("$Local$", Current.Path);
                // The pager links carry the page number in a query parameter named PageId, using
                // link mode.
                SummaryTemplate.Page.Replace("$Pages$", Control.Pages(Pages, PageId, "PageId", PageMode.Link));
                HttpContext.Current.Response.Write(SummaryTemplate.Page.ToString());
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one tag fetched with SqlDbAttribute.GetTag. A missing tag
        /// yields "0" for all three ids and empty name, Near and Vouch fields.
        /// </summary>
        public static void ApplicationAttributeTagEdit(Int32 TagId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbTag RecordBase = SqlDbAttribute.GetTag(TagId);
                String EditTagPath = Current.PhysicalPath + "Template\\System\\Application\\AttributeTagEdit.htm";
                StringBuilder EditTagTemplate = new StringBuilder(WebCache.GetTemplate(EditTagPath, DateTime.Now.AddHours(1)));
                EditTagTemplate.Replace("$Local$", Current.Path);
                EditTagTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTagTemplate.Replace("$TagId$", "0");
                    EditTagTemplate.Replace("$ClassId$", "0");
                    EditTagTemplate.Replace("$AttributeId$", "0");
                    EditTagTemplate.Replace("$Name$", String.Empty);
                    EditTagTemplate.Replace("$Near$", String.Empty);
                    EditTagTemplate.Replace("$Vouch$", String.Empty);
                }
                else
                {
                    EditTagTemplate.Replace("$TagId$", RecordBase.TagId.ToString());
                    EditTagTemplate.Replace("$ClassId$", RecordBase.ClassId.ToString());
                    EditTagTemplate.Replace("$AttributeId$", RecordBase.AttributeId.ToString());
                    EditTagTemplate.Replace("$Name$", RecordBase.Name);
                    EditTagTemplate.Replace("$Near$", RecordBase.Near);
                    // Vouch is written with ToString, so the form receives its plain numeric or
                    // text form.
                    EditTagTemplate.Replace("$Vouch$", RecordBase.Vouch.ToString());
                }
                HttpContext.Current.Response.Write(EditTagTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有应用管理权限，无法执行应用管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }


        /// <summary>
        /// Lists storage records for a SetConfig caller. SqlDbStorage.List receives the caller's
        /// own UserId as its argument.
        /// </summary>
        public static void StorageSummary()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                SDataSet Summary = SqlDbStorage.List(Ticket.UserId);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Storage\\Summary.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Summary.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    // R[CapacityName] and R[UsedName] are filled from Base.ToSize of the raw
                    // Capacity and Used columns before the generic column loop. Because they run
                    // first, a column with either name would find its token already gone.
                    ItemContent.Replace("R[CapacityName]", Base.ToSize(Summary.GetLong(ie, "Capacity")));
                    ItemContent.Replace("R[UsedName]", Base.ToSize(Summary.GetLong(ie, "Used")));
                    for (Int32 ix = 0; ix < Summary.Tables[0].Columns.Count; ix++)
                    {
                        ItemContent.Replace("R[" + Summary.Tables[0].Columns[ix].ColumnName + "]", Summary.GetString(ie, Summary.Tables[0].Columns[ix].ColumnName));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                // Recorded as the return page, as the other storage screens with a result slot do.
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                // The denial message names the storage-management right; every storage screen uses
                // it.
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the blank add-storage form with only the URL prefix and a fresh VerityId filled
        /// in.
        /// </summary>
        public static void StorageAdd()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String AddTemplatePath = Current.PhysicalPath + "Template\\System\\Storage\\Add.htm";
                StringBuilder AddTemplate = new StringBuilder(WebCache.GetTemplate(AddTemplatePath, DateTime.Now.AddHours(1)));
                AddTemplate.Replace("$Local$", Current.Path);
                AddTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(AddTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one storage. A missing record yields StorageId "0" and empty
        /// fields.
        /// </summary>
        public static void StorageEdit(Int32 StorageId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbStorage StorageRole = SqlDbStorage.Detail(StorageId);
                String EditTemplatePath = Current.PhysicalPath + "Template\\System\\Storage\\Edit.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditTemplatePath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (StorageRole == null)
                {
                    EditTemplate.Replace("$StorageId$", "0");
                    EditTemplate.Replace("$Name$", String.Empty);
                    EditTemplate.Replace("$Remark$", String.Empty);
                    EditTemplate.Replace("$Path$", String.Empty);
                    EditTemplate.Replace("$Capacity$", String.Empty);
                }
                else
                {
                    ResultData PathPopem = StorageRole.PathPopem;
                    EditTemplate.Replace("$StorageId$", StorageRole.StorageId.ToString());
                    EditTemplate.Replace("$Name$", StorageRole.Name);
                    EditTemplate.Replace("$Remark$", StorageRole.Remark);
                    EditTemplate.Replace("$Path$", StorageRole.Path);
                    // Capacity is divided by 1024 twice, so 10737418240 becomes 10240. If Capacity
                    // is an integer type the remainder is dropped, so 1500000 becomes 1.
                    EditTemplate.Replace("$Capacity$", (StorageRole.Capacity / 1024 / 1024).ToString());
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one storage with owner, path check, sizes and the First and Last values, and
        /// records it as the return page.
        /// </summary>
        public static void StorageDetail(Int32 StorageId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbStorage StorageRole = SqlDbStorage.Detail(StorageId);
                String DetailTemplatePath = Current.PhysicalPath + "Template\\System\\Storage\\Detail.htm";
                StringBuilder DetailTemplate = new StringBuilder(WebCache.GetTemplate(DetailTemplatePath, DateTime.Now.AddHours(1)));
                DetailTemplate.Replace("$Local$", Current.Path);
                DetailTemplate.Replace("$Result$", Control.Result());
                DetailTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (StorageRole == null)
                {
                    DetailTemplate.Replace("$StorageId$", "0");
                    DetailTemplate.Replace("$Name$", String.Empty);
                    DetailTemplate.Replace("$Remark$", String.Empty);
                    DetailTemplate.Replace("$OwnerName$", String.Empty);
                    DetailTemplate.Replace("$Path$", String.Empty);
                    DetailTemplate.Replace("$PathResult$", String.Empty);
                    DetailTemplate.Replace("$PathMessage$", String.Empty);
                    DetailTemplate.Replace("$CapacityName$", String.Empty);
                    DetailTemplate.Replace("$UsedName$", String.Empty);
                    DetailTemplate.Replace("$First$", String.Empty);
                    DetailTemplate.Replace("$Last$", String.Empty);
                }
                else
                {
                    ResultData PathPopem = StorageRole.PathPopem;
                    DetailTemplate.Replace("$StorageId$", StorageRole.StorageId.ToString());
                    DetailTemplate.Replace("$Name$", StorageRole.Name);
                    DetailTemplate.Replace("$Remark$", StorageRole.Remark);
                    DetailTemplate.Replace("$OwnerName$", StorageRole.OwnerName);
                    DetailTemplate.Replace("$Path$", StorageRole.Path);
                    // PathPopem's numeric Result and its Message fill separate slots, so the
                    // template can style the path check by code and show the text.
                    DetailTemplate.Replace("$PathResult$", PathPopem.Result.ToString());
                    DetailTemplate.Replace("$PathMessage$", PathPopem.Message);
                    // Capacity and Used are shown through Base.ToSize here, whereas the edit form
                    // shows the value divided by 1024 twice.
                    DetailTemplate.Replace("$CapacityName$", Base.ToSize(StorageRole.Capacity));
                    DetailTemplate.Replace("$UsedName$", Base.ToSize(StorageRole.Used));
                    DetailTemplate.Replace("$First$", StorageRole.First.ToString());
                    DetailTemplate.Replace("$Last$", StorageRole.Last.ToString());
                }
                HttpContext.Current.Response.Write(DetailTemplate.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Lists the permission entries of one storage from SqlDbPopem.List(StorageId, 1), with
        /// every value HTML-encoded.
        /// </summary>
        public static void StoragePopem(Int32 StorageId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                SDataSet Summary = SqlDbPopem.List(StorageId, 1);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Storage\\Popem.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$StorageId$", StorageId.ToString());
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Summary.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Summary.Tables[0].Columns.Count; ix++)
                    {
                        ItemContent.Replace("R[" + Summary.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Summary.GetString(ie, Summary.Tables[0].Columns[ix].ColumnName)));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the add-permission form for one storage. When the storage is missing, the
        /// unknown label stands in for its name while the requested StorageId is still echoed.
        /// </summary>
        public static void StoragePopemAdd(Int32 StorageId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbStorage StorageRole = SqlDbStorage.Detail(StorageId);
                String AddTemplatePath = Current.PhysicalPath + "Template\\System\\Storage\\PopemAdd.htm";
                StringBuilder AddTemplate = new StringBuilder(WebCache.GetTemplate(AddTemplatePath, DateTime.Now.AddHours(1)));
                AddTemplate.Replace("$Local$", Current.Path);
                AddTemplate.Replace("$StorageId$", StorageId.ToString());
                AddTemplate.Replace("$StorageName$", StorageRole == null ? "未知" : StorageRole.Name);
                AddTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(AddTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one permission entry, found by owner id, owner type and
        /// storage id, with 1 as the fourth argument as in StoragePopem.
        /// </summary>
        public static void StoragePopemEdit(Int32 StorageId, Int32 OwnerId, Int32 OwnerType)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String EditTemplatePath = Current.PhysicalPath + "Template\\System\\Storage\\PopemEdit.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditTemplatePath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                // The lookup runs after the template is loaded; a null result fills "0" ids and
                // empty names and flags.
                DbPopem Popem = SqlDbPopem.Detail(OwnerId, OwnerType, StorageId, 1);
                if (Popem == null)
                {
                    EditTemplate.Replace("$StorageId$", "0");
                    EditTemplate.Replace("$StorageName$", String.Empty);
                    EditTemplate.Replace("$OwnerId$", "0");
                    EditTemplate.Replace("$OwnerName$", String.Empty);
                    EditTemplate.Replace("$OwnerType$", "0");
                    EditTemplate.Replace("$OwnerTypeName$", String.Empty);
                    EditTemplate.Replace("$PopemCreate$", String.Empty);
                    EditTemplate.Replace("$PopemWrite$", String.Empty);
                    EditTemplate.Replace("$PopemEdit$", String.Empty);
                    EditTemplate.Replace("$PopemRead$", String.Empty);
                    EditTemplate.Replace("$PopemDownload$", String.Empty);
                }
                else
                {
                    // When found, the StorageId slot takes Popem.ResourceId from the record, not
                    // the StorageId parameter.
                    EditTemplate.Replace("$StorageId$", Popem.ResourceId.ToString());
                    EditTemplate.Replace("$StorageName$", Popem.ResourceName);
                    EditTemplate.Replace("$OwnerId$", Popem.OwnerId.ToString());
                    EditTemplate.Replace("$OwnerName$", Popem.OwnerName);
                    EditTemplate.Replace("$OwnerType$", Popem.OwnerType.ToString());
                    EditTemplate.Replace("$OwnerTypeName$", Popem.OwnerTypeName);
                    // Each of the five permission flags is written as "1" or "0".
                    EditTemplate.Replace("$PopemCreate$", Popem.PopemCreate ? "1" : "0");
                    EditTemplate.Replace("$PopemWrite$", Popem.PopemWrite ? "1" : "0");
                    EditTemplate.Replace("$PopemEdit$", Popem.PopemEdit ? "1" : "0");
                    EditTemplate.Replace("$PopemRead$", Popem.PopemRead ? "1" : "0");
                    EditTemplate.Replace("$PopemDownload$", Popem.PopemDownload ? "1" : "0");
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有存储设备管理权限，无法执行存储设备管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }


        /// <summary>
        /// Lists users with search, grade and level filters, paging and sorting for a SetUser
        /// caller. Callers without SetConfig are forced to their own grade.
        /// </summary>
        public static void UserSummary(String Key, Int32 GradeId, Int32 LevelId, Int32 PageId, Int32 PageSize, String Order)
        {
            // The manager level id is looked up before the permission check and is used below to
            // hide a per-row element.
            Int32 ManagerLevelId = SqlDbLevel.GetSpecial((int)DbOwner.Manager);
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetUser)
            {
                DbUser TicketUser = SqlDbUser.Detail(Ticket.UserId, false);
                // A SetConfig caller filters by the GradeId requested. Anyone else is pinned to
                // their own grade, or to -1 when their own user record is missing.
                Int32 CanGroupId = GradeId;
                if (!Ticket.SetConfig)
                {
                    CanGroupId = TicketUser == null ? -1 : TicketUser.GradeId;
                }
                String VerityId = Process.Common.GetVerityId();
                // Passes true as the second argument and an image path as the last argument; the
                // filtered grade is CanGroupId, not the raw GradeId.
                SDataSet Recordset = SqlDbUser.List(Key, true, CanGroupId, LevelId, PageId, PageSize, Order, "Template/Image/Header_not.gif");
                Int32[] Pages = Recordset.GetPages(PageId, PageSize);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\User\\Summary.htm";
                TemplateDataList SummaryTemplate = WebCache.GetTemplateDataList(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                SummaryTemplate.Header.Replace("$Keyword$", HttpUtility.HtmlEncode(Key));
                // The grade select has nothing preselected when CanGroupId is -1. It calls
                // DoUserSearch('GradeId') on change and receives !SetConfig as its last argument,
                // which is true for managers pinned to their grade.
                SummaryTemplate.Header.Replace("$GradeSelect$", Process.Grade.GetSelect("GradeId", "选择分组", CanGroupId == -1 ? null : CanGroupId.ToString(), "DoUserSearch('GradeId');", null, !Ticket.SetConfig));
                // The level select preselects the LevelId that was requested and uses the same
                // last-argument rule as the grade select.
                SummaryTemplate.Header.Replace("$LevelSelect$", Process.Level.GetSelect("LevelId", "选择分级", LevelId.ToString(), "DoUserSearch('LevelId');", null, !Ticket.SetConfig));
                SummaryTemplate.Header.Replace("$Order$", HttpUtility.HtmlEncode(Order));
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    // R[LockDisplay] hides the row element when the row's level is the manager
                    // level. The ManagerLevelId > 0 test keeps rows with LevelId 0 visible when
                    // the lookup returns 0 or less. It is replaced before the column loop, so a
                    // LockDisplay column would not override it.
                    ItemContent.Replace("R[LockDisplay]", Recordset.GetInt(ie, "LevelId") == ManagerLevelId && ManagerLevelId > 0 ? "style=\"display:none;\"" : "");
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        // All column values are HTML-encoded before insertion.
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Page.Replace("$Local$", Current.Path);
                SummaryTemplate.Page.Replace("$Pages$", Control.Pages(Pages, PageId, "PageId", PageMode.Link));
                HttpContext.Current.Response.Write(SummaryTemplate.Page.ToString());
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户管理权限，无法执行用户管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the blank create-user form for a SetUser caller. For a SetConfig caller
        /// CanGroupId stays null, so the grade select has nothing preselected.
        /// </summary>
        public static void UserCreate()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetUser)
            {
                DbUser TicketUser = SqlDbUser.Detail(Ticket.UserId, false);
                String CanGroupId = null;
                if (!Ticket.SetConfig)
                {
                    // A manager without SetConfig gets their own grade preselected, or "0" when
                    // their own record cannot be found.
                    CanGroupId = TicketUser == null ? "0" : TicketUser.GradeId.ToString();
                }
                String EditPath = Current.PhysicalPath + "Template\\System\\User\\Create.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                // Both selects pass "IsNull" as their fifth argument and !SetConfig as their last,
                // as the edit form does.
                EditTemplate.Replace("$GradeSelect$", Process.Grade.GetSelect("GradeId", "选择分组", CanGroupId, null, "IsNull", !Ticket.SetConfig));
                EditTemplate.Replace("$LevelSelect$", Process.Level.GetSelect("LevelId", "选择分级", null, null, "IsNull", !Ticket.SetConfig));
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户管理权限，无法执行用户管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        // A user manager without SetConfig reaches only the users of his own grade, as UserSummary lists them.
        private static Boolean CanReachUser(DbTicket Ticket, Int32 UserId)
        {
            // SetConfig callers reach every user without any lookup.
            if (Ticket.SetConfig) return true;
            DbUser TicketUser = SqlDbUser.Detail(Ticket.UserId, false), TargetUser = SqlDbUser.Detail(UserId, false);
            // A missing target returns true, so the calling page renders its blank branch. A
            // missing caller record returns false. Otherwise grades must match: a grade-3 manager
            // opening a grade-5 user gets false and is redirected.
            return TargetUser == null || (TicketUser != null && TicketUser.GradeId == TargetUser.GradeId);
        }

        /// <summary>
        /// Renders the edit form for one user. Both SetUser and CanReachUser must pass, otherwise
        /// the caller takes the usual denial redirect.
        /// </summary>
        public static void UserEdit(Int32 UserId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetUser && CanReachUser(Ticket, UserId))
            {
                // Passes true as the second argument to Detail, whereas the ticket lookups in this
                // class pass false.
                DbUser RecordBase = SqlDbUser.Detail(UserId, true);
                String EditPath = Current.PhysicalPath + "Template\\System\\User\\Edit.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTemplate.Replace("$UserId$", String.Empty);
                    EditTemplate.Replace("$Username$", String.Empty);
                    EditTemplate.Replace("$Sex$", String.Empty);
                    // Without a record every field, including both selects and the header image,
                    // is empty; no selects are built.
                    EditTemplate.Replace("$BirthdayYear$", String.Empty);
                    EditTemplate.Replace("$BirthdayMonth$", String.Empty);
                    EditTemplate.Replace("$BirthdayDay$", String.Empty);
                    EditTemplate.Replace("$Email$", String.Empty);
                    EditTemplate.Replace("$GradeSelect$", String.Empty);
                    EditTemplate.Replace("$LevelSelect$", String.Empty);
                    EditTemplate.Replace("$Capacity$", String.Empty);
                    EditTemplate.Replace("$Header$", String.Empty);
                }
                else
                {
                    EditTemplate.Replace("$UserId$", RecordBase.UserId.ToString());
                    EditTemplate.Replace("$Username$", RecordBase.Username);
                    EditTemplate.Replace("$Sex$", RecordBase.Sex.ToString());
                    // The birthday is split into year, month and day slots without padding, so 7
                    // March 1990 gives "1990", "3" and "7".
                    EditTemplate.Replace("$BirthdayYear$", RecordBase.Birthday.Year.ToString());
                    EditTemplate.Replace("$BirthdayMonth$", RecordBase.Birthday.Month.ToString());
                    EditTemplate.Replace("$BirthdayDay$", RecordBase.Birthday.Day.ToString());
                    EditTemplate.Replace("$Email$", RecordBase.Email);
                    // The selects preselect the user's own grade and level and receive !SetConfig
                    // as their last argument.
                    EditTemplate.Replace("$GradeSelect$", Process.Grade.GetSelect("GradeId", "选择分组", RecordBase.GradeId.ToString(), null, "IsNull", !Ticket.SetConfig));
                    EditTemplate.Replace("$LevelSelect$", Process.Level.GetSelect("LevelId", "选择分级", RecordBase.LevelId.ToString(), null, "IsNull", !Ticket.SetConfig));
                    // Capacity is divided by 1024 twice, as in StorageEdit.
                    EditTemplate.Replace("$Capacity$", (RecordBase.Capacity / 1024 / 1024).ToString());
                    // An empty Header falls back to Template/Image/header_not.gif.
                    EditTemplate.Replace("$Header$", Base.IsNull(RecordBase.Header) ? "Template/Image/header_not.gif" : RecordBase.Header);
                }
                // EditExtands gets null both when there is no user and when the user has no Extand
                // value, so the form shows the extension fields without stored values.
                if (RecordBase == null || RecordBase.Extand == null)
                {
                    EditTemplate.Replace("$Extands$", Process.Extand.EditExtands(null));
                }
                else
                {
                    EditTemplate.Replace("$Extands$", Process.Extand.EditExtands(RecordBase.Extand));
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户管理权限，无法执行用户管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one user read-only after the same SetUser and CanReachUser test as UserEdit, and
        /// records the page as the return target.
        /// </summary>
        public static void UserDetail(Int32 UserId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetUser && CanReachUser(Ticket, UserId))
            {
                DbUser RecordBase = SqlDbUser.Detail(UserId, true);
                String DetailPath = Current.PhysicalPath + "Template\\System\\User\\Detail.htm";
                StringBuilder DetailTemplate = new StringBuilder(WebCache.GetTemplate(DetailPath, DateTime.Now.AddHours(1)));
                DetailTemplate.Replace("$Local$", Current.Path);
                DetailTemplate.Replace("$Result$", Control.Result());
                DetailTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    DetailTemplate.Replace("$UserId$", String.Empty);
                    DetailTemplate.Replace("$Username$", String.Empty);
                    DetailTemplate.Replace("$SexName$", String.Empty);
                    DetailTemplate.Replace("$Birthday$", String.Empty);
                    DetailTemplate.Replace("$Email$", String.Empty);
                    DetailTemplate.Replace("$GradeName$", String.Empty);
                    DetailTemplate.Replace("$LevelName$", String.Empty);
                    DetailTemplate.Replace("$CapacityName$", String.Empty);
                    DetailTemplate.Replace("$Header$", String.Empty);
                }
                else
                {
                    // Grade and level names are looked up separately; a missing grade or level
                    // leaves its name empty instead of failing.
                    DbGrade GradeBase = SqlDbGrade.Detail(RecordBase.GradeId);
                    DbLevel LevelBase = SqlDbLevel.Detail(RecordBase.LevelId);
                    DetailTemplate.Replace("$UserId$", RecordBase.UserId.ToString());
                    DetailTemplate.Replace("$Username$", RecordBase.Username);
                    // Sex 1 selects the male label; every other value, including 0, selects the
                    // female label.
                    DetailTemplate.Replace("$SexName$", RecordBase.Sex == 1 ? "男" : "女");
                    // The birthday is formatted as yyyy-MM-dd, so 7 March 1990 shows "1990-03-07".
                    DetailTemplate.Replace("$Birthday$", RecordBase.Birthday.ToString("yyyy-MM-dd"));
                    DetailTemplate.Replace("$Email$", RecordBase.Email);
                    DetailTemplate.Replace("$GradeName$", GradeBase == null ? "" : GradeBase.Name);
                    DetailTemplate.Replace("$LevelName$", LevelBase == null ? "" : LevelBase.Name);
                    DetailTemplate.Replace("$CapacityName$", RecordBase.CapacityName);
                    DetailTemplate.Replace("$Header$", Base.IsNull(RecordBase.Header) ? "Template/Image/header_not.gif" : RecordBase.Header);
                }
                if (RecordBase == null || RecordBase.Extand == null)
                {
                    // As in UserEdit, DetailExtands gets null for a missing user or a missing
                    // Extand value.
                    DetailTemplate.Replace("$Extands$", Process.Extand.DetailExtands(null));
                }
                else
                {
                    DetailTemplate.Replace("$Extands$", Process.Extand.DetailExtands(RecordBase.Extand));
                }
                HttpContext.Current.Response.Write(DetailTemplate.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户管理权限，无法执行用户管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Lists users matching Key across all grades and levels, sorted by username, for a picker.
        /// No ticket check decides whether it runs.
        /// </summary>
        public static void UserGetOwners(String Key, Int32 PageId, Int32 PageSize, String PageScript)
        {
            // false as the second argument and 0 for both grade and level are the arguments here,
            // as opposed to UserSummary's true and filtered ids.
            SDataSet Recordset = SqlDbUser.List(Key, false, 0, 0, PageId, PageSize, "Username Asc", "");
            Int32[] Pages = Recordset.GetPages(PageId, PageSize);
            String SummaryPath = Current.PhysicalPath + "Template\\System\\User\\GetOwners.htm";
            TemplateDataList SummaryTemplate = WebCache.GetTemplateDataList(SummaryPath, DateTime.Now.AddHours(1));
            SummaryTemplate.Header.Replace("$Local$", Current.Path);
            SummaryTemplate.Header.Replace("$Keyword$", HttpUtility.HtmlEncode(Key));
            HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
            for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
            {
                StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                {
                    ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                }
                HttpContext.Current.Response.Write(ItemContent.ToString());
            }
            // Paging uses Ajax mode with the caller's PageScript as the handler name. The Page and
            // Footer parts are written with no $Local$ replacement.
            SummaryTemplate.Page.Replace("$Pages$", Control.Pages(Pages, PageId, PageScript, PageMode.Ajax));
            HttpContext.Current.Response.Write(SummaryTemplate.Page.ToString());
            HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
        }

        /// <summary>
        /// Same listing and arguments as UserGetOwners, but its pager uses link mode with a PageId
        /// parameter instead of a caller-supplied script.
        /// </summary>
        public static void UserGetRecvs(String Key, Int32 PageId, Int32 PageSize)
        {
            SDataSet Recordset = SqlDbUser.List(Key, false, 0, 0, PageId, PageSize, "Username Asc", "");
            Int32[] Pages = Recordset.GetPages(PageId, PageSize);
            String SummaryPath = Current.PhysicalPath + "Template\\System\\User\\GetRecvs.htm";
            TemplateDataList SummaryTemplate = WebCache.GetTemplateDataList(SummaryPath, DateTime.Now.AddHours(1));
            SummaryTemplate.Header.Replace("$Local$", Current.Path);
            SummaryTemplate.Header.Replace("$Keyword$", HttpUtility.HtmlEncode(Key));
            HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
            for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
            {
                StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                {
                    ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                }
                HttpContext.Current.Response.Write(ItemContent.ToString());
            }
            SummaryTemplate.Page.Replace("$Pages$", Control.Pages(Pages, PageId, "PageId", PageMode.Link));
            HttpContext.Current.Response.Write(SummaryTemplate.Page.ToString());
            HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
        }

        /// <summary>
        /// Lists every user extension field for a SetConfig caller.
        /// </summary>
        public static void ExtandSummary()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                SDataSet Recordset = SqlDbExtand.List();
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Extand\\Summary.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        // Values go in as GetString returns them, without HTML encoding.
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                // The denial message names the user-extension-attribute right; every extension
                // screen uses it.
                TicketResult.Message = "很抱歉，您没有用户扩展属性管理权限，无法执行用户扩展属性管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the blank add-extension form.
        /// </summary>
        public static void ExtandAdd()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String AddPath = Current.PhysicalPath + "Template\\System\\Extand\\Add.htm";
                StringBuilder AddTemplate = new StringBuilder(WebCache.GetTemplate(AddPath, DateTime.Now.AddHours(1)));
                AddTemplate.Replace("$Local$", Current.Path);
                AddTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(AddTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户扩展属性管理权限，无法执行用户扩展属性管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one extension; a missing record yields ExtandId "0" and empty
        /// fields.
        /// </summary>
        public static void ExtandEdit(Int32 ExtandId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbExtand RecordBase = SqlDbExtand.Detail(ExtandId);
                String EditPath = Current.PhysicalPath + "Template\\System\\Extand\\Edit.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTemplate.Replace("$ExtandId$", "0");
                    EditTemplate.Replace("$Name$", String.Empty);
                    EditTemplate.Replace("$Remark$", String.Empty);
                    EditTemplate.Replace("$Type$", String.Empty);
                    EditTemplate.Replace("$Required$", String.Empty);
                    EditTemplate.Replace("$DefaultValue$", String.Empty);
                }
                else
                {
                    EditTemplate.Replace("$ExtandId$", RecordBase.ExtandId.ToString());
                    EditTemplate.Replace("$Name$", RecordBase.Name);
                    EditTemplate.Replace("$Remark$", RecordBase.Remark);
                    EditTemplate.Replace("$Type$", RecordBase.Type.ToString());
                    EditTemplate.Replace("$Required$", RecordBase.Required ? "1" : "0");
                    EditTemplate.Replace("$DefaultValue$", RecordBase.DefaultValue);
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户扩展属性管理权限，无法执行用户扩展属性管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one extension with its preset values. The items are loaded only when the extension
        /// exists, so a missing record costs no second query.
        /// </summary>
        public static void ExtandDetail(Int32 ExtandId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbExtand RecordBase = SqlDbExtand.Detail(ExtandId);
                String DetailPath = Current.PhysicalPath + "Template\\System\\Extand\\Detail.htm";
                StringBuilder DetailTemplate = new StringBuilder(WebCache.GetTemplate(DetailPath, DateTime.Now.AddHours(1)));
                DetailTemplate.Replace("$Local$", Current.Path);
                DetailTemplate.Replace("$Result$", Control.Result());
                DetailTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    DetailTemplate.Replace("$ExtandId$", "0");
                    DetailTemplate.Replace("$Name$", String.Empty);
                    DetailTemplate.Replace("$Remark$", String.Empty);
                    DetailTemplate.Replace("$Type$", String.Empty);
                    DetailTemplate.Replace("$Required$", String.Empty);
                    DetailTemplate.Replace("$DefaultValue$", String.Empty);
                    DetailTemplate.Replace("$TypeName$", String.Empty);
                    DetailTemplate.Replace("$RequiredName$", String.Empty);
                    DetailTemplate.Replace("$Items$", String.Empty);
                }
                else
                {
                    SDataSet Recordset = SqlDbExtand.GetItems(ExtandId);
                    // The array is sized to RowCount and filled with the Name column of each row,
                    // in result order.
                    String[] Items = new String[Recordset.RowCount];
                    for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                    {
                        Items[ie] = Recordset.GetString(ie, "Name");
                    }
                    DetailTemplate.Replace("$ExtandId$", RecordBase.ExtandId.ToString());
                    DetailTemplate.Replace("$Name$", RecordBase.Name);
                    DetailTemplate.Replace("$Remark$", RecordBase.Remark);
                    DetailTemplate.Replace("$Type$", RecordBase.Type.ToString());
                    DetailTemplate.Replace("$Required$", RecordBase.Required ? "1" : "0");
                    DetailTemplate.Replace("$DefaultValue$", RecordBase.DefaultValue);
                    DetailTemplate.Replace("$TypeName$", RecordBase.TypeName);
                    DetailTemplate.Replace("$RequiredName$", RecordBase.RequiredName);
                    // Control.Select builds a select named ExtandItem from the preset names, with
                    // width-180, 7 and true as further arguments and no preselected value.
                    DetailTemplate.Replace("$Items$", Control.Select("ExtandItem", "预设值", "width-180", false, 7, true, String.Empty, Items));
                }
                HttpContext.Current.Response.Write(DetailTemplate.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户扩展属性管理权限，无法执行用户扩展属性管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Lists every user level for a SetConfig caller.
        /// </summary>
        public static void LevelSummary()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                SDataSet Recordset = SqlDbLevel.List();
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Level\\Summary.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    // A level whose Lock column is above 0 gets R[LockDisplay] replaced by a
                    // display:none style; this runs before the column loop.
                    ItemContent.Replace("R[LockDisplay]", Recordset.GetInt(ie, "Lock") > 0 ? "style=\"display:none;\"" : "");
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                // The denial message names the user-level right; every level screen uses it.
                TicketResult.Message = "很抱歉，您没有用户分级管理权限，无法执行用户分级管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the blank add-level form.
        /// </summary>
        public static void LevelAdd()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String AddPath = Current.PhysicalPath + "Template\\System\\Level\\Add.htm";
                StringBuilder AddTemplate = new StringBuilder(WebCache.GetTemplate(AddPath, DateTime.Now.AddHours(1)));
                AddTemplate.Replace("$Local$", Current.Path);
                AddTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(AddTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分级管理权限，无法执行用户分级管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one level, hiding fields that do not apply to its Type through
        /// the *Display slots.
        /// </summary>
        public static void LevelEdit(Int32 LevelId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbLevel RecordBase = SqlDbLevel.Detail(LevelId);
                String EditPath = Current.PhysicalPath + "Template\\System\\Level\\Edit.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTemplate.Replace("$LevelId$", "0");
                    EditTemplate.Replace("$Name$", String.Empty);
                    EditTemplate.Replace("$Remark$", String.Empty);
                    EditTemplate.Replace("$Type$", String.Empty);
                    EditTemplate.Replace("$SetConfig$", String.Empty);
                    EditTemplate.Replace("$SetUser$", String.Empty);
                    EditTemplate.Replace("$SetRegister$", String.Empty);
                    EditTemplate.Replace("$SetFile$", String.Empty);
                    EditTemplate.Replace("$Capacity$", String.Empty);
                    EditTemplate.Replace("$IsDefault$", String.Empty);
                    EditTemplate.Replace("$ConfigDisplay$", String.Empty);
                    EditTemplate.Replace("$UserDisplay$", String.Empty);
                    EditTemplate.Replace("$RegisterDisplay$", String.Empty);
                    EditTemplate.Replace("$FileDisplay$", String.Empty);
                    EditTemplate.Replace("$CapacityDisplay$", String.Empty);
                    EditTemplate.Replace("$DefaultDisplay$", String.Empty);
                }
                else
                {
                    EditTemplate.Replace("$LevelId$", RecordBase.LevelId.ToString());
                    EditTemplate.Replace("$Name$", RecordBase.Name);
                    EditTemplate.Replace("$Remark$", RecordBase.Remark);
                    EditTemplate.Replace("$Type$", RecordBase.Type.ToString());
                    // Each permission flag is written as "1" or "0".
                    EditTemplate.Replace("$SetConfig$", RecordBase.SetConfig ? "1" : "0");
                    EditTemplate.Replace("$SetUser$", RecordBase.SetUser ? "1" : "0");
                    EditTemplate.Replace("$SetRegister$", RecordBase.SetRegister ? "1" : "0");
                    EditTemplate.Replace("$SetFile$", RecordBase.SetFile ? "1" : "0");
                    // Capacity is divided by 1024 twice, as in the storage and user edit forms.
                    EditTemplate.Replace("$Capacity$", (RecordBase.Capacity / 1024 / 1024).ToString());
                    EditTemplate.Replace("$IsDefault$", RecordBase.IsDefault ? "1" : "0");
                    // Any Type above 0 hides the config, user, file and default fields. Type 0
                    // shows all of them.
                    EditTemplate.Replace("$ConfigDisplay$", RecordBase.Type > 0 ? "style=\"display:none\"" : "");
                    EditTemplate.Replace("$UserDisplay$", RecordBase.Type > 0 ? "style=\"display:none\"" : "");
                    // The register field shows only for Type 1 and is hidden for Type 0 and every
                    // other value.
                    EditTemplate.Replace("$RegisterDisplay$", RecordBase.Type != 1 ? "style=\"display:none\"" : "");
                    EditTemplate.Replace("$FileDisplay$", RecordBase.Type > 0 ? "style=\"display:none\"" : "");
                    // The capacity field is hidden only when Type equals the numeric value of
                    // DbOwner.Manager.
                    EditTemplate.Replace("$CapacityDisplay$", RecordBase.Type == (int)DbOwner.Manager ? "style=\"display:none\"" : "");
                    EditTemplate.Replace("$DefaultDisplay$", RecordBase.Type > 0 ? "style=\"display:none\"" : "");
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分级管理权限，无法执行用户分级管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the form for moving a level's users to another level. The target select is built
        /// only when the source level exists.
        /// </summary>
        public static void LevelMove(Int32 LevelId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbLevel RecordBase = SqlDbLevel.Detail(LevelId);
                String EditPath = Current.PhysicalPath + "Template\\System\\Level\\Move.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTemplate.Replace("$LevelId$", "0");
                    EditTemplate.Replace("$LevelSelect$", String.Empty);
                }
                else
                {
                    EditTemplate.Replace("$LevelId$", RecordBase.LevelId.ToString());
                    // The target select is named TargetId, preselects "0", passes
                    // "IsNull|NotSourceLevel" as its fifth argument and false as its last.
                    EditTemplate.Replace("$LevelSelect$", Process.Level.GetSelect("TargetId", "目标分级", "0", null, "IsNull|NotSourceLevel", false));
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分级管理权限，无法执行用户分级管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one level read-only, with both raw values and display names, and records it as the
        /// return page.
        /// </summary>
        public static void LevelDetail(Int32 LevelId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbLevel RecordBase = SqlDbLevel.Detail(LevelId);
                String DetailPath = Current.PhysicalPath + "Template\\System\\Level\\Detail.htm";
                StringBuilder DetailTemplate = new StringBuilder(WebCache.GetTemplate(DetailPath, DateTime.Now.AddHours(1)));
                DetailTemplate.Replace("$Local$", Current.Path);
                DetailTemplate.Replace("$Result$", Control.Result());
                DetailTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    DetailTemplate.Replace("$LevelId$", "0");
                    DetailTemplate.Replace("$Name$", String.Empty);
                    DetailTemplate.Replace("$Remark$", String.Empty);
                    DetailTemplate.Replace("$Type$", String.Empty);
                    DetailTemplate.Replace("$Lock$", String.Empty);
                    DetailTemplate.Replace("$SetConfig$", String.Empty);
                    DetailTemplate.Replace("$SetUser$", String.Empty);
                    DetailTemplate.Replace("$SetRegister$", String.Empty);
                    DetailTemplate.Replace("$SetFile$", String.Empty);
                    DetailTemplate.Replace("$Capacity$", String.Empty);
                    DetailTemplate.Replace("$Users$", String.Empty);
                    DetailTemplate.Replace("$IsDefault$", String.Empty);
                    DetailTemplate.Replace("$TypeName$", String.Empty);
                    DetailTemplate.Replace("$LockName$", String.Empty);
                    DetailTemplate.Replace("$SetConfigName$", String.Empty);
                    DetailTemplate.Replace("$SetUserName$", String.Empty);
                    DetailTemplate.Replace("$SetRegisterName$", String.Empty);
                    DetailTemplate.Replace("$SetFileName$", String.Empty);
                    DetailTemplate.Replace("$IsDefaultName$", String.Empty);
                }
                else
                {
                    DetailTemplate.Replace("$LevelId$", RecordBase.LevelId.ToString());
                    DetailTemplate.Replace("$Name$", RecordBase.Name);
                    DetailTemplate.Replace("$Remark$", RecordBase.Remark);
                    DetailTemplate.Replace("$Type$", RecordBase.Type.ToString());
                    DetailTemplate.Replace("$Lock$", RecordBase.Lock ? "1" : "0");
                    DetailTemplate.Replace("$SetConfig$", RecordBase.SetConfig ? "1" : "0");
                    DetailTemplate.Replace("$SetUser$", RecordBase.SetUser ? "1" : "0");
                    DetailTemplate.Replace("$SetRegister$", RecordBase.SetRegister ? "1" : "0");
                    DetailTemplate.Replace("$SetFile$", RecordBase.SetFile ? "1" : "0");
                    // The raw Capacity is written here, not divided by 1024 twice as in LevelEdit.
                    // The formatted form goes into $CapacityName$.
                    DetailTemplate.Replace("$Capacity$", (RecordBase.Capacity).ToString());
                    DetailTemplate.Replace("$Users$", RecordBase.Users.ToString());
                    DetailTemplate.Replace("$IsDefault$", RecordBase.IsDefault ? "1" : "0");
                    DetailTemplate.Replace("$TypeName$", RecordBase.TypeName);
                    DetailTemplate.Replace("$LockName$", RecordBase.LockName);
                    // Each permission flag also gets a has or none label beside its "1" or "0"
                    // value.
                    DetailTemplate.Replace("$SetConfigName$", RecordBase.SetConfig ? "有" : "无");
                    DetailTemplate.Replace("$SetUserName$", RecordBase.SetUser ? "有" : "无");
                    DetailTemplate.Replace("$SetRegisterName$", RecordBase.SetRegister ? "有" : "无");
                    DetailTemplate.Replace("$SetFileName$", RecordBase.SetFile ? "有" : "无");
                    DetailTemplate.Replace("$CapacityName$", RecordBase.CapacityName);
                    DetailTemplate.Replace("$IsDefaultName$", RecordBase.IsDefaultName);
                }
                HttpContext.Current.Response.Write(DetailTemplate.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分级管理权限，无法执行用户分级管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Lists every level for a picker with HTML-encoded values. No ticket check decides whether
        /// it runs, and nothing replaces the footer's $Local$.
        /// </summary>
        public static void LevelGetOwners()
        {
            SDataSet Recordset = SqlDbLevel.List();
            String SummaryPath = Current.PhysicalPath + "Template\\System\\Level\\GetOwners.htm";
            TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
            SummaryTemplate.Header.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
            for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
            {
                StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                {
                    ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                }
                HttpContext.Current.Response.Write(ItemContent.ToString());
            }
            HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
        }

        /// <summary>
        /// Lists every user grade for a SetConfig caller with HTML-encoded values.
        /// </summary>
        public static void GradeSummary()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String VerityId = Process.Common.GetVerityId();
                SDataSet Recordset = SqlDbGrade.List();
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Grade\\Summary.htm";
                TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$Result$", Control.Result());
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    ItemContent.Replace("$VerityId$", VerityId);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                // The denial message names the user-grade right; every grade screen uses it.
                TicketResult.Message = "很抱歉，您没有用户分组管理权限，无法执行用户分组管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the blank add-grade form.
        /// </summary>
        public static void GradeAdd()
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                String AddPath = Current.PhysicalPath + "Template\\System\\Grade\\Add.htm";
                StringBuilder AddTemplate = new StringBuilder(WebCache.GetTemplate(AddPath, DateTime.Now.AddHours(1)));
                AddTemplate.Replace("$Local$", Current.Path);
                AddTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                HttpContext.Current.Response.Write(AddTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分组管理权限，无法执行用户分组管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the edit form for one grade; a missing record yields GradeId "0" and empty
        /// fields.
        /// </summary>
        public static void GradeEdit(Int32 GradeId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbGrade RecordBase = SqlDbGrade.Detail(GradeId);
                String EditPath = Current.PhysicalPath + "Template\\System\\Grade\\Edit.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTemplate.Replace("$GradeId$", "0");
                    EditTemplate.Replace("$Name$", String.Empty);
                    EditTemplate.Replace("$Remark$", String.Empty);
                    EditTemplate.Replace("$IsDefault$", String.Empty);
                }
                else
                {
                    EditTemplate.Replace("$GradeId$", RecordBase.GradeId.ToString());
                    EditTemplate.Replace("$Name$", RecordBase.Name);
                    EditTemplate.Replace("$Remark$", RecordBase.Remark);
                    // IsDefault is written as "1" or "0".
                    EditTemplate.Replace("$IsDefault$", RecordBase.IsDefault ? "1" : "0");
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分组管理权限，无法执行用户分组管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Renders the form for moving a grade's users to another grade. The target select is built
        /// only when the source grade exists.
        /// </summary>
        public static void GradeMove(Int32 GradeId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbGrade RecordBase = SqlDbGrade.Detail(GradeId);
                String EditPath = Current.PhysicalPath + "Template\\System\\Grade\\Move.htm";
                StringBuilder EditTemplate = new StringBuilder(WebCache.GetTemplate(EditPath, DateTime.Now.AddHours(1)));
                EditTemplate.Replace("$Local$", Current.Path);
                EditTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    EditTemplate.Replace("$GradeId$", "0");
                    EditTemplate.Replace("$GradeSelect$", String.Empty);
                }
                else
                {
                    EditTemplate.Replace("$GradeId$", RecordBase.GradeId.ToString());
                    // The target select is named TargetId, preselects "0" and passes
                    // "IsNull|NotSourceGrade" as its fifth argument.
                    EditTemplate.Replace("$GradeSelect$", Process.Grade.GetSelect("TargetId", "目标分组", "0", null, "IsNull|NotSourceGrade", false));
                }
                HttpContext.Current.Response.Write(EditTemplate.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分组管理权限，无法执行用户分组管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Shows one grade with its user count and default flag, and records it as the return page.
        /// </summary>
        public static void GradeDetail(Int32 GradeId)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetConfig)
            {
                DbGrade RecordBase = SqlDbGrade.Detail(GradeId);
                String DetailPath = Current.PhysicalPath + "Template\\System\\Grade\\Detail.htm";
                StringBuilder DetailTemplate = new StringBuilder(WebCache.GetTemplate(DetailPath, DateTime.Now.AddHours(1)));
                DetailTemplate.Replace("$Local$", Current.Path);
                DetailTemplate.Replace("$Result$", Control.Result());
                DetailTemplate.Replace("$VerityId$", Process.Common.GetVerityId());
                if (RecordBase == null)
                {
                    DetailTemplate.Replace("$GradeId$", "0");
                    DetailTemplate.Replace("$Name$", String.Empty);
                    DetailTemplate.Replace("$Remark$", String.Empty);
                    DetailTemplate.Replace("$Users$", String.Empty);
                    DetailTemplate.Replace("$IsDefault$", String.Empty);
                    DetailTemplate.Replace("$IsDefaultName$", String.Empty);
                }
                else
                {
                    DetailTemplate.Replace("$GradeId$", RecordBase.GradeId.ToString());
                    DetailTemplate.Replace("$Name$", RecordBase.Name);
                    DetailTemplate.Replace("$Remark$", RecordBase.Remark);
                    DetailTemplate.Replace("$Users$", RecordBase.Users.ToString());
                    DetailTemplate.Replace("$IsDefault$", RecordBase.IsDefault ? "1" : "0");
                    DetailTemplate.Replace("$IsDefaultName$", RecordBase.IsDefaultName);
                }
                HttpContext.Current.Response.Write(DetailTemplate.ToString());
                Current.Session("EasyFRMS_Return", Current.Url);
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                TicketResult.Message = "很抱歉，您没有用户分组管理权限，无法执行用户分组管理操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }

        /// <summary>
        /// Lists every grade for a picker with HTML-encoded values, without a ticket check, in the
        /// same way LevelGetOwners lists levels.
        /// </summary>
        public static void GradeGetOwners()
        {
            SDataSet Recordset = SqlDbGrade.List();
            String SummaryPath = Current.PhysicalPath + "Template\\System\\Grade\\GetOwners.htm";
            TemplateRepeater SummaryTemplate = WebCache.GetTemplateRepeater(SummaryPath, DateTime.Now.AddHours(1));
            SummaryTemplate.Header.Replace("$Local$", Current.Path);
            HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
            for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
            {
                StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                {
                    ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                }
                HttpContext.Current.Response.Write(ItemContent.ToString());
            }
            HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
        }


        /// <summary>
        /// Lists log entries filtered by owner, relation, operation type and date range, with
        /// paging, for a SetUser caller. Unlike the other list screens it neither fills a $Result$
        /// slot nor records EasyFRMS_Return.
        /// </summary>
        public static void LogSummary(Int32 OwnerId, Int32 RelationId, Int32 RelationType, Int32 OperateType, String StartDate, String EndDate, Int32 PageId, Int32 PageSize)
        {
            DbTicket Ticket = Process.User.GetTicket(true);
            if (Ticket.SetUser)
            {
                DbUser TicketUser = SqlDbUser.Detail(Ticket.UserId, false);
                // CanGroupId starts at 0 for SetConfig callers. Others get their own grade, or 0
                // when their own record is missing, unlike UserSummary's -1.
                Int32 CanGroupId = 0;
                if (!Ticket.SetConfig)
                {
                    CanGroupId = TicketUser == null ? 0 : TicketUser.GradeId;
                }
                // null is passed as the second argument; the two dates go through as the strings
                // received.
                SDataSet Recordset = SqlDbLog.List(OwnerId, null, RelationId, RelationType, OperateType, StartDate, EndDate, CanGroupId, PageId, PageSize);
                Int32[] Pages = Recordset.GetPages(PageId, PageSize);
                String SummaryPath = Current.PhysicalPath + "Template\\System\\Log\\Summary.htm";
                TemplateDataList SummaryTemplate = WebCache.GetTemplateDataList(SummaryPath, DateTime.Now.AddHours(1));
                SummaryTemplate.Header.Replace("$Local$", Current.Path);
                SummaryTemplate.Header.Replace("$RelationType$", RelationType.ToString());
                SummaryTemplate.Header.Replace("$OperateType$", OperateType.ToString());
                // The start and end dates are echoed HTML-encoded, since they arrive as free text.
                SummaryTemplate.Header.Replace("$StartDate$", HttpUtility.HtmlEncode(StartDate));
                SummaryTemplate.Header.Replace("$EndDate$", HttpUtility.HtmlEncode(EndDate));
                HttpContext.Current.Response.Write(SummaryTemplate.Header.ToString());
                for (Int32 ie = 0; ie < Recordset.RowCount; ie++)
                {
                    StringBuilder ItemContent = new StringBuilder(SummaryTemplate.Item.ToString());
                    ItemContent.Replace("$Local$", Current.Path);
                    for (Int32 ix = 0; ix < Recordset.Tables[0].Columns.Count; ix++)
                    {
                        // Every log value is HTML-encoded before insertion.
                        ItemContent.Replace("R[" + Recordset.Tables[0].Columns[ix].ColumnName + "]", HttpUtility.HtmlEncode(Recordset.GetString(ie, Recordset.Tables[0].Columns[ix].ColumnName)));
                    }
                    HttpContext.Current.Response.Write(ItemContent.ToString());
                }
                SummaryTemplate.Page.Replace("$Local$", Current.Path);
                SummaryTemplate.Page.Replace("$Pages$", Control.Pages(Pages, PageId, "PageId", PageMode.Link));
                HttpContext.Current.Response.Write(SummaryTemplate.Page.ToString());
                SummaryTemplate.Footer.Replace("$Local$", Current.Path);
                HttpContext.Current.Response.Write(SummaryTemplate.Footer.ToString());
            }
            else
            {
                ResultData TicketResult = new ResultData();
                TicketResult.Result = 1;
                // The denial message names the log-viewing right, though the check above is the
                // SetUser flag.
                TicketResult.Message = "很抱歉，您没有查看日志权限，无法执行查看日志操作。";
                Current.Session("EasyFRMS_Result", TicketResult);
                HttpContext.Current.Response.Redirect(Current.Path + "Main/System/Default.aspx");
            }
        }
    }
}
