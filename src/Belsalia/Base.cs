/*
 * Converts loosely between types and formats text, returning a default instead of throwing when
 * the input is null, DBNull, blank or unparseable. Data code such as the row mapping in
 * SqlDbFolder.Detail and the SDataSet getters passes raw column values through these helpers. The
 * numeric conversions try Convert first and then parse the trimmed text. The display-width helpers
 * count any character above 255 as two columns. BaseExtensions exposes three of the helpers as
 * extension methods by forwarding to Base.
 */
using System;
using System.Text;
using System.Web;

namespace Belsalia
{
    /// <summary>
    /// 基础转换：宽松的类型转换与文本处理，null、DBNull 和无法识别的值一律给出默认值而不抛出异常
    /// </summary>
    public static class Base
    {
        public static bool IsNull(object Value)
        {
            // A string of spaces is not null here; only an empty ToString result counts as null.
            return Value == null || Value is DBNull || Value.ToString() == "";
        }

        public static int ToInt(object Value)
        {
            if (Value is bool) return (bool)Value ? 1 : 0;
            if (IsNull(Value)) return 0;
            // Convert handles numeric types and numeric strings, rounding doubles to even (2.5
            // gives 2, 3.5 gives 4); when it throws, as for "3000000000" or "abc", the
            // trimmed-text TryParse runs and also ends in 0.
            try { return Convert.ToInt32(Value); }
            catch { int Result; return int.TryParse(Value.ToString().Trim(), out Result) ? Result : 0; }
        }

        public static long ToLong(object Value)
        {
            if (Value is bool) return (bool)Value ? 1 : 0;
            if (IsNull(Value)) return 0;
            try { return Convert.ToInt64(Value); }
            catch { long Result; return long.TryParse(Value.ToString().Trim(), out Result) ? Result : 0; }
        }

        public static string ToString(object Value)
        {
            return (Value == null || Value is DBNull) ? "" : Value.ToString();
        }

        /// <summary>
        /// 无法识别的日期给出 1900-01-01，仍在数据库日期范围之内
        /// </summary>
        public static DateTime ToDateTime(object Value)
        {
            // A DateTime argument is returned unchanged, without the year-1753 check that parsed
            // text gets.
            if (Value is DateTime) return (DateTime)Value;
            DateTime Result;
            // A parsed date before 1753 is rejected like unparseable text, so "1700-05-01" falls
            // through to 1900-01-01.
            if (!IsNull(Value) && DateTime.TryParse(Value.ToString(), out Result) && Result.Year >= 1753) return Result;
            return new DateTime(1900, 1, 1);
        }

        public static bool ToBool(object Value)
        {
            bool Result;
            // Only text that bool.TryParse reads as true gives true; "1", "yes" and unparseable
            // text all give false.
            return !IsNull(Value) && bool.TryParse(Value.ToString().Trim(), out Result) && Result;
        }

        public static string ToSize(long Length)
        {
            string[] Units = { "B", "KB", "MB", "GB", "TB" };
            double Size = Length; int Unit = 0;
            // Divides by 1024 until the value is below 1024 or the unit reaches TB; 1536 takes one
            // step and prints "1.5 KB", while 1023 stays "1023 B".
            while (Math.Abs(Size) >= 1024 && Unit < Units.Length - 1) { Size /= 1024; Unit++; }
            return (Unit == 0 ? Size.ToString("0") : Size.ToString("0.##")) + " " + Units[Unit];
        }

        public static string ToHTML(string Value)
        {
            if (Value == null) return "";
            // Encoding comes first so the inserted <br /> and &nbsp; are not escaped, and all
            // line-ending styles are reduced to \n before a single replacement; each pair of
            // spaces becomes "&nbsp; " so runs of spaces keep their width.
            return HttpUtility.HtmlEncode(Value).Replace("\r\n", "\n").Replace("\r", "\n").Replace("\n", "<br />").Replace("  ", "&nbsp; ");
        }

        /// <summary>
        /// 拆分逗号列表，保留空项；null 或空串得到空数组
        /// </summary>
        public static string[] GetStrings(string Value)
        {
            // Empty items are kept, so "a,,b" gives three entries and "," gives two empty strings.
            return string.IsNullOrEmpty(Value) ? new string[0] : Value.Split(',');
        }

        /// <summary>
        /// 显示长度：一个汉字（双字节字符）算 2
        /// </summary>
        public static int Length(string Value)
        {
            if (Value == null) return 0;
            int Result = 0;
            foreach (char C in Value) Result += C > 255 ? 2 : 1;
            return Result;
        }

        public static string SubString(string Value, int Length)
        {
            if (Value == null) return "";
            StringBuilder Result = new StringBuilder(); int Count = 0;
            foreach (char C in Value)
            {
                Count += C > 255 ? 2 : 1;
                // Stops before the first character that would exceed Length, so a double-width
                // character is dropped whole; "ab中" with Length 3 gives "ab".
                if (Count > Length) break;
                Result.Append(C);
            }
            return Result.ToString();
        }

        public static string ToTime(long Seconds)
        {
            // Uses the largest unit that divides exactly: 7200 gives "2小时", while 90 is not a
            // whole number of minutes and gives "90秒".
            if (Seconds >= 86400 && Seconds % 86400 == 0) return (Seconds / 86400) + "天";
            if (Seconds >= 3600 && Seconds % 3600 == 0) return (Seconds / 3600) + "小时";
            if (Seconds >= 60 && Seconds % 60 == 0) return (Seconds / 60) + "分钟";
            return Seconds + "秒";
        }
    }

    /// <summary>
    /// Base 的扩展方法写法（Base 本身以 using static 引入，不能是扩展方法）
    /// </summary>
    public static class BaseExtensions
    {
        /// <summary>
        /// Calling these on a null string is allowed and behaves like Base, so a null string's
        /// ToHTML() returns "".
        /// </summary>
        public static string ToSize(this long Length) { return Base.ToSize(Length); }
        public static string ToHTML(this string Value) { return Base.ToHTML(Value); }
        public static string[] GetStrings(this string Value) { return Base.GetStrings(Value); }
    }
}

namespace Belsalia.Util { }
namespace Belsalia.Extand.Component { }
