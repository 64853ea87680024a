<%@ WebHandler Language="C#" Class="Action" %>
using System.Web;
using Belsalia.Component;
using Belsalia.Extand;
using Belsalia.Data;

/// <summary>
/// One-click actions of the lists and dialogs (__LISTVIEW.Action):
/// Action.ashx?Do=TurnLeft|TurnRight|Delete|Vouch|RemoveTopic|PopemDelete&amp;FileId=&amp;TopicId=&amp;ResourceId=&amp;ResourceType=&amp;OwnerId=&amp;OwnerType=&amp;Mode=
/// answers {"Result":n,"Message":"…"}. An edit-type action needs the edit right on the resource
/// (RemoveTopic: the comment's owner or the edit right), as the fragments show their links.
/// </summary>
public class Action : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext Context)
    {
        HttpRequest Request = Context.Request;
        string Do = Request.QueryString["Do"];
        int FileId = Belsalia.Base.ToInt(Request.QueryString["FileId"]);
        int ResourceId = Do == "PopemDelete" ? Belsalia.Base.ToInt(Request.QueryString["ResourceId"]) : FileId;
        int ResourceType = Do == "PopemDelete" ? Belsalia.Base.ToInt(Request.QueryString["ResourceType"]) : 3;
        DbTicket Ticket = Process.User.GetTicket(false);
        DbPopem Popem = SqlDbPopem.Exists(Ticket.UserId, ResourceId, ResourceType);
        bool CanEdit = Popem != null && Popem.PopemEdit;

        ResultData r = new ResultData { Result = 4, Message = "您没有编辑此资源的权限" };
        switch (Do)
        {
            case "TurnLeft": if (CanEdit) r = Process._File.DoTurnLeft(FileId, Ticket.UserId, Belsalia.Current.UserAddress); break;
            case "TurnRight": if (CanEdit) r = Process._File.DoTurnRight(FileId, Ticket.UserId, Belsalia.Current.UserAddress); break;
            case "Delete": if (CanEdit) r = Process._File.DoDelete(FileId, Ticket.UserId, Belsalia.Current.UserAddress, Belsalia.Current.PhysicalPath); break;
            case "Vouch": r = Process._File.DoSetVouch(FileId); break;
            case "RemoveTopic":
                SHashTable Topic = SqlDbFile.GetTopic(Belsalia.Base.ToInt(Request.QueryString["TopicId"]));
                if (CanEdit || (Ticket.UserId > 0 && Topic != null && Belsalia.Base.ToInt(Topic["OwnerId"]) == Ticket.UserId))
                    r = Process._File.DoRemoveTopic(FileId, Belsalia.Base.ToInt(Request.QueryString["TopicId"]));
                break;
            case "PopemDelete":
                if (CanEdit) r = Process.Popem.DoDelete(ResourceId, ResourceType, Belsalia.Base.ToInt(Request.QueryString["OwnerId"]),
                    Belsalia.Base.ToInt(Request.QueryString["OwnerType"]), Request.QueryString["Mode"] == "1" || Request.QueryString["Mode"] == "true");
                break;
            default: r = new ResultData { Result = 1, Message = "未知的操作" }; break;
        }
        Context.Response.ContentType = "application/json";
        Context.Response.Write("{\"Result\":" + r.Result + ",\"Message\":\"" + HttpUtility.JavaScriptStringEncode(r.Message ?? "") + "\"}");
    }
}
