/*
 * Holds one user account with its grade, level, capacity and usage, extra values in Extand, and
 * getters that render codes and sizes as display text.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Belsalia.Data;

namespace Belsalia.Component
{
	public class DbUser
	{
		public int UserId;
		public int GradeId;
		public int LevelId;
		public string Username;
		public string Password;
		public string Email;
		public int Sex;
		public DateTime Birthday;
		public long Capacity;
		public long Used;
		public string Header;
		public int State;
		public string IP;
		public DateTime First;
		public DateTime Last;
		public SHashTable Extand;
		public int Messages;
		public string SexName{get{switch(Sex){case 1:return "男";case 2:return "女";default:return "未知";}}}
		public string CapacityName{get{return Base.ToSize(Capacity);}}
		public string UsedName{get{return Base.ToSize(Used);}}
		/// <summary>
		/// When Base.IsNull reports Header as null, an empty string is returned, so pages always
		/// get a non-null value.
		/// </summary>
		public string HeaderSrc{get{return Base.IsNull(Header) ? "" : Header;}}
		public string StateName{get{switch(State){case 1:return "在线";case 2:return "隐身";case 3:return "忙碌";default:return "离线";}}}
	}
}
