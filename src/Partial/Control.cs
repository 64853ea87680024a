/*
 * Builds HTML fragments as strings: a one-time result message from a template, form inputs and a
 * pager. The form builders HTML-encode every text value they write into an attribute or body. They
 * chain attributes by opening each one with the quote that closes the value before it. Result
 * reads a value from session state under the key that Common._SESSION_RESULT names, then removes
 * it so the message shows once. Pages turns an int array of page numbers, with -1 and -2 as
 * markers, into links to either query-string URLs or JavaScript calls.
 */
using System;
using System.Text;
using System.Web;

namespace Partial
{
    public class Control
    {
        public static string Result()
        {
            // The key is the same string as Common._SESSION_RESULT; the cast below throws
            // InvalidCastException if the session holds any type other than ResultData.
            object R_Result = Belsalia.Current.Session("EasyFRMS_Result");

            if (R_Result != null)
            {
                Belsalia.Extand.ResultData resultData = (Belsalia.Extand.ResultData)R_Result;
                // The entry is cleared before rendering, so a reload shows no message; without
                // this the same result would appear on every page that calls Result.
                Belsalia.Current.Session("EasyFRMS_Result", null);

                // The path is built by plain concatenation, so PhysicalPath must end with a
                // separator for the template file to be found.
                string R_ResultFile = Belsalia.Current.PhysicalPath + @"Template\Common\result.htm";
                // The template is cached for up to an hour; result.htm changed on disk is read
                // again at once.
                string R_Text = Belsalia.Handler.WebCache.GetTemplate(R_ResultFile, DateTime.Now.AddHours(1));

                StringBuilder Builder = new StringBuilder(R_Text);
                // StringBuilder.Replace changes every occurrence of a placeholder in the template,
                // not just the first.
                Builder.Replace("$Local$", Belsalia.Current.Path);
                Builder.Replace("$Message$", resultData.Message);
                // A Result of 0 maps to the text true and any other value to false; for example
                // Result 0 gives true and Result -1 gives false.
                Builder.Replace("$Result$", (resultData.Result == 0) ? "true" : "false");

                return Builder.ToString();
            }
            // With no pending result the caller gets an empty string to put into the page.
            return string.Empty;
        }

        /// <summary>
        /// Builds one text input. Example: Text("mail", "Mail", "inp", 20, true, "a&amp;b") gives
        /// &lt;input type="text" id="mail" name="mail" title="Mail" class="inp" value="a&amp;amp;b"
        /// size="20" validate="IsNull" /&gt;.
        /// </summary>
        public static string Text(string Name, string Title, string Class, int Size, bool Required, string DefaultValue)
        {
            StringBuilder Builder = new StringBuilder();

            Builder.Append("<input type=\"text\" id=\"");
            Builder.Append(HttpUtility.HtmlEncode(Name));
            Builder.Append("\" name=\"");
            Builder.Append(HttpUtility.HtmlEncode(Name));
            Builder.Append("\" title=\"");
            Builder.Append(HttpUtility.HtmlEncode(Title));
            Builder.Append("\" class=\"");
            Builder.Append(HttpUtility.HtmlEncode(Class));
            Builder.Append("\" value=\"");
            Builder.Append(HttpUtility.HtmlEncode(DefaultValue));

            // A Size of zero or less leaves the size attribute out.
            if (Size > 0)
            {
                Builder.Append("\" size=\"" + Size);
            }

            // Required only adds the validate="IsNull" attribute; no check is made on the server
            // here.
            if (Required)
            {
                Builder.Append("\" validate=\"IsNull");
            }

            // The final quote closes whichever attribute value was written last.
            Builder.Append("\" />");

            return Builder.ToString();
        }

        /// <summary>
        /// Builds a drop-down whose first option has an empty value and shows the title between
        /// dashes, such as -City-, followed by one option per item.
        /// </summary>
        public static string Select(string Name, string Title, string Class, bool Required, int Size, bool Multiple, string DefaultValue, string[] Items)
        {
            StringBuilder Builder = new StringBuilder();

            Builder.Append("<select id=\"");
            Builder.Append(HttpUtility.HtmlEncode(Name));
            Builder.Append("\" name=\"");
            Builder.Append(HttpUtility.HtmlEncode(Name));
            Builder.Append("\" title=\"");
            Builder.Append(HttpUtility.HtmlEncode(Title));
            Builder.Append("\" class=\"");
            Builder.Append(HttpUtility.HtmlEncode(Class));

            if (Required)
            {
                Builder.Append("\" validate=\"IsNull");
            }

            if (Size > 0)
            {
                Builder.Append("\" size=\"");
                Builder.Append(Size.ToString());
            }

            Builder.Append("\" ");

            if (Multiple)
            {
                Builder.Append(" multiple ");
            }

            Builder.Append("/>");

            Builder.Append("<option value=\"\">-" + HttpUtility.HtmlEncode(Title) + "-</option>");

            // Items must not be null, since foreach over a null array throws
            // NullReferenceException.
            foreach (string R_Item in Items)
            {
                string R_ItemText = HttpUtility.HtmlEncode(R_Item);

                // Matching uses the raw item before encoding, with ordinal case-sensitive
                // equality; every item equal to DefaultValue is marked selected, so duplicate
                // items would each be marked.
                if (R_Item == DefaultValue)
                {
                    Builder.Append("<option value=\"" + R_ItemText + "\" selected=\"true\">" + R_ItemText + "</option>");
                }
                else
                {
                    Builder.Append("<option value=\"" + R_ItemText + "\">" + R_ItemText + "</option>");
                }
            }

            Builder.Append("</select>");

            return Builder.ToString();
        }

        /// <summary>
        /// Emits one checkbox and label per item, all sharing Name, so the form posts every checked
        /// value under that one name. Ids are Name plus the index: Name "tag" with three items
        /// gives tag0, tag1 and tag2. Each label's for attribute points at its own box, so clicking
        /// the text toggles that box.
        /// </summary>
        public static string Checkbox(string Name, string Title, string Class, bool Required, string[] DefaultValue, string[] Items)
        {
            StringBuilder Builder = new StringBuilder();

            // An empty Items array yields an empty string.
            for (int i = 0; i < Items.Length; i++)
            {
                Builder.Append("<input type=\"checkbox\" id=\"");
                Builder.Append(HttpUtility.HtmlEncode(Name + i));
                Builder.Append("\" name=\"");
                Builder.Append(HttpUtility.HtmlEncode(Name));
                Builder.Append("\" value=\"");
                Builder.Append(HttpUtility.HtmlEncode(Items[i]));

                // Required is written on every box, not once for the group.
                if (Required)
                {
                    Builder.Append("\" validate=\"IsNull");
                }

                // DefaultValue lists the values to pre-check, compared with Equals; a null
                // DefaultValue array makes Array.IndexOf throw ArgumentNullException.
                if (Array.IndexOf(DefaultValue, Items[i]) >= 0)
                {
                    Builder.Append("\" checked=\"true");
                }

                Builder.Append("\" /><label for=\"");
                Builder.Append(HttpUtility.HtmlEncode(Name + i));
                Builder.Append("\">");
                Builder.Append(HttpUtility.HtmlEncode(Items[i]));
                Builder.Append("</label>");
            }

            return Builder.ToString();
        }

        /// <summary>
        /// Rows and Cols are written even when zero or negative. The default value is encoded into
        /// the element body, since a textarea has no value attribute.
        /// </summary>
        public static string Textarea(string Name, string Title, string Class, int Rows, int Cols, bool Required, string DefaultValue)
        {
            StringBuilder Builder = new StringBuilder();

            Builder.Append("<textarea id=\"");
            Builder.Append(HttpUtility.HtmlEncode(Name));
            Builder.Append("\" name=\"");
            Builder.Append(HttpUtility.HtmlEncode(Name));
            Builder.Append("\" title=\"");
            Builder.Append(HttpUtility.HtmlEncode(Title));
            Builder.Append("\" class=\"");
            Builder.Append(HttpUtility.HtmlEncode(Class));
            Builder.Append("\" rows=\"");
            Builder.Append(Rows.ToString());
            Builder.Append("\" cols=\"");
            Builder.Append(Cols.ToString());

            if (Required)
            {
                Builder.Append("\" validate=\"IsNull");
            }

            Builder.Append("\">");
            Builder.Append(HttpUtility.HtmlEncode(DefaultValue));
            Builder.Append("</textarea>");

            return Builder.ToString();
        }

        /// <summary>
        /// Renders a pager from a prepared array. Index 0 is the previous page and the last index
        /// the next page, each -1 when there is none. Entries between them are page numbers, or -2
        /// for a gap. In Link mode PageIdName is a query parameter appended after the FilterUrl
        /// result. In any other mode it is a JavaScript template whose {0} receives the page
        /// number.
        /// </summary>
        public static string Pages(int[] Pages, int PageId, string PageIdName, PageMode Mode)
        {
            // A PageId of zero or less counts as page 1 when marking the selected entry.
            int Current = (PageId > 0) ? PageId : 1;

            StringBuilder Builder = new StringBuilder();

            // Example: Pages {-1, 1, 2, -2, 9, 2}, PageId 0, Link mode and PageIdName "p".
            // Previous is disabled, 1 is selected, 2 and 9 link with &p=2 and &p=9, a .. block
            // sits between them, and next links to page 2. A one-element array renders only the
            // previous link.
            for (int i = 0; i < Pages.Length; i++)
            {
                if (i == 0)
                {
                    if (Mode == PageMode.Link)
                    {
                        if (Pages[i] == -1)
                        {
                            Builder.AppendLine("<a class=\"previous\" disabled>上一页</a>");
                        }
                        else
                        {
                            Builder.AppendLine("<a class=\"previous\" href=\"" + Belsalia.Current.FilterUrl(PageIdName) + "&" + PageIdName + "=" + Pages[i] + "\">上一页</a>");
                        }
                    }
                    else
                    {
                        if (Pages[i] == -1)
                        {
                            Builder.AppendLine("<a class=\"previous\" disabled>上一页</a>");
                        }
                        else
                        {
                            // For example, PageIdName "go({0})" and page 3 give
                            // href="javascript:go(3)".
                            Builder.AppendLine("<a class=\"previous\" href=\"javascript:" + PageIdName.Replace("{0}", Pages[i].ToString()) + "\">上一页</a>");
                        }
                    }
                }
                else
                {
                    if (i == (Pages.Length - 1))
                    {
                        if (Mode == PageMode.Link)
                        {
                            if (Pages[i] == -1)
                            {
                                Builder.AppendLine("<a class=\"next\" disabled>下一页</a>");
                            }
                            else
                            {
                                Builder.AppendLine("<a class=\"next\" href=\"" + Belsalia.Current.FilterUrl(PageIdName) + "&" + PageIdName + "=" + Pages[i] + "\">下一页</a>");
                            }
                        }
                        else
                        {
                            if (Pages[i] == -1)
                            {
                                Builder.AppendLine("<a class=\"next\" disabled>下一页</a>");
                            }
                            else
                            {
                                Builder.AppendLine("<a class=\"next\" href=\"javascript:" + PageIdName.Replace("{0}", Pages[i].ToString()) + "\">下一页</a>");
                            }
                        }
                    }
                    else
                    {
                        // -2 marks a gap; both modes render the same non-link .. block.
                        if (Pages[i] == -2)
                        {
                            if (Mode == PageMode.Link)
                            {
                                Builder.AppendLine("<a class=\"block\">..</a>");
                            }
                            else
                            {
                                Builder.AppendLine("<a class=\"block\">..</a>");
                            }
                        }
                        else
                        {
                            // The current page is shown bold and without an href, so it cannot be
                            // followed.
                            if (Pages[i] == Current)
                            {
                                if (Mode == PageMode.Link)
                                {
                                    Builder.AppendLine("<a class=\"selected\" disabled><b>" + Pages[i] + "</b></a>");
                                }
                                else
                                {
                                    Builder.AppendLine("<a class=\"selected\" disabled><b>" + Pages[i] + "</b></a>");
                                }
                            }
                            else
                            {
                                if (Mode == PageMode.Link)
                                {
                                    Builder.AppendLine("<a class=\"item\" href=\"" + Belsalia.Current.FilterUrl(PageIdName) + "&" + PageIdName + "=" + Pages[i] + "\">" + Pages[i] + "</a>");
                                }
                                else
                                {
                                    Builder.AppendLine("<a class=\"item\" href=\"javascript:" + PageIdName.Replace("{0}", Pages[i].ToString()) + "\">" + Pages[i] + "</a>");
                                }
                            }
                        }
                    }
                }
            }

            return Builder.ToString();
        }
    }
}
