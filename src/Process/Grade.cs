/*
 * Manages user groups for the web layer: it builds an HTML select of groups and runs add, edit,
 * move and delete requests. Each action first checks VerityId through Common.GetVerityId, then
 * loads or builds the groups involved and calls SqlDbGrade. On a zero Result it replaces the
 * message and writes an entry through Log.Append with the current ticket's user and address.
 * Failures return the ResultData as it stands, with Result codes that differ per method.
 */
using System.Data;
using System.Text;
using System.Web;
using Belsalia;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Handler;
using Extand = Belsalia.Extand;

namespace Process
{
    public class Grade
    {
        #region 获取用户分组下拉框

        /// <summary>
        /// Returns the markup of one select whose first option has an empty value and shows Title
        /// as a prompt. When NoSuper is true, every row whose GradeId differs from Value is
        /// skipped, so the list holds only the prompt and any matching row.
        /// </summary>
        public static string GetSelect(string Name, string Title, string Value, string OnChange, string Validate, bool NoSuper)
        {
            StringBuilder h = new StringBuilder();
            h.Append("<select id=\"" + Name + "\" name=\"" + Name + "\" title=\"" + Title + "\" ");

            if (!Base.IsNull(OnChange))
            {
                h.Append(" onchange=\"" + OnChange + "\" ");
            }

            if (!Base.IsNull(Validate))
            {
                h.Append(" validate=\"" + Validate + "\" ");
            }

            h.Append(">");

            h.Append("<option value=\"\">- " + Title + " -</option>");

            SDataSet TheData = SqlDbGrade.List();
            for (int i = 0; i < TheData.RowCount; i++)
            {
                if (TheData.GetString(i, "GradeId") != Value && NoSuper)
                {
                    continue;
                }
                // A row is marked selected when its GradeId equals Value, or, when
                // Base.IsNull(Value) holds, when its IsDefault column is 1. For example, with
                // Value empty and rows 1 (IsDefault 0) and 2 (IsDefault 1), option 2 is selected.
                if (TheData.GetString(i, "GradeId") == Value || (TheData.GetInt(i, "IsDefault") == 1 && Base.IsNull(Value)))
                {
                    h.Append("<option value=\"" + TheData.GetString(i, "GradeId") + "\" selected>" + HttpUtility.HtmlEncode(TheData.GetString(i, "Name")) + "</option>");
                }
                else
                {
                    h.Append("<option value=\"" + TheData.GetString(i, "GradeId") + "\">" + HttpUtility.HtmlEncode(TheData.GetString(i, "Name")) + "</option>");
                }
            }

            h.Append("</select>");

            return h.ToString();
        }

        #endregion

        #region 添加操作

        public static Belsalia.Extand.ResultData DoAdd(string Name, string Remark, bool IsDefault, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            // A failed VerityId check returns before any database work, with Result 3 here, while
            // DoEdit and DoDelete use 4 for the same case.
            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 3;
                h.Message = "非正常意外操作";
                return h;
            }

            DbGrade TheGrade = new DbGrade();
            TheGrade.Name = Name;
            TheGrade.Remark = Remark;
            TheGrade.IsDefault = IsDefault;

            // The ResultData from SqlDbGrade.Add replaces h, so on failure its own Result and
            // Message reach the caller unchanged.
            h = SqlDbGrade.Add(TheGrade);
            if (h.Result == 0)
            {
                h.Message = "新增用户分组（" + TheGrade.Name + "）成功";
                // The new row's id is looked up again by Name for the log's relation id; operate
                // type 1 matches Log.ActionTypes.Create.
                Log.Append(TheGrade.Name, "新增用户分组（" + TheGrade.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, SqlDbGrade.GetId(Name), 4, 1, 0);
            }

            return h;
        }

        #endregion

        #region 修改操作

        public static Belsalia.Extand.ResultData DoEdit(int GradeId, string Name, string Remark, bool IsDefault, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 4;
                h.Message = "非正常意外操作";
                return h;
            }

            // Loading the stored row keeps any columns not set below, so only Name, Remark and
            // IsDefault change.
            DbGrade TheGrade = SqlDbGrade.Detail(GradeId);
            if (TheGrade == null)
            {
                h.Result = 3;
                h.Message = "您要修改的用户分组不存在或已删除";
                return h;
            }

            TheGrade.Name = Name;
            TheGrade.Remark = Remark;
            TheGrade.IsDefault = IsDefault;
            
            h = SqlDbGrade.Edit(TheGrade);
            if (h.Result == 0)
            {
                h.Message = "修改用户分组信息（" + Name + "）成功";
                Log.Append(Name, "修改用户分组（" + Name + "）信息", User.GetTicket(true).UserId, Current.UserAddress, GradeId, 4, 4, 0);
            }

            return h;
        }

        #endregion

        #region 转移操作

        public static Belsalia.Extand.ResultData DoMove(int GradeId, int TargetId, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 3;
                h.Message = "非正常意外操作";
                return h;
            }

            DbGrade TheGrade = SqlDbGrade.Detail(GradeId);
            // Both groups are loaded before either check, and a missing source wins with Result 2
            // even if the target is also missing; a missing target alone gives 1.
            DbGrade TheTarget = SqlDbGrade.Detail(TargetId);
            if (TheGrade == null)
            {
                h.Result = 2;
                h.Message = "源分组不存在或已删除";
                return h;
            }

            if (TheTarget == null)
            {
                h.Result = 1;
                h.Message = "目标分组不存在或已删除";
                return h;
            }

            h = SqlDbGrade.Move(GradeId, TargetId);

            if (h.Result == 0)
            {
                h.Message = ("转移（" + TheGrade.Name + "）用户至目标分组（" + TheTarget.Name + "）成功");
                Log.Append(TheGrade.Name, "转移（" + TheGrade.Name + "）用户至目标分组（" + TheTarget.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, GradeId, 4, 4, 0);
            }

            return h;
        }

        #endregion

        #region 删除操作

        public static Belsalia.Extand.ResultData DoDelete(int GradeId, string VerityId)
        {
            Belsalia.Extand.ResultData h = new Belsalia.Extand.ResultData();

            if (!Common.GetVerityId(VerityId))
            {
                h.Result = 4;
                h.Message = "非正常意外操作";
                return h;
            }

            DbGrade TheGrade = SqlDbGrade.Detail(GradeId);
            if (TheGrade == null)
            {
                h.Result = 3;
                h.Message = "您要删除的用户分组不存在或已删除";
                return h;
            }

            h = SqlDbGrade.Delete(GradeId);
            if (h.Result == 0)
            {
                h.Message = "删除用户分组（" + TheGrade.Name + "）成功";
                // Operate type 2 matches Log.ActionTypes.Delete; the name comes from the row read
                // before deletion.
                Log.Append(TheGrade.Name, "删除用户分组（" + TheGrade.Name + "）", User.GetTicket(true).UserId, Current.UserAddress, GradeId, 4, 2, 0);
            }

            return h;
        }

        #endregion
    }
}
