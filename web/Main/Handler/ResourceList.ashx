<%@ WebHandler Language="C#" Class="ResourceList" %>
using System.Web;

/// <summary>The file manager's list (__LISTVIEW.Repaint): one page of Process.Resource.GetResourceList.</summary>
public class ResourceList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext Context)
    {
        HttpRequest Request = Context.Request;
        int PageId = Belsalia.Base.ToInt(Request.QueryString["PageId"]);
        int PageSize = Belsalia.Base.ToInt(Request.QueryString["PageSize"]);
        Context.Response.ContentType = "text/html";
        // Thumb=false is the list view: GetResourceList takes it as its IsList flag (as Broswer.Default passes it).
        Context.Response.Write(Process.Resource.GetResourceList(Process.User.GetTicket(false), Request.QueryString["Thumb"] == "false",
            Request.QueryString["Keyword"], Belsalia.Base.ToInt(Request.QueryString["StorageId"]), Belsalia.Base.ToInt(Request.QueryString["FolderId"]),
            PageId > 0 ? PageId : 1, PageSize > 0 ? PageSize : 12, Request.QueryString["Order"]));
    }
}
