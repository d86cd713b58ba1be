using System;
using System.Data;
using System.Data.Common;
using NetLibrary.Data;

namespace TradeManage
{
    /// <summary>
    /// 页面公共: 订单日志
    /// </summary>
    public class Pages
    {
        public static void SaveLog(int UserId, string LogType, string Content, int OrderId)
        {
            throw new NotImplementedException();
        }
    }
}
