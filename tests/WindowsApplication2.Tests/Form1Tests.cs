/*
 * These tests drive Form1 through its buttons and then check the Word files it writes. Each test
 * first deletes or moves the output or template it depends on. It then clicks through the Click
 * helper, which also dismisses any dialogs. Finally it opens the output as a zip and reads
 * word/document.xml to compare text, table rows and cell shading.
 */
using System;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using WindowsApplication2;
using Xunit;

namespace WindowsApplication2.Tests
{
	public class Form1Tests
	{
		private static readonly XNamespace W = "http://schemas.openxmlformats.org/wordprocessingml/2006/main";

		public Form1Tests()
		{
			// All template and output paths are relative, and xUnit builds a new instance for each
			// test, so every test runs from the folder holding the built assembly.
			Environment.CurrentDirectory = Path.GetDirectoryName(typeof(Form1).Assembly.Location);
		}

		/// <summary>
		/// 显示窗体，按名称点击按钮若干次，关闭其间弹出的消息框，返回 label1
		/// </summary>
		private static Label Click(string buttonName, int times = 1)
		{
			using (Form1 form = new Form1())
			using (Timer closer = new Timer())
			{
				form.Show();
				// A WinForms Timer ticks only while messages are pumped; a modal message box
				// raised by a click runs its own loop, so the tick closes it and PerformClick can
				// return.
				closer.Tick += delegate
				{
					foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
						open.Close();
				};
				closer.Start();
				for (int i = 0; i < times; i++)
					((Button)form.Controls.Find(buttonName, true).Single()).PerformClick();
				return (Label)form.Controls.Find("label1", true).Single();
			}
		}

		private static XDocument Read(string fileName)
		{
			using (ZipArchive zip = ZipFile.OpenRead(fileName))
			using (Stream stream = zip.GetEntry("word/document.xml").Open())
			{
				return XDocument.Load(stream);
			}
		}

		private static string Text(XContainer node)
		{
			return string.Concat(node.Descendants(W + "t").Select(t => t.Value));
		}

		private static string[] Paragraphs(string fileName)
		{
			// Only top-level body paragraphs are taken, so text inside tables is left out; each
			// paragraph's w:t values are joined.
			return Read(fileName).Root.Element(W + "body").Elements(W + "p").Select(Text).ToArray();
		}

		[Fact]
		public void GenerateDataMergesTablesShadesRowsAndFillsBookmarks()
		{
			File.Delete("demo.doc");
			// The label and the file checked are those left by the second click.
			Assert.Equal("操作成功", Click("button1", 2).Text);
			XDocument doc = Read("demo.doc");
			XElement[] tables = doc.Descendants(W + "tbl").ToArray();
			XElement[] rows = tables[0].Elements(W + "tr").ToArray();
			// One header row plus 40 data rows; for example row 1 holds "1" and "姓名0" with fill
			// FFEBCD, and row 2 holds "2" and "姓名1" with F0FFFF.
			Assert.Equal(41, rows.Length);
			Assert.Equal("序号姓名", Text(rows[0]));
			Assert.Empty(rows[0].Descendants(W + "shd"));
			for (int i = 1; i <= 40; i++)
			{
				Assert.Equal(new[] { i.ToString(), "姓名" + (i - 1) }, rows[i].Elements(W + "tc").Select(Text));
				string fill = i % 2 == 1 ? "FFEBCD" : "F0FFFF";
				Assert.All(rows[i].Elements(W + "tc"), cell => Assert.Equal(fill, (string)cell.Descendants(W + "shd").Single().Attribute(W + "fill")));
			}
			// Twenty rows whose text runs from 桂林西街150 to 桂林西街1519.
			Assert.Equal(Enumerable.Range(0, 20).Select(i => "桂林西街15" + i), tables[1].Elements(W + "tr").Select(Text));
			string[] paragraphs = Paragraphs("demo.doc");
			Assert.Contains("制表人：小李子", paragraphs);
			Assert.Contains("日期：" + DateTime.Now.ToString("yyyy-MM-dd"), paragraphs);
			Assert.Contains("备注：测试一个超长文字" + string.Concat(Enumerable.Repeat("测试", 66)), paragraphs);
		}

		[Fact]
		public void GenerateDataReportsMissingTemplate()
		{
			// The template is renamed and restored in finally so that later tests still find it;
			// File.Move throws if test.doc.bak already exists.
			File.Move("test.doc", "test.doc.bak");
			try
			{
				Label label = Click("button1");
				Assert.StartsWith("操作失败：", label.Text);
				Assert.Contains("test.doc", label.Text);
				Assert.Equal(Color.Red, label.ForeColor);
			}
			finally
			{
				File.Move("test.doc.bak", "test.doc");
			}
		}

		[Fact]
		public void Doc2PdfWritesPdf()
		{
			File.Delete("Doc2Pdf/Doc2Pdf out.pdf");
			Click("button2");
			// The file is read as text, and only the %PDF header signature is checked.
			Assert.StartsWith("%PDF", File.ReadAllText("Doc2Pdf/Doc2Pdf out.pdf"));
		}

		[Fact]
		public void FindAndReplaceReplacesEveryPlace()
		{
			File.Delete("FindAndReplace/ReplaceOut.doc");
			Click("btnFindAndRelpace");
			Assert.Equal(new[] { "尊敬的王明：", "感谢王明一直以来的支持。" }, Paragraphs("FindAndReplace/ReplaceOut.doc"));
		}

		[Fact]
		public void AppendDocPutsSourceAfterDestination()
		{
			File.Delete("DocAppend/out.doc");
			Click("btnAppend");
			Assert.Equal(new[] { "目标文档的内容。", "源文档的内容。" }, Paragraphs("DocAppend/out.doc"));
		}

		[Fact]
		public void MailMergeFillsFourFields()
		{
			File.Delete("MailMerge/out.doc");
			Click("btnMailMerge");
			Assert.Equal(new[] { "姓名：王明", "公司：示例科技有限公司", "地址：示例市示例路", "电话：13000000000" }, Paragraphs("MailMerge/out.doc"));
		}

		[Fact]
		public void IncomeCertificateFillsName()
		{
			File.Delete("我的收入证明.doc");
			Assert.Equal("操作成功", Click("btnSRZM").Text);
			Assert.Contains("兹证明张三为", Text(Read("我的收入证明.doc")));
		}

		[Fact]
		public void WriteAddsParagraphAtStart()
		{
			File.Delete("Write/out.doc");
			Click("btnWrite");
			Assert.Equal(new[] { "2014 年", "这是模板原有的文字。" }, Paragraphs("Write/out.doc"));
		}
	}
}
