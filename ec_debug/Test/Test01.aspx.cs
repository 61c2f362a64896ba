/*
 * Code-behind for a page that shows all roles in the gv_main grid, whose sort is set to role_id
 * descending on first load.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;


using ixvaTec.xxControls;

namespace Debug
{
    public partial class Test01 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // The handler is attached on every request, postbacks included, because event
            // subscriptions are not kept between requests.
            gv_main.GridBindEvent += new System.EventHandler(this.GridBind);

            if (!this.Page.IsPostBack)
            {
                gv_main.CurrentSortExpression = "role_id";
                gv_main.CurrentSortDirection = "desc";
                GridBind(gv_main, EventArgs.Empty);
            }

        } //Page_Load

        protected void GridBind(object sender, EventArgs e)
        {
            // An empty search text matches every role with a non-null name.
            List<ec_role> list = RoleService.GetRolesList("");
            DataTable dt = RoleService.GetRoleDT("");
            //-- 数据绑定
           
            gv_main.DataSetSource = list;
            gv_main.OnGridBind<ec_role>();
            
        }
        
    }
}
