/*
 * Holds one permission level: its Type, a lock flag, four permission switches and a byte capacity,
 * with getters that render each as a display label.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbLevel
	{
		public int LevelId;
		public string Name;
		public string Remark;
		public int Type;
		public bool Lock;
		public bool SetConfig;
		public bool SetUser;
		public bool SetRegister;
		public bool SetFile;
		public long Capacity;
		public int Users;
		public bool IsDefault;
		/// <summary>
		/// Types 1 to 3 get their own labels; 0 or any other value shows as ordinary.
		/// </summary>
		public string TypeName{get{switch(Type){case 1:return "匿名用户";case 2:return "超级管理员";case 3:return "分组管理员";default:return "普通";}}}
		public string LockName{get{return Lock ? "是" : "否";}}
		public string ConfigPopem{get{return SetConfig ? "有" : "无";}}
		public string UserPopem{get{return SetUser ? "有" : "无";}}
		public string RegisterPopem{get{return SetRegister ? "有" : "无";}}
		public string FilePopem{get{return SetFile ? "有" : "无";}}
		/// <summary>
		/// Formatting the byte count is left to Base.ToSize.
		/// </summary>
		public string CapacityName{get{return Base.ToSize(Capacity);}}
		public string IsDefaultName{get{return IsDefault ? "是" : "否";}}
	}
}
