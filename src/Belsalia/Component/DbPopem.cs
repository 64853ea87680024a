/*
 * Holds one permission grant that links an owner, by OwnerType, to a resource, by ResourceType,
 * with five permission flags and a lock flag. The getters turn each code or flag into a display
 * label.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbPopem
	{
		public int OwnerId;
		public int OwnerType;
		public int ResourceId;
		public int ResourceType;
		public bool PopemCreate;
		public bool PopemWrite;
		public bool PopemEdit;
		public bool PopemRead;
		public bool PopemDownload;
		public bool Lock;
		public string OwnerName;
		public string ResourceName;
		/// <summary>
		/// Owner types and resource types both run from 1 to 3; 0 or any other value shows the
		/// unknown label in each.
		/// </summary>
		public string OwnerTypeName{get{switch(OwnerType){case 1:return "分组";case 2:return "分级";case 3:return "用户";default:return "未知";}}}
		public string ResourceTypeName{get{switch(ResourceType){case 1:return "存储设备";case 2:return "文件包";case 3:return "文件";default:return "未知";}}}
		public string PopemCreateName{get{return PopemCreate ? "有" : "无";}}
		public string PopemWriteName{get{return PopemWrite ? "有" : "无";}}
		public string PopemEditName{get{return PopemEdit ? "有" : "无";}}
		public string PopemReadName{get{return PopemRead ? "有" : "无";}}
		public string PopemDownloadName{get{return PopemDownload ? "有" : "无";}}
		public string LockName{get{return Lock ? "是" : "否";}}
	}
}
