/*
 * A small WinForms window whose buttons each run one Aspose.Words operation on a template document
 * and save the result. The main path, button1_Click, builds two in-memory tables, puts them in a
 * DataSet and runs a region mail merge. During the merge, HandleMergeField is called for each
 * field and shades table rows through the shared mBuilder and mRowIdx, so both must be set before
 * ExecuteWithRegions runs. After the merge, named bookmarks are filled and the document is saved.
 * The other buttons each load, change and save one document, then report through label1 or a
 * message box.
 */
using System;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using Aspose.Words;
using Aspose.Words.Reporting;
using System.IO;

namespace WindowsApplication2
{
	/// <summary>
	/// Form1 的摘要说明。
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{

		#region 变量声明


		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button btnSRZM;
		/// <summary> 
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// 行号
		/// </summary>
		private int mRowIdx;
		/// <summary>
		/// 用于合并Word模板中表格单元格
		/// </summary>
		private Aspose.Words.DocumentBuilder mBuilder;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Button button2;
		private System.Windows.Forms.Button btnFindAndRelpace;
		private System.Windows.Forms.Button btnAppend;
		private System.Windows.Forms.Button btnWrite;
		private System.Windows.Forms.Button btnMailMerge;
		#endregion

		#region Constructor
		public Form1()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed components are released only on the Dispose() path, not when called from the
			// finalizer.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			this.button1 = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.btnSRZM = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnMailMerge = new System.Windows.Forms.Button();
			this.btnWrite = new System.Windows.Forms.Button();
			this.btnAppend = new System.Windows.Forms.Button();
			this.btnFindAndRelpace = new System.Windows.Forms.Button();
			this.button2 = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// button1
			// 
			this.button1.Location = new System.Drawing.Point(68, 20);
			this.button1.Name = "button1";
			this.button1.Size = new System.Drawing.Size(75, 23);
			this.button1.TabIndex = 0;
			this.button1.Text = "生成数据";
			this.button1.UseVisualStyleBackColor = true;
			this.button1.Click += new System.EventHandler(this.button1_Click);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.ForeColor = System.Drawing.Color.Green;
			this.label1.Location = new System.Drawing.Point(12, 20);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(0, 12);
			this.label1.TabIndex = 1;
			// 
			// btnSRZM
			// 
			this.btnSRZM.Location = new System.Drawing.Point(68, 74);
			this.btnSRZM.Name = "btnSRZM";
			this.btnSRZM.Size = new System.Drawing.Size(75, 23);
			this.btnSRZM.TabIndex = 2;
			this.btnSRZM.Text = "收入证明";
			this.btnSRZM.UseVisualStyleBackColor = true;
			this.btnSRZM.Click += new System.EventHandler(this.btnSRZM_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnMailMerge);
			this.groupBox1.Controls.Add(this.btnWrite);
			this.groupBox1.Controls.Add(this.btnAppend);
			this.groupBox1.Controls.Add(this.btnFindAndRelpace);
			this.groupBox1.Controls.Add(this.button2);
			this.groupBox1.Location = new System.Drawing.Point(3, 127);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(224, 188);
			this.groupBox1.TabIndex = 3;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "常见的测试";
			// 
			// btnMailMerge
			// 
			this.btnMailMerge.Location = new System.Drawing.Point(10, 110);
			this.btnMailMerge.Name = "btnMailMerge";
			this.btnMailMerge.Size = new System.Drawing.Size(75, 23);
			this.btnMailMerge.TabIndex = 4;
			this.btnMailMerge.Text = "MailMerge";
			this.btnMailMerge.UseVisualStyleBackColor = true;
			this.btnMailMerge.Click += new System.EventHandler(this.btnMailMerge_Click);
			// 
			// btnWrite
			// 
			this.btnWrite.Location = new System.Drawing.Point(93, 64);
			this.btnWrite.Name = "btnWrite";
			this.btnWrite.Size = new System.Drawing.Size(102, 23);
			this.btnWrite.TabIndex = 3;
			this.btnWrite.Text = "Write";
			this.btnWrite.UseVisualStyleBackColor = true;
			this.btnWrite.Click += new System.EventHandler(this.btnWrite_Click);
			// 
			// btnAppend
			// 
			this.btnAppend.Location = new System.Drawing.Point(11, 65);
			this.btnAppend.Name = "btnAppend";
			this.btnAppend.Size = new System.Drawing.Size(75, 23);
			this.btnAppend.TabIndex = 2;
			this.btnAppend.Text = "AppendDoc";
			this.btnAppend.UseVisualStyleBackColor = true;
			this.btnAppend.Click += new System.EventHandler(this.btnAppend_Click);
			// 
			// btnFindAndRelpace
			// 
			this.btnFindAndRelpace.Location = new System.Drawing.Point(93, 21);
			this.btnFindAndRelpace.Name = "btnFindAndRelpace";
			this.btnFindAndRelpace.Size = new System.Drawing.Size(102, 23);
			this.btnFindAndRelpace.TabIndex = 1;
			this.btnFindAndRelpace.Text = "FindAndReplace";
			this.btnFindAndRelpace.UseVisualStyleBackColor = true;
			this.btnFindAndRelpace.Click += new System.EventHandler(this.btnFindAndRelpace_Click);
			// 
			// button2
			// 
			this.button2.Location = new System.Drawing.Point(11, 21);
			this.button2.Name = "button2";
			this.button2.Size = new System.Drawing.Size(75, 23);
			this.button2.TabIndex = 0;
			this.button2.Text = "Doc2Pdf";
			this.button2.UseVisualStyleBackColor = true;
			this.button2.Click += new System.EventHandler(this.button2_Click);
			// 
			// Form1
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(230, 345);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.btnSRZM);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.button1);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "Form1";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Word模板";
			this.Load += new System.EventHandler(this.Form1_Load);
			this.groupBox1.ResumeLayout(false);
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		#endregion

		private void Form1_Load(object sender, System.EventArgs e)
		{
			label1.ForeColor = Color.Green;
		}

		/// <summary>
		/// Raised by the mail merge for every merged field. For "name" (exact case) it shades both
		/// cells of row mRowIdx in the document's first table, then advances mRowIdx. For "id" in
		/// any letter case it replaces the field text with the one-based record number.
		/// </summary>
		private void HandleMergeField(object sender, MergeFieldEventArgs e)
		{
			Color regionColor;
			int div;
			if (e.FieldName.Equals("name"))
			{
				// div is mRowIdx modulo 2. Since mRowIdx starts at 1, the first record gets
				// BlanchedAlmond, the second Azure, and so on; row 0 of the table is never shaded
				// here.
				Math.DivRem(mRowIdx, 2, out div);
				if (div.Equals(0))
					regionColor = Color.Azure;
				else
					regionColor = Color.BlanchedAlmond;

				//为一行的每个单元格设置颜色
				for (int i = 0; i < 2; i++)
				{
					// Arguments are table 0, row mRowIdx, column i, character 0, so only columns 0
					// and 1 of the first table are coloured.
					this.mBuilder.MoveToCell(0, this.mRowIdx, i, 0);
					this.mBuilder.CellFormat.Shading.BackgroundPatternColor = regionColor;
				}
				//将焦点放回开头
				this.mBuilder.MoveToDocumentStart();
				mRowIdx++;
			}
			else if (e.FieldName.ToLower().Equals("id"))
			{
				// RecordIndex is zero-based, so the first record shows "1".
				e.Text = (e.RecordIndex + 1).ToString();
			}
		}

		/// <summary>
		/// 创建表头
		/// </summary>
		/// <returns></returns>
		private DataTable CreateHead()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("name");
			return dt;
		}

		/// <summary>
		/// 创建表体
		/// </summary>
		private DataTable CreateBody(DataTable argDt)
		{
			// Appends 40 rows whose name is the prefix followed by 0 through 39.
			for (int i = 0; i < 40; i++)
			{
				DataRow dr = argDt.NewRow();
				dr["name"] = "姓名" + i;
				argDt.Rows.Add(dr);
			}
			return argDt;
		}

		/// <summary>
		/// 创建表头
		/// </summary>
		/// <returns></returns>
		private DataTable CreateHeadOne()
		{
			DataTable dt = new DataTable();
			dt.Columns.Add("Address");
			return dt;
		}

		/// <summary>
		/// 创建表体
		/// </summary>
		private DataTable CreateBodyOne(DataTable argDt)
		{
			for (int i = 0; i < 20; i++)
			{
				DataRow dr = argDt.NewRow();
				// This is string concatenation, not addition: i = 3 gives the prefix plus "153",
				// and i = 19 gives the prefix plus "1519".
				dr["Address"] = "桂林西街15" + i;
				argDt.Rows.Add(dr);
			}
			return argDt;
		}

		private void button1_Click(object sender, System.EventArgs e)
		{
			try
			{
				DataTable dtOne = CreateHead();
				dtOne = CreateBody(dtOne);
				// ExecuteWithRegions matches each table to a merge region of the same name in the
				// template, so these names must agree with the template.
				dtOne.TableName = "test";

				DataTable dtTwo = CreateHeadOne();
				dtTwo = CreateBodyOne(dtTwo);
				dtTwo.TableName = "UserInfo";

				//设置模板文档的路径
				String path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				// The template is read from the executable's folder.
				String fileWordName = path + @"\test.doc";

				//设置Word文档
				Aspose.Words.Document doc = new Aspose.Words.Document(fileWordName);

				//邮件合并教程： http://www.aspose.com.cn/docs/display/wordsnet/Performing+Mail+Merge+and+Reporting
				//设置合并域完成事件
				doc.MailMerge.MergeField +=
					   new Aspose.Words.Reporting.MergeFieldEventHandler(
					   this.HandleMergeField);

				DataSet ds = new DataSet();
				ds.Tables.Add(dtOne);
				ds.Tables.Add(dtTwo);
				//设置文档的DocumentBuilder
				this.mBuilder = new Aspose.Words.DocumentBuilder(doc);

				// Reset on every click so each merge starts shading at row 1 again.
				this.mRowIdx = 1;

				//合并数据到模板
				doc.MailMerge.ExecuteWithRegions(ds);

				Aspose.Words.Bookmark bookmark;
				//使用书签进行数据绑定 http://www.aspose.com.cn/docs/display/wordsnet/Bookmarks+in+Microsoft+Word
				//模板文件中使用书签，因为如果表格使用书签会影响书签的合并，所以在表格下使用书签，下面是得到该书签的方法
				if (doc.Range.Bookmarks["UserName"] != null)
				{
					//通过Range获取书签的方法
					bookmark = doc.Range.Bookmarks["UserName"];
					bookmark.Text = "小李子";
				}
				// Like UserName, each bookmark is optional; a missing one is simply skipped.
				if (doc.Range.Bookmarks["DateTime"] != null)
				{
					bookmark = doc.Range.Bookmarks["DateTime"];
					bookmark.Text = DateTime.Now.ToString("yyyy-MM-dd");
				}
				if (doc.Range.Bookmarks["Remark"] != null)
				{
					bookmark = doc.Range.Bookmarks["Remark"];
					bookmark.Text = "测试一个超长文字测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试测试";
				}
				// This relative path resolves against the current working directory, not the
				// executable folder the template came from.
				doc.Save("demo.doc", SaveFormat.Doc);
				label1.Text = "操作成功";
			}
			catch (Exception ex)
			{
				// Any failure in loading, merging or saving lands here and turns the label red.
				label1.Text = "操作失败：" + ex.Message;
				label1.ForeColor = Color.Red;
			}
		}

		/// <summary>
		/// Unlike button1_Click, exceptions here are not caught.
		/// </summary>
		private void btnSRZM_Click(object sender, EventArgs e)
		{
			string path = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
			string wordname = path + @"\收入证明.doc";

			Document doc = new Document(wordname);
			if (doc.Range.Bookmarks["uname"] != null)
			{
				Bookmark userName = doc.Range.Bookmarks["uname"];
				userName.Text = "张三";
			}
			//文件储存路径
			doc.Save("我的收入证明.doc", SaveFormat.Doc);
			label1.Text = "操作成功";
		}

		private void button2_Click(object sender, EventArgs e)
		{
			//这是一个Doc2Pdf的例子 http://www.aspose.com.cn/docs/display/wordsnet/Conversion
			//文件的导入路径 （不使用路径测试运行会可能导致错误，建议调试是将路径填写完整）
			String dataDir = Path.GetFullPath(@"Doc2Pdf/");
			// dataDir came from Path.GetFullPath, so it is resolved against the current working
			// directory.
			Aspose.Words.Document doc = new Aspose.Words.Document(dataDir + "Doc2Pdf.doc");
			//文件生成路径
			doc.Save(dataDir + @"Doc2Pdf out.pdf");
			MessageBox.Show("转换成功！");
		}

		private void btnFindAndRelpace_Click(object sender, EventArgs e)
		{
			//这是一个文字替换的例子 http://www.aspose.com.cn/docs/display/wordsnet/Finding+and+Replacing
			//文件的导入路径 （不使用路径测试运行会可能导致错误，建议调试是将路径填写完整）
			String dataDir = Path.GetFullPath(@"FindAndReplace/");
			// Replace with false, false matches case-insensitively and not only whole words.
			Aspose.Words.Document doc = new Aspose.Words.Document(dataDir + "ReplaceSimple.doc");
			//文字替换
			doc.Range.Replace("_CustomerName_", "王明", false, false);

			//文件生成路径
			doc.Save(dataDir + @"ReplaceOut.doc");

			MessageBox.Show("替换成功！");
		}

		private void btnAppend_Click(object sender, EventArgs e)
		{
			//这是一个文档合并的例子
			//文件的导入路径 （不使用路径测试运行会可能导致错误，建议调试是将路径填写完整）
			String dataDir = Path.GetFullPath(@"DocAppend/");
			// Destination document; the source is appended after its last section.
			Aspose.Words.Document doc = new Aspose.Words.Document(dataDir + "TestFile.Destination.doc");
			Aspose.Words.Document srcDoc = new Aspose.Words.Document(dataDir + "TestFile.Source.doc");
			//合并文档
			doc.AppendDocument(srcDoc, ImportFormatMode.KeepSourceFormatting);
			//文件生成路径
			doc.Save(dataDir + @"out.doc");

			MessageBox.Show("合并成功！");
		}

		private void btnWrite_Click(object sender, EventArgs e)
		{
			//这是一个Write的例子
			//文件的导入路径 （不使用路径测试运行会可能导致错误，建议调试是将路径填写完整）
			String dataDir = Path.GetFullPath(@"Write/");
			Document doc = new Document(dataDir + "write.doc");
			//将焦点设置在Document开始
			DocumentBuilder builder = new DocumentBuilder(doc);

			// A fresh DocumentBuilder is positioned at the document start, so this line is
			// inserted before the existing content.
			builder.Writeln("2014 年");
			//文件生成路径
			doc.Save(dataDir + @"out.doc");

			MessageBox.Show("合并成功！");
		}

		private void btnMailMerge_Click(object sender, EventArgs e)
		{
			//这是一个MailMerge的例子
			//文件的导入路径 （不使用路径测试运行会可能导致错误，建议调试是将路径填写完整）
			String dataDir = Path.GetFullPath(@"MailMerge/");
			//使用Word打开一个带有合并域的文件
			Document doc = new Document(dataDir + "MailMerge.docx");
			// Execute fills one record: each name in the first array takes the value at the same
			// position in the second, so the two arrays must have equal length and matching order.
			MailMerge mailMerge = doc.MailMerge;
			//合并一个域的值到模板上，运行方式为合成所有域
			mailMerge.Execute(
				   new string[] { "FullName", "Company", "Address", "Tel" },
				   new object[] { "王明", "示例科技有限公司", "示例市示例路", "13000000000" }
				   );
			//保存文件
			doc.Save(dataDir + "out.doc");
			MessageBox.Show("成功");
		}

	}
}
