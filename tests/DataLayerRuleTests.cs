/*
 * Tests of the NetLibrary data layer, run directly without the site. The tests check three things:
 * how `RefParameterCollection` turns conditions into a WHERE text and its parameters, how
 * `QueryService` paging text fills a row count output, and how `DataTableExtension.ToList` maps
 * columns onto a model's properties.
 */
using System;
using System.Data;
using System.Data.Common;
using NetLibrary.Data;
using Xunit;

namespace ERPOMS.Tests
{
    public class DataLayerRuleTests
    {
        [Fact]
        public void WhereTextJoinsConditionsAsTheCallersWriteThem()
        {
            // Each Add takes a column, an operator and a value, and optionally a joining word and
            // a closing bracket; the first bracket is written into the column name itself.
            RefParameterCollection pc = new RefParameterCollection();
            pc.Add("a.CompanyId", "=", 1, DbType.Int32);
            pc.Add("a.BuyDate", "is not", null, DbType.String);
            pc.Add("a.FPDate", "is", null, DbType.String);
            pc.Add("(a.PlatOrderCode", "like", "H12", DbType.String);
            pc.Add("a.JoinOrderCode", "like", "H12", "or", ")", DbType.String);
            pc.Add("a.OrderId", "in", "0,7,9", DbType.String);
            pc.AddOutParameter("RowCount", DbType.Int32);

            // Conditions are joined by "and" after "1=1", except where "or" is given. Null values
            // with is/is not are written as literal null and take no parameter, so numbering goes
            // 1 → @Ref0 and "H12" → @Ref1/@Ref2. The in list "0,7,9" gets one parameter per item,
            // @Ref3–@Ref5.
            Assert.Equal("1=1 and a.CompanyId = @Ref0 and a.BuyDate is not null and a.FPDate is null and (a.PlatOrderCode like @Ref1 or a.JoinOrderCode like @Ref2) and a.OrderId in (@Ref3,@Ref4,@Ref5)", pc.GetWhere(CommandType.Text));
            // A like value is wrapped as %H12%, and the in items keep their text, so @Ref5 holds
            // "9" and the output RowCount is parameter 6.
            Assert.Equal("%H12%", pc.Parameters[1].Value);
            Assert.Equal("9", pc.Parameters[5].Value);
            Assert.Equal(ParameterDirection.Output, pc.Parameters[6].Direction);
        }

        [Fact]
        public void PagingTextReturnsTheAskedPageAndRowCount()
        {
            // Deletes rules.db so the database starts empty and the create table below does not
            // meet an existing table.
            System.IO.File.Delete(System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "rules.db"));
            Database database = DatabaseFactory.CreateDatabase();
            database.ExecuteNonQuery(database.GetSqlStringCommand("create table T_Page (Id int, Name nvarchar(20))"));
            database.ExecuteNonQuery(database.GetSqlStringCommand("insert into T_Page values (1,'a') insert into T_Page values (2,'b') insert into T_Page values (3,'c')"));
            QueryService query = new QueryService { Fields = "a.Id,a.Name", Tables = "T_Page a", Filter = "1=1 and a.Id>0", PageIndex = 2, PageSize = 2, Sort = "", KeyName = "Id" };
            RefParameterCollection pc = new RefParameterCollection();
            pc.AddOutParameter("RowCount", DbType.Int32);
            DbCommand dc = database.GetSqlStringCommand(query.GetText());
            // Attaches the collection's parameters to the command, so the @RowCount output can be
            // read after execution.
            database.AddInParameter(dc, pc);

            DataTable dt = database.ExecuteDataTable(dc);

            // RowCount is the total of all 3 matching rows, while page 2 of size 2 holds a single
            // row.
            Assert.Equal(3, Convert.ToInt32(dc.Parameters["@RowCount"].Value));
            Assert.Single(dt.Rows);
            Assert.Equal("a", dt.Rows[0]["Name"]);
        }

        /// <summary>
        /// The target model mixes nullable and plain properties, so the test covers conversion into
        /// both kinds.
        /// </summary>
        public class Row
        {
            public int? Id { get; set; }
            public decimal? Fee { get; set; }
            public DateTime? Day { get; set; }
            public string Name { get; set; }
            public int Count { get; set; }
        }

        [Fact]
        public void ToModelConvertsEachColumnToItsPropertyType()
        {
            DataTable table = new DataTable();
            table.Columns.Add("ID", typeof(long));
            table.Columns.Add("fee", typeof(double));
            table.Columns.Add("Day", typeof(string));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("Count", typeof(long));
            table.Columns.Add("Unknown", typeof(string));
            // The column types differ from the property types (long, double, string), Name is
            // DBNull, and Unknown has no matching property.
            table.Rows.Add(7L, 1.25, "2026-05-01 10:20:00.000", DBNull.Value, 3L, "x");

            Row row = DataTableExtension.ToList<Row>(table)[0];

            // ID and fee match Id and Fee despite the case difference; long becomes int, double
            // becomes decimal, the date text becomes a DateTime, DBNull becomes null, and Unknown
            // is ignored.
            Assert.Equal(7, row.Id);
            Assert.Equal(1.25m, row.Fee);
            Assert.Equal(new DateTime(2026, 5, 1, 10, 20, 0), row.Day);
            Assert.Null(row.Name);
            Assert.Equal(3, row.Count);
        }
    }
}
