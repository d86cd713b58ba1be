/*
 * Integration tests for the order-editing jobs of DD_OrderServiceNew. Each test seeds fresh orders
 * with NewOrder using explicit ids from Site.NewId, calls jobs through Site.Call on a logged-in
 * client, and checks the tables directly. Stock allocation is traced through
 * HW_GoodsDetail.GoodsPlanNum: the seeded plan of 10 already counts the order's line of 2, so
 * releasing that line leaves 8. Moves are also checked in DT_OrderGoodsChange and actions in
 * DT_OrderLog by user 1. Both asserts that each order table and its New twin stay equal.
 */
using System;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPOMS.Tests
{
    /// <summary>
    /// Order editing jobs of DD_OrderServiceNew (goods lines, tracking codes, restore, refund, base
    /// info, address, delete) through the running site, each on orders it puts in first.
    /// </summary>
    public class OrderEditJobTests
    {
        private const string Svc = "DD_OrderServiceNew";
        /// <summary>
        /// This is the text the allocation jobs return while a StockMate row exists in JC_SyncLock.
        /// </summary>
        private const string Busy = "当前有其他人正在操作库存匹配，为保证库存数据准确您暂时无法操作";
        /// <summary>
        /// xUnit creates a new instance per test, so each test logs in once.
        /// </summary>
        private readonly HttpClient client = Site.Login();

        /// <summary>
        /// Holds the ids of one seeded order: the order, its first goods line, that line's SKU
        /// (DetailId) and the goods the SKU belongs to.
        /// </summary>
        private class Order
        {
            public int Id, Line, Detail, Goods;
        }

        /// <summary>One order (all four order tables) with one line of 2 on a SKU whose GoodsPlanNum is 10;
        /// extra>0 adds a second line of that many on the same SKU.</summary>
        private static Order NewOrder(string join = null, int mate = 0, int extra = 0)
        {
            // Explicit ids let the seed SQL write the order and line keys directly instead of
            // reading back identities.
            Order o = new Order { Id = Site.NewId(), Line = Site.NewId(), Goods = Site.NewId() };
            Site.Sql("INSERT INTO HW_GoodsInfo(GoodsId,CompanyId,GoodsCode,GoodsName) VALUES(@p0,1,@p1,@p2)", o.Goods, "G" + o.Goods, "Goods " + o.Goods);
            o.Detail = NewDetail(o.Goods, "A", 10);
            // IsJoin is 1 exactly when a join code is given. All four order tables get the same
            // open (State 1), unposted order on platform 2, and the first line's GoodsSKU equals
            // the PlatOrderCode.
            Site.Sql(@"
INSERT INTO DT_OrderInfo(OrderId,ShopId,PlatId,CompanyId,PlatOrderCode,JoinOrderCode,IsJoin,GoodsNum,MateState,State,PostState,IsFba) VALUES(@p0,1,2,1,@p1,@p2,@p3,2,@p4,1,0,0)
INSERT INTO DT_OrderInfoNew(OrderId,ShopId,PlatId,CompanyId,PlatOrderCode,JoinOrderCode,IsJoin,GoodsNum,MateState,State,PostState,IsFba) VALUES(@p0,1,2,1,@p1,@p2,@p3,2,@p4,1,0,0)
INSERT INTO DT_OrderXXInfo(OrderId,RevName) VALUES(@p0,'Old')
INSERT INTO DT_OrderXXInfoNew(OrderId,RevName) VALUES(@p0,'Old')
INSERT INTO DT_OrderGoods(Id,OrderId,DetailId,GoodsNum,GoodsSKU,GoodsName) VALUES(@p5,@p0,@p6,2,@p1,'Line')",
                o.Id, "P" + o.Id, join, join == null ? 0 : 1, mate, o.Line, o.Detail);
            // The extra line uses the same SKU, so plan figures count both lines. With extra 1,
            // releasing everything takes the plan from 10 down by 3 to 7.
            if (extra > 0)
            {
                Site.Sql("INSERT INTO DT_OrderGoods(OrderId,DetailId,GoodsNum,GoodsSKU) VALUES(@p0,@p1,@p2,'Extra')", o.Id, o.Detail, extra);
            }
            return o;
        }

        /// <summary>
        /// GoodsNum and GoodsInNum start at 0, and only the plan is set by the caller.
        /// </summary>
        private static int NewDetail(int goods, string typeCode, int plan)
        {
            int id = Site.NewId();
            Site.Sql("INSERT INTO HW_GoodsDetail(DetailId,GoodsId,TypeCode,TypeDesc,GoodsNum,GoodsInNum,GoodsPlanNum) VALUES(@p0,@p1,@p2,@p3,0,0,@p4)", id, goods, typeCode, "Type " + typeCode, plan);
            return id;
        }

        private static int Int(string sql, params object[] values)
        {
            return Convert.ToInt32(Site.Scalar(sql, values));
        }

        private static int Plan(int detail)
        {
            return Int("select GoodsPlanNum from HW_GoodsDetail where DetailId=@p0", detail);
        }

        /// <summary>
        /// Counts DT_OrderGoodsChange rows that match one move exactly. A 0 detail or quantity
        /// marks the unallocated side.
        /// </summary>
        private static int Changes(int order, int oldDetail, int nowDetail, int oldNum, int nowNum)
        {
            return Int("select count(0) from DT_OrderGoodsChange where OrderId=@p0 and OldDetailId=@p1 and NowDetailId=@p2 and OldNum=@p3 and NowNum=@p4", order, oldDetail, nowDetail, oldNum, nowNum);
        }

        private static int Logs(int order, string content)
        {
            // Only entries written as user 1, the admin, are counted.
            return Int("select count(0) from DT_OrderLog where OrderId=@p0 and Content=@p1 and UserId=1", order, content);
        }

        /// <summary>Both twins of the order table hold the same value in this column.</summary>
        private static int Both(string table, string column, int order)
        {
            // The read against the New twin is an assertion, so every caller checks both tables.
            int a = Int("select " + column + " from " + table + " where OrderId=@p0", order);
            Assert.Equal(a, Int("select " + column + " from " + table + "New where OrderId=@p0", order));
            return a;
        }

        /// <summary>
        /// The line of 2 on A moves to 3 on B. A's plan drops 10−2=8 and B's rises 5+3=8. One
        /// change row (A→B, 2→3) is written by Admin for company 1, along with a log of GoodsSKU
        /// followed by 修改分配.
        /// </summary>
        [Fact]
        public void UpdateOrderGoodsSKU_MovesLineToOtherSkuAndQuantity()
        {
            Order o = NewOrder();
            int b = NewDetail(o.Goods, "B", 5);
            JToken d = Site.Call(client, Svc, "UpdateOrderGoodsSKUForTM2", new { OrderId = o.Id, Id = o.Line, GoodsPrice = (decimal?)null, GoodsNum = 3, DetailId = b, GoodsSKU = "P" + o.Id, GoodsName = "Line", GoodsCode = "G" + o.Goods, GoodsId = o.Goods, OldTypeCode = "" });
            Assert.Equal("成功", (string)d);
            Assert.Equal(8, Plan(o.Detail));
            Assert.Equal(8, Plan(b));
            Assert.Equal(b, Int("select DetailId from DT_OrderGoods where Id=@p0", o.Line));
            Assert.Equal(3, Int("select GoodsNum from DT_OrderGoods where Id=@p0", o.Line));
            Assert.Equal(1, Int("select count(0) from DT_OrderGoodsChange where OrderId=@p0 and OldDetailId=@p1 and NowDetailId=@p2 and OldNum=2 and NowNum=3 and InName='Admin' and CompanyId=1", o.Id, o.Detail, b));
            Assert.Equal(1, Logs(o.Id, "P" + o.Id + "修改分配"));
        }

        [Fact]
        public void AddOrderGoodsSKU_AddsLineOrRefusesUnknownType()
        {
            Order o = NewOrder();
            int b = NewDetail(o.Goods, "B", 5);
            Func<string, object> line = typeCode => new { list = new[] { new { OrderId = o.Id, DetailId = b, GoodsId = o.Goods, GoodsNum = 2, GoodsSKU = "S" + o.Id, GoodsName = "Added", GoodsCode = "G" + o.Goods, GoodsPrice = (decimal?)null, OldTypeCode = typeCode } } };
            // OldTypeCode ZZ matches no type of the goods, so the job refuses it, adds no line and
            // leaves B's plan at 5.
            Assert.Equal("ZZ找不到该型号；", (string)Site.Call(client, Svc, "AddOrderGoodsSKUForTM2", line("ZZ")));
            Assert.Equal(1, Int("select count(0) from DT_OrderGoods where OrderId=@p0", o.Id));
            Assert.Equal(5, Plan(b));

            // With A, the job adds the line on B and records OldTypeCode A and OldTypeDesc Type A,
            // and its reply notes the type change. B's plan rises 5+2=7 while A stays at 10, and
            // one 0→B, 0→2 change row is written.
            Assert.Equal("注意：Type B改Type A\r\n", (string)Site.Call(client, Svc, "AddOrderGoodsSKUForTM2", line("A")));
            Assert.Equal(1, Int("select count(0) from DT_OrderGoods where OrderId=@p0 and DetailId=@p1 and GoodsNum=2 and GoodsSKU=@p2 and OldTypeCode='A' and OldTypeDesc='Type A'", o.Id, b, "S" + o.Id));
            Assert.Equal(10, Plan(o.Detail));
            Assert.Equal(7, Plan(b));
            Assert.Equal(1, Changes(o.Id, 0, b, 0, 2));
            Assert.Equal(1, Logs(o.Id, "S" + o.Id + "修改分配"));
        }

        [Fact]
        public void UpdateOrderNoBuy_UnallocatesEveryLine()
        {
            // The two lines of 2 and 1 both move to DetailId 0. The plan falls 10−3=7, with one
            // change row per line.
            Order o = NewOrder(extra: 1);
            Assert.Equal("成功", (string)Site.Call(client, Svc, "UpdateOrderNoBuyForTM", new { OrderId = o.Id }));
            Assert.Equal(0, Int("select count(0) from DT_OrderGoods where OrderId=@p0 and DetailId<>0", o.Id));
            Assert.Equal(7, Plan(o.Detail));
            Assert.Equal(1, Changes(o.Id, o.Detail, 0, 2, 0));
            Assert.Equal(1, Changes(o.Id, o.Detail, 0, 1, 0));
            Assert.Equal(1, Logs(o.Id, "取消货物分配"));
        }

        [Fact]
        public void DeleteOrderGoodsSKU_RemovesLine()
        {
            Order o = NewOrder();
            // The job returns 0 on success. The plan falls 10−2=8, and the log names the line as
            // GoodsName[GoodsSKU].
            Assert.Equal(0, (int)Site.Call(client, Svc, "DeleteOrderGoodsSKUForTM", new { OrderId = o.Id, Id = o.Line, GoodsSKU = "P" + o.Id, GoodsName = "Line" }));
            Assert.Equal(0, Int("select count(0) from DT_OrderGoods where Id=@p0", o.Line));
            Assert.Equal(8, Plan(o.Detail));
            Assert.Equal(1, Changes(o.Id, o.Detail, 0, 2, 0));
            Assert.Equal(1, Logs(o.Id, "Line[P" + o.Id + "]货物被删除"));
        }

        [Fact]
        public void AllocationJobs_RefusedWhileStockMatchingLockIsHeld()
        {
            Order o = NewOrder();
            int lockId = Site.NewId();
            Site.Sql("INSERT INTO JC_SyncLock(Id,LockType,UserId,Name,InDate) VALUES(@p0,'StockMate',1,'Warehouse',getdate())", lockId);
            // finally removes the lock even when an assertion fails. A leftover lock would make
            // allocation jobs in other tests return Busy.
            try
            {
                Assert.Equal(Busy, (string)Site.Call(client, Svc, "UpdateOrderGoodsSKUForTM2", new { OrderId = o.Id, Id = o.Line, GoodsPrice = (decimal?)null, GoodsNum = 5, DetailId = o.Detail, GoodsSKU = "x", GoodsName = "x", GoodsCode = "x", GoodsId = o.Goods, OldTypeCode = "" }));
                Assert.Equal(Busy, (string)Site.Call(client, Svc, "AddOrderGoodsSKUForTM2", new { list = new[] { new { OrderId = o.Id, DetailId = o.Detail, GoodsId = o.Goods, GoodsNum = 1, OldTypeCode = "" } } }));
                Assert.Equal(Busy, (string)Site.Call(client, Svc, "UpdateOrderNoBuyForTM", new { OrderId = o.Id }));
                // The delete job reports the lock as code 3 instead of the text.
                Assert.Equal(3, (int)Site.Call(client, Svc, "DeleteOrderGoodsSKUForTM", new { OrderId = o.Id, Id = o.Line, GoodsSKU = "x", GoodsName = "x" }));
            }
            finally
            {
                Site.Sql("delete from JC_SyncLock where Id=@p0", lockId);
            }
            // With the lock held, the plan, the line and the change log all stay untouched.
            Assert.Equal(10, Plan(o.Detail));
            Assert.Equal(1, Int("select count(0) from DT_OrderGoods where OrderId=@p0 and DetailId=@p1 and GoodsNum=2", o.Id, o.Detail));
            Assert.Equal(0, Int("select count(0) from DT_OrderGoodsChange where OrderId=@p0", o.Id));
        }

        [Fact]
        public void TrackCode_SavedOnceThenDeleted()
        {
            Order o = NewOrder();
            string code = "TC" + o.Id;
            // The builder sends an identical request on every save, so the second save repeats the
            // same code.
            Func<object> args = () => new { OrderId = o.Id, TrackType = 1, OrderCode = "P" + o.Id, IsSpare = 0, PostId = 228, JoinOrderCode = "", trackcode = code, sku = "", cfzl = "", cfc = "", cfk = "", cfg = "" };
            Assert.Equal("成功", (string)Site.Call(client, Svc, "SaveTrackCode", args()));
            // Saving the same code again is refused.
            Assert.Equal("该跟踪码已经存在", (string)Site.Call(client, Svc, "SaveTrackCode", args()));
            Assert.Equal(1, Int("select count(0) from DT_TrackCodeApply where OrderId=@p0 and TrackCode=@p1 and State=1", o.Id, code));
            // Saving also sets TrackState 1 and Post 228 on both detail tables.
            Assert.Equal(1, Both("DT_OrderXXInfo", "TrackState", o.Id));
            Assert.Equal(228, Both("DT_OrderXXInfo", "Post", o.Id));

            int id = Int("select Id from DT_TrackCodeApply where OrderId=@p0", o.Id);
            Assert.Single((JArray)Site.Call(client, Svc, "GetOrderTrackCodeList", new { OrderId = o.Id, JoinOrderCode = "" }));
            Site.Call(client, Svc, "DeleteTrackCode", new { Id = id, OrderId = o.Id });
            // Delete sets State 0 instead of removing the row, and the list no longer shows it.
            // The same code can then be saved again.
            Assert.Equal(0, Int("select State from DT_TrackCodeApply where Id=@p0", id));
            Assert.Empty((JArray)Site.Call(client, Svc, "GetOrderTrackCodeList", new { OrderId = o.Id, JoinOrderCode = "" }));
            Assert.Equal("成功", (string)Site.Call(client, Svc, "SaveTrackCode", args()));
        }

        [Fact]
        public void CancelBackOrder_ReopensCancelledOrderAndTakesPlanAgain()
        {
            Order o = NewOrder(extra: 1);
            object list = new { list = new[] { new { OrderId = o.Id, PlatOrderCode = "P" + o.Id } } };
            // The cancel releases both lines, 10−3=7, and sets State 3 in both tables.
            Site.Call(client, Svc, "DeleteCancelOrderForTM", list);
            Assert.Equal(3, Both("DT_OrderInfo", "State", o.Id));
            Assert.Equal(7, Plan(o.Detail));

            // Restoring reopens the order with State 1 and InUserId 1 and takes both lines back,
            // so the plan returns to 10. It writes one 0→detail change per line (NowNum 2 and 1)
            // and a 恢复订单 log.
            Site.Call(client, Svc, "CancelBackOrderForTM", list);
            Assert.Equal(1, Both("DT_OrderInfo", "State", o.Id));
            Assert.Equal(1, Both("DT_OrderInfo", "InUserId", o.Id));
            Assert.Equal(10, Plan(o.Detail));
            Assert.Equal(2, Int("select count(0) from DT_OrderGoodsChange where OrderId=@p0 and OldDetailId=0 and NowDetailId=@p1 and OldNum=0 and NowNum in (1,2) and InName='Admin'", o.Id, o.Detail));
            Assert.Equal(1, Logs(o.Id, "恢复订单"));
        }

        [Fact]
        public void UpdateHWC_SetsIsFbaOnEveryListedOrder()
        {
            Order a = NewOrder(), b = NewOrder();
            Site.Call(client, Svc, "UpdateHWC", new { list = new[] { new { OrderId = a.Id }, new { OrderId = b.Id } }, IsFBa = 1 });
            Assert.Equal(1, Both("DT_OrderInfo", "IsFba", a.Id));
            Assert.Equal(1, Both("DT_OrderInfo", "IsFba", b.Id));
        }

        [Fact]
        public void SaveBackMoneyApply_MarksOrderThenZeroDeletes()
        {
            Order o = NewOrder();
            // The current highest message id is recorded first, so only messages created by this
            // test are counted.
            int lastMess = Int("select isnull(max(Id),0) from JC_OpenMess");
            // BackState outside the model chooses between saving and deleting. OrderCode is sent
            // padded with spaces and stored trimmed.
            Func<int, string, object> args = (state, advise) => new { BackState = state, model = new { OrderId = o.Id, OrderCode = " P" + o.Id + " ", GoodsCode = "G", ShopId = 1, BackPrice = 5.5m, BackState = 0, BackAdvise = "", BackAdvise2 = advise } };
            // BackState 1 returns 0 and stores the row with Admin and 5.5. It sets OrderState2 1
            // in both tables and sends user 1 an approval message.
            Assert.Equal(0, (int)Site.Call(client, Svc, "SaveBackMoneyApply2", args(1, "buyer")));
            Assert.Equal(1, Int("select count(0) from DT_OrderBackMoneyApply where OrderId=@p0 and OrderCode=@p1 and InName='Admin' and BackPrice=5.5", o.Id, "P" + o.Id));
            Assert.Equal(1, Both("DT_OrderInfo", "OrderState2", o.Id));
            Assert.Equal(1, Int("select count(0) from JC_OpenMess where Id>@p0 and UserId=1 and Content='Admin有个订单退货赔款申请需要你审批'", lastMess));

            // Saved again with the same purchase-sales remark: still one row, and it stays read.
            Site.Call(client, Svc, "SaveBackMoneyApply2", args(1, "buyer"));
            // After a save with the same remark, IsRead is still null or 1.
            Assert.Equal(1, Int("select isnull(IsRead,1) from DT_OrderBackMoneyApply where OrderId=@p0", o.Id));
            Site.Call(client, Svc, "SaveBackMoneyApply2", args(1, "seller"));
            // A changed remark sets IsRead to 2.
            Assert.Equal(2, Int("select IsRead from DT_OrderBackMoneyApply where OrderId=@p0", o.Id));

            // BackState 0 deletes the apply row and resets OrderState2 to 0.
            Site.Call(client, Svc, "SaveBackMoneyApply2", args(0, ""));
            Assert.Equal(0, Int("select count(0) from DT_OrderBackMoneyApply where OrderId=@p0", o.Id));
            Assert.Equal(0, Both("DT_OrderInfo", "OrderState2", o.Id));
        }

        [Fact]
        public void UpdateOrderBase_SingleAndMergedOrder()
        {
            Order o = NewOrder();
            // An empty string means success. The fields are spread across the order twins and the
            // detail twins, and escrowFee is checked only in DT_OrderInfo.
            Assert.Equal("", (string)Site.Call(client, Svc, "UpdateOrderBase2", new { Model = new { OrderId = o.Id, PostState = 2, IsFba = 1, MoneyState = 1, IsSyncToWMS = 0, ErrorInfo = "bad", StoreId = 1, escrowFee = 3.5m, JoinOrderCode = "" } }));
            Assert.Equal(2, Both("DT_OrderInfo", "PostState", o.Id));
            Assert.Equal(1, Both("DT_OrderInfo", "MoneyState", o.Id));
            Assert.Equal(1, Both("DT_OrderXXInfo", "StoreId", o.Id));
            Assert.Equal(1, Int("select count(0) from DT_OrderXXInfoNew a inner join DT_OrderXXInfo b on a.OrderId=b.OrderId where a.OrderId=@p0 and a.ErrorInfo='bad' and b.ErrorInfo='bad'", o.Id));
            Assert.Equal(3.5m, Convert.ToDecimal(Site.Scalar("select escrowFee from DT_OrderInfo where OrderId=@p0", o.Id)));
            Assert.Equal(1, Logs(o.Id, "修改订单基本信息"));

            string join = "J" + o.Id;
            // The two orders share a join code. Saving through a updates every order in the group,
            // and one log entry is written on a.
            Order a = NewOrder(join), b = NewOrder(join);
            Site.Call(client, Svc, "UpdateOrderBase2", new { Model = new { OrderId = a.Id, PostState = 2, IsFba = 1, MoneyState = 1, ErrorInfo = "merged", StoreId = 1, JoinOrderCode = join } });
            foreach (Order m in new[] { a, b })
            {
                Assert.Equal(2, Both("DT_OrderInfo", "PostState", m.Id));
                Assert.Equal(1, Both("DT_OrderInfo", "IsFba", m.Id));
                Assert.Equal(1, Both("DT_OrderXXInfo", "StoreId", m.Id));
                Assert.Equal(1, Int("select count(0) from DT_OrderXXInfoNew a inner join DT_OrderXXInfo b on a.OrderId=b.OrderId where a.OrderId=@p0 and a.ErrorInfo='merged' and b.ErrorInfo='merged'", m.Id));
            }
            Assert.Equal(1, Logs(a.Id, "修改订单基本信息"));
        }

        [Fact]
        public void UpdateOrderAddr_KnownCountryOrRefusal()
        {
            Order o = NewOrder();
            // The postcode is stored trimmed. CountryCode US fills RevCountry and CountryName in
            // both tables.
            Assert.Equal("", (string)Site.Call(client, Svc, "UpdateOrderAddr2", new { Model = new { OrderId = o.Id, RevName = "Ann", RevAddr = "1 Main St", RevCity = "Austin", RevProvince = "TX", RevPostCode = " 78701 ", CountryCode = "US", CountryName = "" } }));
            foreach (string t in new[] { "DT_OrderXXInfo", "DT_OrderXXInfoNew" })
            {
                Assert.Equal(1, Int("select count(0) from " + t + " where OrderId=@p0 and RevName='Ann' and RevCity='Austin' and RevPostCode='78701' and CountryCode='US' and RevCountry='United States' and CountryName='美国'", o.Id));
            }
            Assert.Equal(1, Logs(o.Id, "修改收件人地址信息"));

            // A country that cannot be resolved is refused with nothing written and no new log, so
            // only the first save's log row remains.
            Assert.Equal("购买国家对应不到，请确定国家全称或者简称填写是否正确", (string)Site.Call(client, Svc, "UpdateOrderAddr2", new { Model = new { OrderId = o.Id, RevName = "Bob", CountryCode = "Nowhere" } }));
            Assert.Equal(1, Int("select count(0) from DT_OrderXXInfoNew a inner join DT_OrderXXInfo b on a.OrderId=b.OrderId where a.OrderId=@p0 and a.RevName='Ann' and b.RevName='Ann'", o.Id));
            Assert.Equal(1, Int("select count(0) from DT_OrderLog where OrderId=@p0", o.Id));
        }

        [Fact]
        public void DeleteOrder_AllOrNothingWhileOneIsMatched()
        {
            // a holds lines of 2 and 1, and b is matched.
            Order a = NewOrder(extra: 1), b = NewOrder(mate: 1);
            string ids = a.Id + "," + b.Id;
            // Code is 1 in both calls, so the outcome is checked in the tables. While b is
            // matched, neither order is deleted and a's plan stays 10.
            Assert.Equal(1, (int)Site.Call(client, Svc, "DeleteOrderForTM2", new { OrderIds = ids })["Code"]);
            Assert.Equal(2, Int("select count(0) from DT_OrderInfo where OrderId in (@p0,@p1)", a.Id, b.Id));
            Assert.Equal(10, Plan(a.Detail));

            Site.Sql("update DT_OrderInfo set MateState=0 where OrderId=@p0", b.Id);
            // A trailing comma in the id list is accepted. Once b is unmatched, both orders leave
            // all five tables and their lines are released: a 10−3=7 and b 10−2=8. One log row
            // with OrderId 0 holds the OrderIds string as sent followed by 删除订单.
            Assert.Equal(1, (int)Site.Call(client, Svc, "DeleteOrderForTM2", new { OrderIds = ids + "," })["Code"]);
            foreach (string t in new[] { "DT_OrderInfo", "DT_OrderInfoNew", "DT_OrderXXInfo", "DT_OrderXXInfoNew", "DT_OrderGoods" })
            {
                Assert.Equal(0, Int("select count(0) from " + t + " where OrderId in (@p0,@p1)", a.Id, b.Id));
            }
            Assert.Equal(7, Plan(a.Detail));
            Assert.Equal(8, Plan(b.Detail));
            Assert.Equal(1, Logs(0, ids + ",删除订单"));
        }
    }
}
