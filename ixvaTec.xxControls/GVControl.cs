/*
 * Defines the state of a GridView subclass that handles sort images, a checkbox select column and
 * binding to a DataTable, DataSet or List. Sort expression, sort direction and the multi-select
 * settings are kept in view state, so they survive postbacks. The object to bind is held only in a
 * plain field, so it lasts for the current request only. The Init handler seeds the multi-select
 * defaults. The Sorting handler updates the sort state, which the RowCreated handler then turns
 * into header images. OnGridBind reads the sort state and the held object and fills RecordCount.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel;
using System;
using System.Collections.Generic;

namespace ixvaTec.xxControls
{
    [ToolboxData("<{0}:FarGridView runat=server></{0}:FarGridView>")]
    public partial class xxGridView : System.Web.UI.WebControls.GridView 
    {
        #region Image Field
        /// <summary>
        /// xxGridView.Asc_Image
        /// </summary>
        [Description("Asc Image")]
        [Browsable(true)]
        [Category("Sort Image")]
        [DefaultValue("images/arrow_up.gif")]
        public string Asc_Image { get; set; }
        /// <summary>
        /// xxGridView.Desc_Image
        /// </summary>
        [Description("Desc Image")]
        [Browsable(true),Category("Sort Image"),DefaultValue("images/arrow_down.gif")]
        public string Desc_Image { get; set; }
        /// <summary>
        /// xxGridView.Sort_Image
        /// </summary>
        [Description("Sortable Image")]
        [Browsable(true), Category("Sort Image"), DefaultValue("images/arrow_updn.gif")]
        public string Sort_Image { get; set; }
        /// <summary>
        /// xxGridView.CurrentSortExpression
        /// </summary>
        [Browsable(false)]
        public string CurrentSortExpression
        {
            set
            {
                // The value must not be null, since it is trimmed before storing. Trimming here
                // means IsSortedByThisField only has to trim the column's own expression.
                ViewState["CurrentSortExpression"] = value.Trim();
            }
            get
            {
                // Convert.ToString turns a missing entry into an empty string, so this getter
                // never returns null. OnGridBind relies on that when it checks for string.Empty.
                return Convert.ToString(ViewState["CurrentSortExpression"]);
            }
        }
        /// <summary>
        /// xxGridView.CurrentSortDirection
        /// </summary>
        [Browsable(false)]
        public string CurrentSortDirection
        {
            set
            {
                // Null, empty or any value other than asc/desc (in any case) is stored as "desc".
                // For example, "up" becomes "desc".
                if (string.IsNullOrEmpty(value))
                {
                    ViewState["CurrentSortDirection"] = "desc";
                    return;
                }
                if (value.ToLower() != "asc" && value.ToLower() != "desc")
                {
                    ViewState["CurrentSortDirection"] = "desc";
                    return;
                }

                // A valid value is stored in lower case, so "ASC" is kept as "asc", and the
                // "asc"/"desc" comparisons elsewhere stay exact.
                ViewState["CurrentSortDirection"] = value.ToString().ToLower();
            }
            get
            {
                return Convert.ToString(ViewState["CurrentSortDirection"]);
            }
        }
        #endregion

        #region MultiSelect Field
        /// <summary>
        /// xxGridView.AllowMultiSelect
        /// </summary>
        [Category("MultiSelect")]
        [DefaultValue("True")]
        public bool AllowMultiSelect
        {
            // Stored as the text "True" or "False" and parsed back. Reading needs a stored entry,
            // which On_Init supplies as "True" when none is set.
            set { ViewState["AllowMultiSelect"] = value.ToString(); }
            get { return bool.Parse(ViewState["AllowMultiSelect"].ToString()); }
        }
        /// <summary>
        /// xxGridView.AllowMultiSelectColumn
        /// </summary>
        [Category("MultiSelect")]
        [DefaultValue(0)]
        public int AllowMultiSelectColumn
        {
            // The same index is used for inserting the select column and for finding its checkbox
            // in each row. On_Init sets it to "0" when it is missing.
            set { ViewState["AllowMultiSelectColumn"] = value.ToString(); }
            get { return int.Parse(ViewState["AllowMultiSelectColumn"].ToString()); }
        }
        /// <summary>
        /// xxGridView.MultiSelectedItem
        /// </summary>
        [Browsable(false)]
        public List<GridViewRow> MultiSelectedItem
        {
            get
            {
                // Returns null, not an empty list, when multi-select is off, so callers must check
                // for null.
                if (!AllowMultiSelect)
                {
                    return null;
                }
                List<GridViewRow> _selRows = new List<GridViewRow>();
                CheckBox _chkSelector=null;

                // GridView.Rows holds only the data rows of the page being shown, so checked rows
                // on other pages are not returned.
                foreach (GridViewRow _gvRow in base.Rows)
                {
                    // The cast expects a CheckBox as the first control of the cell.
                    // xxGridColumnTemplate adds it at position 0 of each data cell.
                    _chkSelector=(CheckBox)_gvRow.Cells[AllowMultiSelectColumn].Controls[0];
                    if (_chkSelector.Checked) 
                    {
                        _selRows.Add(_gvRow);
                    }
                }
                return _selRows;
            }
        }
        #endregion
        
        #region Public Field
        ///<summary>
        ///xxGridView.sourcedata
        ///data bounding object
        ///</summary>
        private object sourcedata;
        /// <summary>
        /// xxGridView.DataSetSource
        /// </summary>
        public object DataSetSource
        {
            get
            {
                if (sourcedata == null)
                {
                    return null;
                }
                else
                {
                    return sourcedata;
                }
            }
            set
            {
                // Must be set on every request before OnGridBind runs, because this field is not
                // kept in view state.
                this.sourcedata = value;
            }
        }

        /// <summary>
        /// xxGridView._recordCount
        /// </summary>
        private int _recordCount;
        /// <summary>
        /// xxGridView.RecordCount
        /// </summary>
        [Browsable(false)]
        public int RecordCount
        {
            get
            {
                // Only OnGridBind updates this count, so it is zero until a bind has run in this
                // request.
                return this._recordCount;
            }
        }

        /// <summary>
        /// xxGridView.csManager
        /// </summary>
        private ClientScriptManager csManager;

        ///<summary>
        ///xxGridView.AutoSort
        ///Auto Pager
        ///</summary>
        [Description("Auto Pager")]
        [Browsable(true)]
        [DefaultValue("True")]
        [Category("Misc")]
        public bool AutoSort{ set; get; }
        #endregion 
    }

}
