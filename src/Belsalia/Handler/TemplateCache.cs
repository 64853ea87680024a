/*
 * Loads template text files through the ASP.NET cache and splits them into named sections for
 * repeater-style and list-style rendering. GetTemplate returns a file's text and caches it behind
 * a 20-character timestamp, rereading the file when its last write time is later than that stamp.
 * SetTemplate writes a file and refreshes its cache entry the same way. The WebTemplate methods
 * scan the text line by line, and marker lines switch which section builder receives the lines
 * that follow. GetTemplateRepeater and GetTemplateDataList chain the two steps, and every cache
 * method relies on HttpContext.Current.
 */
using System;
using System.Collections;
using System.Text;
using System.IO;
using System.Web;

namespace Belsalia.Handler
{
    //定义集合类型模板转换类
	public class TemplateRepeater
	{
		/// <summary>
		/// Each builder holds one section's lines, each followed by Environment.NewLine from
		/// AppendLine; marker lines themselves are never stored.
		/// </summary>
		public StringBuilder Header=new StringBuilder();
		public StringBuilder Alternating=new StringBuilder();
		public StringBuilder Separator=new StringBuilder();
		public StringBuilder Item=new StringBuilder();
		public StringBuilder Footer=new StringBuilder();
	}

    //定义列表类型模板转换类
	public class TemplateDataList
	{
		/// <summary>
		/// Same layout as TemplateRepeater plus Selected, Edit and Page sections, filled by
		/// DataListResolve.
		/// </summary>
		public StringBuilder Header=new StringBuilder();
		public StringBuilder Alternating=new StringBuilder();
		public StringBuilder Separator=new StringBuilder();
		public StringBuilder Selected=new StringBuilder();
		public StringBuilder Edit=new StringBuilder();
		public StringBuilder Item=new StringBuilder();
		public StringBuilder Page=new StringBuilder();
		public StringBuilder Footer=new StringBuilder();
	}

    //模板转换类
	public class WebTemplate
	{
		/// <summary>
		/// A line containing a marker name is consumed and toggles state: it closes that section if
		/// it is open and otherwise opens it, so a marker met inside another section jumps straight
		/// across. Other lines go to the open section. Before any marker they go to Header, and
		/// after a section closes they go to Footer until the next marker. Example: lines a,
		/// ItemTemplate, b, ItemTemplate, c give Header a, Item b, Footer c. Empty Content leaves
		/// every section empty.
		/// </summary>
		public static TemplateRepeater RepeaterResolve(string Content)
		{
			// The text is turned into bytes and read back so that ReadLine can split it on any
			// line-ending style.
			byte[] Bytes=Encoding.Default.GetBytes(Content);
			TemplateState State=TemplateState.HeaderStart;
			TemplateRepeater Repeater=new TemplateRepeater();
			MemoryStream Memory=new MemoryStream(Bytes);
			StreamReader Reader=new StreamReader(Memory,Encoding.Default);
			while(!Reader.EndOfStream)
			{
				string Source=Reader.ReadLine();
				// Markers are tested in this order, so a line containing several marker names
				// counts only for the first one matched.
				if(Source.IndexOf("AlternationTemplate")>=0)
				{
					if(State==TemplateState.AlternationStart)
					{
						State=TemplateState.AlternationEnd;
					}
					else
					{
						State=TemplateState.AlternationStart;
					}
				}
				else if(Source.IndexOf("SeparatorTemplate")>=0)
				{
					if(State==TemplateState.SeparatorStart)
					{
						State=TemplateState.SeparatorEnd;
					}
					else
					{
						State=TemplateState.SeparatorStart;
					}
				}
				else if(Source.IndexOf("ItemTemplate")>=0)
				{
					if(State==TemplateState.ItemStart)
					{
						State=TemplateState.ItemEnd;
					}
					else
					{
						State=TemplateState.ItemStart;
					}
				}
				else
				{
					switch(State)
					{
						case TemplateState.HeaderStart:
							Repeater.Header.AppendLine(Source);
							break;
						case TemplateState.AlternationStart:
							Repeater.Alternating.AppendLine(Source);
							break;
						case TemplateState.SeparatorStart:
							Repeater.Separator.AppendLine(Source);
							break;
						case TemplateState.ItemStart:
							Repeater.Item.AppendLine(Source);
							break;
						// Any state without its own case, which covers every End state, sends the
						// line to Footer.
						default:
							Repeater.Footer.AppendLine(Source);
							break;
					}
				}
			}
			return Repeater;
		}

		/// <summary>
		/// Uses the same toggling scheme as RepeaterResolve with six markers. ItemTemplate is
		/// tested after SelectedTemplate and EditTemplate, and PageTemplate is tested last, which
		/// decides which section a line containing several names opens.
		/// </summary>
		public static TemplateDataList DataListResolve(string Content)
		{
			byte[] Bytes=Encoding.Default.GetBytes(Content);
			TemplateState State=TemplateState.HeaderStart;
			TemplateDataList DataList=new TemplateDataList();
			MemoryStream Memory=new MemoryStream(Bytes);
			StreamReader Reader=new StreamReader(Memory,Encoding.Default);
			while(!Reader.EndOfStream)
			{
				string Source=Reader.ReadLine();
				if(Source.IndexOf("AlternationTemplate")>=0)
				{
					if(State==TemplateState.AlternationStart)
					{
						State=TemplateState.AlternationEnd;
					}
					else
					{
						State=TemplateState.AlternationStart;
					}
				}
				else if(Source.IndexOf("SeparatorTemplate")>=0)
				{
					if(State==TemplateState.SeparatorStart)
					{
						State=TemplateState.SeparatorEnd;
					}
					else
					{
						State=TemplateState.SeparatorStart;
					}
				}
				else if(Source.IndexOf("SelectedTemplate")>=0)
				{
					if(State==TemplateState.SelectedStart)
					{
						State=TemplateState.SelectedEnd;
					}
					else
					{
						State=TemplateState.SelectedStart;
					}
				}
				else if(Source.IndexOf("EditTemplate")>=0)
				{
					if(State==TemplateState.EditStart)
					{
						State=TemplateState.EditEnd;
					}
					else
					{
						State=TemplateState.EditStart;
					}
				}
				else if(Source.IndexOf("ItemTemplate")>=0)
				{
					if(State==TemplateState.ItemStart)
					{
						State=TemplateState.ItemEnd;
					}
					else
					{
						State=TemplateState.ItemStart;
					}
				}
				else if(Source.IndexOf("PageTemplate")>=0)
				{
					if(State==TemplateState.PageStart)
					{
						State=TemplateState.PageEnd;
					}
					else
					{
						State=TemplateState.PageStart;
					}
				}
				else
				{
					switch(State)
					{
						case TemplateState.HeaderStart:
							DataList.Header.AppendLine(Source);
							break;
						case TemplateState.AlternationStart:
							DataList.Alternating.AppendLine(Source);
							break;
						case TemplateState.SeparatorStart:
							DataList.Separator.AppendLine(Source);
							break;
						case TemplateState.SelectedStart:
							DataList.Selected.AppendLine(Source);
							break;
						case TemplateState.EditStart:
							DataList.Edit.AppendLine(Source);
							break;
						case TemplateState.ItemStart:
							DataList.Item.AppendLine(Source);
							break;
						case TemplateState.PageStart:
							DataList.Page.AppendLine(Source);
							break;
						default:
							DataList.Footer.AppendLine(Source);
							break;
					}
				}
			}
			return DataList;
		}
	}

    //缓存增加、读取操作类
	public class WebCache
	{
		/// <summary>
		/// Removes every entry in the application cache, including entries not stored by this
		/// class, looking each one up by the string form of its key.
		/// </summary>
		public static void Clear()
		{
			IDictionaryEnumerator Enumerator=HttpContext.Current.Cache.GetEnumerator();
			while(Enumerator.MoveNext())
			{
				HttpContext.Current.Cache.Remove(Enumerator.Key.ToString());
			}
		}

		/// <summary>
		/// Each element is a cache key, that is, a filename as passed to GetTemplate or
		/// SetTemplate; a null array throws.
		/// </summary>
		public static void ClearTemplate(string[] Templates)
		{
			foreach(string Template in Templates)
			{
				HttpContext.Current.Cache.Remove(Template);
			}
		}

		/// <summary>
		/// Does nothing when the file's directory does not exist. Otherwise it overwrites the file
		/// and caches the same text under Filename with the absolute Expiration and no sliding
		/// window.
		/// </summary>
		public static void SetTemplate(string Filename,string Content,DateTime Expiration)
		{
			string Stamp;
			if(Directory.Exists(Path.GetDirectoryName(Path.GetFullPath(Filename))))
			{
				File.WriteAllText(Filename,Content,Encoding.Default);
				// The format gives 19 characters, padded to exactly 20 so GetTemplate can strip
				// the stamp with Substring(20).
				Stamp=DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").PadRight(20,' ');
				if(HasCacheKey(Filename))
				{
					HttpContext.Current.Cache.Insert(Filename,Stamp+Content,null,Expiration,TimeSpan.Zero);
				}
				else
				{
					HttpContext.Current.Cache.Add(Filename,Stamp+Content,null,Expiration,TimeSpan.Zero,System.Web.Caching.CacheItemPriority.Normal,null);
				}
			}
		}

		/// <summary>
		/// Returns the template text without its stamp. It reads the file when the cache has
		/// nothing usable or the file changed after the stamp, and in either case stores the fresh
		/// text back in the cache.
		/// </summary>
		public static string GetTemplate(string Filename,DateTime Expiration)
		{
			if(File.Exists(Filename))
			{
				bool Update=false;
				string Content;
				object Cache=HttpContext.Current.Cache.Get(Filename);
				// A missing entry and an empty one are both treated as a cache miss.
				if(Cache==null || Cache.ToString()=="")
				{
					Content=File.ReadAllText(Filename,Encoding.Default);
					Update=true;
				}
				else
				{
					Content=Cache.ToString();
					// An entry of 20 characters or fewer holds no template text after the stamp,
					// so it is reread; a cached empty template is therefore reread on every call.
					if(Content.Length>20)
					{
						DateTime FileTime=File.GetLastWriteTime(Filename);
						DateTime CacheTime;
						try
						{
							CacheTime=DateTime.Parse(Content.Substring(0,20).Trim());
						}
						catch
						{
							// An unparsable stamp is set one hour before the file time, which
							// makes the comparison below force a reread.
							CacheTime=FileTime.AddHours(-1);
						}
						if(FileTime>CacheTime)
						{
							Content=File.ReadAllText(Filename,Encoding.Default);
							Update=true;
						}
						else
						{
							Content=Content.Substring(20);
						}
					}
					else
					{
						Content=File.ReadAllText(Filename,Encoding.Default);
						Update=true;
					}
				}
				if(Update)
				{
					string Stamp=DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss").PadRight(20,' ');
					// Cache.Add leaves an existing entry unchanged, so an existing key is
					// overwritten through Insert instead, with the same expiration.
					if(HasCacheKey(Filename))
					{
						HttpContext.Current.Cache.Insert(Filename,Stamp+Content,null,Expiration,TimeSpan.Zero);
					}
					else
					{
						HttpContext.Current.Cache.Add(Filename,Stamp+Content,null,Expiration,TimeSpan.Zero,System.Web.Caching.CacheItemPriority.Normal,null);
					}
				}
				return Content;
			}
			// For a missing file the cache is left untouched, and the resolvers then return
			// all-empty sections.
			return string.Empty;
		}

		public static TemplateRepeater GetTemplateRepeater(string Filename,DateTime Expiration)
		{
			// Only the raw text is cached, so the sections are parsed again on every call.
			string Content=GetTemplate(Filename,Expiration);
			return WebTemplate.RepeaterResolve(Content);
		}

		public static TemplateDataList GetTemplateDataList(string Filename,DateTime Expiration)
		{
			string Content=GetTemplate(Filename,Expiration);
			return WebTemplate.DataListResolve(Content);
		}

		/// <summary>
		/// Scans every cache entry and compares each key's string form to Key. Callers use the
		/// result to choose Insert, which overwrites, over Add, which does not.
		/// </summary>
		private static bool HasCacheKey(string Key)
		{
			IDictionaryEnumerator Enumerator=HttpContext.Current.Cache.GetEnumerator();
			while(Enumerator.MoveNext())
			{
				if(Enumerator.Key!=null && Enumerator.Key.ToString()==Key)
				{
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// A Start value means lines are being collected into that section. Any value without its own
	/// case in a resolver's switch routes lines to Footer.
	/// </summary>
	public enum TemplateState
	{
		HeaderStart,
		HeaderEnd,
		AlternationStart,
		AlternationEnd,
		SeparatorStart,
		SeparatorEnd,
		SelectedStart,
		SelectedEnd,
		EditStart,
		EditEnd,
		ItemStart,
		ItemEnd,
		PageStart,
		PageEnd,
		FooterStart,
		FooterEnd
	}
}
