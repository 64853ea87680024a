/*
 * Holds one folder record: its storage, parent folder, child counts, used bytes, and a State code
 * mapped to a label.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbFolder
	{
		public int FolderId;
		public string Name;
		public string Remark;
		public int OwnerId;
		public string OwnerName;
		public string OwnerIP;
		public int StorageId;
		public int ParentId;
		public int Folders;
		public int Files;
		public long Used;
		public string DisplayPath;
		public string Thumb;
		public string Summary;
		public int State;//0,未上传,1,正常,2,临时删除
		public DateTime First;
		public DateTime Last;
		public string StorageName;
		public string ParentName;
		/// <summary>
		/// Uses the same State labels as DbFile: 1, 2 and 3 have their own, and 0 or any other
		/// value shows as uploading.
		/// </summary>
		public string StateName{get{switch(State){case 1:return "正常";case 2:return "临时删除";case 3:return "待审核";default:return "上传中";}}}
	}
}
