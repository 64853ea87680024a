/*
 * Holds one file record with its owner, class, storage and folder links, counters and timestamps.
 * The name properties turn the Source, Lock and State codes into Chinese labels for display.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbFile
	{
		public int FileId;
		public string Name;
		public string Remark;
		public int OwnerId;
		public string OwnerName;
		public string OwnerIP;
		public int ClassId;
		public int StorageId;
		public int FolderId;
		public string DisplayPath;
		public int Source;//1,本地存储,2,网络收藏
		public string Type;
		public string Extension;
		public long Length;
		public string Thumb;
		public string Preview;
		public string Filename;
		public string Summary;
		public bool Lock;
		public bool Topic;
		public bool Vote;
		public int State;//0,未上传,1,正常,2,临时删除,3,待审核
		public int DownloadCount;
		public int DisplayCount;
		public int TopicCount;
		public int VouchCount;
		public DateTime First;
		public DateTime Last;
		public string ClassName;
		public string StorageName;
		public string StoragePath;
		public string ParentName;
		/// <summary>
		/// Only Source 2 gets the web-favourite label; every other value, 0 included, shows as
		/// local storage.
		/// </summary>
		public string SourceTypeName{get{switch(Source){case 2:return "网络收藏";default:return "本地存储";}}}
		public string LockName{get{return Lock ? "是" : "否";}}
		/// <summary>
		/// State 0 and any code outside 1 to 3 show the uploading label.
		/// </summary>
		public string StateName{get{switch(State){case 1:return "正常";case 2:return "临时删除";case 3:return "待审核";default:return "上传中";}}}
	}
}
