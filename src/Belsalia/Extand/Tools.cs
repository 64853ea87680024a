/*
 * Runs an external program with both output streams redirected and returns its standard output as
 * UTF-8 text. A timeout or a non-zero exit code becomes an exception. Quote prepares a path for
 * use inside such an argument string.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Text;

namespace Belsalia.Extand
{
    /// <summary>
    /// 调用外部命令（ffmpeg、pdftotext 等），返回标准输出；退出码非 0 时抛出异常
    /// </summary>
    internal static class Tools
    {
        public static string Run(string FileName, string Arguments, int Timeout = 120000)
        {
            ProcessStartInfo Info = new ProcessStartInfo(FileName.Replace('\\', '/'), Arguments);
            Info.UseShellExecute = false;
            Info.RedirectStandardOutput = true;
            Info.RedirectStandardError = true;
            Info.StandardOutputEncoding = Encoding.UTF8;
            using (global::System.Diagnostics.Process Child = global::System.Diagnostics.Process.Start(Info))
            {
                // Standard error is drained in the background while standard output is read to the
                // end, so a child that fills either pipe is not left waiting for the other one to
                // be read.
                var Error = Child.StandardError.ReadToEndAsync();
                string Output = Child.StandardOutput.ReadToEnd();
                if (!Child.WaitForExit(Timeout)) { Child.Kill(); throw new TimeoutException(FileName + " 执行超时"); }
                if (Child.ExitCode != 0) throw new InvalidOperationException(FileName + " 执行失败：" + Error.Result);
                return Output;
            }
        }

        public static string Quote(string Path)
        {
            return "\"" + Path.Replace('\\', '/').Replace("\"", "\\\"") + "\"";
        }
    }
}
