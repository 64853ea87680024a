/*
 * Wraps the folder stored procedures of a SQL Server database as static methods. Each one opens
 * its own SqlDb on Setting.ConnectionString, runs one procedure, then closes and disposes the
 * connection before returning. GetId passes back an id, Detail maps one reader row onto a
 * DbFolder, and the write methods turn the procedure's integer code into a ResultData with a
 * message. The list methods fill an SDataSet and store the procedure's return value in its
 * RecordCount. No state is shared between calls, so the methods can be called in any order.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using Belsalia.Data;
using Belsalia.Extand;

namespace Belsalia.Component
{
	/// <summary>
	/// SQL Server 数据库 - 文件包
	/// </summary>
	public class SqlDbFolder
	{
		#region 公共方法

		 #region 取文件包ID

        /// <summary>
        /// Looks up a folder by name within one parent folder, storage and owner; FolderId is sent
        /// under the parameter name ParentId, and the id that ET_FOLDER_GETID returns is passed
        /// back unchanged.
        /// </summary>
        public static int GetId(string Name, int StorageId, int FolderId, int OwnerId)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);

            SqlParameter[] Param = new SqlParameter[]
			{
                   new SqlParameter("StorageId"     , StorageId),
                   new SqlParameter("ParentId"       , FolderId), 
				  new SqlParameter("OwnerId"   , OwnerId),
				 new SqlParameter("Name"       , Name)
			};
            int ID = Db.RunProc("ET_FOLDER_GETID", Param);

            // Close then Dispose is the teardown every method here repeats; it comes after
            // RunProc, so the integer result is already held in a local.
            Db.Close();
            Db.Dispose();

            return ID;
        }
		#endregion

		#region 取文件包详细
		/// <summary>
		/// 取文件包详细
		/// </summary>
		/// <param name="FolderId">文件包Id</param>
		/// <returns>DbFolder对象</returns>
		public static DbFolder Detail(int FolderId)
		{
			DbFolder TheFolder;

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlDataReader SDR;
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("FolderId"   ,  FolderId)
			};
			// The reader comes back through the out parameter, and the fields below are taken by
			// position, not by column name: index 0 is FolderId and 18 is Used.
			Db.RunProc("ET_FOLDER_DETAIL", Param, out SDR) ;

			// Only the first row is read; with no row the method returns null, so callers must
			// check for null before using the result.
			if (SDR.Read())
			{
				TheFolder = new DbFolder();
				TheFolder.FolderId     = Base.ToInt(SDR.GetValue(0));
				TheFolder.Name         = Base.ToString(SDR.GetValue(1));
				TheFolder.Remark         = Base.ToString(SDR.GetValue(2));
				TheFolder.OwnerId         = Base.ToInt(SDR.GetValue(3));
				TheFolder.OwnerName         = Base.ToString(SDR.GetValue(4));
				TheFolder.OwnerIP         = Base.ToString(SDR.GetValue(5));
                TheFolder.StorageId       = Base.ToInt(SDR.GetValue(6));
				TheFolder.ParentId     = Base.ToInt(SDR.GetValue(7));
				TheFolder.DisplayPath     = Base.ToString(SDR.GetValue(8));
				TheFolder.Thumb     = Base.ToString(SDR.GetValue(9));
				// Column 10 (Summary) is not read: State reads column 11, so the column order of
				// ET_FOLDER_DETAIL must stay fixed or every later field shifts.
				TheFolder.State        = Base.ToInt(SDR.GetValue(11));
				TheFolder.First      = Base.ToDateTime(SDR.GetValue(12));
				TheFolder.Last      = Base.ToDateTime(SDR.GetValue(13));
				TheFolder.StorageName      = Base.ToString(SDR.GetValue(14));
				TheFolder.ParentName      = Base.ToString(SDR.GetValue(15));
				TheFolder.Folders      = Base.ToInt(SDR.GetValue(16));
				TheFolder.Files      = Base.ToInt(SDR.GetValue(17));
				// Used is read as a long, while the Folders and Files counts at 16 and 17 are
				// ints.
				TheFolder.Used      = Base.ToLong(SDR.GetValue(18));
				SDR.Close();
			}
			else
			{
				TheFolder = null;
			}

			Db.Close();
			Db.Dispose();

			return TheFolder;
		}
		#endregion

		#region 添加文件包
		/// <summary>
		/// 添加文件包
		/// </summary>
		/// <param name="NewFolder">文件包</param>
		/// <returns>ResultData对象</returns>
		public static ResultData Add(DbFolder NewFolder)
		{
			ResultData TheResultData = new ResultData();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// Only Name is trimmed; Remark and OwnerIP are sent as given, and FolderId and Thumb
			// are not sent at all.
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("Name"       , Base.ToString(NewFolder.Name  ).Trim()),
				new SqlParameter("Remark"     , NewFolder.Remark),
				new SqlParameter("OwnerId"    , NewFolder.OwnerId),
				new SqlParameter("OwnerIP"     , NewFolder.OwnerIP),
				new SqlParameter("StorageId"  , NewFolder.StorageId),
				new SqlParameter("ParentId"   , NewFolder.ParentId),
				new SqlParameter("State"      , NewFolder.State)
			};
			int Result = Db.RunProc("ET_FOLDER_ADD", Param);

			Db.Close();
			Db.Dispose();

			// Result is copied unchanged so callers can branch on the code, but each code's
			// meaning belongs to ET_FOLDER_ADD alone: 1 here means no permission, while 1 from
			// Edit means a duplicate name.
			TheResultData.Result = Result;
			switch (Result)
			{
				case 0:
					TheResultData.Message = "添加文件包成功";
					break;
				case 1:
					TheResultData.Message = "当前用户没有在此路径创建文件包的权限";
					break;
				case 2:
					TheResultData.Message = "上级文件包不存在或已删除";
					break;
				case 3:
					TheResultData.Message = "存储设备不存在或已删除";
					break;
				case 4:
					// The message uses NewFolder.Name untrimmed, so a name of " Docs " is sent to
					// the procedure as "Docs" but shown with its spaces.
					TheResultData.Message = "文件包（" + NewFolder.Name + "）已存在";
					break;
				case 5:
					TheResultData.Message = "文件包名称不能为空";
					break;
				// Any code outside 0 to 5, negative ones included, falls through to the generic
				// unknown-error message.
				default:
					TheResultData.Message = "发生未知错误";
					break;
			}
			return TheResultData;
		}
		#endregion

		#region 修改文件包
		/// <summary>
		/// 修改文件包
		/// </summary>
		/// <param name="TheFolder">DbFolder文件包</param>
		/// <returns>ResultData对象</returns>
		public static ResultData Edit(DbFolder TheFolder)
		{
			ResultData TheResultData = new ResultData();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// The folder is identified by FolderId; OwnerId and OwnerIP are not sent, while Thumb
			// is, which Add does not pass.
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("FolderId"   , TheFolder.FolderId),
				new SqlParameter("Name"       , Base.ToString(TheFolder.Name  ).Trim()),
				new SqlParameter("Remark"     , TheFolder.Remark),
				new SqlParameter("StorageId"  , TheFolder.StorageId),
				new SqlParameter("ParentId"   , TheFolder.ParentId),
				new SqlParameter("Thumb"      , TheFolder.Thumb),
				new SqlParameter("State"      , TheFolder.State)
			};
			int Result = Db.RunProc("ET_FOLDER_EDIT", Param);

			Db.Close();
			Db.Dispose();

			TheResultData.Result = Result;
			// Edit knows only three codes, so anything beyond 0 to 2 gets the unknown-error
			// message.
			switch (Result)
			{
				case 0:
					TheResultData.Message = "修改文件包信息成功";
					break;
				case 1:
					TheResultData.Message = "文件包（" + TheFolder.Name + "）已存在";
					break;
				case 2:
					TheResultData.Message = "文件包名称不能为空";
					break;
				default:
					TheResultData.Message = "发生未知错误";
					break;
			}
			return TheResultData;
		}
		#endregion

		#region 删除文件包
		/// <summary>
		/// 删除文件包
		/// </summary>
		/// <param name="FolderId">文件包Id</param>
		/// <returns>ResultData对象</returns>
		public static ResultData Delete(int FolderId)
		{
			ResultData TheResultData = new ResultData();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("FolderId"   , FolderId)
			};
			// Code 2 means the folder still holds files or subfolders, so it has to be emptied
			// before it can be deleted.
			int Result = Db.RunProc("ET_FOLDER_DELETE", Param);

			Db.Close();
			Db.Dispose();

			TheResultData.Result = Result;
			switch (Result)
			{
				case 0:
					TheResultData.Message = "删除文件包成功";
					break;
				case 1:
					TheResultData.Message = "文件包不存在或已删除";
					break;
				case 2:
					TheResultData.Message = "文件包中尚有文件或文件包不能删除";
					break;
				default:
					TheResultData.Message = "发生未知错误";
					break;
			}
			return TheResultData;
		}
		#endregion

		#region 取文件包下文件列表
		/// <summary>
		/// 取文件包下文件列表
		/// </summary>
		public static SDataSet GetFiles(int FolderId, int OwnerId)
		{
			SDataSet TheSDataSet = new SDataSet();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// OwnerId is sent under the parameter name UserId.
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("FolderId",    FolderId),
				new SqlParameter("UserId"		, OwnerId)
			};
			// The ref overload fills TheSDataSet, and its integer return becomes RecordCount
			// below.
			int Result = Db.RunProc("ET_FOLDER_GETFILES", Param, ref TheSDataSet);

			Db.Close();
			Db.Dispose();

			TheSDataSet.RecordCount = Result;

			return TheSDataSet;
		}
		#endregion

		#region 取文件包下文件夹列表
		/// <summary>
		/// 取文件包下文件夹列表
		/// </summary>
		public static SDataSet GetFolders(int FolderId, int OwnerId)
		{
			SDataSet TheSDataSet = new SDataSet();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("FolderId",    FolderId),
				new SqlParameter("UserId"		, OwnerId)
			};
			// Same shape as GetFiles but runs ET_FOLDER_GETFOLDERS; OwnerId is again sent as
			// UserId.
			int Result = Db.RunProc("ET_FOLDER_GETFOLDERS", Param, ref TheSDataSet);

			Db.Close();
			Db.Dispose();

			TheSDataSet.RecordCount = Result;

			return TheSDataSet;
		}
		#endregion

		#region 取文件包列表
		/// <summary>
		/// 获取文件包(不分页)
		/// </summary>
		public static SDataSet List(int UserId, int OwnerId, string OwnerIP, int StorageId, int ParentId, int State, string Order)
		{
			SDataSet TheSDataSet = new SDataSet();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// Key is passed as null, so this overload has no keyword argument; otherwise it sends
			// the same eight parameters as the paged overload below.
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("Key"	    , null),
				new SqlParameter("UserId"	, UserId),
				new SqlParameter("OwnerId"	, OwnerId),
				new SqlParameter("OwnerIP"	, OwnerIP),
				new SqlParameter("StorageId",StorageId),
				new SqlParameter("ParentId"	, ParentId),
				new SqlParameter("State"	, State),
				new SqlParameter("Order"	, Order)
			};
			int Result = Db.RunProc("ET_FOLDER_LIST", Param, ref TheSDataSet);

			Db.Close();
			Db.Dispose();

			TheSDataSet.RecordCount = Result;

			return TheSDataSet;
		}

		/// <summary>
		/// 取所有文件包列表，有分页功能
		/// </summary>
		public static SDataSet List(string Key, int UserId, int OwnerId, string OwnerIP, int StorageId, int ParentId, int State, int PageId, int PageSize, string Order)
		{
			SDataSet TheSDataSet = new SDataSet();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("Key"	    , Key),
				new SqlParameter("UserId"	, UserId),
				new SqlParameter("OwnerId"	, OwnerId),
				new SqlParameter("OwnerIP"	, OwnerIP),
				new SqlParameter("StorageId",StorageId),
				new SqlParameter("ParentId"	, ParentId),
				new SqlParameter("State"	, State),
				new SqlParameter("Order"	, Order)
			};
			// PageId and PageSize go to RunProc as separate arguments rather than as
			// SqlParameters; Result is stored as RecordCount just as in the unpaged overload.
			int Result = Db.RunProc("ET_FOLDER_LIST", PageId, PageSize, Param, ref TheSDataSet);

			Db.Close();
			Db.Dispose();

			TheSDataSet.RecordCount = Result;

			return TheSDataSet;
		}
		#endregion

		#endregion
	}
}
