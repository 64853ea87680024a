/*
 * Turns files into images by calling external tools. PSDToJpeg has ImageMagick convert frame [0]
 * of a PSD into a temporary PNG and keeps an in-memory copy, which the size and HBITMAP getters
 * then read; Load must succeed before those getters are called. ExeToJpeg extracts a program's
 * icons into a scratch folder with wrestool and icotool and copies the largest PNG out. It also
 * reads the company name from the file's version information.
 */
using System;
using System.Drawing;
using System.IO;

namespace Belsalia.Extand
{
    /// <summary>
    /// PSD 合成图，交给 ImageMagick 转为位图
    /// </summary>
    public class PSDToJpeg
    {
        private Bitmap Picture;

        /// <summary>
        /// 成功返回 0
        /// </summary>
        public int Load(string Psd)
        {
            // The ".png" suffix tells convert which output format to write.
            string Temp = Path.GetTempFileName() + ".png";
            try
            {
                Tools.Run("convert", Tools.Quote(Psd + "[0]") + " " + Tools.Quote(Temp));
                // A Bitmap loaded from a path keeps the file locked, so it is copied into a new
                // Bitmap and disposed, which lets the finally block delete the file.
                using (Bitmap Source = new Bitmap(Temp)) Picture = new Bitmap(Source);
                return 0;
            }
            finally
            {
                // Also runs on failure; errors from convert or loading propagate after cleanup, so
                // Load either returns 0 or throws.
                File.Delete(Temp);
            }
        }

        public int GetWidth() { return Picture.Width; }

        public int GetHeight() { return Picture.Height; }

        /// <summary>
        /// Each call creates a new GDI bitmap, which the caller must free with DeleteObject.
        /// </summary>
        public IntPtr GetHBitmap() { return Picture.GetHbitmap(); }
    }

    /// <summary>
    /// 应用程序的图标（icoutils 的 wrestool/icotool）与版本信息
    /// </summary>
    public class ExeToJpeg
    {
        /// <summary>
        /// 把程序中最大的图标写成 PNG 文件；没有图标时不写文件
        /// </summary>
        public void ExecuteThumb(string Exe, string OutFile)
        {
            // A fresh GUID folder keeps concurrent calls from mixing their extracted files.
            string Temp = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Temp);
            try
            {
                // wrestool writes the resources it extracts into Temp, and icotool then splits
                // each .ico into PNG images in the same folder.
                Tools.Run("wrestool", "-x -t 14 -o " + Tools.Quote(Temp) + " " + Tools.Quote(Exe));
                foreach (string Icon in Directory.GetFiles(Temp, "*.ico"))
                    Tools.Run("icotool", "-x -o " + Tools.Quote(Temp) + " " + Tools.Quote(Icon));
                string Best = null; long Size = 0;
                foreach (string Png in Directory.GetFiles(Temp, "*.png"))
                    if (new FileInfo(Png).Length > Size) { Best = Png; Size = new FileInfo(Png).Length; }
                // An existing OutFile is overwritten; if there is no PNG, nothing is written.
                if (Best != null) File.Copy(Best, OutFile.Replace('\\', '/'), true);
            }
            finally
            {
                // Deletes the folder and its contents even when a tool call has thrown.
                Directory.Delete(Temp, true);
            }
        }

        public SoftInfo GetAttribute(string Exe)
        {
            return new SoftInfo { Company = System.Diagnostics.FileVersionInfo.GetVersionInfo(Exe.Replace('\\', '/')).CompanyName };
        }
    }
}
