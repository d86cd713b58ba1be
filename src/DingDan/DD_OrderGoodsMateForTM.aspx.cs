/*
 * Code-behind for a page whose load handler is empty, so the page renders only its markup.
 */
namespace ERPOMS.DingDan
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// 订单管理-添加订单_商品配置配置
    /// </summary>
    public partial class DD_OrderGoodsMateForTM : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
