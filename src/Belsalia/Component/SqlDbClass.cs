/*
 * Wraps the file-category stored procedures as static calls. Each method builds its own SqlDb from
 * Setting.ConnectionString, passes named SqlParameters to one ET_CLASS_ procedure, then calls
 * Close and Dispose before returning. No connection or state is shared between calls, so they can
 * be made in any order. Write methods turn the integer RunProc returns into a ResultData that
 * holds the raw code and a Chinese message. Reads return a DbClass or an SDataSet, and the Item
 * methods manage the extensions attached to a category.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Belsalia.Data;
using Belsalia.Extand;

/// <summary>
/// 数据库文件分类
/// </summary>

namespace Belsalia.Component
{
    public class SqlDbClass
    {
        /// <summary>
        /// Returns the integer RunProc gives back for ET_CLASS_GETID with the Name parameter. No
        /// check is made here, so what an unknown name yields depends entirely on that procedure.
        /// </summary>
        public static int GetId(String Name)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("Name", Name)
				};
            int ClassId = Db.RunProc("ET_CLASS_GETID", TheParameters);
            Db.Close();
            Db.Dispose();
            return ClassId;
        }
        /// <summary>
        /// Reads only the first row of ET_CLASS_DETAIL, by column position: 0 id, 1 name, 2 remark,
        /// 3 icon, 4 url, 5 type. The procedure must keep its columns in that order, or fields are
        /// filled with the wrong values.
        /// </summary>
        public static DbClass Detail(int ClassId)
        {
            DbClass TheClass;
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlDataReader dr;
            SqlParameter[] TheParameters = new SqlParameter[] {
            new SqlParameter("ClassId", ClassId)
            };
            Db.RunProc("ET_CLASS_DETAIL", TheParameters, out dr);
            // When no row comes back, the method returns null rather than an empty DbClass, so
            // callers must test for null before reading fields.
            if (dr.Read())
            {
                TheClass = new DbClass();
                TheClass.ClassId = Base.ToInt(dr.GetValue(0));
                TheClass.Name = Base.ToString(dr.GetValue(1));
                TheClass.Remark = Base.ToString(dr.GetValue(2));
                TheClass.Icon = Base.ToString(dr.GetValue(3));
                TheClass.Url = Base.ToString(dr.GetValue(4));
                TheClass.Type = Base.ToInt(dr.GetValue(5));
            }
            else
            {
                TheClass = null;
            }
            Db.Close();
            Db.Dispose();
            return TheClass;
        }
        /// <summary>
        /// Sends the five editable fields; ClassId is not passed. Codes map as 0 success, 1 the
        /// name already exists (the name is quoted in the message) and 2 the name is empty.
        /// </summary>
        public static ResultData Add(DbClass NewClass)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("Name", NewClass.Name),
				new SqlParameter("Remark", NewClass.Remark),
				new SqlParameter("Icon", NewClass.Icon),
                new SqlParameter("Url", NewClass.Url),
                new SqlParameter("Type", NewClass.Type)
				};
            int ErrorCode = Db.RunProc("ET_CLASS_ADD", TheParameters);
            Db.Close();
            Db.Dispose();
            // The raw code is stored before the switch so callers can branch on Result.Result
            // rather than on message text. An unlisted value, say 7, is kept as 7 and gets the
            // generic unknown-error message.
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "添加文件分类成功";
                    break;
                case 1:
                    Result.Message = ("文件分类名称（" + NewClass.Name + "）已存在");
                    break;
                case 2:
                    Result.Message = "文件分类名称不能为空";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Works like Add but also sends ClassId to pick the row. Code 1 here means the new name is
        /// already used.
        /// </summary>
        public static ResultData Edit(DbClass TheClass)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ClassId", TheClass.ClassId),
				new SqlParameter("Name", TheClass.Name),
				new SqlParameter("Remark", TheClass.Remark),
                new SqlParameter("Icon", TheClass.Icon),
                new SqlParameter("Url", TheClass.Url),
                new SqlParameter("Type", TheClass.Type)
				};
            int ErrorCode = Db.RunProc("ET_CLASS_EDIT", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "修改文件分类信息成功";
                    break;
                case 1:
                    Result.Message = ("文件分类名称（" + TheClass.Name + "）已被使用");
                    break;
                case 2:
                    Result.Message = "文件分类名称不能为空";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Codes: 0 deleted, 1 the category is missing or already deleted, 2 it still has group
        /// items, 3 it still has extensions. Per these messages, deletion is refused while either
        /// kind of dependent remains.
        /// </summary>
        public static ResultData Delete(int ClassId)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ClassId", ClassId)
				};
            int ErrorCode = Db.RunProc("ET_CLASS_DELETE", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "删除文件分类成功";
                    break;
                case 1:
                    Result.Message = "文件分类不存在或已删除";
                    break;
                case 2:
                    Result.Message = "文件分类有分组项目无法删除";
                    break;
                case 3:
                    Result.Message = "文件分类有扩展名无法删除";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Calls ET_CLASS_LIST with no parameters. RunProc fills the new SDataSet through ref, and
        /// that same instance is returned.
        /// </summary>
        public static SDataSet List()
        {
            SDataSet ds = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            Db.RunProc("ET_CLASS_LIST", ref ds);
            Db.Close();
            Db.Dispose();
            return ds;
        }
        /// <summary>
        /// Attaches an extension, sending its Name and Extension text under ClassId. Code 1 quotes
        /// the extension text as already present, and code 2 means it was empty.
        /// </summary>
        public static ResultData AddItem(int ClassId, DbExtension NewExtension)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ClassId", ClassId),
                new SqlParameter("Name", NewExtension.Name),
				new SqlParameter("Extension", NewExtension.Extension)
				};
            int ErrorCode = Db.RunProc("ET_CLASS_ADDEXTENSION", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "添加文件分类扩展类型成功";
                    break;
                case 1:
                    Result.Message = ("文件分类扩展类型（" + NewExtension.Extension + "）已存在");
                    break;
                case 2:
                    Result.Message = "文件分类扩展类型不能为空";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Removes one extension from ClassId, matched by its extension text. Only 0 and 1 (missing
        /// or already removed) have their own messages; every other code is reported as unknown.
        /// </summary>
        public static ResultData RemoveItem(int ClassId, String Extension)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ClassId", ClassId),
				new SqlParameter("Extension", Extension)
				};
            int ErrorCode = Db.RunProc("ET_CLASS_DELETEEXTENSION", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "删除文件分类扩展类型成功";
                    break;
                case 1:
                    Result.Message = "文件分类扩展类型不存在或已删除";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Returns the extensions of ClassId, filled by ET_CLASS_EXTENSIONS into a new SDataSet.
        /// </summary>
        public static SDataSet GetItems(int ClassId)
        {
            SDataSet ds = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ClassId", ClassId)
				};
            Db.RunProc("ET_CLASS_EXTENSIONS", TheParameters, ref ds);
            Db.Close();
            Db.Dispose();
            return ds;
        }
    }
}
