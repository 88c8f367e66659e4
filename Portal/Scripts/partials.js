// The few lines the pages that load partial views share: a link with data-target loads its partial into that element;
// a form with data-target posts by script and shows the answer there, or runs it when the controller answers script
// (JavaScript(...)), or hands JSON to the form's onjson handler (an empty answer shows Saved.); a button with data-export downloads the export file.
(function () {
    var ajax = { 'X-Requested-With': 'XMLHttpRequest' };

    window.loadPartial = function (url, targetId) {
        return fetch(url, { headers: ajax, credentials: 'same-origin' })
            .then(function (r) { return r.text(); })
            .then(function (html) { document.getElementById(targetId).innerHTML = html; });
    };

    // The search form's values as the JSON the controllers keep in TempData (searchValues).
    window.searchValues = function () {
        var form = document.getElementById('searchForm'), values = {};
        if (form) new FormData(form).forEach(function (v, k) { if (v !== '') values[k] = v; });
        return JSON.stringify(values);
    };

    window.postForm = function (form, targetId) {
        var data = new FormData(form);
        if (form.querySelector('[name=searchValues]') === null) data.append('searchValues', searchValues());
        return fetch(form.getAttribute('action'), { method: 'POST', body: data, headers: ajax, credentials: 'same-origin' })
            .then(function (r) {
                var type = r.headers.get('Content-Type') || '';
                return r.text().then(function (text) {
                    if (type.indexOf('javascript') >= 0) new Function(text)();
                    else if (type.indexOf('json') >= 0) { if (form.onjson) form.onjson(JSON.parse(text)); }
                    else if (targetId) document.getElementById(targetId).innerHTML = text || (r.ok ? 'Saved.' : 'The save failed.');
                });
            });
    };

    document.addEventListener('click', function (e) {
        var link = e.target.closest('a[data-target]');
        if (link) {
            e.preventDefault();
            loadPartial(link.getAttribute('href'), link.getAttribute('data-target'));
            return;
        }
        var button = e.target.closest('[data-export]');
        if (!button) return;
        var status = document.getElementById('exportStatus');
        var form = document.getElementById('searchForm');
        var params = new URLSearchParams(new FormData(form));
        params.set('IsForExport', 'true');
        status.textContent = 'Exporting...';
        fetch(form.getAttribute('action') + '?' + params.toString(), { headers: ajax, credentials: 'same-origin' })
            .then(function (r) { return r.json(); })
            .then(function (d) {
                var url = d.FilePath || d.filePath || d.FileUrl || d.data;
                status.textContent = url ? '' : 'The export failed.';
                if (url) window.location.href = url;
            })
            .catch(function () { status.textContent = 'The export failed.'; });
    });

    document.addEventListener('submit', function (e) {
        var form = e.target;
        if (!form.hasAttribute('data-target')) return;
        e.preventDefault();
        postForm(form, form.getAttribute('data-target'));
    });
})();
