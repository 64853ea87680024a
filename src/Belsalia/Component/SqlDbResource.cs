/*
 * Wraps two resource procedures: a pre-check for adding a resource, which reads its result code
 * from an output parameter, and a paged listing. Each call opens and disposes its own SqlDb
 * connection, as in SqlDbFile.
 */
using System.Configuration;
using System.Data;
using Belsalia;
using Belsalia.Data;
using Belsalia.Extand;
using System.Data.SqlClient;
using System.ComponentModel;
namespace Belsalia.Component
{
	public class SqlDbResource
	{
		/// <summary>
		/// Checks whether a resource may be added without inserting it. The UserId argument is sent
		/// as OwnerId, and the result codes 0 to 6 carry the same messages as SqlDbFile.Add.
		/// </summary>
		public static ResultData CanAdd(string Name, int UserId, int StorageId, int FolderId, string Extension, int ResourceType)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("Name", Name),
			new SqlParameter("OwnerId", UserId),
			new SqlParameter("StorageId", StorageId),
			new SqlParameter("FolderId", FolderId),
			new SqlParameter("Extension", Extension),
			new SqlParameter("ResourceType", ResourceType),
			new SqlParameter("Result", SqlDbType.Int, 4, ParameterDirection.Output, true, 0, 0, null, DataRowVersion.Current, null)
			};
			DB.RunProc("ET_RESOURCE_CANADD", myParms);
			// Reads the output value by index 6, so this index must change if parameters are added
			// to or reordered in the array above.
			int ReturnValue = Base.ToInt(myParms[6].Value);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = ReturnValue;
			switch (ReturnValue)
			{
				case 0:
					ReturnResult.Message = "提交文件成功";
					break;
				case 1:
					ReturnResult.Message = "当前用户没有在此路径提交文件的权限";
					break;
				case 2:
					ReturnResult.Message = "上级文件包不存在或已删除";
					break;
				case 3:
					ReturnResult.Message = "存储设备不存在或已删除";
					break;
				case 4:
					ReturnResult.Message = "文件类型没有注册";
					break;
				case 5:
					ReturnResult.Message = "文件名（" + Name + "）已存在";
					break;
				case 6:
					ReturnResult.Message = "文件名称不能为空";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// Unlike SqlDbFile.List, ParentId is sent under its own name and no per-row tags are
		/// added; the procedure's return value becomes RecordCount.
		/// </summary>
		public static SDataSet List(string Key, int UserId, int OwnerId, string OwnerIP, int StorageId, int ParentId, int Source, int State, int PageId, int PageSize, string Order)
		{
			SDataSet myDataSet = new SDataSet();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("Key", Key),
			new SqlParameter("UserId", UserId),
			new SqlParameter("OwnerId", OwnerId),
			new SqlParameter("OwnerIP", OwnerIP),
			new SqlParameter("StorageId", StorageId),
			new SqlParameter("ParentId", ParentId),
			new SqlParameter("Source", Source),
			new SqlParameter("State", State),
			new SqlParameter("Order", Order)
			};
			int ReturnValue = DB.RunProc("ET_RESOURCE_LIST", PageId, PageSize, myParms, ref myDataSet);
			DB.Close();
			DB.Dispose();
			myDataSet.RecordCount = ReturnValue;
			return myDataSet;
		}
	}
}
