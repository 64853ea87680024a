/*
 * Exposes the application's configuration as static properties; each read goes straight to
 * ConfigurationManager, and this class caches nothing.
 */
using System.Configuration;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class Setting
	{
		/// <summary>
		/// If the named connection string is absent, the indexer returns null and reading
		/// ConnectionString throws NullReferenceException.
		/// </summary>
		public static string ConnectionString{get{return ConfigurationManager.ConnectionStrings["EasyFRDB"].ConnectionString;}}
		/// <summary>
		/// A missing app setting key yields null rather than an error, so callers of this and the
		/// properties below must handle null.
		/// </summary>
		public static string Name{get{return ConfigurationManager.AppSettings["Name"];}}
		public static string SerialId{get{return ConfigurationManager.AppSettings["SerialId"];}}
		public static string Localization{get{return ConfigurationManager.AppSettings["Localization"];}}
		public static string WaterImage{get{return ConfigurationManager.AppSettings["WaterImage"];}}
		public static string SmtpServer{get{return ConfigurationManager.AppSettings["Smtp_Server"];}}
		public static string SmtpEmail{get{return ConfigurationManager.AppSettings["Smtp_Email"];}}
		public static string SmtpAccount{get{return ConfigurationManager.AppSettings["Smtp_Account"];}}
		public static string SmtpPassword{get{return ConfigurationManager.AppSettings["Smtp_Password"];}}
		public static string CommandForFlv{get{return ConfigurationManager.AppSettings["FFMpegFlvCommand"];}}
		public static string CommandForThumb{get{return ConfigurationManager.AppSettings["FFMpegThumbCommand"];}}
	}
}
