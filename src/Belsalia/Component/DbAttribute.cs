/*
 * Holds one attribute row of a class, linked by ClassId, with computed properties that turn the
 * numeric Type, Special and Required codes into Chinese display labels for pages.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbAttribute
	{
		public int AttributeId;
		public int ClassId;
		public string Name;
		public string Remark;
		public int Type;
		public bool Required;
		public int Special;
		public string DefaultValue;
		public string ClassName;
		public string TypeName
		{
			get
			{
				// Codes 2, 3 and 4 each pick their own control label; any other value, including 0
				// or 1, falls to the default input-box label.
				switch(Type)
				{
					case 2:
						return "下拉框";
					case 3:
						return "多选框";
					case 4:
						return "文本框";
					default:
						return "输入框";
				}
			}
		}
		public string SpecialName
		{
			get
			{
				switch(Special)
				{
					case 1:
						return "相机品牌";
					case 2:
						return "相机型号";
					case 3:
						return "宽度";
					case 4:
						return "高度";
					case 5:
						return "歌手";
					case 6:
						return "专辑";
					case 7:
						return "公司";
					case 8:
						return "网站";
					default:
						return "普通";
				}
			}
		}
		public string RequiredName{get{return Required ? "不能为空" : "可为空";}}
	}
}
