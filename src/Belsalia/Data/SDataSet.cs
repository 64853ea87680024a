/*
 * Extends DataSet with a total record count and typed readers over the first table. The caller
 * sets RecordCount from a stored procedure's return value or from SqlDb's paged row count, and
 * GetPages uses it to build the pager.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace Belsalia.Data
{
    /// <summary>
    /// 数据集：第一张表为结果，RecordCount 为分页前的总记录数
    /// </summary>
    public class SDataSet : DataSet
    {
        public int RecordCount { get; set; }

        /// <summary>
        /// Gives 0 before any table has been filled instead of throwing.
        /// </summary>
        public int RowCount { get { return Tables.Count == 0 ? 0 : Tables[0].Rows.Count; } }

        public int GetInt(int Row, string Column) { return Base.ToInt(Tables[0].Rows[Row][Column]); }

        public long GetLong(int Row, string Column) { return Base.ToLong(Tables[0].Rows[Row][Column]); }

        public string GetString(int Row, string Column) { return Base.ToString(Tables[0].Rows[Row][Column]); }

        /// <summary>
        /// 分页器数组：[上一页, 页码…, 下一页]，-1 为不可用的上一页/下一页，-2 为省略的页码（..）
        /// </summary>
        public int[] GetPages(int PageId, int PageSize)
        {
            // Rounds up: 45 records at 20 a page give 3 pages, and zero records still give one
            // page.
            int Count = PageSize > 0 ? Math.Max(1, (RecordCount + PageSize - 1) / PageSize) : 1;
            // PageId is clamped into the range 1 to Count, so 0 or a page past the end still gives
            // a valid pager.
            int Current = Math.Min(Math.Max(PageId, 1), Count);
            List<int> Pages = new List<int>();
            Pages.Add(Current > 1 ? Current - 1 : -1);
            for (int i = 1; i <= Count; i++)
            {
                // Keeps the first page, the last page and pages within 2 of the current one, and
                // collapses each gap into a single -2; with Count 10 and Current 5 the result is
                // [4, 1, -2, 3, 4, 5, 6, 7, -2, 10, 6].
                if (i == 1 || i == Count || Math.Abs(i - Current) <= 2)
                    Pages.Add(i);
                else if (Pages[Pages.Count - 1] != -2)
                    Pages.Add(-2);
            }
            Pages.Add(Current < Count ? Current + 1 : -1);
            return Pages.ToArray();
        }
    }
}
