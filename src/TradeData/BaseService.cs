using System;
using System.Data;
using System.Data.Common;
using NetLibrary.Data;

namespace TradeData
{
    /// <summary>
    /// 基础服务
    /// </summary>
    public class BaseService
    {
        public static bool SyncLock3()
        {
            throw new NotImplementedException();
        }

        public static void SendOpenMess(int UserId, string Content, string Url)
        {
            throw new NotImplementedException();
        }

        public static void SyncLockAll(int UserId, string Name, DateTime SDate, DateTime EDate)
        {
            throw new NotImplementedException();
        }

        public TradeModel.JC_PostAddress GetAddressModel2(int PostId)
        {
            throw new NotImplementedException();
        }

        public void SaveLY_Content(TradeModel.LY_Content model)
        {
            throw new NotImplementedException();
        }
    }
}
