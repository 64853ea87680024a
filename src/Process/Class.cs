/*
 * Builds HTML for the attribute sections of a class's post, detail and edit pages, and runs the
 * admin actions for a class's file extensions, its attribute groups and their tags. The three page
 * builders share one pattern. Each loads a header/item/footer repeater from a per-class template
 * and fills one item per attribute by replacing R[...] placeholders. The edit and detail builders
 * first group a file's stored tags by attribute. Every Do* action first checks VerityId through
 * Common.GetVerityId, then calls the SqlDb* layer, builds a ResultData message and logs only the
 * operations that returned 0.
 */
using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Belsalia;
using Belsalia.Data;
using Belsalia.Handler;
using Belsalia.Component;
using Belsalia.Extand;
namespace Process
{
 /// <summary>
 /// 栏目管理
 /// 分类管理
 /// </summary>
 public class Class
 {
  #region 【前台】
  /// <summary>
  /// 取得文档录入参数
  /// </summary>
  public static string GetInputAttributes(int ClassId,string ClassName,bool NoSpecial)
  {
   // Lists the attributes defined for ClassId and renders one input row per attribute, prefilled
   // with each attribute's DefaultValue; the rows are wrapped in the header and footer of the
   // PostAttributes.htm repeater.
   SDataSet DataSet=SqlDbAttribute.List(ClassId);
   System.Text.StringBuilder HtmlBuilder=new System.Text.StringBuilder(); // 输出字符串
   // Each class has its own template folder named after ClassName, so a class with no
   // PostAttributes.htm there has no template to load.
   string TemplateFile=Current.PhysicalPath+"Template\\" + ClassName + "\\PostAttributes.htm";
   // The repeater is fetched through WebCache, passing a time one hour ahead, so template edits
   // may not show until that entry is replaced.
   TemplateRepeater Repeater=WebCache.GetTemplateRepeater(TemplateFile,DateTime.Now.AddHours(1)); // 从模板加载重复器
   // 显示重复器头部
   HtmlBuilder.Append(Repeater.Header.ToString());
   for(int i=0;i<DataSet.RowCount;i++)
   {
    // 判断是否特殊属性
    if(DataSet.GetInt(i,"Special")>0 && NoSpecial)
    {
     // Attributes with Special above zero are dropped only when the caller asks for NoSpecial;
     // otherwise every attribute is rendered.
     continue;
    }
    // 获取标签
    System.Text.StringBuilder ItemBuilder=new System.Text.StringBuilder(Repeater.Item.ToString());
    // The attribute's tags, sorted by name, become the option list for select and checkbox
    // controls; text and textarea controls ignore them.
    SDataSet TagItems=SqlDbAttribute.GetItems(null,DataSet.GetInt(i,"AttributeId"),"Name Asc");
    string[] Tags=new string[TagItems.RowCount];
    for(int p=0;p<TagItems.RowCount;p++)
    {
     Tags[p]=TagItems.GetString(p,"Name");
    }
    // 获取元素代码
    string ElementHtml;
    // Type picks the control: 2 gives a select, 3 gives checkboxes, 4 gives a 5 by 38 textarea,
    // and any other value, including 0 or unknown codes, falls back to a text box.
    switch(DataSet.GetInt(i,"Type"))
    {
     case 2:
      ElementHtml=Partial.Control.Select("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"select",(DataSet.GetInt(i,"Required")==1),1,false,DataSet.GetString(i,"DefaultValue"),Tags);break;
     case 3:
      ElementHtml=Partial.Control.Checkbox("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"checkbox",(DataSet.GetInt(i,"Required")==1),Belsalia.Base.GetStrings(DataSet.GetString(i,"DefaultValue")),Tags);break;
     case 4:
      ElementHtml=Partial.Control.Textarea("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"textarea",5,38,(DataSet.GetInt(i,"Required")==1),DataSet.GetString(i,"DefaultValue"));break;
     default:
      ElementHtml=Partial.Control.Text("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"text",0,(DataSet.GetInt(i,"Required")==1),DataSet.GetString(i,"DefaultValue"));break;
    }
    // The field name and row id share the form "Attribute" plus the id, so attribute 12 becomes
    // "Attribute12"; the hint span below reuses it as "Attribute12Hint".
    ItemBuilder.Replace("R[Id]","Attribute" + DataSet.GetInt(i,"AttributeId"));
    ItemBuilder.Replace("R[Name]",System.Web.HttpUtility.HtmlEncode(DataSet.GetString(i,"Name")) + "：");
    // Only a Required value of exactly 1 counts as required, here and in the control calls; any
    // other number is optional.
    ItemBuilder.Replace("R[Required]",(DataSet.GetInt(i,"Required")==1?"*":"&nbsp;"));
    ItemBuilder.Replace("R[Element]",ElementHtml);
    // 显示提示信息
    if(!Base.IsNull(DataSet.GetString(i,"Remark")))
    {
     // A non-empty Remark always wins as the hint text and is HTML-encoded before insertion.
     ItemBuilder.Replace("R[Hint]","<li><span id=\"Attribute" + DataSet.GetInt(i,"AttributeId") + "Hint\" class=\"hint\">" + System.Web.HttpUtility.HtmlEncode(DataSet.GetString(i,"Remark")) + "</span></li>");
    }
    else
    {
     if(DataSet.GetInt(i,"Required")==1)
     {
      // With no remark, a required attribute still gets a hint span whose text ends with the
      // "cannot be empty" suffix.
      ItemBuilder.Replace("R[Hint]","<li><span id=\"Attribute" + DataSet.GetInt(i,"AttributeId") + "Hint\" class=\"hint\">" + DataSet.GetString(i,"Remark") + "不能为空</span></li>");
     }
     else
     {
      // Optional attributes without a remark get an empty hint, so the placeholder does not leak
      // into the page.
      ItemBuilder.Replace("R[Hint]","");
     }
    }
    // 显示重复器体
    HtmlBuilder.Append(ItemBuilder.ToString());
   }
   // 显示重复器尾部
   HtmlBuilder.Append(Repeater.Footer.ToString());
   
   // Returns header plus rows plus footer; with no attributes, or all skipped, only the header and
   // footer remain.
   return HtmlBuilder.ToString();
  }
  /// <summary>
  /// 取得详细信息属性
  /// </summary>
  public static string GetDetailAttributes(int FileId,int ClassId,string ClassName)
  {
   // Builds read-only rows for the tags stored on FileId. It does not use the class's attribute
   // list, so attributes with no tags on this file produce no row.
   SDataSet TagDataSet=SqlDbFile.GetTags(FileId);
   SHashTable TagHashTable=new SHashTable();
   for(int i=0;i<TagDataSet.RowCount;i++)
   {
    // The grouping key joins id and name as "id_name", so rows (5, Color, Red) and (5, Color,
    // Blue) both map to "5_Color".
    if(TagHashTable.ContainsKey(TagDataSet.GetString(i,"AttributeId") + "_" + TagDataSet.GetString(i,"AttributeName")))
    {
     // A repeated key appends with a comma, so the example above ends as "Red,Blue".
     TagHashTable[TagDataSet.GetString(i,"AttributeId") + "_" + TagDataSet.GetString(i,"AttributeName")]=TagHashTable[TagDataSet.GetString(i,"AttributeId") + "_" + TagDataSet.GetString(i,"AttributeName")] + "," + TagDataSet.GetString(i,"TagName");
    }
    else
    {
     TagHashTable.Add(TagDataSet.GetString(i,"AttributeId") + "_" + TagDataSet.GetString(i,"AttributeName"),TagDataSet.GetString(i,"TagName"));
    }
   }
   System.Text.StringBuilder HtmlBuilder=new System.Text.StringBuilder(); // 输出字符串
   string TemplateFile=Current.PhysicalPath+"Template\\" + ClassName + "\\DetailAttributes.htm";
   TemplateRepeater Repeater=WebCache.GetTemplateRepeater(TemplateFile,DateTime.Now.AddHours(1)); // 从模板加载重复器

   HtmlBuilder.Append(Repeater.Header.ToString());
   // One row is emitted per distinct key, in whatever order SHashTable yields its keys.
   foreach(string Id in TagHashTable.Keys)
   {
    // Splitting with a limit of 2 cuts only at the first underscore, so an attribute name that
    // itself contains underscores stays whole in Attributes[1].
    string[] Attributes=Id.Split(new char[]{'_'},2);
    System.Text.StringBuilder ItemBuilder=new System.Text.StringBuilder(Repeater.Item.ToString());
    ItemBuilder.Replace("R[Id]","Attribute" + (Attributes.Length>0?Attributes[0]:""));
    ItemBuilder.Replace("R[Name]",System.Web.HttpUtility.HtmlEncode(Attributes.Length>1?Attributes[1]:"") + "：");
    ItemBuilder.Replace("R[Required]","&nbsp;");
    // The joined tag list is shown as encoded text rather than as a control; only Id, Name,
    // Required and Element are filled in this template.
    ItemBuilder.Replace("R[Element]",System.Web.HttpUtility.HtmlEncode(TagHashTable.GetString(Id)));
    HtmlBuilder.Append(ItemBuilder.ToString());
   }
   HtmlBuilder.Append(Repeater.Footer.ToString());

   return HtmlBuilder.ToString();
  }
  /// <summary>
  /// 取得修改属性
  /// </summary>
  public static string GetEditAttributes(int FileId,int ClassId,string ClassName,bool NoSpecial)
  {
   // Renders the same rows as GetInputAttributes, using EditAttributes.htm. Each control is
   // prefilled with the tags already stored on FileId instead of the attribute's DefaultValue.
   SDataSet TagDataSet=SqlDbFile.GetTags(FileId);
   SHashTable TagHashTable=new SHashTable();
   for(int i=0;i<TagDataSet.RowCount;i++)
   {
    // Here the key is the attribute id alone, because it only has to match DataSet's AttributeId
    // string in the lookups below.
    if(TagHashTable.ContainsKey(TagDataSet.GetString(i,"AttributeId")))
    {
     TagHashTable[TagDataSet.GetString(i,"AttributeId")]=TagHashTable[TagDataSet.GetString(i,"AttributeId")] + "," + TagDataSet.GetString(i,"TagName");
    }
    else
    {
     TagHashTable.Add(TagDataSet.GetString(i,"AttributeId"),TagDataSet.GetString(i,"TagName"));
    }
   }
   
   // Attributes still come from the class definition, so an attribute with no stored tags is
   // rendered too, prefilled from whatever TagHashTable returns for a missing key.
   SDataSet DataSet=SqlDbAttribute.List(ClassId);
   System.Text.StringBuilder HtmlBuilder=new System.Text.StringBuilder(); // 输出字符串
   string TemplateFile=Current.PhysicalPath+"Template\\" + ClassName + "\\EditAttributes.htm";
   TemplateRepeater Repeater=WebCache.GetTemplateRepeater(TemplateFile,DateTime.Now.AddHours(1)); // 从模板加载重复器
   // 显示重复器头部
   HtmlBuilder.Append(Repeater.Header.ToString());
   for(int i=0;i<DataSet.RowCount;i++)
   {
    // 判断是否特殊属性
    if(DataSet.GetInt(i,"Special")>0 && NoSpecial)
    {
     continue;
    }
    // 获取标签
    System.Text.StringBuilder ItemBuilder=new System.Text.StringBuilder(Repeater.Item.ToString());
    SDataSet TagItems=SqlDbAttribute.GetItems(null,DataSet.GetInt(i,"AttributeId"),"Name Asc");
    string[] Tags=new string[TagItems.RowCount];
    for(int p=0;p<TagItems.RowCount;p++)
    {
     Tags[p]=TagItems.GetString(p,"Name");
    }
    string ElementHtml;
    // This switch matches the one in GetInputAttributes except for the prefill source, so a change
    // to control types must be made in both places.
    switch(DataSet.GetInt(i,"Type"))
    {
     case 2:
      ElementHtml=Partial.Control.Select("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"select",(DataSet.GetInt(i,"Required")==1),1,false,TagHashTable.GetString(DataSet.GetString(i,"AttributeId")),Tags);break;
     case 3:
      // For checkboxes, the comma-joined stored tags are turned back into an array with
      // Base.GetStrings, so each stored tag can be matched against the options.
      ElementHtml=Partial.Control.Checkbox("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"checkbox",(DataSet.GetInt(i,"Required")==1),Belsalia.Base.GetStrings(TagHashTable.GetString(DataSet.GetString(i,"AttributeId"))),Tags);break;
     case 4:
      ElementHtml=Partial.Control.Textarea("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"textarea",5,38,(DataSet.GetInt(i,"Required")==1),TagHashTable.GetString(DataSet.GetString(i,"AttributeId")));break;
     default:
      ElementHtml=Partial.Control.Text("Attribute" + DataSet.GetInt(i,"AttributeId"),DataSet.GetString(i,"Name"),"text",0,(DataSet.GetInt(i,"Required")==1),TagHashTable.GetString(DataSet.GetString(i,"AttributeId")));break;
    }
    ItemBuilder.Replace("R[Id]","Attribute" + DataSet.GetInt(i,"AttributeId"));
    ItemBuilder.Replace("R[Name]",System.Web.HttpUtility.HtmlEncode(DataSet.GetString(i,"Name")) + "：");
    ItemBuilder.Replace("R[Required]",DataSet.GetInt(i,"Required")==1?"*":"&nbsp;");
    ItemBuilder.Replace("R[Element]",ElementHtml);
    // 显示提示信息
    if(!Base.IsNull(DataSet.GetString(i,"Remark")))
    {
     ItemBuilder.Replace("R[Hint]","<li><span id=\"Attribute" + DataSet.GetInt(i,"AttributeId") + "Hint\" class=\"hint\">" + System.Web.HttpUtility.HtmlEncode(DataSet.GetString(i,"Remark")) + "</span></li>");
    }
    else
    {
     if(DataSet.GetInt(i,"Required")==1)
     {
      ItemBuilder.Replace("R[Hint]","<li><span id=\"Attribute" + DataSet.GetInt(i,"AttributeId") + "Hint\" class=\"hint\">" + DataSet.GetString(i,"Remark") + "不能为空</span></li>");
     }
     else
     {
      ItemBuilder.Replace("R[Hint]","");
     }
    }
    // 显示重复器体
    HtmlBuilder.Append(ItemBuilder.ToString());
   }
   // 显示重复器尾部
   HtmlBuilder.Append(Repeater.Footer.ToString());
   
   return HtmlBuilder.ToString();
  }
  #endregion
  /// <summary>
  /// 执行新增扩展名
  /// 如果成功,则返回0
  /// </summary>
  public static ResultData DoAddExtensions(int ClassId,string Name,string Extensions,string VerityId)
  {
   // Adds each extension from the Extensions list to ClassId under the shared Name. Per-extension
   // outcomes are only appended to Message; the loop never sets Result.
   ResultData ResultData=new ResultData();
   // A failed VerityId check returns Result 3 before any database work.
   if(Common.GetVerityId(VerityId))
   {
    if(!Base.IsNull(Extensions))
    {
     // Base.GetStrings turns the input into an array; empty entries are skipped one by one, so
     // stray separators are harmless.
     string[] ExtensionArray=Base.GetStrings(Extensions);
     foreach(string Extension in ExtensionArray)
     {
      if(!Base.IsNull(Extension))
      {
       DbExtension ExtensionData=new DbExtension();
       
       ExtensionData.ClassId=ClassId;
       ExtensionData.Name=Name;
       ExtensionData.Extension=Extension;
   
       // Each extension is inserted on its own, so one failure does not stop the rest of the list.
       ResultData ExecuteResultData=SqlDbClass.AddItem(ClassId,ExtensionData);
       // AddItem codes map as follows: 0 added, 1 already exists, 3 class missing or deleted,
       // anything else a generic failure. Each extension is HTML-encoded before it goes into
       // Message.
       switch(ExecuteResultData.Result)
       {
        case 0:
         ResultData.Message=ResultData.Message + "添加扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）成功<br />";
         break;
        case 1:
         ResultData.Message=ResultData.Message + "扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）已经存在<br />";
         break;
        case 3:
         ResultData.Message=ResultData.Message + "要添加扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）的分类不存在或已删除<br />";
         break;
        default:
         ResultData.Message=ResultData.Message + "添加扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）失败<br />";
         break;
       }
       // Only successful inserts are logged, under the ClassManage log type with the current
       // ticket's user and address.
       if(ExecuteResultData.Result==0)
       {
        Log.Append(Extension,"添加扩展名（" + Extension + "）",User.GetTicket(true).UserId,Current.UserAddress,ClassId,(int)Log.Type.ClassManage,(int)Log.Act.Edit);
       }
      }
     }
    }
    else
    {
     // Result 2 marks empty input; Result 3 marks a failed verification.
     ResultData.Result=2;
     ResultData.Message="没有输入要新增的文件类型后缀名";
    }
   }
   else
   {
    ResultData.Result=3;
    ResultData.Message="非正常意外操作";
   }

   return ResultData;
  }
  /// <summary>
  /// 执行删除扩展名
  /// 如果成功,则返回0
  /// </summary>
  public static ResultData DoRemoveExtensions(
   int ClassId,
   string Extensions,
   string VerityId
   )
  {
   // Removes each listed extension from ClassId. It follows the same pattern as DoAddExtensions,
   // with Result set only for empty input (2) or failed verification (3).
   ResultData ResultData=new ResultData();
   if(Common.GetVerityId(VerityId))
   {
    if(!Base.IsNull(Extensions))
    {
     string[] ExtensionArray=Base.GetStrings(Extensions);
     foreach(string Extension in ExtensionArray)
     {
      if(!Base.IsNull(Extension))
      {
       // RemoveItem code 1 means the extension was not found; any code other than 0 or 1 is
       // reported as a generic failure.
       ResultData ExecuteResultData=SqlDbClass.RemoveItem(ClassId,Extension);
       switch(ExecuteResultData.Result)
       {
        case 0:
         ResultData.Message=ResultData.Message + "删除扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）成功<br />";
         break;
        case 1:
         ResultData.Message=ResultData.Message + "扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）不存在或已删除<br />";
         break;
        default:
         ResultData.Message=ResultData.Message + "删除扩展名（" + System.Web.HttpUtility.HtmlEncode(Extension) + "）失败<br />";
         break;
       }
       // Removals are logged with the Edit act, not Delete, as are the additions above.
       if(ExecuteResultData.Result==0)
       {
        Log.Append(Extension,"删除扩展名（" + Extension + "）",User.GetTicket(true).UserId,Current.UserAddress,ClassId,(int)Log.Type.ClassManage,(int)Log.Act.Edit);
       }
      }
     }
    }
    else
    {
     ResultData.Result=2;
     ResultData.Message="没有选择要删除的文件类型";
    }
   }
   else
   {
    ResultData.Result=3;
    ResultData.Message="非正常意外操作";
   }

   return ResultData;
  }
  #region 【属性】
  /// <summary>
  /// 执行新增属性分类
  /// </summary>
  public static ResultData DoAddAttribute(int ClassId,string Name,string Remark,int Type,bool Required,string DefaultValue,string VerityId)
  {
   // Creates an attribute group for ClassId. When verification passes, the ResultData returned by
   // SqlDbAttribute.Add replaces the local one.
   ResultData Result=new ResultData();
   if(Common.GetVerityId(VerityId))
   {
    DbAttribute Attribute=new DbAttribute();
    Attribute.ClassId=ClassId;
    Attribute.Name=Name;
    Attribute.Remark=Remark;
    Attribute.Type=Type;
    Attribute.Required=Required;
    // New attributes are always created with Special 0; nothing in this method sets it otherwise.
    Attribute.Special=0;
    Attribute.DefaultValue=DefaultValue;

    Result=Belsalia.Component.SqlDbAttribute.Add(Attribute);

    if(Result.Result==0)
    {
     Result.Message="新增标签分类（" + Attribute.Name + "）成功";
     // The log entry's object id comes from a second lookup of the new attribute by Name, not from
     // Add's result.
     Log.Append(Attribute.Name,"新增标签分类（" + Attribute.Name + "）",User.GetTicket(true).UserId,Current.UserAddress,SqlDbAttribute.GetId(Name),(int)Log.Type.Attribute,(int)Log.Act.Add);
    }
   }
   else
   {
    // Unlike DoEditAttribute and DoDeleteAttribute, a failed verification here yields 3, not 4.
    Result.Result=3;
    Result.Message="非正常意外操作";
   }

   return Result;
  }
  /// <summary>
  /// 执行修改属性分类
  /// 如果成功则返回0
  /// 如果要修改的属性分类不存在,则返回3
  /// </summary>
  public static ResultData DoEditAttribute(int AttributeId,string Name,string Remark,int Type,bool Required,string DefaultValue,string VerityId)
  {
   // Loads the attribute, overwrites the five editable fields and saves it; ClassId and Special
   // keep their stored values.
   ResultData Result=new ResultData();
   if(Common.GetVerityId(VerityId))
   {
    // A null Detail result is reported as 3 before any write is attempted.
    DbAttribute Attribute=SqlDbAttribute.Detail(AttributeId);
    if(Attribute==null)
    {
     Result.Result=3;
     Result.Message="您要修改的标签分类不存在或已删除";
    }
    else
    {
     Attribute.Name=Name;
     Attribute.Remark=Remark;
     Attribute.Type=Type;
     Attribute.Required=Required;
     Attribute.DefaultValue=DefaultValue;
     
     Result=Belsalia.Component.SqlDbAttribute.Edit(Attribute);
     if(Result.Result==0)
     {
      Result.Message="修改标签分类（" + Name + "）信息成功";
      Log.Append(Name,"修改标签分类（" + Name + "）信息",User.GetTicket(true).UserId,Current.UserAddress,AttributeId,(int)Log.Type.Attribute,(int)Log.Act.Edit);
     }
    }
   }
   else
   {
    // 4 is used here for failed verification because 3 already means a missing attribute.
    Result.Result=4;
    Result.Message="非正常意外操作";
   }

   return Result;
  }
  /// <summary>
  /// 执行删除属性分类
  /// </summary>
  public static ResultData DoDeleteAttribute(int AttributeId,string VerityId)
  {
   // Verification is checked first, with an early return of 4, so nothing is read or deleted
   // without it.
   ResultData Result=new ResultData();
   if(!Common.GetVerityId(VerityId))
   {
    Result.Result=4;
    Result.Message="非正常意外操作";
    return Result;
   }
   // The attribute is loaded before deletion so its Name is still available for the message and
   // the log entry afterwards.
   DbAttribute Attribute=SqlDbAttribute.Detail(AttributeId);
   if(Attribute==null)
   {
    Result.Result=3;
    Result.Message="您要删除的标签分类不存在或已删除";
   }
   else
   {
    // Delete's ResultData is returned as is when it is non-zero; only a 0 gets a success message
    // and a log entry.
    Result=SqlDbAttribute.Delete(AttributeId);
    if(Result.Result==0)
    {
     Result.Message="删除标签分类（" + Attribute.Name + "）成功";
     Log.Append(Attribute.Name,"删除标签分类（" + Attribute.Name + "）",User.GetTicket(true).UserId,Current.UserAddress,AttributeId,(int)Log.Type.Attribute,(int)Log.Act.Delete);
    }
   }

   return Result;
  }
  /// <summary>
  /// 执行新增属性
  /// 如果成功,则返回0
  /// 如果没有输入属性,则返回2
  /// </summary>
  public static ResultData DoAttributeAddTags(string Tags,int AttributeId,string VerityId)
  {
   // Adds each listed tag under AttributeId, collecting one message line per tag.
   ResultData ResultData=new ResultData();
   if(Common.GetVerityId(VerityId))
   {
    if(!Base.IsNull(Tags))
    {
     string[] TagArray=Base.GetStrings(Tags);
     foreach(string Tag in TagArray)
     {
      if(!Base.IsNull(Tag))
      {
       // Tags whose Base.Length exceeds 16 are rejected with a message and never reach the
       // database.
       if(Base.Length(Tag)>16)
       {
        ResultData.Message=ResultData.Message + "新增标签（" + System.Web.HttpUtility.HtmlEncode(Tag) + "）失败，标签不能超过8个汉字<br />";
       }
       else
       {
        DbTag Item=new DbTag();
        
        Item.AttributeId=AttributeId;
        Item.Name=Tag;
       
        // AddItem code 1 is reported as a duplicate, and any code other than 0 or 1 as a failure.
        ResultData ExecuteResultData=SqlDbAttribute.AddItem(Item);
        switch(ExecuteResultData.Result)
        {
         case 0:
          ResultData.Message=ResultData.Message + "新增标签（" + System.Web.HttpUtility.HtmlEncode(Tag) + "）成功<br />";
          break;
         case 1:
          ResultData.Message=ResultData.Message + "标签（" + System.Web.HttpUtility.HtmlEncode(Tag) + "）已经存在<br />";
          break;
         default:
          ResultData.Message=ResultData.Message + "新增标签（" + System.Web.HttpUtility.HtmlEncode(Tag) + "）失败<br />";
          break;
        }
        if(ExecuteResultData.Result==0)
        {
         // The log entry uses the parent AttributeId, not a tag id.
         Log.Append(Tag,"新增标签（" + Tag + "）",User.GetTicket(true).UserId,Current.UserAddress,Item.AttributeId,(int)Log.Type.Attribute,(int)Log.Act.Edit);
        }
       } 
      }
     }
    }
    else
    {
     ResultData.Result=2;
     ResultData.Message="没有输入要新增的标签";
    }
   }
   else
   {
    ResultData.Result=3;
    ResultData.Message="非正常意外操作";
   }

   return ResultData;
  }
  /// <summary>
  /// 执行修改属性
  /// 如果成功则返回0
  /// 如果要修改的属性不存在,则返回3
  /// </summary>
  public static ResultData DoAttributeEditTag(int TagId,string Name,string Near,int Vouch,string VerityId)
  {
   // Updates a tag's Name, Near and Vouch; the tag's AttributeId is kept and is used for the log
   // entry.
   ResultData ResultData=new ResultData();
   if(Common.GetVerityId(VerityId))
   {
    // A null GetTag result yields 3; failed verification yields 4, as in DoEditAttribute.
    DbTag Item=SqlDbAttribute.GetTag(TagId);
    if(Item==null)
    {
     ResultData.Result=3;
     ResultData.Message="您要修改的标签不存在或已删除";
    }
    else
    {
     Item.Name=Name; 
     Item.Near=Near;
     Item.Vouch=Vouch;

     // EditItem's ResultData replaces the local one, so its code and message pass through unless
     // the edit succeeded.
     ResultData=SqlDbAttribute.EditItem(Item);
     if(ResultData.Result==0)
     {
      ResultData.Message="修改标签（" + Name + "）信息成功";
      Log.Append(Name,"修改标签（" + Name + "）信息",User.GetTicket(true).UserId,Current.UserAddress,Item.AttributeId,(int)Log.Type.Attribute,(int)Log.Act.Edit);
     }
    }
   }
   else
   {
    ResultData.Result=4;
    ResultData.Message="非正常意外操作";
   }

   return ResultData;
  }
  /// <summary>
  /// 执行删除属性标签
  /// 如果成功,则返回0
  /// 如果没有选择属性标签,则返回2
  /// </summary>
  public static ResultData DoAttributeRemoveTags(string Tags,string VerityId)
  {
   // Each entry in Tags is treated as a tag id, not a name. The tag is looked up first so its name
   // and AttributeId can go into the messages and the log.
   ResultData ResultData=new ResultData();
   if(Common.GetVerityId(VerityId))
   {
    if(!Base.IsNull(Tags))
    {
    	string[] TagArray=Base.GetStrings(Tags);
     foreach(string Tag in TagArray)
     {
      // Base.ToInt turns each entry into an id. Entries are not filtered for emptiness here, so
      // each is passed to GetTag.
      int TagId=Base.ToInt(Tag);
      // A tag that cannot be loaded adds a generic "not found" line, without naming the tag, and
      // the loop goes on to the next entry.
      DbTag Item=Belsalia.Component.SqlDbAttribute.GetTag(TagId);
      if(Item==null)
      {
       ResultData.Message=ResultData.Message + "您要删除的标签不存在或已删除<br />";
      }
      else
      {
       // RemoveItem code 1 means the tag disappeared between lookup and delete.
       ResultData ExecuteResultData=Belsalia.Component.SqlDbAttribute.RemoveItem(TagId);
       switch(ExecuteResultData.Result)
       {
        case 0:
         ResultData.Message=ResultData.Message + "删除标签（" + System.Web.HttpUtility.HtmlEncode(Item.Name) + "）成功<br />";
         break;
        case 1:
         ResultData.Message=ResultData.Message + "标签（" + System.Web.HttpUtility.HtmlEncode(Item.Name) + "）不存在或已删除<br />";
         break;
        default:
         ResultData.Message=ResultData.Message + "删除标签（" + System.Web.HttpUtility.HtmlEncode(Item.Name) + "）失败<br />";
         break;
       }
       if(ExecuteResultData.Result==0)
       {
        // Deletions are logged under the parent attribute with the Edit act.
        Log.Append(Item.Name,"删除标签（" + Item.Name + "）",User.GetTicket(true).UserId,Current.UserAddress,Item.AttributeId,(int)Log.Type.Attribute,(int)Log.Act.Edit);
       }
      }
     }
    }
    else
    {
     ResultData.Result=2;
     ResultData.Message="没有选择要删除的标签";
    }
   }
   else
   {
    ResultData.Result=3;
    ResultData.Message="非正常意外操作";
   }

   return ResultData;
  }
  #endregion
 }
}
