/*
 * Plain data holder for one class record with no logic; its fields are read and written directly.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbClass
	{
		public int ClassId;
		public string Name;
		public string Remark;
		public string Icon;
		public string Url;
		public int Type;
	}
}
