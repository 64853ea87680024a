/*
 * Handles the user account operations of the site: sign-in and the session/cookie ticket,
 * registration, password recovery by mail, editing one's own profile, password and avatar, and the
 * administrator's create, edit, clear-avatar and delete actions. Most actions first check a
 * verification id through Common.GetVerityId and then load the DbUser, change it, and save it
 * through SqlDbUser. They report the outcome as a ResultData, with a numeric Result where 0 means
 * success and a message for the page. GetTicket decodes the encrypted six-field ticket that
 * DoSignIn writes, and other operations call it to find the acting user. Avatar images are written
 * to Data/Header under GUID names, and the old file is removed only after the database edit
 * succeeds.
 */
using System;
using System.Web;
using System.Text;

using Belsalia;
using Belsalia.IO;
using Belsalia.Net;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Handler;
using Belsalia.Component;

namespace Process
{
    /// <summary>
    /// 管理用户相关的业务逻辑过程
    /// </summary>
    public class User
    {
        /// <summary>
        /// 获得用户统计
        /// </summary>
        /// <param name="UserId">用户ID</param>
        public static string GetStats(int UserId)
        {
            // Each row of the stats query becomes one copy of the template's Item section, placed
            // between the Header and Footer sections.
            SDataSet odsets = SqlDbUser.Stats(UserId);
            StringBuilder oString = new StringBuilder();
            string oPath = Belsalia.Current.PhysicalPath + "Template\\Home\\Stats.htm";
            // The template is taken from WebCache, with a time one hour ahead passed in.
            TemplateRepeater oRepeater = WebCache.GetTemplateRepeater(oPath, DateTime.Now.AddHours(1));
            oString.Append(oRepeater.Header.ToString());
            for (int i = 0; i < odsets.RowCount; i++)
            {
                // Each row works on a fresh copy of the Item text, so placeholders replaced for
                // one row never carry over to the next.
                StringBuilder curRepeater = new StringBuilder(oRepeater.Item.ToString());
                curRepeater.Replace("$Local$", Belsalia.Current.Path);
                curRepeater.Replace("$UserId$", UserId.ToString());
                curRepeater.Replace("R[ClassId]", odsets.GetInt(i, "ClassId").ToString());
                curRepeater.Replace("R[Name]", odsets.GetString(i, "Name"));
                curRepeater.Replace("R[Icon]", odsets.GetString(i, "Icon"));
                curRepeater.Replace("R[Url]", odsets.GetString(i, "Url"));
                curRepeater.Replace("R[Resources]", odsets.GetString(i, "Resources"));
                oString.Append(curRepeater.ToString());
            }
            oString.Append(oRepeater.Footer.ToString());
            return oString.ToString();
        }

        /// <summary>
        /// 获得当前登录用户的授权票
        /// </summary>
        /// <param name="JustSession">是否只取自用户会话</param>
        public static DbTicket GetTicket(bool JustSession)
        {
            // The ticket starts blank and is filled on every path, so a caller always gets an
            // object back; anonymous and unreadable tickets both come back with UserId 0.
            DbTicket curTicket = new DbTicket();
            object oTicket = Belsalia.Current.Session("EasyFRMS_Ticket");

            // The cookie is only consulted when the session has no ticket and the caller allows
            // it; JustSession true limits the lookup to the session.
            if (oTicket == null && !JustSession)
            {
                oTicket = Belsalia.Current.Cookie("EasyFRMS_Ticket");
            }

            if (oTicket != null)
            {
                string oDecrypt = Belsalia.Security.Decrypt(oTicket.ToString());
                // The decrypted ticket is UserId, Type, SetConfig, SetFile, SetRegister, SetUser
                // joined by commas, in the same order that DoSignIn builds it.
                string[] oStrings = oDecrypt.Split(',');
                // Any other field count is treated like having no ticket and falls back to the
                // guest rights below.
                if (oStrings.Length == 6)
                {
                    curTicket.UserId = Base.ToInt(oStrings[0]);
                    curTicket.Type = Base.ToInt(oStrings[1]);
                    // A manager type gets all four rights no matter what the ticket's flag fields
                    // say.
                    if (curTicket.Type == (int)DbOwner.Manager)
                    {
                        curTicket.SetConfig = true;
                        curTicket.SetFile = true;
                        curTicket.SetRegister = true;
                        curTicket.SetUser = true;
                    }
                    else
                    {
                        curTicket.SetConfig = Base.ToBool(oStrings[2]);
                        curTicket.SetFile = Base.ToBool(oStrings[3]);
                        curTicket.SetRegister = Base.ToBool(oStrings[4]);
                        curTicket.SetUser = Base.ToBool(oStrings[5]);
                    }
                }
                else
                {    
                    // Guest fallback: Type 1 and UserId 0, with rights copied from the level id
                    // that SqlDbLevel.GetSpecial(1) returns; if that level is missing, every right
                    // is false.
                    DbLevel oLevel = SqlDbLevel.Detail(SqlDbLevel.GetSpecial(1));
                    curTicket.UserId = 0;
                    curTicket.Type = 1;
                    curTicket.SetConfig = (oLevel != null && oLevel.SetConfig); 
                    curTicket.SetFile = (oLevel != null && oLevel.SetFile); 
                    curTicket.SetRegister = (oLevel != null && oLevel.SetRegister); 
                    curTicket.SetUser = (oLevel != null && oLevel.SetUser); 
                }
            }
            else
            {
                DbLevel oLevel = SqlDbLevel.Detail(SqlDbLevel.GetSpecial(1));
                curTicket.UserId = 0;
                curTicket.Type = 1;
                curTicket.SetConfig = (oLevel != null && oLevel.SetConfig); 
                curTicket.SetFile = (oLevel != null && oLevel.SetFile); 
                curTicket.SetRegister = (oLevel != null && oLevel.SetRegister); 
                curTicket.SetUser = (oLevel != null && oLevel.SetUser);    
            }
            return curTicket;
        }

        /// <summary>
        /// 执行用户登录
        /// </summary>
        /// <param name="Username">用户名</param>
        /// <param name="Password">密码</param>
        /// <param name="Remember">记密码</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoSignIn(string Username,string Password,bool Remember,string VerityId)
        {
            ResultData rd=new ResultData();
            // The verification id is checked first; if it fails, no other input is looked at and
            // Result is 5.
            if (Common.GetVerityId(VerityId))
            {
                // The checks run in this order, so an empty username (4) is reported before an
                // empty password (3).
                if (Base.IsNull(Username))
                {
                    rd.Result = 4;
                    rd.Message = "用户名不能为空。";
                    return rd;
                }
                if (Base.IsNull(Password))
                {
                    rd.Result = 3;
                    rd.Message = "密码不能为空。";
                    return rd;
                }
                // The id is looked up by username, and a missing user is detected through the null
                // result of Detail.
                int oUserId = SqlDbUser.GetId(Username);
                DbUser curDbUser = SqlDbUser.Detail(oUserId, false);
                if (curDbUser == null)
                {
                    rd.Result = 2;
                    rd.Message = "用户名（" + Username + "）不存在。";
                    return rd;
                }
                // The password is compared by plain string equality with the stored value; a
                // mismatch gives Result 1.
                if (curDbUser.Password == Password)
                {
                    // The last login address and time are saved before the ticket is issued; the
                    // result of that edit is not checked.
                    curDbUser.IP = Belsalia.Current.UserAddress;
                    curDbUser.Last = DateTime.Now;
                    SqlDbUser.Edit(curDbUser);

                    DbLevel curDbLevel = SqlDbLevel.Detail(curDbUser.LevelId);
                    // For user 5 whose level has Type 2 and only SetConfig and SetUser set, the
                    // text is "5,2,True,False,False,True"; with no level it becomes
                    // "5,0,false,false,false,false".
                    string okString= curDbUser.UserId
                        +","+ (curDbLevel == null ? 0 : curDbLevel.Type)
                        +","+(curDbLevel == null ? "false" : curDbLevel.SetConfig.ToString())
                        +","+(curDbLevel == null ? "false" : curDbLevel.SetFile.ToString())
                        +","+(curDbLevel == null ? "false" : curDbLevel.SetRegister.ToString())
                        +","+(curDbLevel == null ? "false" : curDbLevel.SetUser.ToString());

                    #region 用户登录Cookie

                    // The encrypted ticket always goes into the session; GetTicket reads the
                    // session before the cookie.
                    Belsalia.Current.Session("EasyFRMS_Ticket", Belsalia.Security.Encrypt(okString));
                    if (Remember)
                    {
                        // With Remember set, the same encrypted ticket is also written to a cookie
                        // with a time fourteen days ahead, which GetTicket falls back to when the
                        // session is empty.
                        Belsalia.Current.Cookie("EasyFRMS_Ticket", Belsalia.Security.Encrypt(okString), DateTime.Now.AddDays(14));
                    }

                    #endregion
                    Log.Append(curDbUser.Username,"用户（" + curDbUser.Username + "）登录"
                        , curDbUser.UserId, Belsalia.Current.UserAddress
                        , curDbUser.UserId, (int)Log.ObjectTypes.System
                        , (int)Log.ActionTypes.SignIn, 0);
                    rd.Result = 0;
                    rd.Message = "用户登录成功。";
                    return rd;
                }
                else
                {
                    rd.Result = 1;
                    rd.Message = "密码不正确。";
                    return rd;
                }
            }
            else
            {
                rd.Result = 5;
                rd.Message = "非正常意外操作";
                return rd;
            }
        }

        /// <summary>
        /// 执行用户加入
        /// </summary>
        /// <param name="Username">用户名</param>
        /// <param name="Password">密码</param>
        /// <param name="Sex">性别</param>
        /// <param name="Birthday">生日</param>
        /// <param name="Email">邮箱</param>
        /// <param name="GradeId">用户组ID</param>
        /// <param name="LevelId">用户等级ID</param>
        /// <param name="Extand">扩展选项集合</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoJoinIn(string Username, string Password, int Sex, DateTime Birthday, string Email, int GradeId, int LevelId, SHashTable Extand, string VerityId)
        {
            if (Common.GetVerityId(VerityId))
            {
                // The limit check runs only when more than 20 users already exist, and it blocks
                // the add only when Security.SerialValidate returns a value above zero; the error
                // is Result 3.
                if (SqlDbUser.GetCount() > 20)
                {
                    if (Security.SerialValidate(Setting.SerialId) > 0)
                    {
                        return new ResultData { Result=3,Message="非商业版授权系统最多不能超过 20 个用户"};
                    }
                }
                ResultData rd;
                DbUser curDbUser = new DbUser();
                curDbUser.Username = Username;
                curDbUser.Password = Password;
                curDbUser.Sex = Sex;
                curDbUser.Birthday = Birthday;
                curDbUser.Email = Email;
                curDbUser.GradeId = GradeId;
                curDbUser.LevelId = LevelId;
                curDbUser.IP = Belsalia.Current.UserAddress;
                curDbUser.Extand = Extand;
                // The Result and Message of SqlDbUser.Add are returned unchanged to the caller.
                rd=SqlDbUser.Add(curDbUser);
                if (rd.Result==0)
                {
                    // The new user's id is looked up again by username for the log entry, and the
                    // actor id is 0 because nobody is signed in during registration.
                    Log.Append(curDbUser.Username, "注册新用户（" + curDbUser.Username + "）", 0, Belsalia.Current.UserAddress
                        , SqlDbUser.GetId(curDbUser.Username), (int)Log.ObjectTypes.System
                        , (int)Log.ActionTypes.Create, 0);
                }
                return rd;
            }
            else
            {
                return new ResultData() { Result = 4, Message = "非正常意外操作" };
            }
        }

        /// <summary>
        /// 执行找回用户密码
        /// </summary>
        /// <param name="Username">用户名</param>
        /// <param name="Email">电子邮箱</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoForget(string Username, string Email, string VerityId)
        {
            ResultData rd=new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                // The SMTP settings are checked before the user is looked up, so a missing server,
                // account or password gives Result 5 for any username.
                if (Base.IsNull(Belsalia.Component.Setting.SmtpServer) || Base.IsNull(Belsalia.Component.Setting.SmtpAccount) || Base.IsNull(Belsalia.Component.Setting.SmtpPassword))
                {
                    rd.Result = 5;
                    rd.Message = "系统邮件服务器配置错误，无法向您发送密码，请与管理员联系";
                    return rd;
                }
                int oUserId=SqlDbUser.GetId(Username);
                DbUser curDbUser = SqlDbUser.Detail(oUserId,false);
                if (curDbUser == null)
                {
                    rd.Result = 4;
                    rd.Message = "您输入的用户名（"+Username+"）不存在";
                    return rd;
                }
                // Result codes for recovery: 4 unknown user, 3 no stored email, 2 email mismatch,
                // 1 send failure, 0 sent, 6 verification failed.
                if (Base.IsNull(curDbUser.Email))
                {
                    rd.Result = 3;
                    rd.Message = "您注册时没有提交电子邮箱，系统无法将密码发送给您，您可以与系统管理员联系";
                    return rd;
                }
                // The entered address must equal the stored one exactly, case included, since
                // plain string equality is used.
                if (curDbUser.Email == Email)
                {
                    string oPath = Belsalia.Current.PhysicalPath + "Template\\Member\\ForgetMail.htm";
                    string oTemplate = WebCache.GetTemplate(oPath, DateTime.Now.AddHours(1));
                    // The mail body is the ForgetMail template with $Username$ and $Password$
                    // replaced by the stored values.
                    oTemplate = oTemplate.Replace("$Username$", curDbUser.Username);
                    oTemplate = oTemplate.Replace("$Password$", curDbUser.Password);
                    Smtp aSmtp = new Smtp(Belsalia.Component.Setting.SmtpServer, Belsalia.Component.Setting.SmtpAccount, Belsalia.Component.Setting.SmtpPassword);
                    // The sender address is SmtpEmail, and the display name is the site Name
                    // followed by the word for administrator.
                    if (aSmtp.Send(Belsalia.Component.Setting.SmtpEmail, Belsalia.Component.Setting.Name + "管理员", curDbUser.Email, "用户（" + curDbUser.Username + "）的密码找回成功", oTemplate))
                    {
                        rd.Result = 0;
                        rd.Message = "找回丢失的密码成功，密码已被发送您注册时的邮箱<label>" + curDbUser.Email + "</label>";
                    }
                    else
                    {
                        rd.Result = 1;
                        rd.Message = "找回密码失败，系统发送密码至邮箱<label>" + curDbUser.Email + "</label>时出错，可能是系统邮件服务器信息不正确";
                    }
                }
                else
                {
                    rd.Result = 2;
                    rd.Message = "您输入的电子邮箱与注册时提交电子邮箱不一致，系统无法将密码发送给您，请重新输入电子邮箱";
                    return rd;
                }
            }
            else
            {
                rd.Result = 6;
                rd.Message = "非正常意外操作";
                return rd;
            }
            return rd;
        }

        /// <summary>
        /// 执行修改个人基本信息
        /// </summary>
        /// <param name="Sex">性别</param>
        /// <param name="Birthday">生日</param>
        /// <param name="Email">邮箱</param>
        /// <param name="Extand">扩展选项集合</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoSetInfo(int Sex, DateTime Birthday, string Email, SHashTable Extand,string VerityId)
        {
            ResultData rd=new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                // The user is the one named in the session-or-cookie ticket; a guest ticket has
                // UserId 0, and when Detail finds no record the result is 3.
                int curUserId = GetTicket(false).UserId;
                DbUser curDbUser = SqlDbUser.Detail(curUserId,true);
                if (curDbUser == null)
                {
                    rd.Result = 3;
                    rd.Message = "您还没有登录或已离开太久";
                    return rd;
                }
                curDbUser.Sex=Sex;
                curDbUser.Birthday=Birthday;
                curDbUser.Email=Email;
                curDbUser.Extand=Extand;
                // Sex, birthday, email and the extension set are replaced together from the
                // arguments, so the caller must pass the current value of any field it means to
                // keep.
                rd = SqlDbUser.Edit(curDbUser);
                if (rd.Result == 0)
                {
                    rd.Message="修改基本信息成功";
                    Log.Append(curDbUser.Username, "修改用户（" + curDbUser.Username + "）基本信息", 
                        curUserId, Belsalia.Current.UserAddress, 
                        curDbUser.UserId, (int)Log.ObjectTypes.System, 
                        (int)Log.ActionTypes.Update, 0);
                }
            }
            else
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
            }
            return rd;
        }

        /// <summary>
        /// 执行修改个人安全信息
        /// </summary>
        /// <param name="OldPass">旧密码</param>
        /// <param name="Password">新密码</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoSetSafe(string OldPass, string Password, string VerityId)
        {
            ResultData rd=new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                // The acting user comes from the ticket, so only the signed-in user's own password
                // can be changed here.
                int curUserId = GetTicket(false).UserId;
                DbUser curDbUser = SqlDbUser.Detail(curUserId,true);
                if (curDbUser == null)
                {
                    rd.Result =3;
                    rd.Message = "您还没有登录或已离开太久";
                    return rd;
                }
                // The old password must match the stored value exactly before the new one is
                // saved; a mismatch gives Result 2 and nothing is written.
                if (curDbUser.Password == OldPass)
                {
                    curDbUser.Password = Password;
                    rd = SqlDbUser.Edit(curDbUser);
                    if (rd.Result == 0)
                    {
                        rd.Message="修改密码安全信息成功";
                        Log.Append(curDbUser.Username, "修改用户（" + curDbUser.Username + "）密码安全信息",
                            curUserId, Belsalia.Current.UserAddress, 
                            curDbUser.UserId, (int)Log.ObjectTypes.System, 
                            (int)Log.ActionTypes.Update, 0);
                    }
                }
                else
                {
                    rd.Result = 2;
                    rd.Message = "您提供的旧密码不正确";
                }
            }
            else
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
            }
            return rd;
        }

        /// <summary>
        /// 执行修改头像图片
        /// </summary>
        /// <param name="UploadFile">上传文件实例</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoSetHeader(HttpPostedFile UploadFile,string VerityId)
        {
            ResultData rd=new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                // A missing upload and an empty upload both give Result 3 before any user lookup.
                if (UploadFile != null && UploadFile.ContentLength > 0)
                {
                    int curUserId = GetTicket(false).UserId;
                    DbUser curDbUser = SqlDbUser.Detail(curUserId, true);
                    if (curDbUser==null)
                    {
                        rd.Result=2;
                        rd.Message="您还没有登录或已离开太久";
                        return rd;
                    }

                    // A fresh GUID file name means the new image never overwrites the old one,
                    // which is still on disk until the edit succeeds.
                    string oFilename = SFile.GetGuidFilename("jpg");
                    string oFilepath=Belsalia.Current.PhysicalPath + "Data\\Header\\header_" + oFilename;
                    // The image is saved at 120 by 120 into Data\Header, and the file's existence
                    // afterwards is the only sign that the save worked.
                    Fileing.SaveHeaderByImage(120, 120, UploadFile.InputStream, oFilepath);  //保存头像图片
                    if (!string.IsNullOrEmpty(oFilepath) && System.IO.File.Exists(oFilepath))
                    {
                        // The old relative path is kept before Header is replaced, because it is
                        // needed to delete the old file once the new path is saved.
                        string oHeaderPath = curDbUser.Header; //旧头像图片路径

                        // The record stores a relative path with forward slashes, and
                        // SFile.GetPhysicalPath turns it back into a disk path when a file is
                        // deleted.
                        curDbUser.Header = "Data/Header/header_" + oFilename;
                        rd=SqlDbUser.Edit(curDbUser);
                        if (rd.Result==0)
                        {
                            // The old image is removed only after the database accepts the new
                            // path, so a failed edit still leaves the user with a working image.
                            Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, oHeaderPath));
                            rd.Message="修改用户头像图片成功";
                            Log.Append(curDbUser.Username, "修改用户（" + curDbUser.Username + "）头像图片", 
                                curUserId, Belsalia.Current.UserAddress, 
                                curDbUser.UserId, (int)Log.ObjectTypes.System, 
                                (int)Log.ActionTypes.Update, 0);
                        }
                        else
                        {
                            // On a failed edit, Header already holds the new path, so this removes
                            // the newly saved image and leaves the old one in place.
                            Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, curDbUser.Header));
                        }
                    }
                    else
                    {
                        rd.Result=1;
                        rd.Message="头像图片保存失败";
                    }
                }
                else
                {
                    rd.Result = 3;
                    rd.Message = "您提交的头像图片文件为空";
                }
            }
            else
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
            }
            return rd;
        }

        /// <summary>
        /// 执行取消头像图片
        /// </summary>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoSetClear(string VerityId)
        {
            ResultData rd = new ResultData();
            // The user comes from the session-or-cookie ticket; when no record matches, the result
            // is 2.
            int curUserId = GetTicket(false).UserId;
            DbUser curDbUser=SqlDbUser.Detail(curUserId, true);
            if (curDbUser == null)
            {
                rd.Result = 2;
                rd.Message = "您还没有登录或已离开太久";
                return rd;
            }
            // The image file is removed before the record is cleared, so a failed edit leaves the
            // record pointing at a file that has already been deleted.
            Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, curDbUser.Header));
            curDbUser.Header = null;
            rd = SqlDbUser.Edit(curDbUser);
            if (rd.Result == 0)
            {
                rd.Message = "取消当前头像图片成功";
                Log.Append(curDbUser.Username, "取消用户（" + curDbUser.Username + "）头像图片",
                    curUserId, Belsalia.Current.UserAddress,
                    curDbUser.UserId, (int)Log.ObjectTypes.System,
                    (int)Log.ActionTypes.Update, 0);
            }
            return rd;
        }

        /// <summary>
        /// 执行创建用户
        /// </summary>
        /// <param name="Usernames">用户名</param>
        /// <param name="Password">密码</param>
        /// <param name="GradeId">用户组ID</param>
        /// <param name="LevelId">用户等级ID</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoCreate(string Usernames, string Password, int GradeId, int LevelId, string VerityId)
        {
            ResultData rd=new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                if (Base.IsNull(Usernames))
                {
                    rd.Result = 3;
                    rd.Message = "没有输入要创建的用户名";
                    return rd;
                }

                // The input holds one or more usernames, split by the GetStrings extension; blank
                // entries are skipped.
                string[] oStrings = Usernames.GetStrings();
                foreach (string oString in oStrings)
                {
                    if (Base.IsNull(oString))
                    {
                        continue;
                    }
                    // The user count is checked again for every name, so names after the limit is
                    // reached fail one by one, each with its own message line.
                    if (SqlDbUser.GetCount() > 20)
                    {
                        if (Security.SerialValidate(Belsalia.Component.Setting.SerialId) > 0)
                        {
                            rd.Message += "创建新用户（" + oString + "）失败，非商业版授权系统最多不能超过 20 个用户<br />";
                            continue;
                        }
                    }
                    DbUser curDbUser = new DbUser();
                    curDbUser.Username = oString;
                    curDbUser.Password = Password;
                    // Admin-created users get a birthday one hundred years before now, and their
                    // sex and email are not set.
                    curDbUser.Birthday = DateTime.Now.AddYears(-100);
                    curDbUser.GradeId = GradeId;
                    curDbUser.LevelId = LevelId;

                    // Each name is added separately, so a failure on one name does not stop the
                    // others; the per-name results are joined into one HTML message.
                    ResultData currd=SqlDbUser.Add(curDbUser);
                    if (currd.Result == 0)
                    {
                        rd.Message += currd.Message + "<br />";
                        // The actor is taken from the session ticket only, so the administrator's
                        // cookie is not consulted here.
                        Log.Append(oString, "创建新用户（" + oString + "）", GetTicket(true).UserId, Belsalia.Current.UserAddress
                            , SqlDbUser.GetId(oString), (int)Log.ObjectTypes.System
                            , (int)Log.ActionTypes.Create, 0);
                    }
                    else
                    {
                        // Failed names are wrapped in red font markup inside the combined message.
                        rd.Message += "<font color=\"#ff0000\">" + currd.Message + "</font><br />";
                    }
                }
            }
            else
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
            }
            return rd;
        }

        /// <summary>
        /// 执行修改用户
        /// </summary>
        /// <param name="UserId">用户ID</param>
        /// <param name="Password">密码</param>
        /// <param name="Sex">性别</param>
        /// <param name="Birthday">生日</param>
        /// <param name="Email">邮箱</param>
        /// <param name="GradeId">用户组ID</param>
        /// <param name="LevelId">用户等级ID</param>
        /// <param name="Capacity">空间容量</param>
        /// <param name="Extand">扩展选项集合</param>
        /// <param name="UploadFile">上传文件实例</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoEdit(int UserId, string Password, int Sex, DateTime Birthday, string Email, int GradeId, int LevelId, long Capacity, SHashTable Extand, HttpPostedFile UploadFile, string VerityId)
        {
            ResultData rd = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                // This edits any user by id and does not check the caller's ticket; the
                // verification id is the only gate.
                DbUser curDbUser = SqlDbUser.Detail(UserId,true);
                if (curDbUser == null)
                {
                    rd.Result = 3;
                    rd.Message = "您要修改的用户不存在或已删除";
                    return rd;
                }

                // Stays empty unless a new image was saved, which tells the success branch whether
                // there is an old file to delete.
                string oHeaderPath=string.Empty;   //旧头像图片路径
                string oFilename = SFile.GetGuidFilename("jpg");
                string oFilepath = Belsalia.Current.PhysicalPath + "Data\\Header\\header_" + oFilename;
                // A null stream is passed when there is no upload; whether a new header was
                // produced is judged only by the file check that follows.
                Fileing.SaveHeaderByImage(120, 120, UploadFile == null ? null : UploadFile.InputStream, oFilepath);  //保存头像图片
                if (!string.IsNullOrEmpty(oFilepath) && System.IO.File.Exists(oFilepath))
                {
                    oHeaderPath=curDbUser.Header;
                    curDbUser.Header = "Data/Header/header_" + oFilename;
                }
                // A blank password keeps the stored one, so administrators can edit other fields
                // without resetting it.
                if (!Base.IsNull(Password))
                {
                    curDbUser.Password = Password;
                }
                curDbUser.Sex = Sex;
                curDbUser.Birthday = Birthday;
                curDbUser.Email = Email;
                curDbUser.GradeId = GradeId;
                curDbUser.LevelId = LevelId;
                // Capacity and the extension set are always overwritten from the arguments.
                curDbUser.Capacity = Capacity;
                curDbUser.Extand = Extand;
                rd = SqlDbUser.Edit(curDbUser);
                if (rd.Result == 0)
                {
                    // The old image is deleted only when a new one replaced it and the edit
                    // succeeded.
                    if (!Base.IsNull(oHeaderPath))
                    {
                        Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, oHeaderPath));
                    }
                    rd.Message="修改用户（"+curDbUser.Username+"）信息成功";
                    Log.Append(curDbUser.Username,"修改用户（" + curDbUser.Username + "）信息",
                        GetTicket(true).UserId, Belsalia.Current.UserAddress, 
                        curDbUser.UserId, (int)Log.ObjectTypes.System,
                        (int)Log.ActionTypes.Update,0);
                }
                else
                {
                    // When the edit fails after a new image was saved, Header holds that new path,
                    // so the new file is removed and the old one stays.
                    if (System.IO.File.Exists(oFilepath))
                    {
                        Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, curDbUser.Header));
                    }
                }
            }
            else
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
            }
            return rd;
        }

        /// <summary>
        /// 执行清除用户图片
        /// </summary>
        /// <param name="UserId">用户ID</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoClear(int UserId,string VerityId)
        {
            ResultData rd = new ResultData();
            if (!Common.GetVerityId(VerityId))
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
                return rd;
            }
            DbUser curDbUser=SqlDbUser.Detail(UserId,true);
            if (curDbUser == null)
            {
                rd.Result = 2;
                rd.Message = "您要取消头像的用户不存在或已删除";
                return rd;
            }
            // The file is removed before the record is saved, so the file is gone even if the edit
            // then fails.
            Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, curDbUser.Header));
            curDbUser.Header = null;
            rd = SqlDbUser.Edit(curDbUser);
            if(rd.Result==0)
            {
                rd.Message="取消用户（"+curDbUser.Username+"）头像成功";
                Log.Append(curDbUser.Username, "取消用户（" + curDbUser.Username + "）头像图片",
                        GetTicket(true).UserId, Belsalia.Current.UserAddress, 
                        curDbUser.UserId, (int)Log.ObjectTypes.System,
                        (int)Log.ActionTypes.Update, 0);
            }
            return rd;
        }

        /// <summary>
        /// 执行删除用户
        /// </summary>
        /// <param name="UserId">用户ID</param>
        /// <param name="VerityId">验证ID</param>
        public static ResultData DoDelete(int UserId,string VerityId)
        {
            ResultData rd = new ResultData();
            if (!Common.GetVerityId(VerityId))
            {
                rd.Result = 4;
                rd.Message = "非正常意外操作";
                return rd;
            }
            // The record is loaded before deletion so its username and image path are still
            // available after the row is gone.
            DbUser curDbUser=SqlDbUser.Detail(UserId,true);
            if (curDbUser == null)
            {
                rd.Result = 3;
                rd.Message = "您要删除的用户不存在或已删除";
                return rd;
            }
            rd = SqlDbUser.Delete(UserId);
            if (rd.Result == 0)
            {
                // The image file is removed only after the database delete succeeds, so a failed
                // delete keeps the user's image.
                Fileing.Delete(SFile.GetPhysicalPath(Belsalia.Current.PhysicalPath, curDbUser.Header));
                rd.Message="删除用户（"+curDbUser.Username+"）成功";
                Log.Append(curDbUser.Username, "删除用户（" + curDbUser.Username + "）",
                        GetTicket(true).UserId, Belsalia.Current.UserAddress,
                        curDbUser.UserId, (int)Log.ObjectTypes.System,
                        (int)Log.ActionTypes.Delete, 0);
            }
            return rd;
        }
    }
}
