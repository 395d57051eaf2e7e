/*
 * Builds order tables, exports them with ListExporter.ExportXLS and reads the first sheet back
 * with NPOI to check header texts, cell kinds and column choice; Orders is also shared by the PDF
 * tests.
 */
using System;
using System.Data;
using System.IO;
using DataListExporter;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

public class XLSExportTests
{
	internal static DataTable Orders(int rows)
	{
		DataTable table = new DataTable("Orders");
		table.Columns.Add("Client", typeof(string));
		table.Columns.Add("Amount", typeof(decimal));
		table.Columns.Add("Due", typeof(DateTime));
		for (int i = 0; i < rows; i++)
			table.Rows.Add(new object[] { "Client-" + (char)('A' + i % 26) + i.ToString("000"), 100.25m + i, new DateTime(2024, 3, 5).AddDays(i) });
		return table;
	}

	static ISheet Read(string file)
	{
		using (FileStream stream = File.OpenRead(file))
			return new HSSFWorkbook(stream).GetSheetAt(0);
	}

	[Fact]
	public void ExportsEveryColumnWithNamesAndTypedValues()
	{
		string file = Path.GetTempFileName();
		DataTable table = Orders(2);
		// A DBNull date in the first record must yield a blank cell in sheet row 1, since the
		// header takes row 0.
		table.Rows[0]["Due"] = DBNull.Value;
		new ListExporter().ExportXLS(table.DefaultView, file);
		ISheet sheet = Read(file);

		Assert.Equal(new string[] { "Client", "Amount", "Due" }, new string[] { sheet.GetRow(0).GetCell(0).StringCellValue, sheet.GetRow(0).GetCell(1).StringCellValue, sheet.GetRow(0).GetCell(2).StringCellValue });
		Assert.Equal("Client-B001", sheet.GetRow(2).GetCell(0).StringCellValue);
		Assert.Equal(CellType.Numeric, sheet.GetRow(2).GetCell(1).CellType);
		Assert.Equal(101.25, sheet.GetRow(2).GetCell(1).NumericCellValue);
		Assert.Equal("2024-03-06", sheet.GetRow(2).GetCell(2).StringCellValue);
		Assert.Equal(CellType.Blank, sheet.GetRow(1).GetCell(2).CellType);
		// Two records fill rows 1 and 2, so row 3 must not exist.
		Assert.Null(sheet.GetRow(3));
	}

	[Fact]
	public void ChosenColumnsTakeHeaderTextsThenTheirNames()
	{
		string file = Path.GetTempFileName();
		// One header text for two chosen columns: Due takes Vencimento, Client falls back to its
		// own name, and the unchosen Amount gets no cell.
		new ListExporter().ExportXLS(Orders(1).DefaultView, file, new string[] { "Vencimento" }, new string[] { "Due", "Client" });
		ISheet sheet = Read(file);
		IRow header = sheet.GetRow(0);
		IRow row = sheet.GetRow(1);

		Assert.Equal("Vencimento", header.GetCell(0).StringCellValue);
		Assert.Equal("Client", header.GetCell(1).StringCellValue);
		Assert.Null(header.GetCell(2));
		Assert.Equal("2024-03-05", row.GetCell(0).StringCellValue);
		Assert.Equal("Client-A000", row.GetCell(1).StringCellValue);
	}

	[Fact]
	public void UnknownColumnFailsWithTheExportMessage()
	{
		Exception e = Assert.ThrowsAny<Exception>(() => new ListExporter().ExportXLS(Orders(1).DefaultView, Path.GetTempFileName(), new string[0], new string[] { "Missing" }));
		Assert.StartsWith("Erro ao criar ficheiro XLS", e.Message);
	}
}
