// Stand-in for SQL Server's batch engine: runs a T-SQL batch statement by statement (variables, IF/WHILE,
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
        List<string> temps;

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
                Run(b.Statements);
            }
            if (transaction)
            {
                Sql("COMMIT", null);
            }
        }

        bool Run(IList<TSqlStatement> list)
        {
            foreach (var s in list)
            {
                if (!Exec(s))
                {
                    return false;
                }
            }
            return true;
        }

        // Runs one statement; false means RETURN was reached.
        bool Exec(TSqlStatement s)
        {
            var t = new Translator(this);
            try
            {
                switch (s)
                {
                    case BeginEndBlockStatement b:
                        return Run(b.StatementList.Statements);
                    case IfStatement i:
                        return Test(i.Predicate) ? Exec(i.ThenStatement) : i.ElseStatement == null || Exec(i.ElseStatement);
                    case WhileStatement w:
                        while (Test(w.Predicate))
                        {
                            if (!Exec(w.Statement))
                            {
                                return false;
                            }
                        }
                        return true;
                    case ReturnStatement _:
                        return false;
                    case DeclareVariableStatement d:
                        foreach (var v in d.Declarations)
                        {
                            Vars[Key(v.VariableName.Value)] = new Var { Kind = Translator.Kind(v.DataType) };
                            if (v.Value != null)
                            {
                                Set(v.VariableName.Value, Scalar(v.Value));
                            }
                        }
                        return true;
                    case SetVariableStatement v when v.AssignmentKind == AssignmentKind.Equals:
                        Set(v.Variable.Name, Scalar(v.Expression));
                        return true;
                    case PredicateSetStatement _:
                        return true;
                    case SelectStatement q:
                        Select(q);
                        return true;
                    case InsertStatement x:
                        Count(Sql(t.Insert(x.InsertSpecification), t));
                        return true;
                    case UpdateStatement x:
                        Count(Sql(t.Update(x.UpdateSpecification), t));
                        return true;
                    case DeleteStatement x:
                        Count(Sql(t.Delete(x.DeleteSpecification), t));
                        return true;
                    case ExecuteStatement x:
                        ExecProc(x);
                        return true;
                    case CreateTableStatement x:
                        Sql(t.CreateTable(x), t);
                        return true;
                    case CreateViewStatement x:
                        Sql("CREATE VIEW " + Translator.Table(x.SchemaObjectName) + " AS " + t.Query(x.SelectStatement.QueryExpression), t);
                        return true;
                    case ProcedureStatementBody x:
                        Save(x.ProcedureReference.Name, 'P', s);
                        return true;
                    case FunctionStatementBody x:
                        Save(x.Name, 'F', s);
                        return true;
                    case DropTableStatement x:
                        foreach (var o in x.Objects)
                        {
                            Sql("DROP TABLE " + (x.IsIfExists ? "IF EXISTS " : "") + Translator.Table(o), t);
                        }
                        return true;
                }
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
                case 'i': return (long)Math.Truncate(Convert.ToDouble(v, inv));
                case 'r': return Convert.ToDouble(v, inv);
                case 's': return Convert.ToString(v, inv);
                case 'd': return Stamp(DateTime.Parse((string)v, inv).Date);
                case 't': return Stamp(DateTime.Parse((string)v, inv));
                default: return v;
            }
        }

        void Select(SelectStatement q)
        {
            var t = new Translator(this);
            string sql = t.Select(q);
            var spec = q.QueryExpression as QuerySpecification;
            if (q.Into != null)
            {
                string name = q.Into.BaseIdentifier.Value, cols;
                using (var c = Cmd(sql, t))
                using (var r = c.ExecuteReader(CommandBehavior.SchemaOnly))
                {
                    cols = string.Join(", ", Enumerable.Range(0, r.FieldCount).Select(i => Translator.Q(r.GetName(i)) + " " + r.GetDataTypeName(i) + (r.GetDataTypeName(i).ToLowerInvariant().Contains("char") ? " COLLATE NOCASE" : "")));
                }
                Sql("CREATE " + (name.StartsWith("#") ? "TEMP " : "") + "TABLE " + Translator.Q(name) + " (" + cols + ")", null);
                temps?.Add(name);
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
                        ty = ty == null || ty == vt ? vt : (ty == typeof(long) || ty == typeof(double)) && (vt == typeof(long) || vt == typeof(double)) ? typeof(double) : typeof(object);
                    }
                    types[i] = ty = ty ?? typeof(object);
                }
                string name = r.GetName(i), u = name;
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

        void ExecProc(ExecuteStatement x)
        {
            var p = x.ExecuteSpecification.ExecutableEntity as ExecutableProcedureReference;
            string name = p?.ProcedureReference.ProcedureReference?.Name.BaseIdentifier.Value ?? throw Translator.No(x);
            var proc = Proc(name);
            var args = p.Parameters.Select((a, k) => Tuple.Create(Key(a.Variable?.Name ?? proc.Parameters[k].VariableName.Value), Scalar(a.ParameterValue))).ToList();
            var outs = Call(proc, args);
            foreach (var a in p.Parameters.Where(a => a.IsOutput))
            {
                Set(((VariableReference)a.ParameterValue).Name, outs[args[p.Parameters.IndexOf(a)].Item1]);
            }
        }

        ProcedureStatementBody Proc(string name) => (ProcedureStatementBody)Object(name, 'P') ?? throw new StandInException("Could not find stored procedure '" + name + "'.");

        public Dictionary<string, object> Call(string name, IList<Tuple<string, object>> args) => Call(Proc(name), args);

        // Runs a stored procedure with its own variables (args by parameter name); returns its output parameters by name.
        Dictionary<string, object> Call(ProcedureStatementBody proc, IList<Tuple<string, object>> args)
        {
            var saved = Vars;
            var savedTemps = temps;
            Vars = new Dictionary<string, Var>();
            temps = new List<string>();
            try
            {
                foreach (var pp in proc.Parameters)
                {
                    string pn = Key(pp.VariableName.Value);
                    var a = args.FirstOrDefault(x => x.Item1 == pn);
                    if (a == null && pp.Value == null)
                    {
                        throw new StandInException("Procedure '" + proc.ProcedureReference.Name.BaseIdentifier.Value + "' expects parameter '" + pp.VariableName.Value + "', which was not supplied.");
                    }
                    Vars[pn] = new Var { Kind = Translator.Kind(pp.DataType) };
                    Set(pn, a != null ? a.Item2 : Scalar(pp.Value));
                }
                Run(proc.StatementList.Statements);
                return proc.Parameters.Where(pp => pp.Modifier == ParameterModifier.Output).ToDictionary(pp => Key(pp.VariableName.Value), pp => Vars[Key(pp.VariableName.Value)].Value);
            }
            finally
            {
                foreach (string tt in temps)
                {
                    Sql("DROP TABLE IF EXISTS " + Translator.Q(tt), null);
                }
                Vars = saved;
                temps = savedTemps;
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
