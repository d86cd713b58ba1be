// Stand-in for SQL Server's ADO.NET provider (System.Data.SqlClient): factory, connection, command and
// parameters that run T-SQL batches on a SQLite file through Runner.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    public class StandInFactory : DbProviderFactory
    {
        public static readonly StandInFactory Instance = new StandInFactory();

        public override DbConnection CreateConnection() => new StandInConnection();

        public override DbCommand CreateCommand() => new StandInCommand();

        public override DbParameter CreateParameter() => new StandInParameter();
    }

    public class StandInException : DbException
    {
        public StandInException(string message, Exception inner = null) : base(message, inner)
        {
        }
    }

    public class StandInConnection : DbConnection
    {
        internal SqliteConnection Sqlite;

        static StandInConnection()
        {
            SqliteFunction.RegisterFunction(typeof(TsqlAdd));
        }

        public override string ConnectionString { get; set; }
        /// <summary>
        /// Database and ServerVersion are always empty here; SqlConnection reports the current
        /// database name and the server's version.
        /// </summary>
        public override string Database => "";
        public override string DataSource => Sqlite?.DataSource ?? "";
        public override string ServerVersion => "";
        public override ConnectionState State => Sqlite == null ? ConnectionState.Closed : ConnectionState.Open;

        public override void Open()
        {
            var b = new DbConnectionStringBuilder { ConnectionString = ConnectionString };
            // Data Source is read as the path of a database file, relative to the application's
            // base directory, and every other key is ignored; for SqlConnection it names the
            // server.
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string)b["Data Source"]);
            Sqlite = new SqliteConnection("Data Source=" + path);
            Sqlite.Open();
            using (var c = Sqlite.CreateCommand())
            {
                c.CommandText = "PRAGMA busy_timeout=10000; CREATE TABLE IF NOT EXISTS __objects (name TEXT PRIMARY KEY COLLATE NOCASE, kind TEXT, body TEXT)";
                c.ExecuteNonQuery();
            }
        }

        public override void Close()
        {
            Sqlite?.Dispose();
            Sqlite = null;
        }

        protected override void Dispose(bool disposing)
        {
            Close();
            base.Dispose(disposing);
        }

        /// <summary>
        /// ChangeDatabase and BeginTransaction throw NotSupportedException here; SqlConnection
        /// switches the database and starts transactions.
        /// </summary>
        public override void ChangeDatabase(string databaseName) => throw new NotSupportedException();

        protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => throw new NotSupportedException();

        protected override DbCommand CreateDbCommand() => new StandInCommand { Connection = this };
    }

    public class StandInCommand : DbCommand
    {
        public override string CommandText { get; set; }
        /// <summary>
        /// CommandTimeout defaults to 0 and is never applied; SqlCommand defaults to 30 seconds and
        /// stops a command that runs longer.
        /// </summary>
        public override int CommandTimeout { get; set; }
        public override CommandType CommandType { get; set; } = CommandType.Text;
        public override bool DesignTimeVisible { get; set; }
        public override UpdateRowSource UpdatedRowSource { get; set; }
        protected override DbConnection DbConnection { get; set; }
        protected override DbTransaction DbTransaction { get; set; }
        protected override DbParameterCollection DbParameterCollection { get; } = new StandInParameterCollection();

        /// <summary>
        /// Cancel does nothing here; SqlCommand tries to stop the running command.
        /// </summary>
        public override void Cancel()
        {
        }

        public override void Prepare()
        {
        }

        protected override DbParameter CreateDbParameter() => new StandInParameter();

        // Runs the batch (or the procedure) with the parameters as variables, then writes the output parameters
        // (int, of a batch) back.
        Runner Run()
        {
            var run = new Runner(((StandInConnection)Connection).Sqlite);
            var pars = Parameters.Cast<DbParameter>().ToList();
            foreach (var p in pars)
            {
                // Only Input parameters, and Int32 Output parameters of text commands, are
                // accepted; SqlCommand also takes InputOutput and ReturnValue parameters and
                // outputs of any type, stored procedures included.
                if (p.Direction != ParameterDirection.Input && (p.Direction != ParameterDirection.Output || p.DbType != DbType.Int32 || CommandType != CommandType.Text))
                {
                    throw new StandInException("The SQL Server stand-in does not support the " + p.Direction + " " + p.DbType + " parameter " + p.ParameterName + " of a " + CommandType + " command.");
                }
                run.Vars[Runner.Key(p.ParameterName)] = new Var { Value = p.Direction == ParameterDirection.Output ? null : Runner.Norm(p.Value) };
            }
            if (CommandType == CommandType.StoredProcedure)
            {
                run.Call(CommandText.Split('.').Last().Trim('[', ']'), pars.Select(p => Tuple.Create(Runner.Key(p.ParameterName), run.Vars[Runner.Key(p.ParameterName)].Value)).ToList());
            }
            else
            {
                run.Script(CommandText);
            }
            foreach (var p in pars.Where(p => p.Direction == ParameterDirection.Output))
            {
                object v = run.Vars[Runner.Key(p.ParameterName)].Value;
                p.Value = v == null ? DBNull.Value : (object)Convert.ToInt32(v, CultureInfo.InvariantCulture);
            }
            return run;
        }

        public override int ExecuteNonQuery() => Run().Affected;

        public override object ExecuteScalar()
        {
            var t = Run().Results.FirstOrDefault();
            return t != null && t.Rows.Count > 0 && t.Columns.Count > 0 ? t.Rows[0][0] : null;
        }

        protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
        {
            var r = Run().Results;
            if (r.Count == 0)
            {
                r.Add(new DataTable());
            }
            return new DataTableReader(r.ToArray());
        }
    }

    public class StandInParameter : DbParameter
    {
        public override DbType DbType { get; set; } = DbType.String;
        public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
        public override bool IsNullable { get; set; }
        public override string ParameterName { get; set; }
        public override int Size { get; set; }
        public override string SourceColumn { get; set; }
        public override bool SourceColumnNullMapping { get; set; }
        public override DataRowVersion SourceVersion { get; set; }
        public override object Value { get; set; }

        public override void ResetDbType() => DbType = DbType.String;
    }

    public class StandInParameterCollection : DbParameterCollection
    {
        readonly List<DbParameter> list = new List<DbParameter>();

        public override int Count => list.Count;
        public override object SyncRoot => list;
        public override bool IsFixedSize => false;
        public override bool IsReadOnly => false;
        public override bool IsSynchronized => false;

        public override int Add(object value)
        {
            list.Add((DbParameter)value);
            return list.Count - 1;
        }

        public override void AddRange(Array values)
        {
            foreach (object v in values)
            {
                Add(v);
            }
        }

        public override void Clear() => list.Clear();
        public override bool Contains(object value) => list.Contains((DbParameter)value);
        public override bool Contains(string value) => IndexOf(value) >= 0;
        public override void CopyTo(Array array, int index) => ((ICollection)list).CopyTo(array, index);
        public override IEnumerator GetEnumerator() => list.GetEnumerator();
        public override int IndexOf(object value) => list.IndexOf((DbParameter)value);
        public override int IndexOf(string name) => list.FindIndex(p => Runner.Key(p.ParameterName) == Runner.Key(name));
        public override void Insert(int index, object value) => list.Insert(index, (DbParameter)value);
        public override void Remove(object value) => list.Remove((DbParameter)value);
        public override void RemoveAt(int index) => list.RemoveAt(index);
        public override void RemoveAt(string name) => list.RemoveAt(Find(name));
        protected override DbParameter GetParameter(int index) => list[index];
        protected override DbParameter GetParameter(string name) => list[Find(name)];
        protected override void SetParameter(int index, DbParameter value) => list[index] = value;
        protected override void SetParameter(string name, DbParameter value) => list[Find(name)] = value;

        int Find(string name)
        {
            int i = IndexOf(name);
            if (i < 0)
            {
                throw new IndexOutOfRangeException("No parameter named " + name + ".");
            }
            return i;
        }
    }
}
