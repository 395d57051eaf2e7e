// Stand-in for the commercial C1.C1Excel library, which no registry serves: only the members that
// DataListExporter calls, handing the real work on to NPOI, which writes an Excel 97-2003 workbook.
using System;
using System.IO;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;

namespace C1.C1Excel
{
	public class C1XLBook
	{
		private HSSFWorkbook workbook = new HSSFWorkbook();
		/// <summary>A new book has one sheet.</summary>
		public XLSheet[] Sheets;

		public C1XLBook()
		{
			Sheets = new XLSheet[] { new XLSheet(workbook.CreateSheet("Sheet1")) };
		}

		public void Save(string file)
		{
			using (FileStream stream = new FileStream(file, FileMode.Create, FileAccess.Write))
				workbook.Write(stream);
		}
	}

	public class XLSheet
	{
		private ISheet sheet;

		internal XLSheet(ISheet sheet)
		{
			this.sheet = sheet;
		}

		public XLCell this[int row, int col]
		{
			get
			{
				IRow r = sheet.GetRow(row) ?? sheet.CreateRow(row);
				return new XLCell(r.GetCell(col) ?? r.CreateCell(col));
			}
		}
	}

	public class XLCell
	{
		private ICell cell;

		internal XLCell(ICell cell)
		{
			this.cell = cell;
		}

		/// <summary>Text, numbers and booleans keep their kind; null and DBNull leave the cell blank.</summary>
		public object Value
		{
			set
			{
				if (value == null || value is DBNull)
					cell.SetBlank();
				else if (value is bool)
					cell.SetCellValue((bool)value);
				else if (value is short || value is int || value is long || value is float || value is double || value is decimal)
					cell.SetCellValue(Convert.ToDouble(value));
				else
					cell.SetCellValue(value.ToString());
			}
		}
	}
}
