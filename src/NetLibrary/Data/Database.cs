/*
 * Runs ADO.NET commands through a provider factory and a connection string, and DatabaseFactory
 * builds one from the "ConnectionString" entry. A caller makes a command with GetSqlStringCommand
 * or GetStoredProcCommand, adds parameters, and then calls one Execute method. ExecuteDataSet and
 * ExecuteNonQuery open their own connection through Open, bind it to the command and dispose it
 * when they finish. ExecuteDataTable and ExecuteScalar are built on ExecuteDataSet, so they read
 * every result set before picking the first table or cell.
 */
using System;
using System.Configuration;
using System.Data;
using System.Data.Common;

namespace NetLibrary.Data
{
    /// <summary>
    /// 数据库访问: an ADO.NET client over the provider that the connection string names.
    /// </summary>
    public class Database
    {
        private readonly DbProviderFactory factory;
        private readonly string connectionString;

        public Database(DbProviderFactory factory, string connectionString)
        {
            this.factory = factory;
            this.connectionString = connectionString;
        }

        public DbCommand GetSqlStringCommand(string sql)
        {
            DbCommand cmd = factory.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandType = CommandType.Text;
            return cmd;
        }

        public DbCommand GetStoredProcCommand(string name)
        {
            DbCommand cmd = GetSqlStringCommand(name);
            cmd.CommandType = CommandType.StoredProcedure;
            return cmd;
        }

        public void AddInParameter(DbCommand cmd, string name, DbType dbType, object value)
        {
            AddParameter(cmd, name, dbType, value, ParameterDirection.Input);
        }

        /// <summary>
        /// Copies each collected RefParameter in list order and keeps its direction, so output
        /// parameters added with AddOutParameter come across as well.
        /// </summary>
        public void AddInParameter(DbCommand cmd, RefParameterCollection pc)
        {
            foreach (RefParameter p in pc.Parameters)
            {
                AddParameter(cmd, p.Name, p.DbType, p.Value, p.Direction);
            }
        }

        private static void AddParameter(DbCommand cmd, string name, DbType dbType, object value, ParameterDirection direction)
        {
            DbParameter p = cmd.CreateParameter();
            // A missing "@" is added, so "Id" and "@Id" both become "@Id". A null value becomes
            // DBNull.Value, so the provider sends SQL NULL.
            p.ParameterName = name.StartsWith("@") ? name : "@" + name;
            p.DbType = dbType;
            p.Direction = direction;
            p.Value = value ?? DBNull.Value;
            cmd.Parameters.Add(p);
        }

        public DataSet ExecuteDataSet(DbCommand cmd)
        {
            DataSet ds = new DataSet();
            // The using blocks close in reverse order, so the reader is disposed before the
            // connection.
            using (DbConnection conn = Open(cmd))
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                do
                {
                    DataTable table = new DataTable();
                    for (int i = 0; i < reader.FieldCount; i++)
                    {
                        string name = reader.GetName(i);
                        // DataTable rejects duplicate column names, so repeats get a numeric
                        // suffix. Three columns named "Id" become "Id", "Id1" and "Id2".
                        for (int n = 1; table.Columns.Contains(name); n++)
                        {
                            name = reader.GetName(i) + n;
                        }
                        table.Columns.Add(name, reader.GetFieldType(i));
                    }
                    while (reader.Read())
                    {
                        object[] values = new object[reader.FieldCount];
                        reader.GetValues(values);
                        table.Rows.Add(values);
                    }
                    // A result set with no columns, such as one from an insert or update, adds no
                    // table. ds.Tables therefore holds only the row-returning sets, in order.
                    if (reader.FieldCount > 0)
                    {
                        ds.Tables.Add(table);
                    }
                }
                while (reader.NextResult());
            }
            return ds;
        }

        public DataTable ExecuteDataTable(DbCommand cmd)
        {
            DataSet ds = ExecuteDataSet(cmd);
            // When no set returns rows, an empty table comes back rather than null.
            return ds.Tables.Count > 0 ? ds.Tables[0] : new DataTable();
        }

        public object ExecuteScalar(DbCommand cmd)
        {
            DataTable table = ExecuteDataTable(cmd);
            // Returns the first cell of the first table. It returns null when that table has no
            // rows or no columns.
            return table.Rows.Count > 0 && table.Columns.Count > 0 ? table.Rows[0][0] : null;
        }

        public int ExecuteNonQuery(DbCommand cmd)
        {
            using (DbConnection conn = Open(cmd))
            {
                return cmd.ExecuteNonQuery();
            }
        }

        private DbConnection Open(DbCommand cmd)
        {
            // Each call makes a new connection and replaces cmd.Connection, so the same command
            // can be executed again.
            DbConnection conn = factory.CreateConnection();
            conn.ConnectionString = connectionString;
            conn.Open();
            cmd.Connection = conn;
            return conn;
        }
    }

    /// <summary>
    /// 创建数据库: the site's connection string from Web.config.
    /// </summary>
    public static class DatabaseFactory
    {
        public static Database CreateDatabase()
        {
            ConnectionStringSettings cs = ConfigurationManager.ConnectionStrings["ConnectionString"];
            return new Database(DbProviderFactories.GetFactory(cs.ProviderName), cs.ConnectionString);
        }
    }
}
