/*
 * Script-callable web service whose methods return data from the DataNew layer. Login checks
 * credentials through DataNew and, on success, writes the user's ids, type and shop list into
 * Session. Every other method except HelloWorld first calls PagesNew.Login(Session), then reads
 * CompanyId or UserId back from Session to scope its DataNew call. The values those methods read
 * are therefore the ones Login stored earlier in the same session. GetListMenuErp reshapes a flat
 * module list into an ordered, pruned menu tree. GetOrderBackMoneyModel2 merges refund approval
 * fields into one display string.
 */
namespace ERPOMS
{ 
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.ComponentModel;
    using System.Web.Services;

    /// <summary>
    /// SysManageServiceNew 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    [System.Web.Script.Services.ScriptService]
    public class SysManageServiceNew : System.Web.Services.WebService
    {

        [WebMethod]
        public string HelloWorld()
        {
            // Returns a fixed string and touches neither Session nor DataNew.
            return "Hello World";
        }
        #region 系统平台基础
        /// <summary>
        /// 单点登录
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="PassWord"></param>
        /// <param name="ul"></param>
        /// <param name="LoginIp"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public Boolean Login(string UserName, string PassWord, string ul, string LoginIp)
        {
            Int32 IsInnerNetwork = 0;
            // The address the request comes from, not what the page sends (ul, LoginIp), tells an inner login.
            string RemoteIp = Context.Request.UserHostAddress;
            if (RemoteIp.StartsWith("192.168."))
                IsInnerNetwork = 1;
            if (RemoteIp == "127.0.0.1")
                IsInnerNetwork = 1;
            JC_UserInfo user = DataNew.Login(UserName, PassWord, RemoteIp, IsInnerNetwork);
            // A null user means DataNew rejected the login, and nothing in Session is written or
            // changed.
            if (user == null)
            {
                return false;
            }
            else
            {
                UserModel userModel = new UserModel();
                // CompanyId is nullable, and only a positive value is copied; otherwise CompanyID
                // keeps whatever the new UserModel holds.
                if (user.CompanyId > 0)
                    userModel.CompanyID = user.CompanyId.Value;
                userModel.Name = user.Name;
                // UserId is read with .Value, so a user returned without an id would throw
                // InvalidOperationException here.
                userModel.UserID = user.UserId.Value;
                userModel.UserType = user.UserType;
                userModel.UserName = UserName;
                userModel.PassWord = PassWord;
                userModel.CompanyName = user.CompanyName;
                // A null DeptId is stored as 0, so Session["DeptId"] always holds an integer.
                if (user.DeptId != null)
                    userModel.DeptId = user.DeptId.Value;
                else
                    userModel.DeptId = 0;
                userModel.Duty = user.Duty;
                //保存用户信息
                Session["CompanyId"] = userModel.CompanyID;
                // These keys are what the other methods read back: CompanyId and UserId scope
                // queries, and UserType with AllShop feed GetShopListForTM.
                Session["DeptId"] = userModel.DeptId;
                Session["Name"] = userModel.Name;
                Session["UserId"] = userModel.UserID;
                Session["UserName"] = userModel.UserName;
                Session["UserType"] = userModel.UserType;
                Session["CompanyName"] = userModel.CompanyName;
                Session["Duty"] = userModel.Duty;
                // AllShop takes the user's UserCard value, not a flag, and is passed to DataNew as
                // a string.
                Session["AllShop"] = user.UserCard;
                // The whole model is also kept under its own key alongside the separate fields.
                Session["Login_UserModel"] = userModel;
                return true;
            }
        }



        /// <summary>
        /// 修改密码
        /// </summary>
        /// <param name="UserName"></param>
        /// <param name="OldPassword"></param>
        /// <param name="NewPassWord"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public Int32 UpdatePassWord(string UserName,  string OldPassword, string NewPassWord)
        {
            PagesNew.Login(Session);
            // The user id comes from Session, while the user name and both passwords come from the
            // caller. The returned integer is whatever code DataNew.UpdatePassWord produces.
            Int32 UserId = Convert.ToInt32(Session["UserId"]);
            return DataNew.UpdatePassWord(UserName, UserId, OldPassword, NewPassWord);
        }

        /// <summary>
        /// 获取模块列表,平台OMS或ERP
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Menu> GetListMenuErp()
        {
            PagesNew.Login(Session);
            Int32 UserId = Convert.ToInt32(Session["UserId"]);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // A null result leaves allMenu empty, so the method then returns an empty list.
            List<JC_MenuList> UserModule = DataNew.GetListMenu_Oms(UserId, CompanyId);
            List<JC_Menu> allMenu = new List<JC_Menu>();
            if (UserModule != null)
            {
                foreach (JC_MenuList item in UserModule)
                {
                    // Flat rows are copied field by field into JC_Menu objects, which the passes
                    // below annotate in place.
                    JC_Menu model_new = new JC_Menu();
                    model_new.parent_menu_no = item.ParentModuleNo;
                    model_new.menu_no = item.ModuleNo;
                    model_new.menu_url = item.ModuleUrl;
                    model_new.target = item.Target;
                    model_new.menu_name = item.ModuleName;
                    model_new.sort_no = item.SortNo;
                    allMenu.Add(model_new);
                }
            }
            #region sort by layer


            // Builds a depth-first pre-order list up to four levels deep. Rows whose parent chain
            // does not reach a null-parent root within four levels are left out. For example, root
            // A, child B (parent A) and grandchild C (parent B) come out as A layer 1, B layer 2,
            // C layer 3. Siblings keep DataNew's order, because sort_no is copied but never used
            // for sorting.
            List<JC_Menu> allMenu_order = new List<JC_Menu>();
            if (allMenu != null)
            {
                // Roots are rows whose parent_menu_no is null; a row with an empty-string parent
                // is not treated as a root.
                List<JC_Menu> modules_layer1 = allMenu.FindAll(n => n.parent_menu_no == null);
                if (modules_layer1 != null)
                {
                    foreach (JC_Menu item in modules_layer1)
                    {
                        item.layer = 1;

                        allMenu_order.Add(item);

                        List<JC_Menu> modules_layer2 = allMenu.FindAll(n => n.parent_menu_no == item.menu_no);

                        if (modules_layer2 != null)
                        {
                            // has_child is set to 1 only when children exist; otherwise it keeps
                            // the JC_Menu default.
                            if (modules_layer2.Count > 0)
                                item.has_child = 1;
                            foreach (JC_Menu mitem in modules_layer2)
                            {
                                mitem.layer = 2;
                                allMenu_order.Add(mitem);

                                List<JC_Menu> modules_layer3 = allMenu.FindAll(n => n.parent_menu_no == mitem.menu_no);
                                if (modules_layer3 != null)
                                {
                                    if (modules_layer3.Count > 0)
                                        mitem.has_child = 1;

                                    foreach (JC_Menu mitem3 in modules_layer3)
                                    {
                                        mitem3.layer = 3;
                                        allMenu_order.Add(mitem3);

                                        List<JC_Menu> modules_layer4 = allMenu.FindAll(n => n.parent_menu_no == mitem3.menu_no);
                                        if (modules_layer4 != null)
                                        {
                                            if (modules_layer4.Count > 0)
                                                mitem3.has_child = 1;

                                            foreach (JC_Menu mitem4 in modules_layer4)
                                            {
                                                // Layer 4 is the deepest level: these items never
                                                // get has_child, and their own children are not
                                                // collected.
                                                mitem4.layer = 4;
                                                allMenu_order.Add(mitem4);

                                            }
                                        }
                                    }
                                }
                            }
                        }

                    }
                }


            }




            #region state



            // Marks each item with a non-empty URL as use_state 2, together with up to three
            // ancestors found by menu_no in the ordered list. Find returns the first match, so
            // with duplicate menu_no values only the first is marked.
            if (allMenu_order != null)
            {
                List<JC_Menu> modules_menu_url = allMenu_order.FindAll(n => n.menu_url != null && n.menu_url != "");
                if (modules_menu_url != null)
                {
                    foreach (JC_Menu item in modules_menu_url)
                    {
                        item.use_state = 2;
                        //查询父节点
                        {

                            JC_Menu pmodel = allMenu_order.Find(n => n.menu_no == item.parent_menu_no);
                            if (pmodel != null)
                            {


                                pmodel.use_state = 2;
                                //查询父节点
                                {

                                    JC_Menu ppmodel = allMenu_order.Find(n => n.menu_no == pmodel.parent_menu_no);
                                    if (ppmodel != null)
                                    {


                                        ppmodel.use_state = 2;
                                        //查询父节点
                                        {

                                            JC_Menu pppmodel = allMenu_order.Find(n => n.menu_no == ppmodel.parent_menu_no);
                                            if (pppmodel != null)
                                                pppmodel.use_state = 2;
                                        }

                                    }
                                }

                            }
                        }
                    }
                }
            }
            // Only marked items are kept, still in pre-order. For example, folder A without a URL
            // but with child B that has one keeps both A and B. Folder C with no URL anywhere
            // beneath it is dropped.
            List<JC_Menu> modules_in_use;
            if (allMenu_order != null)
                modules_in_use = allMenu_order.FindAll(n => n.use_state == 2);
            else
                modules_in_use = allMenu_order;

            return modules_in_use;
            #endregion





            #endregion
        }


        #region 组织机构

      

        /// <summary>
        /// 获得当前组织机构下级单位的用户 主要用于标记处理人
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_UserInfo> GetListUserInfoFromGroup2(int iscp)
        {
            PagesNew.Login(Session);
            Int32 UserId = Convert.ToInt32(Session["UserId"]);
            // The user id comes from Session, and iscp is passed through unchanged.
            return DataNew.GetListUserInfoFromGroup2(UserId, iscp);
        }


   

        #endregion

   


    


        #endregion
        #region 获取list
        /// <summary>
        /// 获取当前公司下的机构列表
        /// </summary>
        /// <param name="DeptType">机构类型</param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_DepartMent> GetDepartList(String DeptType)
        {

            PagesNew.Login(Session);
            // The company comes from Session; DeptType is passed through as given, and the
            // filtering is done by DataNew.
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            return DataNew.GetDepartList(CompanyId, DeptType);
        }



        /// <summary>
        /// 获取平台基础类型表
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_BaseCodeDetail> GetPlatBaseCode(Int32 CompanyID, String KeyName)
        {
            PagesNew.Login(Session);
            // A CompanyID of 0 means "use the session's company"; any nonzero value is passed to
            // DataNew as given.
            if( CompanyID==0)
                CompanyID = Convert.ToInt32(Session["CompanyId"]);
            return DataNew.GetPlatBaseCode(CompanyID, KeyName);

        }

        /// <summary>
        /// 获取物流类型
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_ExpressType> GetExpressTypeList()
        {
            PagesNew.Login(Session);
            // No session value is used, so this list is not scoped by company or user here.
            return DataNew.GetExpressTypeList();
        }


        /// <summary>
        /// 获取启用的仓库
        /// </summary>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<CK_StoreHouse> GetUseStoreHouse()
        {
            PagesNew.Login(Session);
            int CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Scoped to the session's company; which storehouses count as enabled is decided in
            // DataNew.
            return DataNew.GetUseStoreHouse(CompanyId);
        }
        #endregion


        #region 订单相关
        /// <summary>
        /// 订单管理：获取平台下店铺信息
        /// </summary>
        /// <param name="PlatType"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_Shop> GetShopListForTM(Int32 PlatType)
        {
            PagesNew.Login(Session);
            Int32 UserId = Convert.ToInt32(Session["UserId"]);
            // UserType and AllShop are the strings Login stored. Convert.ToString turns a missing
            // session entry into an empty string, and Convert.ToInt32 turns a missing UserId into
            // 0.
            String UserType = Convert.ToString(Session["UserType"]);
            String AllShop = Convert.ToString(Session["AllShop"]);
            return DataNew.GetShopListUser(UserId, PlatType, UserType, AllShop);
        }
        #region 来源模板
        [WebMethod(EnableSession = true)]
        public List<LY_Templete> GetTempleteList()
        {
            PagesNew.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);

            // Template list scoped to the company stored in Session at login.
            return DataNew.GetLY_TempleteList(CompanyId);
        }
        #endregion


        #region 支付相关
        [WebMethod(EnableSession = true)]
        public List<JC_Money> GetMoneyList()
        {
            PagesNew.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Payment list scoped to the company stored in Session at login.
            return DataNew.GetMoneyList(CompanyId);
        }
        #endregion



        /// <summary>
        /// 快递公司postId的号段列表
        /// </summary>
        /// <param name="LogisticsId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public List<JC_ExpressDetail> GetExpressPostList(int LogisticsId)
        {
            PagesNew.Login(Session);
            Int32 CompanyId = Convert.ToInt32(Session["CompanyId"]);
            // Returns the number ranges for one logistics company within the session's company.
            return DataNew.GetExpressPostList(CompanyId,LogisticsId);
        }

       
        #endregion

        #region 退款管理
        /// <summary>
        /// 加载退款统一单Model
        /// </summary>
        /// <param name="OrderId"></param>
        /// <returns></returns>
        [WebMethod(EnableSession = true)]
        public DT_OrderBackMoneyApply GetOrderBackMoneyModel2(int OrderId)
        {
            PagesNew.Login(Session);
            // The lookup is scoped to the session's company, and model is null when DataNew finds
            // no matching record.
            DT_OrderBackMoneyApply model = DataNew.GetOrderBackMoneyModel2(OrderId, Convert.ToInt32(Session["CompanyId"]));
            // ImageIds is a comma-separated id string. Trim(',') strips only the outer commas, so
            // ",12,15," becomes "12,15" before the resources are loaded into imglist.
            if (model != null && model.ImageIds != null && model.ImageIds != "")
            {
                List<JC_Resource> imglist = DataNew.GetListJC_Resource(model.ImageIds.Trim(','));
                model.imglist = imglist;
            }
            if (model != null)
            {
                //公司负责人及时间合并
                if (model.CompanyDate1 != null)
                {
                    // Agreement text and remark are joined with no separator, then name and time
                    // are added in 【】 brackets. For example, Agree1 "A" and Remark "B" give
                    // "AB【CompanyName1 yyyy-MM-dd HH:mm】".
                    string CompanyContent = "";
                    if (model.CompanyAgree1 != null && model.CompanyAgree1 != "")
                        CompanyContent = model.CompanyAgree1 ;
                    if (model.CompanyRemark != null && model.CompanyRemark != "")
                        CompanyContent += model.CompanyRemark;
                    model.CompanyContent = CompanyContent + "【" + model.CompanyName1 + " " + ((DateTime)model.CompanyDate1).ToString("yyyy-MM-dd HH:mm") + "】";
                }
                // The second approval is appended after "<br/>" and labelled 总经理 with its time,
                // without a name. If only the second date is set, the text starts with "<br/>".
                if (model.CompanyDate2 != null)
                {
                    string CompanyContent2 = "";
                    if(model.CompanyAgree2!=null && model.CompanyAgree2!="")
                        CompanyContent2 =model.CompanyAgree2;
                    if (model.CompanyRemark2 != null && model.CompanyRemark2 != "")
                        CompanyContent2 += model.CompanyRemark2;
                    model.CompanyContent += "<br/>" + CompanyContent2 + "【总经理" + ((DateTime)model.CompanyDate2).ToString("yyyy-MM-dd HH:mm") + "】";
                }
            }
            // May return null when no refund record matched, and imglist is set only when ImageIds
            // is non-empty.
            return model;
        }
        #endregion
    }
}
