-- ERPOMS seed: what logging in and the jobs' fixed references need. No orders, no goods.
-- Run once, right after ERPOMS.sql, on the empty database (identity keys start at 1).

-- Company 1
INSERT INTO dbo.JC_Company(CompanyName, SimpleName, State) VALUES(N'ERPOMS', N'ERPOMS', 1)
GO

-- User 1: log in as admin / admin123 (DataNew.Login compares the password as plain text).
INSERT INTO dbo.JC_UserInfo(UserName, PassWord, Name, UserType, CompanyId, DeptId, Duty, State, IsLogin, isoms)
VALUES(N'admin', N'admin123', N'Admin', N'M', 1, 1, N'Manager', 1, 1, 1)
GO

-- Menu: an order menu and a goods menu (layer 1, no URL) with the four pages under them.
INSERT INTO dbo.JC_MenuList_OMS(ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, Target, SortNo, IsUse, PopedomType)
VALUES(N'10', NULL, N'订单管理', NULL, NULL, 10, 1, 1)
INSERT INTO dbo.JC_MenuList_OMS(ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, Target, SortNo, IsUse, PopedomType)
VALUES(N'1001', N'10', N'订单列表', N'DingDan/DD_OrderList.aspx', NULL, 11, 1, 1)
INSERT INTO dbo.JC_MenuList_OMS(ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, Target, SortNo, IsUse, PopedomType)
VALUES(N'1002', N'10', N'订单管理(新)', N'DingDan/DD_OrderListForNew.aspx', NULL, 12, 1, 1)
INSERT INTO dbo.JC_MenuList_OMS(ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, Target, SortNo, IsUse, PopedomType)
VALUES(N'1003', N'10', N'订单商品配置', N'DingDan/DD_OrderGoodsMateForTM.aspx', NULL, 13, 1, 1)
INSERT INTO dbo.JC_MenuList_OMS(ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, Target, SortNo, IsUse, PopedomType)
VALUES(N'20', NULL, N'货物管理', NULL, NULL, 20, 1, 1)
INSERT INTO dbo.JC_MenuList_OMS(ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, Target, SortNo, IsUse, PopedomType)
VALUES(N'2001', N'20', N'商品库存', N'HuoWu/HW_GoodsInfoForTM2.aspx', NULL, 21, 1, 1)
GO

-- USD rate (the fee procedure falls back to this row for platforms without their own).
INSERT INTO dbo.JC_Money(MCode, MName, MLabel, MRate, CompanyId, PlatId) VALUES(N'USD', N'美元', N'$', 7.1, 1, 1)
GO

-- Country used by UpdateOrderAddr2's lookup.
INSERT INTO dbo.JC_Country(Code, Name, EnglishName) VALUES(N'US', N'美国', N'United States')
GO

-- Warehouse 1
INSERT INTO dbo.CK_StoreHouse(StoreCode, StoreName, CompanyId, StoreType, LevelGrade, IsUse, IsDefault)
VALUES(N'W1', N'US West', 1, 1, 1, 1, 1)
GO

-- Shop 1 (platform 2, read by the order import; stand-in API credentials).
INSERT INTO dbo.JC_Shop(ShopName, PlatName, PlatType, DeptId, InDate, CompanyId, Appkey, DeveKey, RefreshToken, AccessToken,
    Country, RefreshTokenSaveTime, AccessTokenUpdateTime, IsAutoReadData, LevelGrade, SendName)
VALUES(N'Standin Shop', N'Alibaba', 2, 1, GETDATE(), 1, N'standin-appkey', N'standin-devekey', N'standin-refresh-token',
    N'standin-access-token', N'US', GETDATE(), GETDATE(), 1, 1, N'Standin Shop')
GO

-- Carriers: logistics types, the four express ids the service names, accounts and sender addresses.
INSERT INTO dbo.JC_ExpressType(LogisticsId, LogisticsName, ExpressInfo, IsWeight) VALUES(1, N'FedEx', N'FedEx', 1)
INSERT INTO dbo.JC_ExpressType(LogisticsId, LogisticsName, ExpressInfo, IsWeight) VALUES(2, N'UPS', N'UPS', 1)
GO

INSERT INTO dbo.JC_Express(ExpressID, Name, EName, PrintTemplateName, PostType, DefaultAddr, LogisticsId)
VALUES(228, N'Fedex SmartPost', N'FEDEX_SMART_POST', N'Fedex', 1, 1, 1)
INSERT INTO dbo.JC_Express(ExpressID, Name, EName, PrintTemplateName, PostType, DefaultAddr, LogisticsId)
VALUES(237, N'Fedex Ground', N'FEDEX_GROUND', N'Fedex', 1, 1, 1)
INSERT INTO dbo.JC_Express(ExpressID, Name, EName, PrintTemplateName, PostType, DefaultAddr, LogisticsId)
VALUES(241, N'UPS Ground R', N'UPS_GROUND', N'UPS', 1, 1, 2)
INSERT INTO dbo.JC_Express(ExpressID, Name, EName, PrintTemplateName, PostType, DefaultAddr, LogisticsId)
VALUES(242, N'UPS Ground E', N'UPS_GROUND', N'UPS', 1, 1, 2)
GO

-- The service picks the carrier by JC_ExpressPost.Name ("Fedex" / "UPS"); customercode is the
-- FedEx service name or the UPS service code.
INSERT INTO dbo.JC_ExpressPost(ExpressID, CompanyId, Name, IsUse, UserCode, CheckCode, client_id, client_secret, refresh_token, Code, customercode, DefaultAddr, GetTime)
VALUES(228, 1, N'Fedex SmartPost', 1, N'standin-key', N'standin-password', N'standin-account', N'standin-meter', N'standin-pay-account', N'standin-hub', N'SMART_POST', 1, GETDATE())
INSERT INTO dbo.JC_ExpressPost(ExpressID, CompanyId, Name, IsUse, UserCode, CheckCode, client_id, client_secret, refresh_token, Code, customercode, DefaultAddr, GetTime)
VALUES(237, 1, N'Fedex Ground', 1, N'standin-key', N'standin-password', N'standin-account', N'standin-meter', N'standin-pay-account', N'standin-hub', N'FEDEX_GROUND', 1, GETDATE())
INSERT INTO dbo.JC_ExpressPost(ExpressID, CompanyId, Name, IsUse, UserCode, CheckCode, client_id, client_secret, refresh_token, Code, customercode, DefaultAddr, GetTime)
VALUES(241, 1, N'UPS Ground R', 1, N'standin-user', N'standin-password', N'standin-license', N'standin-secret', N'standin-refresh-token', N'standin-shipper', N'03', 1, GETDATE())
INSERT INTO dbo.JC_ExpressPost(ExpressID, CompanyId, Name, IsUse, UserCode, CheckCode, client_id, client_secret, refresh_token, Code, customercode, DefaultAddr, GetTime)
VALUES(242, 1, N'UPS Ground E', 1, N'standin-user', N'standin-password', N'standin-license', N'standin-secret', N'standin-refresh-token', N'standin-shipper', N'03', 1, GETDATE())
GO

INSERT INTO dbo.JC_PostAddress(PostId, SendName, SendEnglishName, EnglishAddress, city, provincecode, countycode, PostCode, Phone)
VALUES(228, N'ERPOMS Warehouse', N'ERPOMS Shipping', N'100 Main St', N'Los Angeles', N'CA', N'US', N'90001', N'2135550100')
INSERT INTO dbo.JC_PostAddress(PostId, SendName, SendEnglishName, EnglishAddress, city, provincecode, countycode, PostCode, Phone)
VALUES(237, N'ERPOMS Warehouse', N'ERPOMS Shipping', N'100 Main St', N'Los Angeles', N'CA', N'US', N'90001', N'2135550100')
INSERT INTO dbo.JC_PostAddress(PostId, SendName, SendEnglishName, EnglishAddress, city, provincecode, countycode, PostCode, Phone)
VALUES(241, N'ERPOMS Warehouse', N'ERPOMS Shipping', N'100 Main St', N'Los Angeles', N'CA', N'US', N'90001', N'2135550100')
INSERT INTO dbo.JC_PostAddress(PostId, SendName, SendEnglishName, EnglishAddress, city, provincecode, countycode, PostCode, Phone)
VALUES(242, N'ERPOMS Warehouse', N'ERPOMS Shipping', N'100 Main St', N'Los Angeles', N'CA', N'US', N'90001', N'2135550100')
GO
