/*
 * Builds a three-row table in memory and hands its default view to one ListExporter, which writes
 * it first as a spreadsheet and then as a PDF.
 */
using System;
using System.Data;
using System.IO;
using DataListExporter;

// Writes listing.xls and listing.pdf of a small table into the folder given as the first argument,
// else the current folder.
class Program
{
	static void Main(string[] args)
	{
		string folder = args.Length > 0 ? args[0] : ".";
		DataTable table = new DataTable("Encomendas");
		table.Columns.Add("Cliente", typeof(string));
		table.Columns.Add("Valor", typeof(decimal));
		table.Columns.Add("Data", typeof(DateTime));
		// Each array's values must follow the column order added above.
		table.Rows.Add(new object[] { "Ana Sousa", 120.50m, new DateTime(2024, 3, 5) });
		table.Rows.Add(new object[] { "Bruno Lima", 75m, new DateTime(2024, 4, 12) });
		table.Rows.Add(new object[] { "Carla Pinto", 310.25m, new DateTime(2024, 5, 20) });

		ListExporter exporter = new ListExporter();
		// Both exports read the same DefaultView, so both files list the same rows in the same
		// order.
		exporter.ExportXLS(table.DefaultView, Path.Combine(folder, "listing.xls"));
		exporter.ExportPDF(table.DefaultView, Path.Combine(folder, "listing.pdf"), true,
			new string[] { "Cliente", "Valor", "Data" }, "Listagem de encomendas");
		// GetFullPath resolves "." against the current folder, so the message shows an absolute
		// path.
		Console.WriteLine("listing.xls and listing.pdf written to " + Path.GetFullPath(folder));
	}
}
