/*
 * Reads and writes order-management data in SQL Server tables: user login and menus, paged order
 * and stock lists with optional prefilters, order, line, fee and tracking detail, and updates for
 * cancellation, deletion, addresses, tracking numbers, lost shipments, weight disputes and refund
 * requests. Every public method is static and self-contained: it gets a Database from
 * DatabaseFactory, builds a text or stored-procedure command, binds typed parameters and executes
 * it, and read methods map the resulting rows to models through DataTableExtension. No state is
 * kept between calls; methods interact only through the rows they share, such as the planned
 * quantity GoodsPlanNum on HW_GoodsDetail, which cancellation and deletion reduce. Many writes
 * apply the same change to DT_OrderInfo/DT_OrderXXInfo and to their
 * DT_OrderInfoNew/DT_OrderXXInfoNew twins so both copies stay alike. Methods that take
 * comma-separated id lists pass them through SafeIdList before inlining them into IN clauses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data.Common;
using NetLibrary.Data;
using System.Data;
using NetLibrary;
using System.Text.RegularExpressions;
using TradeModel;
using TradeData;
using TradeManageNew;

namespace ERPOMS
{
    /// <summary>
    /// Has no fields, so calls need no setup. Single-model readers return null when no row matches,
    /// and list readers return whatever ToList builds from the first result table, which may be
    /// empty.
    /// </summary>
    public class DataNew
    {
        #region 用户权限菜单
        /// <summary>
        /// 登录验证
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <returns></returns>
        public static JC_UserInfo Login(string UserName, string PassWord, string LoginIp, int IsNB)
        {
            // The two lookups differ only in the IsLogin check. When IsNB is 1 or LoginIp is
            // listed in JC_InnerIp, the flag is ignored; otherwise the user must have IsLogin 1.
            // Both require the exact name and password, a UserType other than 'H', State 1 on the
            // user and on its company, and isoms 1, and top 1 picks a single user if several
            // match. With no match @UserID stays null and the final select returns no rows.
            string strSql = @"
declare @UserID int,@Name nvarchar(20),@UserType nvarchar(5)

if @IsNB=1 or (select count(0) from [JC_InnerIp] where InnerIp=@LoginIp and InnerIp Is not null)>0
begin
select  top 1 @UserID=UserID from JC_UserInfo a
inner join JC_Company b on a.CompanyId=b.CompanyId
where a.UserName=@UserName and a.PassWord=@PassWord and UserType<>'H' and a.State=1 and b.State=1  and isoms=1
end
else
begin
select  top 1 @UserID=UserID from JC_UserInfo a
inner join JC_Company b on a.CompanyId=b.CompanyId
where a.UserName=@UserName and a.PassWord=@PassWord and UserType<>'H' and a.State=1 and b.State=1 and a.IsLogin=1  and isoms=1
end


select a.UserID,a.Name,a.UserType,a.CompanyId,CompanyName=b.SimpleName,a.DeptId,a.Duty,UserCard=isnull(a.RoomAddr,0),a.Mobile3
from JC_UserInfo a
inner join JC_Company b on a.CompanyId=b.CompanyId
where a.UserID=@UserID

";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@UserName", System.Data.DbType.String, UserName);
            database.AddInParameter(dc, "@PassWord", System.Data.DbType.String, PassWord);
            database.AddInParameter(dc, "@LoginIp", System.Data.DbType.String, LoginIp);
            database.AddInParameter(dc, "@IsNB", System.Data.DbType.String, IsNB);
            // The assignment selects return no result set, so dt holds the rows of the final
            // select, the only statement in the batch that returns data.
            DataTable dt = database.ExecuteDataTable(dc);
            // An empty result means the credentials or one of the state and flag checks failed;
            // callers get null rather than an empty model.
            if (dt.Rows.Count == 0)
            {
                return null;
            }
            else
            {
                // Only the first row is mapped. UserCard is RoomAddr with null read as 0, and
                // CompanyName is the company's SimpleName.
                var model = DataTableExtension.ToModel<JC_UserInfo>(dt.Rows[0]);

                return model;
            }
        }

        /// <summary>
        /// 获取菜单
        /// </summary>
        /// <returns></returns>
        public static List<JC_MenuList> GetListMenu_Oms(int UserID, int CompanyId)
        {
            // Users whose UserType is 'S' or 'M' get every menu with IsUse 1. Any other type gets
            // only menus with PopedomType above 0, plus a constant css column; this includes an
            // unknown UserID, whose @UserType stays null. Both branches sort by SortNo.
            string sql = @"
declare @UserType nvarchar(10)
select top 1 @UserType=UserType from JC_UserInfo where UserID=@UserID
if @UserType='S' or @UserType='M'
begin
select * from JC_MenuList_OMS where IsUse=1 
order by SortNo
end
else
begin
select *,css='ico_edit' from JC_MenuList_OMS where IsUse=1 and PopedomType>0 order by SortNo
end
";



            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            database.AddInParameter(dc, "@UserID", System.Data.DbType.Int32, UserID);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);



            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_MenuList>(dt);

        }


        /// <summary>
        /// 修改密码
        /// </summary>
        /// <returns></returns>
        public static int UpdatePassWord(string UserName, int UserID, string OldPassword, string NewPassWord)
        {
            // The result comes from @bk. It is 0 when UserID and OldPassword match no row, and -1
            // when they match but another active user (State 1) already has UserName. It is 1 when
            // the row matches and the name is free, and only then are the password and user name
            // rewritten.
            string sql = @"
declare @bk int
select @bk=count(0) from JC_UserInfo where UserID=@UserID and Password=@OldPassword
if @bk=1 and (select count(0) from JC_UserInfo   where UserID<>@UserID and UserName=@UserName and State=1)>0
begin
select @bk=-1 
end
if @bk=1
begin
update JC_UserInfo set Password=@NewPassWord,UserName=@UserName where UserID=@UserID
end
select @bk
";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);
            database.AddInParameter(dc, "@UserID", DbType.Int32, UserID);
            database.AddInParameter(dc, "@UserName", DbType.String, UserName);
            database.AddInParameter(dc, "@OldPassword", DbType.String, OldPassword);
            database.AddInParameter(dc, "@NewPassWord", DbType.String, NewPassWord);


            // ExecuteScalar reads the final select @bk. Example: a correct old password with a
            // name nobody else uses returns 1, while the same call with a name held by another
            // active user returns -1 and changes nothing.
            int value = Convert.ToInt32(database.ExecuteScalar(dc));

            return value;

        }


        #endregion

        #region 订单列表
        /// <summary>
        /// 已预测已出货未核对
        /// </summary>
        /// <returns></returns>
        public static List<DT_Order> GetListStoreYC(DateTime? InDate)
        {

            Database db = DatabaseFactory.CreateDatabase();
            // The work runs entirely inside the OrderStore_Compare procedure; this method passes
            // InDate and maps its rows to DT_Order.
            DbCommand proc = db.GetStoredProcCommand("OrderStore_Compare");


            db.AddInParameter(proc, "@InDate", DbType.DateTime, InDate);

            DataTable dt = db.ExecuteDataTable(proc);
            List<DT_Order> list = DataTableExtension.ToList<DT_Order>(dt);

            return list;
        }

        /// <summary>
        /// 订单列表
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="SDate"></param>
        /// <param name="GoodsName"></param>
        /// <param name="Name"></param>
        /// <param name="where"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <param name="Sort"></param>
        /// <param name="RowCount"></param>
        /// <returns></returns>
        public static List<DT_OrderListNew> GetListDT_OrderInfoForUser_New(int CompanyId, DateTime? SDate, string GoodsName, string Name, string TrackCode, int IsSku, int IsDH, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {

            // StrTempTable holds an optional statement that fills #OrderTemp with matching
            // OrderIds. If it stays empty, the query below reads VW_Orders without the temp-table
            // join.
            string StrTempTable = "";

            // IsDH 1 keeps lines whose SKU detail has NoGoods set, and 0 keeps those with NoGoods
            // unset or null. Any other value, such as -1, adds no NoGoods condition. The clause
            // refers to alias b, the HW_GoodsDetail join in the goods prefilters.
            string strnogoods = "";

            string goodsKey1 = "";
            string goodsKey2 = "";

            if (IsDH == 1)
                strnogoods = " and isnull(b.NoGoods,0)=1";
            if (IsDH == 0)
                strnogoods = " and isnull(b.NoGoods,0)=0";

            // TrackCode, GoodsName and Name are tried in that order, and only the first non-empty
            // one builds the prefilter; for example, a TrackCode plus a GoodsName searches by
            // tracking code alone. The tracking search matches the code exactly on active (state
            // 1) applications.
            if (TrackCode != "")
            {
                StrTempTable = @"select OrderId into #OrderTemp from  DT_TrackCodeApply  with (nolock)  
          where state=1 and TrackCode =@TrackCodeKey ";


            }

            else if (GoodsName != "")
            {
                //纯SKU查询
                if (GoodsName.Contains(" "))
                {
                    //包含空格--产品名称编码+空格+老编码
                    goodsKey1 = GoodsName.Split(' ')[0].Trim();
                    // A space is checked before a hyphen, and only the first two pieces count:
                    // 'AB-12 red' gives key1 'AB-12' and key2 'red'. Key1 must occur in the goods
                    // code or old code, and key2 in the variant TypeCode or TypeDesc, both as
                    // substring matches.
                    goodsKey2 = GoodsName.Split(' ')[1].Trim();
                    StrTempTable = @"
select distinct OrderId  into #OrderTemp   from DT_OrderGoods a with (nolock) 
      inner join HW_GoodsDetail b on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c on  b.GoodsId=c.GoodsId    
          where c.CompanyId=@CompanyId " + strnogoods + " and (c.GoodsCode like '%'+@GoodsKey1+'%' or c.GoodsOldCode like '%'+@GoodsKey1+'%') and (b.TypeCode like '%'+@GoodsKey2+'%' or b.TypeDesc like '%'+@GoodsKey2+'%')";

                }
                else if (GoodsName.Contains("-"))
                {
                    // Same query as the space case, split on hyphens instead: 'AB-12' gives key1
                    // 'AB' and key2 '12', while 'A-B-C' gives 'A' and 'B' and drops 'C'.
                    goodsKey1 = GoodsName.Split('-')[0].Trim();
                    goodsKey2 = GoodsName.Split('-')[1].Trim();
                    StrTempTable = @"
select distinct OrderId  into #OrderTemp  from DT_OrderGoods a with (nolock) 
      inner join HW_GoodsDetail b on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c on  b.GoodsId=c.GoodsId    
          where c.CompanyId=@CompanyId " + strnogoods + " and (c.GoodsCode like '%'+@GoodsKey1+'%' or c.GoodsOldCode like '%'+@GoodsKey1+'%') and (b.TypeCode like '%'+@GoodsKey2+'%' or b.TypeDesc like '%'+@GoodsKey2+'%')";


                }
                else
                {
                    // Without a separator the whole text is one key, matched as a substring of the
                    // name, code or old code of mapped goods. The union adds orders with lines
                    // never mapped to a SKU (DetailId 0) whose raw GoodsSKU contains the key;
                    // those lines skip the company and NoGoods conditions because they have no
                    // goods row.
                    goodsKey1 = GoodsName;
                    StrTempTable = @"
select distinct OrderId  into #OrderTemp   from (select  a.OrderId from DT_OrderGoods a with (nolock) 
      inner join HW_GoodsDetail b on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c on  b.GoodsId=c.GoodsId    
          where c.CompanyId=@CompanyId " + strnogoods + @" and (c.GoodsName like '%'+@GoodsKey1+'%' or c.GoodsCode like '%'+@GoodsKey1+'%'or c.GoodsOldCode like '%'+@GoodsKey1+'%') 
            union
          select  OrderId from DT_OrderGoods where  DetailId=0 and   GoodsSKU like '%'+@GoodsKey1+'%')a";
                }


            }

            else if (Name != "")
            {
                // Finds orders containing a SKU that HW_GoodsUser assigns, for the order's own
                // shop, to the user with exactly this name. The NoGoods condition is not applied
                // in this branch.
                StrTempTable = @"select distinct a.OrderId  into #OrderTemp from DT_OrderGoods a with (nolock) 
         inner join  DT_OrderInfo b with (nolock)  on a.OrderId=b.OrderId 
inner join HW_GoodsDetail c on a.detailId=c.detailId
inner join HW_GoodsUser d on c.GoodsId=d.GoodsId and b.ShopId=d.ShopId
inner join jc_userinfo e on d.UserId=e.UserId
where  e.name=@NameKey";

                // SDate is inlined as a yyyy-MM-dd literal, so its time of day is dropped and the
                // lower bound starts at midnight of that date.
                if (SDate != null)
                    StrTempTable += " and   b.OrderDate>='" + SDate.Value.ToString("yyyy-MM-dd") + "' ";


            }

            // With no text filter but IsDH above -1, the prefilter is every order that has a line
            // on this company's goods meeting the NoGoods condition. With IsDH -1 and no text
            // filter, no prefilter is built and the list covers all rows the where filter allows.
            if (StrTempTable == "" && IsDH > -1)
                StrTempTable = @"select distinct a.OrderId into #OrderTemp from DT_OrderGoods a
      inner join HW_GoodsDetail b on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c on  b.GoodsId=c.GoodsId    
      where c.CompanyId=@CompanyId " + strnogoods;

            // A null where is replaced so that its filter text and the RowCount output parameter
            // can still be produced.
            if (where == null)
                where = new RefParameterCollection();


            QueryService _Query = new QueryService();

            // OrderId is cast to int for the model. IsJoinState labels merged orders, and
            // CountryName falls back to RevCountry when null. StateName turns State and PostState
            // pairs into text and is null for pairs not listed, for example State 1 with PostState
            // 4. ErrorInfo is returned as a constant empty string.
            _Query.Fields = @"OrderId=cast(a.OrderId as int),PlatId=c.PlatType,a.ShopId,a.PlatOrderCode,a.JoinOrderCode,a.IsJoin,IsJoinState=case when a.IsJoin=1 then '[合并]' else '' end,a.GoodsNum,a.TotalPrice,a.MoneyCode,a.PostState,a.PostDate,a.FPDate,a.PrintState,a.MateState,a.State,a.OrderDate,a.InDate,a.CompanyId,a.IsBlank,a.CustomID,ErrorInfo='',
a.OrderState,c.ShopName,c.Country,StateName=case when a.State=1 and PostState=0 then '未发货' when a.State=1 and PostState=1 then '已发货' when a.State=1 and PostState=3 then '部分发货' when a.State=2  then '已结束'  when a.State=3  then '已取消' when a.State=1 and PostState=2 then '不允许发货' end,a.CountryCode,CountryName=case when a.CountryName is null then a.RevCountry else a.CountryName end,a.TrackState,a.IsSpare,a.IsSDan,a.BuyDate,a.RevName,a.RevProvince,a.escrowFee,a.Fee6,a.Fee7,a.Fee8,a.Post,a.PostFee";

            // #OrderTemp is joined only when a prefilter was built, because the table exists only
            // after that statement runs; the inner join limits the page to the prefiltered
            // OrderIds.
            if (StrTempTable != "")
                _Query.Tables = @"VW_Orders a with (nolock)  inner join #OrderTemp b on a.OrderId=b.OrderId inner join JC_Shop c with (nolock)  on a.ShopId=c.ShopId";
            else
                _Query.Tables = @"VW_Orders a with (nolock)  inner join JC_Shop c with (nolock)  on a.ShopId=c.ShopId";
            _Query.Filter = where.GetWhere(CommandType.Text);

            _Query.PageIndex = PageIndex;
            _Query.PageSize = PageSize;
            _Query.Sort = Sort;
            _Query.KeyName = "OrderId";

            string strSql = _Query.GetText();

            if (StrTempTable != "")
            {
                // The prefilter is placed in front of the paged query in one batch, so #OrderTemp
                // is created in the same session before the select that joins it.
                strSql = StrTempTable + "  " + strSql;
            }


            where.AddOutParameter("RowCount", DbType.Int32);

            List<DT_OrderListNew> list = null;
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            // The where collection's parameters are bound first, including the RowCount output
            // added after the filter text was built. The fixed search keys follow and are bound on
            // every call whichever branch ran, with empty strings for those not given.
            database.AddInParameter(dc, where);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@TrackCodeKey", System.Data.DbType.String, TrackCode ?? "");
            database.AddInParameter(dc, "@GoodsKey1", System.Data.DbType.String, goodsKey1);
            database.AddInParameter(dc, "@GoodsKey2", System.Data.DbType.String, goodsKey2);
            database.AddInParameter(dc, "@NameKey", System.Data.DbType.String, Name ?? "");

            DataTable dt = database.ExecuteDataTable(dc);
            // RowCount is read from the @RowCount output parameter only after the command has run;
            // dt holds the requested page.
            RowCount = Convert.ToInt32(dc.Parameters["@RowCount"].Value);
            list = DataTableExtension.ToList<DT_OrderListNew>(dt);


            return list;

        }

        /// <summary>
        /// 获取TM订单
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <param name="GoodsName"></param>
        /// <param name="where"></param>
        /// <param name="PageIndex"></param>
        /// <param name="PageSize"></param>
        /// <param name="Sort"></param>
        /// <param name="RowCount"></param>
        /// <returns></returns>
        public static List<DT_OrderListNew> GetListDT_OrderInfoForTM2_New(int CompanyId, string MName, string GoodsName, string SKU, string TrackCode, int IsSku, int IsDH, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount, string groupName = "")
        {

            // Same structure as GetListDT_OrderInfoForUser_New, with three differences: a raw SKU
            // text filter replaces the user-name filter, the fallback prefilter can filter by
            // MName and groupName, and extra address, store and fee columns are returned.
            string StrTempTable = "";

            string strnogoods = "";

            string goodsKey1 = "";
            string goodsKey2 = "";

            if (IsDH == 1)
                strnogoods = " and isnull(b.NoGoods,0)=1";
            if (IsDH == 0)
                strnogoods = " and isnull(b.NoGoods,0)=0";


            // Filters are tried in the order TrackCode, GoodsName, SKU, and the first non-empty
            // one builds the prefilter. The SKU case matches GoodsSku text on lines of this
            // company's orders, so it also finds lines not mapped to a SKU.
            if (TrackCode != "")
            {
                StrTempTable = @"select OrderId into #OrderTemp from  DT_TrackCodeApply  with (nolock)  
          where state=1 and TrackCode =@TrackCodeKey ";


            }

            else if (GoodsName != "")
            {
                //纯SKU查询
                if (GoodsName.Contains(" "))
                {
                    //包含空格--产品名称编码+空格+老编码
                    goodsKey1 = GoodsName.Split(' ')[0].Trim();
                    // Split on the first space, as in the user list: 'AB-12 red' gives 'AB-12' and
                    // 'red'.
                    goodsKey2 = GoodsName.Split(' ')[1].Trim();
                    StrTempTable = @"
select distinct OrderId  into #OrderTemp   from DT_OrderGoods a with (nolock) 
      inner join HW_GoodsDetail b on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c on  b.GoodsId=c.GoodsId    
          where c.CompanyId=@CompanyId " + strnogoods + " and (c.GoodsCode like '%'+@GoodsKey1+'%' or c.GoodsOldCode like '%'+@GoodsKey1+'%') and (b.TypeCode like '%'+@GoodsKey2+'%' or b.TypeDesc like '%'+@GoodsKey2+'%')";

                }
                else if (GoodsName.Contains("-"))
                {
                    // Split on hyphens when there is no space: 'AB-12' gives 'AB' and '12', and
                    // pieces after the second are ignored.
                    goodsKey1 = GoodsName.Split('-')[0].Trim();
                    goodsKey2 = GoodsName.Split('-')[1].Trim();
                    StrTempTable = @"
select distinct OrderId  into #OrderTemp  from DT_OrderGoods a with (nolock) 
      inner join HW_GoodsDetail b on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c on  b.GoodsId=c.GoodsId    
          where c.CompanyId=@CompanyId " + strnogoods + " and (c.GoodsCode like '%'+@GoodsKey1+'%' or c.GoodsOldCode like '%'+@GoodsKey1+'%') and (b.TypeCode like '%'+@GoodsKey2+'%' or b.TypeDesc like '%'+@GoodsKey2+'%')";


                }
                else
                {
                    // One key, as in the user list, with nolock hints on every table in both
                    // halves of the union.
                    goodsKey1 = GoodsName;
                    StrTempTable = @"
select distinct OrderId  into #OrderTemp   from (select  a.OrderId from DT_OrderGoods a with (nolock) 
      inner join HW_GoodsDetail b  with (nolock)  on a.DetailId=b.DetailId
      inner join HW_GoodsInfo c   with (nolock)  on  b.GoodsId=c.GoodsId    
          where c.CompanyId=@CompanyId " + strnogoods + @" and (c.GoodsName like '%'+@GoodsKey1+'%' or c.GoodsCode like '%'+@GoodsKey1+'%'or c.GoodsOldCode like '%'+@GoodsKey1+'%') 
            union
          select  OrderId from DT_OrderGoods  with (nolock)  where  DetailId=0 and   GoodsSKU like '%'+@GoodsKey1+'%')a";
                }


            }

            else if (SKU != "")
                StrTempTable = @"select distinct a.OrderId  into #OrderTemp  from DT_OrderGoods a with (nolock) 
         inner join  DT_OrderInfo b with (nolock)  on a.OrderId=b.OrderId 
where b.CompanyId=@CompanyId and a.GoodsSku like '%'+@SkuKey+'%'";

            // When no text filter built a prefilter, one is still built if IsDH is above -1 or
            // MName or groupName is non-empty. For each line it picks the per-platform user column
            // that matches the order's PlatId, joins that user's Name and GroupName, and keeps
            // orders with a matching line; a PlatId without a case gives a null user, which never
            // equals a name. If a text filter already built the prefilter, MName and groupName are
            // not applied.
            if (StrTempTable == "" && (IsDH > -1 || MName != "" || groupName != ""))
            {
                StrTempTable = @"select distinct z.OrderId into #OrderTemp  from (
                        select b.OrderId,b.muserid,u.Name as MName, u.GroupName from (
                        select a.OrderId , case when d.PlatId=2 then muserid  when d.PlatId=3 then guserid_ebay when d.PlatId=6 then guserid_wlmart when d.PlatId=15 then guserid_shopify when d.PlatId=18 then guserid_wayfair when d.PlatId=21 then guserid_sheIn when d.PlatId=22 then guserid_tiktok when d.PlatId=23 then guserid_temu end muserid from  DT_OrderGoods a  with (nolock) 
                        inner join HW_GoodsDetail b   with (nolock) on a.DetailId=b.DetailId
                        inner join HW_GoodsInfo c  with (nolock)  on  b.GoodsId=c.GoodsId    
                        inner join DT_OrderInfo d with (nolock) on a.OrderId=d.OrderId
                        where c.CompanyId=1 " + strnogoods + @" ) b left join JC_UserInfo u on b.muserid=u.UserId ) z where 1=1 ";

                // Both conditions can apply together and compare exactly. When neither is set,
                // only the NoGoods condition inside the subquery limits the result.
                if (!string.IsNullOrEmpty(MName))
                    StrTempTable += @" and z.MName=@MNameKey";
                if (!string.IsNullOrEmpty(groupName))
                    StrTempTable += @" and z.groupname=@GroupNameKey";
            }

            if (where == null)
                where = new RefParameterCollection();

            QueryService _Query = new QueryService();

            // Same computed columns as the user list, plus address, store and fee columns.
            // SaleUserId is read from WLSS and AddressType from RevFax.
            _Query.Fields = @"OrderId=cast(a.OrderId as int),PlatId=c.PlatType,a.ShopId,a.PlatOrderCode,a.JoinOrderCode,a.IsJoin,IsJoinState=case when a.IsJoin=1 then '[合并]' else '' end,a.GoodsNum,a.TotalPrice,a.MoneyCode,a.PostState,a.PostDate,a.FPDate,a.PrintState,a.MateState,a.State,a.OrderDate,a.InDate,a.CompanyId,a.IsBlank,a.CustomID,ErrorInfo='',
a.OrderState,c.ShopName,c.Country,StateName=case when a.State=1 and PostState=0 then '未发货' when a.State=1 and PostState=1 then '已发货' when a.State=1 and PostState=3 then '部分发货' when a.State=2  then '已结束'  when a.State=3  then '已取消' when a.State=1 and PostState=2 then '不允许发货' end,a.CountryCode,CountryName=case when a.CountryName is null then a.RevCountry else a.CountryName end,a.TrackState,a.IsSpare,a.IsSDan,a.BuyDate,a.RevName,a.RevProvince,a.escrowFee,a.Fee6,a.Fee7,a.Fee8,a.Post,a.PostFee,a.OrderOutDate,SaleUserId=a.WLSS,a.RevAddr,a.RevCity,a.RevPostCode,a.RevMoblie,a.RevPhone,a.RevCountry,a.StoreId,a.UpsFeeR,a.UpsFeeE,a.Fee11,a.Fee12,a.Fee13,a.RevFax as AddressType";

            if (StrTempTable != "")
                _Query.Tables = @"VW_Orders a with (nolock)  inner join #OrderTemp b on a.OrderId=b.OrderId inner join JC_Shop c with (nolock)  on a.ShopId=c.ShopId";
            else
                _Query.Tables = @"VW_Orders a with (nolock)  inner join JC_Shop c with (nolock)  on a.ShopId=c.ShopId";
            _Query.Filter = where.GetWhere(CommandType.Text);

            _Query.PageIndex = PageIndex;
            _Query.PageSize = PageSize;
            _Query.Sort = Sort;
            _Query.KeyName = "OrderId";

            string strSql = _Query.GetText();

            if (StrTempTable != "")
            {
                strSql = StrTempTable + "  " + strSql;
            }


            where.AddOutParameter("RowCount", DbType.Int32);

            List<DT_OrderListNew> list = null;
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, where);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@TrackCodeKey", System.Data.DbType.String, TrackCode ?? "");
            database.AddInParameter(dc, "@GoodsKey1", System.Data.DbType.String, goodsKey1);
            database.AddInParameter(dc, "@GoodsKey2", System.Data.DbType.String, goodsKey2);
            database.AddInParameter(dc, "@SkuKey", System.Data.DbType.String, SKU ?? "");
            database.AddInParameter(dc, "@MNameKey", System.Data.DbType.String, MName ?? "");
            database.AddInParameter(dc, "@GroupNameKey", System.Data.DbType.String, groupName ?? "");

            DataTable dt = database.ExecuteDataTable(dc);
            RowCount = Convert.ToInt32(dc.Parameters["@RowCount"].Value);
            list = DataTableExtension.ToList<DT_OrderListNew>(dt);


            return list;

        }
        #endregion

        #region 快递单打印

        /// <summary>
        /// Returns all JC_Express rows with no filter, mapped from the first table of the DataSet.
        /// </summary>
        public static List<JC_Express> GetExpressList()
        {
            string strSql = @"
select * from JC_Express 
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            DataSet ds = database.ExecuteDataSet(dc);
            return DataTableExtension.ToList<JC_Express>(ds.Tables[0]);

        }

        /// <summary>
        /// 查看订单明细（多个）
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_OrderModelNew> GetListUSMap4(string OrderIds)
        {
            // The id text is reduced to digits, commas and minus signs and inlined into the IN
            // list, so at least one id must survive or the statement will not parse. Orders
            // lacking a DT_OrderXXInfo row are dropped by the inner join.
            OrderIds = SafeIdList(OrderIds);
            string strSql = @"select a.OrderId,b.StoreId,a.Fee6,a.Fee7,a.Fee8,a.Fee10,a.Fee11,a.Fee12,a.Fee13,a.Fee14 from DT_OrderInfo a
inner join DT_OrderXXInfo b on a.OrderId=b.OrderId
where a.OrderId in (" + OrderIds + ")";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            DataTable dt = database.ExecuteDataTable(dc);

            List<DT_OrderModelNew> list = DataTableExtension.ToList<DT_OrderModelNew>(dt);

            return list;

        }
        /// <summary>
        /// 获取订单出错信息
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_OrderError> GetErrorList(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            // ErrorInfo joins the stored ErrorInfo and PostError, reading nulls as empty text so
            // one null part does not blank the other; for example, null and 'timeout' give
            // 'timeout'. Rows where both are null are skipped.
            string strSql = @"
select ErrorInfo=isnull(ErrorInfo,'')+isnull(PostError,''),OrderId from DT_OrderXXInfo where OrderId in (" + OrderIds + ") and  (ErrorInfo is not null or PostError is not null)";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderIds", System.Data.DbType.String, OrderIds);
            DataSet ds = database.ExecuteDataSet(dc);
            return DataTableExtension.ToList<DT_OrderError>(ds.Tables[0]);

        }


        #endregion

        #region 采购

        /// <summary>
        /// 采购
        /// </summary>
        /// <param name="OrderIds"></param>
        /// <returns></returns>
        public static List<HW_BuyLinkNew> GetListMBLinkOrder(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            // Each order line is joined through its SKU to its goods and shop. The buy-link
            // subquery collapses HW_BuyLink to one row per GoodsId and LinkDesc, taking the MAX of
            // Num, PM and Num2, and matches LinkDesc to the shop name. Lines with no such link
            // still appear with null link columns, while lines without a mapped SKU are dropped by
            // the inner joins.
            string strSql = "select SKU1=c.GoodsCode,f.*,a.OrderId,GoodsHJNum2=f.Num2,e.ShopId from DT_OrderGoods a with(nolock)\r\n" +
"inner join HW_GoodsDetail b  with(nolock) on a.DetailId=b.DetailId\r\n" +
"inner join HW_GoodsInfo c  with(nolock) on b.GoodsId=c.GoodsId\r\n" +
"inner join DT_OrderInfo d  with(nolock) on a.OrderId=d.OrderId\r\n" +
"inner join JC_Shop e with(nolock) on d.ShopId=e.ShopId\r\n" +
"left join (select GoodsId,LinkDesc,Num=MAX(Num),PM=MAX(PM),Num2=MAX(Num2) from  HW_BuyLink group by GoodsId,LinkDesc)f  on c.GoodsId=f.GoodsId and e.ShopName=f.LinkDesc\r\n" +
"where a.OrderId in  (" + OrderIds + ")";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            DataTable dt = database.ExecuteDataTable(dc);

            List<HW_BuyLinkNew> list = DataTableExtension.ToList<HW_BuyLinkNew>(dt);


            return list;

        }


        /// <summary>
        /// 根据订单PcID取得订单明细（订单增加Ids）
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_OrderGoodsListNew> GetOrderGoodsListNew2_New(string OrderIds)
        {
            List<DT_OrderGoodsListNew> list = null;

            OrderIds = SafeIdList(OrderIds);
            // The inner query builds one row per order line. The outer left join adds the Name and
            // GroupName of the user in the per-platform user column chosen by PlatId; these are
            // null when PlatId has no case. Lines whose DetailId matches no SKU still appear
            // through the left join, with GoodsName taken from the line itself.
            string strSql = @" select z.*,u.Name  as mname,u.GroupName from (
select a.Id,a.OrderId,a.DetailId,a.GoodsNum,a.RMBMoney,a.MoneyCode,LockNum=case when d.matestate=2 then a.GoodsNum else 0 end,a.PostInfo,GoodsName=case when b.DetailId is not null then b.GoodsName else a.GoodsName end,
GoodsSKU=b.TypeDesc,CKGoodsNum=isnull(b.WestNum,0),SpareNum=isnull(b.EastNum,0),GoodsInNum=isnull(b.GoodsInNum,0),GoodsInNum2=isnull(b.GoodsHJNum14,0),ChaseId=isnull(b.GoodsHJNum15,0),GoodsInNum3=isnull(b.GoodsInNum,0),GoodsLeftNum=isnull(b.WestNum,0)+isnull(b.EastNum,0)+isnull(b.GoodsHJNum14,0)+isnull(b.GoodsHJNum15,0)-isnull(b.GoodsPlanNum,0),
OutNum=case when d.State=2 then a.GoodsNum else 0 end,d.PlatId,productImgUrl2=a.productImgUrl,productImgUrl=case when d.PlatId<>2 and a.productImgUrl is not null and a.productImgUrl<>'' then a.productImgUrl when b.FirstImgUrl is not null and b.FirstImgUrl<>'' then b.FirstImgUrl else b.ImgUrl end,a.GoodsDesc,b.GoodsCode,b.GoodsOldCode,b.GoodsId,b.TypeCode,b.TypeDesc,a.OldTypeCode,a.OldTypeDesc,GoodsFee=a.GoodsFee+isnull(a.GoodsRate,0)*0.01*a.GoodsFee,a.TCFee,GoodsPrice=case when f.Price is not null and f.Price>0 then f.Price+isnull(f.PostPrice,0) else   b.InPrice end,b.Solid2,BGPrice=b.FeeRate,JoinOrderCode=e.RevFax,Weight=isnull(b.Weight2,0),PostionCode=cast(isnull(b.GoodsHJNum11,0) as nvarchar(10)),a.adfee,case when d.PlatId=2 then b.muserid   when d.PlatId=3 then b.guserid_ebay when d.PlatId=6 then b.guserid_wlmart 
when d.PlatId=15 then b.guserid_shopify when d.PlatId=18 then b.guserid_wayfair when d.PlatId=21 then b.guserid_sheIn when d.PlatId=22 then b.guserid_tiktok when d.PlatId=23 then b.guserid_temu end muserid ,b.WestNum,b.EastNum  from DT_OrderGoods a
inner join DT_OrderInfo d on a.OrderId=d.OrderId
inner join DT_OrderXXInfo e on a.OrderId=e.OrderId
left join (select c.GoodsName,c.GoodsCode,c.GoodsOldCode,ImgUrl=c.FirstImgUrl,d.*,c.InPrice,Solid2=c.Solid,FeeRate=isnull(c.FeeRate,0),c.Weight2,c.muserid,c.guserid_wlmart,c.guserid_shopify,c.guserid_ebay,c.guserid_wayfair,c.guserid_sheIn,c.guserid_tiktok,c.guserid_temu from HW_GoodsInfo c
inner join HW_GoodsDetail d on c.GoodsId=d.GoodsId)b on a.DetailId=b.DetailId
left join  (select OrderGoodsId,Price=MAX(price),PostPrice=MAX(PostPrice) from HW_GoodsInDetail where OrderGoodsId>0 group by OrderGoodsId) f on a.Id=f.OrderGoodsId
where  a.OrderId in (" + OrderIds + ")) z left join  JC_UserInfo u on z.muserid=u.UserId";



            // LockNum equals GoodsNum when the order's MateState is 2, and OutNum equals GoodsNum
            // when its State is 2. GoodsLeftNum is
            // WestNum+EastNum+GoodsHJNum14+GoodsHJNum15-GoodsPlanNum, for example 5+3+0+2-4=6.
            // GoodsFee adds GoodsRate percent, so 100 at rate 8 gives 108. GoodsPrice is the
            // inbound MAX Price plus MAX PostPrice for the line when Price is above 0, and
            // otherwise InPrice.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@OrderIds", System.Data.DbType.String, OrderIds);
            // productImgUrl prefers the line's own image when PlatId is not 2 and the image is
            // non-empty, then the SKU detail's FirstImgUrl, then the goods' FirstImgUrl.
            // productImgUrl2 always carries the line's raw image.
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<DT_OrderGoodsListNew>(ds.Tables[0]);

            return list;

        }
        #endregion

        #region 物流跟踪

        /// <summary>
        /// 从单号分配读取单号(带出重量)
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_TrackCodeApply> GetTrackCodeApplyList(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            // Only active (State 1) applications are returned. The scan join is limited to the
            // same orders and matched on tracking code, so Weight and ScanDate are null for codes
            // never scanned, and a code scanned more than once yields one row per scan.
            string strSql = @"
select a.OrderId,a.TrackCode,b.Weight,a.OrderCode,a.TrackType,ScanDate=b.InDate from DT_TrackCodeApply a with (nolock) 
left join DT_TrackCodeScan b with (nolock)  on a.TrackCode=b.TrackCode and b.OrderId in (" + OrderIds + @")
where a.State=1 and a.OrderId  in (" + OrderIds + ")";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderIds", System.Data.DbType.String, OrderIds);
            DataSet ds = database.ExecuteDataSet(dc);
            return DataTableExtension.ToList<DT_TrackCodeApply>(ds.Tables[0]);
        }
        #endregion

        #region 订单明细
        /// <summary>
        /// Returns one row per order with its stored fee breakdown. Orders without a DT_Fees row
        /// still appear because of the left join, with the DT_Fees columns read as 0.
        /// </summary>
        public static List<DT_Fees> GetOrderFees(string OrderIds)
        {
            List<DT_Fees> list = null;
            OrderIds = SafeIdList(OrderIds);
            string strSql = "select a.orderid,a.PlatId, a.TotalPrice,escrowFee=isnull(a.escrowFee,0),DR_BackFee=isnull(a.DR_BackFee,0),DR_PostFee=isnull(a.DR_PostFee,0),DR_SSFee=isnull(a.DR_SSFee,0),Ad_Fee=isnull(a.Ad_Fee,0),Other_Fee=isnull(a.Other_Fee,0),yj=isnull(b.yj,0),yf=isnull(b.yf,0),cb=isnull(b.cb,0),hwsf=isnull(b.hwsf,0),sjyf=isnull(b.sjyf,0),sjcb=isnull(b.sjcb,0),sjhwsf=isnull(b.sjhwsf,0),tc=isnull(b.tc,0),moneyrate=isnull(b.moneyrate,0),md=ISNULL(b.md,0),ck=ISNULL(b.ck,0),sjtc=isnull(b.sjtc,0), Isnull( b.SubsidyFee,0) SubsidyFee from DT_OrderInfo a with(nolock)\r\n" +
"left Join DT_Fees b with(nolock) on a.OrderId=b.orderid\r\n" +
"where a.OrderId in (" + OrderIds + ")";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<DT_Fees>(ds.Tables[0]);


            return list;

        }
        #endregion

        #region 商品配置

        /// <summary>
        /// Reads per-shop goods rows from DD_GoodsCodeData, optionally bounded by order date. Both
        /// bounds are inclusive and compare only the date part, so a row on the maxDate day is kept
        /// whatever its time.
        /// </summary>
        public static List<GoodsRankModel> GetGoodsRankModelList(string shopids, DateTime? maxDate, DateTime? minDate)
        {

            string sqldate = "";

            // The dates are inlined into the SQL text as literals, and a null bound adds no
            // condition.
            if (minDate != null)
                sqldate += " and CONVERT(date,OrderDate)>='" + minDate.Value.Date + "'";
            if (maxDate != null)
                sqldate += " and CONVERT(date,OrderDate)<='" + maxDate.Value.Date + "'";

            // shopids goes through the same filtering as order id lists and must keep at least one
            // id.
            shopids = SafeIdList(shopids);
            string strSql = " select ShopId,GoodsId,OrderDate,Int2 ,Int3 ,Int10,asin from DD_GoodsCodeData where ShopId in (" + shopids + ")" + sqldate;

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            DataTable dt = database.ExecuteDataTable(dc);
            List<GoodsRankModel> dlist = DataTableExtension.ToList<GoodsRankModel>(dt);

            return dlist;
        }
        #endregion

        #region 根据订单和产品关联-主料
        /// <summary>
        /// Returns the HW_JZLink rows for the goods on the given orders, one row per link and
        /// order; distinct removes repeats when several lines of an order map to the same goods.
        /// Lines without a mapped SKU, and goods without links, give no rows.
        /// </summary>
        public static List<HW_JZLink> GetListJZLinkOrder(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            string strSql = "select distinct d.*,a.OrderId from DT_OrderGoods a with(nolock)\r\n" +
"inner join HW_GoodsDetail b  with(nolock) on a.DetailId=b.DetailId\r\n" +
"inner join HW_GoodsInfo c  with(nolock) on b.GoodsId=c.GoodsId\r\n" +
"inner join HW_JZLink d   with(nolock) on c.GoodsId=d.GoodsId\r\n" +
"where a.OrderId in (" + OrderIds + ")";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            DataTable dt = database.ExecuteDataTable(dc);

            List<HW_JZLink> list = DataTableExtension.ToList<HW_JZLink>(dt);


            return list;

        }

        #endregion

        #region 分析管理
        /// <summary>
        ///  获取上周商品的AdSpend 
        /// </summary>
        /// <returns></returns>
        public static List<GoodAD_LastWeek_Spend> GetAllGoodWeekAdSpend()
        {
            // The aggregation runs inside the GetAllGoodsLastWeekADSpend procedure, which takes no
            // parameters; this method only maps its rows.
            Database db = DatabaseFactory.CreateDatabase();
            DbCommand proc = db.GetStoredProcCommand("GetAllGoodsLastWeekADSpend");
            DataTable dt = db.ExecuteDataTable(proc);
            List<GoodAD_LastWeek_Spend> list = DataTableExtension.ToList<GoodAD_LastWeek_Spend>(dt);

            return list;
        }
        #endregion

        #region AD管理
        /// <summary>
        ///  获取 订单中的商品近2天的Adsoend
        /// </summary>
        /// <returns></returns>

        public static List<GoodAD_LastWeek_Spend> GetGoodsLast2DayAdFeeListByOrders(string oids)
        {
            oids = SafeIdList(oids);
            // The first statement collects the distinct GoodsIds behind the orders' mapped lines
            // into #ls_1. Both statements run in one batch, so the second can join that temp
            // table.
            string sql = "select distinct b.GoodsId into #ls_1 from DT_OrderGoods a with (nolock)  inner join HW_GoodsDetail  b with (nolock)  on a.DetailId = b.DetailId  where OrderId in (" + oids + ") ";

            // Spend sums absolute ad fees, with null read as 0, for the single calendar day two
            // days before the server date, grouped by goods and shop; for example, fees of -3 and
            // 2 on that day give 5. Goods with no fee on that day return no row.
            sql += @"        select shopid, t1.goodsid,SUM(ABS(isnull(adfee, 0))) spend from AD_FeeList t1 inner join #ls_1 t2 on t1.goodsid=t2.GoodsId
                            where CONVERT(date, addate) = CONVERT(date, DATEADD(day, -2, GETDATE()))
                            group by t1.goodsid,shopid ";
            Database db = DatabaseFactory.CreateDatabase();
            DbCommand dc = db.GetSqlStringCommand(sql);
            DataTable dt = db.ExecuteDataTable(dc);
            List<GoodAD_LastWeek_Spend> list = DataTableExtension.ToList<GoodAD_LastWeek_Spend>(dt);

            return list;
        }
        #endregion

        #region 财务录入

        /// <summary>
        /// Returns all JC_Money rows without a company filter.
        /// </summary>
        public static List<JC_Money> GetMoneyList2()
        {
            string sql = @"

select * from JC_Money 
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_Money>(dt);

        }
        #endregion

        #region 公共

        /// <summary>
        /// 获取客服列表
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        public static List<JC_UserInfo> GetListUserInfoFromGroup2(int UserId, int iscp)
        {
            // The listed UserIds, or iscp 0, get every active user in departments 1, 27, 32 and
            // 33, with all columns. Otherwise a user who is the guserid of at least one active
            // user gets themself plus those users, and anyone else gets only themself; in those
            // two cases only UserId and Name are filled. For example, user 7, named as guserid on
            // users 8 and 9, gets 7, 8 and 9.
            string sql = @"
if @UserId=1 or  @UserId=51 or  @UserId=53 or @UserId=225 or @UserId=114 or @iscp=0
begin
select * from JC_UserInfo where state=1 and deptid in  (1,27,32,33)
end
else if(select count(0) from JC_UserInfo where  state=1 and guserid=@UserId)>0
begin
select  UserId,Name from JC_UserInfo where state=1 and userid=@UserId
union
select  UserId,Name from JC_UserInfo where state=1 and guserid=@UserId and userid<>@UserId
end
else
begin
select  UserId,Name from JC_UserInfo where state=1 and userid=@UserId
end
";
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            database.AddInParameter(dc, "@UserId", System.Data.DbType.Int32, UserId);
            database.AddInParameter(dc, "@iscp", System.Data.DbType.Int32, iscp);

            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_UserInfo>(dt);
        }

        /// <summary>
        /// 获取部门列表
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        public static List<JC_DepartMent> GetDepartList(int CompanyId, string DeptType)
        {
            List<JC_DepartMent> list = null;

            // Both CompanyId and DeptType must match exactly; no match gives an empty list.
            string strSql = @"select * from JC_DepartMent where CompanyId=@CompanyId and DeptType=@DeptType";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@DeptType", System.Data.DbType.String, DeptType);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<JC_DepartMent>(ds.Tables[0]);

            return list;

        }

        /// <summary>
        /// 获取平台基础编码
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static List<JC_BaseCodeDetail> GetPlatBaseCode(int CompanyID,string KeyName)
        {
            // CompanyID 0 returns the enabled codes of every company for the KeyName, while any
            // other value limits them to that company. Rows are ordered by SortNo.
            string sql = @"
select * from JC_BaseCodeDetail where KeyName=@KeyName and (@CompanyID=0 or CompanyID=@CompanyID) and IsUse=1 order by SortNo
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            database.AddInParameter(dc, "@CompanyID", System.Data.DbType.Int32, CompanyID);
            database.AddInParameter(dc, "@KeyName", System.Data.DbType.String, KeyName);

            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_BaseCodeDetail>(dt);

        }

        /// <summary>
        /// 获取订单出货物流类型列表
        /// </summary>
        /// <returns></returns>
        public static List<JC_ExpressType> GetExpressTypeList()
        {
            List<JC_ExpressType> list = null;

            // Returns all JC_ExpressType rows unfiltered.
            string strSql = @" select * from JC_ExpressType ";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<JC_ExpressType>(ds.Tables[0]);

            return list;
        }

        /// <summary>
        /// 获取可用仓库列表
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        public static List<CK_StoreHouse> GetUseStoreHouse(int CompanyId)
        {
            List<CK_StoreHouse> list = null;
            // Only the company's enabled houses are returned, with the default house first because
            // IsDefault sorts descending.
            string strSql = @"
select StoreId,StoreName,IsDefault,StoreType from CK_StoreHouse where CompanyId=@CompanyId and IsUse=1 order by IsDefault desc
";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);

            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<CK_StoreHouse>(ds.Tables[0]);

            return list;
        }

        /// <summary>
        /// 获取店铺列表
        /// </summary>
        /// <param name="UserId"></param>
        /// <param name="CompanyId"></param>
        /// <param name="PlatType"></param>
        /// <returns></returns>
        public static List<JC_Shop> GetShopListUser(int UserId, int PlatType, string UserType, string AllShop)
        {
            // By default only shops linked to the user in JC_ShopUser are listed. PlatType 0 means
            // any platform, and rows are ordered by PlatType.
            string sql = @"
select ShopId,ShopName,PlatType,DeptId,InDate,CompanyId,LevelGrade from JC_Shop where 
ShopId IN (SELECT ShopId from JC_ShopUser WHERE UserId=@UserId)
and (@PlatType=0 or PlatType=@PlatType) order by PlatType
";
            // AllShop '1', UserType 'M' or 'S', or UserId 48 or 51 switches the query to every
            // shop of CompanyId 1 instead of the user's linked shops.
            if (AllShop == "1" || UserType == "M" || UserType == "S" || UserId == 48 || UserId == 51)
                sql = @"
select ShopId,ShopName,PlatType,DeptId,InDate,CompanyId,LevelGrade from JC_Shop where CompanyId=1 and (@PlatType=0 or PlatType=@PlatType) order by PlatType
";



            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            database.AddInParameter(dc, "@UserId", System.Data.DbType.Int32, UserId);
            database.AddInParameter(dc, "@PlatType", System.Data.DbType.Int32, PlatType);
            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_Shop>(dt);

        }

        /// <summary>
        /// 获取留言模板
        /// </summary>
        /// <param name="CompanyId"></param>
        /// <returns></returns>
        public static List<LY_Templete> GetLY_TempleteList(int CompanyId)
        {
            // Reading has a side effect: when the company has no templates yet, every template of
            // CompanyId 0 is first copied to it, so later calls find the copies and skip the
            // insert.
            string sql = @"
if(select count(0) from LY_Templete where CompanyId=@CompanyId)=0
begin
INSERT INTO [LY_Templete]([TempName],[TempContent],[CompanyId])
select [TempName],[TempContent],CompanyId=@CompanyId from LY_Templete where CompanyId=0
end
select * from LY_Templete where CompanyId=@CompanyId
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<LY_Templete>(dt);
        }

        /// <summary>
        /// Returns the order's MateState with null read as 0. An unknown OrderId also yields 0,
        /// because Convert.ToInt32 turns the null scalar into 0.
        /// </summary>
        public static int IsOrderState(int OrderId)
        {
            string sql = @" select top 1 MateState=isnull(MateState,0) from  DT_OrderInfo where OrderId=@OrderId";
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);

            return Convert.ToInt32(database.ExecuteScalar(dc));
        }

        /// <summary>
        /// 取消订单操作
        /// </summary>
        /// <param name="OrderId"></param>
        public static void DeleteCancelOrder2(int OrderId, int InUserId)
        {

            // DT_OrderInfo and DT_OrderInfoNew get the same change: State 3, MateState and
            // PrintState reset to 0, and the acting user and time recorded. The merge fields are
            // also cleared, so the order leaves any merged group. GoodsPlanNum is not touched
            // here; UpdateCancelOrderGoodsForTM2 releases it.
            string strSql = @"
update  DT_OrderInfo set  state=3,updatedate=getdate(),MateState=0,PrintState=0,InUserId=@InUserId,IsJoin=0,IsJoinAddr=0,JoinOrderCode=null  where OrderId=@OrderId
update  DT_OrderInfoNew set  state=3,updatedate=getdate(),MateState=0,PrintState=0,InUserId=@InUserId,IsJoin=0,IsJoinAddr=0,JoinOrderCode=null  where OrderId=@OrderId

";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@InUserId", System.Data.DbType.Int32, InUserId);
            database.ExecuteNonQuery(dc);
        }
        /// <summary>
        /// 取消订单操作(订单明细记录变更，计算已配订单数)
        /// </summary>
        /// <param name="OrderId"></param>
        public static void UpdateCancelOrderGoodsForTM2(int OrderId, string InName, int CompanyId)
        {

            // The change log is written first, recording each mapped line going from GoodsNum to
            // 0. The planned quantity is then released by the same amount, summed per SKU (an
            // update from a join changes each HW_GoodsDetail row only once). Neither step changes
            // DT_OrderGoods, so both read the same quantities.
            string strSql = @"
INSERT INTO [DT_OrderGoodsChange]([InName],[NowDetailId],[OldDetailId],[InDate],[OrderId],[OldNum],[NowNum],[CompanyId])
select @InName,0,DetailId,getdate(),@OrderId,GoodsNum,0,@CompanyId from  DT_OrderGoods where   OrderId=@OrderId and DetailId>0


update b set b.GoodsPlanNum=b.GoodsPlanNum-a.GoodsNum from (select DetailId,GoodsNum=sum(GoodsNum) from DT_OrderGoods where OrderId=@OrderId group by DetailId) a
inner join HW_GoodsDetail b on a.DetailId=b.DetailId


";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@InName", System.Data.DbType.String, InName);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.ExecuteNonQuery(dc);
        }





        /// <summary>
        /// 获取币种
        /// </summary>
        /// <param name="CompanyID"></param>
        /// <returns></returns>
        public static List<JC_Money> GetMoneyList(int CompanyID)
        {
            string sql = @"
if @CompanyID=1
begin
select * from JC_Money 
where CompanyId=@CompanyID and PlatId=1
end
begin
select * from JC_Money 
where CompanyId=@CompanyID
end
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            database.AddInParameter(dc, "@CompanyID", System.Data.DbType.Int32, CompanyID);

            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_Money>(dt);

        }

        /// <summary>
        /// Lists the company's enabled express accounts with the express name and print template.
        /// LogisticsId 0 disables the logistics filter, and rows are ordered by
        /// JC_Express.LogisticsId.
        /// </summary>
        public static List<JC_ExpressDetail> GetExpressPostList(int CompanyID, int LogisticsId)
        {
            string sql = @"
select c.ExpressID,c.Name,c.PrintTemplateName from JC_ExpressPost a
--inner join JC_ExpressPostDetail b on a.ExpressPostID=b.ExpressPostID
inner join  JC_Express c on a.ExpressID=c.ExpressID
where a.CompanyId=@CompanyID and a.IsUse=1 and (@LogisticsId=0 or LogisticsId=@LogisticsId) order by  c.LogisticsId
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(sql);

            database.AddInParameter(dc, "@CompanyID", System.Data.DbType.Int32, CompanyID);
            database.AddInParameter(dc, "@LogisticsId", System.Data.DbType.Int32, LogisticsId);
            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_ExpressDetail>(dt);
        }



        #endregion

        /// <summary>
        /// 通过订单ID 获取订单的ad费
        /// </summary>
        /// <param name="orderid"></param>
        /// <returns></returns>
        public static decimal GetOrderAdFeeByOrderID(int orderid)
        {
            // Lines with a null adfee count as 0. SUM over an order without lines returns NULL,
            // which arrives as DBNull and is turned into 0 below.
            string strSql = @"select  SUM(ISNULL(adfee,0)) TotalAdfee from DT_OrderGoods where OrderId=@OrderId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, orderid);

            object s = database.ExecuteScalar(dc);
            return (s == null || s == DBNull.Value) ? decimal.Zero : Convert.ToDecimal(s);
        }
        #region 订单明细

        /// <summary>
        /// 取得订单
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static DT_OrderModelNew GetOrderModel2(int OrderId)
        {
            DT_OrderModelNew model = null;

            // Joins the order with its DT_OrderXXInfo row, so an order missing that row is not
            // found. ShopName comes from the GetShopName function, BoxFee is Fee10, and
            // IsSyncToWMS defaults to 1 when null.
            string strSql = @"select a.*,
b.TotalWeight,b.TotalSoild,b.MoneyType,b.CustomID,b.SKU,b.RevName,b.RevCountry,b.RevProvince,b.RevCity,b.RevArea,b.RevAddr,b.RevPhone,b.RevMoblie,b.RevMail,b.RevFax,b.RevPostCode,b.SendInfo,b.ErrorInfo,b.BuyRemark,b.LeaveWord,b.FeeType,b.IsRegister,b.Post,b.PostFee,b.GoodsFee,b.BankCode,b.BankNo,b.CustomBankCode,b.CustomType,b.ErrorImage,b.Channel,b.GoodsAddr,b.TrackCode,b.FontTrackCode,b.StoreId,b.PostInfo,b.OrderState,b.RevProvince,b.RevCity,b.RevArea,ShopName=[dbo].[GetShopName](a.ShopId),b.CountryCode,b.CountryName,b.PostError,b.SendAddr,b.PostOneCode,b.LogisticsId,b.RevProvinceCode,a.Fee6,a.Fee7,a.Fee8,BoxFee=a.Fee10,a.Fee11,a.Fee12,a.Fee13,a.Fee14,a.FactOrderFee,a.FactOrderCommison,a.FactOrderFax,b.Zone,a.UpsFeeR,a.UpsFeeE,isnull(a.IsSyncToWMS,1) IsSyncToWMS from DT_OrderInfo a with(nolock)
          inner join DT_OrderXXInfo b  with(nolock) on a.OrderId=b.OrderId
          where a.OrderId=@OrderId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);

            DataTable dt = database.ExecuteDataTable(dc);
            // No row gives a null model; only the first row is mapped.
            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<DT_OrderModelNew>(dt.Rows[0]);
            return model;

        }

        /// <summary>
        /// 返回备货信息
        /// </summary>
        /// <returns></returns>
        public static List<DT_OrderSpare> GetOrderSpareList(int OrderId)
        {
            // Returns every DT_OrderSpare row for the order; no rows give an empty list.
            string strSql = @"select * from DT_OrderSpare where  OrderId=@OrderId";
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);

            DataSet ds = database.ExecuteDataSet(dc);
            return DataTableExtension.ToList<DT_OrderSpare>(ds.Tables[0]);

        }

        /// <summary>
        /// 根据订单PcID取得订单明细
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_OrderMateGoods> GetOrderGoodsListNew(int OrderId)
        {
            List<DT_OrderMateGoods> list = null;

            // Returns one row per order line. The left joins keep unmapped lines (DetailId 0),
            // which SKUState marks. GoodsDesc is the code, TypeCode and bracketed TypeDesc, using
            // GoodsCode when non-empty and GoodsOldCode otherwise: 'A100' and '01' with 'Red' give
            // 'A100 01[Red]'. TypeDesc is filled from the line's own GoodsDesc, and GoodsPrice
            // from FeeRate.
            string strSql = @"
select a.Id,a.OrderId,d.PlatId,a.DetailId,a.GoodsNum,GoodsPrice=isnull(c.FeeRate,0),a.MoneyCode,a.LockNum,a.ChaseId,a.GoodsSKU,a.PostInfo,SKUState=case when a.DetailId>0 then '已经分配' else '未分配' end,GoodsName=case when c.GoodsName is null then a.GoodsName else c.GoodsName end,productImgUrl=case when productImgUrl is not null and productImgUrl<>'' then productImgUrl else '../images/no.jpg' end,TypeDesc=a.GoodsDesc,GoodsDesc=case when a.detailid<=0 then '' when  a.detailid>0 and c.GoodsCode is not null and c.GoodsCode<>'' then c.GoodsCode+' '+b.TypeCode+'['+b.TypeDesc+']' else c.GoodsOldCode+' '+b.TypeCode+'['+b.TypeDesc+']'  end,a.OldNum,c.GoodsCode,GoodsId=isnull(c.GoodsId,0),OldTypeDesc=case when  a.OldTypeDesc is not null and a.OldTypeDesc<>'' then '改为'+a.OldTypeDesc+'发' else '' end,a.OldTypeCode,Weight=case when  c.Weight2 is not null and c.Weight2>0 then c.Weight2 when  c.Weight is not null and c.Weight>0  then  c.Weight*0.035274 else null end,c.Width2,Length2=c.Long2,c.Height2,InPrice=isnull(c.InPrice,0),c.Solid, Weight2=case when a.Fee6>0 and (a.Fee6<=a.Fee7 or isnull(a.Fee7,0)<=0) and (a.Fee6<=a.Fee8 or isnull(a.Fee8,0)<=0) then a.Fee6 
 when a.Fee7>0 and (a.Fee7<=a.Fee6  or isnull(a.Fee6,0)<=0) and (a.Fee7<=a.Fee8  or isnull(a.Fee8,0)<=0) then a.Fee7 when a.Fee8>0 and (a.Fee8<=a.Fee6   or isnull(a.Fee6,0)<=0) and (a.Fee8<=a.Fee7  or isnull(a.Fee7,0)<=0) then a.Fee8  end,Price=case when d.Fee6>0 and (d.Fee6<=d.Fee7 or isnull(d.Fee7,0)<=0) and (d.Fee6<=d.Fee8 or isnull(d.Fee8,0)<=0) then d.Fee6 
 when d.Fee7>0 and (d.Fee7<=d.Fee6  or isnull(d.Fee6,0)<=0) and (d.Fee7<=d.Fee8  or isnull(d.Fee8,0)<=0) then d.Fee7 when d.Fee8>0 and (d.Fee8<=d.Fee6   or isnull(d.Fee6,0)<=0) and (d.Fee8<=d.Fee7  or isnull(d.Fee7,0)<=0) then d.Fee8 end,Solid=isnull(c.Solid,0)*isnull(a.GoodsNum,0) from DT_OrderGoods a
inner join DT_OrderInfo d on a.OrderId=d.OrderId
left join HW_GoodsDetail b on a.DetailId=b.DetailId
left join HW_GoodsInfo c on b.GoodsId=c.GoodsId
where a.OrderId=@OrderId
";

            // Weight uses Weight2 when above 0, else Weight times 0.035274 (200 gives 7.0548),
            // else null. Weight2 and Price pick the smallest positive of Fee6, Fee7 and Fee8, on
            // the line and on the order respectively; with Fee6 0, Fee7 5 and Fee8 3 the result is
            // 3. Ties go to the earlier fee, and all non-positive values give null. Solid is the
            // unit Solid times GoodsNum.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<DT_OrderMateGoods>(ds.Tables[0]);

            return list;

        }

        /// <summary>
        /// 获取全局设置的运费
        /// </summary>
        /// <returns></returns>
        public static DT_FeesTC GetModel_FeesTC()
        {
            // Returns the first State 1 row of DT_FeesTC, or null when there is none. With several
            // active rows, which one comes first is not fixed, since there is no ORDER BY.
            DT_FeesTC model = null;
            string strSql = @"
            select * from DT_FeesTC where state=1";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            DataSet ds = database.ExecuteDataSet(dc);
            if (ds.Tables[0].Rows.Count > 0)
            {
                model = DataTableExtension.ToModel<DT_FeesTC>(ds.Tables[0].Rows[0]);
            }
            return model;

        }
        /// <summary>
        /// Returns one row per inbound detail booked against a line of the order, with its storage
        /// position and prices. Lines with no inbound detail or no position give no row, and
        /// missing goods prices read as 0. GoodsPrice here carries GoodsRate.
        /// </summary>
        public static List<DT_OrderMateGoods> GetOrderGoodsPostionCode(int OrderId)
        {
            List<DT_OrderMateGoods> list = null;

            string strSql = @"
select d.PlatId,b.Id,c.PostionCode,Price=isnull(a.Price,0),PostPrice=isnull(a.PostPrice,0),HWCFee=isnull(a.HWCFee,0),InPrice=isnull(f.InPrice,0),GoodsPrice=isnull(a.GoodsRate,0) from  HW_GoodsInDetail a
inner join DT_OrderGoods b on a.OrderGoodsId=b.Id
inner join CK_StorePostion c on a.PostionId=c.PostionId
inner join DT_OrderInfo d on b.OrderId=d.OrderId
left join HW_GoodsDetail e on b.DetailId=e.DetailId
left join HW_GoodsInfo f on e.GoodsId=f.GoodsId
where b.OrderId=@OrderId 
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<DT_OrderMateGoods>(ds.Tables[0]);

            return list;

        }


        /// <summary>
        /// 根据订单PcID取得单号订单明细（订单增加Ids）
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_TrackCodeApplyNew> GetOrderTrackCodeNew(int OrderId, string JoinOrderCode)
        {
            List<DT_TrackCodeApplyNew> list = null;

            // A non-empty JoinOrderCode lists the active codes of the whole merged group by
            // OrderCode. An empty or null one lists only this order's codes, because a comparison
            // with null is not true and falls to the else branch. Scans are matched on both
            // OrderId and TrackCode, Weight is returned as text, and TrackType 3 gets a label.
            string strSql = @"
if @JoinOrderCode<>''
begin
select a.Id,a.PostId,a.TrackType,a.TrackCode,a.TrackCode2,a.GetDate,a.InName,a.OrderId,a.State,a.UpdateTime,a.OrderCode,a.OldPostFee,a.ScanState,TrackTypeName=case when a.TrackType=3 then '空包裹' else '' end,convert(nvarchar(100), b.Weight) as Weight,b.PostFee,ScanDate=b.InDate,a.SKU,Weight2=a.Weight,a.Long,a.Width,a.Height,a.OrderCode2,ScanName=c.Name from DT_TrackCodeApply a with(nolock)
left join DT_TrackCodeScan b  with(nolock) on a.OrderId=b.OrderId and a.TrackCode=b.TrackCode
left Join JC_UserInfo c with(nolock) on b.SureUserId=c.UserId
where a.OrderCode=@JoinOrderCode and a.state=1 
end
else
begin
select a.Id,a.PostId,a.TrackType,a.TrackCode,a.TrackCode2,a.GetDate,a.InName,a.OrderId,a.State,a.UpdateTime,a.OrderCode,a.OldPostFee,a.ScanState,TrackTypeName=case when a.TrackType=3 then '空包裹' else '' end,convert(nvarchar(100), b.Weight) as Weight,b.PostFee,ScanDate=b.InDate,a.SKU,Weight2=a.Weight,a.Long,a.Width,a.Height,a.OrderCode2,ScanName=c.Name from DT_TrackCodeApply a with(nolock)
left join DT_TrackCodeScan b  with(nolock) on a.OrderId=b.OrderId and a.TrackCode=b.TrackCode
left Join JC_UserInfo c with(nolock) on b.SureUserId=c.UserId
where a.OrderId=@OrderId and a.state=1
end
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@JoinOrderCode", System.Data.DbType.String, JoinOrderCode);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<DT_TrackCodeApplyNew>(ds.Tables[0]);


            return list;

        }

        /// <summary>
        /// 取得订单明细
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_SpareFee> GetListSpareFee(int OrderId)
        {


            // Returns every DT_SpareFee row for the order; no rows give an empty list.
            string strSql = @"select * from DT_SpareFee where OrderId=@OrderId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            DataTable dt = database.ExecuteDataTable(dc);

            List<DT_SpareFee> list = DataTableExtension.ToList<DT_SpareFee>(dt);

            return list;


        }
        /// <summary>
        /// 取得订单重量差异验证信息
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static DT_PostVote GetModel_PostVote(int OrderId)
        {
            DT_PostVote model = null;

            // Only the first vote found for the order is read, and the batch returns its header
            // and its detail rows as two result sets. With no vote, @Id stays null and both sets
            // are empty.
            string strSql = @"
             declare @Id int
            select top 1 @Id=Id from DT_PostVote where OrderId=@OrderId
            select * from DT_PostVote where Id=@Id
            select * from DT_PostVoteDetail where mid=@Id";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);

            DataSet ds = database.ExecuteDataSet(dc);
            // The detail list is attached only when a header exists; otherwise callers get null
            // rather than an empty model.
            if (ds.Tables[0].Rows.Count > 0)
            {
                model = DataTableExtension.ToModel<DT_PostVote>(ds.Tables[0].Rows[0]);
                model.list = DataTableExtension.ToList<DT_PostVoteDetail>(ds.Tables[1]);
            }
            return model;

        }

        /// <summary>
        /// 返回退款退货
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static DT_OrderBackMoneyApply GetOrderBackMoneyModel2(int OrderId, int CompanyId)
        {
            DT_OrderBackMoneyApply model = null;

            // The record is returned only when the order belongs to CompanyId. BackStateName maps
            // BackState 1 to 4 to text and any other value to a default label. OrderPrice comes
            // from the order's TotalPrice, not from the stored value.
            string strSql = @"select a.Id,a.OrderId,a.OrderCode,a.GoodsCode,a.BackReason1,a.BackReason2,a.BackReason3,a.Remark,OrderPrice=c.TotalPrice,a.BackPrice,a.PlanPrice,a.FactPrice,a.InName,a.InUserId,a.DeptName,a.DeptRemark,a.CompanyRemark,a.CompanyRemark2,a.CompanyName1,a.Indate,a.CompanyDate1,a.CompanyDate2,a.CompanyAgree1,a.CompanyAgree2,a.CompanyUserId,a.ShopId,a.MoneyCode1,a.MoneyCode2,a.MoneyCode3,a.MoneyCode4,a.ImageIds,a.BackDate,a.PostCode,a.PostFee,a.PostFee2,a.BackState,a.BackState2,a.BackType,a.OrderState,a.GoodState,a.BackAdvise,a.BackAdvise2,c.OrderDate,BackStateName=case when a.BackState=2 then '外箱破损重新包装入库' when a.BackState=1 then '正常入库' when a.BackState=3 then '破损报废' when a.BackState=4 then '丢失' else '未到货' end,b.ShopName from DT_OrderBackMoneyApply a inner join jc_shop b on a.ShopId=b.ShopId inner join DT_OrderInfo c on a.OrderId=c.OrderId where a.OrderId=@OrderId and c.CompanyId=@CompanyId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);

            DataTable dt = database.ExecuteDataTable(dc);
            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<DT_OrderBackMoneyApply>(dt.Rows[0]);
            return model;

        }


        /// <summary>
        /// Reads resources by an id list that goes through SafeIdList; the list must keep at least
        /// one id.
        /// </summary>
        public static List<JC_Resource> GetListJC_Resource(string Ids)
        {
            Ids = SafeIdList(Ids);
            string strSql = @"select a.id,a.Type,a.FileName,a.FileUrl,a.FileSize,a.ExtType,a.FileKeyWord,a.CreateTime,a.UpdateTime,a.State,a.ItemName,a.InUserId,a.CompanyId from JC_Resource a where Id in (" + Ids + ")";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            DataTable dt = database.ExecuteDataTable(dc);
            return DataTableExtension.ToList<JC_Resource>(dt);
        }


        /// <summary>
        /// 增加订单信息
        /// </summary>
        /// <param name="Model"></param>
        public static void UpdateOrderBaseInfo23(DT_OrderModelSave Model)
        {
            // When JoinOrderCode is set, every order in the merged group gets the same states,
            // error text and StoreId. A null JoinOrderCode falls to the single-order branch.
            string strSql = @"
if @JoinOrderCode<>''
begin
Update DT_OrderInfo set PostState=@PostState,IsFba=@IsFba,MoneyState=@MoneyState,IsSyncToWMS=@IsSyncToWMS   where JoinOrderCode=@JoinOrderCode
Update a set a.[ErrorInfo]=@ErrorInfo,a.StoreId=@StoreId from DT_OrderXXInfo a
inner join DT_OrderInfo b on a.OrderId=b.OrderId
where b.JoinOrderCode=@JoinOrderCode

Update DT_OrderInfoNew set PostState=@PostState,IsFba=@IsFba,MoneyState=@MoneyState   where JoinOrderCode=@JoinOrderCode
Update a set a.[ErrorInfo]=@ErrorInfo,a.StoreId=@StoreId from DT_OrderXXInfoNew a
inner join DT_OrderInfoNew b on a.OrderId=b.OrderId
where b.JoinOrderCode=@JoinOrderCode
end
else
begin
Update [DT_OrderInfo] set PostState=@PostState,IsFba=@IsFba,MoneyState=@MoneyState,IsSyncToWMS=@IsSyncToWMS where OrderId=@OrderId
Update [DT_OrderXXInfo] set [ErrorInfo]=@ErrorInfo,StoreId=@StoreId where OrderId=@OrderId

Update [DT_OrderInfoNew] set PostState=@PostState,IsFba=@IsFba,MoneyState=@MoneyState where OrderId=@OrderId
Update [DT_OrderXXInfoNew] set [ErrorInfo]=@ErrorInfo,StoreId=@StoreId where OrderId=@OrderId
end
update DT_OrderInfo set escrowFee=@escrowFee  where OrderId=@OrderId
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, Model.OrderId);
            database.AddInParameter(dc, "@ErrorInfo", System.Data.DbType.String, Model.ErrorInfo);


            database.AddInParameter(dc, "@PostState", System.Data.DbType.Int32, Model.PostState);
            database.AddInParameter(dc, "@IsFba", System.Data.DbType.Int32, Model.IsFba);
            // escrowFee is written after the if/else and only to the DT_OrderInfo row of OrderId,
            // so in a merged group the other orders keep their own value. IsSyncToWMS is also
            // written only to DT_OrderInfo, never to the New tables.
            database.AddInParameter(dc, "@escrowFee", System.Data.DbType.Decimal, Model.escrowFee);
            database.AddInParameter(dc, "@MoneyState", System.Data.DbType.Int32, Model.MoneyState);
            database.AddInParameter(dc, "@JoinOrderCode", System.Data.DbType.String, Model.JoinOrderCode);
            database.AddInParameter(dc, "@StoreId", System.Data.DbType.Int32, Model.StoreId);
            database.AddInParameter(dc, "@IsSyncToWMS", System.Data.DbType.Int32, Model.IsSyncToWMS);

            database.ExecuteNonQuery(dc);
        }
        /// <summary>
        /// Resolves a country by matching the same input against Name, EnglishName or Code. The
        /// first match is returned without a defined order, and null is returned when nothing
        /// matches.
        /// </summary>
        public static DT_Country GetCountryCode(string CountryName)
        {
            DT_Country model = null;

            string StrSql = @"
select top 1 Code,CountryName=Name,EnglishName  from JC_Country where  Name=@CountryName or EnglishName=@CountryName or Code=@CountryName 
";
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(StrSql);
            database.AddInParameter(dc, "@CountryName", System.Data.DbType.String, CountryName);
            DataTable dt = database.ExecuteDataTable(dc);

            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<DT_Country>(dt.Rows[0]);


            return model;
        }


        /// <summary>
        /// 修改订单地址
        /// </summary>
        /// <param name="Model"></param>
        public static void UpdateOrderAddr2(DT_OrderModel Model)
        {
            // DT_OrderXXInfo and DT_OrderXXInfoNew receive the same address fields for the order,
            // and every listed field is overwritten.
            string strSql = @"
Update [DT_OrderXXInfo] set [RevName]=@RevName,CustomID=@CustomID,[RevCountry]=@RevCountry,RevMail=@RevMail,[RevAddr]=@RevAddr,[RevPhone]=@RevPhone,[RevMoblie]=@RevMoblie,[RevPostCode]=@RevPostCode,RevProvince=@RevProvince,RevCity=@RevCity,RevArea=@RevArea,CountryCode=@CountryCode,CountryName=@CountryName where OrderId=@OrderId

Update [DT_OrderXXInfoNew] set [RevName]=@RevName,CustomID=@CustomID,[RevCountry]=@RevCountry,RevMail=@RevMail,[RevAddr]=@RevAddr,[RevPhone]=@RevPhone,[RevMoblie]=@RevMoblie,[RevPostCode]=@RevPostCode,RevProvince=@RevProvince,RevCity=@RevCity,RevArea=@RevArea,CountryCode=@CountryCode,CountryName=@CountryName where OrderId=@OrderId

";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, Model.OrderId);
            database.AddInParameter(dc, "@RevName", System.Data.DbType.String, Model.RevName);
            database.AddInParameter(dc, "@RevCountry", System.Data.DbType.String, Model.RevCountry);
            database.AddInParameter(dc, "@RevAddr", System.Data.DbType.String, Model.RevAddr);
            database.AddInParameter(dc, "@RevPhone", System.Data.DbType.String, Model.RevPhone);
            database.AddInParameter(dc, "@CustomID", System.Data.DbType.String, Model.CustomID);
            database.AddInParameter(dc, "@RevMoblie", System.Data.DbType.String, Model.RevMoblie);
            database.AddInParameter(dc, "@RevMail", System.Data.DbType.String, Model.RevMail);
            database.AddInParameter(dc, "@RevPostCode", System.Data.DbType.String, Model.RevPostCode);
            database.AddInParameter(dc, "@RevProvince", System.Data.DbType.String, Model.RevProvince);
            database.AddInParameter(dc, "@RevCity", System.Data.DbType.String, Model.RevCity);
            database.AddInParameter(dc, "@RevArea", System.Data.DbType.String, Model.RevArea);

            database.AddInParameter(dc, "@CountryCode", System.Data.DbType.String, Model.CountryCode);
            database.AddInParameter(dc, "@CountryName", System.Data.DbType.String, Model.CountryName);

            database.ExecuteNonQuery(dc);
        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public static int Save_BlackName(DT_BlackName Model)
        {


            // An id above 0 updates that record; otherwise a new row is inserted and
            // SCOPE_IDENTITY gives its id. The id is returned either way, so an update of an id
            // with no row still returns that id.
            string strSql = @"
if @id>0
begin
Update [DT_BlackName] set [RevName]=@RevName,[RevCountry]=@RevCountry,[RevProvince]=@RevProvince,[RevAddr]=@RevAddr,[RevPhone]=@RevPhone,[RevMoblie]=@RevMoblie,[RevCity]=@RevCity,[orderid]=@orderid,[userid]=@userid where id=@id
end
else
begin
INSERT INTO [DT_BlackName]([RevName],[RevCountry],[RevProvince],[RevAddr],[RevPhone],[RevMoblie],[RevCity],[orderid],[userid])values(@RevName,@RevCountry,@RevProvince,@RevAddr,@RevPhone,@RevMoblie,@RevCity,@orderid,@userid)
set @id=SCOPE_IDENTITY()
end
select @id";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@id", System.Data.DbType.Int32, Model.id);
            database.AddInParameter(dc, "@RevName", System.Data.DbType.String, Model.RevName);
            database.AddInParameter(dc, "@RevCountry", System.Data.DbType.String, Model.RevCountry);
            database.AddInParameter(dc, "@RevProvince", System.Data.DbType.String, Model.RevProvince);
            database.AddInParameter(dc, "@RevAddr", System.Data.DbType.String, Model.RevAddr);
            database.AddInParameter(dc, "@RevPhone", System.Data.DbType.String, Model.RevPhone);
            database.AddInParameter(dc, "@RevMoblie", System.Data.DbType.String, Model.RevMoblie);
            database.AddInParameter(dc, "@RevCity", System.Data.DbType.String, Model.RevCity);
            database.AddInParameter(dc, "@orderid", System.Data.DbType.String, Model.orderid);
            database.AddInParameter(dc, "@userid", System.Data.DbType.Int32, Model.userid);

            return Convert.ToInt32(database.ExecuteScalar(dc));
        }
        #endregion

        /// <summary>
        /// for订单分配，订单编辑，添加采购
        /// </summary>
        /// <param name="GoodsCode"></param>
        /// <param name="TypeCode"></param>
        /// <returns></returns>
        public static List<HW_GoodsSKUModel> GetGoodsModelFromGoodsCode(int TJ, int CompanyId, string GoodsCode, string TypeCode)
        {
            List<HW_GoodsSKUModel> list = null;

            // TJ selects the search. TJ 1 with a TypeCode finds up to 50 SKUs with that exact
            // TypeCode on goods whose code or old code equals GoodsCode, and TJ 1 with an empty
            // TypeCode returns up to 300 SKUs of those goods. TJ 2 matches GoodsCode as a
            // substring of the goods name, and TJ 3 matches it within any of SKU1 to SKU10. TJ
            // must be 1, 2 or 3, and TypeCode non-null when TJ is 1, so that one select runs and a
            // first result table exists.
            string strSql = @"
if @TJ=1 and @TypeCode<>''
begin
select top 50 a.DetailId,a.TypeCode,a.TypeDesc,a.GoodsId,b.GoodsCode,b.GoodsOldCode,b.GoodsName,a.GoodsNum from HW_GoodsDetail a
inner join HW_GoodsInfo b on a.GoodsId=b.GoodsId
where b.CompanyId=@CompanyId and  (b.GoodsCode=@GoodsCode or b.GoodsOldCode=@GoodsCode) and a.TypeCode=@TypeCode order by b.GoodsId,a.TypeCode
end
else if @TJ=1 and @TypeCode=''
begin
select top 300 a.DetailId,a.TypeCode,a.TypeDesc,a.GoodsId,b.GoodsCode,b.GoodsOldCode,b.GoodsName,a.GoodsNum from HW_GoodsDetail a
inner join HW_GoodsInfo b on a.GoodsId=b.GoodsId
where b.CompanyId=@CompanyId and  (b.GoodsCode=@GoodsCode or b.GoodsOldCode=@GoodsCode) order by b.GoodsId,a.TypeCode
end
else if @TJ=2
begin
select top 300 a.DetailId,a.TypeCode,a.TypeDesc,a.GoodsId,b.GoodsCode,b.GoodsOldCode,b.GoodsName,a.GoodsNum from HW_GoodsDetail a
inner join HW_GoodsInfo b on a.GoodsId=b.GoodsId
where b.CompanyId=@CompanyId and  b.GoodsName like  '%'+@GoodsCode+'%' order by b.GoodsId,a.TypeCode
end
else if @TJ=3
begin
select top 300 a.DetailId,a.TypeCode,a.TypeDesc,a.GoodsId,b.GoodsCode,b.GoodsOldCode,b.GoodsName,a.GoodsNum from HW_GoodsDetail a
inner join HW_GoodsInfo b on a.GoodsId=b.GoodsId
where   b.CompanyId=@CompanyId and  (a.SKU1 like '%'+@GoodsCode+'%' or a.SKU2 like '%'+@GoodsCode+'%' or a.SKU3 like '%'+@GoodsCode+'%' or a.SKU4 like '%'+@GoodsCode+'%' or a.SKU5 like '%'+@GoodsCode+'%' or a.SKU6 like '%'+@GoodsCode+'%' or a.SKU7 like '%'+@GoodsCode+'%' or a.SKU8 like '%'+@GoodsCode+'%' or a.SKU9 like '%'+@GoodsCode+'%' or a.SKU10 like '%'+@GoodsCode+'%') order by b.GoodsId,a.TypeCode
end
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@TJ", System.Data.DbType.Int32, TJ);
            database.AddInParameter(dc, "@GoodsCode", System.Data.DbType.String, GoodsCode);
            database.AddInParameter(dc, "@TypeCode", System.Data.DbType.String, TypeCode);

            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<HW_GoodsSKUModel>(ds.Tables[0]);


            return list;

        }

        /// <summary>
        /// 取得明细信息
        /// </summary>
        /// <param name="GoodsId"></param>
        /// <param name="TypeCode"></param>
        /// <returns></returns>
        public static string GetGoodsDetailTypeDesc(int GoodsId, string TypeCode)
        {
            // Returns the TypeDesc of the first matching variant. No row, or a null value, gives
            // an empty string through Convert.ToString.
            string strSql = "select top 1 TypeDesc from HW_GoodsDetail where GoodsId=@GoodsId and TypeCode=@TypeCode";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@GoodsId", System.Data.DbType.Int32, GoodsId);
            database.AddInParameter(dc, "@TypeCode", System.Data.DbType.String, TypeCode);

            return Convert.ToString(database.ExecuteScalar(dc));

        }

        /// <summary>
        /// 取得商品SKU详情用于快递标签打印
        /// </summary>
        /// <param name="id"></param>
        public static HW_GoodsSPDetail GetGoodsDetailForTM(int DetailId)
        {
            HW_GoodsSPDetail model = null;

            // Returns the variant and goods codes for one SKU, or null when DetailId matches
            // nothing.
            string strSql = @"
SELECT TypeCode,TypeDesc,b.GoodsCode,b.GoodsOldCode FROM [HW_GoodsDetail] a
inner join HW_GoodsInfo  b on a.GoodsId=b.GoodsId
WHERE DetailId=@DetailId
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@DetailId", System.Data.DbType.Int32, DetailId);

            DataTable dt = database.ExecuteDataTable(dc);
            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<HW_GoodsSPDetail>(dt.Rows[0]);

            return model;

        }

        /// <summary>
        /// 更换SKU
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<DT_OrderGoods> GetOrderChangeGoods(int OrderId, int Id)
        {


            List<DT_OrderGoods> list = null;
            // Lists the order's mapped lines with their SKU codes; Id 0 means all lines, and any
            // other Id means that one line. GoodsCode falls back to GoodsOldCode only when
            // GoodsCode is null, not when it is empty.
            string strSql = @"
select a.DetailId,b.TypeCode,b.TypeDesc,GoodsCode=isnull(c.GoodsCode,c.GoodsOldCode)  from DT_OrderGoods a
inner join HW_GoodsDetail b on a.DetailId=b.DetailId
inner join HW_GoodsInfo c on b.GoodsId=c.GoodsId
where a.DetailId>0 and a.OrderId=@OrderId and (@Id=0 or a.Id=@Id)";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", System.Data.DbType.Int32, Id);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<DT_OrderGoods>(ds.Tables[0]);
            return list;


        }

        /// <summary>
        /// 取得采购ID集合
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static List<JC_UserInfo> GetOrderChangeNotice(int DetailId)
        {
            List<JC_UserInfo> list = null;

            // Returns the creators of open purchases (GoodsState below 2, State below 3) of this
            // SKU. It does so only while GoodsNum+GoodsInNum-GoodsPlanNum is above 0 and
            // GoodsInNum is above 0; for example, 2+5-4=3 qualifies. A creator appears once per
            // purchase, so duplicates are possible.
            string strSql = @"
select UserId=a.InUserId from CG_Purchase a
inner join CG_PurchaseGoods b on a.ChaseId=b.ChaseId
inner join HW_GoodsDetail c  on b.GoodsDetailId=c.DetailId
where c.DetailId=@DetailId and a.GoodsState<2 and a.State<3 and  (c.GoodsNum+c.GoodsInNum-c.GoodsPlanNum)>0 and c.GoodsInNum>0";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@DetailId", System.Data.DbType.Int32, DetailId);

            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<JC_UserInfo>(ds.Tables[0]);

            return list;


        }


        /// <summary>
        /// 保存
        /// </summary>
        /// <returns></returns>
        public static int SaveOpenMess(JC_OpenMess Model)
        {
            // An Id above 0 updates that message; otherwise the message is inserted together with
            // InUserId, and the new id comes from SCOPE_IDENTITY. The update does not change
            // InUserId, and the id is returned in both cases.
            string strSql = @"
if @Id>0
begin
Update [JC_OpenMess] set [Content]=@Content,[IsRead]=@IsRead,[OpenDate]=@OpenDate,[Target]=@Target,[Type]=@Type,[UserType]=@UserType,[UserId]=@UserId,[Url]=@Url,[MenuName]=@MenuName where Id=@Id
end
else
begin
INSERT INTO [JC_OpenMess]([Content],[IsRead],[OpenDate],[Target],[Type],[UserType],[UserId],[Url],[MenuName],InUserId)values(@Content,@IsRead,@OpenDate,@Target,@Type,@UserType,@UserId,@Url,@MenuName,@InUserId)
set @Id=SCOPE_IDENTITY()
end
select @Id";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", System.Data.DbType.Int32, Model.Id);
            database.AddInParameter(dc, "@Content", System.Data.DbType.String, Model.Content);
            database.AddInParameter(dc, "@IsRead", System.Data.DbType.Int32, Model.IsRead);
            database.AddInParameter(dc, "@OpenDate", System.Data.DbType.DateTime, Model.OpenDate);
            database.AddInParameter(dc, "@Target", System.Data.DbType.Int32, Model.Target);
            database.AddInParameter(dc, "@Type", System.Data.DbType.Int32, Model.Type);
            database.AddInParameter(dc, "@UserType", System.Data.DbType.String, Model.UserType);
            database.AddInParameter(dc, "@UserId", System.Data.DbType.Int32, Model.UserId);
            database.AddInParameter(dc, "@Url", System.Data.DbType.String, Model.Url);
            database.AddInParameter(dc, "@MenuName", System.Data.DbType.String, Model.MenuName);
            database.AddInParameter(dc, "@InUserId", System.Data.DbType.String, Model.InUserId);
            return Convert.ToInt32(database.ExecuteScalar(dc));
        }


        /// <summary>
        /// 保存小包物流运费
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        public static int Save_SpareFee(DT_SpareFee Model)
        {
            // Same upsert pattern: an Id above 0 updates the row, otherwise a new row is inserted.
            // The returned value is the Id used or created.
            string strSql = @"
if @Id>0
begin
Update [DT_SpareFee] set [OrderId]=@OrderId,[Sku]=@Sku,[Weight]=@Weight,[Long]=@Long,[Width]=@Width,[Height]=@Height,[Fee1]=@Fee1,[Fee2]=@Fee2,[Fee3]=@Fee3,[InDate]=@InDate,[InUserId]=@InUserId where Id=@Id
end
else
begin
INSERT INTO [DT_SpareFee]([OrderId],[Sku],[Weight],[Long],[Width],[Height],[Fee1],[Fee2],[Fee3],[InDate],[InUserId])values(@OrderId,@Sku,@Weight,@Long,@Width,@Height,@Fee1,@Fee2,@Fee3,@InDate,@InUserId)
set @Id=SCOPE_IDENTITY()
end
select @Id";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", System.Data.DbType.Int32, Model.Id);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, Model.OrderId);
            database.AddInParameter(dc, "@Sku", System.Data.DbType.String, Model.Sku);
            database.AddInParameter(dc, "@Weight", System.Data.DbType.String, Model.Weight);
            database.AddInParameter(dc, "@Long", System.Data.DbType.String, Model.Long);
            database.AddInParameter(dc, "@Width", System.Data.DbType.String, Model.Width);
            database.AddInParameter(dc, "@Height", System.Data.DbType.String, Model.Height);
            database.AddInParameter(dc, "@Fee1", System.Data.DbType.Decimal, Model.Fee1);
            database.AddInParameter(dc, "@Fee2", System.Data.DbType.Decimal, Model.Fee2);
            database.AddInParameter(dc, "@Fee3", System.Data.DbType.Decimal, Model.Fee3);
            database.AddInParameter(dc, "@InDate", System.Data.DbType.DateTime, Model.InDate);
            database.AddInParameter(dc, "@InUserId", System.Data.DbType.Int32, Model.InUserId);
            return Convert.ToInt32(database.ExecuteScalar(dc));
        }

        /// <summary>
        /// 更新UPS运费
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="postfee"></param>
        /// <param name="postid"></param>
        public static void UpdateOrderUPSPostFee(int orderid, decimal postfee, int postid, string upslog)
        {
            string strSql = "";

            // postid 241 stores the fee in UpsFeeR and 242 stores it in UpsFeeE; both also replace
            // UpsFeelog with upslog.
            if (postid == 241)
            {
                strSql = @" update DT_OrderInfo set UpsFeeR=@postfee,UpsFeelog=@upslog where OrderId=@orderid";
            }
            else if (postid == 242)
            {
                strSql = @" update DT_OrderInfo set UpsFeeE=@postfee,UpsFeelog=@upslog where OrderId=@orderid";
            }

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@postfee", System.Data.DbType.Decimal, postfee);
            database.AddInParameter(dc, "@orderid", System.Data.DbType.Int32, orderid);
            database.AddInParameter(dc, "@upslog", System.Data.DbType.String, upslog);

            database.ExecuteNonQuery(dc);

        }
        /// <summary>
        /// 更新UPS运费日志
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="upslog"></param>
        public static void UpdateOrderUPSLog(int orderid, string upslog)
        {
            // Replaces only the log text, leaving both fee columns unchanged.
            string strSql = "update DT_OrderInfo set UpsFeelog=@upslog where OrderId=@orderid";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@orderid", System.Data.DbType.Int32, orderid);
            database.AddInParameter(dc, "@upslog", System.Data.DbType.String, upslog);

            database.ExecuteNonQuery(dc);

        }

        /// <summary>
        /// 更新订单是否销售采购
        /// </summary>
        /// <param name="Model"></param>
        public static void UpdateOrderBuyDateForTM2(int OrderId, int GoodsNum)
        {
            // The check looks at every mapped line's SKU, with nulls read as 0. If any still has
            // stock after planning (GoodsNum+GoodsInNum-GoodsPlanNum above 0), BuyDate is set to
            // now only when it is null, so the first date is kept. Otherwise BuyDate is cleared.
            // GoodsNum is written in both branches, to DT_OrderInfo and DT_OrderInfonew alike.
            string strSql = @"
if(select COUNT(0) from DT_OrderGoods a
inner join HW_GoodsDetail b on a.DetailId=b.DetailId
where a.OrderId=@OrderId and isnull(b.GoodsNum,0)+isnull(b.GoodsInNum,0)-isnull(b.GoodsPlanNum,0)>0)>0
begin
update  DT_OrderInfo set  BuyDate=GETDATE() where OrderId=@OrderId and BuyDate is null
update  DT_OrderInfonew set  BuyDate=GETDATE() where OrderId=@OrderId and BuyDate is null
update  DT_OrderInfo set GoodsNum=@GoodsNum where OrderId=@OrderId 
update  DT_OrderInfonew set GoodsNum=@GoodsNum where OrderId=@OrderId
end
else
begin
update  DT_OrderInfo set  BuyDate=null,GoodsNum=@GoodsNum where OrderId=@OrderId
update  DT_OrderInfonew set  BuyDate=null,GoodsNum=@GoodsNum where OrderId=@OrderId
end
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@GoodsNum", System.Data.DbType.Int32, GoodsNum);
            database.ExecuteNonQuery(dc);

        }
        /// <summary>
        /// 获取快递Model
        /// </summary>
        /// <param name="ExpressID"></param>
        /// <returns></returns>
        public static TradeModel.JC_ExpressPost GetExpressModel(int CompanyId, int ExpressID)
        {
            TradeModel.JC_ExpressPost model = null;
            // The company's own account for the express is preferred. When it has none, the shared
            // row with CompanyId 0 is returned, and null is returned when neither exists.
            string strSql = @"
if(select count(0) from [JC_ExpressPost] a
inner  join JC_Express c on a.ExpressID=c.ExpressID
where a.ExpressID=@ExpressID and a.CompanyId=@CompanyId)>0
begin
select a.ExpressPostID,a.ExpressID,a.CompanyId,a.Name,c.PostType,a.IsUse,a.UserCode,a.CheckCode,a.operationtype,a.customercode,a.vipcode,a.clcttype,a.DefaultAddr,a.client_id,a.client_secret,a.refresh_token,a.GetTime,a.Code,a.redirect_uri,c.EName,c.LogisticsId from [JC_ExpressPost] a
inner  join JC_Express c on a.ExpressID=c.ExpressID
where a.ExpressID=@ExpressID and a.CompanyId=@CompanyId
end
else
begin
select a.ExpressPostID,a.ExpressID,a.CompanyId,a.Name,c.PostType,a.IsUse,a.UserCode,a.CheckCode,a.operationtype,a.customercode,a.vipcode,a.clcttype,a.DefaultAddr,a.client_id,a.client_secret,a.refresh_token,a.GetTime,a.Code,a.redirect_uri,c.EName,c.LogisticsId from [JC_ExpressPost] a
inner  join JC_Express c on a.ExpressID=c.ExpressID
where a.ExpressID=@ExpressID and a.CompanyId=0
end
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@ExpressID", System.Data.DbType.Int32, ExpressID);

            DataTable dt = database.ExecuteDataTable(dc);
            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<TradeModel.JC_ExpressPost>(dt.Rows[0]);

            return model;
        }

        /// <summary>
        /// 取得订单列表
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        public static List<TradeManageNew.DT_OrderExpressModel> GetOrderModelList(string OrderIds)
        {
            List<TradeManageNew.DT_OrderExpressModel> list = null;

            OrderIds = SafeIdList(OrderIds);
            // RevProvince prefers RevProvinceCode and falls back to the province name when the
            // code is null. Orders without a DT_OrderXXInfo row are left out.
            string strSql = @"select  a.OrderId,a.PlatOrderCode,a.JoinOrderCode,a.OrderCode,a.TotalPrice,a.MoneyCode,b.RevAddr,b.RevMail,b.RevCountry,b.RevPhone,b.RevMoblie,ISNULL(b.RevProvinceCode,b.RevProvince) RevProvince,b.RevPhone,b.CountryCode,b.RevCity,b.RevArea,b.Post,b.RevMail,b.LogisticsId,b.RevName,b.RevPostCode,b.CountryName,a.State,b.CustomID,a.PlatId from DT_OrderInfo a
          inner join DT_OrderXXInfo b on a.OrderId=b.OrderId
          where a.OrderId in (" + OrderIds + ")";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<TradeManageNew.DT_OrderExpressModel>(ds.Tables[0]);

            return list;

        }

        /// <summary>
        /// 取得明细
        /// </summary>
        /// <param name="OrderIds"></param>
        /// <returns></returns>
        public static List<TradeManageNew.DT_OrderGoodsNew> GetOrderGoodsList2(string OrderIds)
        {
            List<TradeManageNew.DT_OrderGoodsNew> list = null;

            OrderIds = SafeIdList(OrderIds);
            // Only lines mapped to a SKU appear, because of the inner joins. Weight prefers the
            // SKU detail's weight and falls back to the goods' weight, GoodsSKU is the detail's
            // sku1, and sendname comes from the order's shop.
            string strSql = @"
select a.Id,a.OrderId,a.DetailId,a.GoodsNum,f.GoodsName,f.GoodsCode,Weight=case when  e.Weight is not null then e.Weight else f.Weight end,f.Weight2,f.Height,f.Long,f.Width,f.Height2,f.Long2,f.Width2,GoodsSKU=e.sku1,g.sendname from DT_OrderGoods a
inner join DT_OrderInfo d on a.OrderId=d.OrderId
inner join HW_GoodsDetail e on a.DetailId=e.DetailId 
inner join HW_GoodsInfo f on e.GoodsId=f.GoodsId
inner join jc_shop g on d.shopid=g.shopid
where  a.OrderId in (" + OrderIds + ")";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderIds", System.Data.DbType.String, OrderIds);
            DataSet ds = database.ExecuteDataSet(dc);
            list = DataTableExtension.ToList<TradeManageNew.DT_OrderGoodsNew>(ds.Tables[0]);

            return list;

        }

        /// <summary>
        /// 保存物流单号发货
        /// </summary>
        /// <param name="Model"></param>
        public static void SaveTrackCodeApply(DT_TrackCodeApplyNew Model)
        {
            // @LogisticsId is replaced by the express's LogisticsId when JC_Express has that
            // PostId; otherwise it keeps the model's value. A non-empty PostError is recorded and
            // TrackState is left alone; otherwise the error is cleared and TrackState is set to 1.
            // Both XXInfo tables are updated, and then one DT_TrackCodeApply row is always
            // inserted.
            string strSql = @"
select top 1 @LogisticsId=LogisticsId from JC_Express where ExpressId=@PostId
if @PostError is not null and @PostError<>''
begin
update  DT_OrderXXInfo set LogisticsId=@LogisticsId,PostError=@PostError,Post=@PostId where OrderId=@OrderId
update  DT_OrderXXInfoNew set LogisticsId=@LogisticsId,PostError=@PostError,Post=@PostId where OrderId=@OrderId
end
else
begin
update  DT_OrderXXInfo set LogisticsId=@LogisticsId,PostError=null,TrackState=1,Post=@PostId where OrderId=@OrderId
update  DT_OrderXXInfoNew set LogisticsId=@LogisticsId,PostError=null,TrackState=1,Post=@PostId where OrderId=@OrderId
end
INSERT INTO [DT_TrackCodeApply]([PostId],[TrackType],[TrackCode],[TrackCode2],[GetDate],[InName],[OrderId],[State],[UpdateTime],[OrderCode],[SKU],[Weight],[Long],[Width],[Height],[OrderCode2],LabelUrl)values(@PostId,@TrackType,@TrackCode,@TrackCode2,@GetDate,@InName,@OrderId,@State,@UpdateTime,@OrderCode,@SKU,@Weight,@Long,@Width,@Height,@OrderCode2,@LabelUrl)
set @Id=SCOPE_IDENTITY()
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.AddInParameter(dc, "@Id", System.Data.DbType.Int32, Model.Id);
            database.AddInParameter(dc, "@LogisticsId", System.Data.DbType.Int32, Model.LogisticsId);
            database.AddInParameter(dc, "@PostId", System.Data.DbType.Int32, Model.PostId);
            database.AddInParameter(dc, "@TrackType", System.Data.DbType.Int32, Model.TrackType);
            database.AddInParameter(dc, "@TrackCode", System.Data.DbType.String, Model.TrackCode);
            database.AddInParameter(dc, "@TrackCode2", System.Data.DbType.String, Model.TrackCode2);
            database.AddInParameter(dc, "@GetDate", System.Data.DbType.DateTime, Model.GetDate);
            database.AddInParameter(dc, "@InName", System.Data.DbType.String, Model.InName);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, Model.OrderId);
            database.AddInParameter(dc, "@State", System.Data.DbType.Int32, Model.State);
            database.AddInParameter(dc, "@UpdateTime", System.Data.DbType.DateTime, Model.UpdateTime);
            database.AddInParameter(dc, "@OrderCode", System.Data.DbType.String, Model.OrderCode);
            database.AddInParameter(dc, "@IsSpare", System.Data.DbType.Int32, Model.IsSpare);
            database.AddInParameter(dc, "@JoinOrderCode", System.Data.DbType.String, Model.JoinOrderCode);
            database.AddInParameter(dc, "@PostError", System.Data.DbType.String, Model.PostError);
            database.AddInParameter(dc, "@LabelUrl", System.Data.DbType.String, Model.LabelUrl);
            database.AddInParameter(dc, "@SKU", System.Data.DbType.String, Model.SKU);
            // The @Weight column is filled from Model.Weight2.
            database.AddInParameter(dc, "@Weight", System.Data.DbType.String, Model.Weight2);
            database.AddInParameter(dc, "@Long", System.Data.DbType.String, Model.Long);
            database.AddInParameter(dc, "@Width", System.Data.DbType.String, Model.Width);
            database.AddInParameter(dc, "@Height", System.Data.DbType.String, Model.Height);
            database.AddInParameter(dc, "@OrderCode2", System.Data.DbType.String, Model.OrderCode2);

            database.ExecuteNonQuery(dc);




        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="OrderId"></param>
        /// <param name="FeeLTL"></param>
        /// <returns></returns>
        public static int Save_OrderLTLFee(int OrderId, decimal FeeLTL)
        {
            // The fee is stored first, and ComputerOrderFee_Order then runs in the same batch, so
            // its recalculation sees the new FeeLTL. The final select makes the call return 1.
            string strSql = @"
Update [DT_OrderInfo] set [FeeLTL]=@FeeLTL  where OrderId=@OrderId
exec [dbo].[ComputerOrderFee_Order]  @OrderId
select 1";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@FeeLTL", System.Data.DbType.Decimal, FeeLTL);
            return Convert.ToInt32(database.ExecuteScalar(dc));
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        public static int Save_ErrorJH(int JHError, string JHRemark, int OrderId)
        {


            // Returns the OrderId passed in, whether or not a row was updated.
            string strSql = @"

Update [DT_OrderInfo] set [JHError]=@JHError,[JHRemark]=@JHRemark where OrderId=@OrderId
select @OrderId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.AddInParameter(dc, "@JHError", System.Data.DbType.Int32, JHError);
            database.AddInParameter(dc, "@JHRemark", System.Data.DbType.String, JHRemark);

            return Convert.ToInt32(database.ExecuteScalar(dc));
        }
        /// <summary>
        /// 更新订单赠送物流
        /// </summary>
        /// <param name="orderid"></param>
        /// <param name="WLSS"></param>
        public static void UpdateOrderWLSS(int orderid, int WLSS)
        {

            // Writes WLSS for one order; GetListDT_OrderInfoForTM2_New returns this value as
            // SaleUserId.
            string strSql = @"
            update  DT_OrderInfo set WLSS=@WLSS where orderid=@orderid";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@orderid", System.Data.DbType.Int32, orderid);
            database.AddInParameter(dc, "@WLSS", System.Data.DbType.Int32, WLSS);

            database.ExecuteNonQuery(dc);

        }

        /// <summary>
        /// 删除订单重量差异验证信息
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        public static void Delete_PostVote(int OrderId)
        {

            // Deletes the first vote found for the order and its detail rows. With no vote, @Id is
            // null and both deletes match nothing.
            string strSql = @"
             declare @Id int
            select top 1 @Id=Id from DT_PostVote where OrderId=@OrderId
            delete from DT_PostVote where Id=@Id
            delete from DT_PostVoteDetail where mid=@Id";



            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);


            database.ExecuteNonQuery(dc);




        }


        /// <summary>
        /// 保存订单重量差异验证信息
        /// </summary>
        /// <returns></returns>
        public static int Save_PostVote(DT_PostVote Model)
        {


            // The existing vote is looked up by OrderId and replaces the passed Id. When one is
            // found it is updated and its detail rows are deleted; otherwise a new header is
            // inserted. When no vote exists, @Id keeps Model.Id, so a new record needs Model.Id 0.
            // indate is set only on insert.
            string strSql = @"
select top 1 @Id=Id from DT_PostVote where OrderId=@OrderId
if @Id>0
begin
Update [DT_PostVote] set [OrderId]=@OrderId,[trackcode]=@trackcode,[ActualWeightAmount]=@ActualWeightAmount,[ActualWeightUnits]=@ActualWeightUnits,[RatedWeightAmount]=@RatedWeightAmount,[RatedWeightUnits]=@RatedWeightUnits,[DimLength]=@DimLength,[DimWidth]=@DimWidth,[DimHeight]=@DimHeight,[DimDivisor]=@DimDivisor,[DimUnit]=@DimUnit,[ZoneCode]=@ZoneCode,[bigdifference]=@bigdifference,[result]=@result,[sku]=@sku,[inname]=@inname,[fee1]=@fee1,[fee2]=@fee2,[fee3]=@fee3,[fee4]=@fee4,[fee5]=@fee5,[int1]=@int1,[int2]=@int2,[int3]=@int3,[str1]=@str1,[str2]=@str2,[str3]=@str3,[NetChargeAmount]=@NetChargeAmount,[estimatefee]=@estimatefee where Id=@Id
delete from DT_PostVoteDetail where mid=@Id
end
else
begin
INSERT INTO [DT_PostVote]([OrderId],[trackcode],[ActualWeightAmount],[ActualWeightUnits],[RatedWeightAmount],[RatedWeightUnits],[DimLength],[DimWidth],[DimHeight],[DimDivisor],[DimUnit],[ZoneCode],[bigdifference],[result],[sku],[indate],[inname],[fee1],[fee2],[fee3],[fee4],[fee5],[int1],[int2],[int3],[str1],[str2],[str3],[NetChargeAmount],[estimatefee])values(@OrderId,@trackcode,@ActualWeightAmount,@ActualWeightUnits,@RatedWeightAmount,@RatedWeightUnits,@DimLength,@DimWidth,@DimHeight,@DimDivisor,@DimUnit,@ZoneCode,@bigdifference,@result,@sku,@indate,@inname,@fee1,@fee2,@fee3,@fee4,@fee5,@int1,@int2,@int3,@str1,@str2,@str3,@NetChargeAmount,@estimatefee)
set @Id=SCOPE_IDENTITY()
end
select @Id";



            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", System.Data.DbType.Int32, Model.Id);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, Model.OrderId);
            database.AddInParameter(dc, "@trackcode", System.Data.DbType.String, Model.trackcode);
            database.AddInParameter(dc, "@ActualWeightAmount", System.Data.DbType.Decimal, Model.ActualWeightAmount);
            database.AddInParameter(dc, "@ActualWeightUnits", System.Data.DbType.String, Model.ActualWeightUnits);
            database.AddInParameter(dc, "@RatedWeightAmount", System.Data.DbType.Decimal, Model.RatedWeightAmount);
            database.AddInParameter(dc, "@RatedWeightUnits", System.Data.DbType.String, Model.RatedWeightUnits);
            database.AddInParameter(dc, "@DimLength", System.Data.DbType.Decimal, Model.DimLength);
            database.AddInParameter(dc, "@DimWidth", System.Data.DbType.Decimal, Model.DimWidth);
            database.AddInParameter(dc, "@DimHeight", System.Data.DbType.Decimal, Model.DimHeight);
            database.AddInParameter(dc, "@DimDivisor", System.Data.DbType.Decimal, Model.DimDivisor);
            database.AddInParameter(dc, "@DimUnit", System.Data.DbType.String, Model.DimUnit);
            database.AddInParameter(dc, "@ZoneCode", System.Data.DbType.Decimal, Model.ZoneCode);
            database.AddInParameter(dc, "@bigdifference", System.Data.DbType.Decimal, Model.bigdifference);
            database.AddInParameter(dc, "@result", System.Data.DbType.String, Model.result);
            database.AddInParameter(dc, "@sku", System.Data.DbType.String, Model.sku);
            database.AddInParameter(dc, "@indate", System.Data.DbType.DateTime, Model.indate);
            database.AddInParameter(dc, "@inname", System.Data.DbType.String, Model.inname);
            database.AddInParameter(dc, "@fee1", System.Data.DbType.Decimal, Model.fee1);
            database.AddInParameter(dc, "@fee2", System.Data.DbType.Decimal, Model.fee2);
            database.AddInParameter(dc, "@fee3", System.Data.DbType.Decimal, Model.fee3);
            database.AddInParameter(dc, "@fee4", System.Data.DbType.Decimal, Model.fee4);
            database.AddInParameter(dc, "@fee5", System.Data.DbType.Decimal, Model.fee5);
            database.AddInParameter(dc, "@int1", System.Data.DbType.Int32, Model.int1);
            database.AddInParameter(dc, "@int2", System.Data.DbType.Int32, Model.int2);
            database.AddInParameter(dc, "@int3", System.Data.DbType.Int32, Model.int3);
            database.AddInParameter(dc, "@str1", System.Data.DbType.String, Model.str1);
            database.AddInParameter(dc, "@str2", System.Data.DbType.String, Model.str2);
            database.AddInParameter(dc, "@str3", System.Data.DbType.String, Model.str3);
            database.AddInParameter(dc, "@NetChargeAmount", System.Data.DbType.Decimal, Model.NetChargeAmount);
            database.AddInParameter(dc, "@estimatefee", System.Data.DbType.Decimal, Model.estimatefee);
            // id is the header id from either branch, and it becomes mid for each detail row.
            int id = Convert.ToInt32(database.ExecuteScalar(dc));

            //增加运费明细
            strSql = @"INSERT INTO [DT_PostVoteDetail]([mid],[TrackingIDChargDescription],[TrackingIDChargeAmount])values(@mid,@TrackingIDChargDescription,@TrackingIDChargeAmount)";

            // Details are re-inserted one row per item of Model.list with a single reused command;
            // clearing the parameters on each pass stops the same names being added twice. An
            // empty list leaves the vote with no details.
            dc = database.GetSqlStringCommand(strSql);
            foreach (DT_PostVoteDetail d in Model.list)
            {
                dc.Parameters.Clear();
                database.AddInParameter(dc, "@mid", System.Data.DbType.Int32, id);
                database.AddInParameter(dc, "@TrackingIDChargDescription", System.Data.DbType.String, d.TrackingIDChargDescription);
                database.AddInParameter(dc, "@TrackingIDChargeAmount", System.Data.DbType.Decimal, d.TrackingIDChargeAmount);
                database.ExecuteNonQuery(dc);
            }

            return id;
        }

        /// <summary>
        /// 保存
        /// </summary>
        /// <param name="Model"></param>
        /// <returns></returns>
        public static int SaveBackMoneyApply2(int BackState, DT_OrderBackMoneyApply Model)
        {
            //判断是否修改了备注，如果修改了采销备注，则设置未查看状态
            string strSql = @"
declare @BackAdvise3 nvarchar(1000),@BackAdvise4 nvarchar(1000),@IsRead int
set @IsRead=1
select top 1 @Id=Id,@BackAdvise3=isnull(BackAdvise,''),@BackAdvise4=isnull(BackAdvise2,'') from DT_OrderBackMoneyApply where OrderId=@OrderId
if @BackAdvise<>'' and @BackAdvise3<>@BackAdvise
begin
set @IsRead=0
end
if @BackAdvise2<>'' and @BackAdvise4<>@BackAdvise2
begin
set @IsRead=2
end


if @Id>0
begin
Update [DT_OrderBackMoneyApply] set [GoodsCode]=@GoodsCode,[BackReason1]=@BackReason1,[BackReason2]=@BackReason2,[BackReason3]=@BackReason3,[Remark]=@Remark,[OrderPrice]=@OrderPrice,[BackPrice]=@BackPrice,[PlanPrice]=@PlanPrice,[FactPrice]=@FactPrice,[DeptName]=@DeptName,[DeptRemark]=@DeptRemark,[ShopId]=@ShopId,[MoneyCode1]=@MoneyCode1,[MoneyCode2]=@MoneyCode2,[MoneyCode3]=@MoneyCode3,[MoneyCode4]=@MoneyCode4,BackDate=@BackDate,ImageIds=@ImageIds,[PostCode]=@PostCode,[PostFee]=@PostFee,[BackState]=@BackState,[PostFee2]=@PostFee2,[BackState2]=@BackState2,[BackType]=@BackType,[OrderState]=@OrderState,[GoodState]=@GoodState,[BackAdvise]=@BackAdvise,[BackAdvise2]=@BackAdvise2,IsRead=@IsRead where Id=@Id
end
else
begin
INSERT INTO [DT_OrderBackMoneyApply]([OrderId],[OrderCode],[GoodsCode],[BackReason1],[BackReason2],[BackReason3],[Remark],[OrderPrice],[BackPrice],[PlanPrice],[FactPrice],[InName],[InUserId],[DeptName],[DeptRemark],[CompanyRemark],[CompanyRemark2],[CompanyName1],[Indate],[CompanyDate1],[CompanyDate2],[CompanyAgree1],[CompanyAgree2],[CompanyUserId],[ShopId],[MoneyCode1],[MoneyCode2],[MoneyCode3],[MoneyCode4],[ImageIds],[BackDate],[PostCode],[PostFee],[PostFee2],[BackState],[BackState2],[BackType],[OrderState],[GoodState],[BackAdvise],[BackAdvise2])values(@OrderId,@OrderCode,@GoodsCode,@BackReason1,@BackReason2,@BackReason3,@Remark,@OrderPrice,@BackPrice,@PlanPrice,@FactPrice,@InName,@InUserId,@DeptName,@DeptRemark,@CompanyRemark,@CompanyRemark2,@CompanyName1,@Indate,@CompanyDate1,@CompanyDate2,@CompanyAgree1,@CompanyAgree2,@CompanyUserId,@ShopId,@MoneyCode1,@MoneyCode2,@MoneyCode3,@MoneyCode4,@ImageIds,@BackDate,@PostCode,@PostFee,@PostFee2,@BackState,@BackState2,@BackType,@OrderState,@GoodState,@BackAdvise,@BackAdvise2)
set @Id=SCOPE_IDENTITY()
end
select @Id";
            // BackState 0 replaces the whole upsert with a delete of the order's refund records
            // and returns 1. Any other value runs the upsert, which finds the existing record by
            // OrderId and so overrides Model.Id.
            if (BackState == 0)
            {
                strSql = @"
delete from DT_OrderBackMoneyApply where OrderId=@OrderId
select 1
";
            }

            // IsRead starts at 1. It becomes 0 when a non-empty BackAdvise differs from the stored
            // one, and 2 when a non-empty BackAdvise2 differs; the second check wins, so changing
            // both gives 2. Only the update writes IsRead, so a newly inserted record gets no
            // IsRead from this batch.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", System.Data.DbType.Int32, Model.Id);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, Model.OrderId);
            database.AddInParameter(dc, "@OrderCode", System.Data.DbType.String, Model.OrderCode);
            database.AddInParameter(dc, "@GoodsCode", System.Data.DbType.String, Model.GoodsCode);
            database.AddInParameter(dc, "@BackReason1", System.Data.DbType.String, Model.BackReason1);
            database.AddInParameter(dc, "@BackReason2", System.Data.DbType.String, Model.BackReason2);
            database.AddInParameter(dc, "@BackReason3", System.Data.DbType.String, Model.BackReason3);
            database.AddInParameter(dc, "@Remark", System.Data.DbType.String, Model.Remark);
            database.AddInParameter(dc, "@OrderPrice", System.Data.DbType.Decimal, Model.OrderPrice);
            database.AddInParameter(dc, "@BackPrice", System.Data.DbType.Decimal, Model.BackPrice);
            database.AddInParameter(dc, "@PlanPrice", System.Data.DbType.Decimal, Model.PlanPrice);
            database.AddInParameter(dc, "@FactPrice", System.Data.DbType.Decimal, Model.FactPrice);
            database.AddInParameter(dc, "@InName", System.Data.DbType.String, Model.InName);
            database.AddInParameter(dc, "@InUserId", System.Data.DbType.Int32, Model.InUserId);
            database.AddInParameter(dc, "@DeptName", System.Data.DbType.String, Model.DeptName);
            database.AddInParameter(dc, "@DeptRemark", System.Data.DbType.String, Model.DeptRemark);
            database.AddInParameter(dc, "@CompanyRemark", System.Data.DbType.String, Model.CompanyRemark);
            database.AddInParameter(dc, "@CompanyRemark2", System.Data.DbType.String, Model.CompanyRemark2);
            database.AddInParameter(dc, "@CompanyName1", System.Data.DbType.String, Model.CompanyName1);
            database.AddInParameter(dc, "@Indate", System.Data.DbType.DateTime, Model.Indate);
            database.AddInParameter(dc, "@CompanyDate1", System.Data.DbType.DateTime, Model.CompanyDate1);
            database.AddInParameter(dc, "@CompanyDate2", System.Data.DbType.DateTime, Model.CompanyDate2);
            database.AddInParameter(dc, "@CompanyAgree1", System.Data.DbType.String, Model.CompanyAgree1);
            database.AddInParameter(dc, "@CompanyAgree2", System.Data.DbType.String, Model.CompanyAgree2);
            database.AddInParameter(dc, "@ShopId", System.Data.DbType.Int32, Model.ShopId);
            database.AddInParameter(dc, "@MoneyCode1", System.Data.DbType.String, Model.MoneyCode1);
            database.AddInParameter(dc, "@MoneyCode2", System.Data.DbType.String, Model.MoneyCode2);
            database.AddInParameter(dc, "@MoneyCode3", System.Data.DbType.String, Model.MoneyCode3);
            database.AddInParameter(dc, "@MoneyCode4", System.Data.DbType.String, Model.MoneyCode4);
            database.AddInParameter(dc, "@BackDate", System.Data.DbType.DateTime, Model.BackDate);
            database.AddInParameter(dc, "@CompanyUserId", System.Data.DbType.String, Model.CompanyUserId);
            database.AddInParameter(dc, "@PostFee", System.Data.DbType.Decimal, Model.PostFee);
            database.AddInParameter(dc, "@PostCode", System.Data.DbType.String, Model.PostCode);
            database.AddInParameter(dc, "@BackState", System.Data.DbType.Int32, Model.BackState);
            database.AddInParameter(dc, "@ImageIds", System.Data.DbType.String, Model.ImageIds);
            database.AddInParameter(dc, "@PostFee2", System.Data.DbType.Decimal, Model.PostFee2);
            database.AddInParameter(dc, "@BackState2", System.Data.DbType.Int32, Model.BackState2);
            database.AddInParameter(dc, "@BackType", System.Data.DbType.Int32, Model.BackType);
            database.AddInParameter(dc, "@OrderState", System.Data.DbType.Int32, Model.OrderState);
            database.AddInParameter(dc, "@GoodState", System.Data.DbType.Int32, Model.GoodState);
            database.AddInParameter(dc, "@BackAdvise", System.Data.DbType.String, Model.BackAdvise);
            database.AddInParameter(dc, "@BackAdvise2", System.Data.DbType.String, Model.BackAdvise2);
            int id = Convert.ToInt32(database.ExecuteScalar(dc));

            return id;
        }
        /// <summary>
        /// 重新计算运费
        /// </summary>
        public static void ComputerOrderFee_Order(int orderid)
        {
            // Runs the ComputerOrderFee_Order procedure for one order; Save_OrderLTLFee runs the
            // same procedure inline after storing FeeLTL.
            Database DB = DatabaseFactory.CreateDatabase();
            DbCommand proc = DB.GetStoredProcCommand("ComputerOrderFee_Order");
            DB.AddInParameter(proc, "@orderid", System.Data.DbType.Int32, orderid);

            DB.ExecuteNonQuery(proc);
        }

        #region 驳回子部门
        /// <summary>
        /// Returns DetailId and GoodsId of the first SKU whose SKU1 equals sku1, or null when none
        /// matches.
        /// </summary>
        public static TradeModel.HW_GoodsDetail GetGoodsDetailBySku1(string sku1)
        {
            string stroeSql = "select top 1 DetailId,GoodsId from HW_GoodsDetail where SKU1=@sku ";
            Database DatabaseStore = DatabaseFactory.CreateDatabase();
            DbCommand cmdStore = DatabaseStore.GetSqlStringCommand(stroeSql);
            DatabaseStore.AddInParameter(cmdStore, "@sku", DbType.String, sku1);

            DataTable dtItem = DatabaseStore.ExecuteDataTable(cmdStore);
            if (dtItem != null && dtItem.Rows.Count > 0)
            {
                return DataTableExtension.ToModel<TradeModel.HW_GoodsDetail>(dtItem.Rows[0]);
            }
            return null;
        }

        /// <summary>
        /// Updates the SKU text on one tracking application, found by its Id.
        /// </summary>
        public static void UpdateTrackingCodeSKU(int id, string sku)
        {
            string stroeSql = " update DT_TrackCodeApply set SKU=@sku where Id=@ID";
            Database DatabaseStore = DatabaseFactory.CreateDatabase();
            DbCommand cmdStore = DatabaseStore.GetSqlStringCommand(stroeSql);
            DatabaseStore.AddInParameter(cmdStore, "@ID", DbType.Int32, id);
            DatabaseStore.AddInParameter(cmdStore, "@sku", DbType.String, sku);
            DatabaseStore.ExecuteNonQuery(cmdStore);

        }


        #endregion
        /// <summary>
        /// 保存单号丢失撤回了物流
        /// </summary>
        /// <param name="OrderId"></param>
        public static void UpdateOrderLTLBack(int OrderId)
        {
            // PostState returns to 0 in both order tables only where it is currently 3, so orders
            // in any other post state are left as they are.
            string strSql = @"

update DT_OrderInfo set PostState=0 
where OrderId=@OrderId and PostState=3
update DT_OrderInfoNew set PostState=0
where OrderId=@OrderId and PostState=3

";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.ExecuteNonQuery(dc);
        }


        /// <summary>
        /// 保存单号丢失
        /// </summary>
        /// <param name="OrderId"></param>
        public static void UpdateOrderLTL(int OrderId)
        {
            // Sets PostState 3 in both order tables unless the order's state is 2;
            // UpdateOrderLTLBack reverses it.
            string strSql = @"

update DT_OrderInfo set PostState=3 
where OrderId=@OrderId and state<>2
update DT_OrderInfoNew set PostState=3 
where OrderId=@OrderId and state<>2

";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", System.Data.DbType.Int32, OrderId);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 删除订单
        /// </summary>
        public static void DeleteOrderForTM2(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            // The whole batch runs only if none of the orders has MateState above 0; one such
            // order stops the deletion of all of them. GoodsPlanNum is reduced per SKU before the
            // lines are deleted, and API_OrderInfo is cleared by PlatOrderCode before DT_OrderInfo
            // is deleted, because both steps read rows that are removed later.
            string strSql = @"
if(select count(1) from DT_OrderInfo where  OrderId in (" + OrderIds + ") and MateState>0)=0\r\nbegin\r\n" +

"delete from DT_OrderXXInfo where OrderId in (" + OrderIds + ") \r\ndelete from DT_OrderXXInfoNew where OrderId in (" + OrderIds + ")\r\n" +

"update b set b.GoodsPlanNum=ISNULL(b.GoodsPlanNum,0)-isnull(a.GoodsNum,0) from (select DetailId,GoodsNum=sum(GoodsNum) from DT_OrderGoods where OrderId in (" + OrderIds + ") group by DetailId) a\r\n" +
"inner join HW_GoodsDetail b on a.DetailId=b.DetailId\r\n" +

"delete from API_OrderInfo where OrderCode in (select distinct PlatOrderCode from  DT_OrderInfo where OrderId in (" + OrderIds + "))\r\n" +

"delete from DT_OrderGoods where OrderId in (" + OrderIds + ")\r\n" +

"delete from DT_OrderInfo where OrderId in (" + OrderIds + ")\r\n" +
"delete from DT_OrderInfoNew where OrderId in (" + OrderIds + ")\r\n" +
"delete from DT_TrackCodeApply where OrderId in (" + OrderIds + ")\r\n" +
"end ";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            database.ExecuteNonQuery(dc);
        }

        #region 公共
        /// <summary>
        /// 查找店铺
        /// </summary>
        /// <param name="ShopId"></param>
        /// <returns></returns>
        public static JC_Shop GetModel(int ShopId)
        {
            // Returns the shop row, or null when ShopId matches nothing.
            JC_Shop model = null;
            string strSql = @"select * from JC_Shop where ShopId=@ShopId";



            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@ShopId", System.Data.DbType.Int32, ShopId);

            DataTable dt = database.ExecuteDataTable(dc);
            if (dt.Rows.Count > 0)
                model = DataTableExtension.ToModel<JC_Shop>(dt.Rows[0]);

            return model;

        }

        /// <summary>
        /// 订单商品明细
        /// </summary>
        /// <param name="OrderIds"></param>
        /// <returns></returns>
        public static List<DT_OrderMateGoods> GetFedexOrderGoodsList(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            // Only mapped lines appear. Weight uses Weight2 when above 0, else Weight times
            // 0.035274, else null, as in GetOrderGoodsListNew.
            string strSql = " select a.Id,a.OrderId,a.GoodsNum,Weight=case when  c.Weight2 is not null and c.Weight2>0 then c.Weight2 when  c.Weight is not null and c.Weight>0  then  c.Weight*0.035274 else null end,c.Width2,Length2=c.Long2,c.Height2,InPrice=isnull(c.InPrice,0) from DT_OrderGoods a  with(nolock) inner join HW_GoodsDetail b  with(nolock) on a.DetailId=b.DetailId inner join HW_GoodsInfo c  with(nolock) on b.GoodsId=c.GoodsId where OrderId in (" + OrderIds + ")";
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);

            return DataTableExtension.ToList<DT_OrderMateGoods>(database.ExecuteDataSet(dc).Tables[0]);
        }

        /// <summary>
        /// 订单列表
        /// </summary>
        /// <param name="OrderIds"></param>
        /// <returns></returns>
        public static List<DT_OrderModel> GetFedexOrderList2(string OrderIds)
        {
            OrderIds = SafeIdList(OrderIds);
            // Returns only the DT_OrderXXInfo columns; the join with DT_OrderInfo keeps just the
            // ids that exist in both tables.
            string strSql = " select  b.* from DT_OrderInfo a with(nolock) inner join DT_OrderXXInfo b  with(nolock) on a.OrderId=b.OrderId where a.OrderId in (" + OrderIds + ")";


            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            return DataTableExtension.ToList<DT_OrderModel>(database.ExecuteDataTable(dc));

        }

        /// <summary>
        /// Runs the ComputerOrderFees_WL procedure with no parameters; nothing is read back.
        /// </summary>
        public static void GetModel_OrderFeeML()
        {
            Database DB = DatabaseFactory.CreateDatabase();
            DbCommand proc = DB.GetStoredProcCommand("ComputerOrderFees_WL");

            DB.ExecuteNonQuery(proc);
        }
        #endregion

        /// <summary>
        /// 商品库存
        /// </summary>
        /// <param name="SKU"></param>
        /// <returns></returns>
        public static List<TradeManageNew.HW_Goods_New> GetListHW_GoodsInfoNewForTM(int userid, int CompanyId, string SKU, int IsDH, int IsBH, RefParameterCollection where, int PageIndex, int PageSize, string Sort, out int RowCount)
        {
            // A single term is searched as a substring of SKU1 to SKU6, TypeCode, TypeDesc, goods
            // name and goods code, and an empty SKU matches everything. @IsDH 1 keeps variants
            // with NoGoods 1, and @IsSafe 1 keeps those with SafeNum above 0.
            string goodsIdSql = @"
select distinct a.GoodsId from HW_GoodsDetail a with(nolock)
inner join HW_GoodsInfo b  with(nolock) on a.GoodsId=b.GoodsId
where b.CompanyId=@CompanyId and  (@SKU='' or a.SKU1 like '%'+@SKU+'%' or a.SKU2 like '%'+@SKU+'%' or a.SKU3 like '%'+@SKU+'%' or a.SKU4 like '%'+@SKU+'%' or a.SKU5 like '%'+@SKU+'%' or a.SKU6 like '%'+@SKU+'%' or a.TypeCode like '%'+@SKU+'%' or a.TypeDesc like '%'+@SKU+'%' or b.GoodsName like '%'+@SKU+'%' or b.GoodsCode like '%'+@SKU+'%') and (@IsDH=0 or a.NoGoods=1)  and (@IsSafe=0 or a.SafeNum>0)
";
            // Splitting on spaces switches to a two-term search: 'AB red' requires 'AB' and 'red'
            // each to appear in TypeCode, TypeDesc, goods code, old code or name. Only the first
            // two pieces are used.
            string[] skuParts = SKU.Split(' ');
            if (skuParts.Length > 1)
            {
                goodsIdSql = @"
               select distinct a.GoodsId from HW_GoodsDetail a  with(nolock)
inner join HW_GoodsInfo b  with(nolock) on a.GoodsId=b.GoodsId
WHERE (a.TypeCode LIKE '%'+@SkuPart1+'%' OR a.TypeDesc LIKE '%'+@SkuPart1+'%' OR b.GoodsCode LIKE '%'+@SkuPart1+'%' OR b.GoodsOldCode LIKE '%'+@SkuPart1+'%' OR b.GoodsName LIKE '%'+@SkuPart1+'%')
and (a.TypeCode LIKE '%'+@SkuPart2+'%' OR a.TypeDesc LIKE '%'+@SkuPart2+'%' OR b.GoodsCode LIKE '%'+@SkuPart2+'%' OR b.GoodsOldCode LIKE '%'+@SkuPart2+'%' OR b.GoodsName LIKE '%'+@SkuPart2+'%')
and b.CompanyId=@CompanyId and (@IsDH=0 or a.NoGoods=1)  and (@IsSafe=0 or a.SafeNum>0)
";
            }

            if (where == null)
                where = new RefParameterCollection();

            QueryService _Query = new QueryService();

            // GoodsOutNum adds GoodsNum and GoodsInNum2, NoGoodsState and YCXS turn flags into
            // labels, and IsYC defaults to 0.
            _Query.Fields = @"GoodsId=cast(a.GoodsId as int),a.GoodsCode,a.GoodsEg,a.GoodsNo,a.GoodsOldCode,a.SortId,a.SortName,a.SupplierId,a.GoodsName,a.GoodsEnglisgName,b.GoodsNum,GoodsOutNum=isnull(b.GoodsNum,0)+isnull(b.GoodsInNum2,0),GoodsInNum2=isnull(b.GoodsInNum2,0),b.GoodsInNum,b.LeftNum,b.GoodsHJNum2,b.GoodsHJNum3,b.GoodsHJNum4,a.InPrice,a.NowPrice,a.Weight,a.WeightUnit,a.Solid,a.SolidUnit,a.Position,a.InDate,a.UpdateDate,a.FirstImgUrl,a.GoodsImageIds,a.CompanyId,a.GoodsPlanNum,b.GoodsHJNum,a.SafeNum,a.HGCode,a.HGCompanyCode,a.UpdateName,a.GoodsRemark,a.AutoPlan,a.NoGoods,a.AvgTime,a.State,NoGoodsState=case when a.NoGoods=1 then '是' else '否' end,a.Cert,a.UpOff,NoticeDays=case when b.GoodsHJNum2-isnull(b.GoodsNum,0)-isnull(b.GoodsInNum2,0)>0 then b.GoodsHJNum2/3 else 0 end,GoodsInNum3=isnull(b.GoodsInNum,0),IsNull(a.IsYC,0) IsYC,Case when IsNull(a.IsYC,0)=0 then '隐藏' else '显示' end YCXS ";

            // The goods list is narrowed to the GoodsIds from the search only when a term, IsDH 1
            // or IsBH 1 is given; otherwise every goods row is listed. Either way the b subquery
            // sums each goods' variants. LeftNum is GoodsNum+GoodsInNum2-GoodsPlanNum, for example
            // 10+4-6=8, and NoticeDays is GoodsHJNum2/3 when GoodsHJNum2 exceeds
            // GoodsNum+GoodsInNum2.
            if (SKU != "" || IsDH == 1 || IsBH == 1)
            {
                _Query.Tables = @"(select * from HW_GoodsInfo a  with(nolock)
 where GoodsId in (" + goodsIdSql + @"))a  left join (
 select GoodsId,GoodsNum=isnull(SUM(GoodsNum),0),GoodsHJNum=isnull(SUM(GoodsHJNum),0),GoodsHJNum2=isnull(SUM(GoodsHJNum2),0),GoodsHJNum3=isnull(SUM(GoodsHJNum3),0),GoodsHJNum4=isnull(SUM(GoodsHJNum4),0),GoodsInNum=isnull(SUM(GoodsInNum),0),GoodsInNum2=isnull(SUM(GoodsInNum2),0),LeftNum=isnull(SUM(GoodsNum),0)+isnull(SUM(GoodsInNum2),0)-isnull(SUM(GoodsPlanNum),0) from HW_GoodsDetail  with(nolock) group by GoodsId)b on a.GoodsId=b.GoodsId";
            }
            else

                _Query.Tables = @"HW_GoodsInfo a  with(nolock)
 left join (
 select GoodsId,GoodsNum=isnull(SUM(GoodsNum),0),GoodsHJNum=isnull(SUM(GoodsHJNum),0),GoodsHJNum2=isnull(SUM(GoodsHJNum2),0),GoodsInNum=isnull(SUM(GoodsInNum),0),GoodsHJNum3=isnull(SUM(GoodsHJNum3),0),GoodsHJNum4=isnull(SUM(GoodsHJNum4),0),GoodsInNum2=isnull(SUM(GoodsInNum2),0),LeftNum=isnull(SUM(GoodsNum),0)+isnull(SUM(GoodsInNum2),0)-isnull(SUM(GoodsPlanNum),0) from HW_GoodsDetail  with(nolock) group by GoodsId)b on a.GoodsId=b.GoodsId";
            // The appended clause keeps goods where userid appears in any per-platform user
            // column, so the list holds only goods assigned to that user.
            _Query.Filter = where.GetWhere(CommandType.Text)+ " and (a.muserid=@userid or a.guserid_ebay=@userid or a.guserid_wlmart=@userid or a.guserid_wayfair=@userid or a.guserid_shopify=@userid or a.guserid_sheIn=@userid or a.guserid_tiktok=@userid or a.guserid_temu=@userid ) ";
            

            _Query.PageIndex = PageIndex;
            _Query.PageSize = PageSize;
            _Query.Sort = Sort;
            _Query.KeyName = "GoodsId";

            string strSql = _Query.GetText();


            where.AddOutParameter("RowCount", DbType.Int32);

            List<TradeManageNew.HW_Goods_New> list = null;
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, where);
            database.AddInParameter(dc, "@CompanyId", System.Data.DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@SKU", System.Data.DbType.String, SKU);
            database.AddInParameter(dc, "@IsDH", System.Data.DbType.Int32, IsDH);
            database.AddInParameter(dc, "@IsSafe", System.Data.DbType.Int32, IsBH);
            database.AddInParameter(dc, "@userid", System.Data.DbType.Int32, userid);
            // @SkuPart1 and @SkuPart2 are bound on every call, as empty strings when the search
            // was not split.
            database.AddInParameter(dc, "@SkuPart1", System.Data.DbType.String, skuParts.Length > 1 ? skuParts[0] : "");
            database.AddInParameter(dc, "@SkuPart2", System.Data.DbType.String, skuParts.Length > 1 ? skuParts[1] : "");
            DataTable dt = database.ExecuteDataTable(dc);
            RowCount = Convert.ToInt32(dc.Parameters["@RowCount"].Value);
            list = DataTableExtension.ToList<TradeManageNew.HW_Goods_New>(dt);


            return list;

        }

        /// <summary>
        /// 过滤ID列表，只保留数字、逗号和负号
        /// </summary>
        /// <param name="ids"></param>
        /// <returns></returns>
        private static string SafeIdList(string ids)
        {
            // Strips every character except digits, commas and minus signs: '12, 34;x' becomes
            // '12,34', and null becomes an empty string. Callers inline the result into IN lists,
            // so it must keep at least one digit.
            return Regex.Replace(ids ?? "", "[^0-9,-]", "");
        }
    }
}
