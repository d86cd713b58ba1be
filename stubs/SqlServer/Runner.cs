// Stand-in for SQL Server's batch engine: runs a T-SQL batch statement by statement (variables, IF,
// result sets, temp tables, procedures) on a SQLite connection; the queries go through Translator.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using Microsoft.SqlServer.TransactSql.ScriptDom;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    class Var
    {
        public object Value;
        public char Kind;
    }

    class Runner
    {
        static readonly ConcurrentDictionary<string, TSqlStatement> parsed = new ConcurrentDictionary<string, TSqlStatement>();
        static readonly CultureInfo inv = CultureInfo.InvariantCulture;
        readonly SqliteConnection db;
        public Dictionary<string, Var> Vars = new Dictionary<string, Var>();
        public readonly List<DataTable> Results = new List<DataTable>();
        public int Affected = -1;

        public Runner(SqliteConnection db)
        {
            this.db = db;
        }

        public static string Stamp(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", inv);

        public static string Key(string name) => (name.StartsWith("@") ? name : "@" + name).ToLowerInvariant();

        static string Source(TSqlFragment f) => string.Concat(Enumerable.Range(f.FirstTokenIndex, f.LastTokenIndex - f.FirstTokenIndex + 1).Select(i => f.ScriptTokenStream[i].Text));

        // A statement's text for error messages.
        public static string Text(TSqlFragment f)
        {
            string s = Source(f).Trim();
            return s.Length > 400 ? s.Substring(0, 400) + " ..." : s;
        }

        static TSqlScript Parse(string sql)
        {
            IList<ParseError> errors;
            var script = (TSqlScript)new TSql160Parser(true).Parse(new StringReader(sql), out errors);
            if (errors.Count > 0)
            {
                string line = sql.Split('\n').ElementAtOrDefault(errors[0].Line - 1)?.Trim();
                throw new StandInException("T-SQL syntax error at line " + errors[0].Line + " (" + line + "): " + errors[0].Message);
            }
            return script;
        }

        public void Script(string sql, bool transaction = false)
        {
            var script = Parse(sql);
            if (transaction)
            {
                Sql("BEGIN", null);
            }
            foreach (var b in script.Batches)
            {
                // Vars is shared by all batches, so a variable declared before GO is still visible
                // after it; SQL Server ends a variable's scope with its batch and reports it as
                // undeclared.
                Run(b.Statements);
            }
            if (transaction)
            {
                Sql("COMMIT", null);
            }
        }

        void Run(IList<TSqlStatement> list)
        {
            foreach (var s in list)
            {
                Exec(s);
            }
        }

        void Exec(TSqlStatement s)
        {
            var t = new Translator(this);
            try
            {
                switch (s)
                {
                    case BeginEndBlockStatement b:
                        Run(b.StatementList.Statements);
                        return;
                    case IfStatement i:
                        if (Test(i.Predicate))
                        {
                            Exec(i.ThenStatement);
                        }
                        else if (i.ElseStatement != null)
                        {
                            Exec(i.ElseStatement);
                        }
                        return;
                    case DeclareVariableStatement d when d.Declarations.All(v => v.Value == null):
                        foreach (var v in d.Declarations)
                        {
                            // Declaring a name again just resets it to null here; SQL Server
                            // rejects a second DECLARE of the same name in a batch.
                            Vars[Key(v.VariableName.Value)] = new Var { Kind = Translator.Kind(v.DataType) };
                        }
                        return;
                    case SetVariableStatement v when v.AssignmentKind == AssignmentKind.Equals:
                        Set(v.Variable.Name, Scalar(v.Expression));
                        return;
                    case SelectStatement q when q.WithCtesAndXmlNamespaces == null && (q.Into == null || q.Into.BaseIdentifier.Value.StartsWith("#")):
                        Select(q);
                        return;
                    case InsertStatement x:
                        Count(Sql(t.Insert(x.InsertSpecification), t));
                        return;
                    case UpdateStatement x:
                        Count(Sql(t.Update(x.UpdateSpecification), t));
                        return;
                    case DeleteStatement x:
                        Count(Sql(t.Delete(x.DeleteSpecification), t));
                        return;
                    case ExecuteStatement x:
                        ExecProc(x);
                        return;
                    case CreateTableStatement x:
                        Sql(t.CreateTable(x), t);
                        return;
                    case CreateViewStatement x:
                        Sql("CREATE VIEW " + Translator.Table(x.SchemaObjectName) + " AS " + t.Query(x.SelectStatement.QueryExpression), t);
                        return;
                    case CreateProcedureStatement x:
                        // INSERT OR REPLACE lets a second CREATE PROCEDURE or CREATE FUNCTION
                        // overwrite an object of the same name, of either kind; SQL Server fails
                        // because the object already exists.
                        Save(x.ProcedureReference.Name, 'P', s);
                        return;
                    case CreateFunctionStatement x:
                        Save(x.Name, 'F', s);
                        return;
                }
                // Statement kinds not matched above throw NotSupportedException, for example
                // DECLARE with an initial value, WHILE or TRY...CATCH, all of which SQL Server
                // runs.
                throw Translator.No(s);
            }
            catch (Exception e) when (!(e is StandInException))
            {
                throw new StandInException("T-SQL statement failed: " + Text(s) + "\n" + e.Message, e);
            }
        }

        void Count(int n)
        {
            Affected = Math.Max(Affected, 0) + n;
        }

        SqliteCommand Cmd(string sql, Translator t)
        {
            var c = db.CreateCommand();
            c.CommandText = sql;
            foreach (string k in t?.Used ?? Enumerable.Empty<string>())
            {
                c.Parameters.Add(new SqliteParameter(k, Vars[k].Value ?? DBNull.Value));
            }
            return c;
        }

        int Sql(string sql, Translator t)
        {
            using (var c = Cmd(sql, t))
            {
                return c.ExecuteNonQuery();
            }
        }

        object Scalar(ScalarExpression e)
        {
            var t = new Translator(this);
            using (var c = Cmd("SELECT " + t.E(e), t))
            {
                return Norm(c.ExecuteScalar());
            }
        }

        bool Test(BooleanExpression e)
        {
            var t = new Translator(this);
            using (var c = Cmd("SELECT CASE WHEN " + t.B(e) + " THEN 1 ELSE 0 END", t))
            {
                return Convert.ToInt64(c.ExecuteScalar()) == 1;
            }
        }

        void Set(string name, object value)
        {
            Var v;
            if (!Vars.TryGetValue(Key(name), out v))
            {
                throw new InvalidOperationException("Must declare the scalar variable \"" + name + "\".");
            }
            v.Value = Norm(value, v.Kind);
        }

        // Values as SQLite stores them: integers as long, decimals as double, dates as 'yyyy-MM-dd HH:mm:ss.fff'.
        public static object Norm(object v, char kind = '\0')
        {
            switch (v)
            {
                case null:
                case DBNull _:
                    return null;
                case DateTime d:
                    v = Stamp(d);
                    break;
                case bool b:
                    v = b ? 1L : 0L;
                    break;
                case string _:
                    break;
                case decimal _:
                case double _:
                case float _:
                    v = Convert.ToDouble(v, inv);
                    break;
                default:
                    v = Convert.ToInt64(v, inv);
                    break;
            }
            switch (kind)
            {
                // A bit variable keeps any integer here (5 stays 5), and text is read as a number
                // and then truncated ('3.7' gives 3); SQL Server turns a non-zero bit into 1 and
                // rejects '3.7' as an int.
                case 'i': return (long)Math.Truncate(Convert.ToDouble(v, inv));
                case 'r': return Convert.ToDouble(v, inv);
                // The declared nvarchar length is not applied, so a longer value is kept whole;
                // SQL Server truncates it to the declared length.
                case 's': return Convert.ToString(v, inv);
                case 't': return Stamp(DateTime.Parse((string)v, inv));
                default: return v;
            }
        }

        // SELECT ... INTO #temp, SELECT @v = ..., or a result set.
        void Select(SelectStatement q)
        {
            var t = new Translator(this);
            string sql = t.Query(q.QueryExpression);
            var spec = q.QueryExpression as QuerySpecification;
            if (q.Into != null)
            {
                string name = q.Into.BaseIdentifier.Value, cols;
                using (var c = Cmd(sql, t))
                using (var r = c.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    cols = string.Join(", ", Enumerable.Range(0, r.FieldCount).Select(i => Translator.Q(r.GetName(i)) + " " + r.GetDataTypeName(i) + (r.GetDataTypeName(i).ToLowerInvariant().Contains("char") ? " COLLATE NOCASE" : "")));
                }
                // A temp table made here lives until the connection closes, even when it is made
                // inside a procedure; SQL Server drops a #temp table created in a procedure when
                // that procedure ends.
                Sql("CREATE TEMP TABLE " + Translator.Q(name) + " (" + cols + ")", null);
                Count(Sql("INSERT INTO " + Translator.Q(name) + " " + sql, t));
            }
            else if (spec != null && spec.SelectElements.Any(e => e is SelectSetVariable))
            {
                var sets = spec.SelectElements.Cast<SelectSetVariable>().ToList();
                using (var c = Cmd(sql, t))
                using (var r = c.ExecuteReader())
                {
                    while (r.Read())
                    {
                        for (int i = 0; i < sets.Count; i++)
                        {
                            Set(sets[i].Variable.Name, r.GetValue(i));
                        }
                    }
                }
            }
            else
            {
                using (var c = Cmd(sql, t))
                using (var r = c.ExecuteReader())
                {
                    Results.Add(Table(r));
                }
            }
        }

        // A result set as SQL Server's client would type it: declared column types, else the values' own type.
        static DataTable Table(SqliteDataReader r)
        {
            int n = r.FieldCount;
            var types = new Type[n];
            for (int i = 0; i < n; i++)
            {
                string decl = r.GetDataTypeName(i).ToLowerInvariant();
                types[i] = decl == "" ? null : decl == "integer" ? typeof(int) : decl.EndsWith("_real") ? typeof(decimal) : r.GetFieldType(i);
            }
            var rows = new List<object[]>();
            while (r.Read())
            {
                var a = new object[n];
                r.GetValues(a);
                rows.Add(a);
            }
            var t = new DataTable();
            for (int i = 0; i < n; i++)
            {
                Type ty = types[i];
                if (ty == null)
                {
                    foreach (var v in rows.Select(a => a[i]).Where(v => !(v is DBNull)))
                    {
                        var vt = v.GetType();
                        // A column with no declared type is typed from its values: long mixed with
                        // double gives double, any other mix gives object, and no non-null value
                        // gives object; SQL Server types an expression column from the expression,
                        // even when there are no rows.
                        ty = ty == null || ty == vt ? vt : (ty == typeof(long) || ty == typeof(double)) && (vt == typeof(long) || vt == typeof(double)) ? typeof(double) : typeof(object);
                    }
                    types[i] = ty = ty ?? typeof(object);
                }
                string name = r.GetName(i), u = name;
                // Repeated names get a number appended (a, a1, a2); a SqlDataReader reports each
                // column under its own name, repeats included.
                for (int k = 1; u != "" && t.Columns.Contains(u); k++)
                {
                    u = name + k;
                }
                t.Columns.Add(u, ty);
            }
            foreach (var a in rows)
            {
                for (int i = 0; i < n; i++)
                {
                    if (!(a[i] is DBNull) && types[i] != typeof(object) && a[i].GetType() != types[i])
                    {
                        a[i] = Convert.ChangeType(a[i], types[i], inv);
                    }
                }
                t.Rows.Add(a);
            }
            return t;
        }

        // EXEC proc with its arguments by position.
        void ExecProc(ExecuteStatement x)
        {
            var p = x.ExecuteSpecification.ExecutableEntity as ExecutableProcedureReference;
            string name = p?.ProcedureReference.ProcedureReference?.Name.BaseIdentifier.Value ?? throw Translator.No(x);
            var proc = Proc(name);
            // Only positional arguments are taken; a named @param = value argument or an OUTPUT
            // argument throws, though SQL Server accepts both.
            Call(proc, p.Parameters.Select((a, k) => a.Variable == null && !a.IsOutput ? Tuple.Create(Key(proc.Parameters[k].VariableName.Value), Scalar(a.ParameterValue)) : throw Translator.No(x)).ToList());
        }

        ProcedureStatementBody Proc(string name) => (ProcedureStatementBody)Object(name, 'P') ?? throw new StandInException("Could not find stored procedure '" + name + "'.");

        public void Call(string name, IList<Tuple<string, object>> args) => Call(Proc(name), args);

        // Runs a stored procedure with its own variables (args by parameter name).
        void Call(ProcedureStatementBody proc, IList<Tuple<string, object>> args)
        {
            var saved = Vars;
            Vars = new Dictionary<string, Var>();
            try
            {
                foreach (var pp in proc.Parameters)
                {
                    string pn = Key(pp.VariableName.Value);
                    var a = args.FirstOrDefault(x => x.Item1 == pn) ?? throw new StandInException("Procedure '" + proc.ProcedureReference.Name.BaseIdentifier.Value + "' expects parameter '" + pp.VariableName.Value + "', which was not supplied" + (pp.Value != null ? " (the SQL Server stand-in does not support parameter defaults)." : "."));
                    Vars[pn] = new Var { Kind = Translator.Kind(pp.DataType) };
                    Set(pn, a.Item2);
                }
                Run(proc.StatementList.Statements);
            }
            finally
            {
                Vars = saved;
            }
        }

        void Save(SchemaObjectName name, char kind, TSqlStatement s)
        {
            using (var c = db.CreateCommand())
            {
                c.CommandText = "INSERT OR REPLACE INTO __objects (name, kind, body) VALUES (@n, @k, @b)";
                c.Parameters.Add(new SqliteParameter("@n", name.BaseIdentifier.Value));
                c.Parameters.Add(new SqliteParameter("@k", kind.ToString()));
                c.Parameters.Add(new SqliteParameter("@b", Source(s)));
                c.ExecuteNonQuery();
            }
        }

        // A stored procedure ('P') or function ('F') as parsed from its CREATE text, or null.
        public TSqlStatement Object(string name, char kind)
        {
            string body;
            using (var c = db.CreateCommand())
            {
                c.CommandText = "SELECT body FROM __objects WHERE name = @n AND kind = @k";
                c.Parameters.Add(new SqliteParameter("@n", name));
                c.Parameters.Add(new SqliteParameter("@k", kind.ToString()));
                body = c.ExecuteScalar() as string;
            }
            return body == null ? null : parsed.GetOrAdd(body, b => Parse(b).Batches[0].Statements[0]);
        }
    }
}
