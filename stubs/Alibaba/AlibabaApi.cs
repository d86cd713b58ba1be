// Stand-in for the Alibaba open platform client NetLibrary.OnlineTrade.AlibabaApi.
// Each shop's orders are JSON files in the folder named by the appSetting "AlibabaDataDir"
// (a relative path is taken from AppDomain.CurrentDomain.BaseDirectory):
//   <AlibabaDataDir>/<GroupName>/<orderCode>.json            one order
//   <AlibabaDataDir>/<GroupName>/<orderCode>.messages.jsonl  the messages sent back, one JSON line each
// An order file:
//   { "orderCode": "1234567890", "buyerloginid": "buyer01", "createTime": "2024-05-01T10:20:00",
//     "buyerName": "John Smith", "currency": "USD", "totalAmount": 25.50,
//     "address": { "country": "US", "state": "CA", "city": "Los Angeles", "address1": "1 Main St",
//                  "address2": "", "postCode": "90001", "phone": "3105550100" },
//     "products": [ { "sku": "A-001", "name": "Lamp", "quantity": 2, "price": 12.75 } ] }
// Calls without Appkey and AccessToken are refused as the platform does (errmsg set, nothing returned).
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace NetLibrary.OnlineTrade
{
    public class AlibabaApi
    {
        public string Appkey { get; set; }
        public string DeveKey { get; set; }
        public string RefreshToken { get; set; }
        public string AccessToken { get; set; }
        public string GroupName { get; set; }   // shop name: the shop's folder
        public DateTime? RefreshTokenSaveTime { get; set; }
        public DateTime? AccessTokenUpdateTime { get; set; }

        /// <summary>
        /// The order's JSON text, or "" with errmsg set.
        /// </summary>
        public string GetOrderstr(string orderCode, ref string errmsg)
        {
            string file = OrderFile(orderCode, ref errmsg);
            return file == null ? "" : File.ReadAllText(file);
        }

        /// <summary>
        /// Sends a message to the buyer of the order: appended to &lt;orderCode&gt;.messages.jsonl.
        /// </summary>
        public void BackLeaveWord(string orderCode, string buyerId, string content, string type, ref string errmsg)
        {
            string file = OrderFile(orderCode, ref errmsg);
            if (file == null)
                return;
            string line = JsonConvert.SerializeObject(new { orderCode = orderCode, buyerId = buyerId, content = content, type = type, time = DateTime.Now });
            File.AppendAllText(Path.Combine(Path.GetDirectoryName(file), orderCode + ".messages.jsonl"), line + "\n");
        }

        /// <summary>
        /// The JSON text of each order of the shop whose createTime falls on a day from start to end
        /// (both days included), ordered by file name; null with errmsg set.
        /// </summary>
        public List<string> GetOrderList(DateTime start, DateTime end, ref string errmsg)
        {
            string dir = ShopDir(ref errmsg);
            if (dir == null)
                return null;
            List<string> list = new List<string>();
            string[] files = Directory.GetFiles(dir, "*.json");
            Array.Sort(files, StringComparer.Ordinal);
            foreach (string file in files)
            {
                string text = File.ReadAllText(file);
                DateTime? created = (DateTime?)JObject.Parse(text)["createTime"];
                if (created != null && created.Value.Date >= start.Date && created.Value.Date <= end.Date)
                    list.Add(text);
            }
            return list;
        }

        private string ShopDir(ref string errmsg)
        {
            if (string.IsNullOrEmpty(Appkey) || string.IsNullOrEmpty(AccessToken))
            {
                errmsg = "Missing appkey or access_token";
                return null;
            }
            string root = ConfigurationManager.AppSettings["AlibabaDataDir"];
            if (string.IsNullOrEmpty(root))
            {
                errmsg = "appSetting AlibabaDataDir is not set";
                return null;
            }
            string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, root, GroupName ?? "");
            if (!Directory.Exists(dir))
            {
                errmsg = "shop not found: " + GroupName;
                return null;
            }
            return dir;
        }

        private string OrderFile(string orderCode, ref string errmsg)
        {
            string dir = ShopDir(ref errmsg);
            if (dir == null)
                return null;
            string file = Path.Combine(dir, orderCode + ".json");
            if (!File.Exists(file))
            {
                errmsg = "order not found: " + orderCode;
                return null;
            }
            return file;
        }
    }
}
