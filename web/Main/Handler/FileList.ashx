<%@ WebHandler Language="C#" Class="FileList" %>
using System.Web;

/// <summary>
/// A category's list (__LISTVIEW.Repaint): one page of Process._File.GetFileList. ClassName is the category's template
/// folder (Board, Album, …, or the generic category's name); Tags is a comma list of TagIds.
/// </summary>
public class FileList : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext Context)
    {
        HttpRequest Request = Context.Request;
        int PageId = Belsalia.Base.ToInt(Request.QueryString["PageId"]);
        int PageSize = Belsalia.Base.ToInt(Request.QueryString["PageSize"]);
        Context.Response.ContentType = "text/html";
        Context.Response.Write(Process._File.GetFileList(Request.QueryString["Key"], Request.QueryString["Tags"], Request.QueryString["ClassName"],
            Belsalia.Base.ToInt(Request.QueryString["ClassId"]), Request.QueryString["StartDate"], Request.QueryString["EndDate"],
            Belsalia.Base.ToInt(Request.QueryString["DateField"]), Belsalia.Base.ToInt(Request.QueryString["JustOwner"]),
            PageId > 0 ? PageId : 1, PageSize > 0 ? PageSize : 24, Request.QueryString["Order"]));
    }
}
