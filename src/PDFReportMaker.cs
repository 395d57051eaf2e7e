/*
 * Renders the rows of a DataView as a paginated PDF table with the PDF4NET library, taking
 * colours, fonts, margins and section heights from a ReportConfigurator. The constructor builds
 * the brushes and pens and the printable height. MakeReport first sizes the columns, then caches
 * every configured font under a style-and-size key, then walks the rows. For each row it draws
 * headers and legends on each new page, breaks pages when the row or closing footer won't fit, and
 * writes the file. All drawing goes through helpers that add the configured margins, and a shared
 * vertical cursor, currentYPosition, tracks how far down the current page the output has reached.
 */
using System;
using System.Drawing;
using System.Data;
using System.IO;

using O2S.Components.PDF4NET;
using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET.Graphics.Shapes;
using O2S.Components.PDF4NET.Graphics.Fonts;

namespace DataListExporter {
	public class PDFReportMaker : IDisposable{
		
		#region declaracoes
		/// <summary>
		/// Supplies page size, margins, colours, fonts and section heights for every part of the
		/// report.
		/// </summary>
		private ReportConfigurator configurator;
		private string fileName;
		private float reportWidth;
		private float reportHeight;
		private float pageWidth;
		private float pageHeight;
		/// <summary>
		/// Lowest cursor position a detail row may reach: print-area height minus the page footer
		/// height, leaving room for the footer.
		/// </summary>
		private float maxPrintHeight;
		/// <summary>
		/// Fonts keyed as family_bold_underlined_italic_size; DrawText and DrawTextBox rebuild the
		/// same key, so every font they use must be added here first.
		/// </summary>
		private System.Collections.Hashtable usedFonts = null;
		/// <summary>
		/// Base TrueType fonts keyed by style without size, from which other sizes of the same
		/// style are derived.
		/// </summary>
		private System.Collections.Hashtable usedttfFonts = null;
		private DataView reportData;
	
    private PDFBrush blackBr;
    private PDFBrush whiteBr;
    private PDFBrush bkPageHeaderBrush;
    private PDFBrush fgPageHeaderBrush;
    private PDFBrush bkGroupHeaderBrush;
    private PDFBrush fgGroupHeaderBrush;
    private PDFBrush bkLegendBrush;
    private PDFBrush fgLegendBrush;
    private PDFBrush bkDetailOddBrush;
    private PDFBrush fgDetailOddBrush;
    private PDFBrush bkDetailEvenBrush;
    private PDFBrush fgDetailEvenBrush;
    private PDFBrush bkGroupFooterBrush;
    private PDFBrush fgGroupFooterBrush;
    private PDFBrush bkPageFooterBrush;
    private PDFBrush fgPageFooterBrush;
    
    private PDFPen gridLinePen;
    private PDFPen pen;
    private PDFPen pen15;
 
    /// <summary>
    /// Number printed in the page footer, seeded from the document's page count, so it continues
    /// after pages of an existing document.
    /// </summary>
    int pageNumber;


    /// <summary>
    /// Width in points of each printed column, relative to the print area; they sum to reportWidth
    /// minus 4.
    /// </summary>
    private float[] columnWidth;
    private string[] title;
    /// <summary>
    /// Starts as the table's column count and is reset by InicializaTamanhocolunas to the number of
    /// printed columns.
    /// </summary>
    private int ncols;
    private string footer;


		/// <summary>
		/// Vertical cursor measured from the top margin; each section draws at it and advances it
		/// by its own height, and ChangePage resets it to 0.
		/// </summary>
		private float currentYPosition = 0;
		private int actualPage = 0;
		/// <summary>
		/// When true, detail rows alternate between the normal and alternate colour pairs.
		/// </summary>
		private bool altColors = false;
		#endregion

    #region construtores
    public PDFReportMaker(DataView repData,ReportConfigurator config,bool useAltColors,string[] tit,string footer) {
			altColors = useAltColors;
			reportData = repData;
			configurator = config;
			title = tit;
			this.footer = footer;
			pageWidth = config.pageDimensions.X;
			pageHeight = config.pageDimensions.Y;
			RectangleF r = config.GetPagePrintArea();
			reportWidth = r.Width;
			reportHeight = r.Height;
			// Calls GetPagePrintArea again rather than reusing r; the result is the same height
			// reduced by the page footer.
			maxPrintHeight = configurator.GetPagePrintArea().Height - configurator.pageFooter.GetHeight();

      blackBr = new PDFBrush(new PDFColor( System.Drawing.Color.Black));
      whiteBr = new PDFBrush(new PDFColor( System.Drawing.Color.White));
      bkPageHeaderBrush= new PDFBrush(new PDFColor(config.pageHeader.backColor));
      fgPageHeaderBrush = new PDFBrush(new PDFColor(config.pageHeader.foreColor)); 
      bkGroupHeaderBrush = new PDFBrush(new PDFColor(config.groupHeader.backColor)); 
      fgGroupHeaderBrush = new PDFBrush(new PDFColor(config.groupHeader.foreColor)); 
      bkLegendBrush = new PDFBrush(new PDFColor(config.detailLegend.backColor)); 
      fgLegendBrush = new PDFBrush(new PDFColor(config.detailLegend.foreColor)); 
      bkDetailOddBrush = new PDFBrush(new PDFColor(config.detail.backColor)); 
      fgDetailOddBrush = new PDFBrush(new PDFColor(config.detail.foreColor)); 
      bkDetailEvenBrush = new PDFBrush(new PDFColor(config.detail.backColorAlt)); 
      fgDetailEvenBrush = new PDFBrush(new PDFColor(config.detail.foreColorAlt)); 
      bkGroupFooterBrush = new PDFBrush(new PDFColor(config.groupFooter.backColor)); 
      fgGroupFooterBrush = new PDFBrush(new PDFColor(config.groupFooter.foreColor)); 
      bkPageFooterBrush = new PDFBrush(new PDFColor(config.pageFooter.backColor)); 
      fgPageFooterBrush = new PDFBrush(new PDFColor(config.pageFooter.foreColor)); 

      gridLinePen = new PDFPen(new PDFColor(config.gridColor));
      pen = new PDFPen(new PDFColor(System.Drawing.Color.Black), 0.5f);
      pen15 = new PDFPen(new PDFColor(System.Drawing.Color.Black), 1.2f);

      // Provisional value; MakeReport replaces it once the printed column list is known.
      ncols = reportData.Table.Columns.Count;

      
		}
    #endregion

    /// <summary>
    /// Registers each font at most once: a new style creates a TrueTypeFont from a System.Drawing
    /// font, while a known style at a new size is derived from the cached base font, and a
    /// style-and-size key already present is skipped.
    /// </summary>
    private void PreparePDFFonts(FontType[] fonts){
      foreach(FontType ft in fonts){
        // Key without size, e.g. "Arial_True_False_False"; the sized key appends "_10" for a
        // 10-point font.
        string nft = ft.fontFamily + "_" + ft.isBold.ToString() + "_"+ft.isUnderlined.ToString() + "_" +ft.isItalic.ToString();
        string nftsize = nft + "_" + ft.fontSize.ToString();
        if(!usedFonts.ContainsKey(nftsize)){
          TrueTypeFont ftt;
          if(!usedttfFonts.Contains(nft)){

            FontStyle fs = (ft.isBold ? FontStyle.Bold : 0) | (ft.isItalic ? FontStyle.Italic : 0) | (ft.isUnderlined ? FontStyle.Underline : 0);
            System.Drawing.Font fx = new Font(ft.fontFamily, ft.fontSize, fs);
            ftt = new TrueTypeFont(fx, true, false);
          
            usedttfFonts.Add(nft, ftt);
          }
          else
            ftt = new TrueTypeFont((TrueTypeFont) usedttfFonts[nft], ft.fontSize);
          usedFonts.Add(nftsize, ftt);
          
        }
      }
    }

    /// <summary>
    /// Computes columnWidth in two passes: initial widths come from percentages, header text or
    /// column names, and the widths are then rescaled so they fill the print width minus 4.
    /// </summary>
    private void InicializaTamanhocolunas(string[] hText, string[] columns, int[] widths) {
      if(columns.Length>0)
        ncols = columns.Length;
      else
        ncols = reportData.Table.Columns.Count;

      // Rebuilt on every call, so a second MakeReport with other columns gets fresh widths.
      columnWidth = new float[ncols];
      // Inicializar colunas com os cabeçalhos
      for(int i = 0; i<ncols;i++)
        if(widths.Length>i)
          columnWidth[i]= widths[i]*(reportWidth-4)/100;
        else if(hText.Length>i){
            // Without percentages, a column starts at the measured width of its header text, or of
            // its column name when no header is given.
            columnWidth[i] = Common.MeasureString(hText[i],configurator.detail.usedFonts[0]);
        }
        else
          columnWidth[i] = Common.MeasureString(reportData.Table.Columns[columns[i]].ColumnName,configurator.detail.usedFonts[0]);

      // Atualziar as colunas com os tamanhos a partir das celulas
      float totalSize = 0;
    
      // Only when no percentages were given, each column is widened to fit its longest cell text
      // plus 6 points of padding; dates are measured in the yyyy-MM-dd form.
      for(int i=0;i<ncols;i++){
        // verificar o comprimento mínimo das colunas a partir dos valores existentes nas celulas
        if(widths.Length==0){
          for(int j=0;j<reportData.Count;j++){
            string cname = reportData.Table.Columns[i].ColumnName;
            if(columns.Length>0)
              cname = columns[i];
            float size = 0;
            Type type = reportData.Table.Columns[cname].DataType;
            string paux = reportData[j][cname].ToString(); 
            if(type.Equals(typeof(System.DateTime)) && paux!=string.Empty)
              paux = Convert.ToDateTime(reportData[j][cname]).ToString("yyyy-MM-dd");                    
            size = Common.MeasureString(paux  ,configurator.detail.usedFonts[0])+6;      
            
            if(size>columnWidth[i])
              columnWidth[i]=size;
          }
        }
        totalSize += columnWidth[i];
      }
      // tornar a soma dos comprimentos ao tamanho da pagina
      for(int i=0;i<ncols;i++){
        
        // Proportional rescale: with reportWidth 204 and measured widths 100 and 300, the total
        // 400 maps to 200, giving 50 and 150; percentages summing to 100 already total reportWidth
        // minus 4 and stay unchanged.
        columnWidth[i]= (columnWidth[i]*(reportWidth-4))/totalSize;
      }

    }

    #region funções necessárias a criação da estrutura do pdf
    /// <summary>
    /// Shortcut that prints every column with default headers and measured widths into a new
    /// document.
    /// </summary>
    public string MakeReport(string file, string actualdoc) {
      return MakeReport(file,actualdoc,new string[0],new string[0],new int[0]); 
    }

    /// <summary>
    /// Builds the PDF in one pass and saves it to file, returning that path. An empty actualdoc
    /// starts a new document, otherwise the document is built from actualdoc and its page size is
    /// used. Columns must be sized before fonts are cached and fonts must be cached before any
    /// drawing.
    /// </summary>
    public string MakeReport(string file,string actualdoc, string[] headerText, string[] columns, int[] widths) {
		
			fileName = file;

      // An empty column list means every table column, in table order.
      if(columns.Length == 0){
        columns = new string[reportData.Table.Columns.Count];
        for(int i = 0; i<columns.Length;i++)
          columns[i]= reportData.Table.Columns[i].ColumnName;
      }
			
      InicializaTamanhocolunas(headerText, columns, widths);

      // ler fontes a serem usadas no pdf
      usedFonts = new System.Collections.Hashtable();
      // Both caches are recreated per report, so fonts from an earlier call aren't reused.
      usedttfFonts = new System.Collections.Hashtable();

      PreparePDFFonts(configurator.ChapterCover.usedFonts);
      PreparePDFFonts(configurator.detail.usedFonts);
      PreparePDFFonts(configurator.detailLegend.usedFonts);
      PreparePDFFonts(configurator.groupHeader.usedFonts);
      PreparePDFFonts(configurator.groupFooter.usedFonts);
      PreparePDFFonts(configurator.pageFooter.usedFonts);
      PreparePDFFonts(configurator.pageHeader.usedFonts);
      PreparePDFFonts(configurator.reportfooter.usedFonts);
      PreparePDFFonts(configurator.reportHeader.usedFonts);

      /////// Inicializar documento
      PDFDocument doc;
      if(actualdoc.Trim().Equals("")){
        doc = new PDFDocument();
        doc.PageWidth = pageWidth;
        doc.PageHeight = pageHeight;
        doc.DocumentInformation.Author = "";
        // Page size comes from the configurator only for a new document; an opened document keeps
        // its own.
        doc.DocumentInformation.Title = "Listing of DataTable '" + reportData.Table.TableName + "'";
      }
      else{
        doc = new PDFDocument(actualdoc);
        pageWidth = doc.PageWidth;
        pageHeight = doc.PageHeight;
      }

      DateTime localGenerationDate = DateTime.Now;
      
      actualPage = 1;
      int numberOfRecords = 0;
      currentYPosition = 0;

      PDFPage pageR = doc.AddPage();
      // Read after AddPage, so the first printed number counts the existing pages plus this one.
      pageNumber = doc.Pages.Count;

      // loop de inserção de dados
      for(int rowNumber = 0, groupRow=0; rowNumber<reportData.Count;rowNumber++){
        // The first page gets its header and legend here; later pages get them right after a page
        // break.
        if(rowNumber==0){
          PrintPageHeader(ref pageR);
          PrintDetailLegend(ref pageR, headerText, columns);
        }
        // Calcular tamanho das linhas
        float calcHeight = CalculateDetailHeight(reportData[rowNumber], columns);
        
        string footerText;
        string pageNo;
        // Se página está cheia => gerar uma nova página
        if(currentYPosition + calcHeight > maxPrintHeight || (rowNumber == reportData.Count-1 && (currentYPosition + calcHeight + configurator.groupFooter.GetHeight() > maxPrintHeight))){
          // Closes the current page with the grid's bottom line, then prints a timestamp with the
          // footer text at the left and the page number at reportWidth.
          PrintGroupFooter(ref pageR, reportData[rowNumber]);
          footerText = System.DateTime.Now.ToString()+"\t\t\t"+footer;
          pageNo = pageNumber.ToString();
          PrintPageFooter(ref pageR, footerText, true);
          PrintPageFooter(ref pageR, pageNo, false);


					pageR =  ChangePage(ref doc);
          pageNumber++;
          groupRow = 0;
            
          PrintPageHeader(ref pageR);
          PrintDetailLegend(ref pageR, headerText, columns);
        }
      
        // Draws the row at the cursor with the height calculated above, then advances the cursor
        // by it.
        printDetail(ref pageR, reportData[rowNumber],groupRow,columns, calcHeight);
        
        numberOfRecords++;
        groupRow++;
       
        // Acabado!
        if(rowNumber == reportData.Count-1){
          PrintGroupFooter(ref pageR, reportData[rowNumber]);
          footerText = System.DateTime.Now.ToString()+"\t\t\t"+footer;
          pageNo = pageNumber.ToString();
          PrintPageFooter(ref pageR, footerText, true);
          PrintPageFooter(ref pageR, pageNo, false);
        }
			}
      
      // gerar ficheiro
			if(System.IO.File.Exists(fileName)){
				// An existing target file is deleted first; if that fails, an exception naming the
				// file is thrown and nothing is saved.
				try{
					System.IO.File.Delete(fileName);
				}
				catch{
					throw new Exception("Ficheiro de destino do report não pôde ser apagado: "+fileName);
				}
			}
			doc.SaveToFile(fileName);
			doc= null;
			return fileName;
		}

    /// <summary>
    /// Row height is the detail line height times the most wrapped lines of any cell. Example: line
    /// height 12 and a cell wrapping into 3 lines within its width minus 6 gives 36.
    /// </summary>
    private float CalculateDetailHeight(DataRowView dr, string[] columns) {
      float resHeight = configurator.detail.GetHeight();
      float lineHeight = resHeight;

     for (int j = 0; j < ncols; j++) {
         Type type = reportData.Table.Columns[columns[j]].DataType;
         String dataCell = dr[columns[j]].ToString();
         if(type.Equals(typeof(System.DateTime)) && dataCell!=string.Empty)
            dataCell = Convert.ToDateTime(dr[columns[j]]).ToString("yyyy-MM-dd HH:mm");
			string []toPrint = Common.AdjustStringToColumn(columnWidth[j]-6, dataCell,configurator.detail.usedFonts[0],false, true);
			if(toPrint.Length * lineHeight > resHeight)
				resHeight = toPrint.Length *lineHeight;
			}
       
      return resHeight;
		}
    #endregion


    /// <summary>
    /// Starts a new page and resets the cursor to its top; the caller keeps the returned page,
    /// which is why pages are passed by ref.
    /// </summary>
    private PDFPage ChangePage(ref PDFDocument pdf) {
			actualPage++;
			currentYPosition =0;
      return pdf.AddPage();
    }

    /// <summary>
    /// Prints the title lines, only if there are any and the page header has a height. Lines before
    /// an "&lt;info&gt;" marker use the page header font, lines after it use the group header font.
    /// </summary>
    private void PrintPageHeader(ref PDFPage page) {
      if(title.Length>0 && configurator.pageHeader.GetHeight()>0){
        PDFTextFormatOptions tfo = new PDFTextFormatOptions();
        tfo.ClipText = ClipText.ClipByWords;
        tfo.Align  = TextAlign.TopLeft;
        FontType f1 = configurator.pageHeader.usedFonts[0];
        FontType f2 = configurator.groupHeader.usedFonts[0]; 
        string st1 = "";
        int j = 0;
        float height = configurator.pageHeader.GetHeight()-2;
        bool hasinfo = false;
        foreach(string s in title){
          if(s == "<info>"){
            hasinfo = true;
            break;
          }
          st1 = st1 + s + "\n";
          j++;
        }
        if(hasinfo){
          string st2 = "";
          for(int i=j+1;i<title.Length;i++){
            st2 = st2 + title[i] + "\n";
          }
          // Each block's height is the header height minus 20 per line of the other block.
          // Example: header 100 and {"A","B","<info>","C"} give j 2, a first box of 80 and a
          // second of 60, so the cursor advances 140.
          int th = (title.Length-(j+1))*20;
          height = configurator.pageHeader.GetHeight()-th;
          DrawTextBox(ref page, st1, f1,2,currentYPosition+2, reportWidth, height, tfo);
          currentYPosition += height;
          int thh = j*20;
          height = configurator.pageHeader.GetHeight()-thh;
          DrawTextBox(ref page, st2, f2,2,currentYPosition-2, reportWidth, height, tfo);
          currentYPosition += height;
        }
        else{
          // Without the marker a single box 30 points taller than the configured header is used.
          height = configurator.pageHeader.GetHeight()+30;
          DrawTextBox(ref page, st1, f1,2,currentYPosition+2, reportWidth, height, tfo);
          currentYPosition += height;
        }

      }
    }



    private void PrintPageFooter(ref PDFPage page) {}

    /// <summary>
    /// Draws the column title bar: a filled rectangle, each column's title inset by 2 points, and
    /// vertical grid lines between columns.
    /// </summary>
    private void PrintDetailLegend(ref PDFPage page, string[] hText, string[] columns) {
      FontType[] usedFonts = configurator.detailLegend.usedFonts;
			FontType ft = usedFonts[0];

			float height = configurator.detailLegend.GetHeight();
		    
			DrawRectangle(ref page, gridLinePen, bkLegendBrush,currentYPosition, 0, reportWidth, height -1);
      
      // Legend texts default to the printed columns' names. Header text entries replace them
      // from the first column on.
      string[] s = new string[reportData.Table.Columns.Count];
      for(int i=0;i<ncols;i++)
        s[i] = columns[i];
      
      // Header texts replace names by position and are indented by nine spaces; any columns past
      // the header count keep their names.
      if(hText.Length>0){
        for(int i=0;i<hText.Length;i++)
          s[i] = "         " + hText[i];
      }
      PDFTextFormatOptions tfo = new PDFTextFormatOptions();
      tfo.ClipText = ClipText.ClipByWords;
      tfo.Align = TextAlign.TopLeft;
      tfo.BreakLongWords = false;
      
      DrawTextBox(ref page, s[0], ft, 2, currentYPosition, columnWidth[0], height,tfo,fgLegendBrush);
      float pos = columnWidth[0];
      for(int i=1;i<ncols;i++){
        DrawTextBox(ref page, s[i], ft, pos + 2, currentYPosition, columnWidth[i], height, tfo, fgLegendBrush);
        DrawLine(ref page, gridLinePen, pos, currentYPosition, pos, currentYPosition + height -1);
        pos += columnWidth[i];

      }
      currentYPosition += height;

		}

          
    /// <summary>
    /// Draws one row: a background band, outer vertical borders, then each cell clipped to its
    /// column width minus 4 with type-based alignment. Cells are separated by grid lines that start
    /// 1 point above the row so they meet the previous row.
    /// </summary>
    private void printDetail(ref PDFPage page, DataRowView dr, int ind, string[] columns, float height ) {

      if(columns.Length == 0){
        columns = new string[ncols];
        for(int i = 0; i<ncols;i++)
          columns[i]= reportData.Table.Columns[i].ColumnName;
      }

      FontType[] usedFonts = configurator.detail.usedFonts;
			FontType ft = usedFonts[0];
      PDFBrush textBrush;
      // The first row on each page (ind 0) uses the detail colours; odd indexes use the alternate
      // pair when altColors is set.
      if(altColors && ind%2!=0){
        DrawRectangle(ref page, null, bkDetailEvenBrush, currentYPosition, 0, reportWidth, height);
        textBrush = fgDetailEvenBrush;
      }
      else{
        DrawRectangle(ref page, null, bkDetailOddBrush, currentYPosition, 0, reportWidth, height);
        textBrush = fgDetailOddBrush;
      }
      
      DrawLine(ref page, gridLinePen, 0, currentYPosition-1, 0, currentYPosition + height);
      DrawLine(ref page, gridLinePen, reportWidth, currentYPosition- 1, reportWidth, currentYPosition + height);
      PDFTextFormatOptions tfo = new PDFTextFormatOptions();
      tfo.ClipText = ClipText.ClipByWords;
      Type type = reportData.Table.Columns[columns[0]].DataType;
      tfo.Align=GetDataTypeAlignment(type);
      string res = dr[columns[0]].ToString(); 
      if(type.Equals(typeof(System.DateTime)) && res!=string.Empty)
        res = Convert.ToDateTime(dr[columns[0]]).ToString("yyyy-MM-dd");                    
      DrawTextBox(ref page, res  ,ft,2,currentYPosition + 2,columnWidth[0]-4,height,tfo, textBrush);
      float pos = columnWidth[0];
      for(int i=1;i<ncols;i++){
        tfo = new PDFTextFormatOptions();
        tfo.ClipText = ClipText.ClipByWords;
        type = reportData.Table.Columns[columns[i]].DataType;
        tfo.Align=GetDataTypeAlignment(type);
        res = dr[columns[i]].ToString(); 
        if(type.Equals(typeof(System.DateTime)) && res!=string.Empty)
          res = Convert.ToDateTime(dr[columns[i]]).ToString("yyyy-MM-dd HH:mm");                    
        DrawTextBox(ref page, res  ,ft,pos + 2,currentYPosition + 2,columnWidth[i]-4,height,tfo, textBrush);
        DrawLine(ref page, gridLinePen, pos, currentYPosition-1, pos, currentYPosition + height);
        pos += columnWidth[i];

      }
      
      currentYPosition += height;
		}

    /// <summary>
    /// Decimal and Double are right-aligned; every other type, listed or not, is top-left.
    /// </summary>
    private TextAlign GetDataTypeAlignment(Type type) {
      TextAlign al = TextAlign.TopLeft;
      switch(type.ToString()){
        case "System.Int32":
          al = TextAlign.TopLeft;
          break;
        case "System.Single":
          al = TextAlign.TopLeft;
          break;
        case "System.Int16":
          al = TextAlign.TopLeft;
          break;
        case "System.Decimal":
          al = TextAlign.TopRight;
          break;
        case "System.String":
          al = TextAlign.TopLeft;
          break;
        case "System.Double":
          al = TextAlign.TopRight;
          break;
        case "System.DateTime":
          al = TextAlign.TopLeft;
          break;
        case "System.Boolean":
          al = TextAlign.TopLeft;
          break;
      
      }
      return al;
    }

    /// <summary>
    /// Closes the table with a horizontal line at the cursor and reserves the group footer height
    /// below it.
    /// </summary>
    private void PrintGroupFooter(ref PDFPage page,DataRowView dr) {
      DrawLine(ref page, gridLinePen, 0, currentYPosition, reportWidth, currentYPosition);
      
      currentYPosition+= configurator.groupFooter.GetHeight();
    }

    /// <summary>
    /// aux chooses position: true puts the text at the left margin, false at x = reportWidth; both
    /// sit at reportHeight below the top margin.
    /// </summary>
    private void PrintPageFooter(ref PDFPage page, string footerText, bool aux){
      if(aux){
        DrawText(ref page, footerText,configurator.pageFooter.usedFonts[0], configurator.leftMargin, reportHeight, TextAlign.TopLeft, fgPageFooterBrush);
      }
      else{
        DrawText(ref page, footerText,configurator.pageFooter.usedFonts[0], reportWidth, reportHeight, TextAlign.TopLeft, fgPageFooterBrush);
      }
    }
    #region funções gráficas

    /// <summary>
    /// Note the argument order: top comes before left, and both get the configured margins added.
    /// </summary>
    private void DrawRectangle(ref PDFPage page, PDFPen p, PDFBrush b, float top, float left, float width, float height){
      page.Canvas.DrawRectangle(p,b,configurator.leftMargin+left, configurator.topMargin+top, width, height);
		}

    private void DrawRectangle(ref PDFPage page, PDFPen p, float top, float left, float width, float height){
      DrawRectangle(ref page, p ,null, top, left, width, height);
		}
     
    /// <summary>
    /// Coordinates are relative to the print area; the margins are added here.
    /// </summary>
    private void DrawLine(ref PDFPage page, PDFPen p, float x1, float y1, float x2, float y2){
        page.Canvas.DrawLine(p,configurator.leftMargin+x1, configurator.topMargin+y1,configurator.leftMargin+x2, configurator.topMargin+y2);
		}

    private void DrawLine(ref PDFPage page, float x1, float y1, float x2, float y2){
      DrawLine(ref page, pen, x1,y1,x2,y2);
		}

    private void DrawText(ref PDFPage p ,string text, FontType ft, float x, float y, TextAlign al ) {
      DrawText(ref p, text, ft, x,y,al,blackBr );
		}
		/// <summary>
		/// Only y gets the top margin; callers pass x already absolute. Empty or null text draws
		/// nothing.
		/// </summary>
		private void DrawText(ref PDFPage p ,string text, FontType ft, float x, float y, TextAlign al, PDFBrush textBrush) {
			if(text==null || text.Equals("")) return;

      string n = ft.fontFamily + "_" + ft.isBold.ToString() + "_" + ft.isUnderlined.ToString() + "_"+ ft.isItalic.ToString() + "_" + ft.fontSize.ToString();
      // The font must be in usedFonts under this key; PreparePDFFonts builds keys the same way.
      p.Canvas.DrawText(text, ((TrueTypeFont)usedFonts[n]), null, textBrush, x, configurator.topMargin + y, 0, al );
		}

     

    private void DrawTextBox(ref PDFPage p ,string text, FontType ft, float x, float y, float width, float height ,PDFTextFormatOptions tfo ) {
      DrawTextBox(ref p, text, ft, x,y,width, height, tfo, blackBr);
    }

    /// <summary>
    /// Both coordinates are shifted by the margins; empty text returns early, which header and
    /// legend loops rely on for blank entries.
    /// </summary>
    private void DrawTextBox(ref PDFPage p ,string text, FontType ft, float x, float y, float width, float height, PDFTextFormatOptions tfo, PDFBrush textBrush) {
      if(text.Equals("")) return;

      string n = ft.fontFamily + "_" + ft.isBold.ToString() + "_" + ft.isUnderlined.ToString()+ "_" + ft.isItalic.ToString() + "_" + ft.fontSize.ToString();
      p.Canvas.DrawTextBox(text, ((TrueTypeFont)usedFonts[n]), null, textBrush, configurator.leftMargin + x, configurator.topMargin + y, width, height, tfo);
		}

    private void DrawText(ref PDFPage p ,string text, FontType ft, float x, float y) {
      DrawText(ref p, text,ft, x,y,TextAlign.BottomLeft );
		}

    /// <summary>
    /// Draws text with a thin box around it, sized from the measured text width plus 6 and the font
    /// size plus 3.
    /// </summary>
    private void DrawBorderText(ref PDFPage p ,string text,FontType f, float x, float y) {
      if(text.Equals("")) return;

      DrawText(ref p,text, f, x, y, TextAlign.BottomLeft);
      // Uses a new TrueTypeFont rather than the cache, so it works for fonts PreparePDFFonts never
      // saw.
      TrueTypeFont ft = CreateTrueTypeFont(f);
      float s = ft.MeasureString(text); 
      DrawRectangle(ref p, pen, y-3, x-2, s+6, ft.Size + 3);
      ft = null;

    }

     
    /// <summary>
    /// Embeds the image as JPEG at quality 50, placed relative to the margins.
    /// </summary>
    private void DrawImage(ref PDFPage p, Image logo, float x, float y, float width, float height) {      
      PDFImage pLogo = new PDFImage(logo);
      pLogo.Compression = ImageCompression.JPEG;
      pLogo.ImageQuality = 50;
      p.Canvas.DrawImage(pLogo,configurator.leftMargin +  x, configurator.topMargin + y, width, height);
    }

    /// <summary>
    /// The System.Drawing font is disposed once the TrueTypeFont has been built from it.
    /// </summary>
    private TrueTypeFont CreateTrueTypeFont(FontType ft) {
      FontStyle fs = (ft.isBold ? FontStyle.Bold : 0) | (ft.isItalic ? FontStyle.Italic : 0) | (ft.isUnderlined ? FontStyle.Underline : 0);
      Font f = new Font(ft.fontFamily, ft.fontSize, fs);
      TrueTypeFont ftt = new TrueTypeFont(f, false, false);

      f.Dispose();
      f = null;
      return ftt;
    }

    #endregion
    /// <summary>
    /// Disposes the data view and drops references to fonts, brushes and pens. Each risky step is
    /// wrapped so an exception there, such as caches still null when MakeReport never ran, doesn't
    /// stop the rest.
    /// </summary>
    public void Dispose(){
      try{
        reportData.Dispose();
        reportData = null;
      }
      catch{}

      try{
        int len = usedFonts.Count;
        for(int i=0;i<len;i++)
          usedFonts[i]=null;
      }
      catch{}
      

      try{
        int len = usedttfFonts.Count;
        for(int i=0;i<len;i++)
          usedttfFonts[i]=null;
      }
      catch{}

      usedttfFonts = null;
      usedFonts = null;
            
      blackBr = null;
      whiteBr = null;
      
      pen = null;
      pen15 = null;

      bkPageHeaderBrush = null;
      fgPageHeaderBrush = null;
      bkGroupHeaderBrush = null;
      fgGroupHeaderBrush = null;
      bkLegendBrush = null;
      fgLegendBrush = null;
      bkDetailOddBrush = null;
      fgDetailOddBrush = null;
      bkDetailEvenBrush = null;
      fgDetailEvenBrush = null;
      bkGroupFooterBrush = null;
      fgGroupFooterBrush = null;
      bkPageFooterBrush = null;
      fgPageFooterBrush = null;
    }
  }
}
