using System.Data;

namespace IXVEVO.ImageAssistant.ImagePal.Common
{
    /// <summary>
    /// The system information of a configuration (/ImagePal/SystemInfo/System).
    /// </summary>
    public static class InfoSystem
    {
        private const string TABLE_SYSTEM = "System";

        /// <summary>
        /// A view of the System table of the section read into a DataSet, sorted as given, or
        /// null when the section holds no system row or lacks a column the sort names.
        /// </summary>
        public static DataView GetDataView(DataSet ds, string sort)
        {
            if (ds == null || !ds.Tables.Contains(TABLE_SYSTEM))
            {
                return null;
            }

            DataTable table = ds.Tables[TABLE_SYSTEM];
            if (table.Rows.Count == 0)
            {
                return null;
            }

            foreach (string sortItem in sort.Split(','))
            {
                string column = sortItem.Trim().Split(' ')[0];
                if (column.Length > 0 && !table.Columns.Contains(column))
                {
                    return null;
                }
            }

            return new DataView(table, string.Empty, sort, DataViewRowState.CurrentRows);
        }
    }
}
