/*
 * Builds the HTML for a personal message module and handles sending and deleting messages. The two
 * list methods load rows through SqlDbMessage and get a template repeater from WebCache with an
 * expiry one hour ahead. They fill placeholders in its header, then in one copy of the item
 * template per row, then append the footer. DoAdd and DoDelete split delimited name or id strings
 * with Base.GetStrings and act once per entry. They report outcomes in a ResultData whose Message
 * collects text for display, and the current user comes from User.GetTicket(false).
 */
using System;
using System.Data;
using System.Text;
using System.Web;
using Belsalia.Component;
using Belsalia.Data;
using Belsalia.Extand;
using Belsalia.Handler;
using Belsalia;

namespace Process
{
	/// <summary>
	/// 消息模块
	/// </summary>
	public class Message
	{
		/// <summary>
		/// 获取附件列表
		/// </summary>
		public static string GetAffixsList(int MessageId)
		{
			SDataSet DsData = SqlDbMessage.GetFiles(MessageId);

			StringBuilder Builder = new StringBuilder();
			TemplateRepeater Tr = WebCache.GetTemplateRepeater(Current.PhysicalPath + "Template\\Personal\\Message\\Affixs.htm", DateTime.Now.AddHours(1));
				
			Tr.Header.Replace("$Local$", Current.Path);
			// With no attachments, $DisplayDownload$ becomes an inline style that hides the
			// download section; otherwise the placeholder is removed.
			Tr.Header.Replace("$DisplayDownload$", DsData.RowCount == 0 ? "style=\"display:none;\"" : "");
			Builder.Append(Tr.Header.ToString());
			for (int Loop = 0; Loop < DsData.RowCount; Loop++)
			{
				// Each row starts from a fresh copy of the item template, so one row's values
				// never carry into the next.
				StringBuilder tmpBuilder = new StringBuilder(Tr.Item.ToString());
				tmpBuilder.Replace("$Local$", Current.Path);
				tmpBuilder.Replace("R[ResourceId]",  	DsData.GetString(Loop, "ResourceId"));
				tmpBuilder.Replace("R[ResourceType]", DsData.GetString(Loop, "ResourceType"));
				tmpBuilder.Replace("R[ResourceName]", DsData.GetString(Loop, "Name"));
				tmpBuilder.Replace("R[ResourceExtension]", DsData.GetString(Loop, "Extension"));
				tmpBuilder.Replace("R[ResourceLength]", Base.ToSize(DsData.GetLong(Loop, "Length")));
				Builder.Append(tmpBuilder.ToString());
			}
			Builder.Append(Tr.Footer.ToString());
			
			return Builder.ToString();
		}
		
		/// <summary>
		/// 获取消息列表
		/// </summary>
		public static string GetMessageList()
		{
			SDataSet DsData = SqlDbMessage.List(null, User.GetTicket(false).UserId, -1, 1, 6);
			
			StringBuilder Builder = new StringBuilder();
			TemplateRepeater Tr = WebCache.GetTemplateRepeater(Current.PhysicalPath + "Template\\Personal\\Messages.htm", DateTime.Now.AddHours(1));
				
			Tr.Header.Replace("$Local$", Current.Path);
			Builder.Append(Tr.Header.ToString());
			for (int Loop = 0; Loop < DsData.RowCount; Loop++)
			{
				StringBuilder tmpBuilder = new StringBuilder(Tr.Item.ToString());
				tmpBuilder.Replace("$Local$", Current.Path);
				tmpBuilder.Replace("R[MessageId]", DsData.GetString(Loop, "MessageId"));
				// Only the name is HTML-encoded; the id and state are inserted as stored.
				tmpBuilder.Replace("R[Name]",  		HttpUtility.HtmlEncode(DsData.GetString(Loop, "Name")));
				tmpBuilder.Replace("R[State]",  		DsData.GetString(Loop, "State"));
				Builder.Append(tmpBuilder.ToString());
			}
			Builder.Append(Tr.Footer.ToString());
			
			return Builder.ToString();
		}
		
		/// <summary>
		/// 处理发送消息
		/// </summary>
		public static ResultData DoAdd(string Name, string Remark, string RecvsName, string ResourcesId, string ResourcesType)
		{
			DbTicket Ticket = User.GetTicket(false);
			ResultData CurrentData = new ResultData();
			string[] RecvUser = Base.GetStrings(RecvsName);
			string[] ResourceId = Base.GetStrings(ResourcesId);
			string[] ResourceType = Base.GetStrings(ResourcesType);
			
			for (int Loop = 0; Loop < RecvUser.Length; Loop++)
			{
				DbUser AUser = SqlDbUser.Detail(SqlDbUser.GetId(RecvUser[Loop]), false);
				if (AUser != null)
				{
					// The attachment count is 0 when ResourcesId is empty by Base.IsNull,
					// otherwise the number of split ids.
					if (SqlDbMessage.Add(Name, Remark, AUser.UserId, Ticket.UserId, Base.IsNull(ResourcesId) ? 0 : ResourceId.Length).Result == 0)
					{
						// The new message's id is looked up by name, recipient and sender, because
						// Add's result is only checked for success.
						int MessageId = SqlDbMessage.GetId(Name, AUser.UserId, Ticket.UserId);
						if (MessageId > 0)
						{
							for (int Sloop = 0; Sloop < ResourceId.Length; Sloop++)
							{
								// ResourceType is read at the same index, so it needs at least as
								// many entries as ResourceId.
								SqlDbMessage.AddFile(MessageId, Base.ToInt(ResourceId[Sloop]), Base.ToInt(ResourceType[Sloop]));
							}
						}
						// Each recipient adds one HTML line, so Message lists the outcomes in
						// input order.
						CurrentData.Message += "向用户（" + AUser.Username + "）发送新消息成功<br />";
					}
					else
					{
						CurrentData.Message += "<font color=\"#ff0000\">向用户（" + AUser.Username + "）发送新消息失败</font><br />";
					}
				}
				else
				{
					CurrentData.Message += "<font color=\"#ff0000\">收件人（" + RecvUser[Loop] + "）不存在或已删除</font><br />";
				}
			}
			
			return CurrentData;
		}
		
		/// <summary>
		/// 处理删除消息
		/// </summary>
		public static ResultData DoDelete(string MessagesId)
		{
			int iSucceed = 0;
			ResultData CurrentData = new ResultData();
			string[] sMessageId = Base.GetStrings(MessagesId);
			for (int Loop = 0; Loop < sMessageId.Length; Loop++)
			{
				// Blank entries are skipped and count as neither success nor failure.
				if (Belsalia.Base.IsNull(sMessageId[Loop]))
						continue;
						
				ResultData Result = SqlDbMessage.Delete(Belsalia.Base.ToInt(sMessageId[Loop]));
				if (Result.Result == 0)
				{
					++iSucceed;
				}
			}
			
			// Any single success makes Result 0; for example, two of three deletions succeeding
			// reports a count of 2.
			if (iSucceed > 0)
			{
				CurrentData.Result = 0;
				CurrentData.Message = iSucceed + "条消息被成功删除";
			}
			else
			{
				CurrentData.Result = 1;
				CurrentData.Message = "消息删除失败";
			}
			
			return CurrentData;
		}
	}
}
