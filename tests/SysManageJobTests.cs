/*
 * Covers the session, login and company-data web methods of SysManageServiceNew, plus a few
 * order-service calls, with each test building its own rows in the site's database. JobData
 * supplies the pieces: Insert and Company add rows and return their identity, User adds a login
 * whose name and password follow from its id, and As logs a fresh cookie client in as that user.
 * Row, Fields and Column flatten rows and JSON into "|"-joined strings for one-line assertions,
 * and LoginFrom sends a login over a socket bound to a chosen source address. Only the menu test
 * removes its rows afterwards.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Xunit;
using static ERPOMS.Tests.JobData;

namespace ERPOMS.Tests
{
    /// <summary>Rows the job tests put in, clients logged in as their users, and values read back joined by "|".</summary>
    internal static class JobData
    {
        /// <summary>Inserts one row and returns its identity.</summary>
        public static int Insert(string sql, params object[] values)
        {
            // The identity select runs in the same batch as the insert, so it sees this row's id.
            // SCOPE_IDENTITY returns a decimal, which Convert.ToInt32 turns into the int.
            return Convert.ToInt32(Site.Scalar(sql + " select SCOPE_IDENTITY()", values));
        }

        public static string Row(string sql, params object[] values)
        {
            // Reads only the first row, which must exist or the indexer throws. Values are
            // formatted with the invariant culture, so numbers compare the same on any machine.
            return string.Join("|", Site.Sql(sql, values).Rows[0].ItemArray.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture)));
        }

        public static string Fields(JToken item, string names)
        {
            // names is split on single spaces. A field the item lacks, or holds as null, gives an
            // empty segment; for example, "a b" on an item with only a yields its value followed
            // by "|".
            return string.Join("|", names.Split(' ').Select(n => (string)item[n]));
        }

        public static string[] Column(JToken list, string name)
        {
            return list.Select(t => (string)t[name]).ToArray();
        }

        public static int Company()
        {
            // A fresh active company whose name carries a Site.NewId value, so names don't clash
            // between tests.
            return Insert("insert into JC_Company (CompanyName, SimpleName, State) values (@p0, @p0, 1)", "C" + Site.NewId());
        }

        /// <summary>A user (name u{id}, password pw{id}, shown as N{id}); never one of the ids the SQL treats specially.</summary>
        public static int User(int company, string type = "A", int isLogin = 1, int state = 1, int? dept = null, int? leader = null, string roomAddr = null)
        {
            while (true)
            {
                // Inserts first because the name, password and display name come from the identity
                // this insert yields. A dept, leader or room address left at null goes in as NULL.
                int id = Insert("insert into JC_UserInfo (UserType, CompanyId, State, IsLogin, isoms, DeptId, guserid, RoomAddr) values (@p0, @p1, @p2, @p3, 1, @p4, @p5, @p6)",
                    type, company, state, isLogin, dept, leader, roomAddr);
                Site.Sql("update JC_UserInfo set UserName='u'+@p0, PassWord='pw'+@p0, Name='N'+@p0 where UserId=@p1", id.ToString(), id);
                // An id from the list is disabled with State 0 rather than deleted, and the loop
                // inserts another row.
                if (!new[] { 1, 48, 51, 53, 114, 225 }.Contains(id))
                {
                    return id;
                }
                Site.Sql("update JC_UserInfo set State=0 where UserId=@p0", id);
            }
        }

        public static HttpClient Client()
        {
            // Each client has its own cookie container, so a later Login keeps its own session
            // cookie and no two clients share a session. No login is done here.
            return new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Site.Url) };
        }

        public static bool Login(HttpClient client, string user, string password, string ul, string ip = "")
        {
            // ul and LoginIp are sent just as given, which lets tests vary what the page would
            // report.
            return (bool)Site.Call(client, "SysManageServiceNew", "Login", new { UserName = user, PassWord = password, ul, LoginIp = ip });
        }

        /// <summary>Login as the page sends it, over a connection from the given loopback address.</summary>
        public static bool LoginFrom(string address, string user, string password, string ul, string ip)
        {
            // A TcpClient lets the socket be bound to the chosen local address, which the server
            // then sees as the source. HTTP/1.0 makes the server close the connection after it
            // answers, so ReadToEnd returns the whole response.
            Uri site = new Uri(Site.Url);
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { UserName = user, PassWord = password, ul, LoginIp = ip }));
            // The path is the site's base path, "/" for a root URL, followed by the service
            // method. Content-Length counts the UTF-8 bytes of the body, not its characters.
            byte[] head = Encoding.ASCII.GetBytes("POST " + site.AbsolutePath + "SysManageServiceNew.asmx/Login HTTP/1.0\r\nHost: " + site.Authority
                + "\r\nContent-Type: application/json\r\nContent-Length: " + body.Length + "\r\n\r\n");
            // Port 0 lets the system pick any free port; the address itself must belong to this
            // machine for the bind to succeed.
            using (TcpClient tcp = new TcpClient(new IPEndPoint(IPAddress.Parse(address), 0)))
            {
                tcp.Connect(site.Host, site.Port);
                NetworkStream stream = tcp.GetStream();
                stream.Write(head, 0, head.Length);
                stream.Write(body, 0, body.Length);
                string answer = new StreamReader(stream, Encoding.UTF8).ReadToEnd();
                // The JSON body starts after the first blank line that ends the headers, and +4
                // skips that CRLF pair.
                return (bool)JObject.Parse(answer.Substring(answer.IndexOf("\r\n\r\n") + 4))["d"];
            }
        }

        public static HttpClient As(int user)
        {
            HttpClient client = Client();
            // Uses the password User gave the row; a refused login fails the test right here.
            Assert.True(Login(client, "u" + user, "pw" + user, Site.Url));
            return client;
        }
    }

    public class SysManageJobTests
    {
        /// <summary>
        /// A null args becomes an empty JSON object inside Site.Call.
        /// </summary>
        private static JToken Sys(HttpClient client, string method, object args = null)
        {
            return Site.Call(client, "SysManageServiceNew", method, args);
        }

        [Fact]
        public void HelloWorldAnswersAndTheOtherJobsWantASession()
        {
            // This client never logs in. HelloWorld answers on both services, while the other
            // methods answer 500 with the session message. Site.Call turns that into an
            // InvalidOperationException that carries the status and body.
            HttpClient anonymous = Client();
            Assert.Equal("Hello World", (string)Sys(anonymous, "HelloWorld"));
            Assert.Equal("Hello World", (string)Site.Call(anonymous, "DD_OrderServiceNew", "HelloWorld", null));
            Assert.Contains("500 {\"Message\":\"Session丢失\"", Assert.Throws<InvalidOperationException>(() => Sys(anonymous, "GetDepartList", new { DeptType = "A" })).Message);
            Assert.Contains("500 {\"Message\":\"Session丢失\"", Assert.Throws<InvalidOperationException>(() => Site.Call(anonymous, "DD_OrderServiceNew", "GetOrderFedexSKU3", new { OrderId = 1 })).Message);
        }

        [Fact]
        public void LoginChecksThePasswordAndLetsNoLoginUsersInOnlyFromInside()
        {
            // inner has IsLogin 0, while outer has the default of 1.
            int inner = User(1, isLogin: 0), outer = User(1);
            // inside is told by the address the request comes from (listed, 192.168.*, or this machine), not by what the page sends
            string ip = "127.0.0.3";
            // Lists this loopback address as inside; the row stays after the test.
            Site.Sql("insert into JC_InnerIp (InnerIp) values (@p0)", ip);
            HttpClient client = Client();
            Func<int, string, string, string, bool> login = (u, pw, ul, at) => Login(client, "u" + u, pw ?? "pw" + u, ul, at);
            Func<string, int, string, string, bool> from = (address, u, ul, at) => LoginFrom(address, "u" + u, "pw" + u, ul, at);

            // A wrong password is refused even for a user allowed in from anywhere.
            Assert.False(login(outer, "wrong", "http://erp.example.com/", ""));
            // outer gets in from an address that is not in the list.
            Assert.True(from("127.0.0.2", outer, "http://erp.example.com/", ""));
            // inner is refused from that same unlisted address.
            Assert.False(from("127.0.0.2", inner, "http://erp.example.com/", ""));
            Assert.False(from("127.0.0.2", inner, "http://192.168.1.9/", ip));
            // The same user gets in once the connection comes from the listed address.
            Assert.True(from(ip, inner, "http://erp.example.com/", ""));
            // This login runs on the shared cookie client, whose session the next call reads.
            Assert.True(login(inner, null, "http://erp.example.com/", ""));
            // the session now holds that user
            Assert.Equal(inner + "|N" + inner, Fields(Sys(client, "GetListUserInfoFromGroup2", new { iscp = 1 }).Single(), "UserId Name"));
        }

        [Fact]
        public void UpdatePassWordRefusesAWrongOldPasswordAndATakenNameThenRenames()
        {
            // user changes its own record; other exists only to own a name that is already taken.
            int user = User(1), other = User(1);
            HttpClient client = As(user);
            string read = "select UserName, PassWord from JC_UserInfo where UserId=@p0";
            // 0 means the old password doesn't match.
            Assert.Equal(0, (int)Sys(client, "UpdatePassWord", new { UserName = "u" + user, OldPassword = "bad", NewPassWord = "n1" }));
            // -1 means the new name belongs to other, even with the right old password; the next
            // line confirms nothing changed.
            Assert.Equal(-1, (int)Sys(client, "UpdatePassWord", new { UserName = "u" + other, OldPassword = "pw" + user, NewPassWord = "n1" }));
            Assert.Equal("u" + user + "|pw" + user, Row(read, user));
            // 1 means the name and password change together, and the new pair then logs in.
            Assert.Equal(1, (int)Sys(client, "UpdatePassWord", new { UserName = "v" + user, OldPassword = "pw" + user, NewPassWord = "n1" }));
            Assert.Equal("v" + user + "|n1", Row(read, user));
            Assert.True(Login(Client(), "v" + user, "n1", Site.Url));
        }

        [Fact]
        public void GetListMenuErpLaysOutTheTreeAndDropsBranchesWithoutPages()
        {
            // The fresh prefix marks this test's menu rows, so the checks ignore the rest of the
            // menu and the cleanup removes only these rows.
            string m = "t" + Site.NewId();
            string insert = "insert into JC_MenuList_OMS (ModuleNo, ParentModuleNo, ModuleName, ModuleUrl, SortNo, IsUse, PopedomType) values (@p0, @p1, @p0, @p2, @p3, @p4, @p5)";
            // A and E are roots without pages, and B under A has an empty URL. C and D sit below B
            // with pages. F has a page but IsUse 0, and G is a root page with PopedomType 0.
            // SortNo 9001 to 9007 fixes the order.
            Site.Sql(insert, m + "A", null, null, 9001, 1, 1);
            Site.Sql(insert, m + "B", m + "A", "", 9002, 1, 1);
            Site.Sql(insert, m + "C", m + "B", "c.aspx", 9003, 1, 1);
            Site.Sql(insert, m + "D", m + "C", "d.aspx", 9004, 1, 1);
            Site.Sql(insert, m + "E", null, null, 9005, 1, 1);
            Site.Sql(insert, m + "F", m + "A", "f.aspx", 9006, 0, 1);
            Site.Sql(insert, m + "G", null, "g.aspx", 9007, 1, 0);
            try
            {
                // menu_no layer has_child use_state
                Func<int, string[]> menu = u => Sys(As(u), "GetListMenuErp").Where(t => ((string)t["menu_no"]).StartsWith(m))
                    .Select(t => Fields(t, "menu_no layer has_child use_state").Substring(m.Length)).ToArray();
                // Each entry is suffix|layer|has_child|use_state, with layer counting depth from
                // 1. A and B stay because pages lie below them. E goes for having neither a page
                // nor a child, F goes for IsUse 0, and G is shown to the type M user.
                Assert.Equal(new[] { "A|1|1|2", "B|2|1|2", "C|3|1|2", "D|4|0|2", "G|1|0|2" }, menu(User(1, "M")));
                // other users get only the menus with PopedomType>0
                Assert.Equal(new[] { "A|1|1|2", "B|2|1|2", "C|3|1|2", "D|4|0|2" }, menu(User(1)));
            }
            finally
            {
                // Runs even when an assertion fails, so no later menu read meets these rows.
                Site.Sql("delete from JC_MenuList_OMS where ModuleNo like @p0", m + "%");
            }
        }

        [Fact]
        public void GetListUserInfoFromGroup2ListsTheTeamOrTheServiceDepartments()
        {
            // Teams follow guserid: member and a disabled user point at leader, while alone shares
            // department 5 but has no leader.
            int leader = User(1, dept: 5);
            int member = User(1, dept: 5, leader: leader);
            User(1, state: 0, dept: 5, leader: leader);
            // service and gone sit in department 27, and gone is disabled.
            int service = User(1, dept: 27), gone = User(1, state: 0, dept: 27), alone = User(1, dept: 5);
            HttpClient client = As(leader);
            // ids are sorted, so the comparison ignores the order the service returns.
            Func<HttpClient, int, int[]> ids = (c, iscp) => Sys(c, "GetListUserInfoFromGroup2", new { iscp }).Select(t => (int)t["UserId"]).OrderBy(i => i).ToArray();

            // iscp 1 gives the leader and its active members, the leader included.
            Assert.Equal(new[] { leader, member }, ids(client, 1));
            // Other rows may be present, so only membership is checked.
            int[] all = ids(client, 0);
            Assert.Contains(service, all);
            Assert.DoesNotContain(gone, all);
            Assert.DoesNotContain(leader, all);
            // A user with no team sees only itself, though it shares department 5 with leader.
            Assert.Equal(new[] { alone }, ids(As(alone), 1));
        }

        [Fact]
        public void CompanyListsHoldOnlyTheSessionCompanysRows()
        {
            // The client is a user of the first company, so every list below must leave out
            // other's rows.
            int company = Company(), other = Company();
            HttpClient client = As(User(company));
            string dept = "insert into JC_DepartMent (DeptType, DeptName, CompanyId) values (@p0, @p1, @p2)";
            Site.Sql(dept, "Z1", "sales", company);
            Site.Sql(dept, "Z2", "store", company);
            Site.Sql(dept, "Z1", "theirs", other);
            // Both the DeptType and the session's company must match: store has the wrong type,
            // and theirs has the wrong company.
            Assert.Equal(new[] { "sales" }, Column(Sys(client, "GetDepartList", new { DeptType = "Z1" }), "DeptName"));

            string key = "K" + company, code = "insert into JC_BaseCodeDetail (KeyName, Name, SortNo, CompanyId, IsUse) values (@p0, @p1, @p2, @p3, @p4)";
            Site.Sql(code, key, "second", 2, company, 1);
            Site.Sql(code, key, "first", 1, company, 1);
            Site.Sql(code, key, "off", 0, company, 0);
            Site.Sql(code, key, "theirs", 1, other, 1);
            // CompanyID 0 means the session's company. Rows come by SortNo, and IsUse 0 is left
            // out.
            Assert.Equal(new[] { "first", "second" }, Column(Sys(client, "GetPlatBaseCode", new { CompanyID = 0, KeyName = key }), "Name"));
            // A nonzero CompanyID reads that company's codes instead.
            Assert.Equal(new[] { "theirs" }, Column(Sys(client, "GetPlatBaseCode", new { CompanyID = other, KeyName = key }), "Name"));

            string store = "insert into CK_StoreHouse (StoreCode, StoreName, CompanyId, StoreType, IsUse, IsDefault) values ('S', @p0, @p1, @p2, @p3, @p4)";
            Site.Sql(store, "plain", company, 1, 1, 0);
            Site.Sql(store, "main", company, 2, 1, 1);
            Site.Sql(store, "closed", company, 1, 0, 1);
            Site.Sql(store, "theirs", other, 1, 1, 1);
            // The closed store is left out and the default store comes first; the fourth segment,
            // StoreCode, is expected to be empty.
            Assert.Equal(new[] { "main|2|1|", "plain|1|0|" }, Sys(client, "GetUseStoreHouse").Select(t => Fields(t, "StoreName StoreType IsDefault StoreCode")));

            string money = "insert into JC_Money (MCode, MRate, CompanyId, PlatId) values (@p0, 1, @p1, @p2)";
            Site.Sql(money, "AAA", company, 1);
            Site.Sql(money, "BBB", company, 2);
            // Sorted before comparing, so the service's order doesn't matter.
            Assert.Equal(new[] { "AAA", "BBB" }, Column(Sys(client, "GetMoneyList"), "MCode").OrderBy(s => s));
            // company 1 is shown its platform-1 currencies only
            Site.Sql(money, "P1" + company % 1000, 1, 1);
            Site.Sql(money, "P2" + company % 1000, 1, 2);
            JToken main = Sys(As(User(1)), "GetMoneyList");
            Assert.Contains("P1" + company % 1000, Column(main, "MCode"));
            // Every currency in a company-1 user's list has PlatId 1, so the platform-2 row is
            // absent.
            Assert.All(Column(main, "PlatId"), p => Assert.Equal("1", p));
        }

        [Fact]
        public void ExpressListsGiveTheTypesAndTheCompanysCarriersInUse()
        {
            int company = Company();
            HttpClient client = As(User(company));
            // LogisticsId and ExpressID are inserted explicitly, and fresh Site.NewId values keep
            // them clear of existing rows.
            int l1 = Site.NewId(), l2 = Site.NewId(), e1 = Site.NewId(), e2 = Site.NewId(), e3 = Site.NewId();
            Site.Sql("insert into JC_ExpressType (LogisticsId, LogisticsName, ExpressInfo, IsWeight) values (@p0, 'Truck', 'LTL', 0)", l1);
            // The type is picked out by id because the list holds other rows too.
            Assert.Equal("Truck|LTL|0", Fields(Sys(client, "GetExpressTypeList").Single(t => (int)t["LogisticsId"] == l1), "LogisticsName ExpressInfo IsWeight"));

            string express = "insert into JC_Express (ExpressID, Name, PrintTemplateName, LogisticsId) values (@p0, @p1, 'T', @p2)";
            Site.Sql(express, e1, "late", l2);
            Site.Sql(express, e2, "early", l1);
            Site.Sql(express, e3, "unused", l1);
            string post = "insert into JC_ExpressPost (ExpressID, CompanyId, IsUse) values (@p0, @p1, @p2)";
            Site.Sql(post, e1, company, 1);
            Site.Sql(post, e2, company, 1);
            // e3 is linked to the company but not in use, so neither list below shows it.
            Site.Sql(post, e3, company, 0);
            Func<int, string[]> list = l => Sys(client, "GetExpressPostList", new { LogisticsId = l }).Select(t => Fields(t, "ExpressID Name PrintTemplateName")).ToArray();
            // LogisticsId 0 applies no filter. e2 comes before e1 although e1 has the smaller id,
            // so the order is not by ExpressID.
            Assert.Equal(new[] { e2 + "|early|T", e1 + "|late|T" }, list(0));
            // A LogisticsId keeps only the carriers of that type.
            Assert.Equal(new[] { e1 + "|late|T" }, list(l2));
        }

        [Fact]
        public void GetShopListForTMGivesAssignedShopsOrAllOfCompanyOne()
        {
            // Fresh numbers serve as platform types, so the filter meets no other shops.
            int p1 = Site.NewId(), p2 = Site.NewId();
            string shop = "insert into JC_Shop (ShopName, PlatType, CompanyId, LevelGrade) values (@p0, @p1, 1, 3)";
            int s1 = Insert(shop, "one", p1), s2 = Insert(shop, "two", p2), s3 = Insert(shop, "three", p1);
            int clerk = User(1);
            // Two inserts run in one batch, and @p2 is the clerk in both.
            Site.Sql("insert into JC_ShopUser (ShopId, UserId) values (@p0, @p2) insert into JC_ShopUser (ShopId, UserId) values (@p1, @p2)", s1, s2, clerk);
            Func<int, int, string[]> shops = (u, plat) => Sys(As(u), "GetShopListForTM", new { PlatType = plat }).OrderBy(t => (int)t["ShopId"]).Select(t => Fields(t, "ShopId ShopName")).ToArray();

            // PlatType 0 gives every shop assigned to the clerk, with its platform and LevelGrade.
            Assert.Equal(new[] { s1 + "|one|" + p1 + "|3", s2 + "|two|" + p2 + "|3" }, Sys(As(clerk), "GetShopListForTM", new { PlatType = 0 }).Select(t => Fields(t, "ShopId ShopName PlatType LevelGrade")));
            Assert.Equal(new[] { s1 + "|one" }, shops(clerk, p1));
            // A type M user gets company 1's shops of that platform, whether assigned to it or
            // not.
            Assert.Equal(new[] { s1 + "|one", s3 + "|three" }, shops(User(1, "M"), p1));
            // A user with RoomAddr "1" gets the same for p2, without any assignment.
            Assert.Equal(new[] { s2 + "|two" }, shops(User(1, roomAddr: "1"), p2));
        }

        [Fact]
        public void GetTempleteListCopiesTheSharedTemplatesOnce()
        {
            string name = "T" + Site.NewId();
            Site.Sql("insert into LY_Templete (TempName, TempContent, CompanyId) values (@p0, 'Dear buyer', 0)", name);
            // Counted after the new shared row goes in and before the company's first call.
            string shared = Row("select count(0) from LY_Templete where CompanyId=0");
            int company = Company();
            HttpClient client = As(User(company));

            // The company's first call returns copies of the shared templates, as many as there
            // are shared rows, each stamped with the company id.
            JToken first = Sys(client, "GetTempleteList");
            Assert.Equal(shared, first.Count().ToString());
            Assert.All(Column(first, "CompanyId"), c => Assert.Equal(company.ToString(), c));
            Assert.Equal("Dear buyer", (string)first.Single(t => (string)t["TempName"] == name)["TempContent"]);
            // A second call returns the same Ids, so the copies were made only once.
            Assert.Equal(Column(first, "Id"), Column(Sys(client, "GetTempleteList"), "Id"));
            // The database holds exactly that many template rows for the company.
            Assert.Equal(shared, Row("select count(0) from LY_Templete where CompanyId=@p0", company));
        }

        [Fact]
        public void GetOrderBackMoneyModel2MergesTheReviewsAndLoadsTheImages()
        {
            int shop = Insert("insert into JC_Shop (ShopName, CompanyId) values ('Refund shop', 1)");
            string order = "insert into DT_OrderInfo (ShopId, CompanyId, TotalPrice) values (@p0, 1, @p1)";
            // reviewed has TotalPrice 88.5, which comes back as OrderPrice.
            int reviewed = Insert(order, shop, 88.5), plain = Insert(order, shop, 10);
            int img1 = Insert("insert into JC_Resource (FileName) values ('a.jpg')"), img2 = Insert("insert into JC_Resource (FileName) values ('b.jpg')");
            // ImageIds lists resource ids between commas, with a comma at each end. Both remarks
            // start with a space, which the expected text keeps.
            Site.Sql(@"insert into DT_OrderBackMoneyApply (OrderId, ShopId, BackState, ImageIds, CompanyAgree1, CompanyRemark, CompanyName1, CompanyDate1, CompanyAgree2, CompanyRemark2, CompanyDate2)
                values (@p0, @p1, 2, @p2, '同意', ' ok', 'Fin', '2024-05-06 07:08:00', '准', ' r2', '2024-05-07 09:10:00')", reviewed, shop, "," + img1 + "," + img2 + ",");
            Site.Sql("insert into DT_OrderBackMoneyApply (OrderId, ShopId) values (@p0, @p1)", plain, shop);
            // An order of another company whose apply row still names the refund shop.
            int foreign = Insert("insert into DT_OrderInfo (ShopId, CompanyId, TotalPrice) values (@p0, @p1, 5)", shop, Company());
            Site.Sql("insert into DT_OrderBackMoneyApply (OrderId, ShopId) values (@p0, @p1)", foreign, shop);
            HttpClient client = Site.Login();

            JToken model = Sys(client, "GetOrderBackMoneyModel2", new { OrderId = reviewed });
            // CompanyContent joins the two reviews with <br/>. Each review is its verdict and
            // remark, followed in brackets by the reviewer and the time with seconds dropped; the
            // second review has a fixed label in place of a name. BackStateName is the text for
            // BackState 2.
            Assert.Equal("同意 ok【Fin 2024-05-06 07:08】<br/>准 r2【总经理2024-05-07 09:10】|外箱破损重新包装入库|Refund shop|88.5", Fields(model, "CompanyContent BackStateName ShopName OrderPrice"));
            // imglist holds the resources named by ImageIds, in that order.
            Assert.Equal(new[] { "a.jpg", "b.jpg" }, Column(model["imglist"], "FileName"));
            // An apply with no review, no BackState and no images gives empty content and images,
            // but still a state text.
            Assert.Equal("|未到货|", Fields(Sys(client, "GetOrderBackMoneyModel2", new { OrderId = plain }), "CompanyContent BackStateName imglist"));
            // An unknown order gives null, and so does the order of a company other than the
            // session's.
            Assert.Equal(JTokenType.Null, Sys(client, "GetOrderBackMoneyModel2", new { OrderId = -1 }).Type);
            Assert.Equal(JTokenType.Null, Sys(client, "GetOrderBackMoneyModel2", new { OrderId = foreign }).Type);
        }
    }
}
