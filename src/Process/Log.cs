/*
 * Reads and writes operation log entries. GetLogs renders one user's recent entries through a
 * cached HTML template, and Append builds a DbLog from its arguments and stores it through
 * SqlDbLog.Add, returning that call's ResultData. Grade and Storage call Append after each
 * successful change.
 */
using System;
using System.Data;
using System.Text;
using System.IO;
using System.Web;
using Belsalia;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Handler;
using Extand = Belsalia.Extand;

namespace Process
{
    public class Log
    {
        public enum Type { ClassManage = 1, Attribute = 2 }
        public enum Act { Add = 1, Delete = 2, Edit = 3 }
        public enum ObjectTypes { System = 6 }
        /// <summary>
        /// The Create, Delete and Update values 1, 2 and 4 are the OperateType numbers that Grade
        /// and Storage pass to Append as literals.
        /// </summary>
        public enum ActionTypes { Create = 1, Delete = 2, Update = 4, SignIn = 10 }

        #region 获取登录日志

        /// <summary>
        /// 获取登录日志
        /// </summary>
        /// <param name="UserId">用户 Id </param>
        /// <returns>返回登录日志HTML</returns>
        public static string GetLogs(int UserId)
        {
            StringBuilder h = new StringBuilder();

            SDataSet TheData = SqlDbLog.List(UserId, null, 0, 0, 0, null, null, 0, 1, 10);

            TemplateDataList TheList = WebCache.GetTemplateDataList(Current.PhysicalPath + "Template\\Home\\Logs.htm", DateTime.Now.AddHours(1));
            TheList.Header.Replace("$Local$", Current.Path);

            h.Append(TheList.Header.ToString());

            for (int j = 0; j < TheData.RowCount; j++)
            {
                // Each row starts from a fresh copy of the item template, so replacements for one
                // row never leak into the next.
                StringBuilder w = new StringBuilder(TheList.Item.ToString());
                w.Replace("$Local$", Current.Path);

                for (int i = 0; i < TheData.Tables[0].Columns.Count; i++)
                {
                    // Every column of the first table fills its R[Column] token with the
                    // HTML-encoded value; for example, a column Name replaces R[Name].
                    w.Replace("R[" + TheData.Tables[0].Columns[i].ColumnName + "]", HttpUtility.HtmlEncode(TheData.GetString(j, TheData.Tables[0].Columns[i].ColumnName)));
                }

                h.Append(w.ToString());
            }

            TheList.Footer.Replace("$Local$", Current.Path);
            h.Append(TheList.Footer.ToString());

            return h.ToString();
        }

        #endregion

        #region 追加日志

        public static Belsalia.Extand.ResultData Append(string Name, string Remark, int OwnerId, string Address, int RelationId, int RelationType, int OperateType, int Minute = 0)
        {
            DbLog TheLog = new DbLog();
            TheLog.Name = Name;
            TheLog.Remark = Remark;
            TheLog.OwnerId = OwnerId;
            TheLog.OwnerIP = Address;
            TheLog.RelationId = RelationId;
            TheLog.RelationType = RelationType;
            TheLog.OperateType = OperateType;
            // Minute goes straight to SqlDbLog.Add; every caller in these files passes 0.
            return SqlDbLog.Add(TheLog, Minute);
        }

        #endregion
    }
}
