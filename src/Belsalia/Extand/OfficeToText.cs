/*
 * Extracts plain text from a document, choosing the method by file extension. PDF and older Office
 * formats go to command-line tools through Tools.Run. docx, xlsx and pptx files are opened as zip
 * archives and their XML parts are stripped of tags. Web pages are stripped of markup, and any
 * other file is read as text. Status runs Execute on a sample document and reports through
 * ResultData whether text came back, turning every exception into code 1.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;

namespace Belsalia.Extand
{
    /// <summary>
    /// 文档转文本：按扩展名交给 pdftotext、catdoc、xls2csv、catppt，docx/xlsx/pptx 读取其中的 XML，网页去掉标记
    /// </summary>
    public class OfficeToText
    {
        private static string StripTags(string Html)
        {
            // Script and style blocks are removed together with their contents, because the
            // general tag strip below would keep their text; \1 requires the closing tag name to
            // match the opening one.
            Html = Regex.Replace(Html, "<(script|style)[^>]*>.*?</\\1>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Tags become spaces so that neighbouring words stay apart, spaces and tabs collapse
            // while newlines survive, and entities are decoded last so that an escaped "&lt;" in
            // the text is not removed as a tag.
            return System.Web.HttpUtility.HtmlDecode(Regex.Replace(Regex.Replace(Html, "<[^>]+>", " "), "[ \\t]+", " ")).Trim();
        }

        public string Execute(string FileName)
        {
            // Backslashes become "/" before the path is used for both the extension check and the
            // tool arguments.
            string File = FileName.Replace('\\', '/');
            switch (Path.GetExtension(File).ToLower())
            {
                // The trailing "-" makes pdftotext write the text to standard output instead of to
                // a file.
                case ".pdf": return Tools.Run("pdftotext", "-enc UTF-8 " + Tools.Quote(File) + " -");
                case ".doc":
                case ".rtf": return Tools.Run("catdoc", "-d utf-8 " + Tools.Quote(File));
                case ".xls": return Tools.Run("xls2csv", "-d utf-8 " + Tools.Quote(File));
                case ".ppt": return Tools.Run("catppt", "-d utf-8 " + Tools.Quote(File));
                case ".docx":
                case ".xlsx":
                case ".pptx":
                    StringBuilder Text = new StringBuilder();
                    using (ZipArchive Zip = ZipFile.OpenRead(File))
                        foreach (ZipArchiveEntry Entry in Zip.Entries)
                            if (Regex.IsMatch(Entry.FullName, "^(word/document|xl/sharedStrings|ppt/slides/slide\\d+)\\.xml$"))
                                using (StreamReader Reader = new StreamReader(Entry.Open(), Encoding.UTF8))
                                    Text.AppendLine(StripTags(Regex.Replace(Reader.ReadToEnd(), "</(w:p|a:p|si)>", "\n")));
                    return Text.ToString();
                case ".htm":
                case ".html":
                // Reads with the system default encoding rather than UTF-8.
                case ".mht": return StripTags(System.IO.File.ReadAllText(File, Encoding.Default));
                default: return System.IO.File.ReadAllText(File, Encoding.Default);
            }
        }

        public ResultData Status(string TestDoc)
        {
            ResultData Result = new ResultData();
            try
            {
                string Text = Execute(TestDoc).Trim();
                // Any non-empty text counts as working; code 1 covers both empty output and an
                // exception.
                Result.Result = Text.Length > 0 ? 0 : 1;
                // The sample is cut at 60 display columns, which is about 30 Chinese characters.
                Result.Message = Text.Length > 0 ? "文档转换组件正常：" + Base.SubString(Text, 60) : "文档转换组件没有取得文本";
            }
            catch (Exception Error)
            {
                Result.Result = 1;
                Result.Message = "文档转换组件不可用：" + Error.Message;
            }
            return Result;
        }
    }
}
