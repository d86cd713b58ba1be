using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using SqlServerStandIn;
using Xunit;

namespace ERPOMS.Tests
{
    // Rule tests of the SQL Server stand-in: T-SQL run for real on a scratch SQLite file.
    public class SqlServerStandInTests : IDisposable
    {
        readonly string file = Path.Combine(Path.GetTempPath(), "standin-" + Guid.NewGuid().ToString("N") + ".db");

        public SqlServerStandInTests()
        {
            Run(@"create table [dbo].[T_Goods] (Id int IDENTITY(1,1) PRIMARY KEY, Code nvarchar(20) NOT NULL, Num int NULL, Price decimal(18,2) NULL,
                InDate datetime DEFAULT (getdate()), IsUse bit DEFAULT 1)
                create table T_Stock (GoodsId int, Qty int)
                insert into T_Goods (Code, Num, Price, InDate) values ('ab1', 5, 2.5, '2024-01-02 10:00:00.000')
                insert into T_Goods (Code, Num, Price, InDate) values ('AB2', 10, 3, '2024-01-03')
                insert into T_Goods (Code, Num) values ('cd3', null)
                insert into T_Stock values (1, 7) insert into T_Stock values (2, 8)");
        }

        public void Dispose() => File.Delete(file);

        DbCommand Cmd(string sql, object[] pars, CommandType type = CommandType.Text)
        {
            DbConnection c = StandInFactory.Instance.CreateConnection();
            c.ConnectionString = "Data Source=" + file;
            c.Open();
            DbCommand cmd = c.CreateCommand();
            cmd.CommandText = sql;
            cmd.CommandType = type;
            for (int i = 0; i < pars.Length; i += 2)
            {
                DbParameter p = cmd.CreateParameter();
                p.ParameterName = (string)pars[i];
                p.Value = pars[i + 1] ?? DBNull.Value;
                p.DbType = pars[i + 1] is DateTime ? DbType.DateTime : pars[i + 1] is string ? DbType.String : DbType.Int32;
                p.Direction = pars[i + 1] == null ? ParameterDirection.Output : ParameterDirection.Input;
                cmd.Parameters.Add(p);
            }
            return cmd;
        }

        int Run(string sql, params object[] pars)
        {
            DbCommand cmd = Cmd(sql, pars);
            using (cmd.Connection)
            {
                return cmd.ExecuteNonQuery();
            }
        }

        object Scalar(string sql, params object[] pars)
        {
            DbCommand cmd = Cmd(sql, pars);
            using (cmd.Connection)
            {
                return cmd.ExecuteScalar();
            }
        }

        List<DataTable> Sets(DbCommand cmd)
        {
            var list = new List<DataTable>();
            using (cmd.Connection)
            using (DbDataReader reader = cmd.ExecuteReader())
            {
                while (!reader.IsClosed)
                {
                    var t = new DataTable();
                    t.Load(reader);
                    list.Add(t);
                }
            }
            return list;
        }

        List<DataTable> Sets(string sql, params object[] pars) => Sets(Cmd(sql, pars));

        [Fact]
        public void BatchControlFlowVariablesAndResultSetsInOrder()
        {
            var sets = Sets(@"
declare @Id int, @Name nvarchar(20), @None int
set @None = 9
if exists(select 1 from T_Goods where Num > 7) and (select count(0) from T_Goods) > 2
begin
    select @Id = Id, @Name = Code from T_Goods where Num is not null order by Id
end
else
    set @Id = -1
select top 1 @None = Id from T_Goods where Id = 99
if @Id = 1 begin select @Name = 'wrong' end else if @Id = 2 select @Id = @Id * 10
select @Id, @Name, @None, @In
select Code from T_Goods where Id = 1
select @RowCount = count(*) from T_Goods where Num > @Min", "@In", "x", "@Min", 0, "@RowCount", null);
            Assert.Equal(2, sets.Count);
            Assert.Equal(new object[] { 20L, "AB2", 9L, "x" }, sets[0].Rows[0].ItemArray);
            Assert.Equal("ab1", sets[1].Rows[0][0]);

            DbCommand cmd = Cmd("set @RowCount = (select count(*) from T_Goods) insert into T_Goods (Code) values ('n') set @New = SCOPE_IDENTITY() select @New", new object[] { "@RowCount", null, "@New", 0 });
            Assert.Equal(4L, cmd.ExecuteScalar());
            Assert.Equal(3, cmd.Parameters["@RowCount"].Value);
            cmd.Connection.Dispose();
            Assert.Equal(5L, Scalar("insert into T_Goods (Code) values ('x') select SCOPE_IDENTITY()"));
            Assert.Equal(2, Run("update T_Stock set Qty = Qty + 1 where GoodsId < 3"));
        }

        [Fact]
        public void SelectFormsAndTypedValues()
        {
            var t = Sets(@"select a.*, Total=a.Num*a.Price, a.Code as C2, isnull(a.Num, 0) N, Flag=case when a.Num > 5 then 'big' else 'small' end
                from [dbo].[T_Goods] a with (nolock) inner join T_Stock s on a.Id = s.GoodsId where a.Id in (1, 2) order by a.Id desc")[0];
            Assert.Equal(new[] { "Id", "Code", "Num", "Price", "InDate", "IsUse", "Total", "C2", "N", "Flag" }, t.Columns.Cast<DataColumn>().Select(c => c.ColumnName));
            Assert.Equal(2, t.Rows[0]["Id"]);
            Assert.Equal(3m, t.Rows[0]["Price"]);
            Assert.Equal(new DateTime(2024, 1, 3), t.Rows[0]["InDate"]);
            Assert.Equal(true, t.Rows[0]["IsUse"]);
            Assert.Equal(12.5, Convert.ToDouble(t.Rows[1]["Total"]));
            Assert.Equal("big", t.Rows[0]["Flag"]);

            Assert.Equal(1.5, Scalar("select Price/2 from T_Goods where Id = 2"));
            Assert.Equal(2L, Scalar("select count(*) from (select top (2) Id from T_Goods order by Id) x"));
            Assert.Equal(3, Scalar("select top 1 Id from T_Goods where Id in (select Id from T_Goods where Num is null) and exists (select 1 from T_Stock where GoodsId < T_Goods.Id) and Code like '%'+@k+'%'", "@k", "D"));
            Assert.Equal(3, Sets("select Code from T_Goods union select Code from T_Goods")[0].Rows.Count);
            Assert.Equal(15L, Scalar("select sum(Num) from (select GoodsId, m = max(Qty) from T_Stock group by GoodsId) s inner join T_Goods g on g.Id = s.GoodsId"));

            var page = Sets(@"select Id into #OrderTemp from T_Goods where Num > 0
                select @RowCount = count(*) from T_Goods a inner join #OrderTemp b on a.Id = b.Id
                select * from (select RowNumber=ROW_NUMBER() OVER(ORDER BY Id desc), t.* from (select a.Id, a.Code from T_Goods a inner join #OrderTemp b on a.Id = b.Id) t) p where RowNumber > 1 and RowNumber <= 2 order by RowNumber", "@RowCount", null);
            Assert.Equal("ab1", page[0].Rows[0]["Code"]);
        }

        [Fact]
        public void PlusByValueTypeCaseInsensitiveTextAndDates()
        {
            var r = Sets("select 'a'+'b', 1+2, Code+Code, Num+Num, Num+null, isnull(null+Code, 'n') from T_Goods where Id = 1")[0].Rows[0];
            Assert.Equal(new object[] { "ab", 3L, "ab1ab1", 10L, DBNull.Value, "n" }, r.ItemArray);
            Assert.Equal(2L, Scalar("select count(*) from T_Goods where Code like 'AB%'"));
            Assert.Equal(1, Scalar("select Id from T_Goods where Code = @c", "@c", "AB1"));
            Assert.Equal("yes", Scalar("if @u = 's' and @u in ('s') select 'yes' else select 'no'", "@u", "S"));
            Assert.Equal(1L, Scalar("select count(*) from T_Goods where Code in ('AB1', 'ab1')"));

            Assert.Equal(1L, Scalar("select count(*) from T_Goods where InDate >= @d and InDate < DATEADD(day, 1, @d)", "@d", new DateTime(2024, 1, 2)));
            Assert.Equal("2024-01-01 00:00:00.000", Scalar("select CONVERT(date, DATEADD(day, -1, InDate)) from T_Goods where Id = 1"));
            Assert.Equal(1L, Scalar("select count(*) from T_Goods where CONVERT(date, InDate) = '" + new DateTime(2024, 1, 3) + "'"));
            Assert.Equal(1L, Scalar("select count(*) from T_Goods where CONVERT(date, InDate) = CONVERT(date, GETDATE())"));
            Assert.Equal(new object[] { 5L, "5", "ab", 5L }, Sets("select cast(Num as int), CAST(Num as nvarchar(10)), convert(nvarchar(2), Code), abs(-Num) from T_Goods where Id = 1")[0].Rows[0].ItemArray);
        }

        [Fact]
        public void UpdateWithJoinsInsertSelectAndDelete()
        {
            Run("update b set b.Qty = b.Qty - a.Num from T_Goods a inner join T_Stock b on a.Id = b.GoodsId where a.Id = @Id", "@Id", 1);
            Run("update a set a.Num = isnull(a.Num, 0) + 1 from T_Goods a left join T_Stock b on a.Id = b.GoodsId where b.GoodsId is null");
            Run("insert into T_Stock (GoodsId, Qty) select Id, Num from T_Goods where Id = 3");
            Assert.Equal(new object[] { 2, 1 }, Sets("select (select Qty from T_Stock where GoodsId = 1), (select Qty from T_Stock where GoodsId = 3)")[0].Rows[0].ItemArray);
            Run("delete from T_Stock where GoodsId in (select Id from T_Goods where Code = 'AB2')");
            Assert.Equal(2L, Scalar("select count(*) from T_Stock"));
        }

        [Fact]
        public void DdlViewProceduresAndFunctions()
        {
            Run(@"CREATE VIEW dbo.VW_Goods AS select g.*, s.Qty from T_Goods g left join T_Stock s on g.Id = s.GoodsId
GO
CREATE FUNCTION dbo.GetCode(@Id int) RETURNS nvarchar(20) AS BEGIN RETURN (select top 1 Code from T_Goods where Id = @Id) END
GO
CREATE PROCEDURE dbo.P_Count @Min int, @Max int AS
BEGIN
    declare @Total int
    select @Total = count(*) from T_Goods where Num >= @Min and Num <= @Max
    select Id, Name = [dbo].[GetCode](Id), Total = @Total from VW_Goods where Qty is not null order by Id
END
GO
CREATE PROCEDURE dbo.P_Outer @Min int AS
exec [dbo].[P_Count] @Min, 8");
            DbCommand cmd = Cmd("P_Count", new object[] { "@Min", 1, "@Max", 100 });
            cmd.CommandType = CommandType.StoredProcedure;
            var t = Sets(cmd)[0];
            Assert.Equal("AB2", t.Rows[1]["Name"]);
            Assert.Equal(2L, t.Rows[1]["Total"]);
            Assert.Equal(1L, Sets("exec P_Outer 1")[0].Rows[0]["Total"]);
        }

        [Fact]
        public void SqlItCannotRunRaisesAnErrorNamingTheStatement()
        {
            var e = Assert.Throws<StandInException>(() => Scalar("declare @x int\nselect top 10 percent Code from T_Goods"));
            Assert.Contains("select top 10 percent Code from T_Goods", e.Message);
            e = Assert.Throws<StandInException>(() => Scalar("select NoSuchFunction(Code) from T_Goods"));
            Assert.Contains("NoSuchFunction", e.Message);
            e = Assert.Throws<StandInException>(() => Scalar("select @y"));
            Assert.Contains("@y", e.Message);
            Assert.Throws<StandInException>(() => Scalar("select from where"));
        }

        [Fact]
        public void ScriptRunnerLoadsGoSeparatedFilesAndFailsOnBadStatements()
        {
            string sql = file + ".sql";
            File.WriteAllText(sql, "create table T_New (Id int)\nGO\ninsert into T_New values (1)\nGO\n");
            var main = typeof(StandInFactory).Assembly.EntryPoint;
            Assert.Equal(0, main.Invoke(null, new object[] { new[] { file, sql } }));
            Assert.Equal(1L, Scalar("select count(*) from T_New"));
            File.WriteAllText(sql, "insert into T_Missing values (1)");
            Assert.Equal(1, main.Invoke(null, new object[] { new[] { file, sql } }));
            File.Delete(sql);
        }
    }
}
