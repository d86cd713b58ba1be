/*
 * Exercises the order-list web method GetListOrderForTM22 end to end. Each test puts a shop and
 * its orders straight into the database, logs in, and posts the filter that List builds. It then
 * checks the JSON that comes back. The first test covers filtering by code and state, paging two
 * rows at a time, and the total count. The second turns on the detail switch and checks the goods,
 * tracking text and money fields the service adds from the related tables.
 */
using System;
using System.Linq;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPOMS.Tests
{
    public class OrderListJobTests
    {
        /// <summary>
        /// Only Name, ShopId, State, IsDetail and PageIndex vary here; every other field is fixed.
        /// PageSize is fixed at 2, so three matching orders take two pages. Name carries the test's
        /// code, and every order the test puts in has a code that starts with it.
        /// </summary>
        private static object List(string code, int shopId, int state, int isDetail, int pageIndex)
        {
            return new
            {
                IsYJ = 0, MName = "", groupName = "", StoreId = 0, DeptId = 0, PlatType = 0, ShopId = shopId, DateType = 0, SDate = (DateTime?)null, EDate = (DateTime?)null,
                TjType = 1, Name = code, PrintState = -1, MateState = -1, MoneyState = -1, OutDays = 0, State = state, IsSku = -1, IsError = 0, IsE = -1, IsDetail = isDetail,
                HBOrder = 0, IsSD = 0, SaleState = 0, IsBuy = -1, WLId = 0, PostId = 0, IsDH = -1, SFLY = 0, yfcy = 0, storeyc = 0, PageIndex = pageIndex, PageSize = 2, Sort = ""
            };
        }

        /// <summary>
        /// Puts in one company-1 order with TotalPrice 100, dated on the given day, plus the
        /// receiver row. The list test relies on later days sorting first.
        /// </summary>
        private static int Order(int shopId, string code, int state, int day)
        {
            // The select in the same batch returns this insert's identity. @p1 fills both the
            // order code and the platform order code.
            int orderId = Convert.ToInt32(Site.Scalar(@"insert into DT_OrderInfo(ShopId,PlatId,CompanyId,OrderCode,PlatOrderCode,State,PostState,MateState,PrintState,MoneyState,TotalPrice,escrowFee,OrderDate,InDate)
values(@p0,2,1,@p1,@p1,@p2,0,0,0,1,100,0,@p3,getdate())
select cast(SCOPE_IDENTITY() as int)", shopId, code, state, new DateTime(2026, 1, day)));
            Site.Sql("insert into DT_OrderXXInfo(OrderId,RevName,RevCountry) values(@p0,'Ann','US')", orderId);
            return orderId;
        }

        [Fact]
        public void ListFiltersPagesAndCountsTheOrders()
        {
            int uid = Site.NewId();
            int shopId = Convert.ToInt32(Site.Scalar("insert into JC_Shop(ShopName,PlatType,CompanyId,DeptId) values(@p0,2,1,1) select cast(SCOPE_IDENTITY() as int)", "Shop" + uid));
            string code = "L" + uid;
            int first = Order(shopId, code + "-1", 1, 1);
            int second = Order(shopId, code + "-2", 1, 2);
            int third = Order(shopId, code + "-3", 1, 3);
            // Shares the code but has state 3; RowCount 3 below shows that State 0 leaves it out.
            Order(shopId, code + "-4", 3, 4);
            HttpClient client = Site.Login();

            JToken page1 = Site.Call(client, "DD_OrderServiceNew", "GetListOrderForTM22", List(code, shopId, 0, 0, 1));
            JToken page2 = Site.Call(client, "DD_OrderServiceNew", "GetListOrderForTM22", List(code, shopId, 0, 0, 2));

            // RowCount is the total over all pages, not the two rows on page 1.
            Assert.Equal(3, (int)page1["RowCount"]);
            // Newest order date first: page 1 holds the day-3 and day-2 orders, and page 2 holds
            // the day-1 order.
            Assert.Equal(new[] { third, second }, page1["DataSource"].Select(o => (int)o["OrderId"]));
            Assert.Equal(new[] { first }, page2["DataSource"].Select(o => (int)o["OrderId"]));
            Assert.Equal("Shop" + uid, (string)page2["DataSource"][0]["ShopName"]);
        }

        [Fact]
        public void DetailAddsGoodsTrackingAndProfit()
        {
            int uid = Site.NewId();
            int shopId = Convert.ToInt32(Site.Scalar("insert into JC_Shop(ShopName,PlatType,CompanyId,DeptId) values(@p0,2,1,1) select cast(SCOPE_IDENTITY() as int)", "Shop" + uid));
            string code = "D" + uid;
            int orderId = Order(shopId, code, 1, 5);
            int goodsId = Convert.ToInt32(Site.Scalar("insert into HW_GoodsInfo(CompanyId,GoodsCode,GoodsName,InPrice) values(1,@p0,'Lamp',4) select cast(SCOPE_IDENTITY() as int)", "G" + uid));
            int detailId = Convert.ToInt32(Site.Scalar("insert into HW_GoodsDetail(GoodsId,TypeCode,TypeDesc,SKU1) values(@p0,'01','Red',@p1) select cast(SCOPE_IDENTITY() as int)", goodsId, "S" + uid));
            // One goods line of 2 units with adfee 1; that ad fee is the last term in both profit
            // sums below.
            Site.Sql("insert into DT_OrderGoods(OrderId,DetailId,GoodsNum,GoodsSKU,adfee) values(@p0,@p1,2,@p2,1)", orderId, detailId, "S" + uid);
            Site.Sql("insert into DT_TrackCodeApply(OrderId,OrderCode,TrackCode,State,TrackType) values(@p0,@p1,@p2,1,1)", orderId, code, "TRK" + uid);
            // The ampersand in this code checks that TrackInfo HTML-encodes it.
            Site.Sql("insert into DT_TrackCodeApply(OrderId,OrderCode,TrackCode,State,TrackType) values(@p0,@p1,@p2,1,1)", orderId, code, "R&D" + uid);
            Site.Sql("insert into DT_Fees(orderid,yj,sjyf,yf,sjcb,cb,tc,ck,moneyrate) values(@p0,10,5,8,71,35.5,2,3,7.1)", orderId);

            // IsDetail 1 makes the service add the goods, tracking and fee fields; the order is
            // the only match, so it is DataSource[0].
            JToken order = Site.Call(Site.Login(), "DD_OrderServiceNew", "GetListOrderForTM22", List(code, shopId, 0, 1, 1))["DataSource"][0];

            Assert.Equal("Red", (string)order["GoodsList"].Single()["TypeDesc"]);
            Assert.Contains("TRK" + uid, (string)order["TrackInfo"]);
            // Each code in TrackInfo is followed by <br/>.
            Assert.Contains("R&amp;D" + uid + "<br/>", (string)order["TrackInfo"]);
            // TrackCode holds only the first code put in, while TrackInfo holds both.
            Assert.Equal("TRK" + uid, (string)order["TrackCode"]);
            // 100 - yj 10 - sjcb 71/7.1 - sjyf 5 - tc 2 - ad 1; estimated: 100 - 10 - cb 35.5/7.1 - yf 8 - tc 2 - ad 1
            Assert.Equal(72m, (decimal)order["LR"]);
            Assert.Equal(74m, (decimal)order["YGLR"]);
            // PostFee and Fee8 are the sjyf 5 and ck 3 put into DT_Fees.
            Assert.Equal(5m, (decimal)order["PostFee"]);
            Assert.Equal(3m, (decimal)order["Fee8"]);
        }
    }
}
