/*
 * Integration tests that drive DD_OrderServiceNew jobs through the running site as the logged-in
 * admin and then check what they did directly in the database. Each test seeds its own rows with
 * the Order, Detail and Orders helpers plus raw SQL, and calls one or more jobs through Ord. It
 * then reads the effects back with Row or Fields, whose expected strings list the chosen columns
 * in order, separated by "|", with missing values as empty text. Order writes one OrderId into
 * DT_OrderInfo, DT_OrderInfoNew and DT_OrderXXInfo, and the joins in several assertions rely on
 * that shared key.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;
using static ERPOMS.Tests.JobData;

namespace ERPOMS.Tests
{
    /// <summary>The DD_OrderServiceNew jobs that run through DataNew alone, as admin (user 1, "Admin", company 1).</summary>
    public class OrderDataJobTests
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so each test logs in once and
        /// reuses this client for all of its job calls.
        /// </summary>
        private readonly HttpClient admin = Site.Login();

        /// <summary>
        /// Sends every call to DD_OrderServiceNew on the admin session. args becomes the job's
        /// parameters and stays null for a job that takes none, as GetModel_OrderFeeML does here.
        /// </summary>
        private JToken Ord(string method, object args = null)
        {
            return Site.Call(admin, "DD_OrderServiceNew", method, args);
        }

        /// <summary>
        /// The defaults give an open (State 1), unmatched, unposted order of company 1 on platform
        /// 1 and shop 1.
        /// </summary>
        private static int Order(int company = 1, int plat = 1, int state = 1, int mate = 0, int post = 0)
        {
            // The identity returned for DT_OrderInfo becomes the key of the twin row and the
            // detail row, so all three tables share one OrderId.
            int id = Insert("insert into DT_OrderInfo (CompanyId, ShopId, PlatId, State, MateState, PostState) values (@p0, 1, @p1, @p2, @p3, @p4)", company, plat, state, mate, post);
            // Both inserts run in one batch. The twin repeats the state columns, so a job reading
            // either table sees the same order.
            Site.Sql("insert into DT_OrderInfoNew (OrderId, CompanyId, PlatId, State, MateState, PostState) values (@p0, @p1, @p2, @p3, @p4, @p5) insert into DT_OrderXXInfo (OrderId) values (@p0)",
                id, company, plat, state, mate, post);
            return id;
        }

        /// <summary>A product of company 1 with one SKU row, both set as given; returns the DetailId.</summary>
        private static int Detail(string goodsSet, string detailSet = "NoGoods=0", params object[] values)
        {
            int goods = Insert("insert into HW_GoodsInfo (CompanyId) values (1)");
            int detail = Insert("insert into HW_GoodsDetail (GoodsId) values (@p0)", goods);
            Site.Sql("update HW_GoodsInfo set " + goodsSet + " where GoodsId=" + goods + " update HW_GoodsDetail set " + detailSet + " where DetailId=" + detail, values);
            return detail;
        }

        /// <summary>
        /// Builds the list items that the batch order jobs take. PlatOrderCode is "P" plus the id,
        /// which is the code that refusal messages quote (order 17 gives P17).
        /// </summary>
        private static object[] Orders(params int[] ids)
        {
            return ids.Select(id => (object)new { OrderId = id, PlatOrderCode = "P" + id }).ToArray();
        }

        /// <summary>
        /// Both orders are joined and printed, and the free one holds a line of 2 on a SKU whose
        /// GoodsPlanNum is 5. The job cancels the free order and returns the refusal text only for
        /// the matched one, naming it by PlatOrderCode. On the free order, State becomes 3 in both
        /// tables, PrintState and IsJoin become 0, JoinOrderCode is cleared and InUserId is set to
        /// 1. The release is logged as detail→0 and 2→0 by Admin for company 1, and the plan drops
        /// 5−2=3. The matched order keeps State 1 and its join code.
        /// </summary>
        [Fact]
        public void DeleteCancelOrderForTMCancelsFreeOrdersAndRefusesMatchedOnes()
        {
            int detail = Detail("State=1", "GoodsPlanNum=5");
            int free = Order(), matched = Order(mate: 1);
            Site.Sql("update DT_OrderInfo set IsJoin=1, JoinOrderCode='J', PrintState=1 where OrderId in (@p0, @p1)", free, matched);
            Site.Sql("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum) values (@p0, @p1, 2)", free, detail);

            Assert.Equal("P" + matched + "已经匹配库存不能取消", (string)Ord("DeleteCancelOrderForTM", new { list = Orders(free, matched) }));
            Assert.Equal("3|0|0|1|0||3", Row("select a.State, a.MateState, a.PrintState, a.InUserId, a.IsJoin, a.JoinOrderCode, b.State from DT_OrderInfo a, DT_OrderInfoNew b where a.OrderId=@p0 and b.OrderId=@p0", free));
            Assert.Equal(detail + "|0|2|0|Admin|1", Row("select OldDetailId, NowDetailId, OldNum, NowNum, InName, CompanyId from DT_OrderGoodsChange where OrderId=@p0", free));
            Assert.Equal("3", Row("select GoodsPlanNum from HW_GoodsDetail where DetailId=@p0", detail));
            Assert.Equal("1|J", Row("select State, JoinOrderCode from DT_OrderInfo where OrderId=@p0", matched));
        }

        /// <summary>
        /// For the platform-2 order, TotalPrice and escrowFee come from DT_OrderInfo and yj, yf and
        /// cb from its DT_Fees row. Ad_Fee is the sum of the line adfee values, 1.25+2=3.25, not
        /// the order's own 9, and sjyf reads 0. The other order, which has no DT_Fees row, keeps
        /// its own Ad_Fee of 4 and gets yj 0. An unknown id returns null.
        /// </summary>
        [Fact]
        public void GetModel_OrderFeeNewGivesTheFeesAndLineAdFeesOnPlatform2()
        {
            int amazon = Order(plat: 2), other = Order();
            Site.Sql("update DT_OrderInfo set TotalPrice=50, escrowFee=7.5, Ad_Fee=9 where OrderId=@p0 update DT_OrderInfo set Ad_Fee=4 where OrderId=@p1", amazon, other);
            Site.Sql("insert into DT_Fees (orderid, yj, yf, cb, moneyrate) values (@p0, 7.5, 6, 20, 7.1)", amazon);
            Site.Sql("insert into DT_OrderGoods (OrderId, GoodsNum, adfee) values (@p0, 1, 1.25) insert into DT_OrderGoods (OrderId, GoodsNum, adfee) values (@p0, 1, 2)", amazon);

            Assert.Equal("50|7.5|7.5|6|20|3.25|0", Fields(Ord("GetModel_OrderFeeNew", new { orderid = amazon }), "TotalPrice escrowFee yj yf cb Ad_Fee sjyf"));
            Assert.Equal("4|0", Fields(Ord("GetModel_OrderFeeNew", new { orderid = other }), "Ad_Fee yj"));
            Assert.Equal(JTokenType.Null, Ord("GetModel_OrderFeeNew", new { orderid = -1 }).Type);
        }

        /// <summary>
        /// ShopName comes from JC_Shop, and TrackCode is the order's DT_OrderSpare codes joined by
        /// commas (T1,T2) in place of the DT_OrderXXInfo value 'old'. BoxFee reads Fee10. An order
        /// of company 2 returns null to the admin of company 1.
        /// </summary>
        [Fact]
        public void GetOrderModelNew2GivesTheCompanysOrderWithItsSpareTrackCodes()
        {
            int shop = Insert("insert into JC_Shop (ShopName, CompanyId) values ('Model shop', 1)");
            int order = Order(), foreign = Order(company: 2);
            Site.Sql("update DT_OrderInfo set ShopId=@p1, IsSpare=1, Fee10=2.5, OrderCode='OC' where OrderId=@p0 update DT_OrderXXInfo set RevName='Ann', TrackCode='old', Zone='5' where OrderId=@p0", order, shop);
            Site.Sql("insert into DT_OrderSpare (OrderId, TrackCode) values (@p0, 'T1') insert into DT_OrderSpare (OrderId, TrackCode) values (@p0, 'T2')", order);

            Assert.Equal("Model shop|T1,T2|Ann|5|OC|2.5", Fields(Ord("GetOrderModelNew2", new { OrderId = order }), "ShopName TrackCode RevName Zone OrderCode BoxFee"));
            Assert.Equal(JTokenType.Null, Ord("GetOrderModelNew2", new { OrderId = foreign }).Type);
        }

        [Fact]
        public void GetOrderGoodsListForTMCostsTheLinesInDollars()
        {
            // A fresh platform id makes the USD row at 6.4 the only rate for that platform, so the
            // price can be traced: 64×2/6.4 = 20.
            int plat = Site.NewId();
            Site.Sql("insert into JC_Money (MCode, MRate, CompanyId, PlatId) values ('USD', 6.4, 0, @p0)", plat);
            int detail = Detail("GoodsCode='GC', GoodsName='Lamp', InPrice=64, Solid=0.5, FeeRate=10, Weight=500", "TypeCode='01', TypeDesc='red'");
            int order = Order(plat: plat);
            Site.Sql("update DT_OrderInfo set Fee6=5, Fee8=4 where OrderId=@p0", order);
            int line = Insert("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum, Fee6, Fee8) values (@p0, @p1, 2, 5, 4)", order, detail);
            // A line with DetailId 0 has no SKU and no stock-in row. That is why it reads as
            // unallocated, with the placeholder image, an empty description and price 0.
            int loose = Insert("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum, GoodsName, Fee6, Fee7, Fee8) values (@p0, 0, 1, 'loose', 0, 3, 3)", order);
            int place = Insert("insert into CK_StorePostion (StoreId, PostionCode) values (1, 'A-01')");
            // The stock-in row ties the allocated line to position A-01, which the job reports as
            // PostionCode.
            Site.Sql("insert into HW_GoodsInDetail (OrderGoodsId, PostionId, Price, PostPrice, HWCFee, GoodsRate) values (@p0, @p1, 32, 3.2, 1.5, 20)", line, place);

            JToken list = Ord("GetOrderGoodsListForTM", new { OrderId = order });
            // Weight2: the smallest positive of the line's Fee6/Fee7/Fee8, Fee7 being unset; Price: InPrice x GoodsNum / USD rate
            Assert.Equal("已经分配|Lamp|GC 01[red]|A-01|17.637|4|20|170|2|0", Fields(list.Single(t => (int)t["Id"] == line), "SKUState GoodsName GoodsDesc PostionCode Weight Weight2 Price HWCFee RMBMoney PostPrice"));
            // a zero fee counts as unset, and of two equal fees either is the smallest
            Assert.Equal("未分配|loose|../images/no.jpg||0|0|3", Fields(list.Single(t => (int)t["Id"] == loose), "SKUState GoodsName productImgUrl GoodsDesc Price HWCFee Weight2"));
            // The remaining money fields are checked once, on the first row, and some of them are
            // expected with two decimals.
            Assert.Equal("20.00|2.00|170.00|11|3|2", Fields(list[0], "OldTypeDesc OldTypeCode MoneyCode GoodsCB GoodsCB2 RMBMoney"));
        }

        /// <summary>
        /// Three applications share one join code: a live one (State 1) and a dead one (State 0) on
        /// the order, and a live one on the second order.
        /// </summary>
        [Fact]
        public void GetOrderTrackCodeListGivesTheOrdersOrTheMergedGroupsLiveCodes()
        {
            int order = Order(), mate = Order();
            string join = "J" + order;
            string apply = "insert into DT_TrackCodeApply (OrderId, State, TrackCode, TrackType, OrderCode, SKU, Weight, Long, Width, Height) values (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9)";
            // Only this row carries a SKU and dimensions. The job folds them into SKU as "S1",
            // then "2.5磅", then the three sizes in inches, while SKUstr keeps the bare SKU.
            // TrackType 3 reads as 空包裹.
            int live = Insert(apply, order, 1, "TA" + order, 3, join, "S1", "2.5", "10", "8", "6");
            Insert(apply, order, 0, "TB" + order, 1, join, null, null, null, null, null);
            int other = Insert(apply, mate, 1, "TC" + order, 1, join, null, null, null, null, null);
            // The scan row supplies Weight 3 and PostFee 7.5. ScanName comes from SureUserId 1,
            // which is Admin.
            Site.Sql("insert into DT_TrackCodeScan (OrderId, TrackCode, Weight, PostFee, SureUserId) values (@p0, @p1, 3, 7.5, 1)", order, "TA" + order);

            // An empty join code limits the list to the order's own live codes, so the State 0 row
            // is left out.
            JToken own = Ord("GetOrderTrackCodeList", new { OrderId = order, JoinOrderCode = "" });
            Assert.Equal(live + "|S12.5磅长：10in宽：8in高：6in|S1|空包裹|3|7.5|Admin", Fields(own.Single(), "Id SKU SKUstr TrackTypeName Weight PostFee ScanName"));
            // A null join code gives the same single row.
            Assert.Equal(live, (int)Ord("GetOrderTrackCodeList", new { OrderId = order, JoinOrderCode = (string)null }).Single()["Id"]);
            // With OrderId 0 and the join code, the job lists each live code of the group, and the
            // second order's row comes back with an empty SKU.
            JToken group = Ord("GetOrderTrackCodeList", new { OrderId = 0, JoinOrderCode = join });
            Assert.Equal(new[] { live + "|S12.5磅长：10in宽：8in高：6in", other + "|" }, group.OrderBy(t => (int)t["Id"]).Select(t => Fields(t, "Id SKU")));
        }

        [Fact]
        public void SaveOrderSpareWritesTheSkuFeesThatGetOrderFedexSKU3Lists()
        {
            int order = Order();
            // The second item leaves out Weight, Long and Fee2, so those fields read back empty.
            object[] list = { new { Sku = "A1", Weight = "2", Long = "10", Fee1 = 12.5m, Fee2 = 13m }, new { Sku = "B1", Fee1 = 3m } };
            // An empty string is the success reply. Both rows are stored with InUserId 1 and an
            // InDate.
            Assert.Equal("", (string)Ord("SaveOrderSpare", new { OrderId = order, list }));
            JToken saved = Ord("GetOrderFedexSKU3", new { OrderId = order });
            Assert.Equal(new[] { "A1|2|10|12.5|13|1", "B1|||3||1" }, saved.Select(t => Fields(t, "Sku Weight Long Fee1 Fee2 InUserId")));
            Assert.Equal("2", Row("select count(0) from DT_SpareFee where OrderId=@p0 and InDate is not null", order));

            // An item with an Id updates that row. Sku and Fee1 change, the omitted Weight is
            // cleared, and B1 is left as it was.
            Ord("SaveOrderSpare", new { OrderId = order, list = new[] { new { Id = (int)saved[0]["Id"], Sku = "A2", Fee1 = 9m } } });
            Assert.Equal(new[] { "A2||9", "B1||3" }, Ord("GetOrderFedexSKU3", new { OrderId = order }).Select(t => Fields(t, "Sku Weight Fee1")));
        }

        [Fact]
        public void Save_PostVoteKeepsOneVotePerOrderAndGetModel_PostVoteReadsIt()
        {
            int order = Order();
            var lines = new[] { new { TrackingIDChargDescription = "Base", TrackingIDChargeAmount = 10m }, new { TrackingIDChargDescription = "Fuel", TrackingIDChargeAmount = 1.5m } };
            // With IsSS 1 the job saves the vote and returns its id. It sets WLSS 1 on the order
            // and records Admin as inname.
            int id = (int)Ord("Save_PostVote", new { Model = new { OrderId = order, trackcode = "TV", ActualWeightAmount = 3.5m, result = "over", list = lines }, IsSS = 1 });
            Assert.Equal("1|Admin", Row("select b.WLSS, a.inname from DT_PostVote a, DT_OrderInfo b where a.Id=@p1 and a.indate is not null and b.OrderId=@p0", order, id));
            JToken vote = Ord("GetModel_PostVote", new { OrderId = order });
            Assert.Equal("TV|over|3.5", Fields(vote, "trackcode result ActualWeightAmount"));
            Assert.Equal(new[] { "Base|10", "Fuel|1.5" }, vote["list"].Select(t => Fields(t, "TrackingIDChargDescription TrackingIDChargeAmount")));

            // A second save on the same order returns the same id and replaces the charge lines
            // with the single one sent.
            Assert.Equal(id, (int)Ord("Save_PostVote", new { Model = new { OrderId = order, result = "under", list = lines.Take(1) }, IsSS = 1 }));
            vote = Ord("GetModel_PostVote", new { OrderId = order });
            Assert.Equal("under|Base", vote["result"] + "|" + vote["list"].Single()["TrackingIDChargDescription"]);

            // IsSS 0 returns 1, resets WLSS to 0 and removes the vote's detail lines.
            // GetModel_PostVote then gives null.
            Assert.Equal(1, (int)Ord("Save_PostVote", new { Model = new { OrderId = order }, IsSS = 0 }));
            Assert.Equal("0|0", Row("select WLSS, (select count(0) from DT_PostVoteDetail where mid=@p1) from DT_OrderInfo where OrderId=@p0", order, id));
            Assert.Equal(JTokenType.Null, Ord("GetModel_PostVote", new { OrderId = order }).Type);
        }

        [Fact]
        public void Save_BlackNameAddsThenUpdatesTheEntry()
        {
            string read = "select RevName, RevCountry, orderid, userid from DT_BlackName where id=@p0";
            // id 0 inserts a new row and returns its id, stamped with userid 1.
            int id = (int)Ord("Save_BlackName", new { Model = new { id = 0, RevName = "Bad Buyer", RevCountry = "US", orderid = "123" } });
            Assert.Equal("Bad Buyer|US|123|1", Row(read, id));
            // Passing that id updates the same row. RevCountry is left out of this model and reads
            // back empty.
            Assert.Equal(id, (int)Ord("Save_BlackName", new { Model = new { id, RevName = "Bad Buyer 2", orderid = "124" } }));
            Assert.Equal("Bad Buyer 2||124|1", Row(read, id));
        }

        [Fact]
        public void GetGoodsModelFromGoodsCodeFindsByCodeNameOrSku()
        {
            // NewId makes every code unique, so goods from earlier runs cannot match these
            // searches.
            int n = Site.NewId();
            int goods = Insert("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsOldCode, GoodsName) values (1, @p0, @p1, @p2)", "GC" + n, "OC" + n, "Desk lamp " + n);
            int second = Insert("insert into HW_GoodsDetail (GoodsId, TypeCode, SKU3) values (@p0, '02', @p1)", goods, "X" + n + "B");
            int first = Insert("insert into HW_GoodsDetail (GoodsId, TypeCode, SKU1) values (@p0, '01', @p1)", goods, "K" + n + "A");
            // This goods has the same code, name and SKU but belongs to company 2, so it must
            // never appear in company 1's results.
            int theirs = Insert("insert into HW_GoodsInfo (CompanyId, GoodsCode, GoodsName) values (2, @p0, @p1)", "GC" + n, "Desk lamp " + n);
            Site.Sql("insert into HW_GoodsDetail (GoodsId, TypeCode, SKU3) values (@p0, '01', @p1)", theirs, "X" + n + "B");

            // TJ picks the search mode. With 1, a GoodsCode followed by a space or dash and a
            // TypeCode gives that one detail (a leading space is ignored), and a bare GoodsOldCode
            // gives every detail of the goods. With 2, the text is matched within names. With 3,
            // n+"B" finds SKU3 "X"+n+"B".
            Func<int, string, string[]> find = (tj, sku) => Ord("GetGoodsModelFromGoodsCode", new { TJ = tj, SKU = sku }).Select(t => Fields(t, "DetailId TypeCode")).ToArray();
            // The expected arrays put type 01 before 02, even though the 01 detail was inserted
            // last.
            string[] one = { first + "|01" }, two = { second + "|02" }, both = { one[0], two[0] };
            Assert.Equal(two, find(1, " GC" + n + "-02"));
            Assert.Equal(one, find(1, "GC" + n + " 01"));
            Assert.Equal(both, find(1, "OC" + n));
            Assert.Equal(both, find(2, "lamp " + n));
            Assert.Equal(two, find(3, n + "B"));
            Assert.Equal("GC" + n + "|OC" + n + "|Desk lamp " + n, Fields(Ord("GetGoodsModelFromGoodsCode", new { TJ = 3, SKU = n + "B" })[0], "GoodsCode GoodsOldCode GoodsName"));
        }

        [Fact]
        public void UpdateOrderGoodsListForTMDatesOrdersWithStockAndWritesTheCount()
        {
            // stocked has GoodsNum 5 against GoodsPlanNum 2, while empty has 1 against 1.
            int stocked = Detail("State=1", "GoodsNum=5, GoodsPlanNum=2"), empty = Detail("State=1", "GoodsNum=1, GoodsPlanNum=1");
            int fresh = Order(), dated = Order(), none = Order();
            // dated and none start with a BuyDate in both tables, and fresh has none.
            Site.Sql("update DT_OrderInfo set BuyDate='2024-01-02' where OrderId in (@p0, @p1) update DT_OrderInfoNew set BuyDate='2024-01-02' where OrderId in (@p0, @p1)", dated, none);
            foreach (int[] o in new[] { new[] { fresh, stocked }, new[] { dated, stocked }, new[] { none, empty } })
            {
                Site.Sql("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum) values (@p0, @p1, 1)", o[0], o[1]);
                // Each call returns null and writes GoodsNum 3 to both order tables.
                Assert.Equal(JTokenType.Null, Ord("UpdateOrderGoodsListForTM", new { GoodsNum = 3, OrderId = o[0] }).Type);
            }
            string read = "select a.GoodsNum, b.GoodsNum, convert(nvarchar(10), a.BuyDate, 120), convert(nvarchar(10), b.BuyDate, 120) from DT_OrderInfo a, DT_OrderInfoNew b where a.OrderId=@p0 and b.OrderId=@p0";
            string today = DateTime.Today.ToString("yyyy-MM-dd");
            // fresh gets today's date and dated keeps its own. none, whose SKU has nothing beyond
            // its plan, ends with BuyDate cleared.
            Assert.Equal("3|3|" + today + "|" + today, Row(read, fresh));
            Assert.Equal("3|3|2024-01-02|2024-01-02", Row(read, dated));
            Assert.Equal("3|3||", Row(read, none));
        }

        [Fact]
        public void FeeJobsWriteTheOrdersDT_FeesRow()
        {
            int detail = Detail("InPrice=12");
            int order = Order(), other = Order();
            // The second order gets Fee8 and FeeLTL, so GetModel_OrderFeeML has figures to fill
            // into its empty fee row.
            Site.Sql("update DT_OrderInfo set escrowFee=4.5, Fee6=9, Fee7=7, OrderDate='2024-03-01' where OrderId=@p0 update DT_OrderInfo set Fee8=6, FeeLTL=2 where OrderId=@p1", order, other);
            Site.Sql("insert into DT_OrderGoods (OrderId, DetailId, GoodsNum) values (@p0, @p1, 2)", order, detail);
            string scan = "insert into DT_TrackCodeScan (OrderId, PostFee) values (@p0, @p1)";
            Site.Sql(scan, order, 3);
            Site.Sql(scan, order, 2);
            Site.Sql(scan, other, 1.5);
            // The last column counts DT_Fees rows, to show that the jobs keep exactly one row per
            // order.
            string fees = "select o.FeeLTL, yj, cb, yf, sjyf, moneyrate, f.PlatId, (select count(0) from DT_Fees where orderid=@p0) from DT_Fees f, DT_OrderInfo o where f.orderid=@p0 and o.OrderId=@p0";

            Assert.Equal(1, (int)Ord("Save_OrderLTLFee", new { OrderId = order, FeeLTL = 15.5m }));
            // After FeeLTL is set to 15.5, yj is 4.5 from escrowFee and cb is 24 from InPrice 12 ×
            // 2. yf is 7, the smaller positive of Fee6 9 and Fee7 7. sjyf is 20.5, from scan fees
            // 3+2 plus 15.5.
            Assert.Equal("15.5|4.5|24|7|20.5|7.1|1|1", Row(fees, order));
            Site.Sql("update DT_OrderInfo set Fee7=0 where OrderId=@p0", order);
            // Fee7 is now 0 and counts as unset, so the recomputed yf becomes Fee6, which is 9.
            Assert.Equal(JTokenType.Null, Ord("ComputerOrderFee_Order", new { orderid = order }).Type);
            Assert.Equal("15.5|4.5|24|9|20.5|7.1|1|1", Row(fees, order));

            Site.Sql("insert into DT_Fees (orderid, yf, sjyf) values (@p0, 0, 0)", other);
            // The job fills the zero row: yf becomes Fee8, 6, and sjyf becomes scan 1.5 plus
            // FeeLTL 2, which is 3.5.
            Assert.Equal(JTokenType.Null, Ord("GetModel_OrderFeeML").Type);
            Assert.Equal("6|3.5", Row("select yf, sjyf from DT_Fees where orderid=@p0", other));
        }

        [Fact]
        public void Save_ErrorJHMarksAndClearsTheWarningWithItsAuthor()
        {
            int order = Order();
            string read = "select JHError, JHRemark from DT_OrderInfo where OrderId=@p0";
            // The job returns the order id. When setting the warning it appends the 设置人 label,
            // Admin and the current time to the remark. The check stops at the date, so the time
            // of day is not compared.
            Assert.Equal(order, (int)Ord("Save_ErrorJH", new { OrderId = order, JHError = 1, JHRemark = "late" }));
            Assert.StartsWith("1|late 设置人：Admin" + DateTime.Now.ToString("yyyy-MM-dd "), Row(read, order));
            Assert.Equal(order, (int)Ord("Save_ErrorJH", new { OrderId = order, JHError = 0, JHRemark = "ok" }));
            // Clearing the warning appends the 取消人 label in its place.
            Assert.StartsWith("0|ok 取消人：Admin", Row(read, order));
        }

        [Fact]
        public void UpdateTrackingCodeSKUTakesOnlyKnownSku1s()
        {
            string sku = "K" + Site.NewId();
            Detail("State=1", "SKU1=@p0", sku);
            // The row starts with SKU 'old', so a refused update can be seen leaving it unchanged.
            int track = Insert("insert into DT_TrackCodeApply (OrderId, State, SKU) values (0, 1, 'old')");
            // The result reads Code|Message|stored SKU.
            Func<string, string> update = s => Fields(Ord("UpdateTrackingCodeSKU", new { id = track, sku = s }), "Code Message") + "|" + Row("select SKU from DT_TrackCodeApply where Id=@p0", track);

            // The value is a list of count x SKU1 parts joined by "+". One unknown part refuses
            // the whole value with Code 0, and the message names that part.
            Assert.Equal("0|SKU:1xBAD不正确，请填写商品的SKU1|old", update("1x" + sku + "+1xBAD"));
            Assert.Equal("0|SKU不能为空|old", update(""));
            // Repeated parts of the same SKU are accepted and stored exactly as sent.
            Assert.Equal("1|Success|2x" + sku + "+1x" + sku, update("2x" + sku + "+1x" + sku));
        }

        [Fact]
        public void LTLOrderForTMMarksOpenOrdersLostAndLTLOrderForTMBackRestoresThem()
        {
            int open = Order(), ended = Order(state: 2, post: 1);
            string read = "select a.PostState, b.PostState from DT_OrderInfo a, DT_OrderInfoNew b where a.OrderId=@p0 and b.OrderId=@p0";
            // Both jobs return an empty string. LTLOrderForTM sets PostState 3 in both tables on
            // the open order and leaves the ended order (State 2, PostState 1) alone.
            // LTLOrderForTMBack resets the open order to 0.
            Assert.Equal("", (string)Ord("LTLOrderForTM", new { list = Orders(open, ended) }));
            Assert.Equal("3|3 1|1", Row(read, open) + " " + Row(read, ended));
            Assert.Equal("", (string)Ord("LTLOrderForTMBack", new { list = Orders(open, ended) }));
            Assert.Equal("0|0 1|1", Row(read, open) + " " + Row(read, ended));
        }
    }
}
