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

        // SQLite type text for a T-SQL type (declared types drive the reader's .NET types); kind: i integer, r decimal, s text, d date, t datetime.
        // Decimals are named *_real for SQLite's REAL affinity, so that 3.00 / 2 gives 1.5 as in SQL Server.
        static string Type(DataTypeReference t, out char kind)
        {
            var s = t as SqlDataTypeReference ?? throw No(t);
            string args = s.Parameters.Count == 0 || s.Parameters[0] is MaxLiteral ? "" : "(" + string.Join(",", s.Parameters.Select(p => p.Value)) + ")";
            switch (s.SqlDataTypeOption)
            {
                case SqlDataTypeOption.Int:
                case SqlDataTypeOption.SmallInt:
                case SqlDataTypeOption.TinyInt:
                    kind = 'i';
                    return "int";
                case SqlDataTypeOption.BigInt:
                    kind = 'i';
                    return "bigint";
                case SqlDataTypeOption.Bit:
                    kind = 'i';
                    return "bit";
                case SqlDataTypeOption.Decimal:
                case SqlDataTypeOption.Numeric:
                    kind = 'r';
                    return "decimal_real";
                case SqlDataTypeOption.Money:
                case SqlDataTypeOption.SmallMoney:
                    kind = 'r';
                    return "money_real";
                case SqlDataTypeOption.Float:
                case SqlDataTypeOption.Real:
                    kind = 'r';
                    return "float";
                case SqlDataTypeOption.Char:
                case SqlDataTypeOption.VarChar:
                case SqlDataTypeOption.NChar:
                case SqlDataTypeOption.NVarChar:
                case SqlDataTypeOption.Text:
                case SqlDataTypeOption.NText:
                    kind = 's';
                    return "nvarchar" + args;
                case SqlDataTypeOption.Date:
                    kind = 'd';
                    return "date";
                case SqlDataTypeOption.DateTime:
                case SqlDataTypeOption.DateTime2:
                case SqlDataTypeOption.SmallDateTime:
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
                case GlobalVariableExpression g when g.Name.Equals("@@IDENTITY", StringComparison.OrdinalIgnoreCase):
                    return "last_insert_rowid()";
                case StringLiteral s:
                    return Str(isoDate.IsMatch(s.Value) ? Runner.Stamp(DateTime.Parse(s.Value, CultureInfo.InvariantCulture)) : s.Value);
                case NullLiteral _:
                    return "NULL";
                case IntegerLiteral _:
                case NumericLiteral _:
                case RealLiteral _:
                    return ((Literal)e).Value;
                case UnaryExpression u when u.UnaryExpressionType != UnaryExpressionType.BitwiseNot:
                    return (u.UnaryExpressionType == UnaryExpressionType.Negative ? "-" : "+") + "(" + E(u.Expression) + ")";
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
                        case BinaryExpressionType.Modulo:
                            return "(" + l + " % " + r + ")";
                    }
                    break;
                case ParenthesisExpression p:
                    return "(" + E(p.Expression) + ")";
                case ScalarSubquery q:
                    return "(" + Query(q.QueryExpression) + ")";
                case SearchedCaseExpression c:
                    return "CASE" + string.Concat(c.WhenClauses.Select(w => " WHEN " + B(w.WhenExpression) + " THEN " + E(w.ThenExpression))) + (c.ElseExpression != null ? " ELSE " + E(c.ElseExpression) : "") + " END";
                case SimpleCaseExpression c:
                    return "CASE " + E(c.InputExpression) + string.Concat(c.WhenClauses.Select(w => " WHEN " + E(w.WhenExpression) + " THEN " + E(w.ThenExpression))) + (c.ElseExpression != null ? " ELSE " + E(c.ElseExpression) : "") + " END";
                case CoalesceExpression c:
                    return "coalesce(" + List(c.Expressions) + ")";
                case NullIfExpression n:
                    return "nullif(" + E(n.FirstExpression) + ", " + E(n.SecondExpression) + ")";
                case CastCall c:
                    return Conv(c.DataType, c.Parameter);
                case ConvertCall c:
                    return Conv(c.DataType, c.Parameter);
                case LeftFunctionCall f:
                    return "substr(" + E(f.Parameters[0]) + ", 1, " + E(f.Parameters[1]) + ")";
                case RightFunctionCall f:
                    return "substr(" + E(f.Parameters[0]) + ", -(" + E(f.Parameters[1]) + "))";
                case FunctionCall f:
                    return Func(f);
            }
            throw No(e);
        }

        string Conv(DataTypeReference t, ScalarExpression x)
        {
            char k;
            Type(t, out k);
            string v = E(x);
            var p = ((SqlDataTypeReference)t).Parameters;
            switch (k)
            {
                case 'i':
                    return "cast(" + v + " as integer)";
                case 'r':
                    return p.Count > 1 ? "round(cast(" + v + " as real), " + p[1].Value + ")" : "cast(" + v + " as real)";
                case 's':
                    return p.Count > 0 && !(p[0] is MaxLiteral) ? "substr(cast(" + v + " as text), 1, " + p[0].Value + ")" : "cast(" + v + " as text)";
                case 'd':
                    return "strftime('%Y-%m-%d 00:00:00.000', " + DateText(x, v) + ")";
                default:
                    return "strftime(" + Stamp + ", " + DateText(x, v) + ")";
            }
        }

        // Dates are kept as text 'yyyy-MM-dd HH:mm:ss.fff' (a date at 00:00) so that they compare and sort; a date
        // literal in ISO form, or in the program's own culture (e.g. "1/2/2024 12:00:00 AM") beside a CONVERT, is written so.
        static string DateText(ScalarExpression x, string v)
        {
            DateTime d;
            return x is StringLiteral s && (DateTime.TryParse(s.Value, CultureInfo.CurrentCulture, DateTimeStyles.None, out d) || DateTime.TryParse(s.Value, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                ? Str(Runner.Stamp(d)) : v;
        }

        static bool IsDate(ScalarExpression e) => ((e as ConvertCall)?.DataType ?? (e as CastCall)?.DataType) is SqlDataTypeReference t && "dt".IndexOf(Kind(t)) >= 0;

        string Func(FunctionCall f)
        {
            var p = f.Parameters;
            string n = f.FunctionName.Value.ToLowerInvariant();
            if (f.CallTarget != null)
            {
                return Udf(f);
            }
            string over = f.OverClause == null ? "" : " OVER (" + (f.OverClause.Partitions.Count > 0 ? "PARTITION BY " + List(f.OverClause.Partitions) + " " : "") + Order(f.OverClause.OrderByClause, false) + ")";
            switch (n)
            {
                case "isnull":
                    return "ifnull(" + List(p) + ")";
                case "getdate":
                    return "strftime(" + Stamp + ", 'now', 'localtime')";
                case "scope_identity":
                    return "last_insert_rowid()";
                case "count":
                case "sum":
                case "max":
                case "min":
                case "avg":
                    return n + "(" + (f.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + List(p) + ")" + over;
                case "row_number":
                case "rank":
                case "dense_rank":
                    return n + "()" + over;
                case "abs":
                case "round":
                case "upper":
                case "lower":
                case "ltrim":
                case "rtrim":
                case "replace":
                    return n + "(" + List(p) + ")";
                case "len":
                    return "length(rtrim(" + E(p[0]) + "))";
                case "substring":
                    return "substr(" + List(p) + ")";
                case "charindex":
                    return "instr(" + E(p[1]) + ", " + E(p[0]) + ")";
                case "year":
                    return "cast(strftime('%Y', " + E(p[0]) + ") as integer)";
                case "month":
                    return "cast(strftime('%m', " + E(p[0]) + ") as integer)";
                case "day":
                    return "cast(strftime('%d', " + E(p[0]) + ") as integer)";
                case "dateadd":
                    string part = DatePart(p[0]);
                    return "strftime(" + Stamp + ", " + E(p[2]) + ", (" + (part == "week" ? "7 * " : "") + E(p[1]) + ") || ' " + (part == "week" ? "day" : part) + "s')";
                case "datediff":
                    string unit = DatePart(p[0]), a = E(p[1]), z = E(p[2]);
                    switch (unit)
                    {
                        case "day":
                            return "cast(julianday(date(" + z + ")) - julianday(date(" + a + ")) as integer)";
                        case "month":
                            return "((cast(strftime('%Y', " + z + ") as integer) - cast(strftime('%Y', " + a + ") as integer)) * 12 + cast(strftime('%m', " + z + ") as integer) - cast(strftime('%m', " + a + ") as integer))";
                        case "year":
                            return "(cast(strftime('%Y', " + z + ") as integer) - cast(strftime('%Y', " + a + ") as integer))";
                    }
                    string cut = unit == "hour" ? "'%Y-%m-%d %H:00:00'" : unit == "minute" ? "'%Y-%m-%d %H:%M:00'" : "'%Y-%m-%d %H:%M:%S'";
                    int per = unit == "hour" ? 24 : unit == "minute" ? 1440 : 86400;
                    return "cast(round((julianday(strftime(" + cut + ", " + z + ")) - julianday(strftime(" + cut + ", " + a + "))) * " + per + ") as integer)";
            }
            return Udf(f);
        }

        static string DatePart(ScalarExpression e)
        {
            string s = ((IdentifierLiteral)e).Value.ToLowerInvariant();
            switch (s)
            {
                case "dd":
                case "d":
                    return "day";
                case "mm":
                case "m":
                    return "month";
                case "yy":
                case "yyyy":
                    return "year";
                case "hh":
                    return "hour";
                case "mi":
                case "n":
                    return "minute";
                case "ss":
                case "s":
                    return "second";
                case "wk":
                case "ww":
                    return "week";
            }
            return s;
        }

        // A user function (CREATE FUNCTION) is inlined: the body's RETURN expression, or the expression that
        // "SELECT @r = expr FROM ... ; RETURN @r" assigns, reading the arguments from a one-row derived table.
        string Udf(FunctionCall f)
        {
            var fn = run.Object(f.FunctionName.Value, 'F') as FunctionStatementBody ?? throw No(f);
            var body = fn.StatementList.Statements.ToList();
            if (body.Count == 1 && body[0] is BeginEndBlockStatement be)
            {
                body = be.StatementList.Statements.ToList();
            }
            var ret = body.LastOrDefault() as ReturnStatement ?? throw No(fn);
            string args = string.Join(", ", f.Parameters.Select((a, k) => E(a) + " AS \"p" + k + "\""));
            string alias = Q("__f" + ++udfs);
            var old = subst;
            subst = fn.Parameters.Select((p, k) => k).ToDictionary(k => Runner.Key(fn.Parameters[k].VariableName.Value), k => alias + ".\"p" + k + "\"");
            try
            {
                string value = "(" + E(ret.Expression) + ")";
                var sel = body.OfType<SelectStatement>().LastOrDefault();
                if (ret.Expression is VariableReference rv && sel?.QueryExpression is QuerySpecification qs)
                {
                    var sv = qs.SelectElements.OfType<SelectSetVariable>().First(v => Runner.Key(v.Variable.Name) == Runner.Key(rv.Name));
                    value = "(SELECT " + E(sv.Expression) + Rest(qs) + ")";
                }
                return "(SELECT " + value + (args != "" ? " FROM (SELECT " + args + ") AS " + alias : "") + ")";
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
                case BooleanNotExpression n:
                    return "NOT (" + B(n.Expression) + ")";
                case BooleanComparisonExpression c:
                    return Cmp(c);
                case BooleanIsNullExpression n:
                    return "(" + E(n.Expression) + (n.IsNot ? " IS NOT NULL)" : " IS NULL)");
                case LikePredicate l:
                    return "(" + E(l.FirstExpression) + (l.NotDefined ? " NOT" : "") + " LIKE " + E(l.SecondExpression) + (l.EscapeExpression != null ? " ESCAPE " + E(l.EscapeExpression) : "") + ")";
                case InPredicate i:
                    return "((" + E(i.Expression) + ") COLLATE NOCASE" + (i.NotDefined ? " NOT" : "") + " IN (" + (i.Subquery != null ? Query(i.Subquery.QueryExpression) : List(i.Values)) + "))";
                case ExistsPredicate x:
                    return "EXISTS (" + Query(x.Subquery.QueryExpression) + ")";
                case BooleanTernaryExpression t:
                    return "(" + E(t.FirstExpression) + (t.TernaryExpressionType == BooleanTernaryExpressionType.NotBetween ? " NOT" : "") + " BETWEEN " + E(t.SecondExpression) + " AND " + E(t.ThirdExpression) + ")";
            }
            throw No(e);
        }

        // Text compares case-insensitively, as under SQL Server's default collation.
        string Cmp(BooleanComparisonExpression c)
        {
            string op;
            switch (c.ComparisonType)
            {
                case BooleanComparisonType.Equals: op = " = "; break;
                case BooleanComparisonType.NotEqualToBrackets:
                case BooleanComparisonType.NotEqualToExclamation: op = " <> "; break;
                case BooleanComparisonType.GreaterThan: op = " > "; break;
                case BooleanComparisonType.LessThan: op = " < "; break;
                case BooleanComparisonType.GreaterThanOrEqualTo: op = " >= "; break;
                case BooleanComparisonType.LessThanOrEqualTo: op = " <= "; break;
                default: throw No(c);
            }
            string l = E(c.FirstExpression), r = E(c.SecondExpression);
            if (IsDate(c.FirstExpression))
            {
                r = Conv(((c.FirstExpression as ConvertCall)?.DataType ?? ((CastCall)c.FirstExpression).DataType), c.SecondExpression);
            }
            if (IsDate(c.SecondExpression))
            {
                l = Conv(((c.SecondExpression as ConvertCall)?.DataType ?? ((CastCall)c.SecondExpression).DataType), c.FirstExpression);
            }
            return "(" + l + op + "(" + r + ") COLLATE NOCASE)";
        }

        public string Select(SelectStatement s)
        {
            var ctes = s.WithCtesAndXmlNamespaces?.CommonTableExpressions;
            return (ctes == null ? "" : "WITH " + string.Join(", ", ctes.Select(c => Q(c.ExpressionName.Value) + (c.Columns.Count > 0 ? " (" + string.Join(", ", c.Columns.Select(x => Q(x.Value))) + ")" : "") + " AS (" + Query(c.QueryExpression) + ")")) + " ") + Query(s.QueryExpression);
        }

        public string Query(QueryExpression q)
        {
            switch (q)
            {
                case QuerySpecification s:
                    return "SELECT " + (s.UniqueRowFilter == UniqueRowFilter.Distinct ? "DISTINCT " : "") + string.Join(", ", s.SelectElements.Select(Elem)) + Rest(s) + Order(s.OrderByClause, false) + Limit(s);
                case BinaryQueryExpression b:
                    return Part(b.FirstQueryExpression) + " " + b.BinaryQueryExpressionType.ToString().ToUpperInvariant() + (b.All ? " ALL " : " ") + Part(b.SecondQueryExpression) + Order(b.OrderByClause, true) + Limit(b);
                case QueryParenthesisExpression p when p.OrderByClause == null && p.OffsetClause == null:
                    return Query(p.QueryExpression);
            }
            throw No(q);
        }

        // A member of UNION with its own ORDER BY or TOP goes into a subquery, as SQLite requires.
        string Part(QueryExpression q) => q.OrderByClause != null || q.OffsetClause != null || (q as QuerySpecification)?.TopRowFilter != null || q is QueryParenthesisExpression ? "SELECT * FROM (" + Query(q) + ")" : Query(q);

        string Rest(QuerySpecification s)
        {
            return (s.FromClause != null ? " FROM " + string.Join(", ", s.FromClause.TableReferences.Select(From)) : "")
                + (s.WhereClause != null ? " WHERE " + B(s.WhereClause.SearchCondition) : "")
                + (s.GroupByClause != null ? " GROUP BY " + string.Join(", ", s.GroupByClause.GroupingSpecifications.Select(g => E((g as ExpressionGroupingSpecification ?? throw No(g)).Expression))) : "")
                + (s.HavingClause != null ? " HAVING " + B(s.HavingClause.SearchCondition) : "");
        }

        // In a UNION, SQLite's ORDER BY names result columns, so a.Col is written as Col.
        string Order(OrderByClause o, bool compound)
        {
            return o == null ? "" : " ORDER BY " + string.Join(", ", o.OrderByElements.Select(x => (compound && x.Expression is ColumnReferenceExpression c ? Last(c) : E(x.Expression)) + (x.SortOrder == SortOrder.Descending ? " DESC" : "")));
        }

        string Limit(QueryExpression q)
        {
            var top = (q as QuerySpecification)?.TopRowFilter;
            if (top != null && (top.Percent || top.WithTies))
            {
                throw No(top);
            }
            return top != null ? " LIMIT " + E(top.Expression) : q.OffsetClause != null ? " LIMIT " + E(q.OffsetClause.FetchExpression) + " OFFSET " + E(q.OffsetClause.OffsetExpression) : "";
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
                case QualifiedJoin j:
                    string kind = j.QualifiedJoinType == QualifiedJoinType.Inner ? " JOIN " : j.QualifiedJoinType == QualifiedJoinType.LeftOuter ? " LEFT JOIN " : j.QualifiedJoinType == QualifiedJoinType.RightOuter ? " RIGHT JOIN " : " FULL JOIN ";
                    return From(j.FirstTableReference) + kind + From(j.SecondTableReference) + " ON " + B(j.SearchCondition);
                case UnqualifiedJoin u when u.UnqualifiedJoinType == UnqualifiedJoinType.CrossJoin:
                    return From(u.FirstTableReference) + " CROSS JOIN " + From(u.SecondTableReference);
                case QueryDerivedTable d:
                    return "(" + Query(d.QueryExpression) + ")" + (d.Alias != null ? " AS " + Q(d.Alias.Value) : "");
                case JoinParenthesisTableReference p:
                    return "(" + From(p.Join) + ")";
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
                case JoinParenthesisTableReference p:
                    return Find(p.Join, name);
            }
            return null;
        }

        static string Target(TableReference t) => ((t as NamedTableReference) ?? throw No(t)).SchemaObject.BaseIdentifier.Value;

        public string Insert(InsertSpecification i)
        {
            string s = "INSERT INTO " + Q(Target(i.Target)) + (i.Columns.Count > 0 ? " (" + string.Join(", ", i.Columns.Select(Last)) + ")" : "");
            switch (i.InsertSource)
            {
                case ValuesInsertSource v:
                    return s + (v.IsDefaultValues ? " DEFAULT VALUES" : " VALUES " + string.Join(", ", v.RowValues.Select(r => "(" + List(r.ColumnValues) + ")")));
                case SelectInsertSource q:
                    return s + " " + Query(q.Select);
            }
            throw No(i);
        }

        // UPDATE ... FROM joins: the new values are computed in a subquery over the whole FROM clause and
        // matched to the target's rows by rowid.
        public string Update(UpdateSpecification u)
        {
            var sets = u.SetClauses.Select(c => c is AssignmentSetClause a && a.Variable == null && a.AssignmentKind == AssignmentKind.Equals ? a : throw No(c)).ToList();
            string name = Target(u.Target), where = u.WhereClause != null ? " WHERE " + B(u.WhereClause.SearchCondition) : "";
            var n = u.FromClause?.TableReferences.Select(t => Find(t, name)).FirstOrDefault(x => x != null);
            if (n == null)
            {
                return "UPDATE " + Q(name) + " SET " + string.Join(", ", sets.Select(a => Last(a.Column) + " = " + E(a.NewValue)))
                    + (u.FromClause != null ? " FROM " + string.Join(", ", u.FromClause.TableReferences.Select(From)) : "") + where;
            }
            return "UPDATE " + Table(n.SchemaObject) + " AS \"__t\" SET " + string.Join(", ", sets.Select((a, k) => Last(a.Column) + " = \"__s\".\"v" + k + "\""))
                + " FROM (SELECT " + Q(name) + ".rowid AS \"__rid\"" + string.Concat(sets.Select((a, k) => ", " + E(a.NewValue) + " AS \"v" + k + "\""))
                + " FROM " + string.Join(", ", u.FromClause.TableReferences.Select(From)) + where + ") AS \"__s\" WHERE \"__t\".rowid = \"__s\".\"__rid\"";
        }

        public string Delete(DeleteSpecification d)
        {
            string name = Target(d.Target), where = d.WhereClause != null ? " WHERE " + B(d.WhereClause.SearchCondition) : "";
            if (d.FromClause == null)
            {
                return "DELETE FROM " + Q(name) + where;
            }
            var n = d.FromClause.TableReferences.Select(t => Find(t, name)).FirstOrDefault(x => x != null) ?? throw No(d);
            return "DELETE FROM " + Table(n.SchemaObject) + " WHERE rowid IN (SELECT " + Q(name) + ".rowid FROM " + string.Join(", ", d.FromClause.TableReferences.Select(From)) + where + ")";
        }

        // Text columns get NOCASE (SQL Server's case-insensitive collation); an IDENTITY column becomes SQLite's rowid.
        public string CreateTable(CreateTableStatement c)
        {
            var def = c.Definition;
            bool ident = def.ColumnDefinitions.Any(d => d.IdentityOptions != null);
            var cols = new List<string>();
            foreach (var d in def.ColumnDefinitions)
            {
                char k = ' ';
                string s = Q(d.ColumnIdentifier.Value) + " " + (d.IdentityOptions != null ? "INTEGER PRIMARY KEY AUTOINCREMENT" : Type(d.DataType, out k));
                if (d.IdentityOptions == null)
                {
                    foreach (var x in d.Constraints)
                    {
                        s += x is NullableConstraintDefinition nc ? (nc.Nullable ? "" : " NOT NULL") : x is UniqueConstraintDefinition uc ? (!uc.IsPrimaryKey ? " UNIQUE" : ident ? "" : " PRIMARY KEY") : throw No(x);
                    }
                    s += (d.DefaultConstraint != null ? " DEFAULT (" + E(d.DefaultConstraint.Expression) + ")" : "") + (k == 's' ? " COLLATE NOCASE" : "");
                }
                cols.Add(s);
            }
            foreach (var x in def.TableConstraints)
            {
                var uc = x as UniqueConstraintDefinition ?? throw No(x);
                if (!uc.IsPrimaryKey || !ident)
                {
                    cols.Add((uc.IsPrimaryKey ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", uc.Columns.Select(y => Last(y.Column))) + ")");
                }
            }
            return "CREATE " + (c.SchemaObjectName.BaseIdentifier.Value.StartsWith("#") ? "TEMP " : "") + "TABLE " + Table(c.SchemaObjectName) + " (" + string.Join(", ", cols) + ")";
        }
    }
}
