/*
 * Builds HTML fragments for user extension fields from a cached template, and runs the admin
 * operations that add, edit and delete extension definitions and their preset values. Each render
 * method loads all definitions with SqlDbExtand.List and gets a template repeater through
 * WebCache. It appends the header, then one filled copy of the item block per definition, then the
 * footer. The Do methods first pass VerityId to Common.GetVerityId and stop with an error code if
 * it fails. They then call SqlDbExtand, and only when it returns Result 0 do they set a success
 * message and write a Log entry.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Text;
using Belsalia;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Component;

namespace Process
{
    public class Extand
    {
        /// <summary>
        /// Renders every definition as an input control prefilled with its own DefaultValue column,
        /// so no stored user values are involved; the returned string is header, one item per row
        /// in List order, then footer.
        /// </summary>
        public static string JoinInExtands()
        {
            SDataSet dt = SqlDbExtand.List();
            StringBuilder sb = new StringBuilder();
            string TemplatePath = Current.PhysicalPath + "Template\\Member\\JoinInExtand.htm";
            // The repeater is fetched with an expiry one hour from now; its Header, Item and
            // Footer parts are used as plain text, and Item is copied afresh for each row so
            // placeholders can be replaced per field.
            Belsalia.Handler.TemplateRepeater tr = Belsalia.Handler.WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));
            sb.Append(tr.Header.ToString());
            int i = 0;
            while (i < dt.RowCount)
            {
                // Each definition costs one extra GetItems query, so N definitions mean N+1
                // queries per call; the Name column of each item row becomes one choice passed to
                // select and checkbox controls.
                SDataSet Items = SqlDbExtand.GetItems(dt.GetInt(i, "ExtandId"));
                StringBuilder s = new StringBuilder(tr.Item.ToString());
                string[] ItemArray = new string[Items.RowCount];
                for (int j = 0; j < Items.RowCount; j++)
                {
                    ItemArray[j] = Items.GetString(j, "Name");
                }
                string ControlHtml;
                // Type picks the control: 2 select, 3 checkbox, 4 textarea, and any other value,
                // including 0 or 1, falls to the default text input; the items array is passed
                // only to the select and checkbox builders.
                switch (dt.GetInt(i, "Type"))
                {
                    case 2:
                        // Required is an integer column compared with 1, so any other stored
                        // value, including 0, is treated as optional.
                        ControlHtml = Partial.Control.Select("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "select", dt.GetInt(i, "Required") == 1, 1, false, dt.GetString(i, "DefaultValue"), ItemArray);
                        break;
                    case 3:
                        // The checkbox default is run through GetStrings so a single stored string
                        // becomes the string array the checkbox builder takes.
                        ControlHtml = Partial.Control.Checkbox("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "checkbox", dt.GetInt(i, "Required") == 1, Belsalia.Base.GetStrings(dt.GetString(i, "DefaultValue")), ItemArray);
                        break;
                    case 4:
                        ControlHtml = Partial.Control.Textarea("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "textarea", 5, 38, dt.GetInt(i, "Required") == 1, dt.GetString(i, "DefaultValue"));
                        break;
                    default:
                        ControlHtml = Partial.Control.Text("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "text", 0, dt.GetInt(i, "Required") == 1, dt.GetString(i, "DefaultValue"));
                        break;
                }
                // StringBuilder.Replace substitutes every occurrence of a placeholder, so the
                // template may use R[Id] more than once; for ExtandId 7 the control id is
                // UserExtand7 and the hint span below becomes UserExtand7Hint.
                s.Replace("R[Id]", "UserExtand" + dt.GetInt(i, "ExtandId"));
                s.Replace("R[Name]", dt.GetString(i, "Name") + "：");
                // Optional fields get a non-breaking space instead of the star, so the R[Required]
                // slot is still filled and not left as placeholder text.
                s.Replace("R[Required]", dt.GetInt(i, "Required") == 1 ? "*" : "&nbsp;");
                s.Replace("R[Element]", ControlHtml);
                // Hint order: a non-empty Remark always wins; otherwise a required field gets a
                // notice made of its Name plus a fixed suffix; otherwise the hint is removed.
                // Example: Required 1 and empty Remark on field "Age" yields a span whose text
                // starts with "Age".
                if (!Belsalia.Base.IsNull(dt.GetString(i, "Remark")))
                {
                    s.Replace("R[Hint]", "<li><span id=\"UserExtand" + dt.GetInt(i, "ExtandId") + "Hint\" class=\"hint\">" + dt.GetString(i, "Remark") + "</span></li>");
                }
                else if (dt.GetInt(i, "Required") == 1)
                {
                    s.Replace("R[Hint]", "<li><span id=\"UserExtand" + dt.GetInt(i, "ExtandId") + "Hint\" class=\"hint\">" + dt.GetString(i, "Name") + "不能为空</span></li>");
                }
                else
                {
                    // The placeholder is replaced with an empty string rather than skipped, since
                    // an unreplaced R[Hint] would reach the page as literal text.
                    s.Replace("R[Hint]", "");
                }
                sb.Append(s.ToString());
                i++;
            }
            sb.Append(tr.Footer.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// Same rendering loop as JoinInExtands, but each value comes from the Extand table, looked
        /// up by the definition's Name rather than its ExtandId; a null table gives every control
        /// an empty value. The template path and the numeric size arguments (36 for text, 48 for
        /// textarea) also differ.
        /// </summary>
        public static string InfoExtands(SHashTable Extand)
        {
            SDataSet dt = SqlDbExtand.List();
            StringBuilder sb = new StringBuilder();
            string TemplatePath = Current.PhysicalPath + "Template\\Personal\\Info\\InfoExtand.htm";
            Belsalia.Handler.TemplateRepeater tr = Belsalia.Handler.WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));
            sb.Append(tr.Header.ToString());
            int i = 0;
            while (i < dt.RowCount)
            {
                SDataSet Items = SqlDbExtand.GetItems(dt.GetInt(i, "ExtandId"));
                StringBuilder s = new StringBuilder(tr.Item.ToString());
                string[] ItemArray = new string[Items.RowCount];
                for (int j = 0; j < Items.RowCount; j++)
                {
                    ItemArray[j] = Items.GetString(j, "Name");
                }
                string ControlHtml;
                switch (dt.GetInt(i, "Type"))
                {
                    case 2:
                        // The lookup key is the definition's display Name, so values stored under
                        // any other key, such as the id, are not found and the control renders
                        // empty.
                        ControlHtml = Partial.Control.Select("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "select", dt.GetInt(i, "Required") == 1, 1, false, Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name")), ItemArray);
                        break;
                    case 3:
                        // For checkboxes the stored value is split with GetStrings, the same way a
                        // DefaultValue is split in JoinInExtands.
                        ControlHtml = Partial.Control.Checkbox("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "checkbox", dt.GetInt(i, "Required") == 1, Belsalia.Base.GetStrings(Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name"))), ItemArray);
                        break;
                    case 4:
                        ControlHtml = Partial.Control.Textarea("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "textarea", 5, 48, dt.GetInt(i, "Required") == 1, Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name")));
                        break;
                    default:
                        ControlHtml = Partial.Control.Text("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "text", 36, dt.GetInt(i, "Required") == 1, Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name")));
                        break;
                }
                s.Replace("R[Id]", "UserExtand" + dt.GetInt(i, "ExtandId"));
                s.Replace("R[Name]", dt.GetString(i, "Name") + "：");
                s.Replace("R[Required]", dt.GetInt(i, "Required") == 1 ? "*" : "&nbsp;");
                s.Replace("R[Element]", ControlHtml);
                if (!Belsalia.Base.IsNull(dt.GetString(i, "Remark")))
                {
                    s.Replace("R[Hint]", "<li><span id=\"UserExtand" + dt.GetInt(i, "ExtandId") + "Hint\" class=\"hint\">" + dt.GetString(i, "Remark") + "</span></li>");
                }
                else if (dt.GetInt(i, "Required") == 1)
                {
                    s.Replace("R[Hint]", "<li><span id=\"UserExtand" + dt.GetInt(i, "ExtandId") + "Hint\" class=\"hint\">" + dt.GetString(i, "Name") + "不能为空</span></li>");
                }
                else
                {
                    s.Replace("R[Hint]", "");
                }
                sb.Append(s.ToString());
                i++;
            }
            sb.Append(tr.Footer.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// Read-only view: no controls and no GetItems queries, so only one List query runs. Each
        /// item shows the stored value as encoded text, R[Required] is always a blank space, and
        /// R[Hint] is never replaced here.
        /// </summary>
        public static string DetailExtands(SHashTable Extand)
        {
            SDataSet dt = SqlDbExtand.List();
            StringBuilder sb = new StringBuilder();
            string TemplatePath = Current.PhysicalPath + "Template\\System\\User\\DetailExtand.htm";
            Belsalia.Handler.TemplateRepeater tr = Belsalia.Handler.WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));
            sb.Append(tr.Header.ToString());
            for (int i = 0; i < dt.RowCount; i++)
            {
                StringBuilder s = new StringBuilder(tr.Item.ToString());
                s.Replace("R[Id]", "UserExtand" + dt.GetInt(i, "ExtandId"));
                s.Replace("R[Name]", dt.GetString(i, "Name") + "：");
                s.Replace("R[Required]", "&nbsp;");
                // HtmlEncode turns the stored value into text, so markup inside it is shown rather
                // than rendered; a null table or a missing key gives whatever GetString returns,
                // placed as the element.
                s.Replace("R[Element]", Extand == null ? "" : System.Web.HttpUtility.HtmlEncode(Extand.GetString(dt.GetString(i, "Name"))));
                sb.Append(s.ToString());
            }
            sb.Append(tr.Footer.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// Same loop and control choices as InfoExtands, including value lookup by Name and the 36
        /// and 48 size arguments; only the template path under System\User differs.
        /// </summary>
        public static string EditExtands(SHashTable Extand)
        {
            SDataSet dt = SqlDbExtand.List();
            StringBuilder sb = new StringBuilder();
            string TemplatePath = Current.PhysicalPath + "Template\\System\\User\\EditExtand.htm";
            Belsalia.Handler.TemplateRepeater tr = Belsalia.Handler.WebCache.GetTemplateRepeater(TemplatePath, DateTime.Now.AddHours(1));
            sb.Append(tr.Header.ToString());
            int i = 0;
            while (i < dt.RowCount)
            {
                SDataSet Items = SqlDbExtand.GetItems(dt.GetInt(i, "ExtandId"));
                StringBuilder s = new StringBuilder(tr.Item.ToString());
                string[] ItemArray = new string[Items.RowCount];
                for (int j = 0; j < Items.RowCount; j++)
                {
                    ItemArray[j] = Items.GetString(j, "Name");
                }
                string ControlHtml;
                switch (dt.GetInt(i, "Type"))
                {
                    case 2:
                        ControlHtml = Partial.Control.Select("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "select", dt.GetInt(i, "Required") == 1, 1, false, Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name")), ItemArray);
                        break;
                    case 3:
                        ControlHtml = Partial.Control.Checkbox("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "checkbox", dt.GetInt(i, "Required") == 1, Belsalia.Base.GetStrings(Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name"))), ItemArray);
                        break;
                    case 4:
                        ControlHtml = Partial.Control.Textarea("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "textarea", 5, 48, dt.GetInt(i, "Required") == 1, Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name")));
                        break;
                    default:
                        ControlHtml = Partial.Control.Text("UserExtand" + dt.GetInt(i, "ExtandId"), dt.GetString(i, "Name"), "text", 36, dt.GetInt(i, "Required") == 1, Extand == null ? "" : Extand.GetString(dt.GetString(i, "Name")));
                        break;
                }
                s.Replace("R[Id]", "UserExtand" + dt.GetInt(i, "ExtandId"));
                s.Replace("R[Name]", dt.GetString(i, "Name") + "：");
                s.Replace("R[Required]", dt.GetInt(i, "Required") == 1 ? "*" : "&nbsp;");
                s.Replace("R[Element]", ControlHtml);
                if (!Belsalia.Base.IsNull(dt.GetString(i, "Remark")))
                {
                    s.Replace("R[Hint]", "<li><span id=\"UserExtand" + dt.GetInt(i, "ExtandId") + "Hint\" class=\"hint\">" + dt.GetString(i, "Remark") + "</span></li>");
                }
                else if (dt.GetInt(i, "Required") == 1)
                {
                    s.Replace("R[Hint]", "<li><span id=\"UserExtand" + dt.GetInt(i, "ExtandId") + "Hint\" class=\"hint\">" + dt.GetString(i, "Name") + "不能为空</span></li>");
                }
                else
                {
                    s.Replace("R[Hint]", "");
                }
                sb.Append(s.ToString());
                i++;
            }
            sb.Append(tr.Footer.ToString());
            return sb.ToString();
        }
        /// <summary>
        /// Creates a new definition from the arguments. A failed VerityId check returns Result 3;
        /// otherwise the ResultData from SqlDbExtand.Add is returned as is, and only Result 0 gets
        /// a success message and a log entry.
        /// </summary>
        public static Belsalia.Extand.ResultData DoAdd(string Name, string Remark, int Type, bool Required, string DefaultValue, string VerityId)
        {
            ResultData Result = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                DbExtand Config = new DbExtand();
                Config.Name = Name;
                Config.Remark = Remark;
                Config.Type = Type;
                Config.Required = Required;
                Config.DefaultValue = DefaultValue;
                Result = SqlDbExtand.Add(Config);
                if (Result.Result == 0)
                {
                    Result.Message = "新增用户扩展属性（" + Config.Name + "）成功";
                    // The new row's id is looked up by Name after the insert, so the logged id is
                    // whatever GetId returns for that name; the trailing integers 3, 1, 0 are
                    // passed to Log.Append unchanged.
                    Log.Append(Config.Name, "新增用户扩展属性（" + Config.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, SqlDbExtand.GetId(Name), 3, 1, 0);
                }
            }
            else
            {
                Result.Result = 3;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
        public static Belsalia.Extand.ResultData DoEdit(int ExtandId, string Name, string Remark, int Type, bool Required, string DefaultValue, string VerityId)
        {
            ResultData Result = new ResultData();
            // Unlike DoAdd, a failed VerityId check here returns 4, while a missing definition
            // returns 3.
            if (Common.GetVerityId(VerityId))
            {
                // Loading the stored record first means any DbExtand fields not overwritten below
                // keep their saved values when Edit writes the object back.
                DbExtand Config = SqlDbExtand.Detail(ExtandId);
                if (Config == null)
                {
                    Result.Result = 3;
                    Result.Message = "您要修改的用户扩展属性不存在或已删除";
                }
                else
                {
                    Config.Name = Name;
                    Config.Remark = Remark;
                    Config.Type = Type;
                    Config.Required = Required;
                    Config.DefaultValue = DefaultValue;
                    Result = SqlDbExtand.Edit(Config);
                    if (Result.Result == 0)
                    {
                        Result.Message = "修改用户扩展属性信息（" + Name + "）成功";
                        // The message and log use the new Name passed in, not the name the record
                        // had before the edit.
                        Log.Append(Name, "修改用户扩展属性（" + Name + "）信息", User.GetTicket(true).UserId, Current.UserAddress, ExtandId, 3, 4, 0);
                    }
                }
            }
            else
            {
                Result.Result = 4;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
        /// <summary>
        /// Checks VerityId first and returns at once with Result 4, so no database read happens for
        /// a rejected request.
        /// </summary>
        public static Belsalia.Extand.ResultData DoDelete(int ExtandId, string VerityId)
        {
            ResultData Result = new ResultData();
            if (!Common.GetVerityId(VerityId))
            {
                Result.Result = 4;
                Result.Message = "非正常意外操作";
                return Result;
            }
            // The record is read before deletion so its Name is still available for the message
            // and the log after the row is gone.
            DbExtand Config = SqlDbExtand.Detail(ExtandId);
            if (Config == null)
            {
                Result.Result = 3;
                Result.Message = "您要删除的用户扩展属性不存在或已删除";
            }
            else
            {
                Result = SqlDbExtand.Delete(ExtandId);
                if (Result.Result == 0)
                {
                    Result.Message = "删除用户扩展属性（" + Config.Name + "）成功";
                    Log.Append(Config.Name, "删除用户扩展属性（" + Config.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, ExtandId, 3, 2, 0);
                }
            }
            return Result;
        }
        /// <summary>
        /// Adds preset values to one definition. Items is split with GetStrings, blank pieces are
        /// skipped, and each remaining value is added with its own AddItem call. Each outcome is
        /// appended to Message as one HTML line. Result.Result is set only for a failed check (4)
        /// or empty input (3); per-item failures show only in Message.
        /// </summary>
        public static Belsalia.Extand.ResultData DoAddItems(int ExtandId, string Items, string VerityId)
        {
            ResultData Result = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                if (Belsalia.Base.IsNull(Items))
                {
                    Result.Result = 3;
                    Result.Message = "没有输入要添加的预设值";
                }
                else
                {
                    // Example: if GetStrings yields "red", "" and "blue", and "blue" already
                    // exists, Message gets a success line for red, nothing for the blank entry and
                    // an already-exists line for blue; only red is logged.
                    string[] ItemArray = Belsalia.Base.GetStrings(Items);
                    foreach (string Item in ItemArray)
                    {
                        if (!Belsalia.Base.IsNull(Item))
                        {
                            ResultData rd = SqlDbExtand.AddItem(ExtandId, Item);
                            // AddItem codes: 0 added, 1 value already present, 3 parent definition
                            // missing; any other code is reported as a plain failure.
                            switch (rd.Result)
                            {
                                case 0:
                                    Result.Message += "添加预设值（" + Item + "）成功<br />";
                                    break;
                                case 1:
                                    Result.Message += "预设值（" + Item + "）已经存在<br />";
                                    break;
                                case 3:
                                    Result.Message += "要添加预设值（" + Item + "）的扩展项目不存在或已删除<br />";
                                    break;
                                default:
                                    Result.Message += "添加预设值（" + Item + "）失败<br />";
                                    break;
                            }
                            // Logging is tied to code 0 alone, so items reported as existing or
                            // failed leave no log entry.
                            if (rd.Result == 0)
                            {
                                Log.Append(Item, "添加预设值（" + Item + "）", User.GetTicket(true).UserId, Current.UserAddress, ExtandId, 3, 4, 0);
                            }
                        }
                    }
                }
            }
            else
            {
                Result.Result = 4;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
        /// <summary>
        /// Removes preset values, mirroring DoAddItems: the same split, skipping of blanks,
        /// per-item messages and logging only on success, with 4 for a failed check and 3 for empty
        /// input.
        /// </summary>
        public static Belsalia.Extand.ResultData DoDeleteItems(int ExtandId, string Items, string VerityId)
        {
            ResultData Result = new ResultData();
            if (Common.GetVerityId(VerityId))
            {
                if (Belsalia.Base.IsNull(Items))
                {
                    Result.Result = 3;
                    Result.Message = "没有输入要删除的预设值";
                }
                else
                {
                    string[] ItemArray = Belsalia.Base.GetStrings(Items);
                    foreach (string Item in ItemArray)
                    {
                        if (!Belsalia.Base.IsNull(Item))
                        {
                            ResultData rd = SqlDbExtand.RemoveItem(ExtandId, Item);
                            // RemoveItem codes: 0 removed, 1 not present; there is no separate
                            // case for a missing definition, so every other code, 3 included, is
                            // reported as a plain failure.
                            switch (rd.Result)
                            {
                                case 0:
                                    Result.Message += "删除预设值（" + Item + "）成功<br />";
                                    break;
                                case 1:
                                    Result.Message += "预设值（" + Item + "）不存在或已删除<br />";
                                    break;
                                default:
                                    Result.Message += "删除预设值（" + Item + "）失败<br />";
                                    break;
                            }
                            if (rd.Result == 0)
                            {
                                Log.Append(Item, "删除预设值（" + Item + "）", User.GetTicket(true).UserId, Current.UserAddress, ExtandId, 3, 4, 0);
                            }
                        }
                    }
                }
            }
            else
            {
                Result.Result = 4;
                Result.Message = "非正常意外操作";
            }
            return Result;
        }
    }
}
