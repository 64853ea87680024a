/*
 * The one script of the site: what the emitted markup calls.
 * A list lives in <div id="ListView" data-source="<handler url relative to the site>" data-cookie="<cookie prefix>"
 * data-edit="<edit page url with {0} for the id>"> (optional data-pagesize/data-order: used while its cookies are unset);
 * its filter fields sit in <form id="ListFilter">.
 * Rows of the file manager carry data-id="<StorageId>_<ResourceId>" data-type="<ResourceType>"; a folder and a file may
 * share that id, so a row's own links and checkbox take the type from their own row.
 */
var __LOCAL = (function () {
    var s = document.getElementsByTagName('script'), src = s[s.length - 1].src;
    return src.substring(0, src.indexOf('Script/Belsalia.List.ListView.js'));
})();

function GoUrl(url) { window.location.href = url; }
function GoBack() { window.history.back(); }

function __Ajax(url, done) {
    var x = new XMLHttpRequest();
    x.open('GET', url + (url.indexOf('?') < 0 ? '?' : '&') + '_=' + new Date().getTime(), true);
    x.onreadystatechange = function () { if (x.readyState == 4) done(x.responseText, x.status); };
    x.send(null);
}

var __LISTVIEW = {
    PageId: 1,
    Box: function () { return document.getElementById('ListView'); },
    Data: function (name) { var b = this.Box(); return b ? b.getAttribute('data-' + name) || '' : ''; },
    GetCookie: function (name) {
        var m = document.cookie.match(new RegExp('(?:^|; )' + name + '=([^;]*)'));
        return m ? decodeURIComponent(m[1]) : '';
    },
    SetCookie: function (name, value) {
        document.cookie = name + '=' + encodeURIComponent(value) + '; path=/; expires=' + new Date(new Date().getTime() + 365 * 86400000).toUTCString();
    },
    Filter: function () {
        var f = document.getElementById('ListFilter'), q = '', tags = [];
        if (!f) return q;
        for (var i = 0; i < f.elements.length; i++) {
            var e = f.elements[i];
            if (!e.name || ((e.type == 'checkbox' || e.type == 'radio') && !e.checked)) continue;
            if (e.name == 'Tags') tags.push(e.value); else q += '&' + e.name + '=' + encodeURIComponent(e.value);
        }
        return q + '&Tags=' + tags.join(',');
    },
    Repaint: function (page) {
        var b = this.Box(), c = this.Data('cookie');
        if (!b) return;
        this.PageId = page || 1;
        var url = __LOCAL + this.Data('source') + '&PageId=' + this.PageId + '&PageSize=' + (this.GetCookie(c + '_PAGESIZE') || this.Data('pagesize'))
            + '&Order=' + encodeURIComponent(this.GetCookie(c + '_ORDER') || this.Data('order')) + '&Thumb=' + (this.GetCookie(c + '_VIEW') != 'false') + this.Filter();
        __Ajax(url, function (text) { b.innerHTML = text; });
    },
    InitPageSize: function (size) { this.SetCookie(this.Data('cookie') + '_PAGESIZE', size); this.Repaint(1); },
    Setting: function (order) { this.SetCookie(this.Data('cookie') + '_ORDER', order); this.Repaint(1); },
    View: function (thumb) { this.SetCookie(this.Data('cookie') + '_VIEW', thumb ? 'true' : 'false'); this.Repaint(this.PageId); },
    Row: function (id, from) {
        var r = from && from.closest ? from.closest('[data-id]') : null;
        return r && r.getAttribute('data-id') == id ? r : document.querySelector('[data-id="' + id + '"]');
    },
    Type: function (id, from) { var r = this.Row(id, from || this.Clicked); return r ? r.getAttribute('data-type') : '3'; },
    Id: function (id) { id = String(id); return id.indexOf('_') < 0 ? id : id.substring(id.indexOf('_') + 1); },
    Open: function (url) { window.open(url, '_blank', 'width=640,height=520,scrollbars=yes,resizable=yes'); },
    ItemEdit: function (id) {
        var edit = this.Data('edit');
        this.Open(__LOCAL + (edit ? edit.replace('{0}', id) : 'Main/Dialog/ResourceEdit.aspx?ResourceId=' + this.Id(id) + '&ResourceType=' + this.Type(id)));
    },
    ItemSend: function (id) { window.location.href = __LOCAL + 'Main/Personal/Message/Post.aspx?ResourcesId=' + this.Id(id) + '&ResourcesType=' + this.Type(id); },
    ItemDownload: function (id) { window.location.href = __LOCAL + 'Main/Handler/Download.ashx?ResourcesId=' + this.Id(id) + '&ResourcesType=' + this.Type(id); },
    /* File manager: a folder opens in the browser, a file through the reader. */
    ItemOpen: function (id) {
        id = String(id);
        if (this.Type(id) == '2') window.location.href = __LOCAL + 'Main/Broswer/Default.aspx?StorageId=' + id.substring(0, id.indexOf('_')) + '&FolderId=' + this.Id(id);
        else window.open(__LOCAL + 'Main/Handler/Reader.ashx?FP/' + this.Id(id) + '/file', '_blank');
    },
    ItemDetail: function (id) { this.Open(__LOCAL + 'Main/Dialog/ResourceDetail.aspx?ResourceId=' + this.Id(id) + '&ResourceType=' + this.Type(id)); },
    Action: function (query) {
        var self = this;
        __Ajax(__LOCAL + 'Main/Handler/Action.ashx?' + query, function (text) {
            var r = JSON.parse(text);
            if (r.Message) alert(r.Message.replace(/<br \/>/g, '\n'));
            if (self.Box()) self.Repaint(self.PageId); else window.location.reload();
        });
    },
    ItemTurnLeft: function (id) { this.Action('Do=TurnLeft&FileId=' + this.Id(id)); },
    ItemTurnRight: function (id) { this.Action('Do=TurnRight&FileId=' + this.Id(id)); },
    ItemDelete: function (id) { if (confirm('确定要删除吗？')) this.Action('Do=Delete&FileId=' + this.Id(id)); },
    /* File manager: opens a batch dialog (url with its query) for the checked rows, adding ResourcesId and ResourcesType. */
    Selected: function (url) {
        var c = this.Box().querySelectorAll('input[type=checkbox]:checked'), ids = [], types = [];
        for (var i = 0; i < c.length; i++) { ids.push(this.Id(c[i].value)); types.push(this.Type(c[i].value, c[i])); }
        if (!ids.length) { alert('请先选择文件或文件夹'); return; }
        this.Open(__LOCAL + url + '&ResourcesId=' + ids.join(',') + '&ResourcesType=' + types.join(','));
    }
};

/* Batch dialogs (move, copy, rename, delete): writes the thread's log lines (Main/Handler/Thread.ashx) under the
   element with that id until the thread is done (State 2), then reloads the window that opened the dialog. */
function PollThread(id) {
    __Ajax(__LOCAL + 'Main/Handler/Thread.ashx?Do=State', function (text) {
        var r = JSON.parse(text), e = document.getElementById(id), pre = e.getElementsByTagName('pre')[0];
        if (!pre) pre = e.appendChild(document.createElement('pre'));
        pre.textContent += r.Logs;
        if (r.State != 2) setTimeout(function () { PollThread(id); }, 1000);
        else if (window.opener && !window.opener.closed) window.opener.location.reload();
    });
}

/* The System user list: reload with the chosen grade or level. */
function DoUserSearch(name) {
    var e = document.getElementById(name), url = window.location.href.replace(new RegExp('([?&])(' + name + '|PageId)=[^&]*', 'g'), '$1');
    window.location.href = url + (url.indexOf('?') < 0 ? '?' : '&') + name + '=' + encodeURIComponent(e.value);
}

/* The recipient picker (Main/System/User/GetRecvs.aspx): adds the name to the RecvsName field of the message form
   that opened it, or opens a new message to that user. */
function AddRecv(id, name) {
    var f = window.opener && !window.opener.closed ? window.opener.document.getElementById('RecvsName') : null;
    if (!f) { window.location.href = __LOCAL + 'Main/Personal/Message/Post.aspx?RecvsId=' + id; return; }
    var names = f.value ? f.value.split(',') : [];
    if (names.indexOf(name) < 0) names.push(name);
    f.value = names.join(',');
}

/* Owner pickers (Main/System/{User,Grade,Level}/GetOwners.aspx): a row's link carries data-owner and data-type
   (1 grade, 2 level, 3 user) and shows the name; the choice fills the fields OwnerId, OwnerType and OwnerName of the
   window that opened the picker (or of this page) and closes the picker window. */
function PickOwner(a) {
    var w = window.opener && !window.opener.closed ? window.opener : window, d = w.document,
        v = { OwnerId: a.getAttribute('data-owner'), OwnerType: a.getAttribute('data-type'), OwnerName: a.textContent };
    for (var k in v) {
        var e = d.getElementById(k) || d.getElementsByName(k)[0];
        if (e) { if (/^(INPUT|SELECT|TEXTAREA)$/.test(e.tagName)) e.value = v[k]; else e.textContent = v[k]; }
    }
    if (w != window) window.close();
    return false;
}

/* validate="IsNull|NotSourceLevel|NotSourceGrade" on form fields; the hint goes into <span id="<field>Hint">. */
function __Validate(form) {
    var ok = true;
    for (var i = 0; i < form.elements.length; i++) {
        var e = form.elements[i], rules = (e.getAttribute && e.getAttribute('validate')) || '', msg = '';
        if (!rules) continue;
        var value = e.value, group = form.querySelectorAll('[name="' + e.name + '"]');
        if (e.type == 'checkbox' || e.type == 'radio') { value = ''; for (var j = 0; j < group.length; j++) if (group[j].checked) value = 'x'; }
        if (rules.indexOf('IsNull') >= 0 && value.replace(/\s/g, '') == '') msg = '不能为空';
        else if (rules.indexOf('NotSourceLevel') >= 0 && form.elements['LevelId'] && value == form.elements['LevelId'].value) msg = '不能选择原分级';
        else if (rules.indexOf('NotSourceGrade') >= 0 && form.elements['GradeId'] && value == form.elements['GradeId'].value) msg = '不能选择原分组';
        var hint = document.getElementById(e.name + 'Hint') || document.getElementById(e.id + 'Hint');
        if (hint) hint.innerHTML = msg;
        if (msg) { if (ok && !hint) alert(msg); ok = false; }
    }
    return ok;
}

/* The element last clicked: the links of a row call __LISTVIEW with the row's id only. */
document.addEventListener('click', function (ev) { __LISTVIEW.Clicked = ev.target; }, true);

window.addEventListener('load', function () {
    var forms = document.getElementsByTagName('form');
    for (var i = 0; i < forms.length; i++)
        forms[i].addEventListener('submit', function (ev) { if (!__Validate(this)) ev.preventDefault(); });
    var boxes = document.querySelectorAll('[data-include]');
    for (var k = 0; k < boxes.length; k++)
        (function (b) { __Ajax(__LOCAL + b.getAttribute('data-include'), function (text) { b.innerHTML = text; }); })(boxes[k]);
    /* data-value="<stored value>" preselects a select, or checks a checkbox/radio whose value equals it. */
    var preset = document.querySelectorAll('[data-value]');
    for (var p = 0; p < preset.length; p++) {
        var v = preset[p].getAttribute('data-value');
        if (preset[p].type == 'checkbox' || preset[p].type == 'radio') preset[p].checked = preset[p].value == v; else preset[p].value = v;
    }
});
