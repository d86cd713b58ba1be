/*
 * Code-behind whose empty load handler adds no server-side behaviour to the page markup.
 */
namespace ERPOMS.HuoWu
{
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;

    public partial class HW_GoodsInfoForTM2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}
