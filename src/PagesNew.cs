/*
 * Declares data-carrier classes made only of auto-properties, plus a base web page class with
 * static helpers for session checks and text testing. The carriers hold no logic and share no
 * state. Every value-type property is nullable, so a field can be absent (null) instead of
 * defaulting to zero or DateTime.MinValue, and every list property starts as null until a caller
 * assigns one. PagesNew derives from System.Web.UI.Page, and its static Login and Login2 take the
 * current HttpSessionState and throw when an expected session entry is missing, so callers run one
 * of them before relying on session data.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;

using TradeModel;
using TradeManageNew;
namespace ERPOMS
{
    /// <summary>
    /// Groups ids, counts, a date and a store name as nullable properties. Lifted arithmetic on
    /// these counts returns null whenever either side is null: LockNum = null and OutNum = 3 give
    /// LockNum + OutNum = null, not 3.
    /// </summary>
    public class DT_OrderGoodsMate
    {
        public int? Id { get; set; }
        public int? HwPostionId { get; set; }
        public int? LockNum { get; set; }
        public int? OrderGoodsId { get; set; }
        public int? OutNum { get; set; }
        public DateTime? InDate { get; set; }
        public int? GoodsNum { get; set; }
        public string StoreName { get; set; }
        public int? StoreId { get; set; }
        public int? PostionId { get; set; }
        public int? GoodsLockNum { get; set; }

    }
    /// <summary>
    /// The property names here are lower case, unlike most classes in this file. Any
    /// case-sensitive, name-based binding maps them only from members spelled exactly the same way.
    /// </summary>
    public class DT_FeesTC
    {
        public int? id { get; set; }
        /// <summary>
        /// Nullable&lt;decimal&gt; is the same type as decimal?, so this field behaves exactly like
        /// the decimal? fields elsewhere in the file.
        /// </summary>
        public Nullable<decimal> tc_fee { get; set; }
        public DateTime? indate { get; set; }

        public int? state { get; set; }
    }
    /// <summary>
    /// Holds one record of codes, states and dates as nullable properties. Weight, Weight2, Long,
    /// Width and Height are strings rather than numbers, so any calculation must parse them first
    /// and handle null or non-numeric text. PostFee, by contrast, is already decimal?.
    /// </summary>
    public class DT_TrackCodeApplyNew
    {
        public int? LogisticsId { get; set; }
        public DateTime? GetDate { get; set; }
        public int? Id { get; set; }
        public string InName { get; set; }
        public string ScanName { get; set; }
        public int? IsSpare { get; set; }
        public string JoinOrderCode { get; set; }
        public string Joom { get; set; }
        public string LabelUrl { get; set; }
        public string OrderCode { get; set; }
        public int? OrderId { get; set; }
        public string PostError { get; set; }
        public decimal? PostFee { get; set; }
        public int? PostId { get; set; }
        public DateTime? ScanDate { get; set; }
        public int? ScanState { get; set; }
        public int? State { get; set; }
        public string TrackCode { get; set; }
        public string TrackCode2 { get; set; }
        public int? TrackType { get; set; }
        public string TrackTypeName { get; set; }
        public DateTime? UpdateTime { get; set; }
        public string Weight { get; set; }
        public string SKU { get; set; }
        public string SKUstr { get; set; }
        public string Weight2 { get; set; }
        public string Long { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public string OrderCode2 { get; set; }

    }
    /// <summary>
    /// Fee1 to Fee4 and Fee11 to Fee44 are eight independent decimal? values, and nothing in the
    /// class computes one from another. As in DT_TrackCodeApplyNew, the weight and size fields are
    /// strings that need parsing before use.
    /// </summary>
    public class DT_SpareFee
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public string Sku { get; set; }
        public string Weight { get; set; }
        public string Long { get; set; }
        public string Width { get; set; }
        public string Height { get; set; }
        public decimal? Fee1 { get; set; }
        public decimal? Fee2 { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee4 { get; set; }
        public decimal? Fee11 { get; set; }
        public decimal? Fee22 { get; set; }
        public decimal? Fee33 { get; set; }
        public decimal? Fee44 { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
    }
    /// <summary>
    /// Weights and dimensions are decimal?, but their units sit in separate strings
    /// (ActualWeightUnits, RatedWeightUnits, DimUnit). A consumer must read a number together with
    /// its unit string, because the class itself does not fix a unit. The numbered fields fee1 to
    /// fee5, int1 to int3 and str1 to str3 are plain independent values.
    /// </summary>
    public class DT_PostVote
    {
        public int? Id { get; set; }
        public int? OrderId { get; set; }
        public string trackcode { get; set; }
        public decimal? ActualWeightAmount { get; set; }
        public string ActualWeightUnits { get; set; }
        public decimal? RatedWeightAmount { get; set; }
        public decimal? DimLength { get; set; }
        public decimal? DimWidth { get; set; }
        public decimal? DimHeight { get; set; }
        public decimal? DimDivisor { get; set; }
        public string DimUnit { get; set; }
        public decimal? ZoneCode { get; set; }
        public decimal? bigdifference { get; set; }
        public string result { get; set; }
        public string sku { get; set; }
        public DateTime? indate { get; set; }
        public string inname { get; set; }
        public decimal? fee1 { get; set; }
        public decimal? fee2 { get; set; }
        public decimal? fee3 { get; set; }
        public decimal? fee4 { get; set; }
        public decimal? fee5 { get; set; }
        public int? int1 { get; set; }
        public int? int2 { get; set; }
        public int? int3 { get; set; }
        public string str1 { get; set; }
        public string str2 { get; set; }
        public string str3 { get; set; }
        public string OrderCode { get; set; }
        public string RatedWeightUnits { get; set; }
        public decimal? NetChargeAmount { get; set; }
        public decimal? estimatefee { get; set; }
        /// <summary>
        /// Starts as null, because auto-properties get no initializer here. Code that adds detail
        /// rows must assign a List first, or Add throws NullReferenceException.
        /// </summary>
        public List<DT_PostVoteDetail> list { get; set; }

    }
    /// <summary>
    /// One charge line: a description string with its amount. Rows are held in DT_PostVote.list,
    /// but mid is a separate int?, and nothing here keeps it equal to the parent's Id.
    /// </summary>
    public class DT_PostVoteDetail
    {
        public int? id { get; set; }
        public int? mid { get; set; }
        public string TrackingIDChargDescription { get; set; }
        public decimal? TrackingIDChargeAmount { get; set; }
    }
    /// <summary>
    /// Declares the same 91 properties, with the same names, types and order, as DT_OrderModel. The
    /// two are unrelated types: neither derives from the other, so an instance of one cannot be
    /// cast to the other. Moving data between them means copying each property, and a property
    /// added to only one of them simply does not exist on the other.
    /// </summary>
    public class DT_OrderModelSave
    {

        public int? Id { get; set; }
        public int? IfCF { get; set; }
        public int? OrderId { get; set; }
        public int? OrderLevel { get; set; }
        public int? ShopId { get; set; }
        public int? PlatId { get; set; }
        public string ShopName { get; set; }
        public string OrderCode { get; set; }
        public string PlatOrderCode { get; set; }
        public string JoinOrderCode { get; set; }
        public string OrderName { get; set; }
        public int? IsJoin { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public int? GoodsNum { get; set; }
        /// <summary>
        /// TotalPrice, RMBPrice and escrowFee are separate decimal? values. Nothing in this class
        /// derives one from another, so whatever fills them must keep them consistent.
        /// </summary>
        public decimal? TotalPrice { get; set; }
        public decimal? RMBPrice { get; set; }
        public decimal? escrowFee { get; set; }
        public string MoneyCode { get; set; }
        public int? MoneyState { get; set; }
        public DateTime? MoneyDate { get; set; }
        public int? PostState { get; set; }
        public DateTime? PostDate { get; set; }
        public int? PrintState { get; set; }
        public DateTime? PrintDate { get; set; }
        public int? MateState { get; set; }
        public int? State { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
        public DateTime? UpdateDate { get; set; }
        public int? SaleUserId { get; set; }
        public int? CompanyId { get; set; }
        public decimal? TotalWeight { get; set; }
        public decimal? TotalSoild { get; set; }
        public string MoneyType { get; set; }
        public string CustomID { get; set; }
        public string SKU { get; set; }
        public string RevName { get; set; }
        public string RevCountry { get; set; }
        public string RevProvince { get; set; }
        public string RevCity { get; set; }
        public string RevArea { get; set; }
        public string RevAddr { get; set; }
        public string RevPhone { get; set; }
        public string RevMoblie { get; set; }
        public string RevMail { get; set; }
        public string RevFax { get; set; }
        public string RevPostCode { get; set; }
        public string SendInfo { get; set; }
        public string ErrorInfo { get; set; }
        public string BuyRemark { get; set; }
        public string LeaveWord { get; set; }
        public int? FeeType { get; set; }
        public int? IsRegister { get; set; }
        public int? Post { get; set; }
        public decimal? PostFee { get; set; }
        public decimal? BoxFee { get; set; }
        public decimal? GoodsFee { get; set; }
        public string BankCode { get; set; }
        public string BankNo { get; set; }
        public string CustomBankCode { get; set; }
        public int? CustomType { get; set; }
        public string ErrorImage { get; set; }
        public int? Channel { get; set; }
        public string GoodsAddr { get; set; }
        public string TrackCode { get; set; }
        public string TrackCode2 { get; set; }
        public string FontTrackCode { get; set; }
        public int? StoreId { get; set; }
        public string PostInfo { get; set; }
        public string FactPostInfo { get; set; }
        public int? IsFba { get; set; }
        public int? OrderState { get; set; }
        public int? OrderState2 { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string PostError { get; set; }
        public int? WeightRate { get; set; }
        public int? SendAddr { get; set; }
        public int? IsSpare { get; set; }
        public int? NoBuy { get; set; }
        public int? LogisticsId { get; set; }
        public string PostOneCode { get; set; }
        public string RevProvinceCode { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee6 { get; set; }
        public decimal? Fee7 { get; set; }
        public decimal? Fee8 { get; set; }
        public string FeeLog { get; set; }
        public int? IsSyncToWMS { get; set; }
    }
    /// <summary>
    /// Has the same member list as DT_OrderModelSave but is a distinct type; see that class for
    /// what this means when converting between them.
    /// </summary>
    public class DT_OrderModel
    {
        public int? Id { get; set; }
        public int? IfCF { get; set; }
        public int? OrderId { get; set; }
        public int? OrderLevel { get; set; }
        public int? ShopId { get; set; }
        public int? PlatId { get; set; }
        public string ShopName { get; set; }
        public string OrderCode { get; set; }
        public string PlatOrderCode { get; set; }
        public string JoinOrderCode { get; set; }
        public string OrderName { get; set; }
        public int? IsJoin { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsName { get; set; }
        public int? GoodsNum { get; set; }
        public decimal? TotalPrice { get; set; }
        public decimal? RMBPrice { get; set; }
        public decimal? escrowFee { get; set; }
        public string MoneyCode { get; set; }
        public int? MoneyState { get; set; }
        public DateTime? MoneyDate { get; set; }
        public int? PostState { get; set; }
        public DateTime? PostDate { get; set; }
        public int? PrintState { get; set; }
        public DateTime? PrintDate { get; set; }
        public int? MateState { get; set; }
        public int? State { get; set; }
        public DateTime? OrderDate { get; set; }
        public DateTime? InDate { get; set; }
        public int? InUserId { get; set; }
        public DateTime? UpdateDate { get; set; }
        public int? SaleUserId { get; set; }
        public int? CompanyId { get; set; }
        public decimal? TotalWeight { get; set; }
        public decimal? TotalSoild { get; set; }
        public string MoneyType { get; set; }
        public string CustomID { get; set; }
        public string SKU { get; set; }
        public string RevName { get; set; }
        public string RevCountry { get; set; }
        public string RevProvince { get; set; }
        public string RevCity { get; set; }
        public string RevArea { get; set; }
        public string RevAddr { get; set; }
        public string RevPhone { get; set; }
        public string RevMoblie { get; set; }
        public string RevMail { get; set; }
        public string RevFax { get; set; }
        public string RevPostCode { get; set; }
        public string SendInfo { get; set; }
        public string ErrorInfo { get; set; }
        public string BuyRemark { get; set; }
        public string LeaveWord { get; set; }
        public int? FeeType { get; set; }
        public int? IsRegister { get; set; }
        public int? Post { get; set; }
        public decimal? PostFee { get; set; }
        public decimal? BoxFee { get; set; }
        public decimal? GoodsFee { get; set; }
        public string BankCode { get; set; }
        public string BankNo { get; set; }
        public string CustomBankCode { get; set; }
        public int? CustomType { get; set; }
        public string ErrorImage { get; set; }
        public int? Channel { get; set; }
        public string GoodsAddr { get; set; }
        public string TrackCode { get; set; }
        public string TrackCode2 { get; set; }
        public string FontTrackCode { get; set; }
        public int? StoreId { get; set; }
        public string PostInfo { get; set; }
        public string FactPostInfo { get; set; }
        public int? IsFba { get; set; }
        public int? OrderState { get; set; }
        public int? OrderState2 { get; set; }
        public string CountryCode { get; set; }
        public string CountryName { get; set; }
        public string PostError { get; set; }
        public int? WeightRate { get; set; }
        public int? SendAddr { get; set; }
        public int? IsSpare { get; set; }
        public int? NoBuy { get; set; }
        public int? LogisticsId { get; set; }
        public string PostOneCode { get; set; }
        public string RevProvinceCode { get; set; }
        public decimal? Fee3 { get; set; }
        public decimal? Fee6 { get; set; }
        public decimal? Fee7 { get; set; }
        public decimal? Fee8 { get; set; }
        public string FeeLog { get; set; }
        public int? IsSyncToWMS { get; set; }
    }
    /// <summary>
    /// Nothing here enforces that Code is unique or well formed. A lookup built from a list of
    /// these must handle repeats itself; for example, ToDictionary keyed on Code throws
    /// ArgumentException on the second "XX".
    /// </summary>
    public class DT_Country
    {
        public string Code { get; set; }
        public string CountryName { get; set; }
        public string EnglishName { get; set; }
    }
    /// <summary>
    /// orderid is a string here, while OrderId in the other classes of this file is int?. Comparing
    /// the two needs a conversion, and a non-numeric orderid will not parse.
    /// </summary>
    public class DT_BlackName
    {
        public int? id { get; set; }
        public string RevName { get; set; }
        public string RevCountry { get; set; }
        public string RevProvince { get; set; }
        public string RevAddr { get; set; }
        public string RevPhone { get; set; }
        public string RevMoblie { get; set; }
        public string RevCity { get; set; }
        public string orderid { get; set; }
        public int? userid { get; set; }
        public string ShopName { get; set; }
    }
    /// <summary>
    /// Every property of this class also appears, with the same name and type, in HW_GoodsSPDetail.
    /// Because the classes are unrelated types, passing one where the other is expected still needs
    /// a property-by-property copy.
    /// </summary>
    public class HW_GoodsSKUModel
    {
        public int? Id { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsOldCode { get; set; }
        public string GoodsName { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        public string SKU1 { get; set; }
        public decimal? Price { get; set; }
        public int? GoodsNum { get; set; }
    }
    /// <summary>
    /// Carries many counts (GoodsNum, GoodsLockNum, GoodsPlanNum, GoodsOutNum, GoodsInNum,
    /// GoodsLeftNum, BuyNum and others) as independent int? values. No property is computed from
    /// the others, so whatever sets GoodsLeftNum or BuyNum must derive it. A sum that includes any
    /// null count comes out null.
    /// </summary>
    public class HW_GoodsSPDetail
    {
        public int? Id { get; set; }
        public int? DetailId { get; set; }
        public int? GoodsId { get; set; }
        public string GoodsCode { get; set; }
        public string GoodsOldCode { get; set; }
        public string GoodsName { get; set; }
        public string TypeCode { get; set; }
        public string TypeDesc { get; set; }
        public string SKU1 { get; set; }
        public int? NoGoods { get; set; }
        public int? MinBuyNum { get; set; }
        public int? GoodsNum { get; set; }
        public int? GoodsLockNum { get; set; }
        public int? GoodsPlanNum { get; set; }
        public int? GoodsOutNum { get; set; }
        public int? GoodsInNum { get; set; }
        public decimal? Price { get; set; }
        public decimal? GoodsPrice { get; set; }
        /// <summary>
        /// SaleDays and AvgTime are decimal? rather than int?, so they can carry fractional values,
        /// unlike the integer counts around them.
        /// </summary>
        public decimal? SaleDays { get; set; }
        public decimal? AvgTime { get; set; }
        public int? GoodsLeftNum { get; set; }
        public int? BuyNum { get; set; }
        public int? OldBuyNum { get; set; }
        public int? CFNum { get; set; }
        public int? AddNum { get; set; }
        public int? SafeNum { get; set; }
        public decimal? BuyMoney { get; set; }
        public string Error { get; set; }
        public int? InGoodsNum { get; set; }
        public int? ErrorNum { get; set; }
        public string FirstImgUrl { get; set; }
        public int? DFErrorNum { get; set; }
        public int? PostionId { get; set; }
        public string GRemark { get; set; }
        public string DeptRemark { get; set; }
        public string Remark { get; set; }
        public int? NoticeDays { get; set; }
        public string GoodsSupplyCode { get; set; }
        public string SupplierName { get; set; }
        public int? BackNum { get; set; }
        public int? IsTotay { get; set; }
        /// <summary>
        /// Null until assigned, like every list property in this file, so check it before
        /// iterating.
        /// </summary>
        public List<CG_ChaseInStore> ErrorList { get; set; }
    }
    /// <summary>
    /// The element type of HW_GoodsSPDetail.ErrorList. GoodsNum, AddNum, GoodsInNum and OutNum are
    /// separate nullable counts, and Price and PostPrice are separate amounts. PostionId and
    /// PostionCode are both stored, with nothing here keeping them in step.
    /// </summary>
    public class CG_ChaseInStore
    {
        public int? Id { get; set; }
        public int? ChaseId { get; set; }
        public int? GoodsDetailId { get; set; }
        public int? GoodsNum { get; set; }
        public int? AddNum { get; set; }
        public string ErrorDesc { get; set; }
        public DateTime? InDate { get; set; }
        public string Remark { get; set; }
        public int? State { get; set; }
        public int? StoreId { get; set; }
        public int? InUserId { get; set; }
        public decimal? Price { get; set; }
        public decimal? PostPrice { get; set; }
        public int? GoodsInNum { get; set; }
        public int? PostionId { get; set; }
        public string PostionCode { get; set; }
        public int? IsCG { get; set; }
        public string DoResult { get; set; }
        public DateTime? DoDate { get; set; }
        public string DoName { get; set; }
        public int? RKDetailId { get; set; }
        public int? OutNum { get; set; }
    }
    /// <summary>
    /// Read status is held in more than one form: IsRead and IsLook are int?, ReadState is a string
    /// and ReadDate is a DateTime?. Nothing in the class keeps them consistent, so code that marks
    /// an entry read must update each one it relies on.
    /// </summary>
    public class JC_OpenMess
    {
        public int? Id { get; set; }
        public string Content { get; set; }
        public int? IsRead { get; set; }
        public DateTime? OpenDate { get; set; }
        public int? Target { get; set; }
        public int? Type { get; set; }
        public string UserType { get; set; }
        public int? UserId { get; set; }
        public int? InUserId { get; set; }
        public int? IsLook { get; set; }
        public string Url { get; set; }
        public string MenuName { get; set; }
        public string ReadState { get; set; }
        public string RevName { get; set; }
        public string SendName { get; set; }
        public DateTime? ReadDate { get; set; }
    }
    /// <summary>
    /// Base page whose static helpers take the session as a parameter. Any code holding an
    /// HttpSessionState can call them, not only a page instance.
    /// </summary>
    public class PagesNew : System.Web.UI.Page
    {

        public PagesNew()
        {
            // Attaching the handler in the constructor means it is in place before the page life
            // cycle raises Load for a page derived from this class.
            Load += Pages_Load;
        }

        private void Pages_Load(object sender, System.EventArgs e)
        {

        }
        /// <summary>
        /// Checks only that a UserId entry exists; it does not read, type-check or return the
        /// value. On a missing entry it throws System.Exception itself rather than a derived type,
        /// so a catch block cannot single it out by exception type.
        /// </summary>
        public static void Login(System.Web.SessionState.HttpSessionState Session)
        {
            // Presence is the only test: any non-null value of any type passes.
            if (Session["UserId"] == null)
                throw new Exception("Session丢失");
        }
        /// <summary>
        /// Checks a different key from Login, so the two can disagree: a session holding UserId but
        /// no Login_UserModel passes Login and fails here. When the entry exists but is not a
        /// UserModel, the cast throws InvalidCastException instead of the message below.
        /// </summary>
        public static UserModel Login2(System.Web.SessionState.HttpSessionState Session)
        {
            // Checked before the cast, so a missing entry raises this exception instead of
            // reaching the cast.
            if (Session["Login_UserModel"] == null)
                throw new Exception("Session丢失");
           return (UserModel) Session["Login_UserModel"];
        }
        /// <summary>
        /// Returns true when str contains at least one character in the range U+4E00 to U+9FFF,
        /// anywhere in the string. For example, "ab中1" gives true, while "123" and the empty string
        /// give false. A null str makes IsMatch throw ArgumentNullException.
        /// </summary>
        public static bool IsNatural_Number(string str)
        {
            var re= new System.Text.RegularExpressions.Regex(".*?[\u4e00-\u9fff]+.*");
            return re.IsMatch(str);
        }
    }
}
