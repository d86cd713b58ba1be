/*
 * Edits order goods lines and order flags. The goods methods keep HW_GoodsDetail.GoodsPlanNum in
 * step with DT_OrderGoods: quantity leaving a DetailId is subtracted from it, and quantity joining
 * one is added. Each such move is also written to DT_OrderGoodsChange. The order-level methods
 * write the same value to DT_OrderInfo and DT_OrderInfoNew so the two rows match. Each method
 * sends one batch through its own Database.
 */
using System;
using System.Data;
using System.Data.Common;
using NetLibrary.Data;

namespace TradeData
{
    /// <summary>
    /// 订单编辑
    /// </summary>
    public class DD_OrderData
    {
        /// <summary>
        /// 修改分配(Id=0增加分配)，计算已配数，记录变更
        /// </summary>
        public void UpdateOrderGoodsSKUForTM2(int Id, int CompanyId, string Name, int OrderId, decimal? GoodsPrice, int GoodsNum, int DetailId, string GoodsSKU, string GoodsName, string GoodsCode, string OldTypeCode, string OldTypeDesc)
        {
            // The old SKU's planned quantity is released and the new one's taken, then the line is
            // changed (Id>0) or added (Id=0).
            string strSql = @"
declare @OldDetailId int,@OldNum int
set @OldDetailId=0
set @OldNum=0
select @OldDetailId=isnull(DetailId,0),@OldNum=isnull(GoodsNum,0) from DT_OrderGoods where Id=@Id and OrderId=@OrderId

INSERT INTO [DT_OrderGoodsChange]([InName],[NowDetailId],[OldDetailId],[InDate],[OrderId],[OldNum],[NowNum],[CompanyId])values(@InName,@DetailId,@OldDetailId,getdate(),@OrderId,@OldNum,@GoodsNum,@CompanyId)

update HW_GoodsDetail set GoodsPlanNum=isnull(GoodsPlanNum,0)-@OldNum where DetailId=@OldDetailId
update HW_GoodsDetail set GoodsPlanNum=isnull(GoodsPlanNum,0)+@GoodsNum where DetailId=@DetailId

if @Id>0
begin
update DT_OrderGoods set DetailId=@DetailId,GoodsNum=@GoodsNum,OldTypeCode=@OldTypeCode,OldTypeDesc=@OldTypeDesc where Id=@Id
end
else
begin
INSERT INTO [DT_OrderGoods]([OrderId],[DetailId],[GoodsNum],[GoodsPrice],[GoodsSKU],[GoodsName],[OldTypeCode],[OldTypeDesc])values(@OrderId,@DetailId,@GoodsNum,@GoodsPrice,@GoodsSKU,@GoodsName,@OldTypeCode,@OldTypeDesc)
end
";

            // The old line's DetailId and GoodsNum are read first and default to 0, so with Id=0
            // the release step subtracts 0 from DetailId 0. Moving a line from detail 5 with 2
            // units to detail 8 with 3 units lowers 5 by 2 and raises 8 by 3. Keeping detail 5 and
            // going from 2 to 3 gives 5 a net +1.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", DbType.Int32, Id);
            database.AddInParameter(dc, "@CompanyId", DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@InName", DbType.String, Name);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            // GoodsPrice, GoodsSKU and GoodsName are used only by the insert branch. An update
            // keeps the line's existing price, SKU and name.
            database.AddInParameter(dc, "@GoodsPrice", DbType.Decimal, GoodsPrice);
            database.AddInParameter(dc, "@GoodsNum", DbType.Int32, GoodsNum);
            database.AddInParameter(dc, "@DetailId", DbType.Int32, DetailId);
            database.AddInParameter(dc, "@GoodsSKU", DbType.String, GoodsSKU);
            database.AddInParameter(dc, "@GoodsName", DbType.String, GoodsName);
            database.AddInParameter(dc, "@OldTypeCode", DbType.String, OldTypeCode);
            database.AddInParameter(dc, "@OldTypeDesc", DbType.String, OldTypeDesc);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 取消货物分配
        /// </summary>
        public void UpdateOrderNoBuyForTM(int OrderId)
        {
            // Like UpdateCancelOrderGoodsForTM2, then every mapped line goes back to DetailId 0.
            // Lines are summed per SKU, since an update from a join changes each row only once.
            string strSql = @"
INSERT INTO [DT_OrderGoodsChange]([NowDetailId],[OldDetailId],[InDate],[OrderId],[OldNum],[NowNum],[CompanyId])
select 0,a.DetailId,getdate(),@OrderId,a.GoodsNum,0,b.CompanyId from DT_OrderGoods a
inner join DT_OrderInfo b on a.OrderId=b.OrderId
where a.OrderId=@OrderId and a.DetailId>0

update b set b.GoodsPlanNum=isnull(b.GoodsPlanNum,0)-a.GoodsNum from (select DetailId,GoodsNum=sum(GoodsNum) from DT_OrderGoods where OrderId=@OrderId group by DetailId) a
inner join HW_GoodsDetail b on a.DetailId=b.DetailId

update DT_OrderGoods set DetailId=0 where OrderId=@OrderId and DetailId>0
";

            // Change rows carry no InName and take CompanyId from the order. The plan release must
            // run before DetailId is reset: afterwards every line reads DetailId 0 and nothing
            // would be subtracted. For example, two lines on detail 5 with 2 and 3 units take 5
            // off that detail in one update.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 删除订单货物
        /// </summary>
        public void DeleteOrderGoodsSKUForTM(int Id, int CompanyId, string Name)
        {
            // Both the log and the plan release read the line before it is deleted, which is why
            // the delete comes last. A line with DetailId 0 is deleted without a change row. The
            // order id is taken from the line itself.
            string strSql = @"
INSERT INTO [DT_OrderGoodsChange]([InName],[NowDetailId],[OldDetailId],[InDate],[OrderId],[OldNum],[NowNum],[CompanyId])
select @InName,0,DetailId,getdate(),OrderId,GoodsNum,0,@CompanyId from DT_OrderGoods where Id=@Id and DetailId>0

update b set b.GoodsPlanNum=isnull(b.GoodsPlanNum,0)-a.GoodsNum from [DT_OrderGoods] a
inner join HW_GoodsDetail b on a.DetailId=b.DetailId
where a.Id=@Id

delete from DT_OrderGoods where Id=@Id
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", DbType.Int32, Id);
            database.AddInParameter(dc, "@CompanyId", DbType.Int32, CompanyId);
            database.AddInParameter(dc, "@InName", DbType.String, Name);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 跟踪码是否已经存在
        /// </summary>
        public int IsOrderTrackCode(int OrderId, string trackcode)
        {
            // Counts State=1 rows holding this track code. DeleteTrackCode sets State 0, so
            // deleted codes stop counting.
            string strSql = @"select count(0) from DT_TrackCodeApply where TrackCode=@TrackCode and State=1";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@TrackCode", DbType.String, trackcode);
            return Convert.ToInt32(database.ExecuteScalar(dc));
        }

        /// <summary>
        /// 删除跟踪码
        /// </summary>
        public void DeleteTrackCode(int Id, int OrderId)
        {
            // Marks the row with State 0 and stamps UpdateTime rather than removing it. It matches
            // only when the Id belongs to OrderId.
            string strSql = @"update DT_TrackCodeApply set State=0,UpdateTime=getdate() where Id=@Id and OrderId=@OrderId";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@Id", DbType.Int32, Id);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 恢复取消的订单
        /// </summary>
        public void CancelBackOrder2(int OrderId, int UserId)
        {
            // The user id written to InUserId is what UpdateBuyOrderGoodsForTM2 reads as the
            // change's name.
            string strSql = @"
update  DT_OrderInfo set  state=1,updatedate=getdate(),InUserId=@InUserId  where OrderId=@OrderId
update  DT_OrderInfoNew set  state=1,updatedate=getdate(),InUserId=@InUserId  where OrderId=@OrderId
";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.AddInParameter(dc, "@InUserId", DbType.Int32, UserId);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 恢复订单(订单明细记录变更，计算已配订单数)
        /// </summary>
        public void UpdateBuyOrderGoodsForTM2(int OrderId)
        {
            // The reverse of UpdateCancelOrderGoodsForTM2. The change is recorded under the user
            // CancelBackOrder2 has just written to the order.
            string strSql = @"
INSERT INTO [DT_OrderGoodsChange]([InName],[NowDetailId],[OldDetailId],[InDate],[OrderId],[OldNum],[NowNum],[CompanyId])
select c.Name,a.DetailId,0,getdate(),@OrderId,0,a.GoodsNum,b.CompanyId from DT_OrderGoods a
inner join DT_OrderInfo b on a.OrderId=b.OrderId
left join JC_UserInfo c on b.InUserId=c.UserId
where a.OrderId=@OrderId and a.DetailId>0

update b set b.GoodsPlanNum=isnull(b.GoodsPlanNum,0)+a.GoodsNum from (select DetailId,GoodsNum=sum(GoodsNum) from DT_OrderGoods where OrderId=@OrderId group by DetailId) a
inner join HW_GoodsDetail b on a.DetailId=b.DetailId
";

            // The left join still logs the rows when InUserId matches no user, with a null name.
            // The plan increase sums per detail, so two lines on detail 5 with 2 and 3 units add 5
            // in one update.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 设置海外仓
        /// </summary>
        public void UpdateHWC(int OrderId, int IsFBa)
        {
            string strSql = @"
update DT_OrderInfo set IsFba=@IsFba where OrderId=@OrderId
update DT_OrderInfoNew set IsFba=@IsFba where OrderId=@OrderId
";

            // IsFba is written as given to both order tables.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.AddInParameter(dc, "@IsFba", DbType.Int32, IsFBa);
            database.ExecuteNonQuery(dc);
        }

        /// <summary>
        /// 订单退货退款状态
        /// </summary>
        public void SaveBackMoneyForOrder(int OrderId, int BackState)
        {
            // OrderState2=1 is what the order list's refund filter (State=7) reads.
            string strSql = @"
update DT_OrderInfo set OrderState2=case when @BackState=0 then 0 else 1 end where OrderId=@OrderId
update DT_OrderInfoNew set OrderState2=case when @BackState=0 then 0 else 1 end where OrderId=@OrderId
";

            // Any BackState other than 0, including a negative one, stores 1. Only 0 stores 0, so
            // BackState 2 gives OrderState2 1.
            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.AddInParameter(dc, "@BackState", DbType.Int32, BackState);
            database.ExecuteNonQuery(dc);
        }
    }
}
