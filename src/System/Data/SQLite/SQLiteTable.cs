using System.Collections.Generic;

namespace System.Data.SQLite
{
    /// <summary>
    /// The layout of one table: its name and its columns in order.
    /// </summary>
    public class SQLiteTable
    {
        public string TableName;
        public List<SQLiteColumn> Columns = new List<SQLiteColumn>();

        public SQLiteTable(string tableName)
        {
            TableName = tableName;
        }
    }
}
