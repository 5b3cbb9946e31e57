// Aspose.Words 的替身（stand-in），不是该库本身：读写 WordprocessingML 包（内含 word/document.xml 的 zip），
// 不论文件扩展名；PDF 交给 LibreOffice 渲染。
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Aspose.Words.Reporting;

namespace Aspose.Words
{
	public enum SaveFormat
	{
		Doc
	}

	public enum ImportFormatMode
	{
		KeepSourceFormatting
	}

	/// <summary>
	/// Word 文档：打开时读入的包，另有已修改的 word/document.xml
	/// </summary>
	public class Document
	{
		internal static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";
		private const string MainPart = "word/document.xml";
		private readonly byte[] mPackage;
		internal readonly XDocument Xml;

		/// <summary>
		/// Only a zip package holding word/document.xml opens here, whatever the extension, whereas
		/// Aspose.Words also reads the binary Word format.
		/// </summary>
		public Document(string fileName)
		{
			this.mPackage = File.ReadAllBytes(fileName);
			using (ZipArchive zip = new ZipArchive(new MemoryStream(this.mPackage)))
			using (Stream stream = zip.GetEntry(MainPart).Open())
			{
				this.Xml = XDocument.Load(stream);
			}
			this.Range = new Range(this);
			this.MailMerge = new MailMerge(this);
		}

		public Range Range { get; private set; }

		public MailMerge MailMerge { get; private set; }

		internal XElement Body
		{
			get { return this.Xml.Root.Element(W + "body"); }
		}

		/// <summary>
		/// 含一段文字的 w:r
		/// </summary>
		internal static XElement Run(string text)
		{
			return new XElement(W + "r", new XElement(W + "t", new XAttribute(XNamespace.Xml + "space", "preserve"), text));
		}

		/// <summary>
		/// 把源文档正文接在本文档正文之后，节属性仍用本文档的
		/// </summary>
		public void AppendDocument(Document srcDoc, ImportFormatMode importFormatMode)
		{
			XElement[] content = srcDoc.Body.Elements().Where(e => e.Name != W + "sectPr").Select(e => new XElement(e)).ToArray();
			XElement sectPr = this.Body.Element(W + "sectPr");
			if (sectPr != null)
				sectPr.AddBeforeSelf(content);
			else
				this.Body.Add(content);
		}

		/// <summary>
		/// 以 .pdf 结尾时渲染为 PDF，否则同 Save(fileName, SaveFormat.Doc)
		/// </summary>
		public void Save(string fileName)
		{
			if (!fileName.EndsWith(".pdf", StringComparison.OrdinalIgnoreCase))
			{
				this.Save(fileName, SaveFormat.Doc);
				return;
			}
			// The PDF comes from running LibreOffice's soffice on a temporary copy, whereas
			// Aspose.Words renders PDF itself.
			string dir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(dir);
			try
			{
				string docx = Path.Combine(dir, "document.docx");
				this.Save(docx, SaveFormat.Doc);
				ProcessStartInfo info = new ProcessStartInfo("soffice", "--headless --convert-to pdf --outdir \"" + dir + "\" \"" + docx + "\"");
				info.UseShellExecute = false;
				using (Process soffice = Process.Start(info))
				{
					soffice.WaitForExit();
				}
				string pdf = Path.ChangeExtension(docx, ".pdf");
				if (!File.Exists(pdf))
					throw new IOException("LibreOffice 未能把文档转换为 PDF");
				File.Copy(pdf, fileName, true);
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}

		/// <summary>
		/// 写回整个包，只换掉 word/document.xml
		/// </summary>
		public void Save(string fileName, SaveFormat saveFormat)
		{
			// The SaveFormat argument is ignored and a WordprocessingML zip package is always
			// written, whereas Aspose.Words writes the binary Word format for SaveFormat.Doc.
			using (MemoryStream package = new MemoryStream())
			{
				package.Write(this.mPackage, 0, this.mPackage.Length);
				using (ZipArchive zip = new ZipArchive(package, ZipArchiveMode.Update, true))
				{
					zip.GetEntry(MainPart).Delete();
					using (Stream stream = zip.CreateEntry(MainPart).Open())
					{
						this.Xml.Save(stream);
					}
				}
				File.WriteAllBytes(fileName, package.ToArray());
			}
		}
	}

	public class Range
	{
		private readonly Document mDoc;

		internal Range(Document doc)
		{
			this.mDoc = doc;
			this.Bookmarks = new BookmarkCollection(doc);
		}

		public BookmarkCollection Bookmarks { get; private set; }

		/// <summary>
		/// 在各 w:t 的文字中替换全部 oldValue
		/// </summary>
		public void Replace(string oldValue, string newValue, bool isMatchCase, bool isMatchWholeWord)
		{
			// Matches are searched within each single w:t, so text split over several runs is not
			// replaced, unlike Aspose.Words, which matches across runs.
			string pattern = Regex.Escape(oldValue);
			if (isMatchWholeWord)
				pattern = @"(?<!\w)" + pattern + @"(?!\w)";
			Regex regex = new Regex(pattern, isMatchCase ? RegexOptions.None : RegexOptions.IgnoreCase);
			foreach (XElement text in this.mDoc.Xml.Descendants(Document.W + "t"))
				text.Value = regex.Replace(text.Value, newValue.Replace("$", "$$"));
		}
	}

	public class BookmarkCollection
	{
		private readonly Document mDoc;

		internal BookmarkCollection(Document doc)
		{
			this.mDoc = doc;
		}

		/// <summary>
		/// 该名称的书签，没有时为 null
		/// </summary>
		public Bookmark this[string name]
		{
			get
			{
				XElement start = this.mDoc.Xml.Descendants(Document.W + "bookmarkStart").FirstOrDefault(b => (string)b.Attribute(Document.W + "name") == name);
				return start == null ? null : new Bookmark(start);
			}
		}
	}

	public class Bookmark
	{
		private readonly XElement mStart;

		internal Bookmark(XElement start)
		{
			this.mStart = start;
		}

		/// <summary>
		/// 以文字替换书签起止之间的内容
		/// </summary>
		public string Text
		{
			set
			{
				string id = (string)this.mStart.Attribute(Document.W + "id");
				XElement end = this.mStart.Document.Descendants(Document.W + "bookmarkEnd").First(b => (string)b.Attribute(Document.W + "id") == id);
				this.mStart.ElementsAfterSelf(Document.W + "r").Where(r => r.IsBefore(end)).Remove();
				this.mStart.AddAfterSelf(Document.Run(value));
			}
		}
	}
}
