/*
 * Builds a where clause and its parameters together. Each Add appends "conj field op" to text that
 * starts with 1=1. The values become input parameters named @Ref0, @Ref1 and so on, in the order
 * they are added. Database.AddInParameter(cmd, pc) later copies Parameters onto the command. The
 * command text must therefore embed GetWhere from the same collection, or the names will not
 * match.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;

namespace NetLibrary.Data
{
    /// <summary>
    /// 参数
    /// </summary>
    public class RefParameter
    {
        public string Name { get; set; }
        public DbType DbType { get; set; }
        public object Value { get; set; }
        public ParameterDirection Direction { get; set; }
    }

    /// <summary>
    /// 查询条件: builds a where text that starts with 1=1, each value a uniquely named parameter.
    /// </summary>
    public class RefParameterCollection
    {
        private readonly StringBuilder where = new StringBuilder("1=1");
        public List<RefParameter> Parameters { get; } = new List<RefParameter>();

        public void Add(string field, string op, object value, DbType dbType)
        {
            Add(field, op, value, "and", "", dbType);
        }

        public void Add(string field, string op, object value, string conj, DbType dbType)
        {
            Add(field, op, value, conj, "", dbType);
        }

        public void Add(string field, string op, object value, string conj, string close, DbType dbType)
        {
            // op is trimmed and lower-cased, so " IN " acts as "in". For "like" the value is
            // wrapped as %value%. close is appended after the condition, for example ")" to end a
            // group opened earlier in a field or conj text.
            op = op.Trim().ToLower();
            where.Append(" ").Append(conj).Append(" ").Append(field).Append(" ");
            // "is" and "is not" write a literal null only when value is null. With a value they
            // fall through to the last branch and bind it as a parameter.
            if (value == null && (op == "is" || op == "is not"))
            {
                where.Append(op).Append(" null");
            }
            else if (op == "in")
            {
                List<string> names = new List<string>();
                // "in" splits the value's text on commas and trims each piece. With two parameters
                // already present, "1, 2,3" yields "in (@Ref2,@Ref3,@Ref4)", each typed as dbType.
                foreach (string item in Convert.ToString(value).Split(','))
                {
                    names.Add(NewParameter(dbType, item.Trim()));
                }
                where.Append("in (").Append(string.Join(",", names)).Append(")");
            }
            else
            {
                where.Append(op).Append(" ").Append(NewParameter(dbType, op == "like" ? "%" + value + "%" : value));
            }
            where.Append(close);
        }

        public void AddOutParameter(string name, DbType dbType)
        {
            Parameters.Add(new RefParameter { Name = "@" + name.TrimStart('@'), DbType = dbType, Direction = ParameterDirection.Output });
        }

        public string GetWhere(CommandType commandType)
        {
            return where.ToString();
        }

        private string NewParameter(DbType dbType, object value)
        {
            // Names come from the running count of Parameters, so they stay unique. Output
            // parameters count too: after one AddOutParameter, the next name is @Ref1.
            string name = "@Ref" + Parameters.Count;
            Parameters.Add(new RefParameter { Name = name, DbType = dbType, Value = value, Direction = ParameterDirection.Input });
            return name;
        }
    }
}
