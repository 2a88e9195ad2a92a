/*
 * Builds SQL Server connections and commands for one account, with the connection string taken
 * from the process setting. ExecuteReader works on a connection the caller opened with
 * OpenDatabaseConnection and must later pass to CloseDatabaseConncetion. ExecuteNonQuery and
 * ExecuteScalar open and dispose their own connection from a string the caller hands in. Each of
 * the three execute methods builds its command through CreateCommand.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Core
{
    /// <summary>
    /// Runs commands against one account's SQL Server database. The connection string comes from
    /// the setting COMMON_SQL_CONNECTION, with {0} in it replaced by the account id. Failures throw;
    /// the callers catch them.
    /// </summary>
    class ClsSQLHelper
    {
        int vAccountId;

        public ClsSQLHelper(int AccountId)
        {
            vAccountId = AccountId;
        }

        public string connString()
        {
            string vSetting = Environment.GetEnvironmentVariable("COMMON_SQL_CONNECTION");
            if (string.IsNullOrEmpty(vSetting))
            {
                throw new Exception("The setting COMMON_SQL_CONNECTION is not set");
            }
            // With the setting "Server=x;Database=Account{0}" and account 7, this gives
            // "Server=x;Database=Account7"; a setting without {0} gives every account the same
            // string.
            return vSetting.Replace("{0}", vAccountId.ToString());
        }

        public SqlConnection OpenDatabaseConnection()
        {
            SqlConnection cn = new SqlConnection(connString());
            cn.Open();
            return cn;
        }

        /// <summary>
        /// Leaves the connection open for the reader; the caller closes it.
        /// </summary>
        public SqlDataReader ExecuteReader(SqlConnection cn, CommandType cmdType, string cmdText, SqlParameter[] cmdParams)
        {
            return CreateCommand(cn, cmdType, cmdText, cmdParams).ExecuteReader();
        }

        public void CloseDatabaseConncetion(SqlConnection cn)
        {
            // The null check lets a caller pass a connection variable that was never assigned, as
            // when OpenDatabaseConnection threw.
            if (cn != null)
            {
                cn.Close();
            }
        }

        public int ExecuteNonQuery(string vConnString, CommandType cmdType, string cmdText, SqlParameter[] cmdParams)
        {
            using (SqlConnection cn = new SqlConnection(vConnString))
            {
                cn.Open();
                // The count is read before the using block disposes the connection, so the caller
                // gets it even though the connection is closed on return.
                return CreateCommand(cn, cmdType, cmdText, cmdParams).ExecuteNonQuery();
            }
        }

        public object ExecuteScalar(string vConnString, CommandType cmdType, string cmdText, SqlParameter[] cmdParams)
        {
            using (SqlConnection cn = new SqlConnection(vConnString))
            {
                cn.Open();
                return CreateCommand(cn, cmdType, cmdText, cmdParams).ExecuteScalar();
            }
        }

        SqlCommand CreateCommand(SqlConnection cn, CommandType cmdType, string cmdText, SqlParameter[] cmdParams)
        {
            SqlCommand cmd = new SqlCommand(cmdText, cn);
            cmd.CommandType = cmdType;
            if (cmdParams != null)
            {
                // The parameter objects themselves are attached, so a SqlParameter already held by
                // another command's collection makes AddRange throw.
                cmd.Parameters.AddRange(cmdParams);
            }
            return cmd;
        }
    }
}
