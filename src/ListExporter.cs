/*
 * Offers overloads that export a DataView either to an Excel file through XLSReportMaker or to a
 * PDF through PDFReportMaker. Shorter overloads fill in defaults and delegate to fuller ones, so
 * every PDF path ends by building one PDFReportMaker and calling its MakeReport.
 */
using System.Data;


namespace DataListExporter
{
	/// <summary>
	/// Summary description for ListExporter.
	/// </summary>
	public class ListExporter
	{
		/// <summary>
		/// Page size for every PDF export. It is set to A4 here and changed by no member shown, so
		/// each defaulted overload builds a fresh A4 ReportConfigurator.
		/// </summary>
		private Common.PageSize size;
		public ListExporter()
		{	
			size = Common.PageSize.A4;
		}

		//----------------------------------------------------------
		// Functions relating to XSL List exporting
		//----------------------------------------------------------
		public void ExportXLS(DataView data, string file)
		{
			// Each call uses a new XLSReportMaker, whose own overloads fill in default headers and
			// columns.
			XLSReportMaker xls = new XLSReportMaker();
			xls.MakeReport(data,file);
		}

		public void ExportXLS(DataView data, string file, string[] headerText)
		{
			XLSReportMaker xls = new XLSReportMaker();
			xls.MakeReport(data,file,headerText);
		}

		public void ExportXLS(DataView data, string file, string[] headerText, string[] columns)
		{
			XLSReportMaker xls = new XLSReportMaker();
			xls.MakeReport(data,file,headerText,columns);
		}
	
		public void ExportPDF(DataView data, string file, string footer)
		{
			// Overloads without a configurator use a new A4 configurator and an empty title array,
			// with alternate colours off unless requested.
			this.ExportPDF(data,file, new ReportConfigurator(size),false,new string[]{},footer);
		}

		public void ExportPDF(DataView data, string file, bool useAltColors, string footer)
		{
			this.ExportPDF(data,file, new ReportConfigurator(size),useAltColors,new string[]{},footer);
		}
		
		public void ExportPDF(DataView data, string file, string[] headerText, string footer)
		{
			// headerText is passed as column headers, not as the title, which stays empty.
			this.ExportPDF(data,file, new ReportConfigurator(size),false,new string[]{},headerText,footer);
		}
		
		public void ExportPDF(DataView data, string file, bool useAltColors, string[] headerText, string footer)
		{
			this.ExportPDF(data,file, new ReportConfigurator(size),useAltColors,new string[]{},headerText,footer);
		}
		
		public void ExportPDF(DataView data, string file, ReportConfigurator conf, 
			                  bool useAltColors, string[] title, string footer)
		{
			PDFReportMaker report = new PDFReportMaker(data, conf, useAltColors, title, footer);
			report.MakeReport(file,"");
		}
		
		public void ExportPDF(DataView data, string file, ReportConfigurator conf, 
							  bool useAltColors, string[] title, string [] headerText, string footer)
		{
			PDFReportMaker report = new PDFReportMaker(data, conf, useAltColors, title, footer);
			// Empty columns and widths arrays are passed through unchanged to MakeReport.
			report.MakeReport(file,"",headerText,new string[]{},new int[]{});
		}

		public void ExportPDF(DataView data, string file, ReportConfigurator conf, 
			bool useAltColors, string[] title, string [] headerText, string [] columns, string footer)
		{
			PDFReportMaker report = new PDFReportMaker(data, conf, useAltColors, title, footer);
			report.MakeReport(file,"",headerText,columns,new int[]{});
		}
		
		public void ExportPDF(DataView data, string file, ReportConfigurator conf, 
			bool useAltColors, string[] title, string [] headerText, string [] columns, int[] widths, string footer)
		{
			// headerText, columns and widths reach MakeReport exactly as given, with no defaults
			// applied.
			PDFReportMaker report = new PDFReportMaker(data, conf, useAltColors, title, footer);
			report.MakeReport(file,"",headerText,columns,widths);
		}
	}
}
