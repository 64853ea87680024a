<%@ WebHandler Language="C#" Class="Download" %>
using System;
using System.Web;
using Belsalia.Component;

/// <summary>
/// Downloads a file (__LISTVIEW.ItemDownload, message attachments): Download.ashx?ResourcesId={FileId}&amp;ResourcesType=3.
/// The reader needs the download right on the file.
/// </summary>
public class Download : IHttpHandler, System.Web.SessionState.IRequiresSessionState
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
        int FileId = Belsalia.Base.ToInt(Context.Request.QueryString["ResourcesId"]);
        if (Context.Request.QueryString["ResourcesType"] != "3") { Refuse(Context, 404, "只能下载文件"); return; }
        DbFile File = SqlDbFile.Detail(FileId);
        if (File == null) { Refuse(Context, 404, "文件不存在或已删除"); return; }
        DbTicket Ticket = Process.User.GetTicket(false);
        DbPopem Popem = SqlDbPopem.Exists(Ticket.UserId, FileId, 3);
        if (Popem == null || !Popem.PopemDownload) { Refuse(Context, 403, "您没有下载此文件的权限"); return; }

        string Path = Belsalia.IO.SFile.GetPhysicalPath(File.StoragePath, File.Filename);
        if (Belsalia.Base.IsNull(File.Filename) || !System.IO.File.Exists(Path)) { Refuse(Context, 404, "文件不存在或已删除"); return; }

        Process.Log.Append(File.Name, "下载文件（" + File.Name + "）", Ticket.UserId, Belsalia.Current.UserAddress, FileId, 9, 7, 0);
        Context.Response.ContentType = "application/octet-stream";
        Context.Response.AddHeader("Content-Disposition", "attachment; filename*=UTF-8''" + Uri.EscapeDataString(File.Name));
        Context.Response.TransmitFile(Path);
    }
}
