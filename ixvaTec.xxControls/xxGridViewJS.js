/* xxGridView / FarGridView: the header checkbox FarGV_ColumnSelectorAll sets every row checkbox of the select column */
function FarGridView_ColumnSelectorAll()
{
    var _all = document.getElementById("FarGV_ColumnSelectorAll");
    var _rows = document.querySelectorAll("span.far_rowsselector input");
    for (var i = 0; i < _rows.length; i++)
    {
        _rows[i].checked = _all.checked;
    }
}
