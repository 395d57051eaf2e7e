/*
 * Supplies layout and formatting support for list exports: FontType describes a font,
 * ReportSection holds colours, fonts and a height in points for one band of a report, and
 * ReportConfigurator derives page size and margins in points from a paper size and creates default
 * sections. Common converts centimetres to points, formats numbers and Portuguese long dates, and
 * measures text with PDF4NET TrueType fonts to split it into pieces that fit a column width.
 * XLSReportMaker writes a DataView to the first sheet of a C1Excel workbook, with a header row
 * first.
 */
using System;
using System.Drawing;
using System.Data;
using O2S.Components.PDF4NET;
using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET.Graphics.Fonts;
using C1.C1Excel;


namespace DataListExporter
{
	/// <summary>
	/// Summary description for FontType.
	/// </summary>
	public class FontType
	{
		public string fontFamily;
		public float fontSize;
		public bool isBold;
		public bool isItalic;
		public bool isUnderlined;

		/// <param name="family">Name of the desired font</param>
		/// <param name="size">Font size in Points</param>
		/// <param name="underline">True if the font is underlined</param>
		/// <param name="italic">True if the font is italic</param>
		public FontType(string family, float size, bool bold, bool italic, bool underline)
		{			
			this.fontFamily = family;
			this.fontSize = size;
			this.isBold = bold;
			this.isItalic = italic;
			this.isUnderlined = underline;

		}

		/// <summary>
		/// Copies family name, size and style flags from a System.Drawing Font; Size is in the
		/// font's own unit, which is points for a Font created without a unit.
		/// </summary>
		public FontType(Font f)
		{
			this.fontFamily = f.FontFamily.Name;
			this.fontSize =	f.Size;
			this.isBold = f.Bold;
			this.isItalic = f.Italic;
			this.isUnderlined = f.Underline;
		}
        
        /// <summary>
        /// Default font is Arial 12 with no style, while ReportSection's own default is Arial 10.
        /// </summary>
        public FontType()
        {
            this.fontFamily = "Arial";
            this.fontSize = 12;
            this.isBold = false;
            this.isItalic = false;
            this.isUnderlined = false;
        }
	}

	/// <summary>
	/// Summary description for ReportConfigurator.
	/// </summary>
	public class ReportConfigurator
	{
		public ReportSection reportHeader;
		public ReportSection reportfooter;

		public ReportSection pageHeader;
		public ReportSection pageFooter;

		public ReportSection detailLegend;
		public ReportSection groupHeader;
		public ReportSection groupFooter;
		public ReportSection detail;
        public ReportSection ChapterCover;

		/// <summary>
		/// Page Dimensions in PostScript points
		/// </summary>
		public PointF pageDimensions;

		//------------------------------------------
		// Page printArea margins in points
		//------------------------------------------
		public float leftMargin;
		public float rightMargin;
		public float topMargin;
		public float bottomMargin;
		
        
		public Color gridColor = Color.White;

		public ReportConfigurator(Common.PageSize pageSize)
		{
			CalculatePagedimensions(pageSize);
			// Must run after CalculatePagedimensions because it reads pageDimensions. Margins are
			// fractions of the page: 5% of the width on the left, 3% on the right and 5% of the
			// height at top and bottom, which for A4 gives about 29.76, 17.86 and 42.09 points.
			leftMargin = this.pageDimensions.X * 0.05f; 
			rightMargin = this.pageDimensions.X * 0.03f; 
			topMargin = this.pageDimensions.Y * 0.05f; 
			bottomMargin = this.pageDimensions.Y * 0.05f;
			// Numeric arguments are centimetres that SetHeight turns into points: 0.5 cm gives
			// about 14.17 points and 0.8 cm about 22.68, while sections made with no argument
			// start at height 0.
			reportHeader = new ReportSection();
			reportfooter = new ReportSection();
			pageHeader = new ReportSection();
			pageFooter = new ReportSection(0.5f);
			detailLegend = new ReportSection(0.5f);
			groupHeader = new ReportSection(0.5f);
			groupFooter = new ReportSection(0.5f);
			detail = new ReportSection(0.8f);
            ChapterCover = new ReportSection();
		}

		/// <summary>
		/// Page height minus bottom margin, about 799.80 points for A4.
		/// </summary>
		public float GetMaxY()
		{
			return this.pageDimensions.Y - bottomMargin;
		}

		/// <summary>
		/// Page width minus right margin, about 577.42 points for A4.
		/// </summary>
		public float GetMaxX()
		{
			return this.pageDimensions.X - rightMargin;
		}

		/// <summary>
		/// For A4 this is about 547.65 by 757.70 points, starting at the left and top margins.
		/// </summary>
		public RectangleF GetPagePrintArea()
		{
			return new RectangleF(leftMargin,topMargin,
				this.pageDimensions.X - leftMargin - rightMargin,
				this.pageDimensions.Y - topMargin - bottomMargin);
		}


		private void CalculatePagedimensions(Common.PageSize pageSize)
		{
			// A4 is 21 by 29.7 cm at 72 points per inch, and every other size is built from these
			// two values, so an enum value outside the switch keeps A4.
			float a4Width = 595.2756f;        // 1Cm = 0.393701 inch = 0.393701*72 points
			float a4Height = 841.8898f;       // 1Cm = 0.393701 inch = 0.393701*72 points
			float pageWidth = a4Width;
			float pageHeight = a4Height;
			
			switch(pageSize)
			{
				case Common.PageSize.A0:
					pageWidth = 4 * a4Width;
					pageHeight = 4 * a4Height;
					break;
				
				// A1 comes out at about 1683.78 by 2381.10 points.
				case Common.PageSize.A1:
					pageWidth = 2 * a4Height;
					pageHeight = 4 * a4Width;
					break;
				
				case Common.PageSize.A2:
					pageWidth = 2 * a4Width;
					pageHeight = 2 * a4Height;
					break;
				
				// A3 is portrait, about 841.89 by 1190.55 points.
				case Common.PageSize.A3:
					pageWidth = a4Height;
					pageHeight = 2 * a4Width;
					break;

				case Common.PageSize.A4:
					pageWidth = a4Width;
					pageHeight = a4Height;
					break;

				// A5 is about 420.94 by 595.28 points.
				case Common.PageSize.A5:
					pageWidth = a4Height / 2;
					pageHeight = a4Width;
					break;
			}
			
			this.pageDimensions = new PointF(pageWidth,pageHeight);
		}
	}


	/// <summary>
	/// Summary description for Section.
	/// </summary>
	public class ReportSection : IDisposable
	{
		public Color backColor = Color.White;
		public Color foreColor = Color.Black;

		public Color backColorAlt = Color.LightCyan;
		public Color foreColorAlt = Color.Black;

		public FontType[] usedFonts;

		/// <summary>
		/// Height in points, set by SetHeight or taken from the fonts, and read through GetHeight.
		/// </summary>
		private float sectionHeight;

		public ReportSection()
		{
			this.usedFonts = new FontType[1];
			this.usedFonts[0] = new FontType("Arial",10,false,false,false);
			this.sectionHeight = 0;
		}

		public ReportSection(float height)
		{
			this.usedFonts = new FontType[1];
			this.usedFonts[0] = new FontType("Arial",10,false,false,false);

			this.SetHeight(height);
		}

		/// <summary>
		/// Height here is the largest font size plus 2, without the 4-point padding SetHeight adds,
		/// so a single 10-point font gives 12. A null array throws NullReferenceException in
		/// GetMaxFontHeight.
		/// </summary>
		public ReportSection(FontType[] fonts)
		{
			this.usedFonts = fonts;
			this.sectionHeight = this.GetMaxFontHeight();
		}

		public ReportSection(FontType[] fonts, float height)
		{
			this.usedFonts = fonts;
			this.SetHeight(height);

		}

		public ReportSection(FontType font, float height)
		{
			this.usedFonts = new FontType[1];
			this.usedFonts[0] = font;
			this.SetHeight(height);
		}

		/// <summary>
		/// Same height rule as the array constructor: font size plus 2.
		/// </summary>
		public ReportSection(FontType font)
		{
			this.usedFonts = new FontType[1];
			this.usedFonts[0] = font;
			this.sectionHeight = GetMaxFontHeight();
		}

        public float GetHeight()
		{
			return this.sectionHeight;
		}

		/// <param name="height">Section height in centimeters</param>
		public void SetHeight(float height)
		{
			// Zero or negative means derive from the fonts: largest size + 2 + 4, so 16 for the
			// default Arial 10. Positive values are centimetres, with 1 cm giving about 28.35
			// points.
			if(height <= 0)
				this.sectionHeight = GetMaxFontHeight() + 4;
			else
				this.sectionHeight = Common.cm2dot(height, 72);
		}

		/// <summary>
		/// Copies the array into one a slot larger, keeping earlier fonts in order. The stored
		/// height is not recomputed, so SetHeight must be called afterwards if it should reflect
		/// the new font.
		/// </summary>
		public void AddFont(FontType f)
		{
			FontType[] val = new FontType[usedFonts.Length + 1];
			for (int i=0;i<usedFonts.Length;i++)
			{
				val[i] = usedFonts[i];
			}
			val[usedFonts.Length] = f;
			usedFonts = val;
		}

		/// <summary>
		/// After this, SetHeight(0) yields 4 points because no font contributes.
		/// </summary>
		public void EmptyUsedFonts()
		{
			usedFonts = new FontType[0];
		}

		private float GetMaxFontHeight()
		{
			float maxHeight = 0;
			foreach(FontType f in usedFonts)
			{
				if(f.fontSize + 2 > maxHeight)
					maxHeight = f.fontSize + 2;
			}
			return maxHeight;
		}

		#region IDisposable Members

		/// <summary>
		/// Only drops the font array; afterwards AddFont and any font-based height calculation
		/// throw NullReferenceException.
		/// </summary>
		public void Dispose()
		{
			this.usedFonts = null;
		}
		#endregion
	}

	public class Common
	{

		/// <summary>
		/// Converte uma data no formado extenso para portugal
		/// </summary>
		public static string extensoData( DateTime dat )
		{
			string mes="";
			// The day is not zero-padded and month 3 gives "Março"; the default branch is never
			// reached because DateTime.Month is always 1 to 12.
			switch( dat.Month)
			{
				case 1: mes = "Janeiro";break;
				case 2: mes = "Fevereiro";break;
				case 3: mes = "Março";break;
				case 4: mes = "Abril";break;
				case 5: mes = "Maio";break;
				case 6: mes = "Junho";break;
				case 7: mes = "Julho";break;
				case 8: mes = "Agosto";break;
				case 9: mes = "Setembro";break;
				case 10: mes = "Outubro";break;
				case 11: mes = "Novembro";break;
				case 12: mes = "Dezembro";break;
				default:mes = "";break;
			}
				return dat.Day.ToString() + " de " + mes + " de " + dat.Year.ToString();
		}
		
		public enum PageSize
		{
			A0 = 0,
			A1 = 1,
			A2 = 2,
			A3 = 3,
			A4 = 4,
			A5 = 5
		}

        /// <summary>
        /// Measures in regular style, ignoring the bold, italic and underline flags that
        /// AdjustStringToColumn applies.
        /// </summary>
        public static float MeasureString(string text, FontType ft)
        {
            Font f = new Font(ft.fontFamily, ft.fontSize);
			TrueTypeFont ttf  = new TrueTypeFont(f, false);
			float stringLen = ttf.MeasureString(text);
			f.Dispose();
			f = null;
			ttf = null;
			return stringLen;
        }

		/// <summary>
		/// Corta uma string em partes que cabem na largura da coluna
		/// Com limit devolve só a 1ª parte (string[0]) e a 2ª (string[1])
		/// </summary>
		public static string[] AdjustStringToColumn(float colWidth, string text, FontType ft, bool limit)
		{
			// FontStyle.Regular is zero, so OR-ing it in leaves the other style bits unchanged.
			FontStyle fs = (ft.isBold ? FontStyle.Bold : FontStyle.Regular) | 
                           (ft.isItalic ? FontStyle.Italic : FontStyle.Regular) | 
                           (ft.isUnderlined ? FontStyle.Underline : FontStyle.Regular);

			Font f = new Font(ft.fontFamily, ft.fontSize, fs);
			TrueTypeFont ttf  = new TrueTypeFont(f, true);

			// Null or empty text returns a one-element array whose element is null, even when
			// limit asks for two elements.
			if (text == null || text.Equals("") ) 
			{
				f.Dispose();
				return new string[1];
			}

			System.Collections.ArrayList al = new System.Collections.ArrayList();
			int startCut = 0;
			// Greedy cut: the piece from startCut grows one character at a time, and once it is
			// wider than colWidth everything before character i is emitted and i starts the next
			// piece. With room for 4 characters, "abcdefghij" gives "abcd", "efgh" and the tail
			// "ij".
			for ( int i = 0; i < text.Length; i++ ) 
			{
				if ( ttf.MeasureString( text.Substring( startCut, i - startCut + 1 ) ) > colWidth ) 
				{
					al.Add( text.Substring( startCut, i - startCut));
					startCut = i;
				}
			}
			
			// The tail is added only after at least one cut; when nothing overflowed, al stays
			// empty and the whole text is added below. A single character wider than colWidth
			// yields an empty piece before it.
			if ( startCut != 0 && startCut < text.Length) 
				al.Add(text.Substring(startCut));

			if  ( al.Count == 0 ) 
			{
				al.Add( text );
			}

			al.TrimToSize();
			f.Dispose();
			f = null;
			ttf = null;
			// aux holds the first two pieces, with "" filling a missing second, so
			// ["abcd","efgh","ij"] becomes ["abcd","efgh"] and a lone "ab" becomes ["ab",""].
			string[] aux = new string[2]{"",""};
            string[] res = (string[])al.ToArray(typeof(string));
            if (res.Length > 0)
            {
                aux[0] = res[0];
                if (res.Length > 1)
                    aux[1] = res[1];
            }
			
			if ( limit ) return aux;
			else return (string[])al.ToArray(typeof(string));
		}

		/// <summary>
		/// Corta uma string em partes que cabem na largura da coluna
		/// Com limit devolve só a 1ª parte (string[0]) e a 2ª (string[1])
		/// </summary>
		public static string[] AdjustStringToColumn(float colWidth, string text, FontType ft, bool limit, bool wordWrap)
		{
			FontStyle fs = (ft.isBold ? FontStyle.Bold : FontStyle.Regular) | 
				(ft.isItalic ? FontStyle.Italic : FontStyle.Regular) | 
				(ft.isUnderlined ? FontStyle.Underline : FontStyle.Regular);

			Font f = new Font(ft.fontFamily, ft.fontSize, fs);
			TrueTypeFont ttf  = new TrueTypeFont(f, true);

			if (text == null || text.Equals("") ) 
			{
				f.Dispose();
				return new string[1];
			}

			System.Collections.ArrayList al = new System.Collections.ArrayList();
			int startCut = 0;
			for ( int i = 0; i < text.Length; i++ ) 
			{
				if ( ttf.MeasureString( text.Substring( startCut, i - startCut + 1 ) ) > colWidth ) 
				{
					// Looks back from the overflowing character for a space after startCut. If one
					// is found, the piece ends before it and the space is skipped; otherwise the
					// cut is hard at i. For example, if "hello worl" is too wide, the space at
					// index 5 is found, "hello" is emitted and the next piece starts at "w".
					if(wordWrap)
					{
						int it = i;
						for(it = i; it > startCut;it-- )
						{
							if(text[it] == ' ')
								break;
						}
						if(it == startCut)
						{
							al.Add( text.Substring( startCut, i - startCut));
							startCut = i;
						}
						else
						{
							al.Add( text.Substring( startCut, it - startCut));
							startCut = it + 1;
						}
					}
					else 
					{
						al.Add( text.Substring( startCut, i - startCut));
						startCut = i;
					}
				}
			}
			
			// startCut can equal text.Length when the last cut consumed a final space, so the
			// length check keeps an empty tail out.
			if ( startCut != 0 && startCut < text.Length) 
				al.Add(text.Substring(startCut));

			if  ( al.Count == 0 ) 
			{
				al.Add( text );
			}

			al.TrimToSize();
			f.Dispose();
			f = null;
			ttf = null;
			string[] aux = new string[2]{"",""};
			string[] res = (string[])al.ToArray(typeof(string));
			if (res.Length > 0)
			{
				aux[0] = res[0];
				if (res.Length > 1)
					aux[1] = res[1];
			}
			
			if ( limit ) return aux;
			else return (string[])al.ToArray(typeof(string));
		}

		public static string ConvertDouble(double number, int decPlaces)
		{
			string str="";
			// Math.Round uses banker's rounding, so 2.5 with 0 places gives "2". ToString follows
			// the current culture, which is why a comma separator is replaced. decPlaces outside 0
			// to 15 makes Math.Round throw ArgumentOutOfRangeException.
			str = System.Math.Round(number,decPlaces).ToString();
			str = str.Replace(",",".");
			// Pads with zeros to decPlaces digits after the point; 1.5 with 2 places gives "1.50".
			if(str.IndexOf(".") == -1 && decPlaces >0)
				str += ".";
			// With decPlaces 0 no point is added and the loop starts at the string length, so
			// nothing is appended; "3" with 2 places becomes "3." and then "3.00".
			for(int i=str.Length - str.IndexOf(".") - 1;i<decPlaces;i++)
				str += "0";
			return str;
		}

		public static float cm2dot( double cm , int res ) 
		{
			// Centimetres to dots at res per inch; with 72 the result is points, 2.54 cm giving
			// exactly 72.
			return (float)(cm / 2.54 * res );
		}

	}

	/// <summary>
	/// Summary description for XLSReportMaker.
	/// </summary>
	public class XLSReportMaker
	{
		public XLSReportMaker()
		{

		}

		public void MakeReport(DataView data, string xlsFile)
		{
			// Shorter overloads pass empty arrays, meaning all table columns with their names as
			// headers.
			this.MakeReport(data,xlsFile,new string[]{});
		}
		
		public void MakeReport(DataView data, string xlsFile, string[] headerText)
		{
			this.MakeReport(data,xlsFile,headerText,new string[]{});
		}

		public void MakeReport(DataView data, string xlsFile, string[] headerText, string[] columns)
		{
			int columnsCount = data.Table.Columns.Count;

			// With a column list, only the listed names are exported, in the listed order; without
			// one, every column of the underlying DataTable is exported in table order.
			if (columns.Length>0){ 
				columnsCount = columns.Length;
			}
			else{
				columns = new string[columnsCount];
				for (int i = 0; i < columnsCount; i++) {					columns[i]=data.Table.Columns[i].ColumnName;
				}
			}
			
			try
			{
				C1XLBook xlBook;
				xlBook = new C1XLBook();
				
				// Row 0 of the first sheet holds the headers: headerText entries by position,
				// falling back to the column name where headerText is shorter, and extra header
				// texts are ignored.
				for ( int i = 0; i < columnsCount; i++ )
					if (headerText.Length > i)
 						xlBook.Sheets[0][0, i].Value = headerText[i];
					else
						xlBook.Sheets[0][0,i].Value = columns[i];
				// Rows come from the DataView, so its sort and filter decide order and content;
				// view row i goes to sheet row i + 1, and an empty view leaves only the header
				// row.
				for ( int i = 0; i < data.Count; i++ ) 
				{
					for ( int p = 0; p < columnsCount; p++ ) 
					{
						// A listed name not in the table makes the Columns indexer return null, so
						// this line fails and surfaces as the wrapped exception below.
						Type tipoCol = data.Table.Columns[columns[p]].DataType;
						// Non-null dates are written as "yyyy-MM-dd" text; every other value,
						// including DBNull, is stored as its object.
						if (tipoCol.Equals(typeof(DateTime)) && !(data[i][columns[p]] is DBNull))
							xlBook.Sheets[0][i + 1, p].Value = Convert.ToDateTime(data[i][columns[p]]).ToString("yyyy-MM-dd");
						else
							xlBook.Sheets[0][i + 1, p].Value = data[i][columns[p]];
					}
				}
				xlBook.Save(xlsFile);
			}
			catch(Exception er)
			{
				// Rethrows as a plain Exception with the message and stack trace in its text; the
				// original exception is not attached as InnerException.
				throw new Exception("Erro ao criar ficheiro XLS : " + er.Message + ": " + er.StackTrace);
			}
			finally
			{}
		}
	}
}
