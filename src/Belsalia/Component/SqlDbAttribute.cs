/*
 * Wraps the stored procedures for file-category attributes (groups) and their tags as static
 * methods. Each method opens its own SqlDb on Setting.ConnectionString, runs one procedure, then
 * closes and disposes the connection before returning. No state is kept between calls, so the
 * methods can be used in any order. Id lookups return the integer RunProc yields, and detail reads
 * map the first reader row onto DbAttribute or DbTag by column position. Writes turn the
 * procedure's integer code into a ResultData with a Chinese message chosen per code, and the list
 * methods fill an SDataSet, with the tag lists also storing a record count on it.
 */
using System;
using Belsalia.Data;
using Belsalia.Extand;
using System.Data.SqlClient;

namespace Belsalia.Component
{
    /// <summary>
    /// 数据库操作 类别：属性 标签
    /// </summary>
    public class SqlDbAttribute
    {
        /// <summary>
        /// Resolves an attribute name to its id by handing back unchanged the integer RunProc
        /// yields for ET_ATTRIBUTE_GETID, so what an unknown name gives is decided by the
        /// procedure.
        /// </summary>
        public static int GetId(string Name)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Name", Name)
			};
            int TheId = Db.RunProc("ET_ATTRIBUTE_GETID", PA);
            Db.Close();
            Db.Dispose();
            return TheId;
        }

        /// <summary>
        /// Returns the attribute with the given id, or null when the procedure yields no row.
        /// </summary>
        public static DbAttribute Detail(int AttributeId)
        {
            DbAttribute TheAttribute;
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlDataReader SDR;
            SqlParameter[] PA = 
			{
				new SqlParameter("AttributeId", AttributeId)
			};
            Db.RunProc("ET_ATTRIBUTE_DETAIL", PA, out SDR);
            // Only the first row is read, and the GetValue ordinals 0 to 8 bind fields by
            // position, so the procedure's columns must stay in the order AttributeId, ClassId,
            // Name, Remark, Type, Required, Special, DefaultValue, ClassName.
            if (SDR.Read())
            {
                TheAttribute = new DbAttribute();
                TheAttribute.AttributeId = Base.ToInt(SDR.GetValue(0));
                TheAttribute.ClassId = Base.ToInt(SDR.GetValue(1));
                TheAttribute.Name = Base.ToString(SDR.GetValue(2));
                TheAttribute.Remark = Base.ToString(SDR.GetValue(3));
                TheAttribute.Type = Base.ToInt(SDR.GetValue(4));
                // Only a stored value of exactly 1 becomes true; 0, 2 or any other number gives
                // false.
                TheAttribute.Required = Base.ToInt(SDR.GetValue(5)) == 1;
                TheAttribute.Special = Base.ToInt(SDR.GetValue(6));
                TheAttribute.DefaultValue = Base.ToString(SDR.GetValue(7));
                TheAttribute.ClassName = Base.ToString(SDR.GetValue(8));
            }
            else
            {
                TheAttribute = null;
            }
            Db.Close();
            Db.Dispose();
            return TheAttribute;
        }

        /// <summary>
        /// Inserts an attribute under NewAttribute.ClassId and reports the outcome, with Result
        /// carrying the procedure's code and Message the text chosen for it.
        /// </summary>
        public static ResultData Add(DbAttribute NewAttribute)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            // Required is passed as a bool and Special and Type as the integers held on the
            // object; SqlParameter infers the SQL type from each value.
            SqlParameter[] PA = 
			{
				new SqlParameter("ClassId", NewAttribute.ClassId),
				new SqlParameter("Name", NewAttribute.Name),
				new SqlParameter("Remark", NewAttribute.Remark),
				new SqlParameter("Type", NewAttribute.Type),
				new SqlParameter("Required", NewAttribute.Required),
				new SqlParameter("Special", NewAttribute.Special),
                new SqlParameter("DefaultValue", NewAttribute.DefaultValue),
            };
            int RST = Db.RunProc("ET_ATTRIBUTE_ADD", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            // Codes 0 to 4 mean success, duplicate name, more than one special group, empty name,
            // and a missing or deleted class; any other value falls to the unknown-error text.
            // These numbers belong to ET_ATTRIBUTE_ADD and do not line up with the codes of Edit.
            switch (RST)
            {
                case 0: RD.Message = "添加文件分类分组成功"; break;
                case 1: RD.Message = "文件分类分组名称（" + NewAttribute.Name + "）已存在"; break;
                // The message names the special kind through SpecialName, a property that is not
                // among the parameters sent.
                case 2: RD.Message = "特殊分组（" + NewAttribute.SpecialName + "）不能超过一项"; break;
                case 3: RD.Message = "文件分类分组名称不能为空"; break;
                case 4: RD.Message = "要添加分组的分类不存在或已删除"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Updates an attribute by AttributeId; ClassId is not passed, so this call does not move
        /// an attribute to another class.
        /// </summary>
        public static ResultData Edit(DbAttribute TheAttribute)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("AttributeId", TheAttribute.AttributeId),
				new SqlParameter("Name", TheAttribute.Name),
				new SqlParameter("Remark", TheAttribute.Remark),
				new SqlParameter("Type", TheAttribute.Type),
				new SqlParameter("Required", TheAttribute.Required),
				new SqlParameter("Special", TheAttribute.Special),
                new SqlParameter("DefaultValue", TheAttribute.DefaultValue),
			};
            int RST = Db.RunProc("ET_ATTRIBUTE_EDIT", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            // Here code 2 means an empty name, whereas in Add it means a second special group, so
            // callers must read Result against the method they called.
            switch (RST)
            {
                case 0: RD.Message = "修改文件分类分组成功"; break;
                case 1: RD.Message = "文件分类分组名称（" + TheAttribute.Name + "）已被使用"; break;
                case 2: RD.Message = "文件分类分组名称不能为空"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Deletes by id; code 1 reports a missing or already deleted attribute and code 2 a
        /// special attribute, which cannot be deleted.
        /// </summary>
        public static ResultData Delete(int AttributeId)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("AttributeId", AttributeId)
			};
            int RST = Db.RunProc("ET_ATTRIBUTE_DELETE", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "文件分类分组删除成功"; break;
                case 1: RD.Message = "文件分类分组不存在或已删除"; break;
                case 2: RD.Message = "特殊文件分类分组不能删除"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Fills an SDataSet with the attributes of one class; unlike GetItems, no record count is
        /// stored on the result.
        /// </summary>
        public static SDataSet List(int ClassId)
        {
            SDataSet SDT = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("ClassId", ClassId)
			};
            Db.RunProc("ET_ATTRIBUTE_LIST", PA, ref SDT);
            Db.Close();
            Db.Dispose();
            return SDT;
        }

        /// <summary>
        /// Looks the tag name up within the given AttributeId and returns the integer the procedure
        /// yields, unchanged.
        /// </summary>
        public static int GetTagId(int AttributeId, string Name)
        {
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("AttributeId",AttributeId),
				new SqlParameter("Name", Name)
			};
            int TheId = Db.RunProc("ET_ATTRIBUTE_GETTAGID", PA);
            Db.Close();
            Db.Dispose();
            return TheId;
        }

        /// <summary>
        /// Returns one tag by id, or null when no row comes back; fields are read by position 0 to
        /// 8, ending with AttributeName, so the procedure's column order must match.
        /// </summary>
        public static DbTag GetTag(int TagId)
        {
            DbTag TheItem = new DbTag();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlDataReader SDR;
            SqlParameter[] PA = 
			{
				new SqlParameter("TagId", TagId)
			};
            Db.RunProc("ET_ATTRIBUTE_GETTAG", PA, out SDR);
            if (SDR.Read())
            {
                TheItem.TagId = Base.ToInt(SDR.GetValue(0));
                TheItem.ClassId = Base.ToInt(SDR.GetValue(1));
                TheItem.AttributeId = Base.ToInt(SDR.GetValue(2));
                TheItem.Name = Base.ToString(SDR.GetValue(3));
                TheItem.Near = Base.ToString(SDR.GetValue(4));
                TheItem.Vouch = Base.ToInt(SDR.GetValue(5));
                // First and Last are converted through Base.ToDateTime, and Vouch through
                // Base.ToInt.
                TheItem.First = Base.ToDateTime(SDR.GetValue(6));
                TheItem.Last = Base.ToDateTime(SDR.GetValue(7));
                TheItem.AttributeName = Base.ToString(SDR.GetValue(8));
            }
            else
            {
                TheItem = null;
            }
            Db.Close();
            Db.Dispose();
            return TheItem;
        }

        /// <summary>
        /// Adds a tag under NewTag.AttributeId with its Name, Near and Vouch; codes 0 to 2 mean
        /// success, duplicate tag and empty tag, and other values give the unknown-error text.
        /// </summary>
        public static ResultData AddItem(DbTag NewTag)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("AttributeId", NewTag.AttributeId),
				new SqlParameter("Name", NewTag.Name),
                new SqlParameter("Near", NewTag.Near),
				new SqlParameter("Vouch", NewTag.Vouch),
			};
            int RST = Db.RunProc("ET_ATTRIBUTE_ADDTAG", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "添加文件分类分组标签成功"; break;
                case 1: RD.Message = "文件分类分组标签（" + NewTag.Name + "）已存在"; break;
                case 2: RD.Message = "文件分类分组标签不能为空"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Updates a tag by TagId with its Name, Near and Vouch; AttributeId is not passed, and
        /// code 3 carries the message that a group must be chosen.
        /// </summary>
        public static ResultData EditItem(DbTag TheTag)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("TagId", TheTag.TagId),
				new SqlParameter("Name", TheTag.Name),
                new SqlParameter("Near", TheTag.Near),
				new SqlParameter("Vouch", TheTag.Vouch)
			};
            int RST = Db.RunProc("ET_ATTRIBUTE_EDITTAG", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "修改文件分类分组标签成功"; break;
                case 1: RD.Message = "文件分类分组标签（" + TheTag.Name + "）已存在"; break;
                case 2: RD.Message = "文件分类分组标签不能为空"; break;
                case 3: RD.Message = "文件分类分组必须选择"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Deletes a tag by id; code 1 means the tag is missing or already deleted.
        /// </summary>
        public static ResultData RemoveItem(int TagId)
        {
            ResultData RD = new ResultData();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("TagId", TagId)
			};
            int RST = Db.RunProc("ET_ATTRIBUTE_DELETETAG", PA);
            Db.Close();
            Db.Dispose();
            RD.Result = RST;
            switch (RST)
            {
                case 0: RD.Message = "删除文件分类分组标签成功"; break;
                case 1: RD.Message = "文件分类分组标签不存在或已删除"; break;
                default: RD.Message = "发生未知错误"; break;
            }
            return RD;
        }

        /// <summary>
        /// Lists the tags matching Key under one attribute, sorted by the Order string, with no
        /// paging.
        /// </summary>
        public static SDataSet GetItems(string Key, int AttributeId, string Order)
        {
            SDataSet SourceData = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Key", Key),
                new SqlParameter("AttributeId", AttributeId),
                new SqlParameter("Order", Order)
			};
            int RecordCount = Db.RunProc("ET_ATTRIBUTE_TAGS", PA, ref SourceData);
            Db.Close();
            Db.Dispose();
            // The integer RunProc returned is kept as the total so callers can read it from the
            // data set itself.
            SourceData.RecordCount = RecordCount;
            return SourceData;
        }

        /// <summary>
        /// Paged variant that sends the same three SqlParameters and stores the returned integer as
        /// RecordCount.
        /// </summary>
        public static SDataSet GetItems(string Key, int AttributeId, int PageId, int PageSize, string Order)
        {
            SDataSet SourceData = new SDataSet();
            SqlDb Db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] PA = 
			{
				new SqlParameter("Key", Key),
                new SqlParameter("AttributeId", AttributeId),
                new SqlParameter("Order", Order)
			};
            // PageId and PageSize reach RunProc as separate arguments of its paging overload, not
            // as SqlParameters.
            int RecordCount = Db.RunProc("ET_ATTRIBUTE_TAGS", PageId, PageSize, PA, ref SourceData);
            Db.Close();
            Db.Dispose();
            SourceData.RecordCount = RecordCount;
            return SourceData;
        }
    }
}
