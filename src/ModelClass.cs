/*
 * Declares plain data classes for order handling: orders and their goods lines, merged goods,
 * refund applications, fee breakdowns, tracking codes, carriers, shops, warehouses, currencies,
 * departments, base codes, users and menu entries. None has a method, constructor or validation.
 * Every member is an auto-property, so each object only carries values that other code fills and
 * reads. Most value members are nullable, so null means "not set" and stays distinct from 0.
 * Records relate only through shared key values such as OrderId, GoodsId, ShopId, PlatId and
 * CompanyId, and two classes also hold a list of other records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Security.Claims;

namespace ERPOMS
{
    /// <summary>
    /// One goods line of an order. It points to its order through OrderId and to an item through
    /// GoodsId, and it keeps names, SKU, counts, prices and two sets of dimensions side by side.
    /// </summary>
    public class DT_OrderGoods
    {
        /// <summary>
        /// Null until a value is assigned, so code that needs a row id has to check HasValue first.
        /// </summary>
        public int? Id { get; set; }
        public int? PlatId { get; set; } //平台
        public int? OrderId { get; set; } //订单编号
        public int? GoodsId { get; set; } //商品ID
        public int? DetailId { get; set; } //店铺ID
        /// <summary>
        /// GoodsNum and GoodsPrice are both nullable, so a product uses lifted arithmetic. 3 *
        /// 12.50m gives 37.50m, but a null in either gives null, so a total needs ?? 0 on each side
        /// to come out as a number.
        /// </summary>
        public int? GoodsNum { get; set; } //商品数量
        public decimal? GoodsPrice { get; set; } 
        public decimal? BGPrice { get; set; }
        /// <summary>
        /// Plain text; nothing here checks it against a currency list or ties it to GoodsPrice.
        /// </summary>
        public string MoneyCode { get; set; }
        public int? LockNum { get; set; }
        public int? ChaseId { get; set; }
        public string GoodsSKU { get; set; } //订单商品SKU
        public string GoodsName { get; set; } //订单商品名称
        /// <summary>
        /// These counts are independent settable integers. Assigning one never updates another, so
        /// GoodsLeftNum is not derived from GoodsNum or the in-counts inside this class.
        /// </summary>
        public int? CKGoodsNum { get; set; }
        public int? GoodsInNum { get; set; }
        public int? GoodsInNum2 { get; set; }
        public int? GoodsInNum3 { get; set; }
        public int? GoodsLeftNum { get; set; }
        /// <summary>
        /// The first dimension set. The members marked fba hold a second, separate set, and a
        /// change to one set leaves the other unchanged.
        /// </summary>
        public decimal? Weight { get; set; } //商品重量
        public decimal? Width { get; set; } //商品宽度
        public decimal? Long { get; set; } //商品长度
        public decimal? Height { get; set; } //商品高度
        public decimal? Width2 { get; set; } //fba宽度
        public decimal? Long2 { get; set; } //fba长度
        public decimal? Height2 { get; set; } //fba高度
        /// <summary>
        /// Solid and Solid2 are stored values, not computed from Long, Width and Height here.
        /// Changing a dimension leaves them as they were until some caller sets them again.
        /// </summary>
        public decimal? Solid2 { get; set; }
        public decimal? Solid { get; set; }
        public string GoodsEnglisgName { get; set; }
        public int? SpareNum { get; set; }
        public int? OutNum { get; set; }
        /// <summary>
        /// Two separate image address strings; either may be null.
        /// </summary>
        public string productImgUrl { get; set; }
        public string productImgUrl2 { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsOldCode { get; set; }
        public string TypeDesc { get; set; }
        public string TypeCode { get; set; }
        public string GoodsDesc { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// A string kept apart from OrderCode, so the two codes can differ on the same line.
        /// </summary>
        public string JoinOrderCode { get; set; }//产品实际的订单编号
        public string PostionCode { get; set; }
        public string OldTypeCode { get; set; }//旧的type代码
        public string OldTypeDesc { get; set; }//旧的type名字
        /// <summary>
        /// Nullable decimal amounts; adding them gives null if either is unset.
        /// </summary>
        public decimal? GoodsFee { get; set; }
        public decimal? TCFee { get; set; }
    }

    /// <summary>
    /// A carrier record keyed by ExpressID. It holds display names, two print template names and a
    /// tracking website string.
    /// </summary>
    public class JC_Express
    {
        public int? ExpressID { get; set; }
        public string Name { get; set; }
        public string EName { get; set; }
        public string PrintTemplateName { get; set; }
        public string PrintTemplateName2 { get; set; }
        public string Remark { get; set; }
        /// <summary>
        /// Integer codes with no enum here, so any int can be assigned.
        /// </summary>
        public int? PostType { get; set; }
        public int? DefaultAddr { get; set; } //是否系统默认地址
        public string ExpressInfo { get; set; }
        public string trackingWebsite { get; set; }
        /// <summary>
        /// Nullable, so an unset day count is null rather than 0.
        /// </summary>
        public int? DoneDays { get; set; }
        public string UserCode { get; set; }
    }

    /// <summary>
    /// 订单
    /// </summary>
    public class DT_OrderModelNew
    {
        /// <summary>
        /// The order record is one flat object. It carries receiver address, goods summary, money
        /// and fee amounts, logistics and tracking, several state codes and dates. Id and OrderId
        /// are separate members, and nothing here ties them together.
        /// </summary>
        public string Zone { get; set; }
        public decimal? FeeRate { get; set; }
        public decimal? FeeRate2 { get; set; }
        public string BankCode { get; set; } //转账户头
        public string BankNo { get; set; } //户头号
        public decimal? BoxFee { get; set; }
        public string BuyRemark { get; set; }
        /// <summary>
        /// Channel, CompanyId and CustomType are plain nullable integers; their allowed values are
        /// not fixed by this class.
        /// </summary>
        public int? Channel { get; set; }
        public int? CompanyId { get; set; }
        public string CountryCode { get; set; } //国家代码
        public string CountryName { get; set; } //国家名称
        public string CustomBankCode { get; set; }
        public string CustomID { get; set; }
        public int? CustomType { get; set; }
        public string ErrorImage { get; set; }
        public string ErrorInfo { get; set; }
        public decimal? escrowFee { get; set; } //佣金费
        public string FactPostInfo { get; set; }
        /// <summary>
        /// Fee3 through Fee14 are separate nullable amounts with no total member. A sum over them
        /// comes out null if any one is null: 5m + null is null.
        /// </summary>
        public decimal? Fee3 { get; set; }
        public decimal? Fee6 { get; set; }
        public decimal? Fee7 { get; set; }
        public decimal? Fee8 { get; set; }
        public decimal? Fee9 { get; set; }
        public decimal? Fee10 { get; set; }
        public decimal? Fee11 { get; set; }
        public decimal? Fee12 { get; set; }
        public decimal? Fee13 { get; set; }
        public decimal? Fee14 { get; set; }
        public string FeeLog { get; set; }
        public int? FeeType { get; set; }
        public string FontTrackCode { get; set; }
        public string GoodsAddr { get; set; }
        public string GoodsCode { get; set; }
        public decimal? GoodsFee { get; set; }
        public string GoodsName { get; set; }
        public int? GoodsNum { get; set; }
        public int? Id { get; set; } //自增加字段
        public int? IfCF { get; set; }
        /// <summary>
        /// Every date in the order is a nullable DateTime, so an unset date is null rather than
        /// DateTime.MinValue.
        /// </summary>
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
        /// <summary>
        /// IsFba here is int?, while JC_Shop.IsFba is bool?. Moving a value between them needs an
        /// explicit conversion.
        /// </summary>
        public int? IsFba { get; set; }
        public int? IsJoin { get; set; }
        public int? IsRegister { get; set; }
        public int? IsSpare { get; set; }
        public string JoinOrderCode { get; set; }
        public string LeaveWord { get; set; }
        public int? LogisticsId { get; set; }
        /// <summary>
        /// MateState, MoneyState, OrderState, OrderState2, PostState, PrintState and State are
        /// plain integers with no enum, so nothing limits them to known codes.
        /// </summary>
        public int? MateState { get; set; }
        public string MoneyCode { get; set; }
        public DateTime? MoneyDate { get; set; } //货款交付时间
        public int? MoneyState { get; set; }
        public string MoneyType { get; set; }
        public int? NoBuy { get; set; }
        public string OrderCode { get; set; }
        public DateTime? OrderDate { get; set; }
        public int? OrderId { get; set; }
        public int? OrderLevel { get; set; }
        public string OrderName { get; set; }
        public int? OrderState { get; set; }
        public int? OrderState2 { get; set; }
        public int? PlatId { get; set; }
        public string PlatOrderCode { get; set; }
        public int? Post { get; set; }
        public DateTime? PostDate { get; set; }
        public string PostError { get; set; }
        public decimal? PostFee { get; set; }
        public string PostInfo { get; set; }
        public string PostOneCode { get; set; }
        public int? PostState { get; set; }
        public DateTime? PrintDate { get; set; }
        public int? PrintState { get; set; }
        /// <summary>
        /// The receiver fields are free strings, including RevMoblie as spelled. None is required
        /// or checked for format here.
        /// </summary>
        public string RevAddr { get; set; }
        public string RevArea { get; set; }
        public string RevCity { get; set; }
        public string RevCountry { get; set; }
        public string RevFax { get; set; }
        public string RevMail { get; set; }
        public string RevMoblie { get; set; }
        public string RevName { get; set; }
        public string RevPhone { get; set; }
        public string RevPostCode { get; set; }
        public string RevProvince { get; set; }
        public string RevProvinceCode { get; set; }
        public decimal? RMBPrice { get; set; }
        public int? SaleUserId { get; set; }
        public int? SendAddr { get; set; }
        public string SendInfo { get; set; }
        public int? ShopId { get; set; }
        public string ShopName { get; set; }
        public string SKU { get; set; }
        public int? State { get; set; }
        public int? StoreId { get; set; } //仓库编号
        /// <summary>
        /// TotalPrice, TotalSoild and TotalWeight are stored values. They are not summed from the
        /// order's goods lines inside this class.
        /// </summary>
        public decimal? TotalPrice { get; set; }
        public decimal? TotalSoild { get; set; }
        public decimal? TotalWeight { get; set; }
        public string TrackCode { get; set; }
        public string TrackCode2 { get; set; }
        public DateTime? UpdateDate { get; set; }
        /// <summary>
        /// An int?, unlike the decimal fee rates above, so it holds only whole numbers.
        /// </summary>
        public int? WeightRate { get; set; }
        public decimal? FactOrderFee { get; set; }
        public decimal? FactOrderCommison { get; set; }
        public decimal? FactOrderFax { get; set; }
        public int? JHError { get; set; }
        public string JHRemark { get; set; }
        /// <summary>
        /// Separate after-sale amounts. DT_Fees carries members with the same three names, so
        /// values can be copied across one by one.
        /// </summary>
        public decimal? DR_BackFee { get; set; } //退款运费
        public decimal? DR_SSFee { get; set; } //售后手续费
        public decimal? DR_PostFee { get; set; } //退款邮费
        public decimal? FeeLTL { get; set; } //大包运费
        public decimal? UpsFeeR { get; set; }
        public decimal? UpsFeeE { get; set; }
        /// <summary>
        /// An int? flag, not a bool, so besides 0 and 1 it can hold null or any other number.
        /// </summary>
        public int? IsSyncToWMS { get; set; }
    }

    /// <summary>
    /// 链接
    /// </summary>
    public class HW_BuyLinkNew
    {
        /// <summary>
        /// A link record. It ties a URL, name and description to a GoodsId and optionally to a
        /// ShopId and an OrderId.
        /// </summary>
        public string SKU1 { get; set; }
        public int? ShopId { get; set; }
        public int? GoodsHJNum2 { get; set; }
        public int? OrderId { get; set; }
        public int? LinkId { get; set; }
        public int? GoodsId { get; set; }
        public string LinkUrl { get; set; }
        public string LinkName { get; set; }
        public string LinkDesc { get; set; }
        /// <summary>
        /// Num and PM are nullable integers with no meaning fixed by this class.
        /// </summary>
        public int? Num { get; set; }
        public int? PM { get; set; }
    }

    /// <summary>
    /// 退货记录
    /// </summary>
    public class DT_OrderError
    {
        /// <summary>
        /// Holds only an order id and error text, so several entries for one OrderId can exist side
        /// by side.
        /// </summary>
        public int? OrderId { get; set; }
        public string ErrorInfo { get; set; }
    }

    public class DT_OrderBackMoneyApply
    {
        /// <summary>
        /// A refund application. It carries the order and goods it refers to, amounts, reasons,
        /// applicant and department data, and the review remarks, dates and decisions of each
        /// stage.
        /// </summary>
        public int? Id { get; set; } //自增加字段
        public int? PlatId { get; set; }
        public int? OrderId { get; set; } //订单编号
        public string OrderCode { get; set; } //订单号
        public string GoodsCode { get; set; } //商品代码
        /// <summary>
        /// Three independent reason strings; any number of them can be set at once.
        /// </summary>
        public string BackReason1 { get; set; } //退款原因是买家问题
        public string BackReason2 { get; set; } //退款原因是卖家问题
        public string BackReason3 { get; set; } //退款原因是物流问题
        public string Remark { get; set; }
        /// <summary>
        /// Four separate amounts. PlanPrice 20 and FactPrice 18 are both kept as given, and none is
        /// computed from another here.
        /// </summary>
        public decimal? OrderPrice { get; set; } //汇率转化价
        public decimal? BackPrice { get; set; } //退款金额
        public decimal? PlanPrice { get; set; } //计划退款金额
        public decimal? FactPrice { get; set; } //实际退款金额
        public string InName { get; set; }
        public int? InUserId { get; set; }
        public string DeptName { get; set; } //申请部门名称
        public string DeptRemark { get; set; } //行政部评述
        public string CompanyRemark { get; set; } //财务评述
        public string CompanyRemark2 { get; set; } //总经理审核结果
        public string CompanyName1 { get; set; } //财务审核人
        public DateTime? Indate { get; set; } //申请日期
        public DateTime? CompanyDate1 { get; set; } //财务审核日期
        public DateTime? CompanyDate2 { get; set; } //总经理审核日期
        public string CompanyAgree1 { get; set; } //财务审核意见
        public string CompanyAgree2 { get; set; } //老总审核意见
        /// <summary>
        /// MoneyCode1 through MoneyCode4 are unrelated strings; nothing here orders or validates
        /// them.
        /// </summary>
        public string MoneyCode1 { get; set; }
        public string MoneyCode2 { get; set; }
        public string MoneyCode3 { get; set; }
        public string MoneyCode4 { get; set; }
        public int? ShopId { get; set; } //店铺ID
        public int? CompanyUserId { get; set; } //公司结算审核人Id
        /// <summary>
        /// A single string, kept apart from imglist. Setting one does not fill the other.
        /// </summary>
        public string ImageIds { get; set; }
        public string ShopName { get; set; } //店铺名称
        public string DName { get; set; } //部门名称
        public DateTime? BackDate { get; set; }
        public DateTime? OrderDate { get; set; } //下单时间
        public string CompanyContent { get; set; }
        public decimal? PostFee { get; set; }
        public decimal? PostFee2 { get; set; }
        public string PostCode { get; set; }
        /// <summary>
        /// Several states come as a numeric code plus a name string, such as State with StateName
        /// and BackState with BackStateName. Nothing in this class keeps each pair in step.
        /// </summary>
        public int? State { get; set; }//行政部审核，
        public int? BackState { get; set; }
        public int? BackState2 { get; set; }
        public string BackStateName { get; set; }
        public int? BackType { get; set; }
        public int? OrderState { get; set; }
        public int? GoodState { get; set; }
        public string BackTypeName { get; set; }
        public string OrderStateName { get; set; }
        public string BackAdvise { get; set; } //行政部建议
        public string BackAdvise2 { get; set; }
        public string StateName { get; set; }
        public decimal? YJPrice { get; set; }
        public decimal? GoodsFee { get; set; }
        public decimal? OnePostFee { get; set; }
        public decimal? PostRate { get; set; }
        public decimal? LRFee { get; set; }
        public decimal? escrowFee { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned. Enumerating it without a null check
        /// throws NullReferenceException.
        /// </summary>
        public List<JC_Resource> imglist { get; set; }
    }

    /// <summary>
    /// Metadata for a stored file: name, URL, extension, keyword and timestamps, plus owner user
    /// and company ids.
    /// </summary>
    public class JC_Resource
    {
        /// <summary>
        /// Lower-case id, unlike the Id members of other classes, so mapping code must use this
        /// exact name.
        /// </summary>
        public int? id { get; set; } //数据自增加字段
        public int? Type { get; set; }
        public string FileName { get; set; }
        public string FileUrl { get; set; }
        /// <summary>
        /// A string, so sizes are not numeric here; sorting them as text puts "10" before "9".
        /// </summary>
        public string FileSize { get; set; }
        public string ExtType { get; set; }
        public string FileKeyWord { get; set; }
        public DateTime? CreateTime { get; set; }
        public DateTime? UpdateTime { get; set; }
        public int? State { get; set; }
        public string ItemName { get; set; }
        public int? InUserId { get; set; }
        public int? CompanyId { get; set; }
    }

    /// <summary>
    /// A per-order fee breakdown. The PascalCase amounts sit beside abbreviated lower-case members,
    /// and each pairs a planned value with an actual one, such as cb with sjcb and yf with sjyf.
    /// </summary>
    public class DT_Fees
    {
        public decimal? TotalPrice { get; set; }//商品售价
        public decimal? escrowFee { get; set; } //佣金费
        public decimal? DR_BackFee { get; set; } //退款运费
        public decimal? DR_PostFee { get; set; } //退款邮费
        public decimal? DR_SSFee { get; set; } //售后手续费
        public decimal? Ad_Fee { get; set; } //联盟营销费
        public decimal? Other_Fee { get; set; } //其他支出
        public int? id { get; set; } //id
        /// <summary>
        /// Lower-case orderid. Because C# names are case-sensitive, code copying from another
        /// record must map OrderId to this member by hand.
        /// </summary>
        public int? orderid { get; set; } //订单编号
        public decimal? yj { get; set; } //平台佣金
        public decimal? cb { get; set; } //采购成本
        public decimal? sjcb { get; set; } //实际采购成本
        public decimal? hwsf { get; set; } //货物税费
        public decimal? sjhwsf { get; set; } //实际货物税费
        public decimal? yf { get; set; } //邮费
        public decimal? sjyf { get; set; } //实际邮费
        public decimal? ck { get; set; } //仓库费
        public decimal? md { get; set; } //门店费
        public decimal? thyf { get; set; } //退货运费
        public decimal? ad { get; set; } //广告费用
        public decimal? yfss { get; set; } //邮费损失费
        public DateTime? indate { get; set; } //订单日期
        /// <summary>
        /// An int?, not a bool, so a payment flag here can be null or any integer.
        /// </summary>
        public int? state { get; set; } //是否付款
        /// <summary>
        /// Only stored; no conversion using it happens in this class.
        /// </summary>
        public decimal? moneyrate { get; set; } //人民币/账单货币 比率
        public DateTime? updatetime { get; set; }
        public decimal? tc { get; set; } //提成系数
        public decimal? sjtc { get; set; } //实际提成
        public decimal? tc_base { get; set; } //提成基础
        public DateTime? orderdate { get; set; }
        public int? PlatId { get; set; }
        /// <summary>
        /// A nullable decimal with no matching member in the other classes shown here.
        /// </summary>
        public decimal? SubsidyFee { get; set; } 
    }

    /// <summary>
    /// 物流CODE
    /// </summary>
    public class DT_TrackCodeApply
    {
        /// <summary>
        /// A tracking code request or record for one order. It pairs TrackType with its name and
        /// keeps scan, spare and label data.
        /// </summary>
        public int? Id { get; set; }
        public int? PostId { get; set; }
        public int? TrackType { get; set; }
        public string TrackTypeName { get; set; }
        public string TrackCode { get; set; }
        public string TrackCode2 { get; set; }
        public DateTime? GetDate { get; set; }
        public string InName { get; set; }
        public int? OrderId { get; set; }
        public int? State { get; set; }
        public DateTime? UpdateTime { get; set; }
        public string OrderCode { get; set; }
        /// <summary>
        /// An int?, while weights elsewhere are decimal?. Putting 1.5m here needs an explicit cast,
        /// which truncates it to 1.
        /// </summary>
        public int? Weight { get; set; }
        public decimal? PostFee { get; set; }
        public DateTime? ScanDate { get; set; }
        public int? ScanState { get; set; }
        public int? IsSpare { get; set; }
        public string JoinOrderCode { get; set; }
        public string PostError { get; set; }
        /// <summary>
        /// A plain string with no structure imposed here.
        /// </summary>
        public string Joom { get; set; }
        public string LabelUrl { get; set; }
    }


    public class GoodsRankModel
    {
        /// <summary>
        /// ShopId, GoodsId and OrderDate are non-nullable, so a new instance holds 0, 0 and
        /// DateTime.MinValue until set.
        /// </summary>
        public int ShopId { get; set; } //店铺编号
        public int GoodsId { get; set; } //商品编号
        public DateTime OrderDate { get; set; } //时间
        /// <summary>
        /// Int2, Int3 and Int10 are nullable, so rows without data stay null instead of 0.
        /// </summary>
        public int? Int2 { get; set; } //花费
        public int? Int3 { get; set; } //显示
        public int? Int10 { get; set; } //订单量
        /// <summary>
        /// The one string member of the class; it may be null.
        /// </summary>
        public string asin { get; set; } //销量
    }

    public class HW_JZLink
    {
        /// <summary>
        /// Ties a URL and three prices to an order, goods item and shop. Sort is a string, so it
        /// compares as text.
        /// </summary>
        public int? OrderId { get; set; }
        public int? Id { get; set; }
        public int? GoodsId { get; set; }
        public string LinkUrl { get; set; }
        public decimal? Price { get; set; }
        public string Sort { get; set; }
        public decimal? Price2 { get; set; }
        public decimal? Price3 { get; set; }
        public string Remark { get; set; }
        public string Remark2 { get; set; }
        public string Remark3 { get; set; }
        public int? ShopId { get; set; }
    }

    public class GoodAD_LastWeek_Spend
    {
        /// <summary>
        /// shopid and goodsid are non-nullable and default to 0, while spend stays null when no
        /// amount is given.
        /// </summary>
        public int shopid { get; set; } //店铺编号
        public int goodsid { get; set; } //商品编号
        public decimal? spend { get; set; } //总花费
    }

    public class JC_Money
    {
        /// <summary>
        /// A currency entry scoped by CompanyId and PlatId, so the same MCode can appear once per
        /// company and platform.
        /// </summary>
        public int? Id { get; set; } //自增字段
        public string MCode { get; set; } //货币简称
        public string MName { get; set; } //货币名称
        public string MLabel { get; set; } //符号
        /// <summary>
        /// Nullable; reading .Value on an unset rate throws InvalidOperationException.
        /// </summary>
        public decimal? MRate { get; set; } //汇率
        public int? CompanyId { get; set; } //公司编号
        public int? PlatId { get; set; } //平台编号
    }


    public class JC_DepartMent
    {
        /// <summary>
        /// ParentDeptId lets departments form a tree by pointing to another DeptId.
        /// </summary>
        public int? DeptId { get; set; }
        public string DeptCode { get; set; }
        public string DeptType { get; set; }
        public string DeptName { get; set; }
        public int? ParentDeptId { get; set; }
        public string Phone { get; set; }
        public string Fax { get; set; }
        /// <summary>
        /// A string, so ordering by it is textual: "10" sorts before "9".
        /// </summary>
        public string SortNo { get; set; }
        public int? CompanyId { get; set; }
        public string MasterName { get; set; }
    }

    public class JC_BaseCodeDetail
    {
        /// <summary>
        /// IsUse is a non-nullable int that defaults to 0, while UseState is a separate string.
        /// Nothing here keeps the two consistent.
        /// </summary>
        public int? Code { get; set; } //自增字段
        public string KeyName { get; set; }
        public string Name { get; set; }
        public int? SortNo { get; set; }
        public int? CompanyId { get; set; }
        public int IsUse { get; set; }
        public string UseState { get; set; }
    }

    public class JC_ExpressType
    {
        /// <summary>
        /// Links a logistics id to its name and express text. IsWeight is an int? flag.
        /// </summary>
        public int? LogisticsId { get; set; }
        public string LogisticsName { get; set; }
        public string ExpressInfo { get; set; } //快递物流
        public int? IsWeight { get; set; }
    }

    public class CK_StoreHouse
    {
        /// <summary>
        /// A warehouse. IsUse and IsDefault are int? codes, each with a string beside it (UseState,
        /// CKDefault) that is not derived from it here.
        /// </summary>
        public int? StoreId { get; set; }
        public string StoreCode { get; set; }
        public string StoreName { get; set; }
        public string Remark { get; set; }
        public int? CompanyId { get; set; }
        public int? StoreType { get; set; }
        public int? LevelGrade { get; set; }
        public int? IsUse { get; set; }
        public string StoreTypeName { get; set; }
        public string UseState { get; set; }
        public string BackState { get; set; }
        public string UseShop { get; set; }
        public string UseCountry { get; set; }
        public int? IsDefault { get; set; }
        public string CKDefault { get; set; }
        /// <summary>
        /// LeftSolid, Layer and BoxNum are stored values, not computed in this class.
        /// </summary>
        public decimal? LeftSolid { get; set; }
        public int? Layer { get; set; }
        public int? BoxNum { get; set; }
    }

    public class JC_Shop
    {
        /// <summary>
        /// A shop account. It holds platform and department data, API keys and tokens with their
        /// timestamps, request counters, and contact and company strings.
        /// </summary>
        public int? ShopId { get; set; }
        public string ShopName { get; set; }
        public string PlatName { get; set; }
        public int? PlatType { get; set; }
        public int? DeptId { get; set; }
        public string DeptName { get; set; }
        public DateTime? InDate { get; set; }
        public int? CompanyId { get; set; }
        /// <summary>
        /// The two counters are only stored; nothing in this class compares RequestNumber to
        /// RequestMaxNumber.
        /// </summary>
        public int? RequestMaxNumber { get; set; } //每秒最大请求数量
        public int? RequestNumber { get; set; } //已经请求的数量
        public string Appkey { get; set; } //appkey
        public string DeveKey { get; set; } //密钥
        public string RefreshToken { get; set; } //授权token
        public string AccessToken { get; set; }
        public string Country { get; set; }
        public DateTime? RefreshTokenSaveTime { get; set; } //授权token保存时间
        public DateTime? AccessTokenUpdateTime { get; set; } //更新时间
        /// <summary>
        /// IsCheck is bool? and IsAutoReadData is bool, which defaults to false. A test on IsCheck
        /// must use == true, because a bool? cannot be used as an if condition directly.
        /// </summary>
        public bool? IsCheck { get; set; }
        public bool IsAutoReadData { get; set; }
        public int? LevelGrade { get; set; }
        public bool? IsFba { get; set; } //是否是fba仓
        public int? OutDay { get; set; } //冻结时间
        public string Master { get; set; }
        public string Buyer { get; set; }
        public string ShopUser { get; set; } //公司名称
        public string ShopNo { get; set; } //公司编号
        public int? IsSelf { get; set; } //是否是自发货
        public string Code { get; set; }
        public string InName { get; set; }
        /// <summary>
        /// DDSDate and DDEDate are separate nullable dates; nothing here requires one to come
        /// before the other.
        /// </summary>
        public DateTime? DDSDate { get; set; }
        public DateTime? DDEDate { get; set; }
        public string ReUrl { get; set; }
    }

    public class JC_ShopUser
    {
        /// <summary>
        /// Links one user to one shop, with a type string. Several rows can share a ShopId or a
        /// UserId.
        /// </summary>
        public int? Id { get; set; }
        public string SType { get; set; }
        public string Name { get; set; }
        public int? ShopId { get; set; }
        public int? UserId { get; set; }
    }

    public class LY_Templete
    {
        /// <summary>
        /// A named text template scoped by CompanyId; TempContent holds its whole body as one
        /// string.
        /// </summary>
        public int? Id { get; set; }
        public string TempName { get; set; }
        public string TempContent { get; set; }
        public int? CompanyId { get; set; }
    }

    public class JC_ExpressDetail
    {
        /// <summary>
        /// ExpressID is a non-nullable int and IsUse a bool, so a new instance reads 0 and false.
        /// Both post ids are nullable.
        /// </summary>
        public int? ExpressPostID2 { get; set; }
        public int? ExpressPostID { get; set; }
        public int ExpressID { get; set; }
        public string Name { get; set; }
        public string PrintTemplateName { get; set; }
        public bool IsUse { get; set; }
        public int? operationtype { get; set; }
        public string customercode { get; set; }
        public string vipcode { get; set; }
        public int? clcttype { get; set; }
    }

    public class DT_OrderSpare
    {
        /// <summary>
        /// A spare parcel entry for an order, with its own tracking code, fee and states. BGIndex
        /// tells entries of one order apart.
        /// </summary>
        public int? Id { get; set; }
        public string OrderCode { get; set; }
        public int? OrderId { get; set; }
        public int? Post { get; set; }
        public string TrackCode { get; set; }
        public decimal? PostFee { get; set; }
        public int? PostState { get; set; }
        public int? PrintState { get; set; }
        public int? BGIndex { get; set; }
    }


    //合单商品
    public class DT_OrderMateGoods
    {
        /// <summary>
        /// A goods line in a merged order. Beside the order-goods fields it carries edit markers,
        /// cost and price figures, a second dimension set and a list of DT_OrderGoodsMate records.
        /// </summary>
        public int? Id { get; set; }
        public int? GoodsId { get; set; }
        public int? OrderId { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? GoodsPrice { get; set; }
        public decimal? RMBMoney { get; set; }
        public string MoneyCode { get; set; }
        public int? LockNum { get; set; }
        public int? ChaseId { get; set; }
        public string GoodsSKU { get; set; }
        public string GoodsName { get; set; }
        public int? CKGoodsNum { get; set; }
        public int? GoodsInNum { get; set; }
        public int? GoodsLeftNum { get; set; }
        public string SKU1 { get; set; }
        public string TypeDesc { get; set; }
        public string SKUState { get; set; }
        public string productImgUrl { get; set; }
        public string GoodsDesc { get; set; }
        /// <summary>
        /// OldNum and IsEdit sit beside GoodsNum and are not set by anything in this class.
        /// </summary>
        public int? OldNum { get; set; }
        public string GoodsCode { get; set; }
        public int? IsEdit { get; set; }
        public string OldTypeDesc { get; set; }
        public decimal? Price { get; set; }
        public decimal? HWCFee { get; set; }
        public decimal? PostPrice { get; set; }
        /// <summary>
        /// GoodsCB and GoodsCB2 are separate nullable amounts; neither is computed from the other.
        /// </summary>
        public decimal? GoodsCB { get; set; }
        public decimal? GoodsCB2 { get; set; }
        public string OldTypeCode { get; set; }
        public string PostionCode { get; set; }
        public int? PlatId { get; set; }
        public decimal? Weight2 { get; set; }
        public decimal? Width2 { get; set; }
        public decimal? Length2 { get; set; }
        public decimal? Height2 { get; set; }
        public decimal? Weight { get; set; }
        public decimal? InPrice { get; set; }
        public decimal? Solid { get; set; }
        /// <summary>
        /// Has no initializer, so it is null until assigned; adding to it first needs a new list.
        /// </summary>
        public List<DT_OrderGoodsMate> GoodsStore { get; set; }
    }
}
namespace ERPOMS
{
    /// <summary>
    /// 用户
    /// </summary>
    public class JC_UserInfo
    {
        /// <summary>
        /// A user record; CompanyId and DeptId are nullable here.
        /// </summary>
        public int? UserId { get; set; }
        public string UserName { get; set; }
        public string Name { get; set; }
        public string UserType { get; set; }
        public int? CompanyId { get; set; }
        public string CompanyName { get; set; }
        public int? DeptId { get; set; }
        public string Duty { get; set; }
        public string UserCard { get; set; }
        public string Mobile3 { get; set; }
        public string GroupName { get; set; }
    }
    /// <summary>
    /// 登录用户
    /// </summary>
    public class UserModel
    {
        /// <summary>
        /// All ids here are non-nullable ints. Filling this from JC_UserInfo needs ?? 0 or .Value,
        /// and an unset id becomes 0.
        /// </summary>
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public int DeptId { get; set; }
        public string Duty { get; set; }
        public string Name { get; set; }
        public string PassWord { get; set; }
        public int UserID { get; set; }
        public string UserName { get; set; }
        public string UserType { get; set; }
    }
    /// <summary>
    /// 菜单(JC_MenuList_OMS)
    /// </summary>
    public class JC_MenuList
    {
        /// <summary>
        /// A menu entry. ParentModuleNo refers to another entry's ModuleNo by string, so the
        /// entries form a tree.
        /// </summary>
        public string ModuleNo { get; set; }
        public string ParentModuleNo { get; set; }
        public string ModuleName { get; set; }
        public string ModuleUrl { get; set; }
        public string Target { get; set; }
        /// <summary>
        /// An int?, unlike the string SortNo of departments, so ordering is numeric.
        /// </summary>
        public int? SortNo { get; set; }
        public int? IsUse { get; set; }
        public int? PopedomType { get; set; }
        public string css { get; set; }
    }
    /// <summary>
    /// 菜单树节点
    /// </summary>
    public class JC_Menu
    {
        /// <summary>
        /// A tree node in snake_case with members that match JC_MenuList one for one. layer,
        /// has_child and use_state are non-nullable ints that default to 0.
        /// </summary>
        public string menu_no { get; set; }
        public string parent_menu_no { get; set; }
        public string menu_name { get; set; }
        public string menu_url { get; set; }
        public string target { get; set; }
        public int? sort_no { get; set; }
        public int layer { get; set; }
        public int has_child { get; set; }
        public int use_state { get; set; }
    }
}
