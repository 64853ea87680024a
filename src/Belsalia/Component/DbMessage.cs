/*
 * Holds one message between a sender and a receiver, with State and Type codes mapped to labels; 0
 * or unknown codes fall to the unread and unknown-message labels.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbMessage
	{
		public int MessageId;
		public string Name;
		public string Remark;
		public int RecvId;
		public string RecvUsername;
		public int SendId;
		public string SendUsername;
		public int State;
		public int Type;
		public int Files;
		public DateTime First;
		public DateTime Last;
		public string StateName{get{switch(State){case 1:return "已读";default:return "未读";}}}
		public string TypeName{get{switch(Type){case 1:return "私人消息";case 2:return "系统消息";default:return "未知消息";}}}
	}
}
