/*
 * Holds one grade record with its user count and a flag, rendered as yes or no, that marks the
 * default grade.
 */
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;

namespace Belsalia.Component
{
	public class DbGrade
	{
		public int GradeId;
		public string Name;
		public string Remark;
		public int Users;
		public bool IsDefault;
		public string IsDefaultName{get{return IsDefault ? "是" : "否";}}
	}
}
