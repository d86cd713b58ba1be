/*
 * Gets a shipping rate from NetLibrary.Express.FedexRateService and stores it on the order. The
 * account settings live in static fields shared by every instance, so they must be set before
 * GetFee runs. The order column is chosen from PostId and the position of the service type.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using NetLibrary.Data;

namespace TradeManageNew
{
    /// <summary>
    /// FedEx 运费
    /// </summary>
    public class FedexRateNew
    {
        public static string Key;
        public static string Password;
        public static string AccountNumber;
        public static string MeterNumber;
        public static string PayAccountNumber;
        public static string HubId;
        public static int PostId;

        /// <summary>
        /// Rate of feemd.PostType for feemd.Weight (ounces, as the callers sum it) and the dimensions in inches.
        /// The fee is kept on the order: post 228 writes Fee6/Fee7/Fee8, post 237 writes Fee11/Fee12/Fee13
        /// for SMART_POST/FEDEX_GROUND/GROUND_HOME_DELIVERY. Returns the fee as 0.00, or "" with errmsg set.
        /// </summary>
        public string GetFee(FedexFeeMdNew feemd, ref string errmsg)
        {
            // Multiplying by 0.0625 divides the ounce total by 16, so 40 becomes 2.5. Dimension
            // text that cannot be parsed becomes 0 through Number.
            decimal fee = NetLibrary.Express.FedexRateService.Rate(Key, Password, AccountNumber, MeterNumber, feemd.PostType,
                feemd.Weight * 0.0625m, Number(feemd.Lenght), Number(feemd.Width), Number(feemd.Height), feemd.RevPostCode, ref errmsg);
            if (errmsg != "")
                return "";
            string[] services = { "SMART_POST", "FEDEX_GROUND", "GROUND_HOME_DELIVERY" };
            // The column follows the service's position in services. FEDEX_GROUND is index 1, so
            // post 228 writes Fee7 and post 237 writes Fee12. Any other PostId leaves column empty
            // and skips the update.
            int index = Array.IndexOf(services, feemd.PostType);
            string column = "";
            if (PostId == 228)
                column = "Fee" + (6 + index);
            else if (PostId == 237)
                column = "Fee" + (11 + index);
            // The fee is still returned when OrderId is null or no column applies; only the stored
            // value is skipped.
            if (feemd.OrderId != null && column != "")
            {
                string strSql = "update DT_OrderInfo set " + column + "=@Fee where OrderId=@OrderId\r\nupdate DT_OrderInfoNew set " + column + "=@Fee where OrderId=@OrderId";
                Database database = DatabaseFactory.CreateDatabase();
                DbCommand dc = database.GetSqlStringCommand(strSql);
                database.AddInParameter(dc, "@Fee", DbType.Decimal, fee);
                database.AddInParameter(dc, "@OrderId", DbType.Int32, feemd.OrderId.Value);
                database.ExecuteNonQuery(dc);
            }
            return fee.ToString("0.00", CultureInfo.InvariantCulture);
        }

        private static decimal Number(string text)
        {
            decimal d;
            // Null, empty or unparsable text gives 0, and parsing uses invariant culture, so
            // "12.5" reads as 12.5.
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
        }
    }
}
