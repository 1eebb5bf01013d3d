using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace IXVEVO.Manageability.Data.DAL
{
    /// <summary>
    /// Reads and writes whole XML documents held one per row (Name, Document) in the tables of
    /// Sql/Schema.sql. Table names come from the callers' constants; values go as parameters.
    /// </summary>
    internal static class SqlDocumentTable
    {
        /// <summary>
        /// Yields each row's name and document, ordered by name; the connection stays open while
        /// the caller enumerates.
        /// </summary>
        public static IEnumerable<KeyValuePair<string, string>> Read(string connectionString, string table)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand($"SELECT Name, Document FROM {table} ORDER BY Name", connection))
            {
                connection.Open();
                using (var reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        yield return new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1));
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the document of the named row, or adds the row when there is none.
        /// </summary>
        public static void Write(string connectionString, string table, string name, string document)
        {
            using (var connection = new SqlConnection(connectionString))
            using (var command = new SqlCommand(
                       $"UPDATE {table} SET Document = @Document WHERE Name = @Name; " +
                       $"IF @@ROWCOUNT = 0 INSERT INTO {table} (Name, Document) VALUES (@Name, @Document);", connection))
            {
                command.Parameters.Add("@Name", SqlDbType.NVarChar, 260).Value = name;
                command.Parameters.Add("@Document", SqlDbType.NVarChar, -1).Value = document;
                connection.Open();
                command.ExecuteNonQuery();
            }
        }
    }
}
