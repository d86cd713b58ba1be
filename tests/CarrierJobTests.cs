/*
 * Integration tests that drive the order service's carrier and marketplace jobs over HTTP after
 * `Site.Login`, then check what each call wrote to the database or to the Alibaba order folder.
 * Helpers build the fixtures: `NewOrder` creates an open order with one product line, `NewShop`
 * creates an Alibaba shop, and `WriteAlibabaOrder` drops a JSON order file under that shop's
 * folder. `WaitFor` polls until the background order sync finishes. Tests that create shop folders
 * or turn on automatic reading undo that in `finally` blocks, so later runs start from the same
 * state.
 */
using System;
using System.Data;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPOMS.Tests
{
    /// <summary>
    /// The jobs that reach FedEx, UPS and Alibaba (their stand-ins), through the host as the pages call them.
    /// Rates: billable lb = ceil(max(lb, L*W*H/139)); SMART_POST 3.50+0.60/lb, FEDEX_GROUND 6.00+0.85/lb,
    /// GROUND_HOME_DELIVERY 6.50+0.90/lb, UPS 03 6.20+0.88/lb. Weights are in ounces.
    /// </summary>
    public class CarrierJobTests
    {
        /// <summary>
        /// Root of the per-shop order folders; each shop's files go in a subfolder named after the
        /// shop name, which `NewShop` also stores.
        /// </summary>
        private static readonly string AlibabaDir = Path.Combine(Site.Root, "src", "App_Data", "alibaba");

        // 2 x 16 oz = 2 lb in a 10x8x6 box: 480/139 = 3.45 dim lb, billable 4 lb
        private static readonly object[] Goods = { new { GoodsName = "Lamp", Weight = 16m, GoodsNum = 2, Length2 = 10m, Width2 = 8m, Height2 = 6m } };

        /// <summary>
        /// Inserts an Alibaba shop (PlatType 2) for company 1 whose send name equals its shop name,
        /// with `auto` stored as IsAutoReadData, and returns the new ShopId from SCOPE_IDENTITY.
        /// </summary>
        private static int NewShop(string name, int auto)
        {
            return Convert.ToInt32(Site.Scalar(@"insert into JC_Shop(ShopName,PlatName,PlatType,CompanyId,Appkey,AccessToken,IsAutoReadData,SendName)
values(@p0,'Alibaba',2,1,'test-appkey','test-token',@p1,@p0)
select SCOPE_IDENTITY()", name, auto));
        }

        /// <summary>An open order of shop 1 with one line of a product of 16 oz in a 12x10x8 box; returns its OrderId.</summary>
        private static int NewOrder(string code, string postCode)
        {
            // Each insert takes the identity of the one before it (goods, then detail, then
            // order), so the batch must run as one command; `code` is reused as SKU, goods code
            // and both order codes, and `postCode` lands only in DT_OrderXXInfo.
            return Convert.ToInt32(Site.Scalar(@"declare @GoodsId int, @DetailId int, @OrderId int
insert into HW_GoodsInfo(CompanyId,GoodsCode,GoodsName,Weight2,Long2,Width2,Height2) values(1,@p0,@p0,16,12,10,8)
set @GoodsId=SCOPE_IDENTITY()
insert into HW_GoodsDetail(GoodsId,TypeCode,TypeDesc,SKU1) values(@GoodsId,'A','A',@p0)
set @DetailId=SCOPE_IDENTITY()
insert into DT_OrderInfo(CompanyId,ShopId,PlatId,PlatOrderCode,OrderCode,OrderDate,InDate,State,PostState,MateState,PrintState,MoneyState,GoodsNum,TotalPrice,MoneyCode)
values(1,1,2,@p0,@p0,getdate(),getdate(),1,0,0,0,1,1,20,'USD')
set @OrderId=SCOPE_IDENTITY()
insert into DT_OrderInfoNew(OrderId,CompanyId,ShopId,PlatId,PlatOrderCode) values(@OrderId,1,1,2,@p0)
insert into DT_OrderXXInfo(OrderId,RevName,RevAddr,RevCity,RevProvince,RevCountry,CountryCode,RevPostCode,RevPhone)
values(@OrderId,'Ann Lee','1 Main St','Austin','TX','US','US',@p1,'5125550100')
insert into DT_OrderGoods(OrderId,DetailId,GoodsNum,GoodsSKU,GoodsName,MoneyCode) values(@OrderId,@DetailId,1,@p0,@p0,'USD')
select @OrderId", code, postCode));
        }

        /// <summary>
        /// The receiver sent to the rating calls always carries post code 73301, whatever post code
        /// `NewOrder` stored for that order.
        /// </summary>
        private static object Receiver(int orderId)
        {
            return new { OrderId = orderId, RevName = "Ann Lee", RevPhone = "5125550100", RevAddr = "1 Main St", RevCity = "Austin", RevProvince = "TX", RevPostCode = "73301", CountryCode = "US" };
        }

        /// <summary>
        /// The column and table names go into the SQL as text, and only the order id is a
        /// parameter, so callers pass fixed names only.
        /// </summary>
        private static decimal Fee(string column, string table, int orderId)
        {
            return Convert.ToDecimal(Site.Scalar("select " + column + " from " + table + " where OrderId=@p0", orderId));
        }

        /// <summary>Writes an order file of the shop for the Alibaba stand-in.</summary>
        private static void WriteAlibabaOrder(string shop, string code, string buyer, DateTime created)
        {
            // Creates the shop folder if it is missing, so the first order file of a new shop can
            // be written.
            Directory.CreateDirectory(Path.Combine(AlibabaDir, shop));
            // Writes the order file as `<code>.json`, with 2 units at 12.75 and a total of 25.50;
            // the import test reads these values back from the imported order.
            File.WriteAllText(Path.Combine(AlibabaDir, shop, code + ".json"), JsonConvert.SerializeObject(new
            {
                orderCode = code,
                buyerloginid = buyer,
                createTime = created.ToString("yyyy-MM-ddTHH:mm:ss"),
                buyerName = "John Smith",
                currency = "USD",
                totalAmount = 25.50m,
                address = new { country = "US", state = "CA", city = "Los Angeles", address1 = "1 Main St", address2 = "Apt 2", postCode = "90001", phone = "3105550100" },
                products = new[] { new { sku = "A-" + code, name = "Lamp", quantity = 2, price = 12.75m } }
            }));
        }

        /// <summary>
        /// Returns true as soon as `done` holds, or false after 60 seconds; it checks every 500 ms,
        /// so a job that never finishes costs about 120 polls before the assert fails.
        /// </summary>
        private static bool WaitFor(Func<bool> done)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (!done())
            {
                if (watch.Elapsed > TimeSpan.FromSeconds(60))
                    return false;
                Thread.Sleep(500);
            }
            return true;
        }

        [Fact]
        public void GetFedexFee2_RatesTheOrderAndKeepsTheFee()
        {
            HttpClient client = Site.Login();
            int orderId = NewOrder("FF" + Site.NewId(), "73301");

            // Goods is 2 lb billed as 4 lb by box size, so SMART_POST gives 3.50 + 0.60 × 4 =
            // 5.90.
            JToken fee = Site.Call(client, "DD_OrderServiceNew", "GetFedexFee2", new { omd = Receiver(orderId), glist = Goods, PostId = 228, PostType = "SMART_POST" });

            Assert.Equal("5.90", (string)fee);
            // The fee is kept in Fee6 of both order tables, and the answer is returned as the
            // string "5.90".
            Assert.Equal(5.90m, Fee("Fee6", "DT_OrderInfo", orderId));
            Assert.Equal(5.90m, Fee("Fee6", "DT_OrderInfoNew", orderId));
            // A line with zero weight makes the call return a fixed message that begins with the
            // goods name, instead of a fee.
            object[] noWeight = { new { GoodsName = "Lamp", Weight = 0m, GoodsNum = 2, Length2 = 10m, Width2 = 8m, Height2 = 6m } };
            Assert.Equal("Lamp重量没填，无法计算", (string)Site.Call(client, "DD_OrderServiceNew", "GetFedexFee2", new { omd = Receiver(orderId), glist = noWeight, PostId = 228, PostType = "SMART_POST" }));
        }

        [Fact]
        public void GetFedexFeeNo_WritesTheThreeServicesOfBothPosts()
        {
            HttpClient client = Site.Login();
            int orderId = NewOrder("FN" + Site.NewId(), "73301");

            // Rates from the stored goods rather than a posted list: one 16 oz line in its own
            // 12x10x8 box.
            JToken answer = Site.Call(client, "DD_OrderServiceNew", "GetFedexFeeNo", new { list = new[] { new { OrderId = orderId } } });

            // 1 lb in a 12x10x8 box: 960/139 = 6.91 dim lb, billable 7 lb
            Assert.Equal("重新计算成功", (string)answer);
            // At 7 billable lb, SMART_POST gives 3.50 + 4.20 = 7.70, FEDEX_GROUND 6.00 + 5.95 =
            // 11.95 and GROUND_HOME_DELIVERY 6.50 + 6.30 = 12.80; Fee6–8 and Fee11–13 hold the
            // same three values.
            DataRow row = Site.Sql("select Fee6,Fee7,Fee8,Fee11,Fee12,Fee13 from DT_OrderInfo where OrderId=@p0", orderId).Rows[0];
            Assert.Equal(new[] { 7.70m, 11.95m, 12.80m, 7.70m, 11.95m, 12.80m }, row.ItemArray.Select(Convert.ToDecimal).ToArray());
            Assert.Equal(12.80m, Fee("Fee13", "DT_OrderInfoNew", orderId));

            // an order whose first line has no box size is skipped, whatever its later lines hold
            string code = "FN" + Site.NewId();
            int partial = NewOrder(code, "73301");
            // Clearing Long2 on the first line's goods leaves it with no box size; the second
            // line, added next, has a full box.
            Site.Sql("update HW_GoodsInfo set Long2=null where GoodsCode=@p0", code);
            Site.Sql(@"declare @GoodsId int, @DetailId int
insert into HW_GoodsInfo(CompanyId,GoodsCode,GoodsName,Weight2,Long2,Width2,Height2) values(1,@p1,@p1,16,12,10,8)
set @GoodsId=SCOPE_IDENTITY()
insert into HW_GoodsDetail(GoodsId,TypeCode,TypeDesc,SKU1) values(@GoodsId,'B','B',@p1)
set @DetailId=SCOPE_IDENTITY()
insert into DT_OrderGoods(OrderId,DetailId,GoodsNum,GoodsSKU,GoodsName,MoneyCode) values(@p0,@DetailId,1,@p1,@p1,'USD')", partial, code + "B");
            Site.Call(client, "DD_OrderServiceNew", "GetFedexFeeNo", new { list = new[] { new { OrderId = partial } } });
            // Fee6 stays NULL, so no fee was written for the skipped order.
            Assert.Equal(DBNull.Value, Site.Scalar("select Fee6 from DT_OrderInfo where OrderId=@p0", partial));
        }

        [Fact]
        public void GetUPSFee_WritesUpsFeeROrTheErrorLog()
        {
            HttpClient client = Site.Login();
            int orderId = NewOrder("UF" + Site.NewId(), "73301");

            // UPS 03 on 4 billable lb gives 6.20 + 0.88 × 4 = 9.72, returned as "9.72&" followed
            // by the log text.
            string answer = (string)Site.Call(client, "DD_OrderServiceNew", "GetUPSFee", new { omd = Receiver(orderId), glist = Goods, PostId = 241, PostType = "03" });

            Assert.StartsWith("9.72&", answer);
            DataRow row = Site.Sql("select UpsFeeR,UpsFeelog from DT_OrderInfo where OrderId=@p0", orderId).Rows[0];
            Assert.Equal(9.72m, Convert.ToDecimal(row["UpsFeeR"]));
            // The log column holds the answer after its first five characters, "9.72&".
            Assert.Equal(answer.Substring(5), row["UpsFeelog"]);

            // An unknown service code makes the call return the error text instead of a fee.
            string error = (string)Site.Call(client, "DD_OrderServiceNew", "GetUPSFee", new { omd = Receiver(orderId), glist = Goods, PostId = 241, PostType = "99" });

            Assert.Equal("ErrorMessage:Invalid service code: 99", error);
            // The error overwrites UpsFeelog while UpsFeeR keeps the 9.72 from the earlier call.
            Assert.Equal(error, Site.Scalar("select UpsFeelog from DT_OrderInfo where OrderId=@p0", orderId));
            Assert.Equal(9.72m, Fee("UpsFeeR", "DT_OrderInfo", orderId));
        }

        [Fact]
        public void GetOrderPostCodeOne_GetsATrackCodePerOrderFromFedexAndUps()
        {
            HttpClient client = Site.Login();
            int first = NewOrder("PC" + Site.NewId(), "73301");
            int second = NewOrder("PC" + Site.NewId(), "73302");
            // Order ids are sent as a comma list with a trailing comma, as the pages send them.
            string ids = first + "," + second + ",";
            Func<string, int, int, string> post = (orderIds, postId, companyId) => (string)Site.Call(client, "DD_OrderServiceNew", "GetOrderPostCodeOne",
                new { OrderIds = orderIds, PostId = postId, CompanyId = companyId, SKU = "", Num = 0, IsSpare = 0, weight = (decimal?)null, cd = (decimal?)null, kd = (decimal?)null, gd = (decimal?)null, IsQS = 0 });

            // The same two orders are posted once to 228 and once to 241, so each (order, post)
            // pair must end with exactly one track code.
            foreach (int postId in new[] { 228, 241 })
            {
                string answer = post(ids, postId, 0);

                Assert.Equal("", answer);
                foreach (int orderId in new[] { first, second })
                {
                    DataTable codes = Site.Sql("select TrackCode from DT_TrackCodeApply where OrderId=@p0 and PostId=@p1", orderId, postId);
                    Assert.Single(codes.Rows);
                    // Codes from 228 start with "96" and codes from 241 start with "1Z".
                    Assert.StartsWith(postId == 228 ? "96" : "1Z", (string)codes.Rows[0]["TrackCode"]);
                }
            }

            string code = "PC" + Site.NewId();
            // An order with an empty post code is refused: the answer is its order code followed
            // by a fixed message, and no track code row is written.
            int noPostCode = NewOrder(code, "");
            Assert.Equal(code + "收件人邮编没填", post(noPostCode + ",", 241, 0));
            Assert.Equal(0, Convert.ToInt32(Site.Scalar("select count(0) from DT_TrackCodeApply where OrderId=@p0", noPostCode)));

            // the carrier account is the user's company's, whatever CompanyId the page sends
            int other = Convert.ToInt32(Site.Scalar("insert into JC_Company (CompanyName, SimpleName, State) values ('Other', 'Other', 1) select SCOPE_IDENTITY()"));
            // Gives the other company its own 228 account, so that sending its CompanyId could
            // change the account used.
            Site.Sql("insert into JC_ExpressPost(ExpressID, CompanyId, Name, IsUse, customercode) values (228, @p0, N'Fedex SmartPost', 1, N'SMART_POST')", other);
            int third = NewOrder("PC" + Site.NewId(), "73303");
            Assert.Equal("", post(third + ",", 228, other));
            Assert.StartsWith("96", (string)Site.Scalar("select TrackCode from DT_TrackCodeApply where OrderId=@p0", third));
        }

        [Fact]
        public void SaveLY_Content_SendsTheReplyToTheOrdersBuyer()
        {
            HttpClient client = Site.Login();
            string shop = "LY Shop " + Site.NewId();
            // Auto read is off (0), so the background sync does not import this shop's file during
            // the test.
            int shopId = NewShop(shop, 0);
            string code = Site.NewId().ToString();
            WriteAlibabaOrder(shop, code, "buyer-" + code, DateTime.Today);
            try
            {
                Site.Call(client, "DD_OrderServiceNew", "SaveLY_Content", new { list = new[] { new { ShopId = shopId, OrderCode = code, BackContent = "Shipped today" } } });

                // The reply is appended as one JSON line to `<code>.messages.jsonl` beside the
                // order file; it carries the buyer login id taken from that order file.
                string[] lines = File.ReadAllLines(Path.Combine(AlibabaDir, shop, code + ".messages.jsonl"));
                JObject message = JObject.Parse(Assert.Single(lines));
                Assert.Equal("buyer-" + code, (string)message["buyerId"]);
                Assert.Equal("Shipped today", (string)message["content"]);
                Assert.Equal(code, (string)message["orderCode"]);
                // The reply is also kept once in LY_Content for the shop and order code.
                Assert.Equal(1, Convert.ToInt32(Site.Scalar("select count(0) from LY_Content where ShopId=@p0 and OrderCode=@p1", shopId, code)));

                // the platform's refusal reaches the user, and no reply is logged as sent
                string missing = Site.NewId().ToString();
                // The refusal comes back as an exception whose message contains the platform's
                // text.
                Assert.Contains("order not found: " + missing, Assert.Throws<InvalidOperationException>(() => Site.Call(client, "DD_OrderServiceNew", "SaveLY_Content",
                    new { list = new[] { new { ShopId = shopId, OrderCode = missing, BackContent = "Shipped today" } } })).Message);
                // No order log entry is written for the missing order code with the fixed reply
                // suffix.
                Assert.Equal(0, Convert.ToInt32(Site.Scalar("select count(0) from DT_OrderLog where Content=@p0", missing + "留言")));
            }
            finally
            {
                // Deletes the shop folder with its order and message files even when an assert
                // fails.
                Directory.Delete(Path.Combine(AlibabaDir, shop), true);
            }
        }

        [Fact]
        public void ImportApiAll_ImportsTheShopsNewOrdersOnce()
        {
            HttpClient client = Site.Login();
            string shop = "Import Shop " + Site.NewId();
            // Auto read is on (1), so the sync picks up this shop's order file.
            int shopId = NewShop(shop, 1);
            string code = Site.NewId().ToString();
            Site.NewId(); // the imported order takes the next identity, which may be the next id
            WriteAlibabaOrder(shop, code, "buyer-" + code, DateTime.Today.AddHours(9));
            // The sync is running while a JC_SyncLock row of type OrderSync exists; no row means
            // it has finished.
            Func<bool> unlocked = () => Convert.ToInt32(Site.Scalar("select count(0) from JC_SyncLock where LockType='OrderSync'")) == 0;
            object query = new
            {
                IsYJ = 0, MName = "", groupName = "", StoreId = 0, DeptId = 0, PlatType = 0, ShopId = shopId, DateType = 0, SDate = (DateTime?)null, EDate = (DateTime?)null,
                TjType = 1, Name = code, PrintState = -1, MateState = -1, MoneyState = -1, OutDays = 0, State = -1, IsSku = -1, IsError = 0, IsE = -1, IsDetail = 0,
                HBOrder = 0, IsSD = 0, SaleState = 0, IsBuy = -1, WLId = 0, PostId = 0, IsDH = -1, SFLY = 0, yfcy = 0, storeyc = 0, PageIndex = 1, PageSize = 20, Sort = ""
            };
            try
            {
                // Waits for any earlier sync to finish first, so this call starts its own run and
                // gets the fixed start message.
                Assert.True(WaitFor(unlocked));
                Assert.Equal("已经开始同步订单，请耐心等待一会儿再刷新订单查询", (string)Site.Call(client, "DD_OrderServiceNew", "ImportApiAll", new { }));

                JToken list = null;
                // `list` is assigned inside the poll, so after the wait it holds the response that
                // had exactly one row.
                Assert.True(WaitFor(() => (int)(list = Site.Call(client, "DD_OrderServiceNew", "GetListOrderForTM22", query))["RowCount"] == 1));
                JToken order = list["DataSource"][0];
                Assert.Equal(code, (string)order["PlatOrderCode"]);
                Assert.Equal("John Smith", (string)order["RevName"]);
                Assert.Equal("90001", (string)order["RevPostCode"]);
                Assert.Equal(25.50m, (decimal)order["TotalPrice"]);
                DataRow goods = Site.Sql("select DetailId,GoodsSKU,GoodsNum,GoodsPrice from DT_OrderGoods where OrderId=@p0", (int)order["OrderId"]).Rows[0];
                // The imported line has DetailId 0, since no goods detail with SKU "A-" + code was
                // created here.
                Assert.Equal(0, Convert.ToInt32(goods["DetailId"]));
                Assert.Equal("A-" + code, goods["GoodsSKU"]);
                Assert.Equal(2, Convert.ToInt32(goods["GoodsNum"]));
                Assert.Equal(12.75m, Convert.ToDecimal(goods["GoodsPrice"]));

                // Imports a second time once the first run is unlocked, then waits for that run;
                // the shop's order must still appear only once in each order table.
                Assert.True(WaitFor(unlocked));
                Site.Call(client, "DD_OrderServiceNew", "ImportApiAll", new { });
                Assert.True(WaitFor(unlocked));
                Assert.Equal(1, Convert.ToInt32(Site.Scalar("select count(0) from DT_OrderInfo where PlatOrderCode=@p0", code)));
                Assert.Equal(1, Convert.ToInt32(Site.Scalar("select count(0) from DT_OrderInfoNew where PlatOrderCode=@p0", code)));
            }
            finally
            {
                // Clears the auto read flag set by `NewShop(shop, 1)` before the folder is
                // deleted.
                Site.Sql("update JC_Shop set IsAutoReadData=0 where ShopId=@p0", shopId);
                Directory.Delete(Path.Combine(AlibabaDir, shop), true);
            }
        }
    }
}
