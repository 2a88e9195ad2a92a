using System;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using Common;
using SqlServerStandIn;
using Xunit;

namespace Common.Tests
{
    /// <summary>Starts the SQL Server stand-in of stubs/ on a free loopback port.</summary>
    public class SqlServerFixture
    {
        /// <summary>
        /// Port 0 lets Start pick a free port; the server's threads are background threads, so the
        /// server ends with the test process.
        /// </summary>
        readonly int port = new TdsServer(Path.Combine(AppContext.BaseDirectory, "schema.sql")).Start(0);
        int lastAccount;

        /// <summary>Points COMMON_SQL_CONNECTION at the stand-in; returns an account with an empty database.</summary>
        public int NewAccount()
        {
            Environment.SetEnvironmentVariable("COMMON_SQL_CONNECTION",
                "Server=127.0.0.1," + port + ";Database=Account{0};User Id=sa;Password=x");
            return ++lastAccount;
        }

        /// <summary>Runs parameterised SQL (@p0, @p1, ...) on the account's database.</summary>
        public object Sql(int account, string sql, params object[] values)
        {
            // This uses the same {0} substitution as ClsSQLHelper.connString, so the fixture reads
            // and writes the same database as the code under test.
            string connection = Environment.GetEnvironmentVariable("COMMON_SQL_CONNECTION").Replace("{0}", account.ToString());
            using (SqlConnection cn = new SqlConnection(connection))
            {
                cn.Open();
                SqlCommand cmd = new SqlCommand(sql, cn);
                for (int i = 0; i < values.Length; i++) cmd.Parameters.AddWithValue("@p" + i, values[i]);
                return cmd.ExecuteScalar();
            }
        }
    }

    /// <summary>Tests that set COMMON_SQL_CONNECTION run one at a time in this collection.</summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection : ICollectionFixture<SqlServerFixture> { }

    [Collection("Database")]
    public class DatabaseTests
    {
        readonly SqlServerFixture db;

        public DatabaseTests(SqlServerFixture db) { this.db = db; }

        static string[] Column(DataTable tbl, string name)
        {
            // Sorting makes the assertions independent of the row order a query returns; a DBNull
            // value becomes "" through Convert.ToString.
            return tbl.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[name])).OrderBy(v => v).ToArray();
        }

        /// <summary>Time zones 1, India Standard Time, and 2, UTC.</summary>
        void AddTimeZones(int account)
        {
            // Both rows go in one statement, in this order, so their ids are 1 and 2, the
            // TimeZoneId values that the branch rows refer to.
            db.Sql(account, "INSERT INTO TimeZoneMaster (TimeZones, TimeZonesId) VALUES (@p0, @p1), (@p2, @p3)",
                "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi", "India Standard Time", "(GMT) Coordinated Universal Time", "UTC");
        }

        [Fact]
        public void The_recently_used_list_keeps_the_four_newest_items()
        {
            clsComman c = new clsComman(db.NewAccount());
            // After five adds the first item is gone: Item 1 is dropped when Item 5 arrives,
            // leaving Items 2 to 5. The ErrorLog argument is only shown when the assertion fails.
            for (int i = 1; i <= 5; i++) Assert.True(c.MaintainMRUList(7, "Item " + i, i, "F" + i), c.ErrorLog);

            Assert.Equal(new[] { "Item 2", "Item 3", "Item 4", "Item 5" }, Column(c.GetRoleMRUList(7), "Details"));

            // The Details text differs, yet 5 with "F5" counts as already listed, so the call
            // returns false without setting ErrorFlag, and the list keeps four rows.
            Assert.False(c.MaintainMRUList(7, "Item 5 again", 5, "F5"));
            Assert.False(c.ErrorFlag);
            Assert.Equal(4, c.GetRoleMRUList(7).Rows.Count);
        }

        [Fact]
        public void Recently_used_items_are_updated_and_deleted()
        {
            clsComman c = new clsComman(db.NewAccount());
            Assert.True(c.AddMRUList(7, "Old", 1, "F1"));
            Assert.True(c.AddMRUList(7, "Gone", 2, "F2"));
            DataTable list = c.GetRoleMRUList(7);
            // The cast needs the Id column to come back as int from GetRoleMRUList.
            int oldId = (int)list.Select("Details = 'Old'")[0]["Id"];
            int goneId = (int)list.Select("Details = 'Gone'")[0]["Id"];

            Assert.True(c.UpdateMRUList(oldId, 7, "New", 9, "F9"));
            Assert.True(c.DeleteMRUList(goneId));

            DataRow row = c.GetRoleMRUList(7).Rows.Cast<DataRow>().Single();
            // Only the first five columns are compared, so later columns such as the date are not
            // checked.
            Assert.Equal(new object[] { oldId, 7, "New", 9, "F9" }, row.ItemArray.Take(5));
            Assert.True(c.CheckRoleMRUList(7, 2, "F2"));
        }

        [Fact]
        public void Look_ups_find_the_matching_rows()
        {
            int account = db.NewAccount();
            foreach (string name in new[] { "India", "Indonesia", "Japan" }) db.Sql(account, "INSERT INTO Country (Country_Name) VALUES (@p0)", name);
            db.Sql(account, "INSERT INTO Currency (Currency_Code, Currency_Name) VALUES (@p0, @p1), (@p2, @p3), (@p4, @p5)",
                "INR", "Indian Rupee", "IDR", "Indonesian Rupiah", "USD", "US Dollar");
            AddTimeZones(account);
            foreach (string role in new[] { "Developer", "Senior Developer", "Manager" }) db.Sql(account, "INSERT INTO JobRole (RoleName) VALUES (@p0)", role);
            clsComman c = new clsComman(account);

            // "Ind" matches India and Indonesia but not Japan.
            Assert.Equal(new[] { "India", "Indonesia" }, Column(c.GetCountryName("Ind"), "CountryName"));
            // "Rup" matches the names Indian Rupee and Indonesian Rupiah; sorted by code, IDR
            // comes before INR.
            Assert.Equal(new[] { "IDR", "INR" }, Column(c.GetCurrencyListLike("Rup"), "Code"));
            Assert.Equal(2, c.GetTimeZoneLike().Rows.Count);
            Assert.Equal(new[] { "(GMT+05:30) Chennai, Kolkata, Mumbai, New Delhi" }, Column(c.GetTimeZoneLikeWise("Kolkata"), "TimeZone"));
            // "Developer" also matches "Senior Developer", so the search is not an exact match.
            Assert.Equal(new[] { "Developer", "Senior Developer" }, Column(c.GetJobRoleDetail("Developer"), "RoleName"));
        }

        [Fact]
        public void The_leave_year_starts_on_the_stored_day()
        {
            int account = db.NewAccount();
            db.Sql(account, "INSERT INTO LeaveSetting (StartDate, LeaveYear) VALUES (@p0, @p1)", "1,April", 2026);
            clsComman c = new clsComman(account);

            DataRow row = c.FindLeaveDate().Rows[0];
            // The year inserted as the number 2026 comes back as the text "2026".
            Assert.Equal(new object[] { "1,April", "2026" }, row.ItemArray);
            // "1,April" with the year 2026 gives 1 April 2026.
            Assert.Equal(new DateTime(2026, 4, 1), c.GetStartDateOfYear());
        }

        [Fact]
        public void A_branch_local_time_follows_its_time_zone()
        {
            int account = db.NewAccount();
            AddTimeZones(account);
            db.Sql(account, "INSERT INTO Branch (BranchName, TimeZoneId) VALUES (@p0, 1), (@p1, 2)", "Pune", "London");
            clsComman c = new clsComman(account);

            // Branch 1, Pune, uses time zone 1 at UTC+5:30; branch 2, London, uses time zone 2 at
            // UTC.
            foreach ((int branch, double hours) in new[] { (1, 5.5), (2, 0.0) })
            {
                DateTime local = DateTime.ParseExact(c.GetTimeZoneUsingBranchId(branch), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
                // The one-minute window allows for time passing during the call. At 10:00 UTC, for
                // example, branch 1 must read between 15:29 and 15:31.
                Assert.InRange((local - DateTime.UtcNow.AddHours(hours)).TotalMinutes, -1, 1);
            }
        }

        [Fact]
        public void Mobile_error_logs_are_stored_from_json()
        {
            int account = db.NewAccount();
            clsComman c = new clsComman(account);

            // EmpId is accepted both as the number 5 and as the string "6", and the date is given
            // as text.
            Assert.True(c.AddMobileErrorLogFromJSon("[{\"EmpId\":5,\"DateTime\":\"2026-12-13 10:20:30\",\"ErrorMessage\":\"Crash\"}," +
                "{\"EmpId\":\"6\",\"DateTime\":\"2026-12-13 11:00:00\",\"ErrorMessage\":\"Timeout\"}]"), c.ErrorLog);
            Assert.Equal(2L, db.Sql(account, "SELECT COUNT(*) FROM MobileErrorLog"));
            // ErrorMessage is stored as Message, and the DateTime text is stored as the
            // ErrorDateTime value it names.
            Assert.Equal(1L, db.Sql(account, "SELECT COUNT(*) FROM MobileErrorLog WHERE EmpId = 5 AND Message = @p0 AND ErrorDateTime = @p1",
                "Crash", new DateTime(2026, 12, 13, 10, 20, 30)));

            // Truncated JSON makes the call return false and set ErrorFlag instead of throwing.
            Assert.False(c.AddMobileErrorLogFromJSon("[{\"EmpId\":"));
            Assert.True(c.ErrorFlag);
        }

        [Fact]
        public void An_approval_flow_is_found_by_name_and_status_and_its_status_changes()
        {
            int account = db.NewAccount();
            db.Sql(account, "INSERT INTO ApprovalFlow (ApprovalName, Status, CreatedBy, CreatedOn) VALUES (@p0, 1, 3, @p1)", "Leave", DateTime.Now);
            clsComman c = new clsComman(account);

            // The call returns 1 when both the name and the status match and 0 when only the
            // status differs.
            Assert.Equal(1, c.GetApprovalFlowByName("Leave", 1));
            Assert.Equal(0, c.GetApprovalFlowByName("Leave", 2));
            Assert.True(c.UpdateApprovalFlowStatus("Leave", 2));
            Assert.Equal(2, c.GetApprovalFlowStatus("Leave"));
        }

        [Fact]
        public void The_company_locale_gives_its_date_format()
        {
            int account = db.NewAccount();
            db.Sql(account, "INSERT INTO LocaleMaster (DateFormat) VALUES (@p0), (@p1)", "dd/mm/yyyy", "mm/dd/yyyy");
            db.Sql(account, "INSERT INTO CompanyMaster (CompanyName, LocaleId) VALUES (@p0, 2)", "Acme");
            clsComman c = new clsComman(account);

            Assert.Equal(2, c.GetLocaleIdFromCompanyMaster());
            Assert.Equal("mm/dd/yyyy", c.GetDateFormate(2));
            // An unknown locale id gives "" and sets ErrorFlag.
            Assert.Equal("", c.GetDateFormate(9));
            Assert.True(c.ErrorFlag);
        }

        [Fact]
        public void With_the_database_down_data_calls_fail_with_their_error()
        {
            // Nothing listens on port 1, and Connect Timeout=2 keeps each failing call to about
            // two seconds.
            Environment.SetEnvironmentVariable("COMMON_SQL_CONNECTION",
                "Server=127.0.0.1,1;Database=Account{0};User Id=sa;Password=x;Connect Timeout=2");
            clsComman c = new clsComman(1);

            Assert.Null(c.GetCountryName("In"));
            Assert.True(c.ErrorFlag);
            // A failed call returns null and leaves an ErrorLog that starts with the method's name
            // followed by " :".
            Assert.StartsWith("GetCountryName :", c.ErrorLog);

            Assert.Equal("", c.GetDateFormate(1));
            Assert.True(c.ErrorFlag);
        }
    }
}
