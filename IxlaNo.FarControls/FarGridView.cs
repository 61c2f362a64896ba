/*
 * Extends the ASP.NET GridView so a page can hand it a DataTable, DataSet or List<T>, have it
 * sorted by the clicked column, and read back which rows were ticked in a checkbox column. The
 * page stores its data in DataSetSource and subscribes to GridBindEvent; sorting clicks and page
 * changes update view-state sort fields or PageIndex and then raise that event, so the page can
 * call OnGridBind<T> to sort and bind again. On_Init seeds the multi-select settings, inserts the
 * checkbox column and registers its client script before any binding. Header rows get an arrow
 * image per sortable column, and Reverser<T> does reflection-based ordering for lists.
 */
using System;
using System.Data;
using System.Collections;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;

namespace IxlaNo.FarControls
{
    [ToolboxData("<{0}:FarGridView runat=server></{0}:FarGridView>")]
    public class FarGridView : GridView  
    {       
        /// <summary>
        /// Kept only in a plain field, not view state, so it is empty on each new request until the
        /// page assigns it again before calling OnGridBind&lt;T&gt;.
        /// </summary>
        private object sourcedata = null;
        public object DataSetSource
        {
            get
            {
                if (sourcedata != null)
                {
                    return sourcedata;
                }
                else
                {
                    return null;
                }
            }
            set
            {
                sourcedata = value;
            }
        }

        /// <summary>
        /// Written only by OnGridBind&lt;T&gt;, as the row count of the whole source, not of the
        /// current page; it stays 0 until the first bind on a request.
        /// </summary>
        private int _recordCount = 0;
        [System.ComponentModel.Browsable(false)]
        public int RecordCount
        {
            get
            {
                return this._recordCount;
            }
        }

        /// <summary>
        /// When false, OnGridBind&lt;T&gt; keeps the source order even with a sort expression set,
        /// while the header arrows still follow CurrentSortExpression and CurrentSortDirection.
        /// </summary>
        [System.ComponentModel.Browsable(true)]
        [System.ComponentModel.Category("Misc")]
        [System.ComponentModel.Description("Auto Pager")]
        [System.ComponentModel.DefaultValue("True")]
        public bool AutoSort { get; set; }

        #region Sort Image
            [System.ComponentModel.Description("Asc Image")]
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Category("Sort Image")]
            [System.ComponentModel.DefaultValue("images/arrow_up.gif")]
            public string Asc_Image { get; set; }

            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Category("Sort Image")]
            [System.ComponentModel.DefaultValue("images/arrow_down.gif")]
            [System.ComponentModel.Description("Desc Image")]
            public string Desc_Image { get; set; }

            [System.ComponentModel.DefaultValue("images/arrow_updn.gif")]
            [System.ComponentModel.Browsable(true)]
            [System.ComponentModel.Category("Sort Image")]
            [System.ComponentModel.Description("Sortable Image")]
            public string Sort_Image { get; set; }

            [System.ComponentModel.Browsable(false)]
            public string CurrentSortExpression
            {
                get
                {
                    return Convert.ToString(ViewState["CurrentSortExpression"]);
                }
                set
                {
                    // The value must not be null because it is trimmed; trimming lets
                    // IsSortedByThisField match header expressions that carry stray spaces.
                    ViewState["CurrentSortExpression"] = value.Trim();
                }
            }

            [System.ComponentModel.Browsable(false)]
            public string CurrentSortDirection
            {
                get
                {
                    return Convert.ToString(ViewState["CurrentSortDirection"]);
                }
                set
                {
                    // Normalises to lower case and falls back to "desc", so "ASC" is stored as
                    // "asc", and null, "" or "up" are stored as "desc"; the rest of the class
                    // compares only against the lower-case forms.
                    if (string.IsNullOrEmpty(value))
                    {
                        ViewState["CurrentSortDirection"] = "desc";
                    }
                    else if (value.ToLower() != "asc" && value.ToLower() != "desc")
                    {
                        ViewState["CurrentSortDirection"] = "desc";
                    }
                    else
                    {
                        ViewState["CurrentSortDirection"] = value.ToString().ToLower();
                    }
                }
            }
        #endregion

        #region Select colunm
            [System.ComponentModel.DefaultValue("True")]
            [System.ComponentModel.Category("MultiSelect")]
            public bool AllowMultiSelect
            {
                get
                {
                    // Parses the string that the setter or On_Init stored; reading before either
                    // has run finds no view-state entry and throws.
                    return bool.Parse(ViewState["AllowMultiSelect"].ToString());
                }
                set
                {
                    ViewState["AllowMultiSelect"] = value.ToString();
                }
            }

            [System.ComponentModel.DefaultValue(0)]
            [System.ComponentModel.Category("MultiSelect")]
            public int AllowMultiSelectColumn
            {
                get
                {
                    // Used both as the insert position of the checkbox column and as the cell
                    // index that MultiSelectedItem reads.
                    return int.Parse(ViewState["AllowMultiSelectColumn"].ToString());
                }
                set
                {
                    ViewState["AllowMultiSelectColumn"] = value.ToString();
                }
            }

            [System.ComponentModel.Browsable(false)]
            public List<System.Web.UI.WebControls.GridViewRow> MultiSelectedItem
            {
                get 
                {
                    // Returns null rather than an empty list when multi-select is off, so callers
                    // must test for null.
                    if (!this.AllowMultiSelect) return null;

                    List<System.Web.UI.WebControls.GridViewRow> list = new List<System.Web.UI.WebControls.GridViewRow>();
                    foreach (System.Web.UI.WebControls.GridViewRow item in this.Rows)
                    {                        
                        // Depends on FarGridColumnTemplate putting its CheckBox at position 0 of
                        // the cell, so the cast succeeds only for rows built from that template.
                        System.Web.UI.WebControls.CheckBox chk = (System.Web.UI.WebControls.CheckBox)item.Cells[this.AllowMultiSelectColumn].Controls[0];
                        if (chk.Checked)
                        {
                            list.Add(item);
                        }
                    }

                    return list;
                }
            }
        #endregion    
  
        /// <summary>
        /// Wires the grid's own Init, Sorting and RowCreated events to its handlers, so the
        /// features work without the page attaching anything.
        /// </summary>
        public FarGridView()
        {
            AllowPaging = false;
            AllowSorting = true;
            AutoSort = false;

            //Sort Image
            Asc_Image = "images/arrow_up.gif";
            Desc_Image = "images/arrow_down.gif";
            Sort_Image = "images/arrow_updn.gif";    
        
            //the constructor Event
            this.Init += new EventHandler(On_Init);
            this.Sorting += new GridViewSortEventHandler(On_Sorting);
            this.RowCreated += new System.Web.UI.WebControls.GridViewRowEventHandler(On_RowCreated);
        }

        #region GridBindEvent
            /// <summary>
            /// Backing delegate kept private so On_Sorting and OnPageIndexChanging can raise it
            /// directly after they change sort or paging state.
            /// </summary>
            private EventHandler GridBind;
            public event EventHandler GridBindEvent
            {
                add { GridBind += value; }
                remove { GridBind -= value; }
            }

            /// <summary>
            /// T must be the exact element type of a List&lt;T&gt; source; while a sort expression
            /// is set and the source is none of the three types, no branch matches and nothing is
            /// bound.
            /// </summary>
            public  virtual void OnGridBind<T>()
            {
                if (sourcedata != null)
                    {
                        // The empty-expression case takes the else branch, which binds in the
                        // given order and has no page fallback.
                        if (CurrentSortExpression != string.Empty)
                        {
                            if (sourcedata is DataTable)
                            {
                                DataView dv = ((DataTable)sourcedata).DefaultView;
                                if (!string.IsNullOrEmpty(CurrentSortExpression) && this.AutoSort)
                                {
                                    // Builds a DataView sort string such as "Name desc" from the
                                    // stored expression and direction.
                                    dv.Sort = CurrentSortExpression + " " + CurrentSortDirection;
                                }
                                DataSource = dv;
                                // DefaultView.Count respects any row filter already set on the
                                // view, so filtered-out rows are not counted.
                                _recordCount = dv.Count;
                                //If current page has not records then go to previous page
                                try
                                {
                                    DataBind();
                                }
                                catch
                                {
                                    // Any bind error on a page past the first moves back exactly
                                    // one page and binds once more; a second failure, or a failure
                                    // on page 0, propagates to the caller.
                                    if (base.PageIndex > 0)
                                    {
                                        base.PageIndex -= 1;
                                        DataBind();
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                            else if (sourcedata is DataSet)
                            {                                
                                // Only the first table of the DataSet is shown, sorted and
                                // counted.
                                DataView dv = ((DataSet)sourcedata).Tables[0].DefaultView;

                                if (!string.IsNullOrEmpty(CurrentSortExpression) && this.AutoSort)
                                {
                                    dv.Sort = CurrentSortExpression + " " + CurrentSortDirection;
                                }
                                DataSource = dv;
                                _recordCount = dv.Count;
                                //If current page has not records then go to previous page
                                try
                                {
                                    DataBind();
                                }
                                catch
                                {
                                    if (base.PageIndex > 0)
                                    {
                                        base.PageIndex -= 1;
                                        DataBind();
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                            else if (sourcedata is List<T>) 
                            {
                                
                                if (!string.IsNullOrEmpty(CurrentSortExpression) && this.AutoSort)
                                {                                    
                                    // Sorts the caller's list in place, so the page's own list is
                                    // reordered too.
                                    Reverser<T> reverser = new Reverser<T>(typeof(T), CurrentSortExpression, CurrentSortDirection);                                    
                                    ((List<T>)sourcedata).Sort(reverser);
                                }
                                DataSource = sourcedata;
                                _recordCount = ((List<T>)sourcedata).Count;
                                //If current page has not records then go to previous page
                                try
                                {
                                    DataBind();
                                }
                                catch
                                {
                                    if (base.PageIndex > 0)
                                    {
                                        base.PageIndex -= 1;
                                        DataBind();
                                    }
                                    else
                                    {
                                        throw;
                                    }
                                }
                            }
                        }
                        else
                        {
                            DataSource = sourcedata;
                            // Other source types still get bound here but report a count of 0.
                            _recordCount = sourcedata is DataTable ? ((DataTable)sourcedata).DefaultView.Count
                                : sourcedata is DataSet ? ((DataSet)sourcedata).Tables[0].DefaultView.Count
                                : sourcedata is List<T> ? ((List<T>)sourcedata).Count : 0;
                            DataBind();
                        }                      
                                               
                }
            }
        #endregion  

        #region Add the select column
            /// <summary>
            /// Assigned in On_Init and used by RegisterJS, so RegisterJS must run after that
            /// assignment.
            /// </summary>
            ClientScriptManager csManager;
            
            private void AddSelectColumn()
            {
                TemplateField tf = new TemplateField();
                tf.ItemTemplate = new FarGridColumnTemplate();
                tf.HeaderTemplate = new FarGridHeaderTemplate();
                // Columns.Insert throws if AllowMultiSelectColumn is larger than the number of
                // declared columns.
                Columns.Insert(this.AllowMultiSelectColumn, tf);               
            }
        #endregion

        #region Register the AllowMultiSelect javascript code
            private void RegisterJS()
            {
                // Registers the embedded script by resource name keyed on this control's type.
                this.csManager.RegisterClientScriptResource(this.GetType(), "IxlaNo.FarControls.FarGridViewJS.js");
            }
        #endregion

        #region On_Init Events
        
            /// <summary>
            /// Values set in markup are already in view state when Init runs, so only missing or
            /// blank settings get the defaults "True" and "0".
            /// </summary>
            public void On_Init(object sender, EventArgs e)
            {              
                //Init the variable
                if (this.ViewState["AllowMultiSelect"] == null || this.ViewState["AllowMultiSelect"].ToString().Trim() == "")
                {
                    this.ViewState["AllowMultiSelect"] = "True";
                }
                if (this.ViewState["AllowMultiSelectColumn"] == null || this.ViewState["AllowMultiSelectColumn"].ToString().Trim() == "")
                {
                    this.ViewState["AllowMultiSelectColumn"] = "0";
                }

                #region Add the select column
                    // Must be set before RegisterJS, which uses csManager.
                    csManager = this.Page.ClientScript;
                    if (this.AllowMultiSelect)
                    {
                        AddSelectColumn();
                        RegisterJS();
                    }
                #endregion

                #region Init the sort variable
                    // The getter returns "" when view state has no entry, so a first request
                    // starts with "desc".
                    if (CurrentSortDirection == null || string.Empty == CurrentSortDirection.Trim())
                        CurrentSortDirection = "desc";
                    if (CurrentSortExpression == null)
                        CurrentSortDirection = "";
                #endregion
            }         
        #endregion

        #region OnSorting Events
            /// <summary>
            /// OnSorting event of gridview
            /// </summary>
            public void On_Sorting(object sender, GridViewSortEventArgs e)
            {
                // Stored before the direction flips so IsSortedByThisField and OnGridBind<T> see
                // the new column on this postback.
                CurrentSortExpression = e.SortExpression;

                // Flips direction on every click whatever the column: starting at "desc", a click
                // gives "asc", the next gives "desc", and clicking a different column while at
                // "asc" also gives "desc".
                if (CurrentSortDirection == "desc")
                {
                    CurrentSortDirection = "asc";
                }
                else
                {
                    CurrentSortDirection = "desc";
                }

                // Raising GridBind lets the page rebind, for example through OnGridBind<T>, with
                // the updated sort state.
                if (GridBind != null)
                    GridBind(this, EventArgs.Empty);
            }
        #endregion
            
        #region OnRowCreated event
            public void On_RowCreated(object sender, System.Web.UI.WebControls.GridViewRowEventArgs e)
            {
                string strCurrImage = "";
                switch (e.Row.RowType)
                {
                    case DataControlRowType.Header:
                        // Runs after the header cells are built, so each sortable column's cell
                        // already holds its header control when the image is appended.
                        foreach (DataControlField _col in this.Columns)
                        {
                            if (!string.IsNullOrEmpty(_col.SortExpression))
                            {
                                if (IsSortedByThisField(_col.SortExpression))
                                {
                                    // Any stored direction other than "asc" shows the descending
                                    // image for the sorted column.
                                    strCurrImage = CurrentSortDirection == "asc" ? Asc_Image : Desc_Image;
                                }
                                else
                                {
                                    strCurrImage = Sort_Image;
                                }
                                // Columns.IndexOf supplies the cell position, which lines up with
                                // the declared columns including the inserted checkbox column.
                                AddSortImage(e.Row, this.Columns.IndexOf(_col), strCurrImage);
                            }
                        }
                        break;
                }
            }
        #endregion

        #region OnPageIndexChanging Events
            /// <summary>
            /// OnPageIndexChanging event
            /// </summary>
            protected override void OnPageIndexChanging(GridViewPageEventArgs e)
            {
                // The base method is not called, so the new index is applied here and handlers
                // attached to PageIndexChanging are not raised.
                PageIndex = e.NewPageIndex;
                // Without a subscriber the grid keeps its old bound rows even though PageIndex has
                // changed.
                if (GridBind != null)
                    GridBind(this, EventArgs.Empty);
            }
        #endregion

        #region Image Support
            /// <summary>
            /// Add sort image 
            /// </summary>
            private void AddSortImage(GridViewRow _row, int _colIndex, string _currImage)
            {
                // Skips columns that IndexOf did not find.
                if (-1 == _colIndex) { return; }

                Image _img = new Image();
                _img.ImageUrl = _currImage;
                // Position 1 puts the image after the header's existing first control; the cell
                // must already contain at least one control, otherwise AddAt throws.
                _row.Cells[_colIndex].Controls.AddAt(1, _img);
            }
        #endregion

        #region IsSortedByThisField
            /// <summary>
            /// Check the state
            /// </summary>
            private bool IsSortedByThisField(string strSortExpression)
            {
                // Case-insensitive, so a column "Name" matches a stored expression "name".
                return (CurrentSortExpression.ToLower() == strSortExpression.Trim().ToLower());
            }
        #endregion        
    }

    /// <summary>
    /// Orders objects by one public instance property read through reflection, in ascending or
    /// descending direction, for use with List&lt;T&gt;.Sort.
    /// </summary>
    public class Reverser<T> : IComparer<T>
    {

        #region Some Private Variables
        private System.Type _type;
        /// <summary>
        /// A struct, so its fields start as null and can be assigned one by one in the
        /// constructors.
        /// </summary>
        private ReverserInfo info;
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_type">Type</param>
        /// <param name="_name">Sort name</param>
        /// <param name="_direction">Sort Direction(asc or desc)</param>
        public Reverser(Type _type, string _name, string _direction)
        {
            this._type      = _type;
            this.info.name  = _name;
            this.info.direction = _direction.ToLower();
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_className">Class type(namespace.class)</param>
        /// <param name="_name">Sort name</param>
        /// <param name="_direction">Sort Direction(asc or desc)</param>
        public Reverser(string _className, string _name, string _direction)
        {
            try
            {
                // The class name is resolved with throwOnError true, and any failure is rethrown
                // as a plain Exception carrying only the message.
                this._type = System.Type.GetType(_className,true);
                
                this.info.name = _name;
                this.info.direction = _direction.ToLower();
            }
            catch(Exception e)
            {
                throw new Exception(e.Message);
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="_t">Class</param>
        /// <param name="_name">Sort name</param>
        /// <param name="_direction">Sort Direction(asc or desc)</param>
        public Reverser(T _t, string _name, string _direction)
        {
            this._type = _t.GetType();
            
            this.info.name = _name;
            // Unlike the other constructors this one keeps the direction's case, and Compare
            // treats anything other than exactly "asc" as descending.
            this.info.direction = _direction;
        }
        #endregion
        #region IComparer<T> Members

        int IComparer<T>.Compare(T t1, T t2)
        {            
            // Reads the property named by info.name from each item; a missing or non-public
            // property throws, and List.Sort reports that as an InvalidOperationException.
            object o1 = this._type.InvokeMember(info.name,
                System.Reflection.BindingFlags.GetProperty |
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public,
                null, t1, null);
            object o2 = this._type.InvokeMember(info.name,
                System.Reflection.BindingFlags.GetProperty |
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.Public,
                null, t2, null);

            // Descending order is produced by swapping the operands: with prices 5 and 3 and
            // direction "desc", the comparison becomes 3 versus 5, which is negative, so the item
            // priced 5 sorts first.
            if (info.direction != "asc")  Swap(ref o1, ref o2);
            // Strings compare without regard to case; other values use their IComparable ordering,
            // with null ordered before any value.
            return (new System.Collections.CaseInsensitiveComparer()).Compare(o1, o2);
        }
        #endregion

        #region Some Methods
        private void Swap(ref object x, ref object y)
        {
            object temp = x;

            x = y;

            y = temp;
        }
        #endregion
    }

    /// <summary>
    /// Builds the per-row selection checkbox that MultiSelectedItem reads back.
    /// </summary>
    public class FarGridColumnTemplate : ITemplate
    {       
        public void InstantiateIn(Control container)
        {
            CheckBox chk = new CheckBox();
            chk.ID = "FarGV_ColumnSelector";
            chk.ClientIDMode = ClientIDMode.AutoID;
            chk.CssClass = "far_rowsselector";

            // Inserted at position 0 because MultiSelectedItem reads Controls[0] of the cell.
            container.Controls.AddAt(0, chk);            
        }
    }

    /// <summary>
    /// Builds the header checkbox for the selection column.
    /// </summary>
    public class FarGridHeaderTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            HtmlInputCheckBox chk = new HtmlInputCheckBox();
            chk.ID = "FarGV_ColumnSelectorAll";
            // A static ID makes its client id exactly "FarGV_ColumnSelectorAll", and its click
            // calls the client function FarGridView_ColumnSelectorAll.
            chk.ClientIDMode = ClientIDMode.Static;
            chk.Attributes["onclick"] = "FarGridView_ColumnSelectorAll();";
            
            container.Controls.Add(chk);
        }
    }

    #region ReverserInfo Class(struct)

    /// <summary>
    /// Holds the property name and direction that Reverser&lt;T&gt; uses in Compare.
    /// </summary>
    public struct ReverserInfo
        {

        public string name;

        public string direction;

        public ReverserInfo.Target target;

        public enum Target
        {

            Customer = 0,

            From = 1,

            Field = 2,

            Server = 3

        }

        }

    #endregion
}
