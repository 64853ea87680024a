/*
 * Path helpers that join a root and a relative path with the local separator, make random GUID
 * file names, and read a lowercase extension. GetPathState probes a folder's permissions by
 * creating and deleting test entries.
 */
using System;
using System.IO;

namespace Belsalia.IO
{
    public enum PositionMode { Normal, Center }

    public enum RotateMode { Left, Right }

    /// <summary>
    /// 文件路径工具
    /// </summary>
    public static class SFile
    {
        /// <summary>
        /// 连接根目录与相对路径，相对路径中的 \ 与 / 都按本机的分隔符处理；相对路径为空时返回根目录
        /// </summary>
        public static string GetPhysicalPath(string Root, string Relative)
        {
            char[] Separators = { '\\', '/' };
            string Start = (Root ?? "").Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            if (string.IsNullOrEmpty(Relative)) return Start;
            // Leading separators are trimmed from the relative part and trailing ones from the
            // root, so exactly one separator joins them; on Linux, root "/srv/www/" with
            // "\Upload\a.jpg" gives "/srv/www/Upload/a.jpg".
            string Rest = Relative.Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar).TrimStart(Separators);
            return Start.TrimEnd(Separators) + Path.DirectorySeparatorChar + Rest;
        }

        /// <summary>
        /// 返回 "guid." + 扩展名；扩展名为空时以 "." 结尾
        /// </summary>
        public static string GetGuidFilename(string Extension)
        {
            return Guid.NewGuid().ToString("N") + "." + Extension;
        }

        /// <summary>
        /// 小写、不带点的扩展名，没有时为空串
        /// </summary>
        public static string GetExtension(string Name)
        {
            return Path.GetExtension(Name ?? "").TrimStart('.').ToLower();
        }

        /// <summary>
        /// 0 完全控制，1 不可写，2 不能创建子目录，3 目录不存在
        /// </summary>
        public static int GetPathState(string Folder)
        {
            string Root = GetPhysicalPath(Folder, null);
            if (!Directory.Exists(Root)) return 3;
            string Test = Path.Combine(Root, Guid.NewGuid().ToString("N"));
            try { File.WriteAllText(Test, ""); File.Delete(Test); }
            catch (Exception) { return 1; }
            // The test file is deleted before a directory with the same random name is created; a
            // failure at either step ends the probe with that step's code.
            try { Directory.CreateDirectory(Test); Directory.Delete(Test); }
            catch (Exception) { return 2; }
            return 0;
        }
    }
}
