// Stand-in for the FedEx Ship web service as the maker's client TradeManageNew.FedexSmartPostNew2
// calls it: it checks the request as FedEx would and answers a new tracking number per shipment.
using NetLibrary.Express;

namespace TradeManageNew
{
    public class FedexSmartPostNew2
    {
        public static string Key;
        public static string Password;
        public static string AccountNumber;
        public static string MeterNumber;
        public static string PayAccountNumber;
        public static string HubId;
        public static string PostName;  // service type: SMART_POST, FEDEX_GROUND or GROUND_HOME_DELIVERY
        public static int IsQM;         // 1: signature required

        /// <summary>
        /// Ships the order: the answer carries the CustomerTransactionId that was sent and the
        /// tracking number ("96" + 13 digits) in PostCode; null with errmsg set when FedEx refuses it.
        /// </summary>
        public FedexOrder2 GetFedex(FedexOrder order, ref string errmsg)
        {
            if (!Carrier.HasAll(Key, Password, AccountNumber, MeterNumber))
                errmsg = "Authentication Failed";
            else if (!Carrier.IsService(PostName, false))
                errmsg = "Service type is not valid: " + PostName;
            else
                errmsg = Carrier.ShipmentError(order.Rever, order.GoodsList, "Recipient", " state or province code");
            if (errmsg != "")
                return null;
            return new FedexOrder2 { CustomerTransactionId = order.CustomerTransactionId, PostCode = "96" + Carrier.NextNumber() };
        }
    }
}
