/*
 * Lists the user tables of the SQLite database and drops a table by name, both through the
 * Database singleton. ReadSchemaTables opens the connection, then empties or creates the shared
 * Tables list and fills it from the connection's table schema. On a SQLiteException it returns
 * false, keeps the exception in SqlException and leaves any names already added in the list.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;

namespace TodoSoftware.DataLayer
{
	class DatabaseSchema
	{
        #region Public

        public static SQLiteException SqlException { get; set; }
        public static List<string> Tables { get; private set; }

        public static bool TableDrop(string tableName)
        {
            // Inner double quotes are doubled so the name stays one quoted identifier, e.g. a"b
            // becomes "a""b"; a null name becomes "".
            string sql = "DROP TABLE IF EXISTS \"" + (tableName ?? "").Replace("\"", "\"\"") + "\"";
            return DataLayer.Database.Instance.Execute(sql);
        }

        public static bool ReadSchemaTables()
        {
            bool result = false;

            DataLayer.Database.Instance.OpenConnection();

            // Tables stays null until the first call, and each later call reuses the same list.
            if (Tables == null)
            {
                Tables = new List<string>();
            }
            else
            {
                Tables.Clear();
            }

            try
            {                
                DataTable schema = DataLayer.Database.Instance.Connection.GetSchema("Tables");

                foreach (DataRow row in schema.Rows)
                {
                    // Ignore "internal" SQLite tables
                    if (row[3].ToString() != "SYSTEM_TABLE")
                    {
                        // Column 2 of each schema row is taken as the table name and column 3 as
                        // its type.
                        Tables.Add(row[2].ToString());
                    }
                }
                result = true;
            }
            catch (SQLiteException ex)
            {
                SqlException = ex;
            }

            return result;
        }
        #endregion
    }
}
