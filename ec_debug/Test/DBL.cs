/*
 * Wraps ADO.NET calls against one SQL Server database whose connection string is read from the
 * "sqlconnectionstring" configuration entry when the class is first used. Each public overload
 * passes its arguments to a three-argument worker. The worker opens a fresh connection, lets
 * PrepareCommand attach the text, connection and parameters, then applies the requested
 * CommandType, runs the command and clears the parameter collection. Each worker except
 * ExecuteReader closes its connection before returning; the reader keeps its connection open until
 * the reader is closed. SqlExceptions reach callers as plain Exceptions that carry only the
 * message.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Data.SqlClient;
using System.Configuration;

namespace Debug
{
    public abstract class SQLHelper
    {

        /// <summary>
        /// 得到web.config里配置项的数据库连接字符串。
        /// </summary>
        public static string connectionString = ConfigurationManager.ConnectionStrings["sqlconnectionstring"].ConnectionString;



        public SQLHelper() { }

        #region -- ExecuteExist--

        /// <summary>
        /// 执行一个SQL查询语句，判断结果是否大于0。
        /// </summary>
        public static bool ExecuteExist(string _sqlstr)
        {
            return ExecuteExist(_sqlstr, null);
        }

        /// <summary>
        /// 以 SqlParameter 类型的参数值执行带格式的 SQL语句
        /// </summary>
        public static bool ExecuteExist(string _sqlstr, SqlParameter[] _params)
        {
            int Result = 0;
            using (SqlConnection conn = new SqlConnection(SQLHelper.connectionString))
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    try
                    {
                        //预处理,并执行Sql
                        PrepareCommand(conn, cmd, null, _sqlstr, _params);
                        // ExecuteScalar returns the first column of the first row; for "select
                        // count(1) from ec_role where role_id = 3" that is 1 when the row exists
                        // and 0 otherwise.
                        object obj = cmd.ExecuteScalar();
                        cmd.Parameters.Clear();
                        // null means the query returned no rows, and DBNull means the first cell
                        // held SQL NULL; both count as not existing.
                        if (object.Equals(obj, null) || object.Equals(obj, System.DBNull.Value))
                        {
                            return false;
                        }
                        // The value is parsed from its text, so any integer column works, but a
                        // non-numeric value throws FormatException, which the SqlException handler
                        // does not catch.
                        Result = int.Parse(obj.ToString());
                        if (Result > 0)
                        {
                            return true;
                        }
                        else
                        {
                            return false;
                        }
                    }
                    catch (SqlException ex)
                    {
                        // Callers get a plain Exception holding only the message, without the
                        // SqlException's error number, so they must catch Exception rather than
                        // SqlException.
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        cmd.Dispose();
                        conn.Close();
                    }
                }
            }
        }
        #endregion

        #region -- ExecuteReader --
        /// <summary>
        /// 执行一个SQL查询语句,返回SqlDataReader对象。
        /// </summary>
        /// <param name="_sqlstr">查询语句</param>
        public static SqlDataReader ExecuteReader(string _sqlstr)
        {
            return ExecuteReader(_sqlstr, null, CommandType.Text);
        }

        /// <summary>
        /// 以 SqlParameter 类型的参数值执行带格式的 SQL语句
        /// </summary>
        public static SqlDataReader ExecuteReader(string _sqlstr, SqlParameter[] _params)
        {
            return ExecuteReader(_sqlstr, _params, CommandType.Text);
        }

        /// <summary>
        /// 以 SqlParameter 类型的参数值执行带格式的 SQL语句
        /// </summary>
        public static SqlDataReader ExecuteReader(string _sqlstr, SqlParameter[] _params, CommandType _cmdtype)
        {
            // There is no using block here because the returned reader takes over the connection.
            SqlConnection conn = new SqlConnection(SQLHelper.connectionString);
            SqlCommand cmd = new SqlCommand();
            try
            {
                //预处理,并执行Sql
                PrepareCommand(conn, cmd, null, _sqlstr, _params);
                cmd.CommandType = _cmdtype;
                // CloseConnection ties the connection to the reader, so the caller must close or
                // dispose the reader, and doing so closes the connection.
                SqlDataReader reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return reader;
            }
            catch (SqlException ex)
            {
                throw new Exception(ex.Message);
            }
        }

        #endregion

        #region -- ExecuteSql --

        public static int ExecuteSP(string _sp)
        {
            return ExecuteSql(_sp, null, CommandType.StoredProcedure);
        }

        public static int ExecuteSP(string _sp, SqlParameter[] _params)
        {
            return ExecuteSql(_sp, _params, CommandType.StoredProcedure);
        }

        /// <summary>
        /// 执行一个SQL语句，以无Parameter形式。
        /// </summary>
        /// <param name="_sqlstr">查询语句</param>
        public static int ExecuteSql(string _sqlstr)
        {
            return ExecuteSql(_sqlstr, null, CommandType.Text);
        }

        /// <summary>
        /// 以 SqlParameter 类型的参数值执行带格式的 SQL语句
        /// </summary>
        public static int ExecuteSql(string _sqlstr, SqlParameter[] _params)
        {
            return ExecuteSql(_sqlstr, _params, CommandType.Text);
        }

        /// <summary>
        /// 以 SqlParameter 类型的参数值执行带格式的 SQL语句
        /// </summary>
        public static int ExecuteSql(string _sqlstr, SqlParameter[] _params, CommandType _cmdtype)
        {
            int Result = 0;
            using (SqlConnection conn = new SqlConnection(SQLHelper.connectionString))
            {
                using (SqlCommand cmd = new SqlCommand())
                {
                    try
                    {
                        //预处理,并执行Sql
                        PrepareCommand(conn, cmd, null, _sqlstr, _params);
                        cmd.CommandType = _cmdtype;
                        // ExecuteNonQuery returns the rows affected by insert, update and delete,
                        // for example 3 for an update that touches three rows, and -1 for other
                        // statements.
                        Result = cmd.ExecuteNonQuery();
                        cmd.Parameters.Clear();
                        return Result;
                    }
                    catch (SqlException ex)
                    {
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        cmd.Dispose();
                        conn.Close();
                    }
                }
            }
        }

        #endregion

        #region -- ExecuteTable --

        public static DataTable ExecuteTable(string _sqlstr)
        {
            return ExecuteTable(_sqlstr, null, CommandType.Text);
        }

        public static DataTable ExecuteTable(string _sqlstr, SqlParameter[] _params)
        {
            return ExecuteTable(_sqlstr, _params, CommandType.Text);
        }

        public static DataTable ExecuteTable(string _sqlstr, SqlParameter[] _params, CommandType _cmdtype)
        {
            DataTable dt = new DataTable();
            using (SqlConnection conn = new SqlConnection(SQLHelper.connectionString))
            {
                SqlCommand cmd = new SqlCommand();
                // PrepareCommand has already opened the connection, so Fill leaves it open and the
                // finally block closes it.
                PrepareCommand(conn, cmd, null, _sqlstr, _params);
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    // SelectCommand is the same cmd object, so this overrides the Text type that
                    // PrepareCommand set.
                    da.SelectCommand.CommandType = _cmdtype;
                    try
                    {
                        // Only the first result set goes into dt; an empty result still gives the
                        // columns but no rows.
                        da.Fill(dt);
                        cmd.Parameters.Clear();
                        return dt;
                    }
                    catch (SqlException ex)
                    {
                        throw new Exception(ex.Message);
                    }
                    finally
                    {
                        da.Dispose();
                        cmd.Dispose();
                        conn.Close();
                    }
                }
            }
        }
        #endregion

        #region -- ExecuteDS --
        /// <summary>
        /// Fills a DataSet, so a batch or procedure that returns several result sets yields one
        /// table per set.
        /// </summary>
        public static DataSet ExecuteDS(string _sqlstr)
        {
            return ExecuteDS(_sqlstr, null, CommandType.Text);
        }

        public static DataSet ExecuteDS(string _sqlstr, SqlParameter[] _params)
        {
            return ExecuteDS(_sqlstr, _params, CommandType.Text);
        }

        public static DataSet ExecuteDS(string _sqlstr, SqlParameter[] _params, CommandType _cmdtype)
        {
            DataSet ds = new DataSet();
            using (SqlConnection conn = new SqlConnection(SQLHelper.connectionString))
            {
                SqlCommand cmd = new SqlCommand();
                PrepareCommand(conn, cmd, null, _sqlstr, _params);
                using (SqlDataAdapter da = new SqlDataAdapter(cmd))
                {
                    da.SelectCommand.CommandType = _cmdtype;
                    try
                    {
                        da.Fill(ds);
                        cmd.Parameters.Clear();
                        return ds;
                    }
                    catch (SqlException ex)
                    {
                        throw new Exception(ex.Message);
                    }
                    finally
                    {

                        da.Dispose();
                        cmd.Dispose();
                        conn.Close();
                    }
                }
            }
        }
        #endregion

        #region -- Execute Count --

        /// <summary>
        /// 执行指定条件的记录数
        /// </summary>
        /// <param name="_table">表名（可 INNER JOIN ...）</param>
        /// <param name="_where">查询条件（where (exists (select... ) or ...) ）</param>
        /// <returns></returns>
        public static int ExecuteCount(string _table, string _where)
        {
            // The table and condition are joined into the statement as given, so _table may carry
            // joins and _where any predicate; ("ec_role", "role_delete = 0") gives "select
            // count(1) from ec_role where role_delete = 0". A null or empty condition counts every
            // row.
            string sql = "select count(1) from " + _table;
            if (!string.IsNullOrEmpty(_where))
                sql += " where " + _where;

            DataSet ds = SQLHelper.ExecuteDS(sql);

            // A count query returns one row even when nothing matches, and that row holds 0.
            if (ds.Tables[0].Rows.Count > 0)
            {
                return int.Parse(ds.Tables[0].Rows[0][0].ToString());
            }
            return 0;
        }

        #endregion

        #region -- ExecuteInsert --
        /// <summary>
        /// 插入一行：每个键为列名，其 SqlParameter 为该列的值。
        /// </summary>
        public static void ExecuteInsert(string _table, System.Collections.Generic.Dictionary<string, SqlParameter> _dictParams)
        {
            // The array holds the same SqlParameter references as the dictionary, so the renaming
            // below still reaches them.
            SqlParameter[] _params = new SqlParameter[_dictParams.Count];
            _dictParams.Values.CopyTo(_params, 0);
            foreach (string _column in _dictParams.Keys)
            {
                // Each parameter's name is overwritten in place with "@" plus its key, which
                // changes the caller's objects and drops any earlier name.
                _dictParams[_column].ParameterName = "@" + _column;
            }
            // Keys role_name and role_default build "insert into T (role_name,role_default) values
            // (@role_name,@role_default)". The literal supplies the first "@" and the separator
            // supplies the rest. Parameters bind by name, so the order of the array doesn't
            // matter.
            ExecuteSql("insert into " + _table + " (" + string.Join(",", _dictParams.Keys) + ") values (@" + string.Join(",@", _dictParams.Keys) + ")", _params);
        }
        #endregion


        #region -- Private Method --

        /// <summary>
        /// 预处理SqlCommand,Connection,Transaction及附加SqlParameter数组
        /// </summary>
        private static void PrepareCommand(SqlConnection _conn, SqlCommand _cmd, SqlTransaction _trans, string _cmdText, SqlParameter[] _cmdParams)
        {
            if (_conn.State != ConnectionState.Open)
            { _conn.Open(); }
            _cmd.Connection = _conn;
            _cmd.CommandText = _cmdText;
            // Every call resets the type to Text, so workers that accept a CommandType set it
            // after this call. Setting it earlier would run a stored procedure name as plain text.
            _cmd.CommandType = CommandType.Text;
            // Every caller passes null, so no command here joins a transaction.
            if (_trans != null)
            {
                _cmd.Transaction = _trans;
            }
            if (_cmdParams != null)
            {
                // AddRange throws if a parameter still belongs to another command's collection,
                // which is why each worker clears its collection after running.
                _cmd.Parameters.AddRange(_cmdParams);
            }

        }

        #endregion

        #region -- 静态方法 --

        /// <summary>
        /// 空值 System.DBNull.Value
        /// </summary>
        /// <param name="_obj">传递参数数</param>
        /// <returns>根据参数数返回DBNull,或参数本身</returns>
        public static object GetValueOfNull(object _obj)
        {
            // A SqlParameter whose Value is null counts as not supplied, while DBNull.Value sends
            // SQL NULL. For example, GetValueOfNull(null) returns DBNull.Value and
            // GetValueOfNull("") returns "".
            if (_obj != null)
            {
                return _obj;
            }
            else
            {
                return System.DBNull.Value;
            }
        }


        #endregion
    }
}
