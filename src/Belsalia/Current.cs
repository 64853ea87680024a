/*
 * Wraps the ASP.NET request context: the application's virtual and physical roots, each with a
 * trailing separator, the raw URL and client address, session and cookie access, and a rebuild of
 * the query string without one parameter. Every member except Path, PhysicalPath and MachineCode
 * reads HttpContext.Current, so those members need a request in progress. Cookies written here are
 * scoped to Path and so are sent only under the application root.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Web;

namespace Belsalia
{
    /// <summary>
    /// 当前请求的上下文：路径、会话、Cookie 与客户端信息
    /// </summary>
    public static class Current
    {
        /// <summary>
        /// 应用程序根地址，以 / 结尾
        /// </summary>
        public static string Path
        {
            // A virtual directory such as "/app" becomes "/app/", and a null root falls back to
            // "/".
            get { string Root = HttpRuntime.AppDomainAppVirtualPath ?? "/"; return Root.EndsWith("/") ? Root : Root + "/"; }
        }

        /// <summary>
        /// 应用程序根目录，以目录分隔符结尾
        /// </summary>
        public static string PhysicalPath
        {
            get
            {
                // Falls back to the AppDomain base directory when HttpRuntime has no application
                // path.
                string Root = HttpRuntime.AppDomainAppPath ?? AppDomain.CurrentDomain.BaseDirectory;
                return Root.EndsWith(System.IO.Path.DirectorySeparatorChar.ToString()) ? Root : Root + System.IO.Path.DirectorySeparatorChar;
            }
        }

        public static string Url { get { return HttpContext.Current.Request.RawUrl; } }

        public static string UserAddress { get { return HttpContext.Current.Request.UserHostAddress; } }

        public static string MachineCode
        {
            get
            {
                // Hashes the machine name and processor count, so the code changes if either one
                // changes; only 8 of the 16 MD5 bytes are kept, which gives 16 hex characters.
                byte[] Hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "|" + Environment.ProcessorCount));
                return BitConverter.ToString(Hash, 0, 8).Replace("-", "");
            }
        }

        public static object Session(string Key)
        {
            // Returns null when the request has no session state instead of throwing.
            return HttpContext.Current.Session == null ? null : HttpContext.Current.Session[Key];
        }

        /// <summary>
        /// Value 为 null 时清除该项
        /// </summary>
        public static void Session(string Key, object Value)
        {
            if (Value == null) HttpContext.Current.Session.Remove(Key);
            else HttpContext.Current.Session[Key] = Value;
        }

        public static string Cookie(string Key)
        {
            HttpCookie Item = HttpContext.Current.Request.Cookies[Key];
            return Item == null ? null : Item.Value;
        }

        /// <summary>
        /// Value 为 null 时删除该 Cookie
        /// </summary>
        public static void Cookie(string Key, string Value, DateTime Expires)
        {
            HttpCookie Item = new HttpCookie(Key, Value ?? "");
            Item.Path = Path;
            // A cookie is deleted by sending it again with an empty value and an expiry in the
            // past; Set replaces any cookie of the same name already queued on this response.
            Item.Expires = Value == null ? DateTime.Now.AddDays(-1) : Expires;
            HttpContext.Current.Response.Cookies.Set(Item);
        }

        /// <summary>
        /// 当前地址去掉查询参数 Name 后的形式，总含有 ?，调用方再接 &amp;Name=值
        /// </summary>
        public static string FilterUrl(string Name)
        {
            HttpRequest Request = HttpContext.Current.Request;
            // Request.Path excludes the query, so the result always starts with the path and "?",
            // even when no parameters remain.
            StringBuilder Result = new StringBuilder(Request.Path + "?");
            foreach (string Key in Request.QueryString.AllKeys)
            {
                // Null keys come from unnamed query values such as "?flag" and are dropped along
                // with Name, which is matched case-insensitively.
                if (Key == null || string.Equals(Key, Name, StringComparison.OrdinalIgnoreCase)) continue;
                // GetValues keeps repeated keys, so "a=1&a=2" comes back as two pairs; "&" is
                // added except right after "?", so FilterUrl("page") on "/list?page=3&key=x" gives
                // "/list?key=x".
                foreach (string Value in Request.QueryString.GetValues(Key))
                    Result.Append((Result[Result.Length - 1] == '?' ? "" : "&") + HttpUtility.UrlEncode(Key) + "=" + HttpUtility.UrlEncode(Value));
            }
            return Result.ToString();
        }
    }
}
