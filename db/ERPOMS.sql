-- ERPOMS database: tables, view, function and procedures used by the site.
-- T-SQL, one object per batch. Load into an empty database (sqlcmd, or the stand-in's runner).

-- ===== Users, company, menus =====

CREATE TABLE dbo.JC_Company (
    CompanyId int IDENTITY(1,1) PRIMARY KEY,
    CompanyName nvarchar(200) NULL,
    SimpleName nvarchar(100) NULL,
    State int NULL
)
GO

CREATE TABLE dbo.JC_UserInfo (
    UserId int IDENTITY(1,1) PRIMARY KEY,
    UserName nvarchar(50) NULL,
    PassWord nvarchar(100) NULL,
    Name nvarchar(50) NULL,
    UserType nvarchar(5) NULL,
    CompanyId int NULL,
    DeptId int NULL,
    Duty nvarchar(50) NULL,
    RoomAddr nvarchar(50) NULL,
    Mobile3 nvarchar(50) NULL,
    guserid int NULL,
    GroupName nvarchar(50) NULL,
    State int NULL,
    IsLogin int NULL,
    isoms int NULL
)
GO

CREATE TABLE dbo.JC_InnerIp (
    Id int IDENTITY(1,1) PRIMARY KEY,
    InnerIp nvarchar(50) NULL
)
GO

CREATE TABLE dbo.JC_MenuList_OMS (
    ModuleNo nvarchar(50) NOT NULL,
    ParentModuleNo nvarchar(50) NULL,
    ModuleName nvarchar(100) NULL,
    ModuleUrl nvarchar(200) NULL,
    Target nvarchar(50) NULL,
    SortNo int NULL,
    IsUse int NULL,
    PopedomType int NULL
)
GO

CREATE TABLE dbo.JC_DepartMent (
    DeptId int IDENTITY(1,1) PRIMARY KEY,
    DeptCode nvarchar(50) NULL,
    DeptType nvarchar(50) NULL,
    DeptName nvarchar(100) NULL,
    ParentDeptId int NULL,
    Phone nvarchar(50) NULL,
    Fax nvarchar(50) NULL,
    SortNo nvarchar(20) NULL,
    CompanyId int NULL,
    MasterName nvarchar(50) NULL
)
GO

CREATE TABLE dbo.JC_BaseCodeDetail (
    Code int IDENTITY(1,1) PRIMARY KEY,
    KeyName nvarchar(50) NULL,
    Name nvarchar(100) NULL,
    SortNo int NULL,
    CompanyId int NULL,
    IsUse int NOT NULL DEFAULT 1,
    UseState nvarchar(20) NULL
)
GO

CREATE TABLE dbo.JC_OpenMess (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Content nvarchar(max) NULL,
    IsRead int NULL,
    OpenDate datetime NULL,
    Target int NULL,
    Type int NULL,
    UserType nvarchar(10) NULL,
    UserId int NULL,
    InUserId int NULL,
    Url nvarchar(500) NULL,
    MenuName nvarchar(100) NULL
)
GO

CREATE TABLE dbo.JC_Resource (
    id int IDENTITY(1,1) PRIMARY KEY,
    Type int NULL,
    FileName nvarchar(200) NULL,
    FileUrl nvarchar(500) NULL,
    FileSize nvarchar(50) NULL,
    ExtType nvarchar(20) NULL,
    FileKeyWord nvarchar(200) NULL,
    CreateTime datetime NULL,
    UpdateTime datetime NULL,
    State int NULL,
    ItemName nvarchar(200) NULL,
    InUserId int NULL,
    CompanyId int NULL
)
GO

-- Stock-matching lock (SyncLock3) and order-sync lock (SyncLockAll).
CREATE TABLE dbo.JC_SyncLock (
    Id int IDENTITY(1,1) PRIMARY KEY,
    LockType nvarchar(50) NULL,
    UserId int NULL,
    Name nvarchar(50) NULL,
    InDate datetime NULL
)
GO

-- ===== Shops, money, countries, warehouses =====

CREATE TABLE dbo.JC_Shop (
    ShopId int IDENTITY(1,1) PRIMARY KEY,
    ShopName nvarchar(100) NULL,
    PlatName nvarchar(50) NULL,
    PlatType int NULL,
    DeptId int NULL,
    DeptName nvarchar(100) NULL,
    InDate datetime NULL,
    CompanyId int NULL,
    RequestMaxNumber int NULL,
    RequestNumber int NULL,
    Appkey nvarchar(200) NULL,
    DeveKey nvarchar(200) NULL,
    RefreshToken nvarchar(500) NULL,
    AccessToken nvarchar(500) NULL,
    Country nvarchar(50) NULL,
    RefreshTokenSaveTime datetime NULL,
    AccessTokenUpdateTime datetime NULL,
    IsCheck bit NULL,
    IsAutoReadData bit NOT NULL DEFAULT 0,
    LevelGrade int NULL,
    IsFba bit NULL,
    OutDay int NULL,
    Master nvarchar(50) NULL,
    Buyer nvarchar(50) NULL,
    ShopUser nvarchar(200) NULL,
    ShopNo nvarchar(50) NULL,
    IsSelf int NULL,
    Code nvarchar(50) NULL,
    InName nvarchar(50) NULL,
    DDSDate datetime NULL,
    DDEDate datetime NULL,
    ReUrl nvarchar(500) NULL,
    SendName nvarchar(100) NULL
)
GO

CREATE TABLE dbo.JC_ShopUser (
    Id int IDENTITY(1,1) PRIMARY KEY,
    SType nvarchar(20) NULL,
    Name nvarchar(50) NULL,
    ShopId int NULL,
    UserId int NULL
)
GO

CREATE TABLE dbo.JC_Money (
    Id int IDENTITY(1,1) PRIMARY KEY,
    MCode nvarchar(10) NULL,
    MName nvarchar(50) NULL,
    MLabel nvarchar(10) NULL,
    MRate decimal(18,4) NULL,
    CompanyId int NULL,
    PlatId int NULL
)
GO

CREATE TABLE dbo.JC_Country (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Code nvarchar(10) NULL,
    Name nvarchar(100) NULL,
    EnglishName nvarchar(100) NULL
)
GO

CREATE TABLE dbo.CK_StoreHouse (
    StoreId int IDENTITY(1,1) PRIMARY KEY,
    StoreCode nvarchar(50) NULL,
    StoreName nvarchar(100) NULL,
    Remark nvarchar(500) NULL,
    CompanyId int NULL,
    StoreType int NULL,
    LevelGrade int NULL,
    IsUse int NULL,
    IsDefault int NULL
)
GO

CREATE TABLE dbo.CK_StorePostion (
    PostionId int IDENTITY(1,1) PRIMARY KEY,
    StoreId int NULL,
    PostionCode nvarchar(50) NULL
)
GO

CREATE TABLE dbo.LY_Templete (
    Id int IDENTITY(1,1) PRIMARY KEY,
    TempName nvarchar(100) NULL,
    TempContent nvarchar(max) NULL,
    CompanyId int NULL
)
GO

-- Buyer-message replies (BaseService.SaveLY_Content).
CREATE TABLE dbo.LY_Content (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ShopId int NULL,
    OrderCode nvarchar(100) NULL,
    BackContent nvarchar(max) NULL,
    InUserId int NULL,
    InDate datetime NULL
)
GO

-- ===== Carriers =====

CREATE TABLE dbo.JC_ExpressType (
    LogisticsId int NOT NULL,
    LogisticsName nvarchar(100) NULL,
    ExpressInfo nvarchar(500) NULL,
    IsWeight int NULL
)
GO

CREATE TABLE dbo.JC_Express (
    ExpressID int NOT NULL,
    Name nvarchar(100) NULL,
    EName nvarchar(100) NULL,
    PrintTemplateName nvarchar(100) NULL,
    PrintTemplateName2 nvarchar(100) NULL,
    Remark nvarchar(500) NULL,
    PostType int NULL,
    DefaultAddr int NULL,
    ExpressInfo nvarchar(500) NULL,
    trackingWebsite nvarchar(500) NULL,
    DoneDays int NULL,
    UserCode nvarchar(100) NULL,
    LogisticsId int NULL
)
GO

-- Carrier account per company (CompanyId 0 = shared).
CREATE TABLE dbo.JC_ExpressPost (
    ExpressPostID int IDENTITY(1,1) PRIMARY KEY,
    ExpressID int NULL,
    CompanyId int NULL,
    Name nvarchar(100) NULL,
    IsUse bit NULL,
    UserCode nvarchar(200) NULL,
    CheckCode nvarchar(200) NULL,
    operationtype int NULL,
    customercode nvarchar(100) NULL,
    vipcode nvarchar(100) NULL,
    clcttype int NULL,
    DefaultAddr int NULL,
    client_id nvarchar(200) NULL,
    client_secret nvarchar(200) NULL,
    refresh_token nvarchar(500) NULL,
    GetTime datetime NULL,
    Code nvarchar(100) NULL,
    redirect_uri nvarchar(500) NULL
)
GO

-- Sender address per carrier post id (BaseService.GetAddressModel2(PostId)).
CREATE TABLE dbo.JC_PostAddress (
    Id int IDENTITY(1,1) PRIMARY KEY,
    PostId int NULL,
    SendName nvarchar(100) NULL,
    SendEnglishName nvarchar(100) NULL,
    EnglishAddress nvarchar(500) NULL,
    city nvarchar(100) NULL,
    provincecode nvarchar(20) NULL,
    countycode nvarchar(10) NULL,
    PostCode nvarchar(20) NULL,
    Phone nvarchar(50) NULL
)
GO

-- ===== Orders =====

CREATE TABLE dbo.DT_OrderInfo (
    OrderId int IDENTITY(1,1) PRIMARY KEY,
    ShopId int NULL,
    PlatId int NULL,
    CompanyId int NULL,
    OrderCode nvarchar(100) NULL,
    PlatOrderCode nvarchar(100) NULL,
    JoinOrderCode nvarchar(100) NULL,
    IsJoin int NULL,
    IsJoinAddr int NULL,
    OrderName nvarchar(200) NULL,
    OrderLevel int NULL,
    IfCF int NULL,
    GoodsCode nvarchar(100) NULL,
    GoodsName nvarchar(500) NULL,
    GoodsNum int NULL,
    TotalPrice decimal(18,2) NULL,
    RMBPrice decimal(18,2) NULL,
    escrowFee decimal(18,2) NULL,
    MoneyCode nvarchar(10) NULL,
    MoneyState int NULL,
    MoneyDate datetime NULL,
    PostState int NULL,
    PostDate datetime NULL,
    PrintState int NULL,
    PrintDate datetime NULL,
    MateState int NULL,
    State int NULL,
    OrderState2 int NULL,
    OrderDate datetime NULL,
    InDate datetime NULL,
    InUserId int NULL,
    UpdateDate datetime NULL,
    BuyDate datetime NULL,
    FPDate datetime NULL,
    OrderOutDate datetime NULL,
    SaleUserId int NULL,
    SaleState int NULL,
    WLSS int NULL,
    IsFba int NULL,
    IsSpare int NULL,
    IsSDan int NULL,
    IsBlank int NULL,
    IsLeaveWord int NULL,
    NoBuy int NULL,
    WeightRate int NULL,
    IsSyncToWMS int NULL,
    FeeRate decimal(18,4) NULL,
    FeeRate2 decimal(18,4) NULL,
    Fee3 decimal(18,2) NULL,
    Fee6 decimal(18,2) NULL,
    Fee7 decimal(18,2) NULL,
    Fee8 decimal(18,2) NULL,
    Fee9 decimal(18,2) NULL,
    Fee10 decimal(18,2) NULL,
    Fee11 decimal(18,2) NULL,
    Fee12 decimal(18,2) NULL,
    Fee13 decimal(18,2) NULL,
    Fee14 decimal(18,2) NULL,
    FeeLog nvarchar(max) NULL,
    FeeLTL decimal(18,2) NULL,
    UpsFeeR decimal(18,2) NULL,
    UpsFeeE decimal(18,2) NULL,
    UpsFeelog nvarchar(max) NULL,
    FactOrderFee decimal(18,2) NULL,
    FactOrderCommison decimal(18,2) NULL,
    FactOrderFax decimal(18,2) NULL,
    JHError int NULL,
    JHRemark nvarchar(1000) NULL,
    DR_BackFee decimal(18,2) NULL,
    DR_SSFee decimal(18,2) NULL,
    DR_PostFee decimal(18,2) NULL,
    Ad_Fee decimal(18,2) NULL,
    Other_Fee decimal(18,2) NULL
)
GO

-- Twin of DT_OrderInfo; its OrderId is the same as DT_OrderInfo's (not generated here).
CREATE TABLE dbo.DT_OrderInfoNew (
    OrderId int NOT NULL,
    ShopId int NULL,
    PlatId int NULL,
    CompanyId int NULL,
    OrderCode nvarchar(100) NULL,
    PlatOrderCode nvarchar(100) NULL,
    JoinOrderCode nvarchar(100) NULL,
    IsJoin int NULL,
    IsJoinAddr int NULL,
    OrderName nvarchar(200) NULL,
    OrderLevel int NULL,
    IfCF int NULL,
    GoodsCode nvarchar(100) NULL,
    GoodsName nvarchar(500) NULL,
    GoodsNum int NULL,
    TotalPrice decimal(18,2) NULL,
    RMBPrice decimal(18,2) NULL,
    escrowFee decimal(18,2) NULL,
    MoneyCode nvarchar(10) NULL,
    MoneyState int NULL,
    MoneyDate datetime NULL,
    PostState int NULL,
    PostDate datetime NULL,
    PrintState int NULL,
    PrintDate datetime NULL,
    MateState int NULL,
    State int NULL,
    OrderState2 int NULL,
    OrderDate datetime NULL,
    InDate datetime NULL,
    InUserId int NULL,
    UpdateDate datetime NULL,
    BuyDate datetime NULL,
    FPDate datetime NULL,
    OrderOutDate datetime NULL,
    SaleUserId int NULL,
    SaleState int NULL,
    WLSS int NULL,
    IsFba int NULL,
    IsSpare int NULL,
    IsSDan int NULL,
    IsBlank int NULL,
    IsLeaveWord int NULL,
    NoBuy int NULL,
    WeightRate int NULL,
    IsSyncToWMS int NULL,
    FeeRate decimal(18,4) NULL,
    FeeRate2 decimal(18,4) NULL,
    Fee3 decimal(18,2) NULL,
    Fee6 decimal(18,2) NULL,
    Fee7 decimal(18,2) NULL,
    Fee8 decimal(18,2) NULL,
    Fee9 decimal(18,2) NULL,
    Fee10 decimal(18,2) NULL,
    Fee11 decimal(18,2) NULL,
    Fee12 decimal(18,2) NULL,
    Fee13 decimal(18,2) NULL,
    Fee14 decimal(18,2) NULL,
    FeeLog nvarchar(max) NULL,
    FeeLTL decimal(18,2) NULL,
    UpsFeeR decimal(18,2) NULL,
    UpsFeeE decimal(18,2) NULL,
    UpsFeelog nvarchar(max) NULL,
    FactOrderFee decimal(18,2) NULL,
    FactOrderCommison decimal(18,2) NULL,
    FactOrderFax decimal(18,2) NULL,
    JHError int NULL,
    JHRemark nvarchar(1000) NULL,
    DR_BackFee decimal(18,2) NULL,
    DR_SSFee decimal(18,2) NULL,
    DR_PostFee decimal(18,2) NULL,
    Ad_Fee decimal(18,2) NULL,
    Other_Fee decimal(18,2) NULL
)
GO

-- Order details (receiver, shipping, errors), one row per OrderId.
CREATE TABLE dbo.DT_OrderXXInfo (
    OrderId int NOT NULL,
    TotalWeight decimal(18,4) NULL,
    TotalSoild decimal(18,4) NULL,
    MoneyType nvarchar(50) NULL,
    CustomID nvarchar(100) NULL,
    SKU nvarchar(500) NULL,
    RevName nvarchar(200) NULL,
    RevCountry nvarchar(100) NULL,
    RevProvince nvarchar(100) NULL,
    RevProvinceCode nvarchar(50) NULL,
    RevCity nvarchar(100) NULL,
    RevArea nvarchar(100) NULL,
    RevAddr nvarchar(500) NULL,
    RevPhone nvarchar(100) NULL,
    RevMoblie nvarchar(100) NULL,
    RevMail nvarchar(200) NULL,
    RevFax nvarchar(100) NULL,
    RevPostCode nvarchar(50) NULL,
    CountryCode nvarchar(10) NULL,
    CountryName nvarchar(100) NULL,
    SendInfo nvarchar(500) NULL,
    SendAddr int NULL,
    ErrorInfo nvarchar(max) NULL,
    PostError nvarchar(max) NULL,
    ErrorImage nvarchar(500) NULL,
    BuyRemark nvarchar(max) NULL,
    LeaveWord nvarchar(max) NULL,
    FeeType int NULL,
    IsRegister int NULL,
    Post int NULL,
    PostFee decimal(18,2) NULL,
    PostInfo nvarchar(500) NULL,
    FactPostInfo nvarchar(500) NULL,
    PostOneCode nvarchar(100) NULL,
    LogisticsId int NULL,
    GoodsFee decimal(18,2) NULL,
    BankCode nvarchar(100) NULL,
    BankNo nvarchar(100) NULL,
    CustomBankCode nvarchar(100) NULL,
    CustomType int NULL,
    Channel int NULL,
    GoodsAddr nvarchar(500) NULL,
    TrackCode nvarchar(100) NULL,
    TrackCode2 nvarchar(100) NULL,
    FontTrackCode nvarchar(100) NULL,
    TrackState int NULL,
    StoreId int NULL,
    OrderState int NULL,
    Zone nvarchar(50) NULL
)
GO

-- Twin of DT_OrderXXInfo.
CREATE TABLE dbo.DT_OrderXXInfoNew (
    OrderId int NOT NULL,
    TotalWeight decimal(18,4) NULL,
    TotalSoild decimal(18,4) NULL,
    MoneyType nvarchar(50) NULL,
    CustomID nvarchar(100) NULL,
    SKU nvarchar(500) NULL,
    RevName nvarchar(200) NULL,
    RevCountry nvarchar(100) NULL,
    RevProvince nvarchar(100) NULL,
    RevProvinceCode nvarchar(50) NULL,
    RevCity nvarchar(100) NULL,
    RevArea nvarchar(100) NULL,
    RevAddr nvarchar(500) NULL,
    RevPhone nvarchar(100) NULL,
    RevMoblie nvarchar(100) NULL,
    RevMail nvarchar(200) NULL,
    RevFax nvarchar(100) NULL,
    RevPostCode nvarchar(50) NULL,
    CountryCode nvarchar(10) NULL,
    CountryName nvarchar(100) NULL,
    SendInfo nvarchar(500) NULL,
    SendAddr int NULL,
    ErrorInfo nvarchar(max) NULL,
    PostError nvarchar(max) NULL,
    ErrorImage nvarchar(500) NULL,
    BuyRemark nvarchar(max) NULL,
    LeaveWord nvarchar(max) NULL,
    FeeType int NULL,
    IsRegister int NULL,
    Post int NULL,
    PostFee decimal(18,2) NULL,
    PostInfo nvarchar(500) NULL,
    FactPostInfo nvarchar(500) NULL,
    PostOneCode nvarchar(100) NULL,
    LogisticsId int NULL,
    GoodsFee decimal(18,2) NULL,
    BankCode nvarchar(100) NULL,
    BankNo nvarchar(100) NULL,
    CustomBankCode nvarchar(100) NULL,
    CustomType int NULL,
    Channel int NULL,
    GoodsAddr nvarchar(500) NULL,
    TrackCode nvarchar(100) NULL,
    TrackCode2 nvarchar(100) NULL,
    FontTrackCode nvarchar(100) NULL,
    TrackState int NULL,
    StoreId int NULL,
    OrderState int NULL,
    Zone nvarchar(50) NULL
)
GO

CREATE TABLE dbo.DT_OrderGoods (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderId int NULL,
    DetailId int NULL,
    GoodsNum int NULL,
    GoodsPrice decimal(18,2) NULL,
    RMBMoney decimal(18,2) NULL,
    MoneyCode nvarchar(10) NULL,
    LockNum int NULL,
    ChaseId int NULL,
    GoodsSKU nvarchar(200) NULL,
    GoodsName nvarchar(500) NULL,
    GoodsDesc nvarchar(500) NULL,
    PostInfo nvarchar(500) NULL,
    productImgUrl nvarchar(500) NULL,
    OldTypeCode nvarchar(100) NULL,
    OldTypeDesc nvarchar(500) NULL,
    OldNum int NULL,
    GoodsFee decimal(18,2) NULL,
    GoodsRate decimal(18,4) NULL,
    TCFee decimal(18,2) NULL,
    adfee decimal(18,2) NULL,
    Fee6 decimal(18,2) NULL,
    Fee7 decimal(18,2) NULL,
    Fee8 decimal(18,2) NULL
)
GO

-- Allocation changes of order lines (NowDetailId/NowNum as the existing SQL names them).
CREATE TABLE dbo.DT_OrderGoodsChange (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderId int NULL,
    OrderGoodsId int NULL,
    OldDetailId int NULL,
    NowDetailId int NULL,
    OldNum int NULL,
    NowNum int NULL,
    InName nvarchar(50) NULL,
    InDate datetime NULL,
    CompanyId int NULL
)
GO

CREATE TABLE dbo.DT_OrderSpare (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderCode nvarchar(100) NULL,
    OrderId int NULL,
    Post int NULL,
    TrackCode nvarchar(100) NULL,
    PostFee decimal(18,2) NULL,
    PostState int NULL,
    PrintState int NULL,
    BGIndex int NULL
)
GO

CREATE TABLE dbo.DT_SpareFee (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderId int NULL,
    Sku nvarchar(200) NULL,
    Weight nvarchar(50) NULL,
    Long nvarchar(50) NULL,
    Width nvarchar(50) NULL,
    Height nvarchar(50) NULL,
    Fee1 decimal(18,2) NULL,
    Fee2 decimal(18,2) NULL,
    Fee3 decimal(18,2) NULL,
    Fee4 decimal(18,2) NULL,
    Fee11 decimal(18,2) NULL,
    Fee22 decimal(18,2) NULL,
    Fee33 decimal(18,2) NULL,
    Fee44 decimal(18,2) NULL,
    InDate datetime NULL,
    InUserId int NULL
)
GO

CREATE TABLE dbo.DT_Fees (
    id int IDENTITY(1,1) PRIMARY KEY,
    orderid int NULL,
    PlatId int NULL,
    orderdate datetime NULL,
    indate datetime NULL,
    state int NULL,
    yj decimal(18,2) NULL,
    cb decimal(18,2) NULL,
    sjcb decimal(18,2) NULL,
    hwsf decimal(18,2) NULL,
    sjhwsf decimal(18,2) NULL,
    yf decimal(18,2) NULL,
    sjyf decimal(18,2) NULL,
    ck decimal(18,2) NULL,
    md decimal(18,2) NULL,
    thyf decimal(18,2) NULL,
    ad decimal(18,2) NULL,
    yfss decimal(18,2) NULL,
    moneyrate decimal(18,4) NULL,
    updatetime datetime NULL,
    tc decimal(18,4) NULL,
    sjtc decimal(18,2) NULL,
    tc_base decimal(18,2) NULL,
    SubsidyFee decimal(18,2) NULL
)
GO

CREATE TABLE dbo.DT_FeesTC (
    id int IDENTITY(1,1) PRIMARY KEY,
    tc_fee decimal(18,4) NULL,
    indate datetime NULL,
    state int NULL
)
GO

CREATE TABLE dbo.DT_TrackCodeApply (
    Id int IDENTITY(1,1) PRIMARY KEY,
    PostId int NULL,
    TrackType int NULL,
    TrackCode nvarchar(100) NULL,
    TrackCode2 nvarchar(100) NULL,
    GetDate datetime NULL,
    InName nvarchar(50) NULL,
    OrderId int NULL,
    State int NULL,
    UpdateTime datetime NULL,
    OrderCode nvarchar(100) NULL,
    OrderCode2 nvarchar(100) NULL,
    OldPostFee decimal(18,2) NULL,
    ScanState int NULL,
    SKU nvarchar(500) NULL,
    Weight nvarchar(50) NULL,
    Long nvarchar(50) NULL,
    Width nvarchar(50) NULL,
    Height nvarchar(50) NULL,
    LabelUrl nvarchar(500) NULL
)
GO

CREATE TABLE dbo.DT_TrackCodeScan (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderId int NULL,
    TrackCode nvarchar(100) NULL,
    Weight int NULL,
    PostFee decimal(18,2) NULL,
    InDate datetime NULL,
    SureUserId int NULL
)
GO

CREATE TABLE dbo.DT_PostVote (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderId int NULL,
    OrderCode nvarchar(100) NULL,
    trackcode nvarchar(100) NULL,
    ActualWeightAmount decimal(18,4) NULL,
    ActualWeightUnits nvarchar(20) NULL,
    RatedWeightAmount decimal(18,4) NULL,
    RatedWeightUnits nvarchar(20) NULL,
    DimLength decimal(18,2) NULL,
    DimWidth decimal(18,2) NULL,
    DimHeight decimal(18,2) NULL,
    DimDivisor decimal(18,2) NULL,
    DimUnit nvarchar(20) NULL,
    ZoneCode decimal(18,2) NULL,
    bigdifference decimal(18,2) NULL,
    result nvarchar(500) NULL,
    sku nvarchar(500) NULL,
    indate datetime NULL,
    inname nvarchar(50) NULL,
    fee1 decimal(18,2) NULL,
    fee2 decimal(18,2) NULL,
    fee3 decimal(18,2) NULL,
    fee4 decimal(18,2) NULL,
    fee5 decimal(18,2) NULL,
    int1 int NULL,
    int2 int NULL,
    int3 int NULL,
    str1 nvarchar(500) NULL,
    str2 nvarchar(500) NULL,
    str3 nvarchar(500) NULL,
    NetChargeAmount decimal(18,2) NULL,
    estimatefee decimal(18,2) NULL
)
GO

CREATE TABLE dbo.DT_PostVoteDetail (
    id int IDENTITY(1,1) PRIMARY KEY,
    mid int NULL,
    TrackingIDChargDescription nvarchar(200) NULL,
    TrackingIDChargeAmount decimal(18,2) NULL
)
GO

CREATE TABLE dbo.DT_BlackName (
    id int IDENTITY(1,1) PRIMARY KEY,
    RevName nvarchar(200) NULL,
    RevCountry nvarchar(100) NULL,
    RevProvince nvarchar(100) NULL,
    RevAddr nvarchar(500) NULL,
    RevPhone nvarchar(100) NULL,
    RevMoblie nvarchar(100) NULL,
    RevCity nvarchar(100) NULL,
    orderid nvarchar(50) NULL,
    userid int NULL
)
GO

CREATE TABLE dbo.DT_OrderBackMoneyApply (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderId int NULL,
    OrderCode nvarchar(100) NULL,
    GoodsCode nvarchar(200) NULL,
    BackReason1 nvarchar(500) NULL,
    BackReason2 nvarchar(500) NULL,
    BackReason3 nvarchar(500) NULL,
    Remark nvarchar(1000) NULL,
    OrderPrice decimal(18,2) NULL,
    BackPrice decimal(18,2) NULL,
    PlanPrice decimal(18,2) NULL,
    FactPrice decimal(18,2) NULL,
    InName nvarchar(50) NULL,
    InUserId int NULL,
    DeptName nvarchar(100) NULL,
    DeptRemark nvarchar(1000) NULL,
    CompanyRemark nvarchar(1000) NULL,
    CompanyRemark2 nvarchar(1000) NULL,
    CompanyName1 nvarchar(50) NULL,
    Indate datetime NULL,
    CompanyDate1 datetime NULL,
    CompanyDate2 datetime NULL,
    CompanyAgree1 nvarchar(200) NULL,
    CompanyAgree2 nvarchar(200) NULL,
    CompanyUserId int NULL,
    ShopId int NULL,
    MoneyCode1 nvarchar(10) NULL,
    MoneyCode2 nvarchar(10) NULL,
    MoneyCode3 nvarchar(10) NULL,
    MoneyCode4 nvarchar(10) NULL,
    ImageIds nvarchar(500) NULL,
    BackDate datetime NULL,
    PostCode nvarchar(100) NULL,
    PostFee decimal(18,2) NULL,
    PostFee2 decimal(18,2) NULL,
    BackState int NULL,
    BackState2 int NULL,
    BackType int NULL,
    OrderState int NULL,
    GoodState int NULL,
    BackAdvise nvarchar(1000) NULL,
    BackAdvise2 nvarchar(1000) NULL,
    IsRead int NULL
)
GO

-- Order log (TradeManage.Pages.SaveLog).
CREATE TABLE dbo.DT_OrderLog (
    Id int IDENTITY(1,1) PRIMARY KEY,
    UserId int NULL,
    LogType nvarchar(50) NULL,
    Content nvarchar(max) NULL,
    OrderId int NULL,
    InDate datetime NULL
)
GO

-- Raw platform order kept by the order import (OrderCode = the platform order code).
CREATE TABLE dbo.API_OrderInfo (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ShopId int NULL,
    OrderCode nvarchar(100) NULL,
    OrderJson nvarchar(max) NULL,
    InDate datetime NULL
)
GO

-- ===== Goods =====

CREATE TABLE dbo.HW_GoodsInfo (
    GoodsId int IDENTITY(1,1) PRIMARY KEY,
    CompanyId int NULL,
    GoodsCode nvarchar(100) NULL,
    GoodsOldCode nvarchar(100) NULL,
    GoodsName nvarchar(500) NULL,
    GoodsEnglisgName nvarchar(500) NULL,
    GoodsEg nvarchar(200) NULL,
    GoodsNo nvarchar(100) NULL,
    SortId int NULL,
    SortName nvarchar(100) NULL,
    SupplierId int NULL,
    InPrice decimal(18,2) NULL,
    NowPrice decimal(18,2) NULL,
    FeeRate decimal(18,4) NULL,
    Weight decimal(18,4) NULL,
    WeightUnit nvarchar(20) NULL,
    Weight2 decimal(18,4) NULL,
    Solid decimal(18,4) NULL,
    SolidUnit nvarchar(20) NULL,
    Long decimal(18,2) NULL,
    Width decimal(18,2) NULL,
    Height decimal(18,2) NULL,
    Long2 decimal(18,2) NULL,
    Width2 decimal(18,2) NULL,
    Height2 decimal(18,2) NULL,
    Position nvarchar(100) NULL,
    InDate datetime NULL,
    UpdateDate datetime NULL,
    UpdateName nvarchar(50) NULL,
    FirstImgUrl nvarchar(500) NULL,
    GoodsImageIds nvarchar(500) NULL,
    GoodsPlanNum int NULL,
    SafeNum int NULL,
    HGCode nvarchar(100) NULL,
    HGCompanyCode nvarchar(100) NULL,
    GoodsRemark nvarchar(max) NULL,
    AutoPlan int NULL,
    NoGoods int NULL,
    AvgTime decimal(18,2) NULL,
    State int NULL,
    Cert nvarchar(200) NULL,
    UpOff int NULL,
    IsYC int NULL,
    muserid int NULL,
    guserid_ebay int NULL,
    guserid_wlmart int NULL,
    guserid_shopify int NULL,
    guserid_wayfair int NULL,
    guserid_sheIn int NULL,
    guserid_tiktok int NULL,
    guserid_temu int NULL
)
GO

-- SKU rows of a product. Must not repeat HW_GoodsInfo's GoodsName/GoodsCode/InPrice/... :
-- a query selects d.* beside those columns in one derived table.
CREATE TABLE dbo.HW_GoodsDetail (
    DetailId int IDENTITY(1,1) PRIMARY KEY,
    GoodsId int NULL,
    TypeCode nvarchar(100) NULL,
    TypeDesc nvarchar(500) NULL,
    SKU1 nvarchar(100) NULL,
    SKU2 nvarchar(100) NULL,
    SKU3 nvarchar(100) NULL,
    SKU4 nvarchar(100) NULL,
    SKU5 nvarchar(100) NULL,
    SKU6 nvarchar(100) NULL,
    SKU7 nvarchar(100) NULL,
    SKU8 nvarchar(100) NULL,
    SKU9 nvarchar(100) NULL,
    SKU10 nvarchar(100) NULL,
    Weight decimal(18,4) NULL,
    FirstImgUrl nvarchar(500) NULL,
    NoGoods int NULL,
    SafeNum int NULL,
    GoodsNum int NULL,
    GoodsInNum int NULL,
    GoodsInNum2 int NULL,
    GoodsPlanNum int NULL,
    GoodsHJNum int NULL,
    GoodsHJNum2 int NULL,
    GoodsHJNum3 int NULL,
    GoodsHJNum4 int NULL,
    GoodsHJNum11 int NULL,
    GoodsHJNum14 int NULL,
    GoodsHJNum15 int NULL,
    WestNum int NULL,
    EastNum int NULL
)
GO

CREATE TABLE dbo.HW_GoodsUser (
    Id int IDENTITY(1,1) PRIMARY KEY,
    GoodsId int NULL,
    ShopId int NULL,
    UserId int NULL
)
GO

CREATE TABLE dbo.HW_GoodsInDetail (
    Id int IDENTITY(1,1) PRIMARY KEY,
    OrderGoodsId int NULL,
    PostionId int NULL,
    Price decimal(18,2) NULL,
    PostPrice decimal(18,2) NULL,
    HWCFee decimal(18,2) NULL,
    GoodsRate decimal(18,4) NULL
)
GO

CREATE TABLE dbo.HW_BuyLink (
    LinkId int IDENTITY(1,1) PRIMARY KEY,
    GoodsId int NULL,
    LinkUrl nvarchar(500) NULL,
    LinkName nvarchar(200) NULL,
    LinkDesc nvarchar(200) NULL,
    Num int NULL,
    PM int NULL,
    Num2 int NULL
)
GO

CREATE TABLE dbo.HW_JZLink (
    Id int IDENTITY(1,1) PRIMARY KEY,
    GoodsId int NULL,
    ShopId int NULL,
    LinkUrl nvarchar(500) NULL,
    Price decimal(18,2) NULL,
    Price2 decimal(18,2) NULL,
    Price3 decimal(18,2) NULL,
    Sort nvarchar(50) NULL,
    Remark nvarchar(500) NULL,
    Remark2 nvarchar(500) NULL,
    Remark3 nvarchar(500) NULL
)
GO

CREATE TABLE dbo.CG_Purchase (
    ChaseId int IDENTITY(1,1) PRIMARY KEY,
    InUserId int NULL,
    GoodsState int NULL,
    State int NULL
)
GO

CREATE TABLE dbo.CG_PurchaseGoods (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ChaseId int NULL,
    GoodsDetailId int NULL
)
GO

CREATE TABLE dbo.DD_GoodsCodeData (
    Id int IDENTITY(1,1) PRIMARY KEY,
    ShopId int NULL,
    GoodsId int NULL,
    OrderDate datetime NULL,
    asin nvarchar(50) NULL,
    Int2 int NULL,
    Int3 int NULL,
    Int10 int NULL
)
GO

CREATE TABLE dbo.AD_FeeList (
    Id int IDENTITY(1,1) PRIMARY KEY,
    shopid int NULL,
    goodsid int NULL,
    adfee decimal(18,2) NULL,
    addate datetime NULL
)
GO

-- ===== View, function, procedures =====

-- Orders with their detail row: every DT_OrderInfo column plus the DT_OrderXXInfo columns.
CREATE VIEW dbo.VW_Orders
AS
select a.*,
    b.TotalWeight, b.TotalSoild, b.MoneyType, b.CustomID, b.SKU, b.RevName, b.RevCountry, b.RevProvince,
    b.RevProvinceCode, b.RevCity, b.RevArea, b.RevAddr, b.RevPhone, b.RevMoblie, b.RevMail, b.RevFax,
    b.RevPostCode, b.CountryCode, b.CountryName, b.SendInfo, b.SendAddr, b.ErrorInfo, b.PostError,
    b.ErrorImage, b.BuyRemark, b.LeaveWord, b.FeeType, b.IsRegister, b.Post, b.PostFee, b.PostInfo,
    b.FactPostInfo, b.PostOneCode, b.LogisticsId, b.GoodsFee, b.BankCode, b.BankNo, b.CustomBankCode,
    b.CustomType, b.Channel, b.GoodsAddr, b.TrackCode, b.TrackCode2, b.FontTrackCode, b.TrackState,
    b.StoreId, b.OrderState, b.Zone
from dbo.DT_OrderInfo a
inner join dbo.DT_OrderXXInfo b on a.OrderId=b.OrderId
GO

CREATE FUNCTION dbo.GetShopName(@ShopId int)
RETURNS nvarchar(100)
AS
BEGIN
    RETURN (select top 1 ShopName from dbo.JC_Shop where ShopId=@ShopId)
END
GO

-- Open orders (State=1) due out of the warehouse in the 5 days from @InDate.
CREATE PROCEDURE dbo.OrderStore_Compare
    @InDate datetime
AS
BEGIN
    select OrderId from dbo.DT_OrderInfo
    where State=1 and OrderOutDate>=@InDate and OrderOutDate<DATEADD(day,5,@InDate)
END
GO

-- Writes the order's DT_Fees row: commission, goods cost, estimated and actual postage, USD rate.
CREATE PROCEDURE dbo.ComputerOrderFee_Order
    @orderid int
AS
BEGIN
    declare @PlatId int, @orderdate datetime, @yj decimal(18,2), @cb decimal(18,2), @yf decimal(18,2)
    declare @FeeLTL decimal(18,2), @scanfee decimal(18,2), @sjyf decimal(18,2), @rate decimal(18,4)

    if exists(select 1 from dbo.DT_OrderInfo where OrderId=@orderid)
    begin
        select @PlatId=PlatId, @orderdate=OrderDate, @yj=escrowFee, @FeeLTL=FeeLTL,
            @yf=case
                when Fee6>0 and (Fee7 is null or Fee7<=0 or Fee6<=Fee7) and (Fee8 is null or Fee8<=0 or Fee6<=Fee8) then Fee6
                when Fee7>0 and (Fee8 is null or Fee8<=0 or Fee7<=Fee8) then Fee7
                when Fee8>0 then Fee8
                else 0 end
        from dbo.DT_OrderInfo where OrderId=@orderid

        select @cb=SUM(ISNULL(a.GoodsNum,0)*ISNULL(c.InPrice,0))
        from dbo.DT_OrderGoods a
        inner join dbo.HW_GoodsDetail b on a.DetailId=b.DetailId
        inner join dbo.HW_GoodsInfo c on b.GoodsId=c.GoodsId
        where a.OrderId=@orderid and a.DetailId>0

        select @scanfee=SUM(ISNULL(PostFee,0)) from dbo.DT_TrackCodeScan where OrderId=@orderid

        set @cb=ISNULL(@cb,0)
        set @sjyf=ISNULL(@FeeLTL,0)+ISNULL(@scanfee,0)

        select @rate=MRate from dbo.JC_Money where MCode='USD' and PlatId=@PlatId
        if @rate is null
        begin
            select top 1 @rate=MRate from dbo.JC_Money where MCode='USD' order by Id
        end

        if exists(select 1 from dbo.DT_Fees where orderid=@orderid)
        begin
            update dbo.DT_Fees set PlatId=@PlatId, orderdate=@orderdate, updatetime=GETDATE(), yj=@yj, cb=@cb,
                yf=@yf, sjyf=@sjyf, moneyrate=@rate
            where orderid=@orderid
        end
        else
        begin
            insert into dbo.DT_Fees(orderid, PlatId, orderdate, updatetime, yj, cb, yf, sjyf, moneyrate)
            values(@orderid, @PlatId, @orderdate, GETDATE(), @yj, @cb, @yf, @sjyf, @rate)
        end
    end
END
GO

-- Recomputes yf and sjyf (as ComputerOrderFee_Order does) for every order that has a DT_Fees row.
CREATE PROCEDURE dbo.ComputerOrderFees_WL
AS
BEGIN
    update f set
        f.yf=case
            when o.Fee6>0 and (o.Fee7 is null or o.Fee7<=0 or o.Fee6<=o.Fee7) and (o.Fee8 is null or o.Fee8<=0 or o.Fee6<=o.Fee8) then o.Fee6
            when o.Fee7>0 and (o.Fee8 is null or o.Fee8<=0 or o.Fee7<=o.Fee8) then o.Fee7
            when o.Fee8>0 then o.Fee8
            else 0 end,
        f.sjyf=ISNULL(o.FeeLTL,0),
        f.updatetime=GETDATE()
    from dbo.DT_Fees f
    inner join dbo.DT_OrderInfo o on f.orderid=o.OrderId

    update f set f.sjyf=ISNULL(f.sjyf,0)+s.PostFee
    from dbo.DT_Fees f
    inner join (select OrderId, PostFee=SUM(ISNULL(PostFee,0)) from dbo.DT_TrackCodeScan group by OrderId) s on f.orderid=s.OrderId
END
GO

-- Advertising spend per shop and product over the 7 days before today.
CREATE PROCEDURE dbo.GetAllGoodsLastWeekADSpend
AS
BEGIN
    select shopid, goodsid, spend=SUM(ABS(ISNULL(adfee,0)))
    from dbo.AD_FeeList
    where CONVERT(date,addate)>=CONVERT(date,DATEADD(day,-7,GETDATE())) and CONVERT(date,addate)<CONVERT(date,GETDATE())
    group by shopid, goodsid
END
GO
