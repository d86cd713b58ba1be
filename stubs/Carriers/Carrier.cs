// Stand-in for the rating and numbering done by the FedEx and UPS web services:
// the answers are computed from the request, so a test can check them.
//
// Rate: billable lb = ceil(max(actual lb, L*W*H/139)), at least 1;
//       rate = base of the service + per-lb charge x billable lb.
// Tracking numbers: a counter of milliseconds since 1970 (UTC) that never repeats in the process
// and keeps growing across restarts; FedEx "96" + 13 digits, UPS "1Z" + shipper number + service code + 13 digits.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace NetLibrary.Express
{
    internal static class Carrier
    {
        // service -> { base, per lb }: FedEx service types and UPS service codes
        private static readonly Dictionary<string, decimal[]> services = new Dictionary<string, decimal[]>
        {
            { "SMART_POST", new decimal[] { 3.50m, 0.60m } },
            { "FEDEX_GROUND", new decimal[] { 6.00m, 0.85m } },
            { "GROUND_HOME_DELIVERY", new decimal[] { 6.50m, 0.90m } },
            { "03", new decimal[] { 6.20m, 0.88m } },   // UPS Ground
            { "12", new decimal[] { 9.00m, 1.40m } },   // UPS 3 Day Select
            { "02", new decimal[] { 12.00m, 1.90m } },  // UPS 2nd Day Air
            { "01", new decimal[] { 20.00m, 3.10m } }   // UPS Next Day Air
        };

        private static readonly object sync = new object();
        private static long last;

        // UPS service codes are two digits, FedEx service types are names
        internal static bool IsService(string service, bool ups)
        {
            return service != null && services.ContainsKey(service) && (service.Length == 2) == ups;
        }

        internal static decimal Rate(string service, decimal weightLb, decimal length, decimal width, decimal height, out string log)
        {
            decimal[] price = services[service];
            decimal dim = Math.Round(length * width * height / 139m, 2);
            decimal billable = Math.Max(1m, Math.Ceiling(Math.Max(weightLb, dim)));
            decimal rate = price[0] + price[1] * billable;
            log = string.Format(CultureInfo.InvariantCulture, "{0}: actual {1:0.00} lb, dim {2:0.00} lb, billable {3:0} lb = {4:0.00} + {3:0} x {5:0.00}",
                service, weightLb, dim, billable, price[0], price[1]);
            return rate;
        }

        internal static bool HasAll(params string[] values)
        {
            foreach (string v in values)
            {
                if (string.IsNullOrEmpty(v))
                    return false;
            }
            return true;
        }

        internal static decimal Number(string text)
        {
            decimal d;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out d) ? d : 0;
        }

        // the error text of one missing required field, "" when it is there
        /// <summary>
        /// The carrier's error for a shipment whose receiver lacks postal code, state or phone
        /// (named with the carrier's own prefix), or whose goods weigh nothing; "" when it can ship.
        /// </summary>
        internal static string ShipmentError(Rever rev, IEnumerable<FedexGoods> goods, string to, string state)
        {
            rev = rev ?? new Rever();
            decimal weight = 0;
            foreach (FedexGoods g in goods ?? new FedexGoods[0])
            {
                weight += g.Weight;
            }
            string errmsg = (Required(rev.PostalCode, to + " postal code") + Required(rev.StateOrProvinceCode, to + state)
                + Required(rev.PhoneNumber, to + " phone number")).Trim();
            return errmsg == "" && weight <= 0 ? "Package weight must be greater than zero." : errmsg;
        }

        internal static string Required(string value, string what)
        {
            return string.IsNullOrWhiteSpace(value) ? what + " is required. " : "";
        }

        internal static string NextNumber()
        {
            lock (sync)
            {
                long now = (long)(DateTime.UtcNow - new DateTime(1970, 1, 1)).TotalMilliseconds;
                last = Math.Max(last + 1, now);
                return last.ToString(CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// The FedEx Rate service, as TradeManageNew.FedexRateNew calls it. Returns the rate in USD,
    /// or 0 with errmsg set when the request is refused.
    /// </summary>
    public static class FedexRateService
    {
        public static decimal Rate(string key, string password, string accountNumber, string meterNumber, string serviceType,
            decimal weightLb, decimal length, decimal width, decimal height, string revPostCode, ref string errmsg)
        {
            string log;
            if (!Carrier.HasAll(key, password, accountNumber, meterNumber))
                errmsg = "Authentication Failed";
            else if (!Carrier.IsService(serviceType, false))
                errmsg = "Service type is not valid: " + serviceType;
            else if (weightLb <= 0)
                errmsg = "Package weight must be greater than zero.";
            else
                errmsg = Carrier.Required(revPostCode, "Recipient postal code").Trim();
            if (errmsg != "")
                return 0;
            return Carrier.Rate(serviceType, weightLb, length, width, height, out log);
        }
    }
}
