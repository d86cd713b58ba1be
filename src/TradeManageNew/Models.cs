/*
 * Plain data classes in the TradeManageNew namespace with no behaviour of their own: a
 * code-and-message result, an express order header, the goods lines of such an order, and a goods
 * stock record. Every property is an auto-property, so values are stored and returned exactly as
 * set, with no validation or derived values. Almost all numeric and date members are nullable and
 * start as null; only APIReturnModel.Code is a plain int, which starts at 0. DT_OrderExpressModel
 * and DT_OrderGoodsNew both carry an OrderId, but neither class holds a reference to the other.
 */
using System;
using System.Collections.Generic;

namespace TradeManageNew
{
    /// <summary>
    /// 接口返回
    /// </summary>
    public class APIReturnModel
    {
        /// <summary>
        /// Plain int, so an unset code reads 0 and cannot be told apart from an explicit 0.
        /// </summary>
        public int Code { get; set; }
        public string Message { get; set; }
    }
    /// <summary>
    /// 快递下单订单
    /// </summary>
    public class DT_OrderExpressModel
    {
        public int? OrderId { get; set; }
        public int? Post { get; set; }
        public int? LogisticsId { get; set; }
        public int? State { get; set; }
        public int? PlatId { get; set; }
        public string PlatOrderCode { get; set; }
        public string JoinOrderCode { get; set; }
        public string OrderCode { get; set; }
        public string MoneyCode { get; set; }
        public string RevAddr { get; set; }
        public string RevMail { get; set; }
        public string RevCountry { get; set; }
        public string RevPhone { get; set; }
        public string RevMoblie { get; set; }
        public string RevProvince { get; set; }
        public string CountryCode { get; set; }
        public string RevCity { get; set; }
        public string RevArea { get; set; }
        public string RevName { get; set; }
        public string RevPostCode { get; set; }
        public string CountryName { get; set; }
        public string CustomID { get; set; }
        /// <summary>
        /// Nullable, so null (never set) is distinct from a price of 0; nothing in the class
        /// derives it from the goods lines.
        /// </summary>
        public decimal? TotalPrice { get; set; }
    }
    /// <summary>
    /// 快递下单商品
    /// </summary>
    public class DT_OrderGoodsNew
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsNum { get; set; }
        public string GoodsName { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsSKU { get; set; }
        public string SendName { get; set; }
        public decimal? Weight { get; set; }
        /// <summary>
        /// Weight2, Height2, Long2 and Width2 form a second set of measures held independently of
        /// Weight, Height, Long and Width; no member copies or compares one set against the other.
        /// </summary>
        public decimal? Weight2 { get; set; }
        public decimal? Height { get; set; }
        public decimal? Long { get; set; }
        public decimal? Width { get; set; }
        public decimal? Height2 { get; set; }
        public decimal? Long2 { get; set; }
        public decimal? Width2 { get; set; }
    }
    /// <summary>
    /// 商品库存
    /// </summary>
    public class HW_Goods_New
    {
        public int? GoodsId { get; set; }
        public int? SortId { get; set; }
        public int? SupplierId { get; set; }
        public int? GoodsNum { get; set; }
        public int? GoodsOutNum { get; set; }
        public int? GoodsInNum2 { get; set; }
        public int? GoodsInNum { get; set; }
        /// <summary>
        /// LeftNum is stored as given: it is not computed from GoodsNum, GoodsInNum or GoodsOutNum,
        /// so anything that changes those counts must set it separately if the values should agree.
        /// </summary>
        public int? LeftNum { get; set; }
        public int? GoodsHJNum2 { get; set; }
        public int? GoodsHJNum3 { get; set; }
        public int? GoodsHJNum4 { get; set; }
        public int? CompanyId { get; set; }
        public int? GoodsPlanNum { get; set; }
        public int? GoodsHJNum { get; set; }
        public int? SafeNum { get; set; }
        public int? AutoPlan { get; set; }
        public int? NoGoods { get; set; }
        public int? State { get; set; }
        public string Cert { get; set; }
        public int? UpOff { get; set; }
        public int? NoticeDays { get; set; }
        public int? GoodsInNum3 { get; set; }
        public int? IsYC { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsEg { get; set; }
        public string GoodsNo { get; set; }
        public string GoodsOldCode { get; set; }
        public string SortName { get; set; }
        public string GoodsName { get; set; }
        public string GoodsEnglisgName { get; set; }
        public string WeightUnit { get; set; }
        public string SolidUnit { get; set; }
        public string Position { get; set; }
        public string FirstImgUrl { get; set; }
        public string GoodsImageIds { get; set; }
        public string HGCode { get; set; }
        public string HGCompanyCode { get; set; }
        public string UpdateName { get; set; }
        public string GoodsRemark { get; set; }
        public decimal? AvgTime { get; set; }
        /// <summary>
        /// NoGoodsState is a string kept alongside the int? NoGoods; the class does not tie the two
        /// together.
        /// </summary>
        public string NoGoodsState { get; set; }
        public string YCXS { get; set; }
        public decimal? InPrice { get; set; }
        public decimal? NowPrice { get; set; }
        public decimal? Weight { get; set; }
        public decimal? Solid { get; set; }
        public DateTime? InDate { get; set; }
        public DateTime? UpdateDate { get; set; }
    }
}
