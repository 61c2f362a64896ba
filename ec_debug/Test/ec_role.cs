/*
 * Holds one row of the ec_role table; RoleService fills its properties from the matching columns.
 */
namespace Debug
{
    /// <summary>
    /// role 的摘要说明
    /// </summary>
    public class ec_role
    {
        #region 数据表的字段
        public int role_id { get; set; }
        public string role_name { get; set; }
        public string role_permission { get; set; }
        public bool role_delete { get; set; }
        public bool role_default { get; set; }



        #endregion
        /// <summary>
        /// The defaults give an id of 0 and an empty permission string, while role_name stays null.
        /// </summary>
        public ec_role()
        {
            role_id = 0;
            role_delete = false;
            role_default = false;
            role_permission = "";
            
        }
    }
}
