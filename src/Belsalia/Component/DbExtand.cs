/*
 * Holds one extension-field definition, with the same Type-to-label mapping as DbAttribute and a
 * label for whether a value is required.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbExtand
	{
		public int ExtandId;
		public string Name;
		public string Remark;
		public int Type;
		public bool Required;
		public string DefaultValue;
		public string TypeName
		{
			get
			{
				// Any code other than 2, 3 or 4 shows as the input-box label.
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
		public string RequiredName{get{return Required ? "不能为空" : "可为空";}}
	}
}
