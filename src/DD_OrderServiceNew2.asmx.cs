/*
 * Serves session-bound web methods for order tracking: a paged order search, order and
 * goods-allocation edits, fee and carrier rate queries, tracking-code and label handling, and a
 * few batch actions. The search turns dozens of flag parameters into conditions on a
 * RefParameterCollection and runs one paged query. It then enriches the returned rows with batch
 * lookups keyed by a comma list of order ids. Every web method except HelloWorld starts with
 * PagesNew.Login(Session) before reading CompanyId, UserId or Name from the session. Methods that
 * change goods allocation check TradeData.BaseService.SyncLock3 and DataNew.IsOrderState before
 * writing, then log through SaveLog and send JC_OpenMess notices. Carrier calls copy credentials
 * from a JC_ExpressPost row into static properties of the rate or ship class before calling it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Services;
using NetLibrary.Data;
using TradeManageNew;
using TradeModel;


namespace ERPOMS
{
    /// <summary>
    /// DD_OrderServiceNew 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class DD_OrderServiceNew : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns a constant string and, unlike the other web methods here, does not call
        /// PagesNew.Login, so it answers without a logged-in session.
        /// </summary>
        [WebMethod]
        public string HelloWorld()
        {
            return "Hello World";
        }

        #region 获取订单数据
        /// <summary>
        /// 跟踪管理订单查询
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<DT_OrderListNew>> GetListOrderForTM22(int IsYJ, string MName, string groupName, int StoreId, int DeptId, int PlatType, int ShopId, int DateType, DateTime? SDate, DateTime? EDate, int TjType, string Name, int PrintState, int MateState, int MoneyState, int OutDays, int State,
            int IsSku, int IsError, int IsE, int IsDetail, int HBOrder, int IsSD, int SaleState, int IsBuy, int WLId, int PostId, int IsDH, int SFLY, int yfcy, int storeyc, int PageIndex, int PageSize, string Sort)
        {
            // Builds a filter list from the search flags and runs one paged query. It then
            // enriches the returned rows in several passes: carrier name and store letter, and
            // error text. When IsDetail is 1 it also adds goods lines, ad spend, ranking markup,
            // the UPS fee choice, tracking codes and profit. Login must run before the session
            // reads below, because CompanyId scopes the whole search.
            PagesNew.Login(Session);
            // Convert.ToInt32 turns a missing session value into 0, and the company filter below
            // then uses that 0 as is.
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // The calls below pass column, operator, value and DbType. To express OR groups they
            // also put a leading '(' in the column name and pass the extra "or" and ")" arguments.
            RefParameterCollection pc = new RefParameterCollection();
            // storeyc 1 narrows the search to the order ids that GetListStoreYC returns for today.
            // The "0," seed keeps the IN list from being empty, so with no hits the list is just
            // "0".
            if (storeyc == 1)
            {
                //获取提前5天要出库的
                List<DT_Order> tomorlist = DataNew.GetListStoreYC(DateTime.Today);
                string tmpinstr = "0,";
                if (tomorlist != null)
                {
                    foreach (DT_Order md in tomorlist)
                    {
                        tmpinstr += md.OrderId + ",";
                    }
                }
                pc.Add("a.OrderId", "in", tmpinstr.TrimEnd(','), DbType.String);

            }
            // IsYJ 1 pins PlatId to 2 and requires Fee6, Fee7 and Fee8 to be null or zero. A later
            // PlatType filter is added alongside this one rather than replacing it.
            if (IsYJ == 1)
            {
                pc.Add("a.PlatId", "=", 2, DbType.Int32);
                pc.Add("isnull(a.Fee6,0)", "=", 0, DbType.Int32);
                pc.Add("isnull(a.Fee7,0)", "=", 0, DbType.Int32);
                pc.Add("isnull(a.Fee8,0)", "=", 0, DbType.Int32);

            }
            if (StoreId > 0)
            {
                pc.Add("a.StoreId", "=", StoreId, DbType.Int32);
            }
            // IsBuy 1 keeps orders that have a BuyDate and 0 keeps those without one. Any other
            // value leaves BuyDate unfiltered.
            if (IsBuy == 1)
            {
                pc.Add("a.BuyDate", "is not", null, DbType.String);
            }
            else if (IsBuy == 0)
            {
                pc.Add("a.BuyDate", "is", null, DbType.String);
            }
            // The company filter is added on every call, whatever the other flags are, which
            // scopes the search to the session's company.
            pc.Add("a.CompanyId", "=", CompanyId, DbType.Int32);
            // yfcy 1 restricts the search to WLSS = 1; any other value adds nothing.
            if (yfcy == 1)
                pc.Add("a.WLSS", "=", 1, DbType.Int32);

            // For SaleState, WLId, PostId, DeptId, PlatType and ShopId, zero or a negative value
            // means no filter. DeptId is the only one of these that targets alias c rather than a.
            if (SaleState > 0)
            {
                pc.Add("a.SaleState", "=", SaleState, DbType.Int32);
            }
            if (WLId > 0)
            {
                pc.Add("a.LogisticsId", "=", WLId, DbType.Int32);
            }
            if (PostId > 0)
            {
                pc.Add("a.Post", "=", PostId, DbType.Int32);
            }

            if (DeptId > 0)
            {
                pc.Add("c.DeptId", "=", DeptId, DbType.Int32);
            }
            if (PlatType > 0)
            {
                pc.Add("a.PlatId", "=", PlatType, DbType.Int32);
            }
            if (ShopId > 0)
            {
                pc.Add("a.ShopId", "=", ShopId, DbType.Int32);
            }

            // DateType 1 to 5 chooses which column SDate and EDate bound: OrderDate, InDate,
            // PrintDate, PostDate or OrderOutDate. SDate is inclusive. EDate becomes an exclusive
            // bound at the start of the next day, so an EDate of day D keeps every time on D. Any
            // other DateType ignores both dates.
            if (DateType == 1)
            {
                if (SDate.HasValue)
                {
                    pc.Add("a.OrderDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate.HasValue)
                {
                    pc.Add("a.OrderDate", "<", EDate.Value.AddDays(1), DbType.DateTime);

                }
            }
            else if (DateType == 2)
            {
                if (SDate.HasValue)
                {
                    pc.Add("a.InDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate.HasValue)
                {
                    pc.Add("a.InDate", "<", EDate.Value.AddDays(1), DbType.DateTime);

                }
            }
            else if (DateType == 3)
            {
                if (SDate.HasValue)
                {
                    pc.Add("a.PrintDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate.HasValue)
                {
                    pc.Add("a.PrintDate", "<", EDate.Value.AddDays(1), DbType.DateTime);

                }
            }
            else if (DateType == 4)
            {
                if (SDate.HasValue)
                {
                    pc.Add("a.PostDate", ">=", SDate, DbType.DateTime);

                }
                if (EDate.HasValue)
                {
                    pc.Add("a.PostDate", "<", EDate.Value.AddDays(1), DbType.DateTime);

                }
            }
            else if (DateType == 5)
            {
                if (SDate.HasValue)
                {
                    pc.Add("a.OrderOutDate", ">=", SDate, DbType.DateTime);
                  
                }
                if (EDate.HasValue)
                {
                    pc.Add("a.OrderOutDate", "<", EDate.Value.AddDays(1), DbType.DateTime);
                  
                }
            }
            // OutDays adds a window on OrderOutDate from now to now plus OutDays days; for
            // example, 3 keeps orders due out within the next 72 hours. This stacks with any
            // DateType 5 range on the same column.
            if (OutDays > 0)
            {
                pc.Add("a.OrderOutDate", "<=", DateTime.Now.AddDays(OutDays), DbType.DateTime);
                pc.Add("a.OrderOutDate", ">=", DateTime.Now, DbType.DateTime);
            }
            // -1 is the "any" value for MateState, MoneyState and PrintState; 0 and above filter
            // for equality.
            if (MateState > -1)
            {
                pc.Add("a.MateState", "=", MateState, DbType.Int32);
            }
            if (MoneyState > -1)
            {
                pc.Add("a.MoneyState", "=", MoneyState, DbType.Int32);
            }
            if (PrintState > -1)
            {
                pc.Add("a.PrintState", "=", PrintState, DbType.Int32);
            }
            // State is a screen code mapped onto order columns. 0 and 5 mean State 1, and 5 also
            // adds MoneyState 1. 3 means State 2 and 4 means State 3. 7 means OrderState2 1 and 1
            // means PostState 1. 2 and 8 mean State below 3 with PostState 2 or 3 respectively.
            // Every other value falls to State > 0.
            if (State == 3)
            {
                pc.Add("a.State", "=", 2, DbType.Int32);
            }
            else if (State == 4)
            {
                pc.Add("a.State", "=", 3, DbType.Int32);
            }
            else if (State == 5)
            {
                pc.Add("a.State", "=", 1, DbType.Int32);
                pc.Add("a.MoneyState", "=", 1, DbType.Int32);
            }
            else if (State == 7)
            {
                pc.Add("a.OrderState2", "=", 1, DbType.Int32);
            }
            else if (State == 1)
            {
                pc.Add("a.PostState", "=", 1, DbType.Int32);
            }
            else if (State == 2)
            {
                pc.Add("a.State", "<", 3, DbType.Int32);
                pc.Add("a.PostState", "=", 2, DbType.Int32);
            }
            else if (State == 0)
            {
                pc.Add("a.State", "=", 1, DbType.Int32);
            }
            else if (State == 8)
            {
                pc.Add("a.State", "<", 3, DbType.Int32);
                pc.Add("a.PostState", "=", 3, DbType.Int32);
            }
            else
            {
                pc.Add("a.State", ">", 0, DbType.Int32);//查全部订单改索引
            }
            // HBOrder 1 keeps only rows with IsJoin = 1; other values add nothing.
            if (HBOrder == 1)
            {
                pc.Add("a.IsJoin", "=", 1, DbType.Int32);
            }
            // IsError 1 builds one grouped condition, (SendAddr > 0 or IsLeaveWord = 1), so either
            // flag qualifies the order.
            if (IsError == 1)
            {
                pc.Add("(a.SendAddr", ">", 0, DbType.Int32);
                pc.Add("a.IsLeaveWord", "=", 1, "or", ")", DbType.Int32);
            }
            // IsE has three states: 1 keeps PostState 2, 0 keeps PostState below 2, and any other
            // value adds nothing. These terms stack with the PostState terms that State 1, 2 and 8
            // add.
            if (IsE == 1)
            {
                pc.Add("a.PostState", "=", 2, DbType.Int32);
            }
            if (IsE == 0)
            {
                pc.Add("a.PostState", "<", 2, DbType.Int32);
            }
            // OrderCodes stays empty unless TjType is 10. It is handed to the query as its own
            // argument instead of going into pc.
            string OrderCodes = "";
            if (Name != "")
            {
                // Name is trimmed in place, so every keyword branch, including the SKU and ASIN
                // values taken below, sees the trimmed text.
                Name = Name.Trim();

                // TjType picks the searched columns. 1 searches the three order-code columns, 2
                // receiver name, 3 phone, 6 the four address parts and 9 the two error columns,
                // all with like. 4 (three country columns), 5 post code, 11 CustomID and 12 mail
                // use exact match. Types 7, 8 and 13 are handled after the filters are built.
                if (TjType == 1)
                {
                    pc.Add("(a.PlatOrderCode", "like", Name, DbType.String);
                    pc.Add("OrderCode", "like", Name, "or", DbType.String);
                    pc.Add("a.JoinOrderCode", "like", Name, "or",")", DbType.String);
                   
                }
                else if (TjType == 2)
                {
                    pc.Add("a.RevName", "like", Name, DbType.String);
                }
                else if (TjType == 3)
                {
                    pc.Add("a.RevPhone", "like", Name, DbType.String);
                }
                else if (TjType == 4)
                {
                    pc.Add("(a.RevCountry", "=", Name, DbType.String);
                    pc.Add("a.CountryName", "=", Name, "or", DbType.String);
                    pc.Add("a.CountryCode","=", Name, "or",")", DbType.String);
                }
                else if (TjType == 5)
                {
                    pc.Add("a.RevPostCode", "=", Name, DbType.String);
                }
                else if (TjType == 6)
                {
                    pc.Add("(a.RevAddr", "like", Name, DbType.String);
                    pc.Add("a.RevProvince", "like", Name, "or", DbType.String);
                    pc.Add("a.RevCity", "like", Name, "or", DbType.String);
                    pc.Add("a.RevArea", "like", Name, "or", ")",DbType.String);
                }

                else if (TjType == 9)
                {
                    pc.Add("(a.ErrorInfo", "like", Name, DbType.String);
                    pc.Add("a.PostError", "like", Name, "or", ")", DbType.String);
                }
                else if (TjType == 10)
                {
                    OrderCodes = Name;
                }
                else if (TjType == 11)
                {
                    pc.Add("a.CustomID","=", Name, DbType.String);
                }
                else if (TjType == 12)
                {
                    pc.Add("a.RevMail", "=", Name, DbType.String);
                }
            }
            // IsSku 0 keeps orders with no FPDate and 1 those with one; other values leave FPDate
            // unfiltered.
            if (IsSku == 0)
            {
                pc.Add("a.FPDate", "is", null, DbType.String);
            }
            else if (IsSku == 1)
            {
                pc.Add("a.FPDate", "is not", null, DbType.String);
            }
            JsonModel<List<DT_OrderListNew>> model = new JsonModel<List<DT_OrderListNew>>();
            int RowCount = 0;
            string skustring = "";
            string asinstring = "";
            // TjType 7 and 8 pass the keyword to the query as a SKU or ASIN argument rather than
            // as a pc condition.
            if (TjType == 7 && Name != "")
            {
                skustring = Name;
            }
            else if (TjType == 8 && Name != "")
            {
                asinstring = Name;
            }

            // TjType 13 switches to GetListDT_OrderInfoForUser_New, which takes SDate and the
            // keyword where the other query takes MName and the ASIN, and gets no groupName. Both
            // queries return the page rows and put the total row count in RowCount.
            if (TjType == 13 && Name != "")
            {
                model.DataSource = DataNew.GetListDT_OrderInfoForUser_New(CompanyId, SDate, skustring.Trim(), Name, OrderCodes, -1, IsDH, pc, PageIndex, PageSize, Sort, out RowCount);
            }
            else
            {
                model.DataSource = DataNew.GetListDT_OrderInfoForTM2_New(CompanyId, MName, skustring.Trim(), asinstring.Trim(), OrderCodes, -1, IsDH, pc, PageIndex, PageSize, Sort, out RowCount, groupName);
            }
            model.RowCount = RowCount;
            string orderIds = "";
             
            List<int> shoplist = new List<int>();

            DateTime? startdate = null;
            DateTime? enddate = null;
          // The express list is read once and searched per row. The carrier name therefore lands
          // in TrackInfo before the tracking codes are appended further down.
          List<JC_Express> explist = DataNew.GetExpressList();
            List<DT_OrderModelNew> mstruclist = null;
            if (model.DataSource != null)
            {
                // The first pass over the page builds the comma-terminated orderIds list used by
                // every later batch query. It also sets TrackInfo and the RevFax letter and
                // gathers shop ids for the ranking lookup.
                foreach (DT_OrderListNew md in model.DataSource)
                {
                    orderIds += md.OrderId + ",";
                    if (md.Post>0)
                    {
                       var item= explist.Find(n => n.ExpressID == md.Post);
                        if (item!=null)
                        {
                            md.TrackInfo = item.Name;
                        }
                    }
                    // RevFax holds a one-letter marker here: "E" for StoreId 11 and "W" for every
                    // other value.
                    if (md.StoreId==11)
                    {
                        md.RevFax = "E";
                    }
                    else
                        md.RevFax = "W";
                    if (md.ShopId != null)
                    {
                        shoplist.Add(md.ShopId.Value);
                    }

                }
                // startdate takes the latest OrderDate on the page and enddate the earliest; they
                // go to GetGoodsRankModelList in that order.
                if (model.DataSource != null && model.DataSource.Count > 0)
                {
                    startdate = model.DataSource.OrderByDescending(r => r.OrderDate.Value).First().OrderDate.Value;

                    enddate = model.DataSource.OrderBy(r => r.OrderDate.Value).First().OrderDate.Value;
                }
            }
            List<HW_BuyLinkNew> buylist = new List<HW_BuyLinkNew>();
            if (orderIds != "")
            {
                // Trim(',') drops the trailing comma, so "12,15," becomes "12,15" before the id
                // list goes to the batch loaders.
                mstruclist = DataNew.GetListUSMap4(orderIds.Trim(','));
                List<DT_OrderError> orderrecordlist = DataNew.GetErrorList(orderIds.Trim(','));
                buylist = DataNew.GetListMBLinkOrder(orderIds.Trim(','));
                // Each order takes ErrorInfo from the first error record with its OrderId. Orders
                // with no record keep the value the query returned.
                if (orderrecordlist != null && orderrecordlist.Count > 0)
                {
                    foreach (DT_OrderListNew md in model.DataSource)
                    {
                        var ordererrormd = orderrecordlist.Find(n => n.OrderId == md.OrderId);

                        if (ordererrormd != null)
                        {
                            md.ErrorInfo = ordererrormd.ErrorInfo;
                        }

                    }
                }
               
            }
            // Duplicates are removed so that the comma list passed to the ranking query names each
            // shop once.
            if (shoplist != null && shoplist.Count > 0)
                shoplist = shoplist.Distinct().ToList();
            List<DT_Fees> feelist = null;
            // Everything in this block runs only when IsDetail is 1, so plain searches skip the
            // goods, ranking, ad, tracking and fee loaders.
            if (IsDetail == 1 && model.DataSource != null)
            {
                if (orderIds != "")
                {
                    List<DT_OrderGoodsListNew> goodsList = DataNew.GetOrderGoodsListNew2_New(orderIds.Trim(','));
                   
                    List<DT_TrackCodeApply> trcklist = DataNew.GetTrackCodeApplyList(orderIds.Trim(','));
                    
                    feelist = DataNew.GetOrderFees(orderIds.Trim(','));
                    List<GoodsRankModel> rankList = DataNew.GetGoodsRankModelList(string.Join(",", shoplist), startdate, enddate);
                    List<HW_JZLink> jzlist = DataNew.GetListJZLinkOrder(orderIds.Trim(','));


                    // Weekly ad spend is loaded for all goods, but the last-two-day spend only for
                    // the orders on this page. Both are matched per goods line by shop id and
                    // goods id.
                    List<GoodAD_LastWeek_Spend> goodWeekAdFeeList = DataNew.GetAllGoodWeekAdSpend();
                    List<GoodAD_LastWeek_Spend> goodLast2DayAdFeeList = DataNew.GetGoodsLast2DayAdFeeListByOrders(orderIds.TrimEnd(','));
                    if (goodsList != null)
                    {
                        foreach (DT_OrderListNew md in model.DataSource)
                        {
                            // Each flag stays true only if every goods line of the order has at
                            // least GoodsNum units in that store's count. An order with no goods
                            // lines keeps both flags true.
                            bool westInStock = true;
                            bool eastInStock = true;
                            // FindAll returns an empty list rather than null, so an order without
                            // goods gets an empty GoodsList and zero totals.
                            List<DT_OrderGoodsListNew> tmplist = goodsList.FindAll(n => n.OrderId == md.OrderId);
                            decimal totalad = 0;
                            decimal bzadfee = 0;
                            if (tmplist != null)
                            {
                                md.GoodsList = tmplist;
                                foreach (DT_OrderGoodsListNew mdg in md.GoodsList)
                                {
                                    if (mdg.WestNum < mdg.GoodsNum)
                                        westInStock = false;
                                    if (mdg.EastNum < mdg.GoodsNum)
                                        eastInStock = false;
                                    // Ad spend needs both a goods id and a shop id. A line lacking
                                    // either, or with no matching spend row, gets 0.
                                    if (mdg.GoodsId != null && md.ShopId != null)
                                    {
                                        if (goodWeekAdFeeList != null)
                                        {
                                            var item = goodWeekAdFeeList.Where(r => r.shopid == md.ShopId.Value && r.goodsid == mdg.GoodsId.Value).FirstOrDefault();
                                            mdg.goodWeekAdFee = item!=null && item.spend != null ? item.spend.Value : 0;
                                        }
                                        if (goodLast2DayAdFeeList != null)
                                        {
                                            var item = goodLast2DayAdFeeList.Where(r => r.shopid == md.ShopId.Value && r.goodsid == mdg.GoodsId.Value).FirstOrDefault();
                                            mdg.last2DayAdFee =item!=null&& item.spend != null ? item.spend.Value : 0;
                                        }

                                    }
                                    else
                                    {
                                        mdg.goodWeekAdFee = 0;
                                        mdg.last2DayAdFee =0;
                                    }
                                    // totalad sums the per-line adfee. bzadfee sums GoodsNum ×
                                    // Solid2: 2 units with Solid2 0.5 give 1.0, which later adds
                                    // 30 × 1.0 = 30 to the east-side fee bounds.
                                    totalad = totalad + (mdg.adfee ?? 0);
                                    bzadfee = bzadfee + ((mdg.GoodsNum ?? 0) * (mdg.Solid2 == null ? 0 : mdg.Solid2.Value));
                                }
                                // Ranking is matched by asin against productImgUrl2, by shop, and
                                // by the calendar day of the order. A line with no match gets an
                                // empty OldTypeDesc.
                                if (rankList != null)
                                {
                                    foreach (DT_OrderGoodsListNew mmd in tmplist)
                                    {

                                        GoodsRankModel gmd = rankList.Find(n => n.asin == mmd.productImgUrl2 && n.ShopId == md.ShopId && n.OrderDate.Date == md.OrderDate.Value.Date);
                                        if (gmd != null)
                                        {
                                            string rankImg = "";
                                            // Int10 values 1, 2 and 3 choose the up, ph or down
                                            // image; other values leave no image. The gpm and spm
                                            // attributes carry the ASIN and shop id into the
                                            // markup.
                                            if (gmd.Int10 == 1)
                                                rankImg = "<img src='../image/up.jpg' width='40px' height='30px'  gpm='" + mmd.productImgUrl2 + "' spm='" + md.ShopId + "' />";
                                            if (gmd.Int10 == 2)
                                                rankImg = "<img src='../image/ph.jpg' width='40px' height='30px'  gpm='" + mmd.productImgUrl2 + "' spm='" + md.ShopId + "' />";
                                            if (gmd.Int10 == 3)
                                                rankImg = "<img src='../image/down.jpg' width='40px' height='30px' gpm='" + mmd.productImgUrl2 + "'  spm='" + md.ShopId + "' />";

                                            // Ranks below 100 are shown in red. With Int3 45 and
                                            // Int2 120 the text reads "排名：45/120" inside the font
                                            // tag, followed by the image.
                                            if (gmd.Int3 < 100)
                                                mmd.OldTypeDesc = "<font color='red' gpm=" + mmd.productImgUrl2 + " spm=" + md.ShopId + ">排名：" + gmd.Int3;
                                            else
                                                mmd.OldTypeDesc = "<font gpm=" + mmd.productImgUrl2 + " spm=" + md.ShopId + ">排名：" + gmd.Int3 + "";

                                            if (gmd.Int2 != null)
                                                mmd.OldTypeDesc += "/" + gmd.Int2;

                                            mmd.OldTypeDesc += "</font>" + rankImg;
                                        }
                                        else
                                        {
                                            mmd.OldTypeDesc = "";
                                        }

                                    }
                                }

                            }
                            // The TotalAdFee set here is replaced later by feesmd.Ad_Fee for
                            // orders whose PlatId is not 2.
                            md.TotalAdFee = totalad;
                            // UPSFee shows UpsFeeR only when it undercuts the alternatives for the
                            // side that can ship. On the west side, Commercial or Office addresses
                            // compare it with Fee6 and Fee7. A comparison against a null fee is
                            // false, which gives 0.
                            if (md.UpsFeeR != null)
                            {
                                if (md.AddressType == "Commercial" || md.AddressType == "Office")
                                {
                                    if (westInStock)
                                    {
                                        md.UPSFee = md.UpsFeeR < md.Fee6 && md.UpsFeeR < md.Fee7 ? md.UpsFeeR : 0;
                                    }
                                    // The east check runs when the west cannot ship, or when the
                                    // west already produced a positive fee. It compares UpsFeeR
                                    // with Fee11 and Fee12, each raised by 30 × bzadfee. Example:
                                    // UpsFeeR 12 passes the west check against Fee6 15 and Fee7
                                    // 14, but with Fee11 10 and bzadfee 0 the east check ends at
                                    // 0. If neither side can ship, UPSFee keeps the query's value.
                                    if (eastInStock && (!westInStock || (westInStock && md.UPSFee > 0)))
                                    {
                                        md.UPSFee = (md.UpsFeeR < (md.Fee11 + 30 * bzadfee) && md.UpsFeeR < (md.Fee12 + 30 * bzadfee)) ? md.UpsFeeR : 0;
                                    }
                                    else if (eastInStock)
                                    {
                                        md.UPSFee = 0;
                                    }
                                }
                                else
                                {
                                    // Other address types follow the same steps, with Fee8 in
                                    // place of Fee7 on the west side and Fee13 in place of Fee12
                                    // on the east side.
                                    if (westInStock)
                                    {

                                        md.UPSFee = (md.UpsFeeR < md.Fee6 && md.UpsFeeR < md.Fee8) ? md.UpsFeeR : 0;
                                    }
                                    if (eastInStock && (!westInStock || (westInStock && md.UPSFee > 0)))
                                    {
                                        md.UPSFee = (md.UpsFeeR < (md.Fee11 + 30 * bzadfee) && md.UpsFeeR < (md.Fee13 + 30 * bzadfee)) ? md.UpsFeeR : 0;
                                    }
                                    else if (eastInStock)
                                    {
                                        md.UPSFee = 0;
                                    }

                                }
                            }
                            else
                            {
                                // Without a UpsFeeR there is nothing to compare, so UPSFee is 0.
                                md.UPSFee = 0;
                            }
                           

                        }

                    }

                    // Tracking rows are matched by JoinOrderCode for joined orders and by OrderId
                    // otherwise. Each code is HTML-encoded, tagged when TrackType is 3, and
                    // followed by the weight and scan time when a weight exists. The text is
                    // appended to TrackInfo after the carrier name, and the first code becomes
                    // TrackCode.
                    if (trcklist != null)
                    {
                        foreach (DT_OrderListNew md in model.DataSource)
                        {
                            List<DT_TrackCodeApply> trackmd = new List<DT_TrackCodeApply>();
                            if (md.JoinOrderCode != null && md.JoinOrderCode != "")
                            {
                                trackmd = trcklist.FindAll(n => n.OrderCode == md.JoinOrderCode);//¸ÄC#´úÂë
                            }
                            else
                            {
                                trackmd = trcklist.FindAll(n => n.OrderId == md.OrderId);
                            }
                            if (trackmd != null && trackmd.Count > 0)
                            {
                                string tmpdesc = "";
                                string tmpfirsttrc = "";
                                foreach (DT_TrackCodeApply tmpmd in trackmd)
                                {
                                    string tmpextstr = "";
                                    if (tmpmd.TrackType == 3)
                                    {
                                        tmpextstr = "[空包裹]";
                                    }
                                    if (tmpmd.Weight != null)
                                    {
                                        string sanmin = "";
                                        if (tmpmd.ScanDate != null)
                                        {
                                            sanmin = "扫描时间：" + tmpmd.ScanDate.Value.ToString("yyyy-MM-dd HH:mm") + "<br/>";
                                        }
                                        tmpdesc = tmpdesc + HttpUtility.HtmlEncode(tmpmd.TrackCode) + tmpextstr + "<br/>重量" + tmpmd.Weight + "g" + sanmin + "<br/>";
                                    }
                                    else
                                    {
                                        tmpdesc = tmpdesc + HttpUtility.HtmlEncode(tmpmd.TrackCode) + tmpextstr + "<br/>";
                                    }
                                    if (tmpfirsttrc == "")
                                    {
                                        tmpfirsttrc = tmpmd.TrackCode;
                                    }
                                }
                                md.TrackInfo += tmpdesc;
                                md.TrackCode = tmpfirsttrc;
                            }
                        }
                    }

                    // The exchange rate is chosen per row: the fee row's moneyrate when present,
                    // else the USD rate for the order's PlatId, else the first USD rate of any
                    // platform. A rate of 0 is replaced by 6.5 before it divides the cost figures.
                    decimal usmfee = 6.5m;
                    List<JC_Money> allmoneylist = DataNew.GetMoneyList2();

                    foreach (DT_OrderListNew md in model.DataSource)
                    {
                        // A missing fee row is replaced by an empty DT_Fees, so every fee term
                        // below counts as 0 for that order.
                        DT_Fees feesmd = feelist.Find(n => n.orderid == md.OrderId);
                        if (feesmd == null)
                            feesmd = new DT_Fees();
                        // OrderName is reused to show a positive SubsidyFee with two decimals, so
                        // 3.5 becomes "3.50"; otherwise it is empty.
                        md.OrderName = (feesmd != null && feesmd.SubsidyFee != null && feesmd.SubsidyFee > 0) ? (feesmd.SubsidyFee.Value.ToString("0.00")) : "";
                        if (feesmd != null && feesmd.moneyrate != null)
                            usmfee = feesmd.moneyrate.Value;
                        else
                        {

                            JC_Money mmd = allmoneylist.Find(n => n.MCode == "USD" && n.PlatId == md.PlatId);
                            if (mmd != null)
                            {
                                usmfee = mmd.MRate.Value;
                            }
                            else
                            {
                                mmd = allmoneylist.Find(n => n.MCode == "USD");
                                usmfee = mmd.MRate.Value;

                            }

                        }
                        // Fee1 is the order's TotalPrice, Fee2 the yj fee, Fee3 sjyf and Fee10 yf.
                        // Fee3 and Fee10 are also exposed as PostFee and BoxFee.
                        decimal Fee1 = 0;

                        if (md.TotalPrice != null)
                            Fee1 = md.TotalPrice.Value;
                        decimal Fee2 = 0;
                        decimal Fee3 = 0;
                        if (feesmd.sjyf != null)
                            Fee3 = feesmd.sjyf.Value;
                        decimal Fee10 = 0;
                        if (feesmd.yf != null)
                            Fee10 = feesmd.yf.Value;

                        md.PostFee = Fee3;
                        md.BoxFee = Fee10;
                         
                        if (feesmd.yj != null)
                            Fee2 = feesmd.yj.Value;
                        // fee4 adds sjcb and sjhwsf and divides the sum by the rate, so 65 and 0
                        // at rate 6.5 become 10. pagefee does the same with cb and hwsf for the
                        // estimated figure.
                        decimal fee4 = 0;
                        if (feesmd.sjcb != null)
                            fee4 = feesmd.sjcb.Value;
                         if (feesmd.sjhwsf != null)
                        fee4 += feesmd.sjhwsf.Value;

                        if (usmfee == 0)
                            usmfee = 6.5m;
                        fee4 = fee4 / usmfee;

                        //³è·â
                        decimal pagefee = 0;
                        if (feesmd.cb != null)
                            pagefee = feesmd.cb.Value;

                        if (feesmd.hwsf != null)
                            pagefee = pagefee + feesmd.hwsf.Value;

                        // Fee8 is overwritten with the fee row's ck value, after the UPS
                        // comparison above has already used the query's Fee8.
                        md.Fee8 = feesmd.ck;

                        // Fee5 uses sjtc when it is set and non-zero, otherwise tc.
                        decimal Fee5 = 0;
                        if (feesmd.sjtc == null || feesmd.sjtc == 0)
                        {
                            if (feesmd.tc != null)
                                Fee5 = feesmd.tc.Value;

                        }
                        else
                        {
                            if (feesmd.sjtc != null)
                                Fee5 = feesmd.sjtc.Value;

                        }

                        pagefee = pagefee / usmfee;
                        if (md.PlatId != 2)
                            md.TotalAdFee = feesmd.Ad_Fee;
                        // LR starts from TotalPrice and subtracts the yj fee, escrow, fee4, Fee3,
                        // Fee5, DR_BackFee, DR_PostFee, Other_Fee, md and the ad fees. It then
                        // adds DR_SSFee and SubsidyFee. Example: Fee1 100, Fee2 10, fee4 20, Fee3
                        // 15 and Fee5 5, with every other term 0, give 50.
                        decimal LRValue = (Fee1 - Fee2) - (feesmd.escrowFee != null ? (feesmd.escrowFee.Value) : (0)) - fee4 - Fee3 - Fee5 - (feesmd.DR_BackFee != null ? (feesmd.DR_BackFee.Value) : (0)) - (feesmd.DR_PostFee != null ? (feesmd.DR_PostFee.Value) : (0)) - (feesmd.Other_Fee != null ? (feesmd.Other_Fee.Value) : (0)) + (feesmd.DR_SSFee == null ? 0 : feesmd.DR_SSFee.Value) - (feesmd.md == null ? 0 : feesmd.md.Value) + (feesmd.SubsidyFee == null ? 0 : feesmd.SubsidyFee.Value) - (md.TotalAdFee == null ? (0) : (md.TotalAdFee.Value));
                        // YGLR uses the estimated inputs instead: pagefee for fee4, Fee10 for Fee3
                        // and tc for Fee5. It also leaves DR_BackFee out.
                        decimal LRValue2 = (Fee1 - Fee2) - (feesmd.escrowFee != null ? (feesmd.escrowFee.Value) : (0)) - pagefee - Fee10 - (feesmd.tc != null ? (feesmd.tc.Value) : (0)) - (feesmd.DR_PostFee != null ? (feesmd.DR_PostFee.Value) : (0)) - (feesmd.Other_Fee != null ? (feesmd.Other_Fee.Value) : (0)) + (feesmd.DR_SSFee == null ? 0 : feesmd.DR_SSFee.Value) - (feesmd.md == null ? 0 : feesmd.md.Value) + (feesmd.SubsidyFee == null ? 0 : feesmd.SubsidyFee.Value) - (md.TotalAdFee == null ? (0) : (md.TotalAdFee.Value));

                        // Formatting with "0.00" and converting back rounds each profit to two
                        // places, so 49.996 becomes 50.00.
                        md.LR = Convert.ToDecimal(LRValue.ToString("0.00"));
                        md.YGLR = Convert.ToDecimal(LRValue2.ToString("0.00"));
                    }
                }
            }
            // DataSource may be null when the query returns nothing, in which case every
            // enrichment step above is skipped.
            return model;
        }

        /// <summary>
        /// 商品库存列表 (HuoWu/HW_GoodsInfoForTM2.aspx)
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public JsonModel<List<TradeManageNew.HW_Goods_New>> GetListHW_GoodsInfoNewForTM(string SKU, int IsDH, int IsBH, int PageIndex, int PageSize, string Sort)
        {
            // Passes the session's user id and company id, a trimmed SKU (null becomes empty) and
            // an empty extra-filter collection. RowCount receives the total for paging.
            PagesNew.Login(Session);
            int userid = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            JsonModel<List<TradeManageNew.HW_Goods_New>> model = new JsonModel<List<TradeManageNew.HW_Goods_New>>();
            int RowCount = 0;
            model.DataSource = DataNew.GetListHW_GoodsInfoNewForTM(userid, CompanyId, (SKU ?? "").Trim(), IsDH, IsBH, new RefParameterCollection(), PageIndex, PageSize, Sort, out RowCount);
            model.RowCount = RowCount;
            return model;
        }

        #endregion
        #region É¾³ý¶©µ¥²»È¡Ïûtm

        [WebMethod(EnableSession = true)]
        public string DeleteCancelOrderForTM(List<DT_Order> list)
        {
            PagesNew.Login(Session);
            int UserId = Convert.ToInt32(Session["UserId"]);


            // Null or empty input returns "" before the company and name are read.
            if (list == null || list.Count == 0)
                return "";
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Name = Convert.ToString(Session["Name"]);

            string OrderStr = "";




            foreach (DT_Order md in list)
            {

                // Orders already matched to stock (IsOrderState above 0) are skipped and reported
                // by PlatOrderCode. All others are deleted and their goods updated, in that order.
                // The result is "" when every order went through, otherwise the messages joined
                // with no separator.
                if (DataNew.IsOrderState(md.OrderId.Value) > 0)
                {
                    OrderStr += md.PlatOrderCode + "已经匹配库存不能取消";
                    continue;
                }
                else
                {
                    DataNew.DeleteCancelOrder2(md.OrderId.Value,UserId);
                    DataNew.UpdateCancelOrderGoodsForTM2(md.OrderId.Value, Name, CompanyId);
                }

            }
            return OrderStr;
        }

        #endregion

        [WebMethod(EnableSession = true)]
        public DT_Fees GetModel_OrderFeeNew(int orderid)
        {
            PagesNew.Login(Session);
            // GetOrderFees takes a comma list, so the single id is passed as a string, and only
            // the first row is used.
            List<DT_Fees> feelist = DataNew.GetOrderFees(orderid.ToString());
            if (feelist != null && feelist.Count > 0)
            {
                // For PlatId 2, Ad_Fee is recomputed with GetOrderAdFeeByOrderID before the row is
                // returned.
                if (feelist[0].PlatId == 2)
                {
                    feelist[0].Ad_Fee = DataNew.GetOrderAdFeeByOrderID(orderid);
                }
                return feelist[0];
            }
            // Returns null when the order has no fee row.
            return null;
        }

        [WebMethod(EnableSession = true)]
        public DT_OrderModelNew GetOrderModelNew2(int OrderId)
        {
            PagesNew.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // An order belonging to another company is answered with null rather than an error.
            DT_OrderModelNew model = DataNew.GetOrderModel2(OrderId);
            if (model.CompanyId != CompanyId)
                return null;
            // For IsSpare 1 the stored TrackCode is replaced by the spare tracking codes joined
            // with commas, such as "A1,B2". With no spare list it becomes empty.
            if (model.IsSpare == 1)
            {
                string trackcodes = "";
                List<DT_OrderSpare> sparelist = DataNew.GetOrderSpareList(OrderId);
                if (sparelist != null)
                {
                    for (int i = 0; i < sparelist.Count; i++)
                    {
                        trackcodes += sparelist[i].TrackCode.ToString() + ",";
                    }
                }
                model.TrackCode = trackcodes.Trim(',');
            }
            return model;
        }

        [WebMethod(EnableSession = true)]
        public List<DT_OrderMateGoods> GetOrderGoodsListForTM(int OrderId)
        {
            PagesNew.Login(Session);
            // The goods lines are read in two passes: the first uses warehouse position rows for
            // cost, the second uses InPrice. Order-level totals are written onto the first line
            // only, and that line carries them to the caller.
            List<DT_OrderMateGoods> list = DataNew.GetOrderGoodsListNew(OrderId);
            if (list != null)
            {
                // usmfee starts at 6.5 and is replaced by the USD rate for each line's PlatId when
                // one exists; a line with no match reuses the previous line's rate.
                decimal usmfee = 6.5m;
                List<JC_Money> moneylist = DataNew.GetMoneyList2();
                List<DT_OrderMateGoods> postionlist = DataNew.GetOrderGoodsPostionCode(OrderId);
                decimal goodscb = 0;
                decimal goodscb2 = 0;
                decimal rmbmoney = 0;
                // The position pass runs only when position rows exist. A line without a matching
                // position row keeps RMBMoney 0.
                if (postionlist != null && postionlist.Count > 0)
                {
                    foreach (DT_OrderMateGoods md in list)
                    {
                        md.RMBMoney = 0;
                        JC_Money mmd = moneylist.Find(n => n.MCode == "USD" && n.PlatId == md.PlatId);
                        if (mmd != null)
                            usmfee = mmd.MRate.Value;
                        DT_OrderMateGoods pmd = postionlist.Find(n => n.Id == md.Id);
                        if (pmd != null)
                        {
                            md.PostionCode = pmd.PostionCode;
                            md.Price = 0;
                            if (pmd.Price > 0 && md.GoodsPrice > 0)
                            {
                                // RMBMoney is position Price × GoodsPrice × GoodsNum × 0.01 ÷
                                // rate, so 13 × 50 × 2 × 0.01 ÷ 6.5 = 2.
                                md.RMBMoney = pmd.Price.Value * pmd.GoodsPrice.Value * md.GoodsNum.Value * 0.01m / usmfee;
                            }
                            if (pmd.Price != null && md.GoodsNum != null)
                            {
                                // Unit cost and post price are multiplied by GoodsNum, divided by
                                // the rate and rounded to two places, so 13 × 2 ÷ 6.5 gives 4.00.
                                decimal tmpprice = pmd.Price.Value * md.GoodsNum.Value / usmfee;
                                md.Price = Convert.ToDecimal(tmpprice.ToString("0.00"));
                            }
                            md.PostPrice = 0;
                            if (pmd.PostPrice != null && md.GoodsNum != null)
                            {
                                decimal tmpprice = pmd.PostPrice.Value * md.GoodsNum.Value / usmfee;
                                md.PostPrice = Convert.ToDecimal(tmpprice.ToString("0.00"));
                            }
                            md.HWCFee = pmd.HWCFee * md.GoodsNum.Value;
                            // goodscb accumulates the converted cost plus post price, goodscb2 the
                            // HWCFee totals, and rmbmoney the RMBMoney values.
                            goodscb += (pmd.Price.Value * md.GoodsNum.Value + pmd.PostPrice.Value * md.GoodsNum.Value) / usmfee;
                            goodscb2 += md.HWCFee.Value;
                            rmbmoney += md.RMBMoney.Value;
                        }
                    }
                    // Totals from the position pass go onto the first line as GoodsCB, GoodsCB2
                    // and RMBMoney.
                    if (list.Count > 0)
                    {
                        list[0].GoodsCB = Convert.ToDecimal(goodscb.ToString("0.00"));
                        list[0].GoodsCB2 = Convert.ToDecimal(goodscb2.ToString("0.00"));
                        list[0].RMBMoney = Convert.ToDecimal(rmbmoney.ToString("0.00"));
                    }
                }
                // The second pass resets the totals and overwrites each line's Price, PostPrice
                // and HWCFee with InPrice-based values. Only the first line's GoodsCB fields and
                // RMBMoney keep the position-based figures.
                goodscb = 0;
                goodscb2 = 0;
                decimal jpfee = 0;
                foreach (DT_OrderMateGoods md in list)
                {
                    JC_Money mmd = moneylist.Find(n => n.MCode == "USD" && n.PlatId == md.PlatId);
                    if (mmd != null)
                        usmfee = mmd.MRate.Value;
                    decimal tmpprice = md.InPrice.Value * md.GoodsNum.Value / usmfee;
                    md.Price = Convert.ToDecimal(tmpprice.ToString("0.00"));
                    md.PostPrice = 0;
                    md.HWCFee = 0;
                    if (md.Solid != null)
                    {
                        // HWCFee here is Solid × 170 × GoodsNum; a null Solid leaves it at 0.
                        md.HWCFee = md.Solid * 170 * md.GoodsNum.Value;
                    }
                    if (md.GoodsPrice != null)
                    {
                        // jpfee adds 1% of Price × GoodsPrice for each line, so Price 4.00 with
                        // GoodsPrice 50 adds 2.00.
                        jpfee += md.Price.Value * md.GoodsPrice.Value * 0.01m;
                    }
                    goodscb += md.Price.Value;
                    goodscb2 += md.HWCFee.Value;
                }
                if (list.Count > 0)
                {
                    // The InPrice totals are returned as strings in OldTypeDesc, OldTypeCode and
                    // MoneyCode. They fill GoodsCB and GoodsCB2 only where the position pass left
                    // those null or 0.
                    list[0].OldTypeDesc = goodscb.ToString("0.00");
                    list[0].OldTypeCode = jpfee.ToString("0.00");
                    list[0].MoneyCode = goodscb2.ToString("0.00");
                    if (list[0].GoodsCB == null || list[0].GoodsCB == 0)
                        list[0].GoodsCB = Convert.ToDecimal(goodscb.ToString("0.00"));
                    if (list[0].GoodsCB2 == null || list[0].GoodsCB2 == 0)
                        list[0].GoodsCB2 = Convert.ToDecimal(goodscb2.ToString("0.00"));
                }
            }
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<DT_TrackCodeApplyNew> GetOrderTrackCodeList(int OrderId, string JoinOrderCode)
        {
            PagesNew.Login(Session);
            // SKUstr keeps the raw SKU while SKU is rewritten into display text. SKU "2xA" with
            // Weight2 3.5 and Long 10 becomes "2xA3.5磅长：10in".
            List<DT_TrackCodeApplyNew> list = DataNew.GetOrderTrackCodeNew(OrderId, JoinOrderCode);
            if (list != null)
            {
                foreach (DT_TrackCodeApplyNew md in list)
                {
                    md.SKUstr = md.SKU;
                    string desc = "";
                    desc += md.SKU;
                    if (md.Weight2 != null)
                        desc = desc + md.Weight2 + "磅";
                    if (md.Long != null)
                        desc = desc + "长：" + md.Long + "in";
                    if (md.Width != null)
                        desc = desc + "宽：" + md.Width + "in";
                    if (md.Height != null)
                        desc = desc + "高：" + md.Height + "in";
                    md.SKU = desc;
                }
            }
            return list;
        }

        [WebMethod(EnableSession = true)]
        public List<DT_SpareFee> GetOrderFedexSKU3(int OrderId)
        {
            PagesNew.Login(Session);
            return DataNew.GetListSpareFee(OrderId);
        }

        [WebMethod(EnableSession = true)]
        public DT_PostVote GetModel_PostVote(int OrderId)
        {
            PagesNew.Login(Session);
            return DataNew.GetModel_PostVote(OrderId);
        }

        [WebMethod(EnableSession = true)]
        public string UpdateOrderBase2(DT_OrderModelSave Model)
        {
            PagesNew.Login(Session);
            int UserId = Convert.ToInt32(Session["UserId"]);
            // Saves first, then logs against Model.OrderId; the result is always an empty string.
            DataNew.UpdateOrderBaseInfo23(Model);
            TradeManage.Pages.SaveLog(UserId, "订单日志", "修改订单基本信息", Model.OrderId.Value);
            return "";
        }

        [WebMethod(EnableSession = true)]
        public string UpdateOrderAddr2(DT_OrderModel Model)
        {
            PagesNew.Login(Session);
            // CountryCode must resolve to a country with a non-empty code; otherwise the error
            // text is returned and nothing is saved.
            DT_Country country = DataNew.GetCountryCode(Model.CountryCode);
            string result = "";
            if (country == null || country.Code == null || country.Code == "")
            {
                result = "购买国家对应不到，请确定国家全称或者简称填写是否正确";
            }
            else
            {
                if (Model.RevPostCode != null)
                    Model.RevPostCode = Model.RevPostCode.Trim();
                // When CountryName is blank, RevCountry and CountryName are filled from the
                // lookup. A supplied CountryName leaves both untouched.
                if (Model.CountryName == null || Model.CountryName == "")
                {
                    Model.RevCountry = country.EnglishName;
                    Model.CountryName = country.CountryName;
                }
                int UserId = Convert.ToInt32(Session["UserId"]);
                DataNew.UpdateOrderAddr2(Model);
                TradeManage.Pages.SaveLog(UserId, "订单日志", "修改收件人地址信息", Model.OrderId.Value);
            }
            return result;
        }

        [WebMethod(EnableSession = true)]
        public int Save_BlackName(DT_BlackName Model)
        {
            PagesNew.Login(Session);
            // The user id is taken from the session, overriding whatever the client sent in the
            // model.
            Model.userid = Convert.ToInt32(Session["UserId"]);
            return DataNew.Save_BlackName(Model);
        }

        [WebMethod(EnableSession = true)]
        public List<HW_GoodsSKUModel> GetGoodsModelFromGoodsCode(int TJ, string SKU)
        {
            PagesNew.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string GoodsCode = SKU.Trim();
            string TypeCode = "";
            // With TJ 1 the SKU is split at '-' or, when it has none, at a space, into goods code
            // and type code. "AB12-RED-XL" gives "AB12" and "RED"; the rest is dropped. Other TJ
            // values search with the whole trimmed SKU and an empty type code.
            if (TJ == 1 && GoodsCode.Contains("-"))
            {
                GoodsCode = SKU.Trim().Split('-')[0].Trim();
                TypeCode = SKU.Trim().Split('-')[1].Trim();
            }
            else if (TJ == 1 && GoodsCode.Contains(" "))
            {
                GoodsCode = SKU.Trim().Split(' ')[0].Trim();
                TypeCode = SKU.Trim().Split(' ')[1].Trim();
            }
            return DataNew.GetGoodsModelFromGoodsCode(TJ, CompanyId, GoodsCode, TypeCode);
        }

        [WebMethod(EnableSession = true)]
        public string UpdateOrderGoodsSKUForTM2(int OrderId, int Id, decimal? GoodsPrice, int GoodsNum, int DetailId, string GoodsSKU, string GoodsName, string GoodsCode, int GoodsId, string OldTypeCode)
        {
            // Guard order matters: the stock-matching lock is checked first, then the order state,
            // and nothing is written if either check fails.
            PagesNew.Login(Session);
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            if (!TradeData.BaseService.SyncLock3())
                return "当前有其他人正在操作库存匹配，为保证库存数据准确您暂时无法操作";
            if (DataNew.IsOrderState(OrderId) > 0)
                return "该订单已经匹配库存不能改分配";
            string notice = "";
            string OldTypeDesc = "";
            // A non-empty OldTypeCode must map to a type description for GoodsId, or the call
            // stops with an error. When the current detail exists, notice records the change as
            // the old description, 改, then the new one.
            if (OldTypeCode != null && OldTypeCode != "")
            {
                string typedesc = DataNew.GetGoodsDetailTypeDesc(GoodsId, OldTypeCode);
                if (typedesc == "")
                {
                    return "找不到需要改成这个发货的型号";
                }
                OldTypeDesc = typedesc;
                HW_GoodsSPDetail detailmd = DataNew.GetGoodsDetailForTM(DetailId);
                if (detailmd != null)
                {
                    if (notice == "")
                        notice = "注意：";
                    notice = notice + detailmd.TypeDesc + "改" + typedesc + "\r\n";
                }
            }
            // The goods about to change are read before the update, so the notices below describe
            // the allocation being replaced.
            List<DT_OrderGoods> changelist = DataNew.GetOrderChangeGoods(OrderId, Id);
            int UserId = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Name = Convert.ToString(Session["Name"]);
            dser.UpdateOrderGoodsSKUForTM2(Id, CompanyId, Name, OrderId, GoodsPrice, GoodsNum, DetailId, GoodsSKU, GoodsName, GoodsCode, OldTypeCode, OldTypeDesc);
            TradeManage.Pages.SaveLog(UserId, "订单日志", GoodsSKU + "修改分配", OrderId);
            if (changelist != null)
            {
                // For each changed goods line, every user returned by GetOrderChangeNotice gets a
                // message, and user 70 gets one copy per such user.
                foreach (DT_OrderGoods gmd in changelist)
                {
                    List<JC_UserInfo> userlist = DataNew.GetOrderChangeNotice(gmd.DetailId.Value);
                    if (userlist != null)
                    {
                        foreach (JC_UserInfo umd in userlist)
                        {
                            JC_OpenMess mess = new JC_OpenMess();
                            mess.InUserId = UserId;
                            mess.UserId = umd.UserId;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "改分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                            mess = new JC_OpenMess();
                            mess.InUserId = UserId;
                            mess.UserId = 70;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "改分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                        }
                    }
                }
            }
            // Returns the type-change notice when there is one, otherwise "成功".
            if (notice != "")
                return notice;
            else
                return "成功";
        }

        [WebMethod(EnableSession = true)]
        public string AddOrderGoodsSKUForTM2(List<DT_OrderGoods> list)
        {
            PagesNew.Login(Session);
            string notice = "";
            // Empty or null input returns "" before the lock is checked.
            if (list == null || list.Count == 0)
                return "";
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            if (!TradeData.BaseService.SyncLock3())
                return "当前有其他人正在操作库存匹配，为保证库存数据准确您暂时无法操作";
            // Only the first row's OrderId is checked for state, so the whole list is treated as
            // one order.
            if (DataNew.IsOrderState(list[0].OrderId.Value) > 0)
                return "该订单已经匹配库存，不能增加分配";
            int UserId = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Name = Convert.ToString(Session["Name"]);
            string errorstr = "";
            // All rows are validated before any is written. A single unresolved OldTypeCode
            // returns the collected errors and writes nothing.
            foreach (DT_OrderGoods md in list)
            {
                if (md.OldTypeCode != null && md.OldTypeCode != "")
                {
                    string typedesc = DataNew.GetGoodsDetailTypeDesc(md.GoodsId.Value, md.OldTypeCode);
                    if (typedesc == "")
                    {
                        errorstr += md.OldTypeCode + "找不到该型号；";
                    }
                    else
                    {
                        md.OldTypeDesc = typedesc;
                        HW_GoodsSPDetail detailmd = DataNew.GetGoodsDetailForTM(md.DetailId.GetValueOrDefault(0));
                        if (detailmd != null)
                        {
                            if (notice == "")
                                notice = "注意：";
                            notice = notice + detailmd.TypeDesc + "改" + typedesc + "\r\n";
                        }
                    }
                }
            }
            if (errorstr != "")
                return errorstr;
            foreach (DT_OrderGoods md in list)
            {
                // 0 is passed in the position where the single-row update receives the goods-row
                // Id.
                dser.UpdateOrderGoodsSKUForTM2(0, CompanyId, Name, md.OrderId.Value, md.GoodsPrice, md.GoodsNum.Value, md.DetailId.Value, md.GoodsSKU, md.GoodsName, md.GoodsCode, md.OldTypeCode, md.OldTypeDesc);
                TradeManage.Pages.SaveLog(UserId, "订单日志", md.GoodsSKU + "修改分配", md.OrderId.Value);
            }
            // Returns the notice text, which is empty when no type changed.
            return notice;
        }

        [WebMethod(EnableSession = true)]
        public string UpdateOrderNoBuyForTM(int OrderId)
        {
            PagesNew.Login(Session);
            if (!TradeData.BaseService.SyncLock3())
                return "当前有其他人正在操作库存匹配，为保证库存数据准确您暂时无法操作";
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            // IsOrderState values 2 and 1 each get their own refusal. Any other value lets the
            // allocation be cancelled.
            int orderstate = DataNew.IsOrderState(OrderId);
            if (orderstate == 2)
            {
                return "订单状态已匹配不允许取消分配";
            }
            else if (orderstate == 1)
            {
                return "订单状态已经有匹配的货物，不允许取消分配，跟仓库联系";
            }
            // The changed goods are read with Id 0 before the update, so the notices cover the
            // allocation as it stood. These messages carry no InUserId.
            List<DT_OrderGoods> changelist = DataNew.GetOrderChangeGoods(OrderId, 0);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);
            dser.UpdateOrderNoBuyForTM(OrderId);
            TradeManage.Pages.SaveLog(UserId, "订单日志", "取消货物分配", OrderId);
            if (changelist != null)
            {
                foreach (DT_OrderGoods gmd in changelist)
                {
                    List<JC_UserInfo> userlist = DataNew.GetOrderChangeNotice(gmd.DetailId.Value);
                    if (userlist != null)
                    {
                        foreach (JC_UserInfo umd in userlist)
                        {
                            JC_OpenMess mess = new JC_OpenMess();
                            mess.UserId = umd.UserId;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "取消分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                            mess = new JC_OpenMess();
                            mess.UserId = 70;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "取消分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                        }
                    }
                }
            }
            return "成功";
        }

        [WebMethod(EnableSession = true)]
        public int DeleteOrderGoodsSKUForTM(int OrderId, int Id, string GoodsSKU, string GoodsName)
        {
            PagesNew.Login(Session);
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            // Returns an int code: 3 when the stock lock is busy, the IsOrderState value when it
            // is above 0, and 0 after a delete.
            if (!TradeData.BaseService.SyncLock3())
                return 3;
            int orderstate = DataNew.IsOrderState(OrderId);
            if (orderstate > 0)
                return orderstate;
            List<DT_OrderGoods> changelist = DataNew.GetOrderChangeGoods(OrderId, Id);
            int UserId = Convert.ToInt32(Session["UserId"]);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            string Name = Convert.ToString(Session["Name"]);
            dser.DeleteOrderGoodsSKUForTM(Id, CompanyId, Name);
            TradeManage.Pages.SaveLog(UserId, "订单日志", GoodsName + "[" + GoodsSKU + "]货物被删除", OrderId);
            if (changelist != null)
            {
                foreach (DT_OrderGoods gmd in changelist)
                {
                    List<JC_UserInfo> userlist = DataNew.GetOrderChangeNotice(gmd.DetailId.Value);
                    if (userlist != null)
                    {
                        // For each notified user four messages go out: one to that user and one
                        // each to users 52, 70 and 149. The last one says 改分配 instead of 取消分配.
                        foreach (JC_UserInfo umd in userlist)
                        {
                            JC_OpenMess mess = new JC_OpenMess();
                            mess.UserId = umd.UserId;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "取消分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.OpenDate = DateTime.Now;
                            mess.InUserId = UserId;
                            DataNew.SaveOpenMess(mess);
                            mess = new JC_OpenMess();
                            mess.UserId = 52;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "取消分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.InUserId = UserId;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                            mess = new JC_OpenMess();
                            mess.UserId = 70;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "取消分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.InUserId = UserId;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                            mess = new JC_OpenMess();
                            mess.InUserId = UserId;
                            mess.UserId = 149;
                            mess.UserType = "p";
                            mess.Content = "编号：" + gmd.GoodsCode + "型号：" + gmd.TypeCode + "描述：" + gmd.TypeDesc + "改分配，可能产生库存，请注意是否可以取消购买   From【" + Name + "】";
                            mess.IsRead = 0;
                            mess.OpenDate = DateTime.Now;
                            DataNew.SaveOpenMess(mess);
                        }
                    }
                }
            }
            return 0;
        }

        [WebMethod(EnableSession = true)]
        public string SaveOrderSpare(int OrderId, List<DT_SpareFee> list)
        {
            PagesNew.Login(Session);
            // A null list does nothing. Each row is stamped with the order id, the current time
            // and the session user before its own save.
            if (list == null)
                return "";
            int UserId = Convert.ToInt32(Session["UserId"]);
            foreach (DT_SpareFee md in list)
            {
                md.OrderId = OrderId;
                md.InDate = DateTime.Now;
                md.InUserId = UserId;
                DataNew.Save_SpareFee(md);
            }
            return "";
        }

        [WebMethod(EnableSession = true)]
        public string GetFedexFee2(DT_OrderModelNew omd, List<DT_OrderMateGoods> glist, int PostId, string PostType)
        {
            // Every goods line must have a positive weight and all three dimensions; otherwise the
            // first failing line's name and message are returned before any request is made.
            PagesNew.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            TradeModel.JC_PostAddress addrmd = new TradeData.BaseService().GetAddressModel2(PostId);
            TradeModel.JC_ExpressPost smd = DataNew.GetExpressModel(CompanyId, PostId);
            decimal weight = 0;
            if (glist != null)
            {
                foreach (DT_OrderMateGoods md in glist)
                {
                    if (md.Weight == null || md.Weight <= 0)
                    {
                        return md.GoodsName + "重量没填，无法计算";
                    }
                    if (md.Width2 == null || md.Width2 <= 0 || md.Length2 == null || md.Length2 <= 0 || md.Height2 == null || md.Height2 <= 0)
                    {
                        return md.GoodsName + "长宽高没填，无法计算";
                    }
                    // Weight sums Weight × GoodsNum over all lines, while the dimensions come from
                    // the first line only, rounded up.
                    weight += md.Weight.Value * md.GoodsNum.Value;
                }
            }
            TradeManageNew.FedexRateNew rate = new TradeManageNew.FedexRateNew();
            // The credentials are assigned to static FedexRateNew properties, which every instance
            // in the process shares, before GetFee is called.
            TradeManageNew.FedexRateNew.Key = smd.UserCode;
            TradeManageNew.FedexRateNew.Password = smd.CheckCode;
            TradeManageNew.FedexRateNew.AccountNumber = smd.client_id;
            TradeManageNew.FedexRateNew.MeterNumber = smd.client_secret;
            TradeManageNew.FedexRateNew.PayAccountNumber = smd.refresh_token;
            TradeManageNew.FedexRateNew.HubId = smd.Code;
            TradeManageNew.FedexRateNew.PostId = PostId;
            TradeManageNew.FedexFeeMdNew feemd = new TradeManageNew.FedexFeeMdNew() { RevName = omd.RevName, RevPhone = omd.RevPhone };
            if (omd.RevPhone == null || omd.RevPhone == "")
            {
                // RevPhone falls back to the mobile number, and RevCity to the province, when
                // blank.
                feemd.RevPhone = omd.RevMoblie;
            }
            feemd.OrderId = omd.OrderId;
            feemd.PostType = PostType;
            feemd.SendAddr = addrmd.EnglishAddress;
            feemd.SendCountry = addrmd.countycode;
            feemd.SendCity = addrmd.city;
            feemd.SendProv = addrmd.provincecode;
            feemd.SendPostCode = addrmd.PostCode;
            feemd.RevAddr = omd.RevAddr;
            feemd.RevCity = omd.RevCity;
            if (omd.RevCity == null || omd.RevCity == "")
            {
                feemd.RevCity = omd.RevProvince;
            }
            // RevProv prefers RevProvinceCode. Otherwise a province longer than two characters
            // yields its last two, so "Texas TX" gives "TX", and a shorter value is used as is.
            if (omd.RevProvinceCode != null && omd.RevProvinceCode != "")
            {
                feemd.RevProv = omd.RevProvinceCode;
            }
            else if (omd.RevProvince != null && omd.RevProvince != "" && omd.RevProvince.Length > 2)
            {
                feemd.RevProv = omd.RevProvince.Substring(omd.RevProvince.Length - 2, 2);
            }
            else
            {
                feemd.RevProv = omd.RevProvince;
            }
            feemd.RevPostCode = omd.RevPostCode;
            feemd.RevCountry = omd.CountryCode;
            feemd.Width = Math.Ceiling(glist[0].Width2.Value).ToString();
            feemd.Height = Math.Ceiling(glist[0].Height2.Value).ToString();
            feemd.Lenght = Math.Ceiling(glist[0].Length2.Value).ToString();
            feemd.Weight = weight;
            string errmsg = "";
            string result = rate.GetFee(feemd, ref errmsg);
            // A non-empty error message from GetFee is returned in place of the result.
            if (errmsg != "")
            {
                return errmsg;
            }
            return result;
        }

        [WebMethod(EnableSession = true)]
        public string GetUPSFee(DT_OrderModelNew omd, List<DT_OrderMateGoods> glist, int PostId, string PostType)
        {
            // Only weight is validated here; the dimensions still come from the first goods line.
            PagesNew.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            TradeModel.JC_PostAddress addrmd = new TradeData.BaseService().GetAddressModel2(PostId);
            TradeModel.JC_ExpressPost smd = DataNew.GetExpressModel(CompanyId, PostId);
            decimal weight = 0;
            int totalnum = 0;
            if (glist != null)
            {
                foreach (DT_OrderMateGoods md in glist)
                {
                    if (md.Weight == null || md.Weight <= 0)
                    {
                        return md.GoodsName + "重量没填，无法计算";
                    }
                    weight += md.Weight.Value * md.GoodsNum.Value;
                    totalnum += md.GoodsNum.Value;
                }
            }
            TradeManageNew.UPSRate rate = new TradeManageNew.UPSRate();
            TradeManageNew.UPSRate.AccessLicenseNumber = smd.client_id;
            TradeManageNew.UPSRate.Username = smd.UserCode;
            TradeManageNew.UPSRate.Password = smd.CheckCode;
            TradeManageNew.UPSRate.ShipperNumber = smd.Code;
            TradeManageNew.FedexFeeMdNew feemd = new TradeManageNew.FedexFeeMdNew() { RevName = omd.RevName, RevPhone = omd.RevPhone };
            if (omd.RevPhone == null || omd.RevPhone == "")
            {
                feemd.RevPhone = omd.RevMoblie;
            }
            feemd.OrderId = omd.OrderId;
            feemd.PostType = PostType;
            // The package type is fixed to "02" for these UPS requests.
            feemd.packType = "02";
            feemd.SendAddr = addrmd.EnglishAddress;
            feemd.SendCountry = addrmd.countycode;
            feemd.SendCity = addrmd.city;
            feemd.SendProv = addrmd.provincecode;
            feemd.SendPostCode = addrmd.PostCode;
            feemd.RevAddr = omd.RevAddr;
            feemd.RevCity = omd.RevCity;
            if (omd.RevCity == null || omd.RevCity == "")
            {
                feemd.RevCity = omd.RevProvince;
            }
            if (omd.RevProvinceCode != null && omd.RevProvinceCode != "")
            {
                feemd.RevProv = omd.RevProvinceCode;
            }
            else if (omd.RevProvince != null && omd.RevProvince != "" && omd.RevProvince.Length > 2)
            {
                feemd.RevProv = omd.RevProvince.Substring(omd.RevProvince.Length - 2, 2);
            }
            else
            {
                feemd.RevProv = omd.RevProvince;
            }
            feemd.RevPostCode = omd.RevPostCode;
            feemd.RevCountry = omd.CountryCode;
            feemd.Width = Math.Ceiling(glist[0].Width2.Value).ToString();
            feemd.Height = Math.Ceiling(glist[0].Height2.Value).ToString();
            feemd.Lenght = Math.Ceiling(glist[0].Length2.Value).ToString();
            // The summed weight is multiplied by 0.0625, so 32 becomes 2, and the unit count goes
            // out as TotalNum.
            feemd.Weight = weight * 0.0625m;
            feemd.TotalNum = totalnum.ToString();
            string result = rate.GetFeeNew(feemd);
            // A result without "ErrorMessage:" is read as fee&text: "12.34&abc" stores fee 12.34
            // with "abc" for the order, and an empty first part stores 0. Error results are logged
            // through UpdateOrderUPSLog. The raw string is returned either way.
            if (!result.Contains("ErrorMessage:"))
            {
                string[] feearr = result.Split('&');
                DataNew.UpdateOrderUPSPostFee(omd.OrderId.Value, string.IsNullOrEmpty(feearr[0]) ? 0 : Convert.ToDecimal(feearr[0]), PostId, feearr[1]);
            }
            else
            {
                DataNew.UpdateOrderUPSLog(omd.OrderId.Value, result);
            }
            return result;
        }

        [WebMethod(EnableSession = true)]
        public void UpdateOrderGoodsListForTM(int GoodsNum, int OrderId)
        {
            PagesNew.Login(Session);
            // Passes the order id and GoodsNum to UpdateOrderBuyDateForTM2 and returns nothing.
            DataNew.UpdateOrderBuyDateForTM2(OrderId, GoodsNum);
        }

        #region ÓÊ¼þ
        /// <summary>
        /// ÓÊ¼þ·ÑÓÃ
        /// </summary>
        /// <param name="PostId"></param>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string GetOrderPostCodeOne(string OrderIds, int PostId, int CompanyId, string SKU, int Num, int IsSpare, decimal? weight, decimal? cd, decimal? kd, decimal? gd, int IsQS)
        {
            PagesNew.Login(Session);
            // The CompanyId argument is replaced by the session's company before any lookup.
            CompanyId = Convert.ToInt32(Session["CompanyId"]);
            TradeData.BaseService catserv = new TradeData.BaseService();
            TradeModel.JC_PostAddress addrmd = catserv.GetAddressModel2(PostId);

            string errorstr = "";
            string trackcodestr = "";
            TradeModel.JC_ExpressPost smd = DataNew.GetExpressModel(CompanyId, PostId);
            List<TradeManageNew.DT_OrderExpressModel> orderlist = DataNew.GetOrderModelList(OrderIds.Trim(','));
            List<TradeManageNew.DT_OrderGoodsNew> goodslist = DataNew.GetOrderGoodsList2(OrderIds.Trim(','));
            // Missing carrier config, orders or goods return "" with no work done.
            if (orderlist == null || goodslist == null || smd == null)
                return "";

            // Every order is checked first for a phone or mobile number, a post code and a
            // province. If any order fails, all the messages are returned and no label is
            // requested.
            foreach (TradeManageNew.DT_OrderExpressModel ordermd in orderlist)
            {
                if ((ordermd.RevMoblie == null || ordermd.RevMoblie == "") && (ordermd.RevPhone == null || ordermd.RevPhone == ""))
                    errorstr += ordermd.PlatOrderCode + "收件人电话没填";
                if (ordermd.RevPostCode == null || ordermd.RevPostCode == "")
                    errorstr += ordermd.PlatOrderCode + "收件人邮编没填";
                if (ordermd.RevProvince == null || ordermd.RevProvince == "")
                    errorstr += ordermd.PlatOrderCode + "州没填";
            }
            if (errorstr != "")
            {
                return errorstr;

            }
            List<DT_TrackCodeApplyNew> tracklist = new List<DT_TrackCodeApplyNew>();
            // The carrier branch is chosen from the config name. The Fedex branch also needs a
            // non-empty customercode, and the UPS branch is tried otherwise. A config matching
            // neither produces no tracking record and no error for that order.
            foreach (TradeManageNew.DT_OrderExpressModel ordermd in orderlist)
            {
                trackcodestr = "";
                List<TradeManageNew.DT_OrderGoodsNew> orderglist = goodslist.FindAll(n => n.OrderId == ordermd.OrderId);
                if (smd.Name.Contains("Fedex") && smd.customercode != null && smd.customercode != "")
                {
                    // Credentials and options go into static FedexSmartPostNew2 fields before the
                    // instance is built. IsQS 1 sets IsQM to 1; anything else sets it to 0.
                    TradeManageNew.FedexSmartPostNew2.Key = smd.UserCode;
                    TradeManageNew.FedexSmartPostNew2.Password = smd.CheckCode;
                    TradeManageNew.FedexSmartPostNew2.AccountNumber = smd.client_id;
                    TradeManageNew.FedexSmartPostNew2.MeterNumber = smd.client_secret;
                    TradeManageNew.FedexSmartPostNew2.PayAccountNumber = smd.refresh_token;
                    TradeManageNew.FedexSmartPostNew2.HubId = smd.Code;
                    TradeManageNew.FedexSmartPostNew2.PostName = smd.customercode;
                    if (IsQS == 1)
                        TradeManageNew.FedexSmartPostNew2.IsQM = 1;
                    else
                        TradeManageNew.FedexSmartPostNew2.IsQM = 0;
                    TradeManageNew.FedexSmartPostNew2 fed = new TradeManageNew.FedexSmartPostNew2();
                    NetLibrary.Express.FedexOrder order = new NetLibrary.Express.FedexOrder();
                    string comname = addrmd.SendName;
                    string conname = addrmd.SendEnglishName;

                    // A SendName on the first goods line replaces both the sender company name and
                    // the contact name.
                    if (orderglist != null && orderglist[0].SendName != null && orderglist[0].SendName != "")
                    {
                        comname = orderglist[0].SendName;
                        conname = orderglist[0].SendName;
                    }
                    NetLibrary.Express.Shiper shipmd = new NetLibrary.Express.Shiper()
                    {

                        City = addrmd.city,
                        CompanyName = comname,
                        PersonName = conname,
                        PhoneNumber = addrmd.Phone,
                        PostalCode = addrmd.PostCode,
                        StateOrProvinceCode = addrmd.provincecode,
                        StreetLines = addrmd.EnglishAddress,
                        CountryCode = addrmd.countycode,
                    };
                    order.Shiper = shipmd;
                    Random rd = new Random();
                    // IsSpare 1 appends a random number from 100 to 998 to the transaction id, so
                    // a repeat request for the same order carries a different id.
                    if (IsSpare == 1)
                        order.CustomerTransactionId = ordermd.PlatOrderCode + rd.Next(100, 999);
                    else
                        order.CustomerTransactionId = ordermd.PlatOrderCode;
                    order.PostId = PostId;
                    // RevPhone wins over the mobile number when both exist. A blank province is
                    // replaced by the city as the state code.
                    string tmpphone = ordermd.RevMoblie;
                    if (ordermd.RevPhone != null && ordermd.RevPhone != "")
                        tmpphone = ordermd.RevPhone;

                    NetLibrary.Express.Rever revemd = new NetLibrary.Express.Rever()
                    {
                        City = ordermd.RevCity,
                        CompanyName = ordermd.RevName,
                        PersonName = ordermd.RevName,
                        PhoneNumber = tmpphone,
                        CountryCode = ordermd.CountryCode,
                        PostalCode = ordermd.RevPostCode
                    };
                    if (ordermd.RevProvince == null || ordermd.RevProvince == "")
                    {
                        revemd.StateOrProvinceCode = ordermd.RevCity;
                    }
                    else
                    {
                        revemd.StateOrProvinceCode = ordermd.RevProvince;
                    }
                    // For PlatId 22 only the last comma-separated part of RevAddr is sent as the
                    // street, so "A, B, C" gives " C".
                    if (ordermd.PlatId == 22)
                    {
                        revemd.StreetLines = string.IsNullOrEmpty(ordermd.RevAddr) ? "" : ordermd.RevAddr.Split(',').Last();
                    }
                    else
                        revemd.StreetLines = ordermd.RevAddr;
                    revemd.CountryCode = ordermd.CountryCode;
                    order.Rever = revemd;

                    List<NetLibrary.Express.FedexGoods> lggoods = new List<NetLibrary.Express.FedexGoods>();
                    string goodsname = "";
                    int cpnum = 0;
                    decimal weight2 = 0;
                    decimal chang = 0;
                    decimal kuan = 0;
                    decimal gao = 0;
                    // A non-empty SKU argument replaces the goods-derived values with weight ×
                    // 0.0625, the given dimensions and Num pieces. Otherwise each line adds
                    // GoodsNum × Weight2 × 0.0625, or GoodsNum × Weight × 0.0022046 when Weight2
                    // is null. Dimensions are summed, taking the second set or the first ×
                    // 0.3937008.
                    if (SKU != "")
                    {
                        goodsname += SKU + " ";
                        weight2 = weight.Value * 0.0625m;
                        chang = cd.Value;
                        kuan = kd.Value;
                        gao = gd.Value;
                        cpnum = Num;
                    }
                    else
                    {
                        foreach (TradeManageNew.DT_OrderGoodsNew gmd in orderglist)
                        {
                            if (gmd.GoodsSKU != null && gmd.GoodsSKU != "")
                            {
                                goodsname += gmd.GoodsNum + "x" + gmd.GoodsSKU + " ";
                            }
                            // Example of the summing: GoodsNum 2 with Weight2 16 adds 2, and
                            // GoodsNum 1 with only Weight 1000 adds 2.2046.
                            cpnum += gmd.GoodsNum.Value;
                            if (gmd.Weight2 != null)
                            {
                                weight2 += gmd.GoodsNum.Value * gmd.Weight2.Value * 0.0625m;
                            }
                            else if (gmd.Weight != null)
                            {
                                weight2 += gmd.GoodsNum.Value * gmd.Weight.Value * 0.0022046m;
                            }

                            if (gmd.Long2 != null)
                                chang += gmd.Long2.Value;
                            else if (gmd.Long != null)
                                chang += gmd.Long.Value * 0.3937008m;
                            if (gmd.Width2 != null)
                                kuan += gmd.Width2.Value;
                            else if (gmd.Width != null)
                                kuan += gmd.Width.Value * 0.3937008m;
                            if (gmd.Height2 != null)
                                gao += gmd.Height2.Value;
                            else if (gmd.Height != null)
                                gao += gmd.Height.Value * 0.3937008m;
                        }
                    }

                    // One package record is built from the totals with a fixed Amount of 10, and
                    // its dimensions are rounded up.
                    NetLibrary.Express.FedexGoods goodsmd = new NetLibrary.Express.FedexGoods()
                    {
                        Amount = 10m,
                        SKU = goodsname,
                        Description = goodsname,
                        NumberOfPieces = cpnum.ToString(),
                        Weight = weight2,
                        Height = Math.Ceiling(gao).ToString(),
                        Lenght = Math.Ceiling(chang).ToString(),
                        Width = Math.Ceiling(kuan).ToString(),
                        Quantity = cpnum
                    };
                    lggoods.Add(goodsmd);
                    order.GoodsList = lggoods;
                    string errmsg = "";
                    TradeManageNew.FedexOrder2 restmd = fed.GetFedex(order, ref errmsg);
                    // A label counts only when the response's transaction id equals the one sent.
                    // A different id is reported as a failure to retry.
                    if (restmd != null && restmd.CustomerTransactionId != null && order.CustomerTransactionId == restmd.CustomerTransactionId)
                    {
                        trackcodestr = restmd.PostCode;
                    }
                    else if (restmd != null && restmd.CustomerTransactionId != null)
                    {
                        trackcodestr = "";
                        errmsg = "获取失败，重新获取";
                    }
                    if (errmsg != "")
                    {
                        errorstr += ordermd.PlatOrderCode + ":" + errmsg;

                    }
                    else if (trackcodestr != null && trackcodestr != "" && !trackcodestr.Contains("失败"))
                    {
                        DT_TrackCodeApplyNew newmd = new DT_TrackCodeApplyNew();

                        // A code of the form "a,b" is stored as TrackCode a and TrackCode2 b.
                        if (trackcodestr.Contains(','))
                        {
                            string[] newarr = trackcodestr.Split(',');
                            if (newarr.Length > 1)
                            {
                                newmd.TrackCode = newarr[0];
                                newmd.TrackCode2 = newarr[1];
                            }
                        }
                        else
                        {
                            newmd.TrackCode = trackcodestr;
                        }
                        newmd.GetDate = DateTime.Now;
                        newmd.InName = Session["Name"].ToString();
                        // OrderCode is the JoinOrderCode for joined orders, otherwise the platform
                        // order code. The label file name is the tracking string plus ".png".
                        if (ordermd.JoinOrderCode != null && ordermd.JoinOrderCode != "")
                            newmd.OrderCode = ordermd.JoinOrderCode;
                        else
                            newmd.OrderCode = ordermd.PlatOrderCode;
                        newmd.OrderCode2 = order.CustomerTransactionId;
                        newmd.SKU = goodsname;
                        newmd.Weight2 = weight2.ToString("0.00");
                        newmd.Long = Math.Ceiling(chang).ToString();
                        newmd.Height = Math.Ceiling(gao).ToString();
                        newmd.Width = Math.Ceiling(kuan).ToString();
                        newmd.OrderId = ordermd.OrderId;
                        newmd.PostId = PostId;
                        newmd.State = 1;
                        newmd.TrackType = 1;
                        newmd.UpdateTime = DateTime.Now;
                        newmd.IsSpare = 0;
                        newmd.LabelUrl = trackcodestr + ".png";
                        newmd.JoinOrderCode = ordermd.JoinOrderCode;
                        tracklist.Add(newmd);

                    }
                }
                else if (smd.Name.Contains("UPS"))
                {

                    // The UPS branch sets static credentials on UpsShip, takes the service code
                    // from customercode and uses package type "02". Unlike the Fedex branch, the
                    // sender names always come from the address record and the street is the full
                    // RevAddr.
                    TradeManageNew.UpsShip.AccessLicenseNumber = smd.client_id;
                    TradeManageNew.UpsShip.Username = smd.UserCode;
                    TradeManageNew.UpsShip.Password = smd.CheckCode;
                    TradeManageNew.UpsShip.ShipperNumber = smd.Code;
                    TradeManageNew.UpsShip fed = new TradeManageNew.UpsShip();
                    TradeManageNew.UPSOrder order = new TradeManageNew.UPSOrder();
                    order.shipservicecode = smd.customercode;
                    order.packType = "02";
                    NetLibrary.Express.Shiper shipmd = new NetLibrary.Express.Shiper()
                    {

                        City = addrmd.city,
                        CompanyName = addrmd.SendName,
                        PersonName = addrmd.SendEnglishName,
                        PhoneNumber = addrmd.Phone,
                        PostalCode = addrmd.PostCode,
                        StateOrProvinceCode = addrmd.provincecode,
                        StreetLines = addrmd.EnglishAddress,
                        CountryCode = addrmd.countycode
                    };
                    order.Shiper = shipmd;
                    Random rd = new Random();
                    if (IsSpare == 1)
                        order.CustomerTransactionId = ordermd.PlatOrderCode + rd.Next(100, 999);
                    else
                        order.CustomerTransactionId = ordermd.PlatOrderCode;
                    order.PostId = PostId;
                    string tmpphone = ordermd.RevMoblie;
                    if (ordermd.RevPhone != null && ordermd.RevPhone != "")
                        tmpphone = ordermd.RevPhone;
                    NetLibrary.Express.Rever revemd = new NetLibrary.Express.Rever()
                    {
                        City = ordermd.RevCity,
                        CompanyName = ordermd.RevName,
                        PersonName = ordermd.RevName,
                        PhoneNumber = tmpphone,

                        PostalCode = ordermd.RevPostCode
                    };
                    if (ordermd.RevProvince == null || ordermd.RevProvince == "")
                    {
                        revemd.StateOrProvinceCode = ordermd.RevCity;
                    }
                    else
                    {
                        revemd.StateOrProvinceCode = ordermd.RevProvince;
                    }
                    revemd.StreetLines = ordermd.RevAddr;
                    revemd.CountryCode = ordermd.CountryCode;
                    order.Rever = revemd;

                    List<TradeManageNew.UpsGoods> lggoods = new List<TradeManageNew.UpsGoods>();
                    string goodsname = "";
                    int cpnum = 0;
                    decimal weight2 = 0;
                    decimal chang = 0;
                    decimal kuan = 0;
                    decimal gao = 0;
                    if (SKU != "")
                    {
                        goodsname += SKU + " ";
                        weight2 = weight.Value * 0.0625m;
                        chang = cd.Value;
                        kuan = kd.Value;
                        gao = gd.Value;
                        cpnum = Num;
                    }
                    else
                    {
                        foreach (TradeManageNew.DT_OrderGoodsNew gmd in orderglist)
                        {
                            if (gmd.GoodsSKU != null && gmd.GoodsSKU != "")
                            {
                                goodsname += gmd.GoodsNum + "x" + gmd.GoodsSKU + " ";
                            }
                            cpnum += gmd.GoodsNum.Value;
                            if (gmd.Weight2 != null)
                            {
                                weight2 += gmd.GoodsNum.Value * gmd.Weight2.Value * 0.0625m;
                            }
                            else if (gmd.Weight != null)
                            {
                                weight2 += gmd.GoodsNum.Value * gmd.Weight.Value * 0.0022046m;
                            }

                            if (gmd.Long2 != null)
                                chang += gmd.Long2.Value;
                            else if (gmd.Long != null)
                                chang += gmd.Long.Value * 0.3937008m;
                            if (gmd.Width2 != null)
                                kuan += gmd.Width2.Value;
                            else if (gmd.Width != null)
                                kuan += gmd.Width.Value * 0.3937008m;
                            if (gmd.Height2 != null)
                                gao += gmd.Height2.Value;
                            else if (gmd.Height != null)
                                gao += gmd.Height.Value * 0.3937008m;
                        }
                    }
                    TradeManageNew.UpsGoods goodsmd = new TradeManageNew.UpsGoods()
                    {
                        Amount = 10m,
                        SKU = goodsname,
                        Description = goodsname,
                        NumberOfPieces = cpnum.ToString(),
                        Weight = weight2,
                        Height = Math.Ceiling(gao).ToString(),
                        Lenght = Math.Ceiling(chang).ToString(),
                        Width = Math.Ceiling(kuan).ToString(),
                        Quantity = cpnum
                    };
                    lggoods.Add(goodsmd);
                    order.GoodsList = lggoods;
                    string errmsg = "";

                    TradeManageNew.UpsShip ups = new TradeManageNew.UpsShip();
                    string lanbpath = "";

                    string nu = ups.GetTrackCodeNew(order, ref errmsg);
                    if (errmsg != "")
                    {
                        errorstr += ordermd.PlatOrderCode + ":" + errmsg;

                    }
                    else if (nu != "")
                    {
                        // A returned number becomes the tracking string, and its label path is
                        // that number plus ".png".
                        trackcodestr = nu;
                        TradeManageNew.UpsLabel ulabel = new TradeManageNew.UpsLabel();
                        TradeManageNew.UpsLabel.AccessLicenseNumber = smd.client_id;
                        TradeManageNew.UpsLabel.Username = smd.UserCode;
                        TradeManageNew.UpsLabel.Password = smd.CheckCode;
                        TradeManageNew.UpsLabel.ShipperNumber = smd.Code;
                        lanbpath = trackcodestr + ".png";
                    }
                    else
                    {
                        trackcodestr = "";
                        errmsg = "获取失败，重新获取";
                    }



                    if (trackcodestr != null && trackcodestr != "" && !trackcodestr.Contains("失败"))
                    {
                        DT_TrackCodeApplyNew newmd = new DT_TrackCodeApplyNew();
                        if (trackcodestr.Contains(','))
                        {
                            string[] newarr = trackcodestr.Split(',');
                            if (newarr.Length > 1)
                            {
                                newmd.TrackCode = newarr[0];
                                newmd.TrackCode2 = newarr[1];
                            }
                        }
                        else
                        {
                            newmd.TrackCode = trackcodestr;
                        }
                        newmd.GetDate = DateTime.Now;
                        newmd.InName = Session["Name"].ToString();
                        if (ordermd.JoinOrderCode != null && ordermd.JoinOrderCode != "")
                            newmd.OrderCode = ordermd.JoinOrderCode;
                        else
                            newmd.OrderCode = ordermd.PlatOrderCode;

                        newmd.OrderCode2 = order.CustomerTransactionId;
                        newmd.SKU = goodsname;
                        newmd.Weight2 = weight2.ToString("0.00");
                        newmd.Long = Math.Ceiling(chang).ToString();
                        newmd.Height = Math.Ceiling(gao).ToString();
                        newmd.Width = Math.Ceiling(kuan).ToString();
                        newmd.OrderId = ordermd.OrderId;
                        newmd.PostId = PostId;
                        newmd.State = 1;
                        newmd.TrackType = 1;
                        newmd.UpdateTime = DateTime.Now;
                        newmd.IsSpare = 0;
                        newmd.LabelUrl = lanbpath;
                        newmd.JoinOrderCode = ordermd.JoinOrderCode;
                        tracklist.Add(newmd);
                    }
                }
            }
            // Tracking records are saved only after every order has been tried, and only those
            // with a non-empty TrackCode.
            if (tracklist != null && tracklist.Count > 0)
            {
                foreach (DT_TrackCodeApplyNew newmd in tracklist)
                {
                    if (newmd.TrackCode != null)
                    {
                        if (newmd.TrackCode != "")
                            DataNew.SaveTrackCodeApply(newmd);
                    }
                }
            }
            // Returns "" on full success, otherwise the collected messages with a closing ';'.
            if (errorstr == "")
                return "";
            else
                return errorstr + ";";

        }
        #endregion

        #region ±£´æ¸ú×ÙÂë
        /// <summary>
        /// ±£´æ¸ú×ÙÂëºÍÉêÇëÂë
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="TrackType"></param>
        /// <param name="OrderCode"></param>
        /// <param name="IsSpare"></param>
        /// <param name="PostId"></param>
        /// <param name="JoinOrderCode"></param>
        /// <param name="trackcode"></param>
        /// <param name="sku"></param>
        /// <param name="cfzl"></param>
        /// <param name="cfc"></param>
        /// <param name="cfk"></param>
        /// <param name="cfg"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public string SaveTrackCode(int OrderId, int TrackType, string OrderCode, int IsSpare, int PostId, string JoinOrderCode, string trackcode, string sku, string cfzl, string cfc, string cfk, string cfg)
        {
            PagesNew.Login(Session);
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            // The duplicate-code check is skipped for PostId 104. For any other post, a code the
            // order already has stops the save.
            if (PostId != 104)
            {
                if (dser.IsOrderTrackCode(OrderId, trackcode.Trim()) > 0)
                    return "该跟踪码已经存在";
            }
            string Name = Convert.ToString(Session["Name"]);
            DT_TrackCodeApplyNew model = new DT_TrackCodeApplyNew();

            model.InName = Name;
            model.TrackType = TrackType;
            model.OrderId = OrderId;
            model.IsSpare = IsSpare;
            model.TrackCode = trackcode.Trim();
            model.PostId = PostId;
            model.State = 1;
            model.GetDate = DateTime.Now;
            // A non-empty JoinOrderCode becomes the OrderCode and is also stored as JoinOrderCode.
            if (JoinOrderCode != "")
                model.OrderCode = JoinOrderCode;
            else
                model.OrderCode = OrderCode;
            model.JoinOrderCode = JoinOrderCode;
            model.SKU = sku;
            // Weight and Weight2 both store cfzl × 0.0625 with two decimals, so "32" gives "2.00";
            // an empty cfzl stores "".
            model.Weight = string.IsNullOrEmpty(cfzl) ? "" : (Convert.ToDecimal(cfzl) * 0.0625m).ToString("0.00");
            model.Weight2 = string.IsNullOrEmpty(cfzl) ? "" : (Convert.ToDecimal(cfzl) * 0.0625m).ToString("0.00");
            model.Long = cfc;
            model.Width = cfk;
            model.Height = cfg;
            DataNew.SaveTrackCodeApply(model);
            return "成功";

        }
        #endregion

        #region ±£´æÓÊ¼þ×·¼Ó·ÑÓÃ
        /// <summary>
        /// ±£´æÓÊ¼þ×·¼Ó·ÑÓÃ£¬ÓÊ¼þÇ°Â·
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="FeeLTL"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_OrderLTLFee(int OrderId, decimal FeeLTL)
        {
            PagesNew.Login(Session);
            // Returns 1 regardless of what the save did.
            DataNew.Save_OrderLTLFee(OrderId, FeeLTL);
            return 1;
        }

        #endregion

        #region ±£´æ¾¯¸æ
        /// <summary>
        ///±£´æ¾¯¸æ
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_ErrorJH(int OrderId, int JHError, string JHRemark)
        {
            PagesNew.Login(Session);
            string UserName = Convert.ToString(Session["Name"]);
            // The remark gets a 取消人 suffix when JHError is 0 and 设置人 otherwise, followed by the
            // user name and a timestamp with no space between them.
            if (JHError == 0)
                JHRemark = JHRemark + " 取消人：" + UserName + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            else
                JHRemark = JHRemark + " 设置人：" + UserName + DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            return DataNew.Save_ErrorJH(JHError, JHRemark, OrderId);
        }

        #endregion

        #region Save_¿ì¼þ
        /// <summary>
        /// ±£´æ¿ì¼þ£¬¿Õ°ü¹ü£¬²»³£¹æ¿ì¼þ
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int Save_PostVote(DT_PostVote Model, int IsSS)
        {
            PagesNew.Login(Session);
            // The WLSS flag is updated with IsSS first. IsSS 0 then deletes the vote and returns
            // 1; any other value stamps the name and time and saves the vote.
            DataNew.UpdateOrderWLSS(Model.OrderId.Value, IsSS);
            if (IsSS == 0)
            {
                DataNew.Delete_PostVote(Model.OrderId.Value);
                return 1;
            }

            Model.inname = Session["Name"].ToString();
            Model.indate = DateTime.Now;
            return DataNew.Save_PostVote(Model);

        }
        #endregion

        #region ÖÃ¹¤²¢Ìí¼ÓÍË»õÉêÇë
        /// <summary>
        /// ÖÃ¹¤²¢Ìí¼ÓÍË»õÉêÇë
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public int SaveBackMoneyApply2(int BackState, DT_OrderBackMoneyApply model)
        {
            PagesNew.Login(Session);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);

            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            // Stamps the time and user, trims the order and goods codes, and joins the attached
            // image ids, so ids 4 and 9 give "4,9".
            model.Indate = DateTime.Now;
            model.InUserId = UserId;
            model.InName = Name;
            model.OrderCode = model.OrderCode.Trim();
            model.GoodsCode = model.GoodsCode.Trim();
            model.BackDate = DateTime.Now;

            string tmpimgstr = "";
            if (model.imglist != null)
            {
                foreach (JC_Resource rmd in model.imglist)
                {
                    tmpimgstr += rmd.id + ",";
                }
            }
            if (tmpimgstr != "")
                model.ImageIds = tmpimgstr.Trim(',');
            // The order's back state is set before the application row is saved, and then user 1
            // gets an approval notice. The result is always 0.
            dser.SaveBackMoneyForOrder(model.OrderId.Value, BackState);
          
            DataNew.SaveBackMoneyApply2(BackState, model);
            TradeData.BaseService.SendOpenMess(1, Name + "有个订单退货赔款申请需要你审批", "");
           
            return 0;
        }
        #endregion

        #region ¼ÆËã¶©µ¥·ÑÓÃ
        [WebMethod(EnableSession = true)]
        public void ComputerOrderFee_Order(int orderid)
        {
            PagesNew.Login(Session);
            DataNew.ComputerOrderFee_Order(orderid);

        }

        #endregion

        [WebMethod(EnableSession = true)]
        public TradeManageNew.APIReturnModel UpdateTrackingCodeSKU(int id, string sku)
        {
            PagesNew.Login(Session);
            TradeManageNew.APIReturnModel result = new TradeManageNew.APIReturnModel();
            try
            {
                // The expected format is a count, 'x' and SKU1, joined by '+', such as "2xA+3xB".
                // The text after the first 'x' in each part is looked up, and a part with no 'x'
                // is looked up whole.
                if (string.IsNullOrEmpty(sku))
                {
                    result.Code = 0;
                    result.Message = "SKU不能为空";
                    return result;
                }
                string[] skuarr = sku.Split('+');
                for (int i = 0; i < skuarr.Length; i++)
                {
                    try
                    {
                        int index = skuarr[i].IndexOf('x');
                        string sku1 = skuarr[i].Substring(index + 1);
                        TradeModel.HW_GoodsDetail detailmd = DataNew.GetGoodsDetailBySku1(sku1);
                        if (detailmd == null)
                        {
                            result.Code = 0;
                            result.Message = "SKU:" + skuarr[i] + "不正确，请填写商品的SKU1";
                            return result;
                        }
                    }
                    catch (Exception)
                    {
                        // Any exception inside a part's check, including one from the lookup, is
                        // rethrown as the format message. The outer catch turns it into Code 0
                        // with "失败：" in front.
                        throw new Exception("SKU填写格式不正确，请按照1xA+2xB+3xC的格式填写");
                    }
                }
                // The SKU is saved only after every part resolves, and Code 1 marks success.
                DataNew.UpdateTrackingCodeSKU(id, sku.Trim());
                result.Code = 1;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                result.Code = 0;
                result.Message = "失败：" + ex.Message;
            }
            return result;
        }

        [WebMethod(EnableSession = true)]
        public void DeleteTrackCode(int Id, int OrderId)
        {
            PagesNew.Login(Session);
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            dser.DeleteTrackCode(Id, OrderId);
        }

        [WebMethod(EnableSession = true)]
        public void CancelBackOrderForTM(List<DT_Order> list)
        {
            PagesNew.Login(Session);
            TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
            int UserId = Convert.ToInt32(Session["UserId"]);
            if (list == null || list.Count == 0)
                return;
            foreach (DT_Order md in list)
            {
                // Each order is restored, its goods are updated and a 恢复订单 log is written, in that
                // order.
                dser.CancelBackOrder2(md.OrderId.Value, UserId);
                dser.UpdateBuyOrderGoodsForTM2(md.OrderId.Value);
                TradeManage.Pages.SaveLog(UserId, "订单日志", "恢复订单", md.OrderId.Value);
            }
        }

        [WebMethod(EnableSession = true)]
        public string LTLOrderForTM(List<DT_Order> list)
        {
            PagesNew.Login(Session);
            if (list == null || list.Count == 0)
                return "";
            foreach (DT_Order md in list)
            {
                // Flags each listed order through UpdateOrderLTL. Null or empty input and success
                // both return an empty string.
                DataNew.UpdateOrderLTL(md.OrderId.Value);
            }
            return "";
        }

        [WebMethod(EnableSession = true)]
        public string LTLOrderForTMBack(List<DT_Order> list)
        {
            PagesNew.Login(Session);
            if (list == null || list.Count == 0)
                return "";
            foreach (DT_Order md in list)
            {
                // Same loop as LTLOrderForTM but calls UpdateOrderLTLBack, and likewise returns an
                // empty string.
                DataNew.UpdateOrderLTLBack(md.OrderId.Value);
            }
            return "";
        }

        [WebMethod(EnableSession = true)]
        public void UpdateHWC(List<DT_Order> list, int IsFBa)
        {
            PagesNew.Login(Session);
            if (list != null)
            {
                TradeData.DD_OrderData dser = new TradeData.DD_OrderData();
                foreach (DT_Order md in list)
                {
                    // IsFBa is applied to every listed order; a null list does nothing.
                    dser.UpdateHWC(md.OrderId.Value, IsFBa);
                }
            }
        }

        [WebMethod(EnableSession = true)]
        public TradeManageNew.APIReturnModel DeleteOrderForTM2(string OrderIds)
        {
            PagesNew.Login(Session);
            TradeManageNew.APIReturnModel result = new TradeManageNew.APIReturnModel();
            try
            {
                int UserId = Convert.ToInt32(Session["UserId"]);
                // An empty id string still reports success without deleting anything, and
                // exceptions come back as Code 0 with their message. The log entry uses 0 as the
                // order id and names the id list in its text.
                if (OrderIds != "")
                {
                    DataNew.DeleteOrderForTM2(OrderIds.Trim(','));
                    TradeManage.Pages.SaveLog(UserId, "删除订单", OrderIds + "删除订单", 0);
                }
                result.Code = 1;
                result.Message = "Success";
            }
            catch (Exception ex)
            {
                result.Code = 0;
                result.Message = ex.Message;
            }
            return result;
        }

        [WebMethod(EnableSession = true)]
        public void SaveLY_Content(List<TradeModel.LY_Content> list)
        {
            PagesNew.Login(Session);
            TradeData.BaseService bser = new TradeData.BaseService();
            int UserId = Convert.ToInt32(Session["UserId"]);
            // A null list returns at once. Each reply is saved locally before it is posted through
            // the API, so a failure after the save leaves the saved row in place.
            if (list == null)
                return;
            JC_Shop shopmd = null;
            int lastshopid = 0;
            foreach (TradeModel.LY_Content md in list)
            {
                md.InUserId = UserId;
                md.InDate = DateTime.Now;
                bser.SaveLY_Content(md);
                NetLibrary.OnlineTrade.AlibabaApi api = new NetLibrary.OnlineTrade.AlibabaApi();
                // Shop credentials are reloaded only when ShopId differs from the previous item's,
                // so consecutive items of one shop share a lookup.
                if (lastshopid != md.ShopId.Value)
                    shopmd = DataNew.GetModel(md.ShopId.Value);
                lastshopid = md.ShopId.Value;
                api.Appkey = shopmd.Appkey;
                api.DeveKey = shopmd.DeveKey;
                api.RefreshToken = shopmd.RefreshToken;
                api.AccessToken = shopmd.AccessToken;
                api.GroupName = shopmd.ShopName;
                api.RefreshTokenSaveTime = shopmd.RefreshTokenSaveTime;
                api.AccessTokenUpdateTime = shopmd.AccessTokenUpdateTime;
                string errmsg = "";
                // A leading "H" is dropped from the order code before the API calls and the log
                // entry.
                if (md.OrderCode.StartsWith("H"))
                    md.OrderCode = md.OrderCode.Substring(1);
                string orderstr = api.GetOrderstr(md.OrderCode, ref errmsg);
                if (errmsg != "")
                    throw new Exception(errmsg);
                // The buyerloginid read from the fetched order JSON is the recipient of the
                // "order_msg" reply. Any errmsg throws and stops the remaining items.
                Newtonsoft.Json.Linq.JObject orderjson = (Newtonsoft.Json.Linq.JObject)Newtonsoft.Json.JsonConvert.DeserializeObject(orderstr);
                string buyerid = orderjson["buyerloginid"].ToString();
                api.BackLeaveWord(md.OrderCode, buyerid, md.BackContent, "order_msg", ref errmsg);
                if (errmsg != "")
                    throw new Exception(errmsg);
                TradeManage.Pages.SaveLog(UserId, "回复留言", md.OrderCode + "留言", 0);
            }
        }

        [WebMethod(EnableSession = true)]
        public string ImportApiAll()
        {
            PagesNew.Login(Session);
            int UserId = Convert.ToInt32(Session["UserId"]);
            string Name = Convert.ToString(Session["Name"]);
            // Starts a sync for the window from three days ago to today and returns a fixed
            // message.
            TradeData.BaseService.SyncLockAll(UserId, Name, DateTime.Today.AddDays(-3), DateTime.Today);
            return "已经开始同步订单，请耐心等待一会儿再刷新订单查询";
        }

        [WebMethod(EnableSession = true)]
        public string GetFedexFeeNo(List<DT_Order> list)
        {
            PagesNew.Login(Session);
            // Runs the recalculation for post 228, waits three seconds, then runs it for post 237.
            // The per-call counts are discarded and a fixed message is returned.
            GetFedexFeeNo2(list, 228);
            System.Threading.Thread.Sleep(3000);
            GetFedexFeeNo2(list, 237);
            return "重新计算成功";
        }

        /// <summary>
        /// Public but not a web method. Loads the goods and orders for the listed ids and company
        /// 1's carrier config for PostId, then requests three service-type quotes per order.
        /// Returns how many orders got at least one quote without error.
        /// </summary>
        public string GetFedexFeeNo2(List<DT_Order> list, int PostId)
        {
            PagesNew.Login(Session);
            string orderids = "";
            if (list != null)
            {
                foreach (DT_Order md in list)
                {
                    orderids += md.OrderId + ",";
                }
            }
            List<DT_OrderMateGoods> goodslist = DataNew.GetFedexOrderGoodsList(orderids.TrimEnd(','));
            List<DT_OrderModel> orderlist = DataNew.GetFedexOrderList2(orderids.TrimEnd(','));
            if (orderlist == null || goodslist == null)
                return "重新计算成功0单";
            TradeModel.JC_PostAddress addrmd = new TradeData.BaseService().GetAddressModel2(PostId);
            TradeModel.JC_ExpressPost smd = DataNew.GetExpressModel(1, PostId);
            TradeManageNew.FedexRateNew rate = new TradeManageNew.FedexRateNew();
            TradeManageNew.FedexRateNew.Key = smd.UserCode;
            TradeManageNew.FedexRateNew.Password = smd.CheckCode;
            TradeManageNew.FedexRateNew.AccountNumber = smd.client_id;
            TradeManageNew.FedexRateNew.MeterNumber = smd.client_secret;
            TradeManageNew.FedexRateNew.PayAccountNumber = smd.refresh_token;
            TradeManageNew.FedexRateNew.HubId = smd.Code;
            TradeManageNew.FedexRateNew.PostId = PostId;
            int count = 0;
            foreach (DT_OrderModel omd in orderlist)
            {
                List<DT_OrderMateGoods> glist = goodslist.FindAll(n => n.OrderId == omd.OrderId);
                if (glist == null)
                    continue;
                decimal weight = 0;
                decimal width = 0;
                decimal length = 0;
                decimal height = 0;
                foreach (DT_OrderMateGoods md in glist)
                {
                    if (md.Weight > 0 && md.GoodsNum != null)
                    {
                        weight += md.Weight.Value * md.GoodsNum.Value;
                    }
                    if (md.Width2 == null || md.Length2 == null || md.Height2 == null || md.Length2 <= 0 || md.Width2 <= 0 || md.Height2 <= 0)
                    {
                        weight = 0;
                        break;
                    }
                    if (md.Width2 > width)
                        width = md.Width2.Value;
                    if (md.Length2 > length)
                        length = md.Length2.Value;
                    if (md.Height2 > height)
                        height = md.Height2.Value;
                }
                if (weight == 0)
                    continue;
                TradeManageNew.FedexFeeMdNew feemd = new TradeManageNew.FedexFeeMdNew() { RevName = omd.RevName, RevPhone = omd.RevPhone };
                if (omd.RevPhone == null || omd.RevPhone == "")
                {
                    feemd.RevPhone = omd.RevMoblie;
                }
                feemd.OrderId = omd.OrderId;
                feemd.SendAddr = addrmd.EnglishAddress;
                feemd.SendCountry = addrmd.countycode;
                feemd.SendCity = addrmd.city;
                feemd.SendProv = addrmd.provincecode;
                feemd.SendPostCode = addrmd.PostCode;
                // A blank address gets "street No 18" and a blank country gets "US", so each
                // request carries both.
                if (omd.RevAddr != null && omd.RevAddr != "")
                {
                    feemd.RevAddr = omd.RevAddr;
                }
                else
                {
                    feemd.RevAddr = "street No 18";
                }
                feemd.RevCity = omd.RevCity;
                if (omd.RevCity == null || omd.RevCity == "")
                {
                    feemd.RevCity = omd.RevProvince;
                }
                if (omd.RevProvinceCode != null && omd.RevProvinceCode != "")
                {
                    feemd.RevProv = omd.RevProvinceCode;
                }
                else if (omd.RevProvince != null && omd.RevProvince != "" && omd.RevProvince.Length > 2)
                {
                    feemd.RevProv = omd.RevProvince.Substring(omd.RevProvince.Length - 2, 2);
                }
                else
                {
                    feemd.RevProv = omd.RevProvince;
                }
                feemd.RevPostCode = omd.RevPostCode;
                feemd.RevCountry = omd.CountryCode;
                if (feemd.RevCountry == null || feemd.RevCountry == "")
                    feemd.RevCountry = "US";
                feemd.Width = Math.Ceiling(width).ToString();
                feemd.Height = Math.Ceiling(height).ToString();
                feemd.Lenght = Math.Ceiling(length).ToString();
                feemd.Weight = weight;
                // The same feemd is quoted three times with only PostType changed. The result
                // strings are not kept here, only the error messages.
                feemd.PostType = "SMART_POST";
                string errmsg1 = "";
                rate.GetFee(feemd, ref errmsg1);
                feemd.PostType = "FEDEX_GROUND";
                string errmsg2 = "";
                rate.GetFee(feemd, ref errmsg2);
                feemd.PostType = "GROUND_HOME_DELIVERY";
                string errmsg3 = "";
                rate.GetFee(feemd, ref errmsg3);
                // An order counts when at least one of its three quotes returned no error.
                if (errmsg1 == "" || errmsg2 == "" || errmsg3 == "")
                {
                    count++;
                }
            }
            return "重新计算成功" + count + "单";
        }

        [WebMethod(EnableSession = true)]
        public void GetModel_OrderFeeML()
        {
            PagesNew.Login(Session);
            // Calls GetModel_OrderFeeML with no arguments and returns nothing.
            DataNew.GetModel_OrderFeeML();
        }
    }



}
