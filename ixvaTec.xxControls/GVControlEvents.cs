/*
 * Sets up the grid's life cycle. The constructor sets defaults and subscribes the control to its
 * own Init, Sorting and RowCreated events. On Init, missing multi-select settings get defaults,
 * the select column and script are added, and a sort direction is seeded. Sorting and paging
 * change only the stored state and then raise GridBindEvent. The page's handler must then set
 * DataSetSource and call OnGridBind. RowCreated adds a sort image to each sortable header cell.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace ixvaTec.xxControls
{
    public partial class xxGridView
    {
        #region Page Events
        /// <summary>
        /// xxGridView.
        /// Constructor
        /// </summary>
        public xxGridView()
        {
            this.AllowPaging = false;/*Allow Paging*/
            // Sorting must stay on, or the header links that raise Sorting are not rendered.
            this.AllowSorting = true;/*Allow Sorting*/
            // With AutoSort off, OnGridBind binds the data in the order given and only the sort
            // state is tracked.
            this.AutoSort = false;/*Auto Sort*/
            //Image set
            Asc_Image = "images/arrow_up.gif";
            Desc_Image = "images/arrow_down.gif";
            Sort_Image = "images/arrow_updn.gif";
            //GridView Events
            this.Init += new EventHandler(On_Init);
            // On_Sorting and On_RowCreated are subscribed here, so they run before any handler a
            // page attaches later.
            this.Sorting += new GridViewSortEventHandler(On_Sorting);
            this.RowCreated += new GridViewRowEventHandler(On_RowCreated);
        }

        #endregion

        #region GridView Events
        /// <summary>
        /// xxGridView.On_Init
        /// <p>Page Init event</p>
        /// </summary>
        /// <param name="sender">"sender"</param>
        /// <param name="e">"EventArgs"</param>
        public void On_Init(object sender, EventArgs e)
        {
            // Entries already set, for example from markup before Init, are kept; only missing or
            // blank ones get defaults.
            if (this.ViewState["AllowMultiSelect"] == null || this.ViewState["AllowMultiSelect"].ToString().Trim() == "")
            {
                this.ViewState["AllowMultiSelect"] = "True";
            }

            if (this.ViewState["AllowMultiSelectColumn"] == null || this.ViewState["AllowMultiSelectColumn"].ToString().Trim() == "")
            {
                this.ViewState["AllowMultiSelectColumn"] = "0";
            }

            // RegisterJS uses this manager, so it has to be assigned before the call below.
            csManager = Page.ClientScript;

            if (AllowMultiSelect)
            {
                AddSelectColumn();
                RegisterJS();
            }

            // On the first request the direction becomes "desc", so the first header click toggles
            // it to "asc".
            if (CurrentSortDirection == null || CurrentSortDirection.Trim() == "")
            {
                CurrentSortDirection = "desc";
            }
            if (CurrentSortExpression == null)
            {
                CurrentSortDirection = "";
            }
        }
        /// <summary>
        /// xxGridView.On_Sorting
        /// <p>Excute sorting operation</p>
        /// </summary>
        /// <param name="sender">"sender"</param>
        /// <param name="e">"GridViewSortEventArgs"</param>
        public void On_Sorting(object sender, GridViewSortEventArgs e)
        {
            CurrentSortExpression = e.SortExpression;
            // The direction flips on every click, even when a different column is chosen. For
            // example, after Name desc, clicking Price gives Price asc, and clicking Price again
            // gives Price desc.
            if (CurrentSortDirection == "desc")
            {
                CurrentSortDirection = "asc";
            }
            else
            {
                CurrentSortDirection = "desc";
            }

            // The grid never rebinds by itself. Without a GridBindEvent handler the new sort has
            // no effect on the rows shown.
            if (gridBindHandler != null)
            {
                gridBindHandler(this, EventArgs.Empty);
            }
        }
        /// <summary>
        /// xxGridView.On_RowCreated
        /// <p>Base datarow create ,add image</p>
        /// </summary>
        /// <param name="sender">"sender"</param>
        /// <param name="e">"GridViewRowEventArgs"</param>
        public void On_RowCreated(object sender, GridViewRowEventArgs e)
        {
            string _img = "";

            if (e.Row.RowType == DataControlRowType.Header)
            {
                foreach (DataControlField _field in Columns)
                {
                    if (!string.IsNullOrEmpty(_field.SortExpression))
                    {
                        // The sorted column shows the image for its current direction, and every
                        // other sortable column shows the neutral Sort_Image.
                        if (IsSortedByThisField(_field.SortExpression))
                        {
                            _img = (CurrentSortDirection == "asc") ? Asc_Image : Desc_Image;
                        }
                        else
                        {
                            _img = Sort_Image;
                        }

                        AddSortImage(e.Row, Columns.IndexOf(_field), _img);
                    }
                }
            }
        }

        /// <summary>
        /// GridView ClickPageOperation
        /// </summary>
        /// <param name="e">"e"</param>
        protected override void OnPageIndexChanging(GridViewPageEventArgs e)
        {
            // Base is not called, so PageIndexChanging handlers added by a page do not run. The
            // index is applied here and the rebind is left to GridBindEvent.
            this.PageIndex = e.NewPageIndex;

            if (gridBindHandler != null)
            {
                gridBindHandler(this, EventArgs.Empty);
            }

        }
        #endregion
    }
}
