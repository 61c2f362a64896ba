/*
 * Drives xxGridView and FarGridView without a web server: a grid gets a bare Page, is initialised
 * through On_Init, and is bound by setting DataSetSource and calling OnGridBind with the row type.
 * Sort$field and Page$n arguments passed to RaisePostBackEvent update the sort or page state and
 * raise GridBindEvent, whose handler resets the source and binds again. The sample rows keep ids
 * 1, 3, 2 with names b, A, c, so every expected order can be traced by hand. Parallel runs are
 * turned off for the whole assembly because the database tests swap a static connection string.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI;
using System.Web.UI.WebControls;
using ixvaTec.xxControls;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ec_tests
{
    /// <summary>
    /// The grid control xxGridView and its older name FarGridView, bound and posted back outside a web server
    /// </summary>
    public class GridTests
    {
        /// <summary>
        /// Plain row type whose lower-case property names are the field names the sorts and
        /// DataBinder.Eval use.
        /// </summary>
        public class Item
        {
            public int id { get; set; }
            public string name { get; set; }
        }

        #region Helpers
        private static List<Item> Items()
        {
            // Source order is ids 1,3,2 with names b,A,c; sorting by name without regard to case
            // gives A,b,c, that is ids 3,1,2.
            return new List<Item> { new Item { id = 1, name = "b" }, new Item { id = 3, name = "A" }, new Item { id = 2, name = "c" } };
        }

        private static DataTable Table()
        {
            // Holds the same three rows as Items, in the same order, for the DataRowView binding
            // path.
            DataTable _dt = new DataTable();
            _dt.Columns.Add("id", typeof(int));
            _dt.Columns.Add("name", typeof(string));
            foreach (Item _item in Items())
            {
                _dt.Rows.Add(_item.id, _item.name);
            }
            return _dt;
        }

        /// <summary>
        /// A grid on a real Page, initialised as the page's Init does it
        /// </summary>
        private static xxGridView InitGrid()
        {
            xxGridView _grid = new xxGridView();
            // Page is assigned before On_Init, as it would be for a grid placed on a page.
            _grid.Page = new Page();
            // On_Init is called directly with the grid as sender, in place of the Init event; it
            // adds the checkbox column and sets the default sort direction.
            _grid.On_Init(_grid, EventArgs.Empty);
            return _grid;
        }

        private static string Ids(GridView _grid)
        {
            List<string> _ids = new List<string>();
            foreach (GridViewRow _row in _grid.Rows)
            {
                // DataItem reflects the most recent bind, so the result holds only the rows of the
                // current page, in bound order.
                _ids.Add(DataBinder.Eval(_row.DataItem, "id").ToString());
            }
            return string.Join(",", _ids);
        }
        #endregion

        [Fact]
        public void SortPostBackTogglesDirectionAndRebinds()
        {
            xxGridView _grid = InitGrid();
            _grid.AutoSort = true;
            int _bound = 0;
            // The handler counts its calls and rebinds from a fresh list, which the grid sorts by
            // the current expression and direction.
            _grid.GridBindEvent += delegate { _bound++; _grid.DataSetSource = Items(); _grid.OnGridBind<Item>(); };
            ((IPostBackEventHandler)_grid).RaisePostBackEvent("Sort$name");
            // A first Sort$name sets the expression and starts ascending, giving A,b,c, that is
            // ids 3,1,2.
            Assert.Equal("name", _grid.CurrentSortExpression);
            Assert.Equal("asc", _grid.CurrentSortDirection);
            Assert.Equal("3,1,2", Ids(_grid));
            ((IPostBackEventHandler)_grid).RaisePostBackEvent("Sort$name");
            // Sorting the same field again flips to desc, c,b,A or ids 2,1,3; the handler ran once
            // per postback, hence 2.
            Assert.Equal("desc", _grid.CurrentSortDirection);
            Assert.Equal("2,1,3", Ids(_grid));
            Assert.Equal(2, _bound);
        }

        [Fact]
        public void PagePostBackSetsPageIndexAndRebinds()
        {
            xxGridView _grid = InitGrid();
            _grid.AllowPaging = true;
            _grid.PageSize = 2;
            _grid.GridBindEvent += delegate { _grid.DataSetSource = Items(); _grid.OnGridBind<Item>(); };
            ((IPostBackEventHandler)_grid).RaisePostBackEvent("Page$2");
            // Page$2 is one-based and PageIndex zero-based; with PageSize 2 the second page holds
            // only the third item in source order, id 2.
            Assert.Equal(1, _grid.PageIndex);
            Assert.Equal("2", Ids(_grid));
        }

        [Fact]
        public void MultiSelectedItemReturnsTheCheckedRows()
        {
            xxGridView _grid = InitGrid();
            _grid.DataSetSource = Items();
            _grid.OnGridBind<Item>();
            ((CheckBox)_grid.Rows[0].Cells[0].Controls[0]).Checked = true;
            ((CheckBox)_grid.Rows[2].Cells[0].Controls[0]).Checked = true;
            // The template column's CheckBox is the first control in cell 0; MultiSelectedItem
            // returns the checked rows in row order.
            Assert.Equal(new[] { _grid.Rows[0], _grid.Rows[2] }, _grid.MultiSelectedItem);
        }

        [Fact]
        public void ListDataTableAndDataSetBindInSortOrder()
        {
            // No Page or On_Init here: a bare grid binds on its own, and with AutoSort, an
            // expression and a direction set, it sorts before binding.
            xxGridView _grid = new xxGridView();
            _grid.AutoSort = true;
            _grid.CurrentSortExpression = "name";
            _grid.CurrentSortDirection = "asc";
            _grid.DataSetSource = Table();
            // DataTable and DataSet sources bind as DataRowView; name asc gives 3,1,2 and
            // RecordCount counts all three rows.
            _grid.OnGridBind<DataRowView>();
            Assert.Equal("3,1,2", Ids(_grid));
            Assert.Equal(3, _grid.RecordCount);
            DataSet _ds = new DataSet();
            _ds.Tables.Add(Table());
            // Removing id 1 leaves A and c; desc by name gives c then A, ids 2,3, taken from the
            // DataSet's first table.
            _ds.Tables[0].Rows.RemoveAt(0);
            _grid.CurrentSortDirection = "desc";
            _grid.DataSetSource = _ds;
            _grid.OnGridBind<DataRowView>();
            Assert.Equal("2,3", Ids(_grid));
            Assert.Equal(2, _grid.RecordCount);
            _grid.CurrentSortExpression = "id";
            _grid.DataSetSource = Items();
            // Switching to id desc on the list gives 3,2,1.
            _grid.OnGridBind<Item>();
            Assert.Equal("3,2,1", Ids(_grid));
            Assert.Equal(3, _grid.RecordCount);
        }

        [Fact]
        public void BindsAsItIsWithoutSortExpressionOrAutoSort()
        {
            xxGridView _grid = new xxGridView();
            _grid.AutoSort = true;
            _grid.DataSetSource = Items();
            _grid.OnGridBind<Item>();
            // Without a sort expression AutoSort keeps the source order 1,3,2.
            Assert.Equal("1,3,2", Ids(_grid));
            Assert.Equal(3, _grid.RecordCount);
            _grid.AutoSort = false;
            _grid.CurrentSortExpression = "id";
            _grid.DataSetSource = Items();
            _grid.OnGridBind<Item>();
            // With AutoSort off the expression is ignored and the order stays 1,3,2.
            Assert.Equal("1,3,2", Ids(_grid));
        }

        [Fact]
        public void BindErrorOnTheFirstPageIsThrown()
        {
            xxGridView _grid = new xxGridView();
            _grid.CurrentSortExpression = "id";
            _grid.DataSetSource = Items();
            BoundField _missing = new BoundField();
            _missing.DataField = "missing";
            _grid.Columns.Add(_missing);
            // A BoundField on a field Item lacks makes the bind fail, and on the first page the
            // HttpException reaches the caller.
            Assert.Throws<System.Web.HttpException>(() => _grid.OnGridBind<Item>());
        }

        [Fact]
        public void InitSetsDefaultsAndSortDirectionKeepsOnlyAscOrDesc()
        {
            xxGridView _grid = InitGrid();
            // On_Init sets the direction to desc and puts a TemplateField holding an
            // xxGridColumnTemplate first.
            Assert.Equal("desc", _grid.CurrentSortDirection);
            Assert.IsType<xxGridColumnTemplate>(((TemplateField)_grid.Columns[0]).ItemTemplate);
            // The setter lower-cases ASC, and any other value, such as up, becomes desc.
            _grid.CurrentSortDirection = "ASC";
            Assert.Equal("asc", _grid.CurrentSortDirection);
            _grid.CurrentSortDirection = "up";
            Assert.Equal("desc", _grid.CurrentSortDirection);
        }

        [Fact]
        public void ReverserComparesByNamedPropertyIgnoringCase()
        {
            Item _a = new Item { name = "a" };
            Item _b = new Item { name = "B" };
            // The type is given three ways: as a Type, as an assembly-qualified name string, or
            // through a sample instance; the direction is read without regard to case.
            IComparer<Item> _byType = new Reverser<Item>(typeof(Item), "name", "ASC");
            IComparer<Item> _byClass = new Reverser<Item>(typeof(Item).AssemblyQualifiedName, "name", "desc");
            IComparer<Item> _byInstance = new Reverser<Item>(_a, "name", "asc");
            // Property values compare ignoring case: a comes before B ascending, the order
            // reverses descending, and a equals A.
            Assert.True(_byType.Compare(_a, _b) < 0);
            Assert.True(_byClass.Compare(_a, _b) > 0);
            Assert.True(_byInstance.Compare(_b, _a) > 0);
            Assert.Equal(0, _byType.Compare(_a, new Item { name = "A" }));
            // A class name that cannot be resolved fails in the constructor with a plain
            // Exception.
            Assert.Throws<Exception>(() => new Reverser<Item>("No.Such.Class", "name", "asc"));
        }

        [Fact]
        public void FarGridViewSortsThroughItsOwnBindEvent()
        {
            // FarGridView is set up and bound the same way as xxGridView.
            IxlaNo.FarControls.FarGridView _grid = new IxlaNo.FarControls.FarGridView();
            _grid.Page = new Page();
            _grid.On_Init(_grid, EventArgs.Empty);
            _grid.AllowPaging = true;
            _grid.DataSetSource = Table();
            _grid.OnGridBind<DataRowView>();
            // With paging on, RecordCount still counts all three rows; the Sort and Page postbacks
            // after this run with no GridBindEvent handler yet.
            Assert.Equal(3, _grid.RecordCount);
            ((IPostBackEventHandler)_grid).RaisePostBackEvent("Sort$name");
            ((IPostBackEventHandler)_grid).RaisePostBackEvent("Page$1");
            // The earlier Sort$name left name ascending, so the next one flips to desc and names
            // c,b,A give ids 2,1,3.
            _grid.AutoSort = true;
            _grid.GridBindEvent += delegate { _grid.DataSetSource = Table(); _grid.OnGridBind<DataRowView>(); };
            ((IPostBackEventHandler)_grid).RaisePostBackEvent("Sort$name");
            Assert.Equal("2,1,3", Ids(_grid));
            Assert.Equal(3, _grid.RecordCount);
            BoundField _missing = new BoundField();
            _missing.DataField = "missing";
            _grid.Columns.Add(_missing);
            // FarGridView also lets a bind error on the first page escape as HttpException.
            Assert.Throws<System.Web.HttpException>(() => _grid.OnGridBind<DataRowView>());
        }
    }
}
