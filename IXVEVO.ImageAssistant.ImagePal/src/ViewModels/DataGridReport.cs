using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using IXVEVO.ImageAssistant.ImagePal.Common;
using IXVEVO.ImageAssistant.ImagePal.Resources;

namespace IXVEVO.ImageAssistant.ImagePal.ViewModels
{
    /// <summary>
    /// The rows of a list grid (the SoftPaqs of Download SoftPaqs and Create Driver Pack) as a
    /// table of the HTML report, with the grid's columns (the grid whose headers were asked for
    /// last).
    /// </summary>
    internal class DataGridReport
    {
        private DataGrid _grid;

        /// <summary>
        /// The headers of the grid's columns with a text header: the shown ones, and with
        /// includeAdditionalColumns the hidden ones too. The Component column is put apart (and
        /// among the columns only with includeComponentColumn).
        /// </summary>
        public string[] GetReportHeadersArray(DataGrid grid, out List<DataGridColumn> columns, out DataGridColumn componentColumn,
                                                     bool includeAdditionalColumns, bool includeComponentColumn)
        {
            _grid = grid;
            columns = grid.Columns
                          .Where(c => c.Header is string && (includeAdditionalColumns || c.Visibility == Visibility.Visible))
                          .OrderBy(c => c.DisplayIndex)
                          .ToList();
            componentColumn = columns.FirstOrDefault(c => string.Equals((string)c.Header, Strings.COMPONENT, StringComparison.CurrentCultureIgnoreCase));
            if (componentColumn != null && !includeComponentColumn)
            {
                columns.Remove(componentColumn);
            }
            return columns.Select(c => (string)c.Header).ToArray();
        }

        /// <summary>
        /// One row per item the grid shows, one cell per column; the component, when put apart,
        /// goes on its own line in the first cell.
        /// </summary>
        public string ResultsInHtml(List<DataGridColumn> columns, DataGridColumn componentColumn)
        {
            var html = new StringBuilder();
            if (_grid == null || columns == null)
            {
                return string.Empty;
            }

            foreach (object item in (IEnumerable)_grid.Items)
            {
                html.Append("<tr>");
                for (int i = 0; i < columns.Count; i++)
                {
                    string cell = HttpUtility.HtmlEncode(Value(item, columns[i]));
                    if (i == 0 && componentColumn != null && !columns.Contains(componentColumn))
                    {
                        cell += ReportHTML.NEW_LINE + HttpUtility.HtmlEncode(Value(item, componentColumn));
                    }
                    html.Append("<td>").Append(cell).Append("</td>");
                }
                html.Append("</tr>\n");
            }
            return html.ToString();
        }

        /// <summary>
        /// Saves the rows the grid shows, with its shown columns, to a CSV file the user names
        /// (File > Export to CSV of a list of recommendations or SoftPaqs).
        /// </summary>
        public void ExportToCsv(DataGrid grid, string fileName)
        {
            string path = FileDialog.GetSaveFilename(TRResultsViewModel.CSV_FILTER, null, fileName);
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                string[] headers = GetReportHeadersArray(grid, out List<DataGridColumn> columns, out _, false, true);
                using (var csv = new ReportCSV(path))
                {
                    csv.WriteLine(string.Join(",", headers.Select(ReportCSV.Sanitize)));
                    foreach (object item in (IEnumerable)grid.Items)
                    {
                        csv.WriteLine(string.Join(",", columns.Select(c => ReportCSV.Sanitize(Value(item, c)))));
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Default.HandledException(ex);
            }
        }

        /// <summary>
        /// The text of the item's property the column shows (its binding's, else its sort
        /// member's); a column of several bindings shows their texts one after the other.
        /// </summary>
        private static string Value(object item, DataGridColumn column)
        {
            BindingBase binding = (column as DataGridBoundColumn)?.Binding;
            if (binding is MultiBinding multi)
            {
                return string.Concat(multi.Bindings.OfType<Binding>().Select(b => Value(item, b.Path.Path)));
            }
            return Value(item, (binding as Binding)?.Path?.Path ?? column.SortMemberPath);
        }

        private static string Value(object item, string path)
        {
            if (item == null || string.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            object value = item;
            foreach (string name in path.Split('.'))
            {
                value = value?.GetType().GetProperty(name)?.GetValue(value);
            }
            return value is IEnumerable list && !(value is string)
                ? string.Join(", ", list.Cast<object>())
                : value?.ToString() ?? string.Empty;
        }
    }
}
