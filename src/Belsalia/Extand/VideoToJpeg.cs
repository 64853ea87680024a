/*
 * Builds ffmpeg argument strings from configured templates and runs them, appending each command
 * and its output or error text to ffmpeg.log. Status checks whether the ffmpeg binary in a folder
 * starts. ExecuteThumb and ExecutePreview both go through Execute, which turns a failed ffmpeg run
 * into log text rather than an exception. SwfToJpeg writes nothing, and its self-check always
 * reports code 1.
 */
using System;
using System.IO;

namespace Belsalia.Extand
{
    /// <summary>
    /// 视频缩略图与预览片段，交给 ffmpeg。命令模板来自配置，{0} 为视频文件，{1} 为输出文件，{2}、{3} 为宽和高
    /// </summary>
    public class VideoToJpeg
    {
        private static void Execute(string Command, string FFMpeg, string LogPath, string Arguments)
        {
            string Output;
            // Any error from the run, including the ten-minute timeout, becomes the logged text
            // instead of propagating to the caller.
            try { Output = Tools.Run(FFMpeg, Arguments, 600000); }
            catch (Exception Error) { Output = Error.Message; }
            // Only IOException is caught when appending the log; each entry holds the local time
            // and the command template, then the output on the next line.
            try { File.AppendAllText(Path.Combine(LogPath.Replace('\\', '/'), "ffmpeg.log"), DateTime.Now + " " + Command + Environment.NewLine + Output + Environment.NewLine); }
            catch (IOException) { }
        }

        public void ExecuteThumb(string Command, string FFMpeg, string LogPath, string Video, string Thumb, int Width, int Height)
        {
            Execute(Command, FFMpeg, LogPath, string.Format(Command, Tools.Quote(Video), Tools.Quote(Thumb), Width, Height));
        }

        public void ExecutePreview(string Command, string FFMpeg, string LogPath, string Video, string Preview)
        {
            Execute(Command, FFMpeg, LogPath, string.Format(Command, Tools.Quote(Video), Tools.Quote(Preview)));
        }

        /// <summary>
        /// 检查目录中的 ffmpeg 是否可用
        /// </summary>
        public ResultData Status(string FFMpegPath)
        {
            ResultData Result = new ResultData();
            try
            {
                // Only the first line of the ffmpeg -version output is reported; a failure to
                // start, a timeout or a non-zero exit sets Result to 1 instead.
                string Version = Tools.Run(Path.Combine(FFMpegPath.Replace('\\', '/'), "ffmpeg"), "-version");
                Result.Message = "视频转换组件正常：" + Version.Split('\n')[0];
            }
            catch (Exception Error)
            {
                Result.Result = 1;
                Result.Message = "视频转换组件不可用：" + Error.Message;
            }
            return Result;
        }
    }

    /// <summary>
    /// 替身：Debian 没有能渲染 Flash 的软件包，因此不生成 SWF 缩略图（不写任何文件），自检时报告不可用；
    /// 调用方在缩略图文件不存在时自行退回。
    /// </summary>
    public class SwfToJpeg
    {
        public void Execute(string Swf, string Jpeg, int Width, int Height)
        {
        }

        public ResultData Status(string Swf, string Jpeg)
        {
            return new ResultData { Result = 1, Message = "没有可用的 Flash 渲染组件，SWF 文件不生成缩略图" };
        }
    }
}
