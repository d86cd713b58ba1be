<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="HW_GoodsInfoForTM2.aspx.cs" Inherits="ERPOMS.HuoWu.HW_GoodsInfoForTM2" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>商品库存</title><script src="../Scripts/erpoms.js"></script></head>
<body>
<h3>商品库存</h3>
<form id="f">
    SKU/编号/名称 <input id="SKU" />
    <label><input id="IsDH" type="checkbox" />断货</label>
    <label><input id="IsBH" type="checkbox" />有安全库存</label>
    <button type="submit">查询</button>
</form>
<p id="msg"></p>
<table id="goodsList" border="1" cellspacing="0" cellpadding="4">
    <thead><tr><th>编号</th><th>老编号</th><th>商品名称</th><th>库存</th><th>在途</th><th>可用</th><th>计划</th><th>安全库存</th><th>断货</th><th>进价</th></tr></thead>
    <tbody></tbody>
</table>
<p id="pager"></p>
<script>
function load(page) {
    say('');
    call('../DD_OrderServiceNew2.asmx/GetListHW_GoodsInfoNewForTM', { SKU: $('SKU').value.trim(), IsDH: $('IsDH').checked ? 1 : 0, IsBH: $('IsBH').checked ? 1 : 0,
        PageIndex: page, PageSize: 20, Sort: '' }).then(m => {
        fill('goodsList', m.DataSource, [g => esc(g.GoodsCode), g => esc(g.GoodsOldCode), g => esc(g.GoodsName), g => esc(g.GoodsNum), g => esc(g.GoodsInNum2),
            g => esc(g.LeftNum), g => esc(g.GoodsPlanNum), g => esc(g.SafeNum), g => esc(g.NoGoodsState), g => esc(g.InPrice)]);
        pager('pager', page, 20, m.RowCount, load);
    }).catch(e => say(e.message));
}
$('f').onsubmit = e => { e.preventDefault(); load(1); };
load(1);
</script>
</body>
</html>
