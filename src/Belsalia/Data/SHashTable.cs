/*
 * Hashtable that also reads a value as text, giving an empty string for a missing key or a null
 * value.
 */
using System.Collections;

namespace Belsalia.Data
{
    public class SHashTable : Hashtable
    {
        /// <summary>
        /// 不存在的键返回空串
        /// </summary>
        public string GetString(string Key)
        {
            object Value = this[Key];
            return Value == null ? "" : Value.ToString();
        }
    }
}
