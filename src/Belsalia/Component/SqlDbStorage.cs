/*
 * Wraps the storage-device stored procedures of the database as static methods, each following one
 * per-call pattern: open a SqlDb on Setting.ConnectionString, run one procedure, then close and
 * dispose. The scalar queries return either the procedure's integer or the first column of its
 * first row. Detail maps a reader row onto a DbStorage, the write methods translate integer codes
 * into ResultData messages, and List fills an SDataSet. Each call is independent, and nothing is
 * kept between them.
 */
using System;
using System.Web;
using System.Data.SqlClient;
using Belsalia.Data;
using Belsalia.Extand;

namespace Belsalia.Component
{
	/// <summary>
	/// SQL Server 数据库 - 存储设备
	/// </summary>
	public class SqlDbStorage
	{
		#region 公共方法

		#region 取指定文件路径下存储设备ID
		/// <summary>
		/// 取指定文件路径下存储设备ID
		/// </summary>
		/// <param name="Name">路径</param>
		/// <returns>存储设备ID</returns>
		public static int GetId(string Name)
		{
			// Name carries the path argument; the id that ET_STORAGE_GETID returns is passed back
			// unchanged.
			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("Name"       , Name)
			};
			int TheId = Db.RunProc("ET_STORAGE_GETID", Param);

			Db.Close();
			Db.Dispose();

			return TheId;
		}
		#endregion

		#region 取文件存储设备个数
		/// <summary>
		/// 取文件存储设备个数
		/// </summary>
		/// <returns>文件存储设备个数</returns>
		public static int GetCount()
		{
			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// An empty parameter array is still passed to this RunProc overload, and the count is
			// the procedure's integer result.
			SqlParameter[] Param = new SqlParameter[]
			{
			};
			int Count = Db.RunProc("ET_STORAGE_GETCOUNT", Param);

			Db.Close();
			Db.Dispose();

			return Count;
		}
		#endregion

		#region 取总存储容量
		/// <summary>
		/// 取总存储容量
		/// </summary>
		/// <returns>总存储容量</returns>
		public static long GetCapacity()
		{
			long Capacity;
			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlDataReader SDR;
			// This overload takes no parameter array and hands back a reader through the out
			// parameter.
			Db.RunProc("ET_STORAGE_GETCAPACITY", out SDR) ;

			// With no row the capacity is 0 rather than null, so callers cannot tell an empty
			// result from a zero total.
			if (SDR.Read())
			{
				// The total is read as a long from column 0 of the first row.
				Capacity = Base.ToLong(SDR.GetValue(0));
				SDR.Close();
			}
			else
			{
				Capacity = 0;
			}

			Db.Close();
			Db.Dispose();

			return Capacity;
		}
		#endregion

		#region 取文件存储设备详细
		/// <summary>
		/// 取文件存储设备详细
		/// </summary>
		/// <param name="StorageId">存储设备 Id</param>
		/// <returns>DbStorage对象</returns>
		public static DbStorage Detail(int StorageId)
		{
			DbStorage TheStorage;
			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlDataReader SDR;
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("StorageId"   ,  StorageId)
			};
			// The fields below are read by position, from StorageId at index 0 to Last at index 9,
			// so the procedure's column order must stay fixed.
			Db.RunProc("ET_STORAGE_DETAIL", Param, out SDR) ;

			// With no row the method returns null, and callers must check for it.
			if (SDR.Read())
			{
                TheStorage = new DbStorage();
				TheStorage.StorageId  = Base.ToInt(SDR.GetValue(0));
				TheStorage.Name       = Base.ToString(SDR.GetValue(1));
				TheStorage.Remark         = Base.ToString(SDR.GetValue(2));
				TheStorage.OwnerId         = Base.ToInt(SDR.GetValue(3));
				TheStorage.OwnerName      = Base.ToString(SDR.GetValue(4));
				TheStorage.Path         = Base.ToString(SDR.GetValue(5));
				TheStorage.Capacity      = Base.ToLong(SDR.GetValue(6));
				TheStorage.Used      = Base.ToLong(SDR.GetValue(7));
				TheStorage.First      = Base.ToDateTime(SDR.GetValue(8));
				TheStorage.Last      = Base.ToDateTime(SDR.GetValue(9));

				SDR.Close();
			}
			else
			{
				TheStorage = null;
			}

			Db.Close();
			Db.Dispose();

			return TheStorage;
		}
		#endregion

		#region 添加文件存储设备
		/// <summary>
		/// 添加文件存储设备
		/// </summary>
		/// <param name="NewStorage">文件存储设备</param>
		/// <returns>ResultData对象</returns>
		public static ResultData Add(DbStorage NewStorage)
		{
			ResultData TheResultData = new ResultData();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// Only Name is trimmed; Path and Remark are sent as given, and no StorageId is sent
			// because the device does not exist yet.
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("Name"       , Base.ToString(NewStorage.Name  ).Trim()),
				new SqlParameter("Remark"     , NewStorage.Remark),
				new SqlParameter("OwnerId"    , NewStorage.OwnerId),
				new SqlParameter("Path"       , NewStorage.Path),
				new SqlParameter("Capacity"   , NewStorage.Capacity)
			};
			int Result = Db.RunProc("ET_STORAGE_ADD", Param);

			Db.Close();
			Db.Dispose();

			TheResultData.Result = Result;
			switch (Result)
			{
				case 0:
					TheResultData.Message = "添加存储设备成功";
					break;
				case 1:
					TheResultData.Message = "创建人不存在或没有登录";
					break;
				case 2:
					// Code 2 covers a clash on either the name or the path, so the message names
					// both values as the caller passed them.
					TheResultData.Message = "存储设备（" + NewStorage.Name + "）或（"+ NewStorage.Path +"）已存在";
					break;
				case 3:
					TheResultData.Message = "存储设备名称不能为空";
					break;
				default:
					TheResultData.Message = "发生未知错误";
					break;
			}
			return TheResultData;
		}
		#endregion

		#region 修改文件存储设备
		/// <summary>
		/// 修改文件存储设备
		/// </summary>
		/// <param name="TheStorage">DbStorage文件存储设备</param>
		/// <returns>ResultData对象</returns>
		public static ResultData Edit(DbStorage TheStorage)
		{
			ResultData TheResultData = new ResultData();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			// OwnerId is not passed, so this call sends no owner change.
			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("StorageId"   , TheStorage.StorageId),
				new SqlParameter("Name"       , Base.ToString(TheStorage.Name  ).Trim()),
				new SqlParameter("Remark"     , TheStorage.Remark),
				new SqlParameter("Path"       , TheStorage.Path),
				new SqlParameter("Capacity"   , TheStorage.Capacity)
			};
			int Result = Db.RunProc("ET_STORAGE_EDIT", Param);

			Db.Close();
			Db.Dispose();

			TheResultData.Result = Result;
			switch (Result)
			{
				case 0:
					TheResultData.Message = "修改存储设备信息成功";
					break;
				case 1:
					TheResultData.Message = "存储设备（" + TheStorage.Name + "）已被使用";
					break;
				case 2:
					// Code 2 means the path cannot be changed while the device still holds files
					// or folders, which have to be moved elsewhere first.
					TheResultData.Message = "存储设备中尚有文件或文件包不能修改路径，请先转移后再操作";
					break;
				case 3:
					TheResultData.Message = "存储设备名称不能为空";
					break;
				default:
					TheResultData.Message = "发生未知错误";
					break;
			}
			return TheResultData;
		}
		#endregion

		#region 删除文件存储设备
		/// <summary>
		/// 删除文件存储设备
		/// </summary>
		/// <param name="StorageId">存储设备Id</param>
		/// <returns>ResultData对象</returns>
		public static ResultData Delete(int StorageId)
		{
			ResultData TheResultData = new ResultData();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("StorageId", StorageId)
			};
			int Result = Db.RunProc("ET_STORAGE_DELETE", Param);

			Db.Close();
			Db.Dispose();

			TheResultData.Result = Result;
			switch (Result)
			{
				case 0:
					TheResultData.Message = "删除存储设备成功";
					break;
				case 1:
					TheResultData.Message = "存储设备不存在或已删除";
					break;
				case 2:
					// Code 2 blocks deletion while the device still holds files or folders.
					TheResultData.Message = "存储设备中尚有文件或文件包不能删除";
					break;
				default:
					TheResultData.Message = "发生未知错误";
					break;
			}
			return TheResultData;
		}
		#endregion

		#region 取文件存储设备列表
		/// <summary>
		/// 取文件存储设备列表
		/// </summary>
		/// <param name="UserId">操作人ID</param>
		/// <returns>SDataSet 对象</returns>
		public static SDataSet List(int UserId)
		{
			SDataSet TheSDataSet = new SDataSet();

			SqlDb Db = new SqlDb(Setting.ConnectionString);

			SqlParameter[] Param = new SqlParameter[]
			{
				new SqlParameter("UserId"   ,  UserId)
			};
			// The return value of RunProc is discarded here, whereas the folder list methods copy
			// it into RecordCount.
			Db.RunProc("ET_STORAGE_LIST", Param, ref TheSDataSet);

			Db.Close();
			Db.Dispose();

			return TheSDataSet;
		}
		#endregion

		#endregion

	}
}
