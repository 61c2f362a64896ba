/*
 * Exercises SQLHelper's query, count, existence, update and insert calls and RoleService's name
 * search against a live SQL Server database that holds four roles with ids 1 to 4. Each assertion
 * follows from those fixed rows, so the tests that change data or settings put them back before
 * they end, and other tests count on exactly four roles. Failing statements raise a plain
 * Exception from SQLHelper, while a failed connection surfaces from RoleService as a SqlException.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using Debug;
using Xunit;

namespace ec_tests
{
    /// <summary>
    /// SQLHelper and RoleService against the database that ./site.sh starts (App_Data/ec_role.sql: roles 1 to 4)
    /// </summary>
    public class DataTests
    {
        private static SqlParameter[] Id(int _id)
        {
            return new SqlParameter[] { new SqlParameter("@id", _id) };
        }

        [Fact]
        public void QueriesReturnTheRowsOfAParameterisedSelect()
        {
            // With @id = 2 the rows are roles 1 and 2 in id order, so row index 1 is Editor.
            const string _sql = "select role_id, role_name from ec_role where role_id <= @ID order by role_id";
            DataTable _dt = SQLHelper.ExecuteTable(_sql, Id(2));
            Assert.Equal(2, _dt.Rows.Count);
            Assert.Equal("Editor", _dt.Rows[1]["role_name"]);
            Assert.Equal(2, SQLHelper.ExecuteDS(_sql, Id(2)).Tables[0].Rows.Count);
            // The using block disposes the reader; Id(1) yields exactly one row, so the second
            // Read returns false.
            using (SqlDataReader _reader = SQLHelper.ExecuteReader(_sql, Id(1)))
            {
                Assert.True(_reader.Read());
                Assert.Equal(1, _reader.GetInt32(0));
                Assert.Equal("Administrator", _reader.GetString(1));
                Assert.False(_reader.Read());
            }
        }

        [Fact]
        public void CountAndExist()
        {
            // A null where clause counts the whole table; the filter role_default = 1 matches one
            // role, which RolesWhoseNameContainsTheText shows to be role 3.
            Assert.Equal(4, SQLHelper.ExecuteCount("ec_role", null));
            Assert.Equal(1, SQLHelper.ExecuteCount("ec_role", "role_default = 1"));
            // ExecuteExist takes a count query: role 4 exists and role 5 does not, since the ids
            // stop at 4.
            Assert.True(SQLHelper.ExecuteExist("select count(1) from ec_role where role_id = @id", Id(4)));
            Assert.False(SQLHelper.ExecuteExist("select count(1) from ec_role where role_id = @id", Id(5)));
        }

        [Fact]
        public void ExecuteSqlCountsTheRowsAndExecuteInsertAddsOne()
        {
            // ExecuteSql returns the affected row count; the update writes the names back
            // unchanged but still counts roles 1 and 2.
            Assert.Equal(2, SQLHelper.ExecuteSql("update ec_role set role_name = role_name where role_id <= @id", Id(2)));
            // The keys name the target columns and each parameter carries the value; the read-back
            // below shows the values land by key even though the parameter names x, y, z and w are
            // unrelated.
            Dictionary<string, SqlParameter> _row = new Dictionary<string, SqlParameter>();
            _row.Add("role_id", new SqlParameter("x", 100));
            _row.Add("role_name", new SqlParameter("y", "Tester"));
            _row.Add("role_delete", new SqlParameter("z", true));
            _row.Add("role_default", new SqlParameter("w", false));
            try
            {
                SQLHelper.ExecuteInsert("ec_role", _row);
                DataTable _dt = SQLHelper.ExecuteTable("select * from ec_role where role_id = @id", Id(100));
                Assert.Equal("Tester", _dt.Rows[0]["role_name"]);
                Assert.Equal(true, _dt.Rows[0]["role_delete"]);
            }
            finally
            {
                // The cleanup runs whether or not the checks pass, keeping the table at four roles
                // for CountAndExist and the role searches.
                Assert.Equal(1, SQLHelper.ExecuteSql("delete from ec_role where role_id = @id", Id(100)));
            }
        }

        [Fact]
        public void FailingStatementsThrowTheServersMessage()
        {
            // Assert.Throws matches the exact type, so a bad statement must come back as a plain
            // Exception whose message carries the server's text, not as a SqlException.
            Exception _ex = Assert.Throws<Exception>(() => SQLHelper.ExecuteTable("select * from no_such_table"));
            Assert.Contains("no_such_table", _ex.Message);
            _ex = Assert.Throws<Exception>(() => SQLHelper.ExecuteSP("no_such_procedure"));
            Assert.Contains("Could not find stored procedure 'no_such_procedure'", _ex.Message);
            // With CommandType.StoredProcedure the text is treated as a procedure name, giving the
            // same message as ExecuteSP.
            _ex = Assert.Throws<Exception>(() => SQLHelper.ExecuteReader("no_such_procedure", null, CommandType.StoredProcedure));
            Assert.Contains("Could not find stored procedure 'no_such_procedure'", _ex.Message);
        }

        [Fact]
        public void RolesWhoseNameContainsTheText()
        {
            // The search ignores case: UES matches only Guest, which is role 3 and also the
            // default role.
            List<ec_role> _list = RoleService.GetRolesList("UES");
            Assert.Single(_list);
            Assert.Equal(3, _list[0].role_id);
            Assert.True(_list[0].role_default);
            Assert.False(_list[0].role_delete);
            // The text it matches Editor and Auditor, and an empty text matches all four roles.
            DataTable _dt = RoleService.GetRoleDT("it");
            Assert.Equal(2, _dt.Rows.Count);
            Assert.Equal(4, RoleService.GetRolesList("").Count);
            string _connection = SQLHelper.connectionString;
            // connectionString is static and shared; the new value points at port 1 with a
            // one-second timeout, so opening fails fast. Parallel runs are turned off for the
            // assembly, so no other test sees the changed value, and finally restores it.
            SQLHelper.connectionString = "Data Source=127.0.0.1,1;Connect Timeout=1;User ID=ec_debug;Password=ec_debug";
            try
            {
                // Unlike SQLHelper's statement failures, a failed connection surfaces from
                // RoleService as SqlException itself.
                Assert.Throws<SqlException>(() => RoleService.GetRolesList(""));
            }
            finally
            {
                SQLHelper.connectionString = _connection;
            }
        }
    }
}
