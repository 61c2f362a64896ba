/*
 * Looks up roles whose role_name contains a search text and returns them either as ec_role objects
 * or as the raw DataTable from SQLHelper.ExecuteTable. Both public methods build the same
 * parameterized LIKE query. The list form goes through GetRoleListBySql, which maps each row onto
 * an ec_role.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace Debug
{
    public class RoleService
    {
        public static List<ec_role> GetRolesList(string _searchstr)
        {
            string _sql = "select * from ec_role where role_name like @searchstr";
            // The % wrapping makes a substring match: "adm" becomes "%adm%", and "" becomes "%%",
            // which matches every non-null name. A % or _ in the input also acts as a wildcard.
            _searchstr = "%" + _searchstr + "%";
            SqlParameter[] _params =
                       {
                           new SqlParameter("searchstr",_searchstr)
                       };
            return GetRoleListBySql(_sql, _params);

        }

        public static DataTable GetRoleDT(string _searchstr)
        {
            string _sql = "select * from ec_role where role_name like @searchstr";
            _searchstr = "%" + _searchstr + "%";
            SqlParameter[] _params =
                       {
                           new SqlParameter("searchstr",_searchstr)
                       };
            DataTable dt = new DataTable("ec_role");
            dt = SQLHelper.ExecuteTable(_sql, _params);
            return dt;

        }

        private static List<ec_role> GetRoleListBySql(string _sql, SqlParameter[] _params)
        {
            List<ec_role> list = new List<ec_role>();
            DataTable dt = new DataTable("ec_role");
            try
            {
                if (_params == null)
                {
                    dt = SQLHelper.ExecuteTable(_sql);
                }
                else
                {
                    dt = SQLHelper.ExecuteTable(_sql, _params);
                }

                ec_role role;
                foreach (DataRow dr in dt.Rows)
                {
                    role = new ec_role();
                    // Each value is converted through its text, so a NULL cell becomes "" and
                    // Convert throws FormatException; bit columns give "True" or "False", which
                    // Convert.ToBoolean accepts.
                    role.role_id = Convert.ToInt32(dr["role_id"].ToString());
                    role.role_name = dr["role_name"].ToString();
                    role.role_permission = dr["role_permission"].ToString();
                    role.role_delete = Convert.ToBoolean(dr["role_delete"].ToString());
                    role.role_default = Convert.ToBoolean(dr["role_default"].ToString());

                    list.Add(role);
                }
            }
            catch { throw; }
            return list;


        }
    }
}
