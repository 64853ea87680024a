/*
 * Reads file metadata into Hashtables under the keys that callers look up. GetImageExifInfo
 * decodes the text-typed properties of an image loaded through System.Drawing. GetDetailedFileInfo
 * parses the key=value lines that ffprobe prints for the artist and album tags. A key is absent
 * from the table when the file does not provide it.
 */
using System.Collections;
using System.Drawing;
using System.Text;

namespace Belsalia.Extand
{
    /// <summary>
    /// 文件的附加信息：图片的 EXIF 与 MP3 的标签
    /// </summary>
    public static class SFileInfo
    {
        /// <summary>
        /// EXIF：Camera 为相机品牌（0x010F），Model 为型号（0x0110），Make 为拍摄时间（yyyy:MM:dd HH:mm:ss）
        /// </summary>
        public static Hashtable GetImageExifInfo(string File)
        {
            Hashtable Result = new Hashtable();
            using (Image Picture = Image.FromFile(File.Replace('\\', '/')))
            {
                foreach (System.Drawing.Imaging.PropertyItem Item in Picture.PropertyItems)
                {
                    // Only type 2 items are decoded, as ASCII with trailing NUL bytes removed;
                    // other property types are skipped.
                    if (Item.Type != 2 || Item.Value == null) continue;
                    string Value = Encoding.ASCII.GetString(Item.Value).TrimEnd('\0');
                    switch (Item.Id)
                    {
                        case 0x010F: Result["Camera"] = Value; break;
                        case 0x0110: Result["Model"] = Value; break;
                        case 0x9003: Result["Make"] = Value; break;
                        // 0x0132 fills Make only if 0x9003 has not already done so, and a later
                        // 0x9003 overwrites it, so 0x9003 wins in either order.
                        case 0x0132: if (!Result.ContainsKey("Make")) Result["Make"] = Value; break;
                    }
                }
            }
            return Result;
        }

        /// <summary>
        /// 媒体文件的标签：Property16 为歌手，Property17 为专辑（由 ffprobe 读取）
        /// </summary>
        public static Hashtable GetDetailedFileInfo(string File)
        {
            Hashtable Result = new Hashtable();
            // With noprint_wrappers=1, ffprobe prints one line per tag, such as "TAG:artist=Name".
            string Output = Tools.Run("ffprobe", "-v quiet -show_entries format_tags=artist,album -of default=noprint_wrappers=1 " + Tools.Quote(File));
            foreach (string Line in Output.Split('\n'))
            {
                int Split = Line.IndexOf('=');
                if (Split < 0) continue;
                // Splits at the first "=", so a value may itself contain "="; the key is
                // lowercased so that either tag case matches, and Trim removes a trailing \r.
                string Key = Line.Substring(0, Split).ToLower(), Value = Line.Substring(Split + 1).Trim();
                // Matching on the end of the key skips the "TAG:" prefix; if a tag appears twice,
                // the later line wins.
                if (Key.EndsWith("artist")) Result["Property16"] = Value;
                if (Key.EndsWith("album")) Result["Property17"] = Value;
            }
            return Result;
        }
    }
}
