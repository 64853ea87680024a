/*
 * Reads and writes permission entries that tie an owner to a resource, each carrying five yes/no
 * rights plus a lock flag. Each method opens its own SqlDb on Setting.ConnectionString, calls one
 * stored procedure with named parameters, then closes and disposes the connection before
 * returning, so no state is shared between calls. Read methods map a single result row into a
 * DbPopem, or return null when no row comes back. Write methods turn the procedure's integer
 * status into a ResultData with a fixed message, and List hands back the procedure's rows as an
 * SDataSet.
 */
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Web;
using Belsalia.Extand;
using Belsalia.Data;
namespace Belsalia.Component
{
    public class SqlDbPopem
    {
        /// <summary>
        /// Returns only the five rights, not owner or resource details, for a user against one
        /// resource; rights are read from columns 0 to 4 in the order create, write, edit, read,
        /// download.
        /// </summary>
        public static DbPopem Exists(int UserId,int ResourceId,int ResourceType)
        {
            DbPopem thePopem = null;
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlDataReader data;
            SqlParameter[] dataParams = { 
                                            new SqlParameter("UserId",UserId),
                                            new SqlParameter("ResourceId",ResourceId),
                                            new SqlParameter("ResourceType",ResourceType)                                               
                                        };
            // The reader comes back through the out parameter and is read positionally, so the
            // procedure's column order must match the indexes used below.
            db.RunProc("ET_POPEM_EXISTS", dataParams, out data);
            // Only the first row is used; any further rows from the procedure are ignored.
            if (data.Read())
            {
                thePopem = new DbPopem();
                // A right counts as granted for any value above zero, so 1 or 2 gives true while 0
                // or a negative value gives false.
                thePopem.PopemCreate = Base.ToInt(data.GetValue(0)) > 0;
                thePopem.PopemWrite = Base.ToInt(data.GetValue(1)) > 0;
                thePopem.PopemEdit = Base.ToInt(data.GetValue(2)) > 0;
                thePopem.PopemRead = Base.ToInt(data.GetValue(3)) > 0;
                thePopem.PopemDownload = Base.ToInt(data.GetValue(4)) > 0;
                data.Close();
            }
            else
            {
                thePopem = null;
            }
            // The connection is closed after the reader has been consumed, since the reader
            // depends on it.
            db.Close();  db.Dispose();
            return thePopem;
        }
        /// <summary>
        /// Looks up the permission entry that applies to a user within a storage and folder,
        /// returning the full twelve-column record, or null when the procedure yields no row.
        /// </summary>
        public static DbPopem Detail(int UserId,int StorageId,int FolderId)
        {
            DbPopem thePopem = null;
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlDataReader data;
            SqlParameter[] dataParams = { 
                                            new SqlParameter("UserId",UserId),
                                            new SqlParameter("StorageId",StorageId),
                                            new SqlParameter("FolderId",FolderId)                                               
                                        };
            db.RunProc("ET_POPEM_GETUSER", dataParams, out data);
            if (data.Read())
            {
                thePopem = new DbPopem();
                // Columns 0 to 5 hold owner id, owner type, owner name, resource id, resource type
                // and resource name; columns 6 to 10 are the rights and column 11 is the lock.
                thePopem.OwnerId = Base.ToInt(data.GetValue(0));
                thePopem.OwnerType = Base.ToInt(data.GetValue(1));
                thePopem.OwnerName = Base.ToString(data.GetValue(2));
                thePopem.ResourceId = Base.ToInt(data.GetValue(3));
                thePopem.ResourceType = Base.ToInt(data.GetValue(4));
                thePopem.ResourceName = Base.ToString(data.GetValue(5));
                thePopem.PopemCreate = Base.ToInt(data.GetValue(6))>0;
                thePopem.PopemWrite = Base.ToInt(data.GetValue(7))>0;
                thePopem.PopemEdit = Base.ToInt(data.GetValue(8))>0;
                thePopem.PopemRead = Base.ToInt(data.GetValue(9))>0;
                thePopem.PopemDownload = Base.ToInt(data.GetValue(10))>0;
                // Lock is tested with equality to 1 rather than greater than zero, so a stored 2
                // sets a right flag to true but leaves Lock false.
                thePopem.Lock = Base.ToInt(data.GetValue(11))==1;
                data.Close();
            }
            else
            {
                thePopem = null;
            }
            db.Close();  db.Dispose();
            return thePopem;
        }
        /// <summary>
        /// Fetches one entry by its owner and resource keys; it reads the same twelve-column layout
        /// as the user-based overload, so both fill DbPopem identically.
        /// </summary>
        public static DbPopem Detail(int OwnerId, int OwnerType, int ResourceId, int ResourceType)
        {
            DbPopem thePopem = null;
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlDataReader data;
            SqlParameter[] dataParams = { 
                                            new SqlParameter("OwnerId",OwnerId),
                                            new SqlParameter("OwnerType",OwnerType),
                                            new SqlParameter("ResourceId",ResourceId),
                                            new SqlParameter("ResourceType",ResourceType)                                            
                                        };
            db.RunProc("ET_POPEM_GET", dataParams, out data);
            if (data.Read())
            {
                thePopem = new DbPopem();
                thePopem.OwnerId = Base.ToInt(data.GetValue(0));
                thePopem.OwnerType = Base.ToInt(data.GetValue(1));
                thePopem.OwnerName = Base.ToString(data.GetValue(2));
                thePopem.ResourceId = Base.ToInt(data.GetValue(3));
                thePopem.ResourceType = Base.ToInt(data.GetValue(4));
                thePopem.ResourceName = Base.ToString(data.GetValue(5));
                thePopem.PopemCreate = Base.ToInt(data.GetValue(6))>0;
                thePopem.PopemWrite = Base.ToInt(data.GetValue(7))>0;
                thePopem.PopemEdit = Base.ToInt(data.GetValue(8)) > 0;
                thePopem.PopemRead = Base.ToInt(data.GetValue(9)) > 0;
                thePopem.PopemDownload = Base.ToInt(data.GetValue(10)) > 0;
                thePopem.Lock = Base.ToInt(data.GetValue(11)) == 1;
                data.Close();
            }
            else
            {
                thePopem = null;
            }
            db.Close();  db.Dispose();
            return thePopem;

        }


        /// <summary>
        /// Writes one entry including the lock; each boolean is sent as 1 or 0, matching the
        /// greater-than-zero and equals-one tests the read methods apply.
        /// </summary>
        public static ResultData Append(DbPopem ThePopem)
        {
            ResultData resultData = new ResultData();
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] dataparams = { 
                                            new SqlParameter("OwnerId",ThePopem.OwnerId),
                                            new SqlParameter("OwnerType",ThePopem.OwnerType),
                                            new SqlParameter("ResourceId",ThePopem.ResourceId),
                                            new SqlParameter("ResourceType",ThePopem.ResourceType),
                                            new SqlParameter("PopemCreate",ThePopem.PopemCreate?1:0),
                                            new SqlParameter("PopemWrite",ThePopem.PopemWrite?1:0),
                                            new SqlParameter("PopemEdit",ThePopem.PopemEdit?1:0),
                                            new SqlParameter("PopemRead",ThePopem.PopemRead?1:0),
                                            new SqlParameter("PopemDownload",ThePopem.PopemDownload?1:0),
                                            new SqlParameter("Lock",ThePopem.Lock?1:0)
                                        };
            // The integer RunProc returns is kept as Result so callers can branch on the code as
            // well as show the message.
            int result = db.RunProc("ET_POPEM_SET", dataparams);
            db.Close(); db.Dispose();
            resultData.Result = result;
            // Code 0 reports success, 1 that the owner no longer exists, 2 that the resource no
            // longer exists; any other value, for example -1, falls to the unknown-error message.
            switch (result)
            {
                case 0:
                    resultData.Message = "设置资源权限成功";
                    break;
                case 1:
                    resultData.Message = "权限用户对象不存在或已删除";
                    break;
                case 2:
                    resultData.Message = "资源不存在或已删除";
                    break;
                default:
                    resultData.Message = "发生未知错误";
                    break;
            }
            return resultData;
        }
        /// <summary>
        /// Deletes the entry identified by owner and resource keys, using the same four keys as the
        /// owner-based Detail lookup.
        /// </summary>
        public static ResultData Remove(int OwnerId, int OwnerType, int ResourceId, int ResourceType)
        {
            ResultData resultData = new ResultData();
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] dataparams = { 
                                            new SqlParameter("OwnerId",OwnerId),
                                            new SqlParameter("OwnerType",OwnerType),
                                            new SqlParameter("ResourceId",ResourceId),
                                            new SqlParameter("ResourceType",ResourceType)                                           
                                        };
            int result = db.RunProc("ET_POPEM_REMOVE", dataparams);
            db.Close(); db.Dispose();
            resultData.Result = result;
            // Code 0 reports removal, 1 that the entry was not found or already removed, and
            // anything else the unknown-error message.
            switch (result)
            {
                case 0:
                    resultData.Message = "移除资源权限项目成功";
                    break;
                case 1:
                    resultData.Message = "资源权限项目不存在或已删除";
                    break;
                default:
                    resultData.Message = "发生未知错误";
                    break;
            }
            return resultData;
        }

        /// <summary>
        /// Like Append but calls a different procedure and sends no Lock parameter, so the lock
        /// value on ThePopem is not passed.
        /// </summary>
        public static ResultData AppendSub(DbPopem ThePopem)
        {
            ResultData resultData = new ResultData();
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] dataparams = { 
                                            new SqlParameter("OwnerId",ThePopem.OwnerId),
                                            new SqlParameter("OwnerType",ThePopem.OwnerType),
                                            new SqlParameter("ResourceId",ThePopem.ResourceId),
                                            new SqlParameter("ResourceType",ThePopem.ResourceType),
                                            new SqlParameter("PopemCreate",ThePopem.PopemCreate?1:0),
                                            new SqlParameter("PopemWrite",ThePopem.PopemWrite?1:0),
                                            new SqlParameter("PopemEdit",ThePopem.PopemEdit?1:0),
                                            new SqlParameter("PopemRead",ThePopem.PopemRead?1:0),
                                            new SqlParameter("PopemDownload",ThePopem.PopemDownload?1:0)
                                        };
            int result = db.RunProc("ET_POPEM_SETSUB", dataparams);
            db.Close(); db.Dispose();
            resultData.Result = result;
            // Only code 0 has its own message here; a 1 or 2, which Append would describe
            // specifically, is reported as an unknown error.
            switch (result)
            {
                case 0:
                    resultData.Message = "设置权限成功";
                    break;
                default:
                    resultData.Message = "发生未知错误";
                    break;
            }
            return resultData;
        }
        /// <summary>
        /// Counterpart of AppendSub, taking the same four keys as Remove but calling a separate
        /// procedure.
        /// </summary>
        public static ResultData RemoveSub(int OwnerId, int OwnerType, int ResourceId, int ResourceType)
        {
            ResultData resultData = new ResultData();
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] dataparams = { 
                                            new SqlParameter("OwnerId",OwnerId),
                                            new SqlParameter("OwnerType",OwnerType),
                                            new SqlParameter("ResourceId",ResourceId),
                                            new SqlParameter("ResourceType",ResourceType)                                           
                                        };
            int result = db.RunProc("ET_POPEM_REMOVESUB", dataparams);
            db.Close(); db.Dispose();
            resultData.Result = result;
            // Unlike Remove, a missing entry has no dedicated message; every nonzero code becomes
            // the unknown-error message.
            switch (result)
            {
                case 0:
                    resultData.Message = "移除资源权限项目成功";
                    break;
                default:
                    resultData.Message = "发生未知错误";
                    break;
            }
            return resultData;
        }


        /// <summary>
        /// Returns all permission rows for one resource; the set is filled through the ref overload
        /// of RunProc and returned without any mapping into DbPopem.
        /// </summary>
        public static SDataSet List(int ResourceId, int ResourceType)
        {
            SDataSet data = new SDataSet();
            SqlDb db = new SqlDb(Setting.ConnectionString);
            SqlParameter[] dataParams = {
                                            new SqlParameter("ResourceId",ResourceId),
                                            new SqlParameter("ResourceType",ResourceType)
                                        };
            db.RunProc("ET_POPEM_LIST", dataParams, ref data);

            // The connection is closed only after the data set has been filled, so callers receive
            // rows that no longer need it.
            db.Close(); db.Dispose();
            return data;
        }

    }
}
