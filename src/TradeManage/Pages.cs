/*
 * Writes one DT_OrderLog row with the given user, log type, text and order id, stamped by the
 * database clock. SyncAllShops calls it with OrderId 0 for shop-level import failures. Each call
 * opens its own connection.
 */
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
            string strSql = @"INSERT INTO [DT_OrderLog]([UserId],[LogType],[Content],[OrderId],[InDate])values(@UserId,@LogType,@Content,@OrderId,getdate())";

            Database database = DatabaseFactory.CreateDatabase();
            DbCommand dc = database.GetSqlStringCommand(strSql);
            database.AddInParameter(dc, "@UserId", DbType.Int32, UserId);
            database.AddInParameter(dc, "@LogType", DbType.String, LogType);
            database.AddInParameter(dc, "@Content", DbType.String, Content);
            database.AddInParameter(dc, "@OrderId", DbType.Int32, OrderId);
            database.ExecuteNonQuery(dc);
        }
    }
}
