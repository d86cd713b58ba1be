/*
 * Code-behind for a page whose Page_Load does nothing, leaving all behaviour to the markup.
 */
namespace ERPOMS.DingDan
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    /// <summary>
    /// 订单管理-订单管理
    /// </summary>
    public partial class DD_OrderList : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
