using System;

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

        public string GetFee(FedexFeeMdNew feemd, ref string errmsg)
        {
            throw new NotImplementedException();
        }
    }
}
