/*
 * Checks the site's pages and goods list the way a browser session meets them. The first test
 * loads the start page and reads the menu from GetListMenuErp. It then fetches each listed page
 * and the shared script, and looks for a marker each one must hold. The second test puts two goods
 * of different owners under one code. It checks that the goods list shows only the logged-in
 * user's goods, along with their counts and a two-word search.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using Newtonsoft.Json.Linq;
using Xunit;

namespace ERPOMS.Tests
{
    public class PageJobTests
    {
        private static string Get(HttpClient client, string path)
        {
            // Blocks on .Result so the test stays synchronous. The body is read before the status
            // check, so a failing page puts both its status and its text into the assertion
            // message.
            HttpResponseMessage response = client.GetAsync(path).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            Assert.True(response.StatusCode == HttpStatusCode.OK, path + ": " + (int)response.StatusCode + " " + text);
            return text;
        }

        [Fact]
        public void StartPageMenuLinksToThePagesAndEachOpens()
        {
            HttpClient client = Site.Login();

            // An empty path asks for the BaseAddress itself, the start page, which must carry the
            // login form and the call that loads the menu.
            string start = Get(client, "");
            Assert.Contains("id=\"login\"", start);
            Assert.Contains("GetListMenuErp", start);
            // Menu entries without a URL are dropped before the expected pages are looked for.
            string[] urls = Site.Call(client, "SysManageServiceNew", "GetListMenuErp", null).Select(m => (string)m["menu_url"]).Where(u => !string.IsNullOrEmpty(u)).ToArray();
            Assert.Contains("DingDan/DD_OrderList.aspx", urls);
            Assert.Contains("DingDan/DD_OrderListForNew.aspx", urls);
            Assert.Contains("DingDan/DD_OrderGoodsMateForTM.aspx", urls);
            Assert.Contains("HuoWu/HW_GoodsInfoForTM2.aspx", urls);

            Assert.Contains("id=\"orderList\"", Get(client, "DingDan/DD_OrderList.aspx"));
            Assert.Contains("orderPage(1)", Get(client, "DingDan/DD_OrderListForNew.aspx"));
            // The goods matching page is opened for OrderId 1; only its goodsLines marker is
            // checked, not any rows.
            Assert.Contains("id=\"goodsLines\"", Get(client, "DingDan/DD_OrderGoodsMateForTM.aspx?OrderId=1"));
            Assert.Contains("id=\"goodsList\"", Get(client, "HuoWu/HW_GoodsInfoForTM2.aspx"));
            Assert.Contains("function call(", Get(client, "Scripts/erpoms.js"));
        }

        [Fact]
        public void GoodsListShowsTheOwnersGoodsWithRowCount()
        {
            // Site.NewId repeats across runs under Mono (the database keeps earlier runs' rows), so the code also takes a Guid.
            string uid = Guid.NewGuid().ToString("N").Substring(0, 10);
            string code = "PG" + uid;
            // The goods go to the admin user, the default that Site.Login signs in, so they belong
            // to that session's list.
            int userId = Convert.ToInt32(Site.Scalar("select UserId from JC_UserInfo where UserName=@p0", "admin"));
            int goodsId = Convert.ToInt32(Site.Scalar("insert into HW_GoodsInfo(CompanyId,GoodsCode,GoodsName,InPrice,NoGoods,muserid) values(1,@p0,'Lamp',4,0,@p1) select cast(SCOPE_IDENTITY() as int)", code + "-A", userId));
            Site.Sql("insert into HW_GoodsDetail(GoodsId,TypeCode,TypeDesc,SKU1,GoodsNum,GoodsInNum2,GoodsPlanNum) values(@p0,'01','Red',@p1,10,4,6)", goodsId, "S" + uid);
            // Same code prefix but owned by another user id; RowCount 1 below shows that this row
            // is left out.
            int otherId = Convert.ToInt32(Site.Scalar("insert into HW_GoodsInfo(CompanyId,GoodsCode,GoodsName,NoGoods,muserid) values(1,@p0,'Lamp',0,@p1) select cast(SCOPE_IDENTITY() as int)", code + "-B", userId + 1));
            Site.Sql("insert into HW_GoodsDetail(GoodsId,TypeCode,TypeDesc,GoodsNum) values(@p0,'01','Blue',3)", otherId);

            JToken list = Site.Call(Site.Login(), "DD_OrderServiceNew", "GetListHW_GoodsInfoNewForTM", new { SKU = code, IsDH = 0, IsBH = 0, PageIndex = 1, PageSize = 20, Sort = "" });

            Assert.Equal(1, (int)list["RowCount"]);
            JToken goods = list["DataSource"].Single();
            Assert.Equal(goodsId, (int)goods["GoodsId"]);
            Assert.Equal(10, (int)goods["GoodsNum"]);
            // The service derives LeftNum 8 from the detail's GoodsNum 10, GoodsInNum2 4 and
            // GoodsPlanNum 6.
            Assert.Equal(8, (int)goods["LeftNum"]);

            // a search of two words keeps the options: no product of the two is out of stock
            Func<int, int> twoWords = isDH => (int)Site.Call(Site.Login(), "DD_OrderServiceNew", "GetListHW_GoodsInfoNewForTM", new { SKU = code + " Red", IsDH = isDH, IsBH = 0, PageIndex = 1, PageSize = 20, Sort = "" })["RowCount"];
            // The code prefix plus the option text Red still finds the one product when IsDH is 0.
            Assert.Equal(1, twoWords(0));
            Assert.Equal(0, twoWords(1));
        }
    }
}
