using System;
using System.IO;
using System.Text;
using System.Web;
using System.Windows.Media;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// Writes an HTML report to a stream: a page of cards (a title bar and a body, which can be
    /// collapsed), holding tables and text. The formats and classes are also used by the readers
    /// that build their own report rows.
    /// </summary>
    public class ReportHTML : IDisposable
    {
        #region Formats

        public const string NEW_LINE = "<br>";
        public const string SPACE = "&nbsp;";
        public const string CHECKMARK = "&#10004;";

        public const string ITEM_GOOD = "itemGood";
        public const string ITEM_WARNING = "itemWarning";
        public const string ITEM_ERROR = "itemError";

        /// <summary>
        /// A status in the colour of its class: {0} ITEM_GOOD, ITEM_WARNING or ITEM_ERROR, {1} the text.
        /// </summary>
        public const string COMMENT_STATUS_FMT = "<span class=\"{0}\">{1}</span>";

        /// <summary>
        /// A property row: {0} the name, {1} the value's style (ItemColor), {2} the value.
        /// </summary>
        public const string PROPERTY_ROW_FMT = "<tr><td class=\"propName\">{0}</td><td class=\"propValue\"{1}>{2}</td></tr>\n";

        /// <summary>
        /// Two properties in one row: {0} name, {1} value, {2} name, {3} value.
        /// </summary>
        public static readonly string PROPERTY_DOUBLE_ROW_FMT = "<tr><td class=\"propName\">{0}</td><td class=\"propValue\">{1}</td><td class=\"propName\">{2}</td><td class=\"propValue\">{3}</td></tr>\n";

        private const string STYLE = @"body { font-family: Segoe UI, Arial, sans-serif; font-size: 10pt; margin: 20px; }
h1 { font-size: 16pt; } .subtitle, .notification { margin-bottom: 10px; } .notification { color: #b35900; }
.card { border: 1px solid #ccc; margin-bottom: 12px; } .cardTitle { background: #0e5ca8; color: #fff; padding: 6px; font-weight: bold; }
.card.collapsible .cardTitle { cursor: pointer; } .card.collapsed .cardBody { display: none; } .cardBody { padding: 6px; }
.cardSubtitle { font-weight: normal; margin-left: 10px; } .subSection { font-weight: bold; margin: 8px 0 4px 0; }
table { border-collapse: collapse; width: 100%; } th { text-align: left; background: #e8e8e8; } th, td { padding: 3px 6px; vertical-align: top; }
tr.alt td { background: #f5f5f5; } td.nowrap { white-space: nowrap; } .propName { width: 30%; font-weight: bold; }
.SolutionTableSeparator { font-weight: bold; background: #dde8f3; } .itemGood { color: #007a00; } .itemWarning { color: #b35900; } .itemError { color: #c00000; }";

        private const string SCRIPT = "<script>document.addEventListener('click', function (e) { var t = e.target.closest('.collapsible > .cardTitle'); if (t) t.parentNode.classList.toggle('collapsed'); });</script>";

        #endregion

        private readonly StreamWriter _writer;
        private bool _alternateRows;
        private bool _disposed;

        public ReportHTML(Stream stream)
        {
            _writer = new StreamWriter(stream, new UTF8Encoding(false), 4096, true);
        }

        #region Static helpers

        /// <summary>
        /// The style attribute for a value shown in the colour of brush; empty for other brushes.
        /// </summary>
        public static string ItemColor(Brush brush)
        {
            return brush is SolidColorBrush solid ? $" style=\"color:#{solid.Color.R:X2}{solid.Color.G:X2}{solid.Color.B:X2}\"" : string.Empty;
        }

        /// <summary>
        /// path relative to baseFolder (empty for the folder itself); path as it is when it is
        /// not below baseFolder.
        /// </summary>
        public static string RelativePath(string baseFolder, string path)
        {
            if (string.IsNullOrEmpty(baseFolder) || string.IsNullOrEmpty(path))
            {
                return path;
            }
            string fullBase = Path.GetFullPath(baseFolder).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            string fullPath = Path.GetFullPath(path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            if (fullPath.Equals(fullBase, StringComparison.OrdinalIgnoreCase))
            {
                return string.Empty;
            }
            if (fullPath.StartsWith(fullBase + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase))
            {
                return fullPath.Substring(fullBase.Length + 1);
            }
            return path;
        }

        protected static string Encode(string text)
        {
            return HttpUtility.HtmlEncode(text ?? string.Empty);
        }

        #endregion

        #region Page

        /// <summary>
        /// Starts the page: its title, a line under it (what the report is about) and a
        /// notification; collapsibleCards lets the reader fold the cards.
        /// </summary>
        public void BeginHTML(string title, bool collapsibleCards, string subtitle = null, string notification = null)
        {
            _writer.WriteLine("<!DOCTYPE html>");
            _writer.WriteLine("<html><head><meta charset=\"utf-8\">");
            _writer.WriteLine($"<title>{Encode(title)}</title>");
            _writer.WriteLine($"<style>{STYLE}</style>");
            if (collapsibleCards)
            {
                _writer.WriteLine(SCRIPT);
            }
            _writer.WriteLine("</head><body>");
            _writer.WriteLine($"<h1>{Encode(title)}</h1>");
            if (!string.IsNullOrEmpty(subtitle))
            {
                _writer.WriteLine($"<div class=\"subtitle\">{Encode(subtitle)}</div>");
            }
            if (!string.IsNullOrEmpty(notification))
            {
                _writer.WriteLine($"<div class=\"notification\">{Encode(notification)}</div>");
            }
            _writer.WriteLine($"<div class=\"subtitle\">{Encode(DateTime.Now.ToString("F"))}</div>");
        }

        public void EndHTML()
        {
            _writer.WriteLine("</body></html>");
            _writer.Flush();
        }

        /// <summary>
        /// Starts a card with its title (and a line beside it); a collapsible card folds when its
        /// title is clicked, and starts folded unless isExpanded.
        /// </summary>
        public void StartCard(string title, string subtitle = "", bool isExpanded = true, bool collapsible = true)
        {
            string classes = "card" + (collapsible ? " collapsible" : string.Empty) + (collapsible && !isExpanded ? " collapsed" : string.Empty);
            _writer.Write($"<div class=\"{classes}\"><div class=\"cardTitle\">{Encode(title)}");
            if (!string.IsNullOrEmpty(subtitle))
            {
                _writer.Write($"<span class=\"cardSubtitle\">{Encode(subtitle)}</span>");
            }
            _writer.WriteLine("</div><div class=\"cardBody\">");
        }

        public void EndCard()
        {
            _writer.WriteLine("</div></div>");
        }

        /// <summary>
        /// A table of name and value rows (PROPERTY_ROW_FMT).
        /// </summary>
        public void StartResourcesTable()
        {
            _writer.WriteLine("<table class=\"resources\">");
        }

        public void EndResourcesTable()
        {
            _writer.WriteLine("</table>");
        }

        #endregion

        #region Tables

        /// <summary>
        /// Starts a table with its column headers; alternateRows shades every other row counted
        /// by TableRowStart(ref row).
        /// </summary>
        public void StartTable(string[] headers, bool alternateRows = true)
        {
            _alternateRows = alternateRows;
            _writer.Write("<table><tr>");
            foreach (var header in headers ?? new string[0])
            {
                _writer.Write($"<th>{Encode(header)}</th>");
            }
            _writer.WriteLine("</tr>");
        }

        public void EndTable()
        {
            _writer.WriteLine("</table>");
        }

        public void TableRowStart()
        {
            _writer.Write("<tr>");
        }

        /// <summary>
        /// Starts the next row, counting it in row.
        /// </summary>
        public void TableRowStart(ref int row)
        {
            row++;
            _writer.Write(_alternateRows && row % 2 == 0 ? "<tr class=\"alt\">" : "<tr>");
        }

        public void TableRowEnd()
        {
            _writer.WriteLine("</tr>");
        }

        /// <summary>
        /// A row across all columns with a caption, between groups of rows.
        /// </summary>
        public void TableRowSeparator(string caption)
        {
            _writer.WriteLine($"<tr><td colspan=\"100\" class=\"SolutionTableSeparator\">{Encode(caption)}</td></tr>");
        }

        /// <summary>
        /// Starts a cell with text in it (encoded, unless it is HTML already); TableCellEnd ends it.
        /// </summary>
        public void TableCellStart(string text, bool encode = true)
        {
            _writer.Write("<td>" + (encode ? Encode(text) : text));
        }

        /// <summary>
        /// Starts a cell holding a link; TableCellEnd ends it.
        /// </summary>
        public void TableCellLink(string text, string url)
        {
            _writer.Write("<td>");
            WriteLink(text, url);
        }

        public void TableCellEnd(bool endLine = true)
        {
            _writer.Write("</td>");
            if (endLine)
            {
                _writer.WriteLine();
            }
        }

        /// <summary>
        /// A whole cell; a nowrap cell keeps its text on one line.
        /// </summary>
        public void TableCell(string text, bool encode = true, bool nowrap = true)
        {
            _writer.Write(nowrap ? "<td class=\"nowrap\">" : "<td>");
            _writer.Write(encode ? Encode(text) : text);
            TableCellEnd();
        }

        #endregion

        #region Text

        /// <summary>
        /// Writes HTML as it is.
        /// </summary>
        public void WriteLine(string html)
        {
            _writer.WriteLine(html);
        }

        public void WriteLine(StringBuilder html)
        {
            _writer.WriteLine(html?.ToString());
        }

        public void WriteNewLine()
        {
            _writer.Write(NEW_LINE);
        }

        public void WriteParagraph(string text)
        {
            _writer.WriteLine($"<p>{Encode(text)}</p>");
        }

        /// <summary>
        /// A link that opens in a new window; the text alone when there is no url.
        /// </summary>
        public void WriteLink(string text, string url)
        {
            _writer.Write(string.IsNullOrEmpty(url) ? Encode(text) : $"<a href=\"{HttpUtility.HtmlAttributeEncode(url)}\" target=\"_blank\">{Encode(text)}</a>");
        }

        #endregion

        #region IDisposable

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;
            if (disposing)
            {
                _writer.Dispose();
            }
            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
