using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ERPOMS.Tests
{
    /// <summary>
    /// The running site (./run.sh) as the pages reach it, and its database through the SQL Server stand-in.
    /// </summary>
    public static class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("ERPOMS_URL") ?? "http://127.0.0.1:8080/";
        public static readonly string Root = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", ".."));
        public static readonly string DbPath = Path.Combine(Root, "src", "App_Data", "erpoms.db");

        /// <summary>A client whose cookie session is logged in as the seeded user.</summary>
        public static HttpClient Login(string user = "admin", string password = "admin123")
        {
            HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
            if (!(bool)Call(client, "SysManageServiceNew", "Login", new { UserName = user, PassWord = password, ul = Url, LoginIp = "" }))
            {
                throw new InvalidOperationException("login refused");
            }
            return client;
        }

        /// <summary>POST /Service.asmx/Method with JSON, as the pages call it; returns "d".</summary>
        public static JToken Call(HttpClient client, string service, string method, object args)
        {
            string path = (service == "DD_OrderServiceNew" ? "DD_OrderServiceNew2" : service) + ".asmx/" + method;
            StringContent body = new StringContent(JsonConvert.SerializeObject(args ?? new { }), Encoding.UTF8, "application/json");
            HttpResponseMessage response = client.PostAsync(path, body).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
            {
                throw new InvalidOperationException(method + ": " + (int)response.StatusCode + " " + text);
            }
            return JObject.Parse(text)["d"];
        }

        /// <summary>Runs a T-SQL batch on the site's database; @p0, @p1 ... are the values. Returns the first result set.</summary>
        public static DataTable Sql(string sql, params object[] values)
        {
            DbProviderFactory factory = SqlServerStandIn.StandInFactory.Instance;
            using (DbConnection conn = factory.CreateConnection())
            {
                conn.ConnectionString = "Data Source=" + DbPath;
                conn.Open();
                DbCommand cmd = conn.CreateCommand();
                cmd.CommandText = sql;
                for (int i = 0; i < values.Length; i++)
                {
                    DbParameter p = cmd.CreateParameter();
                    p.ParameterName = "@p" + i;
                    p.Value = values[i] ?? DBNull.Value;
                    cmd.Parameters.Add(p);
                }
                DataTable table = new DataTable();
                using (DbDataReader reader = cmd.ExecuteReader())
                {
                    table.Load(reader);
                }
                return table;
            }
        }

        /// <summary>The first value of the first row, or null.</summary>
        public static object Scalar(string sql, params object[] values)
        {
            DataTable table = Sql(sql, values);
            return table.Rows.Count > 0 ? table.Rows[0][0] : null;
        }

        private static int next = 1000000;

        /// <summary>
        /// A number no other test of this run uses, for the rows a test puts in. Steps of 1000 leave
        /// room for the identities the database numbers on from an id a test put in.
        /// </summary>
        public static int NewId()
        {
            return System.Threading.Interlocked.Add(ref next, 1000);
        }
    }
}
