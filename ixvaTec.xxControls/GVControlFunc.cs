/*
 * Binds the grid from DataSetSource, choosing the path by the object's runtime type: a DataTable,
 * the first table of a DataSet, or a List of the type argument. Before any sort has been chosen,
 * the object is bound as is. Once a sort expression exists, the data is reordered when AutoSort is
 * on, then counted and bound. If binding fails, it is retried one page earlier. The type argument
 * must match the list's element type; otherwise a list counts as 0 rows here, and after a sort it
 * is not bound at all.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;


namespace ixvaTec.xxControls
{
    public partial class xxGridView
    {
        #region GridView Event
        /// <summary>
        /// xxGridView.GridBindEvent
        /// </summary>
        public event EventHandler GridBindEvent
        {
            // Handlers are kept in a private delegate so that On_Sorting and OnPageIndexChanging
            // can invoke it directly.
            add { gridBindHandler += value; }
            remove { gridBindHandler -= value; }
        }
        /// <summary>
        /// xxGridView.gridBindHandler
        /// onGridBind
        /// </summary>
        private EventHandler gridBindHandler; 
        /// <summary>
        /// xxGridView.OnGridBind
        /// </summary>
        public virtual void OnGridBind<T>()
        {
            // A null source leaves the grid and RecordCount unchanged.
            if (sourcedata != null)
            {
                // The getter returns an empty string until a sort is chosen, so this is the path
                // for the first bind. There is no page retry on this path.
                if (CurrentSortExpression == string.Empty)
                {
                    this.DataSource = sourcedata;
                    // The count follows the DataView, so a DataTable whose RowFilter shows 20 of
                    // 50 rows gives 20. Any type not listed gives 0 but is still bound.
                    this._recordCount = (sourcedata is System.Data.DataTable) ? (sourcedata as System.Data.DataTable).DefaultView.Count
                        : (sourcedata is System.Data.DataSet) ? (sourcedata as System.Data.DataSet).Tables[0].DefaultView.Count
                        : (sourcedata is List<T>) ? (sourcedata as List<T>).Count : 0;
                    this.DataBind();
                }
                else
                {
                    if (sourcedata is System.Data.DataTable)
                    {
                        System.Data.DataView _dv = (sourcedata as System.Data.DataTable).DefaultView;
                        
                        if (!string.IsNullOrEmpty(CurrentSortExpression) && AutoSort == true)
                        {
                            // The DataView sort text is the expression plus the direction, for
                            // example "Price desc".
                            _dv.Sort = CurrentSortExpression + " " + CurrentSortDirection;
                        }
                        this.DataSource = _dv;

                        // The count is the total number of rows in the view, not the rows on the
                        // current page.
                        this._recordCount = _dv.Count;

                        //when page deleting data, index out of range.
                     
                        try
                        {
                            this.DataBind();
                        }
                        catch
                        {
                            // For example, if binding page 3 throws, page 2 is bound instead. A
                            // second failure, or any failure on page 0, is passed on to the
                            // caller.
                            if (PageIndex>0)
                            {
                                PageIndex-=1;
                                this.DataBind();
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    else if (sourcedata is System.Data.DataSet)
                    {
                        // Only the first table of the DataSet is used.
                        System.Data.DataView _dv = (sourcedata as System.Data.DataSet).Tables[0].DefaultView;

                        if (!string.IsNullOrEmpty(CurrentSortExpression) && AutoSort==true)
                        {
                            _dv.Sort = CurrentSortExpression + " " + CurrentSortDirection;
                        }
                        this.DataSource = _dv;

                        this._recordCount = _dv.Count;
                        //when page deleting data, index out of range.
                        
                        try
                        {
                            this.DataBind();
                        }
                        catch
                        {
                            if (PageIndex > 0)
                            {
                                PageIndex -= 1;
                                this.DataBind();
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }
                    else if (sourcedata is List<T>)
                    {
                        if (!string.IsNullOrEmpty(CurrentSortExpression) && AutoSort==true)
                        {
                            // The comparer reads the sort expression as a public instance property
                            // of T through reflection.
                            Reverser<T> _rev = new Reverser<T>(typeof(T), CurrentSortExpression, CurrentSortDirection);
                            (sourcedata as List<T>).Sort(_rev);
                        }
                        // The list is sorted in place, so the caller's own list keeps the new
                        // order.
                        this.DataSource = sourcedata;

                        this._recordCount = (sourcedata as List<T>).Count;
                        //when page deleting data, index out of range.
                       
                        try
                        {
                            this.DataBind();
                        }
                        catch
                        {
                            if (PageIndex > 0)
                            {
                                PageIndex -= 1;
                                this.DataBind();
                            }
                            else
                            {
                                throw;
                            }
                        }
                    }

                }
            }
        }
        #endregion
    }
}
