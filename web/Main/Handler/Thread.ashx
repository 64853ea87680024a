<%@ WebHandler Language="C#" Class="ThreadState" %>
using System;
using System.Web;

/// <summary>
/// Progress of the batch dialogs (ResourceMove, ResourceCopy, ResourceRename, ResourceDelete), whose confirmation keeps
/// its Process.ThreadMove/ThreadCopy/ThreadRename/ThreadDelete in the session (EasyFRMS_Thread):
/// Thread.ashx?Do=State|Stop answers {"State":n,"Logs":"…"} with the log lines written since the last call;
/// State 2 is done. Stop sets the State to 1, which ends the thread after its current item.
/// </summary>
public class ThreadState : IHttpHandler, System.Web.SessionState.IRequiresSessionState
{
    public bool IsReusable { get { return false; } }

    public void ProcessRequest(HttpContext Context)
    {
        object Worker = Context.Session["EasyFRMS_Thread"];
        int State = 2;
        string Logs = "";
        if (Worker != null)
        {
            // The four thread classes share these members by name only.
            Type Kind = Worker.GetType();
            if (Context.Request.QueryString["Do"] == "Stop" && (int)Kind.GetProperty("State").GetValue(Worker) == 0) Kind.GetProperty("State").SetValue(Worker, 1);
            State = (int)Kind.GetProperty("State").GetValue(Worker);
            // Once the State is set the thread only writes its last line: wait for it, so that no line is left behind.
            if (State != 0) { ((System.Threading.Thread)Kind.GetField("_Main").GetValue(Worker)).Join(); State = (int)Kind.GetProperty("State").GetValue(Worker); }
            try { Logs = (string)Kind.GetProperty("Logs").GetValue(Worker); }
            catch (System.Reflection.TargetInvocationException) { } // the thread wrote a line while it was read: the lines stay for the next call
        }
        Context.Response.ContentType = "application/json";
        Context.Response.Write("{\"State\":" + State + ",\"Logs\":\"" + HttpUtility.JavaScriptStringEncode(Logs) + "\"}");
    }
}
