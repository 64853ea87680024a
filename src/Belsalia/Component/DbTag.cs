/*
 * Holds one tag tied to a class and an attribute, with a Vouch count and timestamps.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbTag
	{
		public int TagId;
		public int ClassId;
		public int AttributeId;
		public string Name;
		public string Near;
		public int Vouch;
		public DateTime First;
		public DateTime Last;
		public string AttributeName;
	}
}
