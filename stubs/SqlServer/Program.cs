// Stand-in for sqlcmd: runs GO-separated T-SQL script files into a SQLite database file.
// Also holds tsql_add, SQL Server's "+" (adds numbers, concatenates strings) as a SQLite function.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using Mono.Data.Sqlite;

namespace SqlServerStandIn
{
    static class Program
    {
        static int Main(string[] args)
        {
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: mono SqlServerStandIn.exe <dbfile> <file.sql> [<file.sql> ...]");
                return 2;
            }
            using (var c = new StandInConnection { ConnectionString = "Data Source=" + Path.GetFullPath(args[0]) })
            {
                c.Open();
                foreach (string f in args.Skip(1))
                {
                    try
                    {
                        // One transaction per file, and the first error ends the run; sqlcmd by
                        // default goes on with the next batch.
                        new Runner(c.Sqlite).Script(File.ReadAllText(f), true);
                    }
                    catch (Exception e)
                    {
                        Console.Error.WriteLine(f + ": " + e.Message);
                        return 1;
                    }
                }
            }
            return 0;
        }
    }

    [SqliteFunction(Name = "tsql_add", Arguments = 2, FuncType = FunctionType.Scalar)]
    class TsqlAdd : SqliteFunction
    {
        public override object Invoke(object[] a)
        {
            object x = a[0], y = a[1];
            var inv = CultureInfo.InvariantCulture;
            if (x == null || y == null || x is DBNull || y is DBNull)
            {
                return DBNull.Value;
            }
            if (x is string ^ y is string)
            {
                // SQL Server converts the text to a number here; this stub throws.
                throw new NotSupportedException("The SQL Server stand-in does not support + of a text and a number.");
            }
            if (x is string)
            {
                return Convert.ToString(x, inv) + Convert.ToString(y, inv);
            }
            if (x is long && y is long)
            {
                return (long)x + (long)y;
            }
            return Convert.ToDouble(x, inv) + Convert.ToDouble(y, inv);
        }
    }
}
