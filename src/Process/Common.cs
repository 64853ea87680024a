/*
 * Holds shared session keys and helpers. One helper returns a return URL from session or a
 * fallback. A pair issues and checks an hourly token: the current local hour, turned into a file
 * time and encrypted. Checking rebuilds that token for the present hour and compares the strings.
 */
using System;

namespace Process
{
    public class Common
    {
        public const string _VERSION_NUMBER = "4.0.0";
        public const string _SESSION_TICKET = "EasyFRMS_Ticket";
        /// <summary>
        /// Partial.Control.Result reads and clears this same key.
        /// </summary>
        public const string _SESSION_RESULT = "EasyFRMS_Result";
        public const string _SESSION_RETURN = "EasyFRMS_Return";

        public static string GetReturnUrl(string DefaultUrl)
        {
            object R_ReturnUrl = Belsalia.Current.Session(_SESSION_RETURN);

            if (R_ReturnUrl == null)
            {
                return DefaultUrl;
            }
            else
            {
                return R_ReturnUrl.ToString();
            }
        }

        public static string GetVerityId()
        {
            DateTime R_Hours = DateTime.Now;
            // Formatting with minutes and seconds set to 00 and parsing back truncates to the
            // start of the hour, so 10:47:12 becomes 10:00:00.
            R_Hours = DateTime.Parse(R_Hours.ToString("yyyy-MM-dd HH:00:00"));

            long R_Current = R_Hours.ToFileTime();

            string R_Source = R_Current.ToString();
            return Belsalia.Security.Encrypt(R_Source, null);
        }

        /// <summary>
        /// A token is accepted only in the clock hour it was issued: one made at 10:59 fails at
        /// 11:00. The match relies on Encrypt returning the same text for the same input.
        /// </summary>
        public static bool GetVerityId(string VerityId)
        {
            DateTime R_Hours = DateTime.Now;
            R_Hours = DateTime.Parse(R_Hours.ToString("yyyy-MM-dd HH:00:00"));

            long R_Current = R_Hours.ToFileTime();

            string R_Source = R_Current.ToString();

            if (Belsalia.Base.IsNull(VerityId))
            {
                return false;
            }

            if (VerityId == Belsalia.Security.Encrypt(R_Source, null))
            {
                return true;
            }

            return false;
        }
    }
}
