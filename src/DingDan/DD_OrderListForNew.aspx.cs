namespace ERPOMS.DingDan
{
    using System.Data.SqlClient;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using TradeModel;

    /// <summary>
    /// 订单管理-订单管理
    /// </summary>
    public partial class DD_OrderListForNew : System.Web.UI.Page
    {
    }
}
