/*
 * Wraps file-related stored procedures behind static methods; each method opens its own SqlDb
 * connection, passes named SqlParameters, runs one procedure, then closes and disposes the
 * connection before returning. Mutating calls return a ResultData holding the procedure's integer
 * code and a matching message. Read calls return a DbFile, an SHashTable or a paged SDataSet. List
 * enriches each file row by calling GetTags once per row, so a page of n files opens n extra
 * connections.
 */
using System;
using System.Configuration;
using Belsalia;
using Belsalia.Data;
using Belsalia.Extand;
using System.Data.SqlClient;
using System.ComponentModel;
namespace Belsalia.Component
{
	public class SqlDbFile
	{
		/// <summary>
		/// Returns the procedure's integer return value unchanged; its meaning is decided by
		/// ET_FILE_GETID.
		/// </summary>
		public static int GetId(string Name, int StorageId, int FolderId, int OwnerId)
		{
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("StorageId", StorageId),
			new SqlParameter("FolderId", FolderId),
			new SqlParameter("OwnerId", OwnerId),
			new SqlParameter("Name", Name)
			};
			int ReturnValue = DB.RunProc("ET_FILE_GETID", myParms);
			DB.Close();
			DB.Dispose();
			return ReturnValue;
		}
		/// <summary>
		/// Takes the storage and the stored Filename rather than the display Name, and returns the
		/// procedure's return value as is.
		/// </summary>
		public static int Exists(int StorageId, string Filename)
		{
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("StorageId", StorageId),
			new SqlParameter("Filename", Filename)
			};
			int ReturnValue = DB.RunProc("ET_FILE_EXISTS", myParms);
			DB.Close();
			DB.Dispose();
			return ReturnValue;
		}
		/// <summary>
		/// Maps the first row of ET_FILE_DETAIL into a DbFile by column position, so the
		/// procedure's column order must match these indexes. Returns null when the procedure
		/// yields no row.
		/// </summary>
		public static DbFile Detail(int FileId)
		{
			DbFile TheFile;
			SqlDataReader rs;
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId)
			};
			DB.RunProc("ET_FILE_DETAIL", myParms, out rs);
			if (rs.Read())
			{
				TheFile = new DbFile();
				TheFile.FileId = Base.ToInt(rs.GetValue(0));
				TheFile.Name = Base.ToString(rs.GetValue(1));
				TheFile.Remark = Base.ToString(rs.GetValue(2));
				TheFile.OwnerId = Base.ToInt(rs.GetValue(3));
				TheFile.OwnerName = Base.ToString(rs.GetValue(4));
				TheFile.OwnerIP = Base.ToString(rs.GetValue(5));
				TheFile.ClassId = Base.ToInt(rs.GetValue(6));
				TheFile.StorageId = Base.ToInt(rs.GetValue(7));
				TheFile.FolderId = Base.ToInt(rs.GetValue(8));
				TheFile.DisplayPath = Base.ToString(rs.GetValue(9));
				TheFile.Source = Base.ToInt(rs.GetValue(10));
				TheFile.Type = Base.ToString(rs.GetValue(11));
				TheFile.Extension = Base.ToString(rs.GetValue(12));
				TheFile.Length = Base.ToLong(rs.GetValue(13));
				TheFile.Thumb = Base.ToString(rs.GetValue(14));
				TheFile.Preview = Base.ToString(rs.GetValue(15));
				TheFile.Filename = Base.ToString(rs.GetValue(16));
				// Index 17 is not read. Lock, Topic and Vote are true only when the stored value
				// converts to exactly 1; any other value, such as 2, gives false.
				TheFile.Lock = (Base.ToInt(rs.GetValue(18)) == 1);
				TheFile.Topic = (Base.ToInt(rs.GetValue(19)) == 1);
				TheFile.Vote = (Base.ToInt(rs.GetValue(20)) == 1);
				TheFile.State = Base.ToInt(rs.GetValue(21));
				TheFile.DownloadCount = Base.ToInt(rs.GetValue(22));
				TheFile.DisplayCount = Base.ToInt(rs.GetValue(23));
				TheFile.TopicCount = Base.ToInt(rs.GetValue(24));
				TheFile.VouchCount = Base.ToInt(rs.GetValue(25));
				TheFile.First = Base.ToDateTime(rs.GetValue(26));
				TheFile.Last = Base.ToDateTime(rs.GetValue(27));
				TheFile.ClassName = Base.ToString(rs.GetValue(28));
				TheFile.StorageName = Base.ToString(rs.GetValue(29));
				TheFile.StoragePath = Base.ToString(rs.GetValue(30));
				TheFile.ParentName = Base.ToString(rs.GetValue(31));
				rs.Close();
			}
			else
			{
				TheFile = null;
			}
			DB.Close();
			DB.Dispose();
			return TheFile;
		}
		/// <summary>
		/// Only the listed fields are sent, so ClassId, Type and the counters on NewFile are
		/// ignored here. Returns 0 on success; codes 1 to 6 each get their own message, and any
		/// other code gets a generic one.
		/// </summary>
		public static ResultData Add(DbFile NewFile)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("Name", Base.ToString(NewFile.Name).Trim()),
			new SqlParameter("Remark", NewFile.Remark),
			new SqlParameter("OwnerId", NewFile.OwnerId),
			new SqlParameter("OwnerIP", NewFile.OwnerIP),
			new SqlParameter("StorageId", NewFile.StorageId),
			new SqlParameter("FolderId", NewFile.FolderId),
			new SqlParameter("Source", NewFile.Source),
			new SqlParameter("Extension", NewFile.Extension),
			new SqlParameter("Length", NewFile.Length),
			new SqlParameter("Thumb", NewFile.Thumb),
			new SqlParameter("Preview", NewFile.Preview),
			new SqlParameter("Filename", NewFile.Filename),
			new SqlParameter("Topic", NewFile.Topic ? 1 : 0),
			new SqlParameter("Vote", NewFile.Vote ? 1 : 0),
			new SqlParameter("State", NewFile.State),
			new SqlParameter("First", NewFile.First)
			};
			int ReturnValue = DB.RunProc("ET_FILE_ADD", myParms);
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
					// Code 5 is a duplicate name; the message embeds NewFile.Name as passed in,
					// not the trimmed value sent to the procedure.
					ReturnResult.Message = "文件名（" + NewFile.Name + "）已存在";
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
		/// Identifies the row by FileId; Lock can be set here but not in Add. Codes 0 to 3 have
		/// messages, and code 1 means the file is locked.
		/// </summary>
		public static ResultData Edit(DbFile TheFile)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", TheFile.FileId),
			new SqlParameter("Name", Base.ToString(TheFile.Name).Trim()),
			new SqlParameter("Remark", TheFile.Remark),
			new SqlParameter("StorageId", TheFile.StorageId),
			new SqlParameter("FolderId", TheFile.FolderId),
			new SqlParameter("Length", TheFile.Length),
			new SqlParameter("Thumb", TheFile.Thumb),
			new SqlParameter("Preview", TheFile.Preview),
			new SqlParameter("Filename", TheFile.Filename),
			new SqlParameter("Lock", TheFile.Lock ? 1 : 0),
			new SqlParameter("Topic", TheFile.Topic ? 1 : 0),
			new SqlParameter("Vote", TheFile.Vote ? 1 : 0),
			new SqlParameter("State", TheFile.State)
			};
			int ReturnValue = DB.RunProc("ET_FILE_EDIT", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = ReturnValue;
			switch (ReturnValue)
			{
				case 0:
					ReturnResult.Message = "修改文件信息成功";
					break;
				case 1:
					ReturnResult.Message = "文件被锁定不能修改";
					break;
				case 2:
					ReturnResult.Message = "文件名（" + TheFile.Name + "）已存在";
					break;
				case 3:
					ReturnResult.Message = "文件名称不能为空";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// Code 1 means the file is missing or already deleted and code 2 means it is locked;
		/// anything outside 0 to 2 gets the generic message.
		/// </summary>
		public static ResultData Delete(int FileId)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId)
			};
			int ReturnValue = DB.RunProc("ET_FILE_DELETE", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = ReturnValue;
			switch (ReturnValue)
			{
				case 0:
					ReturnResult.Message = "删除文件成功";
					break;
				case 1:
					ReturnResult.Message = "文件不存在或已删除";
					break;
				case 2:
					ReturnResult.Message = "文件被锁定不能删除";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// The ParentId argument is sent as the FolderId parameter. The procedure's return value
		/// becomes RecordCount, while PageId and PageSize pick the page of rows.
		/// </summary>
		public static SDataSet List(string Key, int ClassId, string Tags, int UserId, int OwnerId, string OwnerIP, int StorageId, int ParentId, int Source, int State, string StartDate, string EndDate, int DateField, int PageId, int PageSize, string Order)
		{
			SDataSet myDataSet = new SDataSet();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("Key", Key),
			new SqlParameter("ClassId", ClassId),
			new SqlParameter("Tags", Tags),
			new SqlParameter("UserId", UserId),
			new SqlParameter("OwnerId", OwnerId),
			new SqlParameter("OwnerIP", OwnerIP),
			new SqlParameter("StorageId", StorageId),
			new SqlParameter("FolderId", ParentId),
			new SqlParameter("Source", Source),
			new SqlParameter("State", State),
			new SqlParameter("StartDate", StartDate),
			new SqlParameter("EndDate", EndDate),
			new SqlParameter("DateField", DateField),
			new SqlParameter("Order", Order)
			};
			int ReturnValue = DB.RunProc("ET_FILE_LIST", PageId, PageSize, myParms, ref myDataSet);
			// BeginInit and EndInit bracket the schema change and the row writes that add a Tags
			// column to the first table.
			myDataSet.BeginInit();
			// The Tags column holds an SHashTable per row rather than a string.
			myDataSet.Tables[0].Columns.Add("Tags", typeof(object));
			for (int i = 0; i < myDataSet.RowCount; i++)
			{
				SHashTable FileTags = new SHashTable();
				// Each file's tags come from a separate GetTags call.
				SDataSet TagDataSet = GetTags(myDataSet.GetInt(i, "FileId"));
				for (int j = 0; j < TagDataSet.RowCount; j++)
				{
					// Groups tags by attribute name and joins repeated names with commas. For
					// example, rows (Color, Red), (Color, Blue), (Size, L) give Color = "Red,Blue"
					// and Size = "L", in the order GetTags returns them.
					if (FileTags.ContainsKey(TagDataSet.GetString(j, "AttributeName")))
					{
						FileTags[TagDataSet.GetString(j, "AttributeName")] = FileTags[TagDataSet.GetString(j, "AttributeName")] + "," + TagDataSet.GetString(j, "TagName");
					}
					else
					{
						FileTags.Add(TagDataSet.GetString(j, "AttributeName"), TagDataSet.GetString(j, "TagName"));
					}
				}
				myDataSet.Tables[0].Rows[i]["Tags"] = FileTags;
			}
			myDataSet.EndInit();
			DB.Close();
			DB.Dispose();
			myDataSet.RecordCount = ReturnValue;
			return myDataSet;
		}
		/// <summary>
		/// Paged comments for one file; RecordCount is set from the procedure's return value, as in
		/// List.
		/// </summary>
		public static SDataSet GetTopics(int FileId, int PageId, int PageSize)
		{
			SDataSet myDataSet = new SDataSet();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId)
			};
			int ReturnValue = DB.RunProc("ET_FILE_GETTOPIC", PageId, PageSize, myParms, ref myDataSet);
			DB.Close();
			DB.Dispose();
			myDataSet.RecordCount = ReturnValue;
			return myDataSet;
		}
		/// <summary>
		/// Copies every column of the first row into a hashtable keyed by column name, so callers
		/// look fields up by name instead of position. Returns null when there is no row.
		/// </summary>
		public static SHashTable GetTopic(int TopicId)
		{
			SHashTable TheTopic = new SHashTable();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlDataReader rs;
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("TopicId", TopicId)
			};
			DB.RunProc("ET_FILE_TOPIC", myParms, out rs);
			if (rs.Read())
			{
				for (int i = 0; i < rs.FieldCount; i++)
				{
					TheTopic.Add(rs.GetName(i), rs.GetValue(i));
				}
				rs.Close();
			}
			else
			{
				TheTopic = null;
			}
			DB.Close();
			DB.Dispose();
			return TheTopic;
		}
		/// <summary>
		/// Only code 0 has its own message; every other code, including any codes the procedure
		/// defines for failures, gets the generic message.
		/// </summary>
		public static ResultData SetTopic(int FileId, int OwnerId, string OwnerIP, string Name, string Remark)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId),
			new SqlParameter("OwnerId", OwnerId),
			new SqlParameter("OwnerIP", OwnerIP),
			new SqlParameter("Name", Name),
			new SqlParameter("Remark", Remark)
			};
			int result = DB.RunProc("ET_FILE_SETTOPIC", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = result;
			switch (result)
			{
				case 0:
					ReturnResult.Message = "为文件添加评论成功";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// Sends both FileId and TopicId, so the procedure can tie the comment to its file. Only
		/// code 0 has its own message.
		/// </summary>
		public static ResultData RemoveTopic(int FileId, int TopicId)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId),
			new SqlParameter("TopicId", TopicId)
			};
			int result = DB.RunProc("ET_FILE_REMOVETOPIC", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = result;
			switch (result)
			{
				case 0:
					ReturnResult.Message = "删除文件评论成功";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// Unpaged tag rows for one file; List reads their AttributeName and TagName columns.
		/// </summary>
		public static SDataSet GetTags(int FileId)
		{
			SDataSet myDataSet = new SDataSet();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId)
			};
			int ReturnValue = DB.RunProc("ET_FILE_GETTAG", myParms, ref myDataSet);
			DB.Close();
			DB.Dispose();
			myDataSet.RecordCount = ReturnValue;
			return myDataSet;
		}
		/// <summary>
		/// The tag name is trimmed before sending, so " red " and "red" name the same tag. Code 1
		/// means the attribute group is missing or deleted.
		/// </summary>
		public static ResultData SetTag(int FileId, int AttributeId, int OwnerId, string TagName)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId),
			new SqlParameter("AttributeId", AttributeId),
			new SqlParameter("OwnerId", OwnerId),
			new SqlParameter("TagName", Base.ToString(TagName).Trim())
			};
			int ReturnValue = DB.RunProc("ET_FILE_SETTAG", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = ReturnValue;
			switch (ReturnValue)
			{
				case 0:
					ReturnResult.Message = "设置分类分组标签成功";
					break;
				case 1:
					ReturnResult.Message = "分类分组不存在或已删除";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// Uses the same messages as SetTag, but sends a Special value in place of AttributeId and
		/// passes TagName without trimming it.
		/// </summary>
		public static ResultData SetSpecial(int FileId, int Special, int OwnerId, string TagName)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId),
			new SqlParameter("Special", Special),
			new SqlParameter("OwnerId", OwnerId),
			new SqlParameter("TagName", TagName)
			};
			int ReturnValue = DB.RunProc("ET_FILE_SETSPECIAL", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = ReturnValue;
			switch (ReturnValue)
			{
				case 0:
					ReturnResult.Message = "设置分类分组标签成功";
					break;
				case 1:
					ReturnResult.Message = "分类分组不存在或已删除";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
		/// <summary>
		/// TagName is sent as given, without the trimming SetTag applies, so a tag stored by SetTag
		/// as "red" is matched only when "red" is passed here. Only code 0 has its own message.
		/// </summary>
		public static ResultData RemoveTag(int FileId, int AttributeId, string TagName)
		{
			ResultData ReturnResult = new ResultData();
			SqlDb DB = new SqlDb(Setting.ConnectionString);
			SqlParameter[] myParms = new SqlParameter[] {
			new SqlParameter("FileId", FileId),
			new SqlParameter("AttributeId", AttributeId),
			new SqlParameter("TagName", TagName)
			};
			int result = DB.RunProc("ET_FILE_REMOVETAG", myParms);
			DB.Close();
			DB.Dispose();
			ReturnResult.Result = result;
			switch (result)
			{
				case 0:
					ReturnResult.Message = "删除分类分组标签成功";
					break;
				default:
					ReturnResult.Message = "发生未知错误";
					break;
			}
			return ReturnResult;
		}
	}
}
