/*
 * Runs stored procedures for MRU entries, lookup lists, approval-flow status, mobile error logging
 * and company settings, all through one Core.ClsSQLHelper built from the account id. Reading
 * methods open a connection from that helper and drain a SqlDataReader into a new DataTable, a
 * flag or a single value. They then hand the connection back in a finally block. Writing and
 * scalar methods pass the helper's connection string instead and open no connection here. The
 * error fields are shared by every method and reset at the start of each call, so ErrorFlag must
 * be read after a call and before the next one.
 */
using System;
using System.Data;
using System.Data.SqlClient;

namespace Common
{
    /// <summary>
    /// Data-access helper for one account; every public method clears the error state first and, on
    /// failure, sets ErrorFlag and ErrorLog and returns a sentinel (null, false, -1, 0 or an empty
    /// string) instead of throwing.
    /// </summary>
    class clsCommonDataHelper
    {
        /// <summary>
        /// Created once in the constructor, so every call on one instance runs with the same
        /// account id.
        /// </summary>
        Core.ClsSQLHelper objSql;

        /// <summary>
        /// AccountId is used only to build the helper; the class keeps no other per-account state.
        /// </summary>
        public clsCommonDataHelper(int AccountId)
        {
            objSql = new Core.ClsSQLHelper(AccountId);
        }

        #region "Error"

        /// <summary>
        /// A later call's ClearErrors wipes an earlier failure, so these fields never accumulate
        /// across calls.
        /// </summary>
        bool vErrorFlag;
        string vErrorLog;

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        public bool ErrorFlag
        {
            set { vErrorFlag = value; }
            get { return vErrorFlag; }
        }

        public string ErrorLog
        {
            set { vErrorLog = value; }
            get { return vErrorLog; }
        }

        #endregion

        public DataTable GetRoleMRUList(int vEmpId)
        {
            SqlConnection cn = new SqlConnection();
            try
            {
                ClearErrors();
                DataTable tbl = new DataTable();
                // The columns are typed, so each reader value goes through Convert first. A DBNull
                // in Id, EmpId, ModeId or ADate throws, and the caller gets null rather than a
                // partial table.
                tbl.Columns.Add("Id", typeof(System.Int32));
                tbl.Columns.Add("EmpId", typeof(System.Int32));
                tbl.Columns.Add("Details", typeof(System.String));
                tbl.Columns.Add("ModeId", typeof(System.Int32));
                tbl.Columns.Add("FuncId", typeof(System.String));
                tbl.Columns.Add("ADate", typeof(System.DateTime));

                String vQry = "spGetRoleMRUList";

                SqlParameter[] oParam = new SqlParameter[1];
                // Int arguments in this class are sent as BigInt parameters, which can hold every
                // Int32 value, so no range check is needed on the C# side.
                oParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                oParam[0].Value = vEmpId;

                cn = objSql.OpenDatabaseConnection();
                // The reader uses cn, so all rows must be read and the reader closed before the
                // finally block hands the connection back.
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, oParam);

                while (dr.Read())
                {
                    tbl.Rows.Add(Convert.ToInt32(dr["Id"]),
                                 Convert.ToInt32(dr["EmpId"]),
                                 dr["Details"],
                                 Convert.ToInt32(dr["ModeId"]),
                                 dr["FuncId"],
                                 Convert.ToDateTime(dr["ADate"]));
                }
                dr.Close();
                return tbl;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetRoleMRUList:- " + ex.Message;
                return null;
            }
            finally
            {
                // This runs on both the return path and the catch path, so the connection is
                // handed back even when reading or converting a row fails.
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public bool CheckRoleMRUList(int vEmpId,Int32 vModuleId, string vFunctionId)
        {
            SqlConnection cn = new SqlConnection();
            try
            {
                ClearErrors();
                String vQry = "spCheckRoleMRUList";
                SqlParameter[] oParam = new SqlParameter[3];
                oParam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                oParam[0].Value = vEmpId;
                oParam[1] = new SqlParameter("@ModuleId", SqlDbType.BigInt);
                oParam[1].Value = vModuleId;
                // Because the parameter has Size 50, a longer function id is cut to its first 50
                // characters when sent.
                oParam[2] = new SqlParameter("@FunctionId", SqlDbType.NVarChar, 50);
                oParam[2].Value = vFunctionId;
                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, oParam);
                // The result is inverted: true means the procedure returned no row for this
                // employee, module and function, and false means it returned at least one. The
                // catch block also returns false, so only ErrorFlag separates a failure from a
                // found row.
                if (dr.HasRows)
                {
                    dr.Close();
                    return false;
                }
                else
                {
                    return true;
                }
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_CheckRoleMRUList :" + ex.Message;
                return false;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }


        public bool AddMRUList(Int32 vEmpId, String vDetails, Int32 vModeId, String vFuncId)
        {
            try
            {
                ClearErrors();
                String vQry = "spAddMRUList";
                SqlParameter[] oparam = new SqlParameter[5];
                oparam[0] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                oparam[0].Value = vEmpId;
                // Size 200 means longer details are truncated to 200 characters when sent, not
                // rejected.
                oparam[1] = new SqlParameter("@vDetails", SqlDbType.NVarChar, 200);
                oparam[1].Value = vDetails;
                oparam[2] = new SqlParameter("@vModeId", SqlDbType.BigInt);
                oparam[2].Value = vModeId;
                oparam[3] = new SqlParameter("@vFuncId", SqlDbType.NVarChar, 50);
                oparam[3].Value = vFuncId;
                oparam[4] = new SqlParameter("@ADate", SqlDbType.DateTime);
                // The timestamp comes from the clock of the machine running this code at call
                // time; the caller cannot supply it.
                oparam[4].Value = DateTime.Now;
                // Whatever the helper call returns is ignored, so true means only that no
                // exception was raised.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vQry, oparam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddMRUList :- " + ex.Message;
                return false;
            }
        }


        public bool DeleteMRUList(int vId)
        {
            try
            {
                ClearErrors();
                String vQry = "spDeleteMRUList";
                SqlParameter[] oparam = new SqlParameter[1];
                oparam[0] = new SqlParameter("@Id", SqlDbType.BigInt);
                oparam[0].Value = vId;
                // The entry is chosen by its Id alone. As in AddMRUList, true only means the
                // helper call did not throw.
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vQry, oparam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_DeleteMRUList :- " + ex.Message;
                return false;
            }
        }

        public bool UpdateMRUList(int Id, Int32 vEmpId, String vDetails, Int32 vModeId, String vFuncId)
        {
            try
            {
                ClearErrors();
                // Every field is rewritten, and ADate is reset to the current local time the same
                // way AddMRUList sets it.
                String vQry = "spUpdateMRUList";
                SqlParameter[] oparam = new SqlParameter[6];
                oparam[0] = new SqlParameter("@Id", SqlDbType.BigInt);
                oparam[0].Value = Id;
                oparam[1] = new SqlParameter("@vEmpId", SqlDbType.BigInt);
                oparam[1].Value = vEmpId;
                oparam[2] = new SqlParameter("@vDetails", SqlDbType.NVarChar, 200);
                oparam[2].Value = vDetails;
                oparam[3] = new SqlParameter("@vModeId", SqlDbType.BigInt);
                oparam[3].Value = vModeId;
                oparam[4] = new SqlParameter("@vFuncId", SqlDbType.NVarChar, 50);
                oparam[4].Value = vFuncId;
                oparam[5] = new SqlParameter("@ADate", SqlDbType.DateTime);
                oparam[5].Value = DateTime.Now;
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vQry, oparam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_UpdateMRUList :- " + ex.Message;
                return false;
            }
        }

        public DataTable GetCountryName(String vConName)
        {
            SqlConnection cn=null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                // The columns are untyped, so they hold strings: an Id of 7 from the reader is
                // stored as "7", and callers must parse it back. A DBNull stays DBNull.
                dtable.Columns.Add("ID");
                dtable.Columns.Add("CountryName");
                String vQry = "spGetCountryName";

                SqlParameter[] oParam = new SqlParameter[1];
                oParam[0] = new SqlParameter("@ConName", SqlDbType.NVarChar, 64);
                oParam[0].Value = vConName;

                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, oParam);
                while (dr.Read())
                {
                    // The procedure's Id and Country_Name columns are renamed to ID and
                    // CountryName. If the procedure's output names differ, reading throws and the
                    // call returns null.
                    dtable.Rows.Add(dr["Id"], dr["Country_Name"]);
                }
                dr.Close();
                return dtable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetCountryName :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public DataTable GetCurrencyListLike(String vLikeValue)
        {
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("Id");
                dtable.Columns.Add("Code");
                dtable.Columns.Add("Currency");
                String vQry = "spGetCurrencyListLike";

                SqlParameter[] oParam = new SqlParameter[1];
                // Because the parameter has Size 50, longer search text is cut to its first 50
                // characters when sent.
                oParam[0] = new SqlParameter("@vLike", SqlDbType.NVarChar, 50);
                oParam[0].Value = vLikeValue;

                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, oParam);
                while (dr.Read())
                {
                    dtable.Rows.Add(dr["Id"], dr["Currency_Code"], dr["Currency_Name"]);
                }
                dr.Close();
                return dtable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetCurrencyListLike :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public DataTable FindLeaveDate()
        {
            DataTable dt = new DataTable();
            SqlConnection cn=null;
            try
            {
                ClearErrors();
                // StartDate and LeaveYear are copied into untyped string columns, so callers get
                // text rather than DateTime or numeric values.
                dt.Columns.Add("StartDate");
                dt.Columns.Add("LeaveYear");
                String vQry = "spFindLeaveDate";
                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, null);
                while (dr.Read())
                {
                    dt.Rows.Add(dr["StartDate"], dr["LeaveYear"]);
                }
                dr.Close();
                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_FindLeaveDate : -  " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public DataTable GetTimeZoneLike()
        {
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("ID");
                dtable.Columns.Add("TimeZone");
                String vQry = "spGetTimeZoneLike";

                cn = objSql.OpenDatabaseConnection();
                // No parameter array is passed, so this returns whatever list the procedure
                // produces, in the same ID and TimeZone shape as GetTimeZoneLikeWise.
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, null);

                while (dr.Read())
                {
                    dtable.Rows.Add(dr["Id"], dr["TimeZones"]);
                }
                dr.Close();
                return dtable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetTimeZoneLike :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public DataTable GetTimeZoneLikeWise(String vLikeWise)
        {
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("ID");
                dtable.Columns.Add("TimeZone");
                String vQry = "spGetTimeZoneLikeWise";

                SqlParameter[] vPrm = new SqlParameter[1];
                vPrm[0] = new SqlParameter("@TimeZoneLike", SqlDbType.NVarChar, 50);
                vPrm[0].Value = vLikeWise;
                cn = objSql.OpenDatabaseConnection();
                // This differs from GetTimeZoneLike only in sending @TimeZoneLike. Both results
                // have the same ID and TimeZone columns and can be handled alike.
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, vPrm);

                while (dr.Read())
                {
                    dtable.Rows.Add(dr["Id"], dr["TimeZones"]);
                }
                dr.Close();
                return dtable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetTimeZoneLikeWise :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public DataTable gettimezoneusingbranchid(Int32 vbranchid)
        {
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("TimeZones");
                dtable.Columns.Add("TimeZonesId");
                String vQry = "sp_gettimezoneusingbranchid";

                SqlParameter[] paramarr = new SqlParameter[1];
                paramarr[0] = new SqlParameter("@vbranchid", SqlDbType.BigInt);
                paramarr[0].Value = vbranchid;

                cn = objSql.OpenDatabaseConnection();

                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, paramarr);
                while (dr.Read())
                {
                    // Here the column order is name then id, the reverse of the other time-zone
                    // lookups, so positional access must not assume the same layout.
                    dtable.Rows.Add(dr["TimeZones"], dr["TimeZonesId"]);
                }
                dr.Close();
                return dtable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_gettimezoneusingbranchid " + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public bool AddMobileErrorLog(Int32 vEmpId, DateTime vDateTime, String vMessage)
        {
            try
            {
                ClearErrors();
                String vQry = "spAddMobileErrorLog";
                SqlParameter[] oSqlparam = new SqlParameter[3];

                oSqlparam[0] = new SqlParameter("@EmpId", SqlDbType.BigInt);
                oSqlparam[0].Value = vEmpId;

                oSqlparam[1] = new SqlParameter("@DateTime", SqlDbType.DateTime);
                // The value is given as text with whole seconds, and SqlClient converts it to
                // DateTime when sending, so any fractional seconds of vDateTime are dropped.
                oSqlparam[1].Value = vDateTime.ToString("yyyy-MM-dd HH:mm:ss");

                oSqlparam[2] = new SqlParameter("@Message", SqlDbType.NVarChar, 200);
                oSqlparam[2].Value = vMessage;

                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vQry, oSqlparam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_AddMobileErrorLog :- " + ex.Message;
                return false;
            }
        }
        public int GetApprovalFlowByName(String vName, int vStatus)
        {
            int vStatusFlag = 0;
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("Id");
                dtable.Columns.Add("ApprovalName");
                dtable.Columns.Add("Status");
                dtable.Columns.Add("CreatedBy");
                dtable.Columns.Add("CreatedOn");
                String vQry = "spGetApprovalFlowByName";

                SqlParameter[] oparam = new SqlParameter[2];
                oparam[0] = new SqlParameter("@vName", SqlDbType.NVarChar, 50);
                oparam[0].Value = vName;
                // As a TinyInt, vStatus must lie between 0 and 255. A value such as 300 fails when
                // the parameter is converted, which yields -1 with ErrorFlag set.
                oparam[1] = new SqlParameter("@vStatus", SqlDbType.TinyInt);
                oparam[1].Value = vStatus;

                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, oparam);
                // This is a three-way result: 1 when the procedure returns at least one row, 0
                // when it returns none, and -1 from the catch block on failure.
                if (dr.HasRows)
                {
                    vStatusFlag = 1;
                }
                else
                {
                    vStatusFlag = 0;
                }
                dr.Close();
                return vStatusFlag;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetApprovalFlowByName :" + ex.Message;
                return -1;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public bool UpdateApprovalFlowStatus(String vName, int vStatus)
        {
            try
            {
                ClearErrors();
                String vQry = "spUpdateApprovalFlowStatus";

                SqlParameter[] oparam = new SqlParameter[2];
                oparam[0] = new SqlParameter("@vApprovalName", SqlDbType.NVarChar, 50);
                oparam[0].Value = vName;
                oparam[1] = new SqlParameter("@vStatus", SqlDbType.TinyInt);
                oparam[1].Value = vStatus;
                objSql.ExecuteNonQuery(objSql.connString(), CommandType.StoredProcedure, vQry, oparam);
                return true;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_UpdateApprovalFlowStatus :- " + ex.Message;
                return false;
            }
        }
        public int GetApprovalFlowStatus(String vName)
        {
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("Status");
                String vQry = "spGetApprovalFlowStatus";

                SqlParameter[] oparam = new SqlParameter[1];
                oparam[0] = new SqlParameter("@vApprovalName", SqlDbType.NVarChar, 50);
                oparam[0].Value = vName;

                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry, oparam);
                while (dr.Read())
                {
                    dtable.Rows.Add(dr["Status"]);
                }
                dr.Close();
                // Only the first row is used. The untyped column stores Status as text, so a
                // returned 2 becomes "2" and converts back to 2. With no rows, Rows[0] throws, and
                // a DBNull status cannot be converted; both cases return -1 with ErrorFlag set.
                return Convert.ToInt32(dtable.Rows[0]["Status"]);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "db_GetApprovalFlowStatus :" + ex.Message;
                return -1;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public DataTable GetJobRoleLikeWise(String vLikeWise)
        {
            SqlConnection cn = null;
            DataTable dtable = new DataTable();
            try
            {
                ClearErrors();
                dtable.Columns.Add("Id");
                dtable.Columns.Add("RoleName");
                String vQry = "spGetJobRoleDetails";

                SqlParameter[] oSqlparam = new SqlParameter[1];
                oSqlparam[0] = new SqlParameter("@JobRoleLikeWise",SqlDbType.NVarChar,50);
                oSqlparam[0].Value=vLikeWise;

                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry,oSqlparam);

                while (dr.Read())
                {
                    dtable.Rows.Add(dr["Id"], dr["RoleName"]);
                }
                dr.Close();
                return dtable;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetJobRoleLikeWise :" + ex.Message;
                return null;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public string GetCompanyName()
        {
            SqlConnection cn = null;
            String vCName = String.Empty;
            try
            {
                ClearErrors();
                String vQry = "spGetCompanyDetails";
                cn = objSql.OpenDatabaseConnection();
                SqlDataReader dr = objSql.ExecuteReader(cn, CommandType.StoredProcedure, vQry,null);
                while (dr.Read())
                {
                    // Each row overwrites vCName, so with several rows the last one wins. A DBNull
                    // name, no rows, or a failure all yield an empty string, and only ErrorFlag
                    // separates failure from the others.
                    if (DBNull.Value.Equals(dr["CompanyName"]))
                    {
                        vCName=string.Empty;
                    }
                    else
                    {
                        vCName = Convert.ToString(dr["CompanyName"]);
                    }
                }
                dr.Close();
                return vCName;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetCompanyName :" + ex.Message;
                return String.Empty;
            }
            finally
            {
                objSql.CloseDatabaseConncetion(cn);
            }
        }

        public String GetDateFormate(Int32 vLocaleId)
        {
            try
            {
                ClearErrors();
                String vQry = "spGetDateFormate";
                SqlParameter[] oSQLparam = new SqlParameter[1];
                oSQLparam[0] = new SqlParameter("@LocaleId", SqlDbType.BigInt);
                oSQLparam[0].Value=vLocaleId;

                // Convert.ToString turns a null or DBNull scalar into an empty string. An empty
                // result can therefore mean no format as well as failure, and ErrorFlag tells them
                // apart.
                String vDateFmt = Convert.ToString( objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vQry,oSQLparam));
                return vDateFmt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "DB_GetDateFormate :" + ex.Message;
                return String.Empty;
            }
        }

        public Int32 GetLocaleIdFromCompanyMaster()
        {
            try{
                ClearErrors();
                String vQry = "spGetLocaleIdFromCompanyMaster";
                // Convert.ToInt32 returns 0 for a null scalar but throws on DBNull, which the
                // catch also maps to 0. So 0 means no locale id or a failure, and ErrorFlag
                // distinguishes the two.
                Int32 vLocaleId = Convert.ToInt32(objSql.ExecuteScalar(objSql.connString(), CommandType.StoredProcedure, vQry, null));
                return vLocaleId;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GetLocaleIdFromCompanyMaster :" + ex.Message;
                return 0;
            }
        }
    }
}
