using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;

namespace Dchecker.Models
{
    /// <summary>
    /// Base of the classes that keep tables in one SQLite file: a derived class sets _dbPath and
    /// _tableArray and gives each table's columns in createFields. Missing tables are created on
    /// first use.
    /// </summary>
    public abstract class DbBase
    {
        protected string _dbPath;
        protected string[] _tableArray;
        private bool _tablesReady;

        protected abstract SQLiteTable createFields(string tableName);

        /// <summary>
        /// Creates the tables of _tableArray that are missing; with recreate, drops them first.
        /// </summary>
        public void InitializeTables(bool recreate)
        {
            _tablesReady = true;
            List<string> sqls = new List<string>();
            foreach (string tableName in _tableArray)
            {
                if (recreate)
                {
                    sqls.Add("drop table if exists " + tableName + ";");
                }
                SQLiteTable table = createFields(tableName);
                IEnumerable<string> cols = table.Columns.Select(c => c.ColumnName + " " + c.ColDataType
                    + (c.PrimaryKey ? " primary key" : "") + (c.AutoIncrement ? " autoincrement" : "") + (c.NotNull ? " not null" : "")
                    + (string.IsNullOrEmpty(c.DefaultValue) ? "" : " default '" + c.DefaultValue.Replace("'", "''") + "'"));
                sqls.Add("create table if not exists " + table.TableName + " (" + string.Join(", ", cols) + ");");
            }
            execute(sqls.Select(s => new KeyValuePair<string, object[]>(s, new object[0])));
        }

        /// <summary>
        /// Inserts one row for each dictionary of column and value; returns the rows inserted.
        /// </summary>
        protected int Insert(string table, List<Dictionary<string, object>> rows)
        {
            return execute(rows.Select(r => new KeyValuePair<string, object[]>(
                "insert into " + table + " (" + string.Join(", ", r.Keys) + ") values (" + string.Join(", ", r.Keys.Select((k, i) => "@p" + i)) + ");",
                r.Values.ToArray())));
        }

        /// <summary>
        /// Deletes the rows that match all columns of each dictionary; returns the rows deleted.
        /// </summary>
        protected int Delete(string table, List<Dictionary<string, object>> wheres)
        {
            return execute(wheres.Select(w => new KeyValuePair<string, object[]>(
                "delete from " + table + " where " + assign(w.Keys, 0, " and ") + ";", w.Values.ToArray())));
        }

        /// <summary>
        /// Sets the columns of columns[i] in the rows that match wheres[i]; an empty columns[i] sets
        /// nothing. Returns the rows updated.
        /// </summary>
        protected int Update(string table, List<Dictionary<string, object>> wheres, List<Dictionary<string, object>> columns)
        {
            return execute(Enumerable.Range(0, columns.Count).Where(i => columns[i].Count > 0).Select(i => new KeyValuePair<string, object[]>(
                "update " + table + " set " + assign(columns[i].Keys, 0, ", ") + " where " + assign(wheres[i].Keys, columns[i].Count, " and ") + ";",
                columns[i].Values.Concat(wheres[i].Values).ToArray())));
        }

        protected DataTable Select(string sql)
        {
            DataTable dataTable = new DataTable();
            using (SQLiteConnection conn = open())
            using (SQLiteDataAdapter adapter = new SQLiteDataAdapter(sql, conn))
            {
                adapter.Fill(dataTable);
            }
            return dataTable;
        }

        /// <summary>
        /// Rebuilds the database file to give the space of deleted rows back.
        /// </summary>
        public void ExecuteVaccum()
        {
            using (SQLiteConnection conn = open())
            using (SQLiteCommand cmd = new SQLiteCommand("vacuum;", conn))
            {
                cmd.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// "col1 = @pN, col2 = @pN+1 ..." joined with separator, numbering from first.
        /// </summary>
        private static string assign(IEnumerable<string> cols, int first, string separator)
        {
            return string.Join(separator, cols.Select((c, i) => c + " = @p" + (first + i)));
        }

        /// <summary>
        /// Runs each statement with its values as @p0, @p1 ... in one transaction; returns the rows
        /// changed.
        /// </summary>
        private int execute(IEnumerable<KeyValuePair<string, object[]>> statements)
        {
            int count = 0;
            using (SQLiteConnection conn = open())
            using (SQLiteTransaction tran = conn.BeginTransaction())
            {
                foreach (KeyValuePair<string, object[]> st in statements)
                {
                    using (SQLiteCommand cmd = new SQLiteCommand(st.Key, conn, tran))
                    {
                        for (int i = 0; i < st.Value.Length; i++)
                        {
                            cmd.Parameters.AddWithValue("@p" + i, st.Value[i]);
                        }
                        count += cmd.ExecuteNonQuery();
                    }
                }
                tran.Commit();
            }
            return count;
        }

        private SQLiteConnection open()
        {
            if (!_tablesReady)
            {
                InitializeTables(false);
            }
            SQLiteConnection conn = new SQLiteConnection("Data Source=" + _dbPath);
            conn.Open();
            return conn;
        }
    }
}
