<%@ WebHandler Language="C#" Class="Reader" %>
using System;
using System.Web;
using Belsalia.Component;

/// <summary>
/// Opens a file inline: Reader.ashx?FP/{FileId}/{stamp}.{ext}. The stamp "file" (the "打开" link) gives the stored
/// file; any other stamp (the file's Last, from the preview links) gives its preview when it has one, else the file.
/// The reader needs the read right on the file.
/// </summary>
public class Reader : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    private static void Refuse(HttpContext Context, int Status, string Message)
    {
        Context.Response.StatusCode = Status;
        Context.Response.ContentType = "text/plain";
        Context.Response.Write(Message);
    }

    public void ProcessRequest(HttpContext Context)
    {
        string Raw = Context.Request.RawUrl, Query = Raw.IndexOf('?') < 0 ? "" : HttpUtility.UrlDecode(Raw.Substring(Raw.IndexOf('?') + 1));
        string[] Parts = Query.Split(new char[] { '/' }, 3);
        if (Parts.Length < 3 || Parts[0] != "FP") { Refuse(Context, 404, "文件不存在或已删除"); return; }
        string Stamp = Parts[2].LastIndexOf('.') < 0 ? Parts[2] : Parts[2].Substring(0, Parts[2].LastIndexOf('.'));

        int FileId = Belsalia.Base.ToInt(Parts[1]);
        DbFile File = SqlDbFile.Detail(FileId);
        if (File == null) { Refuse(Context, 404, "文件不存在或已删除"); return; }
        DbTicket Ticket = Process.User.GetTicket(false);
        DbPopem Popem = SqlDbPopem.Exists(Ticket.UserId, FileId, 3);
        if (Popem == null || !Popem.PopemRead) { Refuse(Context, 403, "您没有读取此文件的权限"); return; }

        string Preview = Belsalia.Base.IsNull(File.Preview) ? "" : Belsalia.IO.SFile.GetPhysicalPath(File.StoragePath, File.Preview);
        string Path = Stamp != "file" && System.IO.File.Exists(Preview) ? Preview : Belsalia.IO.SFile.GetPhysicalPath(File.StoragePath, File.Filename);
        if (Belsalia.Base.IsNull(File.Filename) || !System.IO.File.Exists(Path)) { Refuse(Context, 404, "文件不存在或已删除"); return; }

        Process.Log.Append(File.Name, "浏览文件（" + File.Name + "）", Ticket.UserId, Belsalia.Current.UserAddress, FileId, 9, 6, 1440);
        Context.Response.ContentType = MimeMapping.GetMimeMapping(Path);
        Context.Response.AddHeader("Content-Disposition", "inline; filename*=UTF-8''" + Uri.EscapeDataString(File.Name));
        Context.Response.TransmitFile(Path);
    }
}
