// Stand-in for the UPS Rating and Shipping web services as the maker's clients
// TradeManageNew.UPSRate, UpsShip and UpsLabel call them: rates and tracking numbers computed from the request.
using System.Globalization;
using NetLibrary.Express;

namespace TradeManageNew
{
    public class UPSRate
    {
        public static string AccessLicenseNumber;
        public static string Username;
        public static string Password;
        public static string ShipperNumber;

        /// <summary>
        /// Rate of feemd.PostType (UPS service code, e.g. "03") for feemd.Weight lb and the dimensions in inches:
        /// "fee&amp;log" (fee as 0.00), or "ErrorMessage:..." when UPS refuses the request.
        /// </summary>
        public string GetFeeNew(FedexFeeMdNew feemd)
        {
            string err;
            if (!Carrier.HasAll(AccessLicenseNumber, Username, Password, ShipperNumber))
                err = "Invalid Authentication Information.";
            else if (!Carrier.IsService(feemd.PostType, true))
                err = "Invalid service code: " + feemd.PostType;
            else if (feemd.Weight <= 0)
                err = "Package weight must be greater than zero.";
            else
                err = (Carrier.Required(feemd.RevPostCode, "Ship To postal code") + Carrier.Required(feemd.RevProv, "Ship To state province code")).Trim();
            if (err != "")
                return "ErrorMessage:" + err;
            string log;
            decimal fee = Carrier.Rate(feemd.PostType, feemd.Weight, Carrier.Number(feemd.Lenght), Carrier.Number(feemd.Width), Carrier.Number(feemd.Height), out log);
            return fee.ToString("0.00", CultureInfo.InvariantCulture) + "&" + log;
        }
    }

    public class UpsShip
    {
        public static string AccessLicenseNumber;
        public static string Username;
        public static string Password;
        public static string ShipperNumber;

        /// <summary>
        /// Ships the order: the tracking number "1Z" + shipper number + service code + 13 digits,
        /// or "" with errmsg set when UPS refuses it.
        /// </summary>
        public string GetTrackCodeNew(UPSOrder order, ref string errmsg)
        {
            if (!Carrier.HasAll(AccessLicenseNumber, Username, Password, ShipperNumber))
                errmsg = "Invalid Authentication Information.";
            else if (!Carrier.IsService(order.shipservicecode, true))
                errmsg = "Invalid service code: " + order.shipservicecode;
            else
                errmsg = Carrier.ShipmentError(order.Rever, order.GoodsList, "Ship To", " state province code");
            if (errmsg != "")
                return "";
            return "1Z" + ShipperNumber.ToUpperInvariant() + order.shipservicecode + Carrier.NextNumber();
        }
    }

    /// <summary>
    /// The UPS label client: the order service only sets its account.
    /// </summary>
    public class UpsLabel
    {
        public static string AccessLicenseNumber;
        public static string Username;
        public static string Password;
        public static string ShipperNumber;
    }
}
