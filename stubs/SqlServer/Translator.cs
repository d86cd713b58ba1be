// Stand-in for SQL Server's query compiler: writes the T-SQL expressions, queries, DML and DDL that the
// project uses (ScriptDom syntax tree) as SQLite SQL. Variables become SQLite @parameters (see Used).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.SqlServer.TransactSql.ScriptDom;

namespace SqlServerStandIn
{
    class Translator
    {
        const string Stamp = "'%Y-%m-%d %H:%M:%f'";
        static readonly Regex isoDate = new Regex(@"^\d{4}-\d\d-\d\d( \d\d:\d\d(:\d\d(\.\d{1,3})?)?)?$");
        readonly Runner run;
        public readonly HashSet<string> Used = new HashSet<string>();
        Dictionary<string, string> subst;
        int udfs;

        public Translator(Runner run)
        {
            this.run = run;
        }

        public static string Q(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";

        public static string Table(SchemaObjectName n) => Q(n.BaseIdentifier.Value);

        static string Last(ColumnReferenceExpression c) => Q(c.MultiPartIdentifier.Identifiers.Last().Value);

        static string Str(string s) => "'" + s.Replace("'", "''") + "'";

        public static NotSupportedException No(TSqlFragment f) => new NotSupportedException("The SQL Server stand-in does not support " + f.GetType().Name + ": " + Runner.Text(f));

        string List(IEnumerable<ScalarExpression> l) => string.Join(", ", l.Select(E));

        // SQLite type text for a T-SQL type (declared types drive the reader's .NET types); kind: i integer, r decimal, s text, t datetime.
        // Decimals are named *_real for SQLite's REAL affinity, so that 3.00 / 2 gives 1.5 as in SQL Server.
        static string Type(DataTypeReference t, out char kind)
        {
            var s = t as SqlDataTypeReference ?? throw No(t);
            string args = s.Parameters.Count == 0 || s.Parameters[0] is MaxLiteral ? "" : "(" + string.Join(",", s.Parameters.Select(p => p.Value)) + ")";
            switch (s.SqlDataTypeOption)
            {
                case SqlDataTypeOption.Int:
                    kind = 'i';
                    return "int";
                case SqlDataTypeOption.Bit:
                    kind = 'i';
                    return "bit";
                case SqlDataTypeOption.Decimal:
                    kind = 'r';
                    // Precision and scale are dropped and the value is stored as REAL, so
                    // decimal(10,2) keeps 1.005 as given; SQL Server rounds to the declared scale.
                    return "decimal_real";
                case SqlDataTypeOption.NVarChar:
                    kind = 's';
                    // The length is not enforced in tables, so a longer string is stored whole;
                    // SQL Server rejects the insert with a truncation error.
                    return "nvarchar" + args;
                case SqlDataTypeOption.DateTime:
                    kind = 't';
                    return "datetime";
            }
            throw No(t);
        }

        public static char Kind(DataTypeReference t)
        {
            char k;
            Type(t, out k);
            return k;
        }

        string Var(string name)
        {
            string key = Runner.Key(name), s;
            if (subst != null && subst.TryGetValue(key, out s))
            {
                return s;
            }
            if (!run.Vars.ContainsKey(key))
            {
                throw new InvalidOperationException("Must declare the scalar variable \"" + name + "\".");
            }
            Used.Add(key);
            return key;
        }

        public string E(ScalarExpression e)
        {
            switch (e)
            {
                case ColumnReferenceExpression c:
                    if (c.ColumnType == ColumnType.Wildcard)
                    {
                        return "*";
                    }
                    var ids = c.MultiPartIdentifier.Identifiers;
                    return string.Join(".", ids.Skip(Math.Max(0, ids.Count - 2)).Select(i => Q(i.Value)));
                case VariableReference v:
                    return Var(v.Name);
                case StringLiteral s:
                    // Any string literal shaped like an ISO date is rewritten in the stamp form
                    // wherever it appears, so a bare year-month-day gains 00:00:00.000 even when
                    // stored in an nvarchar column; SQL Server keeps the text as written.
                    return Str(isoDate.IsMatch(s.Value) ? Runner.Stamp(DateTime.Parse(s.Value, CultureInfo.InvariantCulture)) : s.Value);
                case NullLiteral _:
                    return "NULL";
                case IntegerLiteral _:
                case NumericLiteral _:
                    return ((Literal)e).Value;
                case UnaryExpression u when u.UnaryExpressionType == UnaryExpressionType.Negative:
                    return "-(" + E(u.Expression) + ")";
                case BinaryExpression b:
                    string l = E(b.FirstExpression), r = E(b.SecondExpression);
                    switch (b.BinaryExpressionType)
                    {
                        case BinaryExpressionType.Add:
                            return "tsql_add(" + l + ", " + r + ")";
                        case BinaryExpressionType.Subtract:
                            return "(" + l + " - " + r + ")";
                        case BinaryExpressionType.Multiply:
                            return "(" + l + " * " + r + ")";
                        case BinaryExpressionType.Divide:
                            return "(" + l + " / " + r + ")";
                    }
                    break;
                case ParenthesisExpression p:
                    return "(" + E(p.Expression) + ")";
                case ScalarSubquery q:
                    return "(" + Query(q.QueryExpression) + ")";
                case SearchedCaseExpression c:
                    return "CASE" + string.Concat(c.WhenClauses.Select(w => " WHEN " + B(w.WhenExpression) + " THEN " + E(w.ThenExpression))) + (c.ElseExpression != null ? " ELSE " + E(c.ElseExpression) : "") + " END";
                case CastCall c:
                    return Conv(c.DataType, c.Parameter);
                case ConvertCall c:
                    return Conv(c.DataType, c.Parameter);
                case FunctionCall f:
                    return Func(f);
            }
            throw No(e);
        }

        // CAST/CONVERT to int, nvarchar(n) or date (a date at 00:00).
        string Conv(DataTypeReference t, ScalarExpression x)
        {
            if (IsDay(t))
            {
                return Day(x);
            }
            char k;
            Type(t, out k);
            var p = ((SqlDataTypeReference)t).Parameters;
            switch (k)
            {
                case 'i':
                    return "cast(" + E(x) + " as integer)";
                case 's':
                    return p.Count > 0 && !(p[0] is MaxLiteral) ? "substr(cast(" + E(x) + " as text), 1, " + p[0].Value + ")" : "cast(" + E(x) + " as text)";
            }
            throw No(t);
        }

        static bool IsDay(DataTypeReference t) => (t as SqlDataTypeReference)?.SqlDataTypeOption == SqlDataTypeOption.Date;

        string Day(ScalarExpression x) => "strftime('%Y-%m-%d 00:00:00.000', " + DateText(x, E(x)) + ")";

        // Dates are kept as text 'yyyy-MM-dd HH:mm:ss.fff' (a date at 00:00) so that they compare and sort; a date
        // literal in ISO form, or in the program's own culture (e.g. "1/2/2024 12:00:00 AM") beside a CONVERT, is written so.
        static string DateText(ScalarExpression x, string v)
        {
            DateTime d;
            return x is StringLiteral s && (DateTime.TryParse(s.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) || DateTime.TryParse(s.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                ? Str(Runner.Stamp(d)) : v;
        }

        static bool IsDate(ScalarExpression e) => IsDay((e as ConvertCall)?.DataType ?? (e as CastCall)?.DataType);

        string Func(FunctionCall f)
        {
            var p = f.Parameters;
            string n = f.FunctionName.Value.ToLowerInvariant();
            if (f.CallTarget != null)
            {
                return Udf(f);
            }
            if (f.UniqueRowFilter == UniqueRowFilter.Distinct || (f.OverClause != null) != (n == "row_number") || f.OverClause?.Partitions.Count > 0)
            {
                throw No(f);
            }
            switch (n)
            {
                case "isnull":
                    // ifnull keeps the replacement value's own type and length; SQL Server's
                    // ISNULL converts the result to the first argument's type, so ISNULL(@s,
                    // 'abcd') with @s nvarchar(2) gives 'ab' there.
                    return "ifnull(" + List(p) + ")";
                case "getdate":
                    return "strftime(" + Stamp + ", 'now', 'localtime')";
                case "scope_identity":
                    // last_insert_rowid() is per connection, gives 0 before any insert, and also
                    // changes after a SELECT ... INTO #temp that inserts rows; SCOPE_IDENTITY
                    // gives NULL then and counts only IDENTITY inserts in the current scope.
                    return "last_insert_rowid()";
                case "count":
                case "sum":
                case "max":
                case "abs":
                    return n + "(" + List(p) + ")";
                case "row_number":
                    return "row_number() OVER (" + Order(f.OverClause.OrderByClause) + ")";
                case "dateadd" when ((IdentifierLiteral)p[0]).Value.Equals("day", StringComparison.OrdinalIgnoreCase):
                    return "strftime(" + Stamp + ", " + E(p[2]) + ", (" + E(p[1]) + ") || ' days')";
            }
            throw No(f);
        }

        // A user function (CREATE FUNCTION) whose body is one RETURN is inlined: the RETURN expression,
        // reading the arguments from a one-row derived table.
        string Udf(FunctionCall f)
        {
            var fn = run.Object(f.FunctionName.Value, 'F') as FunctionStatementBody ?? throw No(f);
            var body = fn.StatementList.Statements.ToList();
            if (body.Count == 1 && body[0] is BeginEndBlockStatement be)
            {
                body = be.StatementList.Statements.ToList();
            }
            var ret = (body.Count == 1 ? body[0] as ReturnStatement : null) ?? throw No(fn);
            string args = string.Join(", ", f.Parameters.Select((a, k) => E(a) + " AS \"p" + k + "\""));
            string alias = Q("__f" + ++udfs);
            var old = subst;
            subst = fn.Parameters.Select((p, k) => k).ToDictionary(k => Runner.Key(fn.Parameters[k].VariableName.Value), k => alias + ".\"p" + k + "\"");
            try
            {
                // Neither the arguments nor the result are converted to the function's declared
                // types, so a function RETURNS int whose RETURN is 7 / 2.0 gives 3.5 here and 3 in
                // SQL Server.
                return "(SELECT (" + E(ret.Expression) + ") FROM (SELECT " + args + ") AS " + alias + ")";
            }
            finally
            {
                subst = old;
            }
        }

        public string B(BooleanExpression e)
        {
            switch (e)
            {
                case BooleanBinaryExpression b:
                    return "(" + B(b.FirstExpression) + (b.BinaryExpressionType == BooleanBinaryExpressionType.And ? " AND " : " OR ") + B(b.SecondExpression) + ")";
                case BooleanParenthesisExpression p:
                    return "(" + B(p.Expression) + ")";
                case BooleanComparisonExpression c:
                    return Cmp(c);
                case BooleanIsNullExpression n:
                    return "(" + E(n.Expression) + (n.IsNot ? " IS NOT NULL)" : " IS NULL)");
                case LikePredicate l when !l.NotDefined && l.EscapeExpression == null:
                    // SQLite's LIKE has no [ ] character sets, so '[ab]%' matches a literal "[ab]"
                    // prefix here, and it ignores case only for ASCII letters; SQL Server's LIKE
                    // supports ranges and follows the column's collation.
                    return "(" + E(l.FirstExpression) + " LIKE " + E(l.SecondExpression) + ")";
                case InPredicate i when !i.NotDefined:
                    return "((" + E(i.Expression) + ") COLLATE NOCASE IN (" + (i.Subquery != null ? Query(i.Subquery.QueryExpression) : List(i.Values)) + "))";
                case ExistsPredicate x:
                    return "EXISTS (" + Query(x.Subquery.QueryExpression) + ")";
            }
            throw No(e);
        }

        // Text compares case-insensitively, as under SQL Server's default collation; beside CONVERT(date, ...)
        // the other side is also taken as a date.
        string Cmp(BooleanComparisonExpression c)
        {
            string op;
            switch (c.ComparisonType)
            {
                case BooleanComparisonType.Equals: op = " = "; break;
                case BooleanComparisonType.NotEqualToBrackets: op = " <> "; break;
                case BooleanComparisonType.GreaterThan: op = " > "; break;
                case BooleanComparisonType.LessThan: op = " < "; break;
                case BooleanComparisonType.GreaterThanOrEqualTo: op = " >= "; break;
                case BooleanComparisonType.LessThanOrEqualTo: op = " <= "; break;
                default: throw No(c);
            }
            string r = IsDate(c.FirstExpression) ? Day(c.SecondExpression) : E(c.SecondExpression);
            // NOCASE folds only ASCII letters, so 'é' = 'É' is false here, while SQL Server's
            // case-insensitive default collations treat them as equal.
            return "(" + E(c.FirstExpression) + op + "(" + r + ") COLLATE NOCASE)";
        }

        public string Query(QueryExpression q)
        {
            switch (q)
            {
                case QuerySpecification s when s.HavingClause == null && s.OffsetClause == null:
                    return "SELECT " + (s.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", s.SelectElements.Select(Elem)) + Rest(s) + Order(s.OrderByClause) + Limit(s.TopRowFilter);
                case BinaryQueryExpression b when b.BinaryQueryExpressionType == BinaryQueryExpressionType.Union && !b.All && b.OrderByClause == null && b.OffsetClause == null:
                    return Query(b.FirstQueryExpression) + " UNION " + Query(b.SecondQueryExpression);
            }
            throw No(q);
        }

        string Rest(QuerySpecification s)
        {
            return (s.FromClause != null ? " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(From)) : "")
                + (s.WhereClause != null ? " WHERE " + B(s.WhereClause.SearchCondition) : "")
                + (s.GroupByClause != null ? " GROUP BY " + string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g => E((g as ExpressionGroupingSpecification ?? throw No(g)).Expression))) : "");
        }

        string Order(OrderByClause o)
        {
            return o == null ? "" : " ORDER BY " + string.Join(", ", o.OrderByElements.Select(x => E(x.Expression) + (x.SortOrder == SortOrder.Descending ? " DESC" : "")));
        }

        string Limit(TopRowFilter top)
        {
            return top == null ? "" : top.Percent || top.WithTies ? throw No(top) : " LIMIT " + E(top.Expression);
        }

        string Elem(SelectElement el)
        {
            switch (el)
            {
                case SelectStarExpression st:
                    return st.Qualifier == null ? "*" : Q(st.Qualifier.Identifiers.Last().Value) + ".*";
                case SelectScalarExpression sc:
                    string alias = sc.ColumnName?.Value ?? (sc.Expression as ColumnReferenceExpression)?.MultiPartIdentifier.Identifiers.Last().Value;
                    return E(sc.Expression) + (alias != null ? " AS " + Q(alias) : "");
                case SelectSetVariable sv when sv.AssignmentKind == AssignmentKind.Equals:
                    return E(sv.Expression);
            }
            throw No(el);
        }

        string From(TableReference t)
        {
            switch (t)
            {
                case NamedTableReference n:
                    return Table(n.SchemaObject) + (n.Alias != null ? " AS " + Q(n.Alias.Value) : "");
                case QualifiedJoin j when j.QualifiedJoinType == QualifiedJoinType.Inner || j.QualifiedJoinType == QualifiedJoinType.LeftOuter:
                    return From(j.FirstTableReference) + (j.QualifiedJoinType == QualifiedJoinType.Inner ? " JOIN " : " LEFT JOIN ") + From(j.SecondTableReference) + " ON " + B(j.SearchCondition);
                case QueryDerivedTable d:
                    return "(" + Query(d.QueryExpression) + ")" + (d.Alias != null ? " AS " + Q(d.Alias.Value) : "");
            }
            throw No(t);
        }

        // The table that an UPDATE/DELETE target names in its FROM clause (by alias, or by table name without alias).
        static NamedTableReference Find(TableReference t, string name)
        {
            switch (t)
            {
                case NamedTableReference n:
                    return (n.Alias?.Value ?? n.SchemaObject.BaseIdentifier.Value).Equals(name, StringComparison.OrdinalIgnoreCase) ? n : null;
                case JoinTableReference j:
                    return Find(j.FirstTableReference, name) ?? Find(j.SecondTableReference, name);
            }
            return null;
        }

        static string Target(TableReference t) => ((t as NamedTableReference) ?? throw No(t)).SchemaObject.BaseIdentifier.Value;

        public string Insert(InsertSpecification i)
        {
            string s = "INSERT INTO " + Q(Target(i.Target)) + (i.Columns.Count > 0 ? " (" + string.Join(", ", i.Columns.Select(Last)) + ")" : "");
            switch (i.InsertSource)
            {
                case ValuesInsertSource v when v.RowValues.Count == 1:
                    return s + " VALUES (" + List(v.RowValues[0].ColumnValues) + ")";
                case SelectInsertSource q:
                    return s + " " + Query(q.Select);
            }
            throw No(i);
        }

        // UPDATE alias ... FROM joins: the new values are computed in a subquery over the whole FROM clause and
        // matched to the target's rows by rowid.
        public string Update(UpdateSpecification u)
        {
            var sets = u.SetClauses.Select(c => c is AssignmentSetClause a && a.Variable == null && a.AssignmentKind == AssignmentKind.Equals ? a : throw No(c)).ToList();
            string name = Target(u.Target), where = u.WhereClause != null ? " WHERE " + B(u.WhereClause.SearchCondition) : "";
            if (u.FromClause == null)
            {
                return "UPDATE " + Q(name) + " SET " + string.Join(", ", sets.Select(a => Last(a.Column) + " = " + E(a.NewValue))) + where;
            }
            var n = u.FromClause.TableReferences.Select(t => Find(t, name)).FirstOrDefault(x => x != null) ?? throw No(u);
            return "UPDATE " + Table(n.SchemaObject) + " AS \"__t\" SET " + string.Join(", ", sets.Select((a, k) => Last(a.Column) + " = \"__s\".\"v" + k + "\""))
                + " FROM (SELECT " + Q(name) + ".rowid AS \"__rid\"" + string.Concat(sets.Select((a, k) => ", " + E(a.NewValue) + " AS \"v" + k + "\""))
                + " FROM " + string.Join(", ", u.FromClause.TableReferences.Select(From)) + where + ") AS \"__s\" WHERE \"__t\".rowid = \"__s\".\"__rid\"";
        }

        public string Delete(DeleteSpecification d)
        {
            return d.FromClause != null ? throw No(d) : "DELETE FROM " + Q(Target(d.Target)) + (d.WhereClause != null ? " WHERE " + B(d.WhereClause.SearchCondition) : "");
        }

        // Text columns get NOCASE (SQL Server's case-insensitive collation); an IDENTITY column (the key) becomes SQLite's rowid.
        public string CreateTable(CreateTableStatement c)
        {
            var def = c.Definition;
            // Table-level constraints and CREATE TABLE #name throw here; SQL Server accepts both.
            if (def.TableConstraints.Count > 0 || c.SchemaObjectName.BaseIdentifier.Value.StartsWith("#"))
            {
                throw No(c);
            }
            var cols = new List<string>();
            foreach (var d in def.ColumnDefinitions)
            {
                char k = ' ';
                // IDENTITY seed and increment are ignored, so IDENTITY(100,5) numbers from 1 in
                // steps of 1, and an explicit key value is accepted; SQL Server starts at the seed
                // and rejects explicit values unless IDENTITY_INSERT is on.
                string s = Q(d.ColumnIdentifier.Value) + " " + (d.IdentityOptions != null ? "INTEGER PRIMARY KEY AUTOINCREMENT" : Type(d.DataType, out k));
                if (d.IdentityOptions == null)
                {
                    foreach (var x in d.Constraints)
                    {
                        s += (x as NullableConstraintDefinition ?? throw No(x)).Nullable ? "" : " NOT NULL";
                    }
                    s += (d.DefaultConstraint != null ? " DEFAULT (" + E(d.DefaultConstraint.Expression) + ")" : "") + (k == 's' ? " COLLATE NOCASE" : "");
                }
                cols.Add(s);
            }
            return "CREATE TABLE " + Table(c.SchemaObjectName) + " (" + string.Join(", ", cols) + ")";
        }
    }
}
