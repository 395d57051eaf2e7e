// Stand-in for the commercial O2S.Components.PDF4NET library, which no registry serves: only the
// members that DataListExporter calls, handing the real work on to PdfSharpCore.
using System.Collections;
using System.Drawing.Imaging;
using System.IO;
using MigraDocCore.DocumentObjectModel.MigraDoc.DocumentObjectModel.Shapes;
using PdfSharpCore.Drawing;
using PdfSharpCore.Pdf;
using PdfSharpCore.Pdf.IO;
using PdfSharpCore.Utils;
using SixLabors.ImageSharp.PixelFormats;
using O2S.Components.PDF4NET.Graphics;
using O2S.Components.PDF4NET.Graphics.Fonts;

namespace O2S.Components.PDF4NET
{
	public class PDFDocument
	{
		private PdfDocument document;
		private ArrayList pages = new ArrayList();
		public float PageWidth;
		public float PageHeight;

		public PDFDocument()
		{
			document = new PdfDocument();
		}

		/// <summary>Opens an existing PDF; pages added later follow its own.</summary>
		public PDFDocument(string file)
		{
			document = PdfReader.Open(file, PdfDocumentOpenMode.Modify);
			PageWidth = (float)document.Pages[0].Width.Point;
			PageHeight = (float)document.Pages[0].Height.Point;
		}

		public PdfDocumentInformation DocumentInformation
		{
			get { return document.Info; }
		}

		public PdfPages Pages
		{
			get { return document.Pages; }
		}

		public PDFPage AddPage()
		{
			PdfPage page = document.AddPage();
			page.Width = PageWidth;
			page.Height = PageHeight;
			PDFPage res = new PDFPage(page);
			pages.Add(res);
			return res;
		}

		public void SaveToFile(string file)
		{
			// What each page's canvas drew reaches the page when its graphics are closed.
			foreach (PDFPage page in pages)
				page.Canvas.Close();
			document.Save(file);
		}
	}

	public class PDFPage
	{
		public PDFCanvas Canvas;

		internal PDFPage(PdfPage page)
		{
			Canvas = new PDFCanvas(page);
		}
	}

	/// <summary>Draws on one page; coordinates are points from its top-left corner, y downwards.</summary>
	public class PDFCanvas
	{
		private PdfPage page;
		private XGraphics graphics;

		internal PDFCanvas(PdfPage page)
		{
			this.page = page;
		}

		private XGraphics Graphics
		{
			get
			{
				if (graphics == null)
					graphics = XGraphics.FromPdfPage(page);
				return graphics;
			}
		}

		internal void Close()
		{
			if (graphics != null)
				graphics.Dispose();
			graphics = null;
		}

		public void DrawRectangle(PDFPen pen, PDFBrush brush, float x, float y, float width, float height)
		{
			Graphics.DrawRectangle(pen == null ? null : pen.Pen, brush == null ? null : brush.Brush, x, y, width, height);
		}

		public void DrawLine(PDFPen pen, float x1, float y1, float x2, float y2)
		{
			Graphics.DrawLine(pen.Pen, x1, y1, x2, y2);
		}

		/// <summary>(x, y) is the point of the text that align names; a tab is drawn as four spaces.</summary>
		public void DrawText(string text, TrueTypeFont font, PDFPen pen, PDFBrush brush, float x, float y, float angle, TextAlign align)
		{
			XGraphicsState state = Graphics.Save();
			Graphics.RotateAtTransform(angle, new XPoint(x, y));
			Graphics.DrawString(text.Replace("\t", "    "), font.Font, brush.Brush, new XRect(x, y, 0, 0), Format(align));
			Graphics.Restore(state);
		}

		/// <summary>
		/// Wraps the text by words inside the box, keeping its line breaks; a line that would pass
		/// the box's bottom is not drawn.
		/// </summary>
		public void DrawTextBox(string text, TrueTypeFont font, PDFPen pen, PDFBrush brush, float x, float y, float width, float height, PDFTextFormatOptions options)
		{
			double lineHeight = font.Font.GetHeight();
			double lineX = options.Align == TextAlign.TopRight ? x + width : x;
			double top = y;
			foreach (string line in Wrap(text, font, width, options.BreakLongWords))
			{
				if (top + lineHeight > y + height)
					break;
				Graphics.DrawString(line, font.Font, brush.Brush, new XRect(lineX, top, 0, 0), Format(options.Align));
				top += lineHeight;
			}
		}

		public void DrawImage(PDFImage image, float x, float y, float width, float height)
		{
			MemoryStream stream = new MemoryStream();
			image.Image.Save(stream, ImageFormat.Jpeg);
			byte[] data = stream.ToArray();
			if (ImageSource.ImageSourceImpl == null)
				ImageSource.ImageSourceImpl = new ImageSharpImageSource<Rgba32>();
			// PdfSharpCore stores the picture as JPEG at the given quality.
			XImage picture = XImage.FromImageSource(ImageSource.FromStream("image", delegate { return new MemoryStream(data); }, image.ImageQuality));
			Graphics.DrawImage(picture, x, y, width, height);
		}

		private static XStringFormat Format(TextAlign align)
		{
			if (align == TextAlign.TopRight)
				return XStringFormats.TopRight;
			if (align == TextAlign.BottomLeft)
				return XStringFormats.BottomLeft;
			return XStringFormats.TopLeft;
		}

		private static ArrayList Wrap(string text, TrueTypeFont font, float width, bool breakLongWords)
		{
			ArrayList lines = new ArrayList();
			foreach (string paragraph in text.Split('\n'))
			{
				string line = "";
				foreach (char c in paragraph)
				{
					if (line.Length > 0 && font.MeasureString(line + c) > width)
					{
						// Breaks at a space, which is dropped, and so are spaces left alone on a line.
						int space = line.LastIndexOf(' ');
						if (c == ' ')
						{
							if (line.Trim().Length > 0)
								lines.Add(line);
							line = "";
							continue;
						}
						if (space > 0)
						{
							if (line.Substring(0, space).Trim().Length > 0)
								lines.Add(line.Substring(0, space));
							line = line.Substring(space + 1);
						}
						else if (breakLongWords)
						{
							lines.Add(line);
							line = "";
						}
					}
					line += c;
				}
				lines.Add(line);
			}
			return lines;
		}
	}
}

namespace O2S.Components.PDF4NET.Graphics
{
	public enum ClipText { ClipByWords }

	public enum TextAlign { TopLeft, TopRight, BottomLeft }

	public enum ImageCompression { JPEG }

	public class PDFColor
	{
		internal XColor Color;

		public PDFColor(System.Drawing.Color color)
		{
			Color = XColor.FromArgb(color.A, color.R, color.G, color.B);
		}
	}

	public class PDFBrush
	{
		internal XBrush Brush;

		public PDFBrush(PDFColor color)
		{
			Brush = new XSolidBrush(color.Color);
		}
	}

	public class PDFPen
	{
		internal XPen Pen;

		public PDFPen(PDFColor color) : this(color, 1)
		{
		}

		public PDFPen(PDFColor color, float width)
		{
			Pen = new XPen(color.Color, width);
		}
	}

	public class PDFTextFormatOptions
	{
		public ClipText ClipText = ClipText.ClipByWords;
		public TextAlign Align = TextAlign.TopLeft;
		public bool BreakLongWords = true;
	}

	public class PDFImage
	{
		internal System.Drawing.Image Image;
		public ImageCompression Compression = ImageCompression.JPEG;
		public int ImageQuality = 75;

		public PDFImage(System.Drawing.Image image)
		{
			Image = image;
		}
	}
}

namespace O2S.Components.PDF4NET.Graphics.Shapes
{
	// DataListExporter imports this namespace but uses none of its shapes.
	internal class Shape
	{
	}
}

namespace O2S.Components.PDF4NET.Graphics.Fonts
{
	public class TrueTypeFont
	{
		// One context serves every measurement, in points.
		private static XGraphics measure = XGraphics.CreateMeasureContext(new XSize(1000, 1000), XGraphicsUnit.Point, XPageDirection.Downwards);
		internal XFont Font;

		public TrueTypeFont(System.Drawing.Font font, bool embed) : this(font, embed, true)
		{
		}

		/// <remarks>PdfSharpCore always embeds the font, as a subset.</remarks>
		public TrueTypeFont(System.Drawing.Font font, bool embed, bool subset)
		{
			Font = new XFont(font.FontFamily.Name, font.Size, (XFontStyle)font.Style, new XPdfFontOptions(PdfFontEncoding.Unicode));
		}

		public TrueTypeFont(TrueTypeFont face, float size)
		{
			Font = new XFont(face.Font.Name, size, face.Font.Style, face.Font.PdfOptions);
		}

		public float Size
		{
			get { return (float)Font.Size; }
		}

		/// <summary>Width of the text in points at this font's size.</summary>
		public float MeasureString(string text)
		{
			return (float)measure.MeasureString(text, Font).Width;
		}
	}
}
