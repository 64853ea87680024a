/*
 * Ties a file extension string to a class by ClassId, with ClassName carried for display.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbExtension
	{
		public int ClassId;
		public string Name;
		public string Extension;
		public string ClassName;
	}
}
