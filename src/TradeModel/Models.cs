/*
 * Plain data classes in the TradeModel namespace: an order reference, an order list row that
 * carries its goods lines, a goods line, a goods model reference, an express account, a sender
 * address, a message reply record and a generic paged result. None has methods; every member is an
 * auto-property stored as set. DT_OrderListNew owns its lines through GoodsList, while each
 * DT_OrderGoodsListNew also carries its own OrderId, so the two links are kept in step only by
 * whoever fills them. Nearly every number and date is nullable, and the exceptions start at 0
 * instead of null.
 */
using System;
using System.Collections.Generic;

namespace TradeModel
{
    /// <summary>
    /// 订单(编号)
    /// </summary>
    public class DT_Order
    {
        /// <summary>
        /// Holds only the id and platform order code, a subset of the members of DT_OrderListNew.
        /// </summary>
        public int? OrderId { get; set; }
        public string PlatOrderCode { get; set; }
    }
    /// <summary>
    /// 订单列表
    /// </summary>
    public class DT_OrderListNew
    {
        public int? OrderId { get; set; }
        public int? PlatId { get; set; }
        public int? ShopId { get; set; }
        public int? IsJoin { get; set; }
        public int? GoodsNum { get; set; }
        public int? PostState { get; set; }
        public int? PrintState { get; set; }
        public int? MateState { get; set; }
        public int? State { get; set; }
        public int? CompanyId { get; set; }
        public int? IsBlank { get; set; }
        /// <summary>
        /// OrderState, State, PostState, PrintState, MateState and TrackState are separate int?
        /// values; nothing here derives one from another, and StateName is likewise a separate
        /// string.
        /// </summary>
        public int? OrderState { get; set; }
        public int? TrackState { get; set; }
        public int? IsSpare { get; set; }
        public int? IsSDan { get; set; }
        public int? Post { get; set; }
        public int? SaleUserId { get; set; }
        public int? StoreId { get; set; }
        public string PlatOrderCode { get; set; }
        public string JoinOrderCode { get; set; }
        public string IsJoinState { get; set; }
        public string MoneyCode { get; set; }
        public string CustomID { get; set; }
        public string ErrorInfo { get; set; }
        public string ShopName { get; set; }
        public string Country { get; set; }
        public string StateName { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string RevName { get; set; }
        public string RevProvince { get; set; }
        public string RevAddr { get; set; }
        public string RevCity { get; set; }
        public string RevPostCode { get; set; }
        public string RevMoblie { get; set; }
        public string RevPhone { get; set; }
        public string RevCountry { get; set; }
        public string AddressType { get; set; }
        public string RevFax { get; set; }
        public string TrackInfo { get; set; }
        public string TrackCode { get; set; }
        public string OrderName { get; set; }
        public DateTime? PostDate { get; set; }
        public DateTime? FPDate { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? InDate { get; set; }
        public DateTime? BuyDate { get; set; }
        public DateTime? OrderOutDate { get; set; }
        /// <summary>
        /// TotalPrice and the fee members are stored as given; LR and YGLR are not computed from
        /// them in this class, so a caller that changes a fee must recompute them itself if they
        /// should agree.
        /// </summary>
        public decimal? TotalPrice { get; set; }
        public decimal? escrowFee { get; set; }
        public decimal? Fee6 { get; set; }
        public decimal? Fee7 { get; set; }
        public decimal? Fee8 { get; set; }
        public decimal? PostFee { get; set; }
        public decimal? UpsFeeR { get; set; }
        public decimal? UpsFeeE { get; set; }
        public decimal? Fee11 { get; set; }
        public decimal? Fee12 { get; set; }
        public decimal? Fee13 { get; set; }
        public decimal? TotalAdFee { get; set; }
        public decimal? UPSFee { get; set; }
        public decimal? BoxFee { get; set; }
        public decimal? LR { get; set; }
        public decimal? YGLR { get; set; }
        /// <summary>
        /// GoodsList is null until assigned, so code that loops over it must check for null or set
        /// it to an empty list first; the list is held by reference, so changes made through it are
        /// seen by every holder of the same list.
        /// </summary>
        public List<DT_OrderGoodsListNew> GoodsList { get; set; }
    }
    /// <summary>
    /// 订单商品明细
    /// </summary>
    public class DT_OrderGoodsListNew
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsNum { get; set; }
        public int? LockNum { get; set; }
        public int? CKGoodsNum { get; set; }
        public int? SpareNum { get; set; }
        public int? GoodsInNum { get; set; }
        public int? GoodsInNum2 { get; set; }
        public int? ChaseId { get; set; }
        public int? GoodsInNum3 { get; set; }
        public int? GoodsLeftNum { get; set; }
        public int? OutNum { get; set; }
        public int? PlatId { get; set; }
        public int? GoodsId { get; set; }
        public int? muserid { get; set; }
        public int? WestNum { get; set; }
        public int? EastNum { get; set; }
        public string MoneyCode { get; set; }
        public string PostInfo { get; set; }
        public string GoodsName { get; set; }
        public string GoodsSKU { get; set; }
        public string productImgUrl2 { get; set; }
        public string productImgUrl { get; set; }
        public string GoodsDesc { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsOldCode { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        public string OldTypeCode { get; set; }
        public string OldTypeDesc { get; set; }
        public string JoinOrderCode { get; set; }
        public string PostionCode { get; set; }
        public string mname { get; set; }
        public string GroupName { get; set; }
        public decimal? RMBMoney { get; set; }
        public decimal? GoodsFee { get; set; }
        public decimal? TCFee { get; set; }
        public decimal? GoodsPrice { get; set; }
        public decimal? Solid2 { get; set; }
        public decimal? BGPrice { get; set; }
        public decimal? Weight { get; set; }
        public decimal? adfee { get; set; }
        /// <summary>
        /// goodWeekAdFee and last2DayAdFee are plain decimals, unlike every other numeric member
        /// here: an unset value reads 0, so zero and no data look the same, while adfee beside them
        /// can be null.
        /// </summary>
        public decimal goodWeekAdFee { get; set; }
        public decimal last2DayAdFee { get; set; }
    }
    /// <summary>
    /// 商品型号
    /// </summary>
    public class HW_GoodsDetail
    {
        /// <summary>
        /// Both ids are nullable; the class holds just the pair of ids.
        /// </summary>
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
    }
    /// <summary>
    /// 快递账号
    /// </summary>
    public class JC_ExpressPost
    {
        public int? ExpressPostID { get; set; }
        public int? ExpressID { get; set; }
        public int? CompanyId { get; set; }
        public int? PostType { get; set; }
        public int? IsUse { get; set; }
        public int? DefaultAddr { get; set; }
        public int? LogisticsId { get; set; }
        public string Name { get; set; }
        public string UserCode { get; set; }
        public string CheckCode { get; set; }
        public string operationtype { get; set; }
        public string customercode { get; set; }
        public string vipcode { get; set; }
        public string clcttype { get; set; }
        /// <summary>
        /// client_id, client_secret and refresh_token are plain strings alongside UserCode and
        /// CheckCode; the class neither reads nor refreshes them, so GetTime changes only when a
        /// caller sets it.
        /// </summary>
        public string client_id { get; set; }
        public string client_secret { get; set; }
        public string refresh_token { get; set; }
        public string Code { get; set; }
        public string redirect_uri { get; set; }
        public string EName { get; set; }
        public DateTime? GetTime { get; set; }
    }
    /// <summary>
    /// 发件地址
    /// </summary>
    public class JC_PostAddress
    {
        public int? Id { get; set; }
        public int? PostId { get; set; }
        public string SendName { get; set; }
        public string SendEnglishName { get; set; }
        public string EnglishAddress { get; set; }
        public string city { get; set; }
        public string provincecode { get; set; }
        public string countycode { get; set; }
        public string PostCode { get; set; }
        public string Phone { get; set; }
    }
    /// <summary>
    /// 留言回复
    /// </summary>
    public class LY_Content
    {
        public int? ShopId { get; set; }
        public int? InUserId { get; set; }
        public string OrderCode { get; set; }
        public string BackContent { get; set; }
        /// <summary>
        /// InDate is nullable and not filled in automatically; a record built without it keeps
        /// null.
        /// </summary>
        public DateTime? InDate { get; set; }
    }
    /// <summary>
    /// 分页数据
    /// </summary>
    public class JsonModel<T>
    {
        public T DataSource { get; set; }
        /// <summary>
        /// RowCount is set independently of DataSource and is not derived from it, so for a page of
        /// 20 rows out of 135 it holds 135 only if the caller puts 135 there; an unset count reads
        /// 0.
        /// </summary>
        public int RowCount { get; set; }
    }
}
