// Aspose.Words 的替身（stand-in），不是该库本身：在文档中移动位置、写段落、设单元格底色。
using System.Drawing;
using System.Linq;
using System.Xml.Linq;

namespace Aspose.Words
{
	public class DocumentBuilder
	{
		private readonly Document mDoc;
		/// <summary>
		/// 当前单元格，不在表格中时为 null
		/// </summary>
		private XElement mCell;
		/// <summary>
		/// 新段落插在此元素之前
		/// </summary>
		private XElement mNext;

		public DocumentBuilder(Document doc)
		{
			this.mDoc = doc;
			this.CellFormat = new CellFormat(this);
			this.MoveToDocumentStart();
		}

		public CellFormat CellFormat { get; private set; }

		public void MoveToDocumentStart()
		{
			this.mCell = null;
			this.mNext = this.mDoc.Body.Elements().First();
		}

		public void MoveToCell(int tableIndex, int rowIndex, int columnIndex, int characterIndex)
		{
			XElement row = this.mDoc.Body.Descendants(Document.W + "tbl").ElementAt(tableIndex).Elements(Document.W + "tr").ElementAt(rowIndex);
			this.mCell = row.Elements(Document.W + "tc").ElementAt(columnIndex);
			this.mNext = this.mCell.Element(Document.W + "p");
		}

		/// <summary>
		/// 在当前位置写入一个段落
		/// </summary>
		public void Writeln(string text)
		{
			// Always inserts a whole new paragraph before the cursor element, whereas Aspose.Words
			// writes the text into the current paragraph and then breaks it.
			this.mNext.AddBeforeSelf(new XElement(Document.W + "p", Document.Run(text)));
		}

		/// <summary>
		/// 给当前单元格设底色（w:shd 的 fill）
		/// </summary>
		internal void ShadeCell(Color color)
		{
			XElement tcPr = this.mCell.Element(Document.W + "tcPr");
			if (tcPr == null)
			{
				tcPr = new XElement(Document.W + "tcPr");
				this.mCell.AddFirst(tcPr);
			}
			tcPr.Elements(Document.W + "shd").Remove();
			tcPr.Add(new XElement(Document.W + "shd",
				new XAttribute(Document.W + "val", "clear"),
				new XAttribute(Document.W + "color", "auto"),
				new XAttribute(Document.W + "fill", string.Format("{0:X2}{1:X2}{2:X2}", color.R, color.G, color.B))));
		}
	}

	public class CellFormat
	{
		internal CellFormat(DocumentBuilder builder)
		{
			this.Shading = new Shading(builder);
		}

		public Shading Shading { get; private set; }
	}

	public class Shading
	{
		private readonly DocumentBuilder mBuilder;

		internal Shading(DocumentBuilder builder)
		{
			this.mBuilder = builder;
		}

		public Color BackgroundPatternColor
		{
			set { this.mBuilder.ShadeCell(value); }
		}
	}
}
