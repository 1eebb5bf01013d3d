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
        /// The text of the item's property the column shows (its binding's, else its sort
        /// member's).
        /// </summary>
        private static string Value(object item, DataGridColumn column)
        {
            string path = ((column as DataGridBoundColumn)?.Binding as Binding)?.Path?.Path ?? column.SortMemberPath;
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
