<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_OrderListForNew.aspx.cs" Inherits="ERPOMS.DingDan.DD_OrderListForNew" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>订单管理</title><script src="../Scripts/erpoms.js"></script></head>
<body>
<h3>订单管理（明细）</h3>
<form id="f">
    店铺 <select id="ShopId"><option value="0">全部</option></select>
    状态 <select id="State"><option value="-1">全部</option><option value="0">进行中</option><option value="1">已发货</option><option value="8">部分发货</option><option value="2">不允许发货</option><option value="3">已结束</option><option value="4">已取消</option></select>
    订单号 <input id="Name" />
    <button type="submit">查询</button>
</form>
<p id="msg"></p>
<table id="orderList" border="1" cellspacing="0" cellpadding="4">
    <thead><tr><th>订单号</th><th>店铺</th><th>下单时间</th><th>收件人</th><th>国家</th><th>数量</th><th>金额</th><th>状态</th><th>商品</th><th>物流</th><th>利润</th><th>预估利润</th></tr></thead>
    <tbody></tbody>
</table>
<p id="pager"></p>
<script>orderPage(1);</script>
</body>
</html>
