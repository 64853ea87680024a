/*
 * Holds one storage location with its Path, byte capacity and used bytes; PathPopem reports the
 * path's access state.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Belsalia.Extand;
using Belsalia.IO;

namespace Belsalia.Component
{
	public class DbStorage
	{
		public int StorageId;
		public string Name;
		public string Remark;
		public int OwnerId;
		public string OwnerName;
		public string Path;
		public long Capacity;
		public long Used;
		public DateTime First;
		public DateTime Last;
		public ResultData PathPopem
		{
			get
			{
				ResultData TheResultData = new ResultData();
				// Each read calls SFile.GetPathState anew; codes 0 to 2 pass into Result with a
				// message, and any other code becomes 3, meaning the state could not be read.
				switch(SFile.GetPathState(Path))
				{
					case 0:
						TheResultData.Result = 0;
						TheResultData.Message = "此路径具备完全控制权限";
						break;
					case 1:
						TheResultData.Result = 1;
						TheResultData.Message = "此路径没有可写权限";
						break;
					case 2:
						TheResultData.Result = 2;
						TheResultData.Message = "此路径没有创建子目录权限";
						break;
					default:
						TheResultData.Result = 3;
						TheResultData.Message = "无法获取路径状态";
						break;
				}
				return TheResultData;
			}
		}
	}
}
