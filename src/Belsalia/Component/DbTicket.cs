/*
 * Carries a user's id, a Type and the same four permission switches that DbLevel holds.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbTicket
	{
		public int UserId;
		public int Type;
		public bool SetConfig;
		public bool SetUser;
		public bool SetRegister;
		public bool SetFile;
	}
}
