using System;
using System.Data;
using System.Data.Common;
using NetLibrary.Data;

namespace TradeData
{
    /// <summary>
    /// 订单编辑
    /// </summary>
    public class DD_OrderData
    {
        public void UpdateOrderGoodsSKUForTM2(int Id, int CompanyId, string Name, int OrderId, decimal? GoodsPrice, int GoodsNum, int DetailId, string GoodsSKU, string GoodsName, string GoodsCode, string OldTypeCode, string OldTypeDesc)
        {
            throw new NotImplementedException();
        }

        public void UpdateOrderNoBuyForTM(int OrderId)
        {
            throw new NotImplementedException();
        }

        public void DeleteOrderGoodsSKUForTM(int Id, int CompanyId, string Name)
        {
            throw new NotImplementedException();
        }

        public int IsOrderTrackCode(int OrderId, string trackcode)
        {
            throw new NotImplementedException();
        }

        public void DeleteTrackCode(int Id, int OrderId)
        {
            throw new NotImplementedException();
        }

        public void CancelBackOrder2(int OrderId, int UserId)
        {
            throw new NotImplementedException();
        }

        public void UpdateBuyOrderGoodsForTM2(int OrderId)
        {
            throw new NotImplementedException();
        }

        public void UpdateHWC(int OrderId, int IsFBa)
        {
            throw new NotImplementedException();
        }

        public void SaveBackMoneyForOrder(int OrderId, int BackState)
        {
            throw new NotImplementedException();
        }
    }
}
