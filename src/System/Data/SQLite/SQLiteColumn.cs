namespace System.Data.SQLite
{
    /// <summary>
    /// One column of a SQLiteTable; an empty defaultValue gives the column no default.
    /// </summary>
    public class SQLiteColumn
    {
        public string ColumnName;
        public ColType ColDataType;
        public bool PrimaryKey;
        public bool AutoIncrement;
        public bool NotNull;
        public string DefaultValue;

        public SQLiteColumn(string colName, ColType colDataType, bool primaryKey, bool autoIncrement, bool notNull, string defaultValue)
        {
            ColumnName = colName;
            ColDataType = colDataType;
            PrimaryKey = primaryKey;
            AutoIncrement = autoIncrement;
            NotNull = notNull;
            DefaultValue = defaultValue;
        }
    }
}
