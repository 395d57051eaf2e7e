/*
 * Exports order tables to PDF through ListExporter and PDFReportMaker, then reads the files back
 * with PdfPig to check words, page counts, page sizes and shaded backgrounds. ListingRulesTests
 * checks the Common and ReportConfigurator helpers on their own: column wrapping, page dimensions
 * and number formatting.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using DataListExporter;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Geometry;
using Xunit;

public class PDFExportTests
{
	static string[] Words(Page page)
	{
		return page.GetWords().Select(w => w.Text).ToArray();
	}

	/// <summary>
	/// Returns the words of every page in page order, so a test can index a page by its position,
	/// the first page at zero.
	/// </summary>
	static string[][] Pages(string file)
	{
		using (PdfDocument doc = PdfDocument.Open(file))
			return doc.GetPages().Select(Words).ToArray();
	}

	/// <summary>
	/// True when some filled path encloses the bounding box of the first word with this exact text;
	/// First throws if the word is absent, which fails the test.
	/// </summary>
	static bool OnBackground(Page page, string text)
	{
		Word word = page.GetWords().First(w => w.Text == text);
		return page.Paths.Any(p => p.IsFilled && p.Contains(word.BoundingBox, true));
	}

	[Fact]
	public void ListingHoldsLegendCellsFooterAndPageNumber()
	{
		string file = Path.GetTempFileName();
		DataTable table = XLSExportTests.Orders(3);
		new ListExporter().ExportPDF(table.DefaultView, file, new string[] { "Cliente", "Valor", "Vencimento" }, "Rodape");

		using (PdfDocument doc = PdfDocument.Open(file))
		{
			Page page = doc.GetPage(1);
			string[] words = Words(page);
			Assert.Equal(1, doc.NumberOfPages);
			foreach (string word in new string[] { "Cliente", "Valor", "Vencimento", "Rodape", "1" })
				Assert.Contains(word, words);
			foreach (DataRow row in table.Rows)
			{
				Assert.Contains(row["Client"].ToString(), words);
				Assert.Contains(row["Amount"].ToString(), words);
				Assert.Contains(((DateTime)row["Due"]).ToString("yyyy-MM-dd"), words);
			}
			// Orders(3) names rows 0 and 2 Client-A000 and Client-C002; these and the legend word
			// must each sit inside a filled shape.
			foreach (string word in new string[] { "Cliente", "Client-A000", "Client-C002" })
				Assert.True(OnBackground(page, word), word);
		}
	}

	[Fact]
	public void LongListingRepeatsLegendAndNumbersEachPage()
	{
		string file = Path.GetTempFileName();
		new ListExporter().ExportPDF(XLSExportTests.Orders(80).DefaultView, file, true, "Rodape");
		string[][] pages = Pages(file);

		Assert.True(pages.Length >= 2);
		for (int i = 0; i < pages.Length; i++)
		{
			Assert.Contains("Client", pages[i]);
			Assert.Contains((i + 1).ToString(), pages[i]);
		}
		// With 80 rows the last index is 79, and 79 % 26 = 1 gives the letter B, so the final row
		// Client-B079 must land on the last page.
		Assert.Contains("Client-B079", pages[pages.Length - 1]);
	}

	[Fact]
	public void TitleOnAnotherPageSizeHidesTheInfoMarker()
	{
		string file = Path.GetTempFileName();
		ReportConfigurator conf = new ReportConfigurator(Common.PageSize.A5);
		conf.pageHeader.SetHeight(3);
		new ListExporter().ExportPDF(XLSExportTests.Orders(2).DefaultView, file, conf, false, new string[] { "Anual", "<info>", "Lisboa" }, "Rodape");

		using (PdfDocument doc = PdfDocument.Open(file))
		{
			Page page = doc.GetPage(1);
			string[] words = Words(page);
			// A5 in points is about 420.94 by 595.28; the comparison rounds to one decimal.
			Assert.Equal(420.94, page.Width, 1);
			Assert.Equal(595.28, page.Height, 1);
			Assert.Contains("Anual", words);
			Assert.Contains("Lisboa", words);
			// page.Text is checked rather than the word list, so the marker must not survive even
			// as part of a word.
			Assert.DoesNotContain("info", page.Text);
		}
	}

	[Fact]
	public void AppendingKeepsExistingPagesAndContinuesNumbers()
	{
		string existing = Path.GetTempFileName();
		string file = Path.GetTempFileName();
		new ListExporter().ExportPDF(XLSExportTests.Orders(1).DefaultView, existing, "Anterior");
		PDFReportMaker report = new PDFReportMaker(XLSExportTests.Orders(2).DefaultView, new ReportConfigurator(Common.PageSize.A4), false, new string[0], "Novo");
		// The second argument names the existing PDF whose pages come first; its one page means
		// the new listing is numbered 2.
		report.MakeReport(file, existing, new string[0], new string[] { "Client" }, new int[0]);
		string[][] pages = Pages(file);

		Assert.Equal(2, pages.Length);
		Assert.Contains("Anterior", pages[0]);
		Assert.Contains("Novo", pages[1]);
		Assert.Contains("2", pages[1]);
	}

	[Fact]
	public void ColumnListNamesTheLegendInItsOrder()
	{
		string file = Path.GetTempFileName();
		new ListExporter().ExportPDF(XLSExportTests.Orders(1).DefaultView, file, new ReportConfigurator(Common.PageSize.A4), false, new string[0], new string[0], new string[] { "Due", "Client" }, "Rodape");
		string[] words = Pages(file)[0];

		// The legend follows the given column list order, and a column left out of the list must
		// not appear.
		Assert.True(Array.IndexOf(words, "Due") < Array.IndexOf(words, "Client"));
		Assert.DoesNotContain("Amount", words);
	}
}

public class ListingRulesTests
{
	[Fact]
	public void ColumnCutsWrapsAndLimits()
	{
		FontType font = new FontType();
		// Half a point of slack makes the column just wide enough for "alpha be".
		float width = Common.MeasureString("alpha be", font) + 0.5f;

		// With the last flag set the text wraps at spaces, one word per line; without it the first
		// piece is cut mid-word at the column edge and the pieces still join back to the whole
		// text.
		Assert.Equal(new string[] { "alpha", "beta", "gamma" }, Common.AdjustStringToColumn(width, "alpha beta gamma", font, false, true));
		string[] cut = Common.AdjustStringToColumn(width, "alpha beta gamma", font, false);
		Assert.Equal("alpha be", cut[0]);
		Assert.Equal("alpha beta gamma", string.Concat(cut));
		Assert.Equal(new string[] { cut[0], cut[1] }, Common.AdjustStringToColumn(width, "alpha beta gamma", font, true));
	}

	static string Points(params float[] values)
	{
		return string.Join(" ", values.Select(v => v.ToString("F2", System.Globalization.CultureInfo.InvariantCulture)));
	}

	[Fact]
	public void PageSizesAndMargins()
	{
		ReportConfigurator a4 = new ReportConfigurator(Common.PageSize.A4);
		System.Drawing.RectangleF area = a4.GetPagePrintArea();
		Assert.Equal("595.28 841.89 29.76 42.09 547.65 757.70", Points(a4.pageDimensions.X, a4.pageDimensions.Y, area.X, area.Y, area.Width, area.Height));
		// Indices 0 to 3 are cast to PageSize; each size's width is half the height of the one
		// before, e.g. 3367.56 / 2 = 1683.78.
		string[] sizes = { "2381.10 3367.56", "1683.78 2381.10", "1190.55 1683.78", "841.89 1190.55" };
		for (int i = 0; i < sizes.Length; i++)
		{
			System.Drawing.PointF dims = new ReportConfigurator((Common.PageSize)i).pageDimensions;
			Assert.Equal(sizes[i], Points(dims.X, dims.Y));
		}
	}

	[Fact]
	public void ConvertDoublePadsToTheDecimalPlaces()
	{
		Assert.Equal("2.00", Common.ConvertDouble(2, 2));
		Assert.Equal("1.50", Common.ConvertDouble(1.5, 2));
	}
}
