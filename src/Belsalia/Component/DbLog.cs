/*
 * Holds one operation log entry: who acted, from which IP, on which record and what was done.
 * RelationType and OperateType are numeric codes, and each has a string property whose getter and
 * setter translate between code and Chinese label in both directions, so a caller can fill the
 * entry from a label as well as from a code.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbLog
	{
		public int LogId;
		public string Name;
		public string Remark;
		public int OwnerId;
		public string OwnerName;
		public string OwnerIP;
		public int RelationId;
		public int RelationType;
		public int OperateType;
		public DateTime First;
		public string RelationTypeName
		{
			get
			{
				switch(RelationType)
				{
					case 1:
						return "分类";
					case 2:
						return "属性";
					case 3:
						return "扩展项";
					case 4:
						return "分组";
					case 5:
						return "分级";
					case 6:
						return "用户";
					case 7:
						return "存储设备";
					case 8:
						return "文件夹";
					case 9:
						return "文件";
					default:
						return "未知";
				}
			}
			// The setter accepts only the exact labels the getter returns; any other string,
			// including null, sets the code to 0, which reads back as the unknown label. For
			// example, setting "文件" stores 9.
			set
			{
				switch(value)
				{
					case "分类":
						RelationType = 1;
						break;
					case "属性":
						RelationType = 2;
						break;
					case "扩展项":
						RelationType = 3;
						break;
					case "分组":
						RelationType = 4;
						break;
					case "分级":
						RelationType = 5;
						break;
					case "用户":
						RelationType = 6;
						break;
					case "存储设备":
						RelationType = 7;
						break;
					case "文件夹":
						RelationType = 8;
						break;
					case "文件":
						RelationType = 9;
						break;
					default:
						RelationType = 0;
						break;
				}
			}
		}
		public string OperateTypeName
		{
			get
			{
				switch(OperateType)
				{
					case 1:
						return "增加";
					case 2:
						return "删除";
					case 3:
						return "编辑";
					case 4:
						return "修改";
					case 5:
						return "查找";
					case 6:
						return "读取";
					case 7:
						return "下载";
					case 8:
						return "推荐";
					case 9:
						return "评论";
					default:
						return "未知";
				}
			}
			// Same round trip as RelationTypeName: a recognised label sets a code from 1 to 9, and
			// anything else stores 0.
			set
			{
				switch(value)
				{
					case "增加":
						OperateType = 1;
						break;
					case "删除":
						OperateType = 2;
						break;
					case "编辑":
						OperateType = 3;
						break;
					case "修改":
						OperateType = 4;
						break;
					case "查找":
						OperateType = 5;
						break;
					case "读取":
						OperateType = 6;
						break;
					case "下载":
						OperateType = 7;
						break;
					case "推荐":
						OperateType = 8;
						break;
					case "评论":
						OperateType = 9;
						break;
					default:
						OperateType = 0;
						break;
				}
			}
		}
	}
}
