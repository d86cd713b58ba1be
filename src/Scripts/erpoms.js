// ERPOMS pages: JSON calls to the ASMX script services ({"d": answer}) and small table helpers.
function $(id) { return document.getElementById(id); }
function esc(v) { return v == null ? '' : String(v).replace(/[&<>"']/g, c => '&#' + c.charCodeAt(0) + ';'); }
function day(v) { const m = /Date\((-?\d+)/.exec(v || ''); return m ? new Date(+m[1]).toISOString().slice(0, 16).replace('T', ' ') : ''; }
function say(text) { $('msg').textContent = text == null ? '' : text; }

// POST path with args as JSON; resolves to "d", rejects with the service's message.
function call(path, args) {
    return fetch(path, { method: 'POST', credentials: 'same-origin', headers: { 'Content-Type': 'application/json; charset=utf-8' }, body: JSON.stringify(args || {}) })
        .then(r => r.text().then(t => {
            let j = null;
            try { j = JSON.parse(t); } catch (e) { }
            if (!r.ok || !j) throw new Error((j && j.Message) || (r.status + ' ' + r.statusText));
            return j.d;
        }));
}

// Fills the tbody of table id with one row per item; cols are functions (item, index) -> cell HTML.
function fill(id, list, cols) {
    $(id).tBodies[0].innerHTML = (list || []).map((x, i) => '<tr>' + cols.map(c => '<td>' + c(x, i) + '</td>').join('') + '</tr>').join('')
        || '<tr><td colspan="' + cols.length + '">无数据</td></tr>';
}

// Page links under the table: go(n) loads page n (from 1).
function pager(id, page, size, count, go) {
    const last = Math.max(1, Math.ceil(count / size)), el = $(id);
    el.innerHTML = '共 ' + count + ' 条，第 ' + page + '/' + last + ' 页 <button' + (page > 1 ? '' : ' disabled') + '>上一页</button> <button' + (page < last ? '' : ' disabled') + '>下一页</button>';
    el.children[0].onclick = () => go(page - 1);
    el.children[1].onclick = () => go(page + 1);
}

// DD_OrderList (detail 0) and DD_OrderListForNew (detail 1): shops, state, order code, paging.
function orderPage(detail) {
    const size = 20;
    call('../SysManageServiceNew.asmx/GetShopListForTM', { PlatType: 0 }).then(list => {
        (list || []).forEach(s => $('ShopId').add(new Option(s.ShopName, s.ShopId)));
    }).catch(e => say(e.message));
    function load(page) {
        say('');
        call('../DD_OrderServiceNew2.asmx/GetListOrderForTM22', {
            IsYJ: 0, MName: '', groupName: '', StoreId: 0, DeptId: 0, PlatType: 0, ShopId: +$('ShopId').value, DateType: 0, SDate: null, EDate: null,
            TjType: 1, Name: $('Name').value.trim(), PrintState: -1, MateState: -1, MoneyState: -1, OutDays: 0, State: +$('State').value,
            IsSku: -1, IsError: 0, IsE: -1, IsDetail: detail, HBOrder: 0, IsSD: 0, SaleState: 0, IsBuy: -1, WLId: 0, PostId: 0, IsDH: -1,
            SFLY: 0, yfcy: 0, storeyc: 0, PageIndex: page, PageSize: size, Sort: ''
        }).then(m => {
            const cols = [
                o => '<a href="DD_OrderGoodsMateForTM.aspx?OrderId=' + o.OrderId + '">' + esc(o.PlatOrderCode || o.OrderId) + '</a> ' + esc(o.IsJoinState),
                o => esc(o.ShopName), o => day(o.OrderDate), o => esc(o.RevName), o => esc(o.CountryName),
                o => esc(o.GoodsNum), o => esc(o.TotalPrice) + ' ' + esc(o.MoneyCode), o => esc(o.StateName)];
            if (detail) {
                cols.push(o => (o.GoodsList || []).map(g => esc(g.TypeCode ? (g.GoodsCode || g.GoodsOldCode || '') + '-' + g.TypeCode + ' ' + (g.TypeDesc || '') : g.GoodsSKU) + ' ' + esc(g.GoodsName) + ' ×' + esc(g.GoodsNum)).join('<br>'),
                    o => o.TrackInfo || '', o => esc(o.LR), o => esc(o.YGLR));
            }
            fill('orderList', m.DataSource, cols);
            pager('pager', page, size, m.RowCount, load);
        }).catch(e => say(e.message));
    }
    $('f').onsubmit = e => { e.preventDefault(); load(1); };
    load(1);
}
