/*
 * Holds the helpers called by the grid's event handlers. They add header sort images, test whether
 * a column is the sorted one, insert the checkbox column and register its embedded script. Two
 * ITemplate classes build that column. Each data cell gets a server CheckBox, and the header gets
 * a plain HTML checkbox with a fixed id whose click calls a client function.
 */
using System;

using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace ixvaTec.xxControls
{
    public partial class xxGridView
    {
        #region other Function
        /// <summary>
        /// xxGridView.AddSortImage
        /// </summary>
        /// <param name="_row">"_row"</param>
        /// <param name="_colIndex">"_colIndex"</param>
        /// <param name="_currImage">"_currImage"</param>
        private void AddSortImage(GridViewRow _row, int _colIndex, string _currImage)
        {
            // Columns.IndexOf gives -1 for a field not in the collection. Such a field gets no
            // image.
            if (-1==_colIndex)
            {
                return;
            }

            System.Web.UI.WebControls.Image _img = new System.Web.UI.WebControls.Image();
            _img.ImageUrl = _currImage;
            // Position 1 puts the image after the cell's first control. The cell must already hold
            // at least one control, or AddAt throws.
            _row.Cells[_colIndex].Controls.AddAt(1,_img);
        }
        /// <summary>
        /// xxGridView.IsSortedByThisField
        /// </summary>
        /// <param name="strSortExpression">"SortExpression"</param>
        /// <returns>limit True False</returns>
        private bool IsSortedByThisField(string strSortExpression)
        {
            // The comparison ignores case, so a header expression "price " matches a stored
            // "Price".
            return (CurrentSortExpression.ToLower()  == strSortExpression.Trim().ToLower());
        }
        /// <summary>
        /// xxGridView.AddSelectColumn
        /// </summary>
        private void AddSelectColumn()
        {
            TemplateField _tField = new TemplateField();
            _tField.ItemTemplate = new xxGridColumnTemplate();
            _tField.HeaderTemplate = new xxGridHeaderTemplate();
            // The column is inserted at the same index that MultiSelectedItem reads. An index
            // larger than the column count makes Insert throw.
            Columns.Insert(AllowMultiSelectColumn, _tField);
        }
        /// <summary>
        /// xxGridView.RegisterJS
        /// </summary>
        private void RegisterJS()
        {
            // The name must match a resource embedded in the assembly that holds this type.
            // Registering the same type and name again outputs the script only once.
            csManager.RegisterClientScriptResource(this.GetType(), "ixvaTec.xxControls.xxGridViewJS.js");

        }
        #endregion
    }

    /// <summary>
    /// xxGridColumnTemplate.cs
    /// </summary>
    public class xxGridColumnTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            CheckBox _cb = new CheckBox();
            _cb.ID = "FarGV_ColumnSelector";
            // AutoID gives each row's checkbox its own generated id, even though all of them share
            // this ID.
            _cb.ClientIDMode = ClientIDMode.AutoID;
            _cb.CssClass = "far_rowsselector";
            // Inserting at position 0 is what lets MultiSelectedItem find the checkbox at
            // Controls[0].
            container.Controls.AddAt(0,_cb);
        }
    }

    /// <summary>
    /// xxGridHeaderTemplate.cs
    /// </summary>
    public class xxGridHeaderTemplate : ITemplate
    {
        public void InstantiateIn(Control container)
        {
            HtmlInputCheckBox _cb = new HtmlInputCheckBox();
            
            _cb.ID = "FarGV_ColumnSelectorAll";
            // Static mode renders the id exactly as given, without the prefixes of the naming
            // containers.
            _cb.ClientIDMode = System.Web.UI.ClientIDMode.Static;
            // Clicking runs a client function by name, so that function must exist on the page.
            _cb.Attributes["onclick"] = "FarGridView_ColumnSelectorAll();";

            container.Controls.Add(_cb);
        }
    }
}
