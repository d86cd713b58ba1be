// Stand-in for the request and answer models of the maker's FedEx and UPS clients
// (NetLibrary.Express and TradeManageNew): the members the order service sets and reads.
using System.Collections.Generic;

namespace NetLibrary.Express
{
    public class FedexOrder
    {
        public string CustomerTransactionId { get; set; }
        public int PostId { get; set; }
        public Shiper Shiper { get; set; }
        public Rever Rever { get; set; }
        public List<FedexGoods> GoodsList { get; set; }
    }

    public class Shiper
    {
        public string CompanyName { get; set; }
        public string PersonName { get; set; }
        public string PhoneNumber { get; set; }
        public string StreetLines { get; set; }
        public string City { get; set; }
        public string StateOrProvinceCode { get; set; }
        public string PostalCode { get; set; }
        public string CountryCode { get; set; }
    }

    public class Rever : Shiper
    {
    }

    public class FedexGoods
    {
        public string SKU { get; set; }
        public string Description { get; set; }
        public decimal Amount { get; set; }
        public string NumberOfPieces { get; set; }
        public int Quantity { get; set; }
        public decimal Weight { get; set; }     // lb
        public string Lenght { get; set; }      // in
        public string Width { get; set; }
        public string Height { get; set; }
    }
}

namespace TradeManageNew
{
    /// <summary>
    /// FedEx shipment answer: the transaction id that was sent and the tracking number.
    /// </summary>
    public class FedexOrder2
    {
        public string CustomerTransactionId { get; set; }
        public string PostCode { get; set; }
    }

    public class UPSOrder
    {
        public string CustomerTransactionId { get; set; }
        public int PostId { get; set; }
        public string shipservicecode { get; set; }
        public string packType { get; set; }
        public NetLibrary.Express.Shiper Shiper { get; set; }
        public NetLibrary.Express.Rever Rever { get; set; }
        public List<UpsGoods> GoodsList { get; set; }
    }

    public class UpsGoods : NetLibrary.Express.FedexGoods
    {
    }

    /// <summary>
    /// Rate request for FedEx (FedexRateNew) and UPS (UPSRate): sender, receiver, service and package.
    /// </summary>
    public class FedexFeeMdNew
    {
        public int? OrderId { get; set; }
        public string PostType { get; set; }    // FedEx service type or UPS service code
        public string packType { get; set; }
        public string SendAddr { get; set; }
        public string SendCity { get; set; }
        public string SendProv { get; set; }
        public string SendPostCode { get; set; }
        public string SendCountry { get; set; }
        public string RevName { get; set; }
        public string RevPhone { get; set; }
        public string RevAddr { get; set; }
        public string RevCity { get; set; }
        public string RevProv { get; set; }
        public string RevPostCode { get; set; }
        public string RevCountry { get; set; }
        public decimal Weight { get; set; }
        public string Lenght { get; set; }      // in
        public string Width { get; set; }
        public string Height { get; set; }
        public string TotalNum { get; set; }
    }
}
