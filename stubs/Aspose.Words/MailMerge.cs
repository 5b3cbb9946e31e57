// Aspose.Words 的替身（stand-in），不是该库本身：以 w:fldSimple 的 MERGEFIELD 做邮件合并。
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Aspose.Words.Reporting
{
	public delegate void MergeFieldEventHandler(object sender, MergeFieldEventArgs e);

	public class MergeFieldEventArgs : EventArgs
	{
		internal MergeFieldEventArgs(string fieldName, int recordIndex, string text)
		{
			this.FieldName = fieldName;
			this.RecordIndex = recordIndex;
			this.Text = text;
		}

		public string FieldName { get; private set; }

		/// <summary>
		/// 记录序号，从 0 开始
		/// </summary>
		public int RecordIndex { get; private set; }

		/// <summary>
		/// 替换合并域的文字
		/// </summary>
		public string Text { get; set; }
	}

	public class MailMerge
	{
		private readonly Document mDoc;

		internal MailMerge(Document doc)
		{
			this.mDoc = doc;
		}

		public event MergeFieldEventHandler MergeField;

		/// <summary>
		/// 以各值合并同名的域
		/// </summary>
		public void Execute(string[] fieldNames, object[] values)
		{
			// Only w:fldSimple fields are found here, so MERGEFIELD fields built from w:fldChar
			// runs, which Aspose.Words also merges, are left untouched.
			foreach (XElement field in Fields(this.mDoc.Xml.Root))
			{
				string name = FieldName(field);
				int i = Array.FindIndex(fieldNames, n => n.Equals(name, StringComparison.OrdinalIgnoreCase));
				if (i >= 0)
					this.Merge(field, name, 0, values[i]);
			}
		}

		/// <summary>
		/// 每个 DataTable 的区域（TableStart:表名 至 TableEnd:表名 所在的表格行，不在表格中时为段落）按行重复并合并
		/// </summary>
		public void ExecuteWithRegions(DataSet dataSet)
		{
			foreach (DataTable table in dataSet.Tables)
			{
				XElement start = this.RegionEdge("TableStart:" + table.TableName);
				XElement end = this.RegionEdge("TableEnd:" + table.TableName);
				if (start == null || end == null)
					continue;
				List<XElement> region = start.Parent.Elements().SkipWhile(e => e != start).TakeWhile(e => e == end || e.IsBefore(end)).ToList();
				for (int i = 0; i < table.Rows.Count; i++)
				{
					List<XElement> copy = region.Select(e => new XElement(e)).ToList();
					start.AddBeforeSelf(copy);
					foreach (XElement field in copy.SelectMany(Fields).ToList())
					{
						string name = FieldName(field);
						if (name.StartsWith("TableStart:") || name.StartsWith("TableEnd:"))
							field.Remove();
						else
							this.Merge(field, name, i, table.Columns.Contains(name) ? table.Rows[i][name] : null);
					}
				}
				region.Remove();
			}
		}

		private static IEnumerable<XElement> Fields(XElement scope)
		{
			return scope.Descendants(Document.W + "fldSimple").Where(f => FieldName(f) != "").ToList();
		}

		private static string FieldName(XElement field)
		{
			// Quotes around a field name stay part of the name here, while Aspose.Words reads
			// MERGEFIELD "Name" as Name.
			return Regex.Match((string)field.Attribute(Document.W + "instr"), @"MERGEFIELD\s+(\S+)").Groups[1].Value;
		}

		/// <summary>
		/// 区域起止域所在的表格行或段落
		/// </summary>
		private XElement RegionEdge(string name)
		{
			XElement field = Fields(this.mDoc.Xml.Root).FirstOrDefault(f => FieldName(f).Equals(name, StringComparison.OrdinalIgnoreCase));
			if (field == null)
				return null;
			return field.Ancestors(Document.W + "tr").FirstOrDefault() ?? field.Ancestors(Document.W + "p").First();
		}

		private void Merge(XElement field, string name, int recordIndex, object value)
		{
			MergeFieldEventArgs e = new MergeFieldEventArgs(name, recordIndex, Convert.ToString(value));
			if (this.MergeField != null)
				this.MergeField(this, e);
			field.ReplaceWith(Document.Run(e.Text));
		}
	}
}
