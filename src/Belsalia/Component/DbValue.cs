/*
 * Pairs an extension field id with the value stored for it and that field's name.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbValue
	{
		public int ExtandId;
		public string Value;
		public string ExtandName;
	}
}
