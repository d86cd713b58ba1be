<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="DD_OrderGoodsMateForTM.aspx.cs" Inherits="ERPOMS.DingDan.DD_OrderGoodsMateForTM" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>添加订单_商品配置</title><script src="../Scripts/erpoms.js"></script></head>
<body>
<h3>商品配置 订单 <span id="oid"></span> <a href="DD_OrderList.aspx">返回订单</a></h3>
<p id="msg"></p>
<table id="goodsLines" border="1" cellspacing="0" cellpadding="4">
    <thead><tr><th>ID</th><th>SKU</th><th>商品名称</th><th>数量</th><th>分配</th><th>分配货物</th><th></th></tr></thead>
    <tbody></tbody>
</table>
<h4>添加商品</h4>
<form id="f">
    <select id="TJ"><option value="1">编号(编号-型号)</option><option value="2">名称</option><option value="3">SKU</option></select>
    <input id="SKU" /> 数量 <input id="Num" type="number" value="1" min="1" style="width:4em" />
    <button type="submit">查找</button>
</form>
<table id="skuList" border="1" cellspacing="0" cellpadding="4">
    <thead><tr><th>编号</th><th>型号</th><th>描述</th><th>商品名称</th><th>库存</th><th></th></tr></thead>
    <tbody></tbody>
</table>
<script>
const OrderId = +new URLSearchParams(location.search).get('OrderId') || 0;
let have = [], found = [];
$('oid').textContent = OrderId;
function loadLines() {
    call('../DD_OrderServiceNew2.asmx/GetOrderGoodsListForTM', { OrderId: OrderId }).then(list => {
        have = list || [];
        fill('goodsLines', have, [g => esc(g.Id), g => esc(g.GoodsSKU), g => esc(g.GoodsName), g => esc(g.GoodsNum), g => esc(g.SKUState),
            g => esc(g.GoodsDesc), (g, i) => '<button onclick="del(' + i + ')">删除</button>']);
    }).catch(e => say(e.message));
}
function del(i) {
    const g = have[i];
    call('../DD_OrderServiceNew2.asmx/DeleteOrderGoodsSKUForTM', { OrderId: OrderId, Id: g.Id, GoodsSKU: g.GoodsSKU || '', GoodsName: g.GoodsName || '' }).then(r => {
        say(r === 0 ? '删除成功' : r === 3 ? '当前有其他人正在操作库存匹配，请稍后再试' : '订单已匹配库存，不能删除');
        loadLines();
    }).catch(e => say(e.message));
}
function add(i) {
    const s = found[i], sku = (s.GoodsCode || s.GoodsOldCode || '') + '-' + (s.TypeCode || '');
    call('../DD_OrderServiceNew2.asmx/AddOrderGoodsSKUForTM2', { list: [{ OrderId: OrderId, DetailId: s.DetailId, GoodsId: s.GoodsId, GoodsNum: +$('Num').value || 1,
        GoodsSKU: sku, GoodsName: s.GoodsName, GoodsCode: s.GoodsCode, GoodsPrice: null, OldTypeCode: '' }] }).then(r => {
        say(r || '添加成功');
        loadLines();
    }).catch(e => say(e.message));
}
$('f').onsubmit = e => {
    e.preventDefault();
    call('../DD_OrderServiceNew2.asmx/GetGoodsModelFromGoodsCode', { TJ: +$('TJ').value, SKU: $('SKU').value }).then(list => {
        found = list || [];
        fill('skuList', found, [s => esc(s.GoodsCode || s.GoodsOldCode), s => esc(s.TypeCode), s => esc(s.TypeDesc), s => esc(s.GoodsName), s => esc(s.GoodsNum),
            (s, i) => '<button onclick="add(' + i + ')">添加</button>']);
    }).catch(e => say(e.message));
};
loadLines();
</script>
</body>
</html>
