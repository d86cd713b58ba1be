/*
 * Database jobs for the trade site, built around rows in JC_SyncLock that act as named locks.
 * SyncLock3 reports whether a "StockMate" row exists. SyncLockAll inserts an "OrderSync" row and
 * starts a background thread running SyncAllShops. SyncAllShops imports the orders of each
 * auto-reading shop through ImportApiOrders and deletes the row in its finally block. The
 * remaining methods send a user message, read a sender address and store a reply. Each database
 * method builds its own Database from DatabaseFactory.
 */
using System;
using System.Data;
using System.Data.Common;
using NetLibrary.Data;

namespace TradeData
{
    /// <summary>
    /// 基础服务
    /// </summary>
    public class BaseService
    {
        /// <summary>
        /// 没有库存匹配锁时返回true
        /// </summary>
        public static bool SyncLock3()
        {
            // ExecuteScalar yields the count. A null result would also convert to 0 and so read as
            // no lock.
            string strSql = @"select count(0) from JC_SyncLock where LockType=@LockType";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@LockType", DbType.String, "StockMate");
            return Convert.ToInt32(database.ExecuteScalar(dc)) == 0;
        }

        public static void SendOpenMess(int UserId, string Content, string Url)
        {
            // Builds a message for user type "p", marked unread and dated now, and passes it to
            // ERPOMS.DataNew.SaveOpenMess.
            ERPOMS.JC_OpenMess mess = new ERPOMS.JC_OpenMess();
            mess.UserId = UserId;
            mess.UserType = "p";
            mess.Content = Content;
            mess.Url = Url;
            mess.IsRead = 0;
            mess.OpenDate = DateTime.Now;
            ERPOMS.DataNew.SaveOpenMess(mess);
        }

        /// <summary>
        /// 订单同步: takes the order-sync lock (nothing happens while another sync holds it) and, in the background,
        /// imports the orders of every shop that reads its data automatically, then releases the lock
        /// </summary>
        public static void SyncLockAll(int UserId, string Name, DateTime SDate, DateTime EDate)
        {
            // One round trip both checks and takes the lock. It selects 0 when an OrderSync row
            // already exists, and 1 after inserting a new row that records UserId, Name and the
            // time. Only a 1 goes on to start a sync.
            string strSql = @"
if(select count(0) from JC_SyncLock where LockType=@LockType)>0
begin
select 0
end
else
begin
insert into JC_SyncLock(LockType,UserId,Name,InDate) values(@LockType,@UserId,@Name,getdate())
select 1
end";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@LockType", DbType.String, "OrderSync");
            database.AddInParameter(dc, "@UserId", DbType.Int32, UserId);
            database.AddInParameter(dc, "@Name", DbType.String, Name);
            // On 0 the method returns without syncing. The void return gives the caller no sign of
            // this.
            if (Convert.ToInt32(database.ExecuteScalar(dc)) == 0)
                return;
            // The import runs on its own thread, so SyncLockAll returns at once. The lock row is
            // removed by SyncAllShops, not here.
            System.Threading.Thread thread = new System.Threading.Thread(() => SyncAllShops(UserId, SDate, EDate));
            thread.IsBackground = true;
            thread.Start();
        }

        /// <summary>
        /// 同步所有店铺订单, then releases the order-sync lock; a shop's failure is written to the order log
        /// </summary>
        private static void SyncAllShops(int UserId, DateTime SDate, DateTime EDate)
        {
            try
            {
                // Only shops with IsAutoReadData=1 and a non-empty Appkey and AccessToken are
                // read. isnull turns NULL into '', so both NULL and empty strings are excluded.
                string strSql = @"select ShopId,ShopName,PlatType,CompanyId,Appkey,DeveKey,RefreshToken,AccessToken,RefreshTokenSaveTime,AccessTokenUpdateTime from JC_Shop
where IsAutoReadData=1 and isnull(Appkey,'')<>'' and isnull(AccessToken,'')<>''";

                Database database = DatabaseFactory.CreateDatabase();
                DbCommand dc = database.GetSqlStringCommand(strSql);
                foreach (DataRow shop in database.ExecuteDataTable(dc).Rows)
                {
                    string errmsg = "";
                    // Errors are caught shop by shop, so one failing shop does not stop the rest.
                    // errmsg holds either the message the API set through ref or the exception
                    // text. A non-empty errmsg is logged under the shop name with OrderId 0.
                    try
                    {
                        ImportApiOrders(shop, SDate, EDate, ref errmsg);
                    }
                    catch (Exception ex)
                    {
                        errmsg = ex.Message;
                    }
                    if (errmsg != "")
                        TradeManage.Pages.SaveLog(UserId, "同步订单", shop["ShopName"] + ":" + errmsg, 0);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // The finally block deletes the OrderSync row whether the loop finished or threw,
                // so a later SyncLockAll can take the lock again.
                string strSql = "delete from JC_SyncLock where LockType=@LockType";

                Database database = DatabaseFactory.CreateDatabase();
                DbCommand dc = database.GetSqlStringCommand(strSql);
                database.AddInParameter(dc, "@LockType", DbType.String, "OrderSync");
                database.ExecuteNonQuery(dc);
            }
        }

        /// <summary>
        /// 导入店铺订单: the orders the platform lists between the dates that DT_OrderInfo does not hold yet, goods unallocated
        /// </summary>
        private static void ImportApiOrders(DataRow shop, DateTime SDate, DateTime EDate, ref string errmsg)
        {
            // Copies the shop's keys, tokens and shop name into the API client. DBNull token times
            // become null through "as DateTime?".
            NetLibrary.OnlineTrade.AlibabaApi api = new NetLibrary.OnlineTrade.AlibabaApi();
            api.Appkey = Convert.ToString(shop["Appkey"]);
            api.DeveKey = Convert.ToString(shop["DeveKey"]);
            api.RefreshToken = Convert.ToString(shop["RefreshToken"]);
            api.AccessToken = Convert.ToString(shop["AccessToken"]);
            api.GroupName = Convert.ToString(shop["ShopName"]);
            api.RefreshTokenSaveTime = shop["RefreshTokenSaveTime"] as DateTime?;
            api.AccessTokenUpdateTime = shop["AccessTokenUpdateTime"] as DateTime?;
            // A null list ends this shop's import. errmsg keeps whatever GetOrderList set, for
            // SyncAllShops to log.
            System.Collections.Generic.List<string> list = api.GetOrderList(SDate, EDate, ref errmsg);
            if (list == null)
                return;
            foreach (string orderstr in list)
            {
                // Any exception while parsing or reading an order ends this shop's remaining
                // orders. SyncAllShops catches it and logs it for the shop.
                Newtonsoft.Json.Linq.JObject order = Newtonsoft.Json.Linq.JObject.Parse(orderstr);
                Newtonsoft.Json.Linq.JToken addr = order["address"];
                Newtonsoft.Json.Linq.JArray products = (Newtonsoft.Json.Linq.JArray)order["products"];
                // The batch inserts only when DT_OrderInfo has no row with this PlatOrderCode, so
                // running the same date range again skips orders already imported. It keeps the
                // raw JSON in API_OrderInfo, creates the order with State 1 and MateState 0, and
                // reads the new id into @OrderId with SCOPE_IDENTITY. It then copies the order and
                // address rows into the New tables.
                string strSql = @"
if(select count(0) from DT_OrderInfo where PlatOrderCode=@PlatOrderCode)=0
begin
insert into API_OrderInfo(ShopId,OrderCode,OrderJson,InDate) values(@ShopId,@PlatOrderCode,@OrderJson,getdate())
insert into DT_OrderInfo(CompanyId,ShopId,PlatId,PlatOrderCode,OrderCode,OrderDate,InDate,State,PostState,MateState,PrintState,MoneyState,GoodsNum,TotalPrice,MoneyCode)
values(@CompanyId,@ShopId,@PlatId,@PlatOrderCode,@PlatOrderCode,@OrderDate,getdate(),1,0,0,0,1,@GoodsNum,@TotalPrice,@MoneyCode)
set @OrderId=SCOPE_IDENTITY()
insert into DT_OrderInfoNew(OrderId,CompanyId,ShopId,PlatId,PlatOrderCode,OrderCode,OrderDate,InDate,State,PostState,MateState,PrintState,MoneyState,GoodsNum,TotalPrice,MoneyCode)
select OrderId,CompanyId,ShopId,PlatId,PlatOrderCode,OrderCode,OrderDate,InDate,State,PostState,MateState,PrintState,MoneyState,GoodsNum,TotalPrice,MoneyCode from DT_OrderInfo where OrderId=@OrderId
insert into DT_OrderXXInfo(OrderId,RevName,RevAddr,RevCity,RevProvince,RevCountry,CountryCode,RevPostCode,RevPhone)
values(@OrderId,@RevName,@RevAddr,@RevCity,@RevProvince,@RevCountry,@RevCountry,@RevPostCode,@RevPhone)
insert into DT_OrderXXInfoNew(OrderId,RevName,RevAddr,RevCity,RevProvince,RevCountry,CountryCode,RevPostCode,RevPhone)
select OrderId,RevName,RevAddr,RevCity,RevProvince,RevCountry,CountryCode,RevPostCode,RevPhone from DT_OrderXXInfo where OrderId=@OrderId
";
                // One goods insert per product is appended inside the same begin block, each with
                // indexed parameters. Two products use @GoodsNum0, @GoodsSKU0 and so on, then
                // @GoodsNum1 and so on. Every line gets DetailId 0.
                for (int i = 0; i < products.Count; i++)
                {
                    strSql += "insert into DT_OrderGoods(OrderId,DetailId,GoodsNum,GoodsPrice,MoneyCode,GoodsSKU,GoodsName) values(@OrderId,0,@GoodsNum" + i + ",@GoodsPrice" + i + ",@MoneyCode,@GoodsSKU" + i + ",@GoodsName" + i + ")\r\n";
                }
                strSql += "end";

                Database database = DatabaseFactory.CreateDatabase();
                DbCommand dc = database.GetSqlStringCommand(strSql);
                int goodsnum = 0;
                // goodsnum adds up the product quantities for the order row, so quantities 2 and 3
                // store GoodsNum 5. A missing price casts to null and is sent as NULL.
                for (int i = 0; i < products.Count; i++)
                {
                    database.AddInParameter(dc, "@GoodsNum" + i, DbType.Int32, (int)products[i]["quantity"]);
                    database.AddInParameter(dc, "@GoodsPrice" + i, DbType.Decimal, (decimal?)products[i]["price"]);
                    database.AddInParameter(dc, "@GoodsSKU" + i, DbType.String, (string)products[i]["sku"]);
                    database.AddInParameter(dc, "@GoodsName" + i, DbType.String, (string)products[i]["name"]);
                    goodsnum += (int)products[i]["quantity"];
                }
                // @OrderId is bound as 0 only so the batch has the variable. The set from
                // SCOPE_IDENTITY overwrites it before the address and goods inserts use it.
                database.AddInParameter(dc, "@OrderId", DbType.Int32, 0);
                database.AddInParameter(dc, "@CompanyId", DbType.Int32, shop["CompanyId"]);
                database.AddInParameter(dc, "@ShopId", DbType.Int32, shop["ShopId"]);
                database.AddInParameter(dc, "@PlatId", DbType.Int32, shop["PlatType"]);
                database.AddInParameter(dc, "@PlatOrderCode", DbType.String, (string)order["orderCode"]);
                database.AddInParameter(dc, "@OrderJson", DbType.String, orderstr);
                // A missing createTime, totalAmount or address field casts to null and is stored
                // as NULL.
                database.AddInParameter(dc, "@OrderDate", DbType.DateTime, (DateTime?)order["createTime"]);
                database.AddInParameter(dc, "@GoodsNum", DbType.Int32, goodsnum);
                database.AddInParameter(dc, "@TotalPrice", DbType.Decimal, (decimal?)order["totalAmount"]);
                database.AddInParameter(dc, "@MoneyCode", DbType.String, (string)order["currency"]);
                database.AddInParameter(dc, "@RevName", DbType.String, (string)order["buyerName"]);
                // address1 and address2 are joined with a space and trimmed, so when address2 is
                // missing only address1 remains.
                database.AddInParameter(dc, "@RevAddr", DbType.String, ((string)addr["address1"] + " " + (string)addr["address2"]).Trim());
                database.AddInParameter(dc, "@RevCity", DbType.String, (string)addr["city"]);
                database.AddInParameter(dc, "@RevProvince", DbType.String, (string)addr["state"]);
                database.AddInParameter(dc, "@RevCountry", DbType.String, (string)addr["country"]);
                database.AddInParameter(dc, "@RevPostCode", DbType.String, (string)addr["postCode"]);
                database.AddInParameter(dc, "@RevPhone", DbType.String, (string)addr["phone"]);
                database.ExecuteNonQuery(dc);
            }
        }

        /// <summary>
        /// 取得发件地址
        /// </summary>
        public TradeModel.JC_PostAddress GetAddressModel2(int PostId)
        {
            TradeModel.JC_PostAddress model = null;
            // top 1 returns a single row even if several addresses share PostId, and the database
            // picks which one.
            string strSql = @"select top 1 Id,PostId,SendName,SendEnglishName,EnglishAddress,city,provincecode,countycode,PostCode,Phone from JC_PostAddress where PostId=@PostId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@PostId", DbType.Int32, PostId);
            DataTable dt = database.ExecuteDataTable(dc);
            // Returns null when PostId has no address row. Otherwise the columns fill
            // JC_PostAddress properties by name, ignoring case.
            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<TradeModel.JC_PostAddress>(dt.Rows[0]);
            return model;
        }

        /// <summary>
        /// 保存留言回复
        /// </summary>
        public void SaveLY_Content(TradeModel.LY_Content model)
        {
            // InDate is taken from the model rather than from getdate().
            string strSql = @"INSERT INTO [LY_Content]([ShopId],[OrderCode],[BackContent],[InUserId],[InDate])values(@ShopId,@OrderCode,@BackContent,@InUserId,@InDate)";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@ShopId", DbType.Int32, model.ShopId);
            database.AddInParameter(dc, "@OrderCode", DbType.String, model.OrderCode);
            database.AddInParameter(dc, "@BackContent", DbType.String, model.BackContent);
            database.AddInParameter(dc, "@InUserId", DbType.Int32, model.InUserId);
            database.AddInParameter(dc, "@InDate", DbType.DateTime, model.InDate);
            database.ExecuteNonQuery(dc);
        }
    }
}
