/*
 * Wraps the stored procedures for user extension items and their preset values as static calls.
 * Each method opens its own SqlDb from Setting.ConnectionString, runs one ET_EXTAND_ procedure
 * with named parameters, then closes and disposes it before returning, so calls share no state.
 * Add, Edit, Delete, AddItem and RemoveItem translate the returned integer into a ResultData with
 * that code and a matching message. Detail returns a DbExtand or null, and List and GetItems
 * return filled SDataSets.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Configuration;
using Belsalia.Data;
using Belsalia.Extand;

/// <summary>
/// 数据库用户扩展描述数据库操作类
/// </summary>

namespace Belsalia.Component
{
    public class SqlDbExtand
    {
        /// <summary>
        /// Returns whatever integer ET_EXTAND_GETID gives for Name, with no check here for a
        /// missing match.
        /// </summary>
        public static int GetId(String Name)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("Name", Name)
				};
            int ExtandId = Db.RunProc("ET_EXTAND_GETID", TheParameters);
            Db.Close();
            Db.Dispose();
            return ExtandId;
        }
        /// <summary>
        /// Maps the first row of ET_EXTAND_DETAIL by position: 0 id, 1 name, 2 remark, 3 type, 4
        /// required flag, 5 default value. It returns null when the procedure yields no row.
        /// </summary>
        public static DbExtand Detail(int ExtandId)
        {
            DbExtand TheExtand;
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlDataReader dr;
            SqlParameter[] TheParameters = new SqlParameter[] {
            new SqlParameter("ExtandId", ExtandId)
            };
            Db.RunProc("ET_EXTAND_DETAIL", TheParameters, out dr);
            if (dr.Read())
            {
                TheExtand = new DbExtand();
                TheExtand.ExtandId = Base.ToInt(dr.GetValue(0));
                TheExtand.Name = Base.ToString(dr.GetValue(1));
                TheExtand.Remark = Base.ToString(dr.GetValue(2));
                TheExtand.Type = Base.ToInt(dr.GetValue(3));
                // Required is true only when the stored value converts to exactly 1. For example,
                // 1 gives true, while 0 or 2 give false.
                TheExtand.Required = Base.ToInt(dr.GetValue(4)) == 1;
                TheExtand.DefaultValue = Base.ToString(dr.GetValue(5));
            }
            else
            {
                TheExtand = null;
            }
            Db.Close();
            Db.Dispose();
            return TheExtand;
        }
        /// <summary>
        /// Sends Required as the DbExtand's own value, while Detail reads it back through the 0/1
        /// comparison above. Codes: 0 added, 1 the name already exists, 2 the name is empty, and
        /// anything else is reported as unknown.
        /// </summary>
        public static ResultData Add(DbExtand NewExtand)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("Name", NewExtand.Name),
				new SqlParameter("Remark", NewExtand.Remark),
				new SqlParameter("Type", NewExtand.Type),
				new SqlParameter("Required", NewExtand.Required),
				new SqlParameter("DefaultValue", NewExtand.DefaultValue)
				};
            int ErrorCode = Db.RunProc("ET_EXTAND_ADD", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "添加用户扩展项目成功";
                    break;
                case 1:
                    Result.Message = ("用户扩展项目（" + NewExtand.Name + "）已存在");
                    break;
                case 2:
                    Result.Message = "用户扩展项目名称不能为空";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Same parameters as Add plus ExtandId to select the row. Code 1 here means the new name
        /// is already in use.
        /// </summary>
        public static ResultData Edit(DbExtand TheExtand)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ExtandId", TheExtand.ExtandId),
				new SqlParameter("Name", TheExtand.Name),
				new SqlParameter("Remark", TheExtand.Remark),
                new SqlParameter("Type", TheExtand.Type),
                new SqlParameter("Required", TheExtand.Required),
				new SqlParameter("DefaultValue", TheExtand.DefaultValue)
				};
            int ErrorCode = Db.RunProc("ET_EXTAND_EDIT", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "修改用户扩展项目成功";
                    break;
                case 1:
                    Result.Message = ("用户扩展项目名称（" + TheExtand.Name + "）已被使用");
                    break;
                case 2:
                    Result.Message = "用户扩展项目名称不能为空";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Only 0 (deleted) and 1 (missing or already deleted) have their own messages. Any other
        /// code keeps its value in Result.Result but gets the unknown-error text.
        /// </summary>
        public static ResultData Delete(int ExtandId)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ExtandId", ExtandId)
				};
            int ErrorCode = Db.RunProc("ET_EXTAND_DELETE", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "用户扩展项目删除成功";
                    break;
                case 1:
                    Result.Message = "用户扩展项目不存在或已删除";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Calls ET_EXTAND_LIST without parameters, filling and returning a new SDataSet through
        /// ref.
        /// </summary>
        public static SDataSet List()
        {
            SDataSet ds = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            Db.RunProc("ET_EXTAND_LIST", ref ds);
            Db.Close();
            Db.Dispose();
            return ds;
        }
        /// <summary>
        /// Adds a preset value named Name under ExtandId. Code 1 quotes Name as already existing,
        /// and code 2 means the name is empty.
        /// </summary>
        public static ResultData AddItem(int ExtandId,string Name)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ExtandId", ExtandId),
				new SqlParameter("Name", Name)
				};
            int ErrorCode = Db.RunProc("ET_EXTAND_ADDITEM", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "添加用户扩展项目预设值成功";
                    break;
                case 1:
                    Result.Message = ("用户扩展项目预设值（" + Name + "）已存在");
                    break;
                case 2:
                    Result.Message = "用户扩展项目预设值名称不能为空";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Removes the preset value matched by Name under ExtandId. Code 1 means it is missing or
        /// already removed.
        /// </summary>
        public static ResultData RemoveItem(int ExtandId, String Name)
        {
            ResultData Result = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ExtandId", ExtandId),
				new SqlParameter("Name", Name)
				};
            int ErrorCode = Db.RunProc("ET_EXTAND_DELETEITEM", TheParameters);
            Db.Close();
            Db.Dispose();
            Result.Result = ErrorCode;
            switch (ErrorCode)
            {
                case 0:
                    Result.Message = "删除用户扩展项目预设值成功";
                    break;
                case 1:
                    Result.Message = "用户扩展项目预设值不存在或已删除";
                    break;
                default:
                    Result.Message = "发生未知错误";
                    break;
            }
            return Result;
        }
        /// <summary>
        /// Returns the preset values of ExtandId, filled by ET_EXTAND_ITEMS into a new SDataSet.
        /// </summary>
        public static SDataSet GetItems(int ExtandId)
        {
            SDataSet ds = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] TheParameters = new SqlParameter[] {
				new SqlParameter("ExtandId", ExtandId)
				};
            Db.RunProc("ET_EXTAND_ITEMS", TheParameters, ref ds);
            Db.Close();
            Db.Dispose();
            return ds;
        }
    }
}
