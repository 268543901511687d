// Stand-in for MigraDoc's RTF renderer (no served package renders MigraDocCore documents to RTF):
// writes the sections, paragraphs and tables of a document as a Rich Text Format file.
using System;
using System.IO;
using System.Text;
using MigraDocCore.DocumentObjectModel;
using MigraDocCore.DocumentObjectModel.Tables;

namespace MigraDoc.RtfRendering
{
    /// <summary>
    /// The font table holds Arial alone and every paragraph is set in it, whatever fonts the
    /// document's styles name, unlike MigraDoc, which writes the fonts the document uses.
    /// </summary>
    public class RtfDocumentRenderer
    {
        private const double DefaultFontSize = 10;

        /// <summary>
        /// Writes the document to the stream and closes it, so the file is complete and free for
        /// the program that opens it next. Images are not rendered, so the working directory that
        /// would resolve their paths is not used.
        /// </summary>
        public void Render(Document document, Stream stream, string workingDirectory)
        {
            var rtf = new StringBuilder(@"{\rtf1\ansi\deff0{\fonttbl{\f0 Arial;}}");
            var first = true;
            foreach (Section section in document.Sections)
            {
                if (!first)
                {
                    rtf.Append(@"\sect");
                }

                first = false;
                var setup = section.PageSetup;
                rtf.Append(@"\sectd\pgwsxn").Append(Twips(setup.PageWidth))
                   .Append(@"\pghsxn").Append(Twips(setup.PageHeight))
                   .Append(@"\marglsxn").Append(Twips(setup.LeftMargin))
                   .Append(@"\margrsxn").Append(Twips(setup.RightMargin))
                   .Append(@"\margtsxn").Append(Twips(setup.TopMargin))
                   .Append(@"\margbsxn").Append(Twips(setup.BottomMargin));
                if (setup.Orientation == Orientation.Landscape)
                {
                    rtf.Append(@"\lndscpsxn");
                }

                rtf.AppendLine();
                foreach (DocumentObject element in section.Elements)
                {
                    if (element is Paragraph paragraph)
                    {
                        // Only the font size of the paragraph's format is written; its bold,
                        // italic, alignment and spacing are dropped, unlike MigraDoc, which
                        // renders them.
                        rtf.Append(@"\pard\plain\f0\fs").Append(HalfPoints(paragraph.Format.Font.Size, DefaultFontSize))
                           .Append(' ').Append(Escape(PlainText(paragraph.Elements))).AppendLine(@"\par");
                    }
                    else if (element is Table table)
                    {
                        WriteTable(rtf, table);
                    }
                }
            }

            rtf.Append('}');
            using (var writer = new StreamWriter(stream, Encoding.ASCII))
            {
                writer.Write(rtf.ToString());
            }
        }

        private static void WriteTable(StringBuilder rtf, Table table)
        {
            var fontSize = HalfPoints(table.Format.Font.Size, DefaultFontSize);
            var border = table.Borders.Width.IsEmpty ? 0 : Twips(table.Borders.Width);
            foreach (Row row in table.Rows)
            {
                rtf.Append(@"\trowd\trgaph").Append(Twips(table.LeftPadding));
                var right = 0;
                for (var i = 0; i < table.Columns.Count; i++)
                {
                    var width = table.Columns[i].Width;
                    right += Twips(width.IsEmpty ? table.Columns.Width : width);
                    if (border > 0)
                    {
                        foreach (var side in new[] { "t", "l", "b", "r" })
                        {
                            rtf.Append(@"\clbrdr").Append(side).Append(@"\brdrs\brdrw").Append(border);
                        }
                    }

                    rtf.Append(@"\cellx").Append(right);
                }

                rtf.AppendLine();
                for (var i = 0; i < table.Columns.Count; i++)
                {
                    var text = new StringBuilder();
                    foreach (DocumentObject element in row.Cells[i].Elements)
                    {
                        if (element is Paragraph paragraph)
                        {
                            text.Append(text.Length > 0 ? "\n" : string.Empty).Append(PlainText(paragraph.Elements));
                        }
                    }

                    rtf.Append(@"\pard\intbl\plain\f0\fs").Append(fontSize).Append(' ')
                       .Append(Escape(text.ToString())).Append(@"\cell");
                }

                rtf.AppendLine(@"\row");
            }

            rtf.AppendLine(@"\pard");
        }

        /// <summary>
        /// Only Text and FormattedText yield characters, and FormattedText loses its formatting;
        /// spaces, tabs and line breaks added as Character elements, fields and images give
        /// nothing, unlike MigraDoc, which renders them.
        /// </summary>
        private static string PlainText(ParagraphElements elements)
        {
            var text = new StringBuilder();
            foreach (DocumentObject element in elements)
            {
                if (element is Text plain)
                {
                    text.Append(plain.Content);
                }
                else if (element is FormattedText formatted)
                {
                    text.Append(PlainText(formatted.Elements));
                }
            }

            return text.ToString();
        }

        /// <summary>
        /// RTF is 7-bit: control characters are escaped and every other character is written as a
        /// Unicode escape with "?" for readers that cannot show it.
        /// </summary>
        private static string Escape(string text)
        {
            var result = new StringBuilder();
            foreach (var c in text)
            {
                if (c == '\\' || c == '{' || c == '}')
                {
                    result.Append('\\').Append(c);
                }
                else if (c == '\n')
                {
                    result.Append(@"\line ");
                }
                else if (c > 127)
                {
                    result.Append(@"\u").Append((short)c).Append('?');
                }
                else
                {
                    result.Append(c);
                }
            }

            return result.ToString();
        }

        private static int Twips(Unit unit) => (int)Math.Round(unit.Point * 20);

        private static int HalfPoints(Unit size, double defaultSize) =>
            (int)Math.Round((size.IsEmpty ? defaultSize : size.Point) * 2);
    }
}
