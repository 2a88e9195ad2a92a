/*
 * Covers ClsJson and clsComman methods that need neither the database nor a mail server, so these
 * classes carry no Collection attribute. JsonDiffTests turns one-row tables into JSON and diffs
 * the results. DateTests checks that display text parses back into the same value and that locale
 * formats follow the format string. HelperTests covers id-list XML, random passwords, hashing,
 * links and paths.
 */
using System;
using System.Data;
using System.Linq;
using Common;
using Xunit;

namespace Common.Tests
{
    public class JsonDiffTests
    {
        /// <summary>
        /// Builds a table with two string columns and an int Age column. Each params array becomes
        /// one row, with its values in column order.
        /// </summary>
        static DataTable Table(params object[][] rows)
        {
            DataTable tbl = new DataTable();
            tbl.Columns.Add("Name");
            tbl.Columns.Add("City");
            tbl.Columns.Add("Age", typeof(int));
            foreach (object[] row in rows) tbl.Rows.Add(row);
            return tbl;
        }

        [Fact]
        public void CompareJsonData_lists_only_the_changed_fields()
        {
            ClsJson json = new ClsJson();
            DataTable oldRow = Table(new object[] { "Asha", "Pune", 30 });
            // The keys follow the column order, and CompareJsonData compares only the fields named
            // in keys.
            string[] keys = json.GenerateJsonKey(oldRow);
            string oldJson = json.GenerateJsonString(oldRow);
            string newJson = json.GenerateJsonString(Table(new object[] { "Asha", "Delhi", 31 }));

            // Worked example: Name stays "Asha" and is left out. City goes from Pune to Delhi and
            // Age from 30 to 31, giving two rows in key order, each with the field name in Type.
            DataTable diff = json.CompareJsonData(keys, oldJson, newJson);

            Assert.Equal(new[] { "Name", "City", "Age" }, keys);
            Assert.Equal(new[] { "City|Pune|Delhi", "Age|30|31" },
                diff.Rows.Cast<DataRow>().Select(r => r["Type"] + "|" + r["Oldvalue"] + "|" + r["NewValue"]));
            Assert.False(json.ErrorFlag);
        }

        [Fact]
        public void A_two_row_table_or_malformed_json_gives_null_with_ErrorFlag()
        {
            ClsJson json = new ClsJson();
            // GenerateJsonString accepts a single row only. Two rows give null and set ErrorFlag
            // rather than throwing.
            Assert.Null(json.GenerateJsonString(Table(new object[] { "A", "B", 1 }, new object[] { "C", "D", 2 })));
            Assert.True(json.ErrorFlag);

            // Resets the flag so the next assertions judge the second call alone.
            json.ClearErrors();
            // Truncated old JSON must fail the same way, and ErrorLog must start with the method
            // name.
            Assert.Null(json.CompareJsonData(new[] { "Name" }, "{\"Name\":", "{\"Name\":\"x\"}"));
            Assert.True(json.ErrorFlag);
            Assert.StartsWith("CompareJsonData", json.ErrorLog);
        }
    }

    public class DateTests
    {
        /// <summary>
        /// Account 1 is only a constructor argument, and none of these tests reach the database.
        /// </summary>
        readonly clsComman c = new clsComman(1);

        [Fact]
        public void Dates_times_and_date_times_come_back_from_their_display_text()
        {
            DateTime day = new DateTime(2026, 12, 13);
            DateTime moment = new DateTime(2026, 12, 13, 10, 20, 30);

            Assert.Equal("13/12/2026", c.DisplayDate(day));
            Assert.Equal(day, c.StoreDate(c.DisplayDate(day)));
            Assert.Equal("13/12/2026 10:20:30", c.DisplayDateTime(moment));
            Assert.Equal(moment, c.StoreDateTime("13/12/2026 10:20:30"));
            Assert.Equal(new DateTime(2026, 12, 5, 10, 20, 30), c.StoreDateTime("05/12/2026 10:20:30"));
            Assert.Equal("10:20:30", c.DisplayTime(moment));
            Assert.Equal(moment.TimeOfDay, c.StoreTime(c.DisplayTime(moment)).TimeOfDay);
        }

        [Fact]
        public void Text_that_is_no_date_gives_each_Store_method_its_fallback()
        {
            // When parsing fails, StoreDate and StoreDateTime return DateTime.MinValue, while
            // StoreTime returns 1 January 1900 instead.
            Assert.Equal(new DateTime(1, 1, 1), c.StoreDate("no date"));
            Assert.Equal(new DateTime(1, 1, 1), c.StoreDateTime("no date"));
            Assert.Equal(new DateTime(1900, 1, 1), c.StoreTime("no date"));
        }

        [Fact]
        public void Locale_formats_follow_the_company_date_format()
        {
            DateTime d = new DateTime(2026, 3, 14, 9, 5, 7);
            // All six methods share the (int, string, DateTime) to string shape, so one list runs
            // them against the same inputs.
            Func<int, string, DateTime, string>[] methods =
            {
                c.DisplayDateTimeFormate, c.DisplayDashDateTimeFormate, c.DisplayDateFormate,
                c.DisplayDateFormateShort, c.DisplayDashDateFormate, c.DisplayDateFormatMMDD
            };
            string[] dayFirst = { "14/03/2026 09:05:07", "14-03-2026 09:05:07", "14/03/2026", "14/03/26", "14-03-2026", "14/03" };
            string[] monthFirst = { "03/14/2026 09:05:07", "03-14-2026 09:05:07", "03/14/2026", "03/14/26", "03-14-2026", "03/14" };

            Assert.Equal(dayFirst, methods.Select(m => m(1, "dd/mm/yyyy", d)));
            Assert.Equal(monthFirst, methods.Select(m => m(1, "mm/dd/yyyy", d)));
            // An unfamiliar format such as yyyy.mm.dd is not reproduced; it gives the same
            // day-first output as dd/mm/yyyy.
            Assert.Equal(dayFirst, methods.Select(m => m(1, "yyyy.mm.dd", d)));
        }
    }

    public class HelperTests
    {
        readonly clsComman c = new clsComman(1);

        [Fact]
        public void Id_lists_become_xml()
        {
            // A comma-separated list becomes one id element per value, in the same order, under a
            // root element named after the list kind.
            Assert.Equal("<Branch><id>3</id><id>7</id><id>9</id></Branch>", c.Generate_BranchXML("3,7,9"));
            Assert.Equal("<Leaves><id>3</id><id>7</id><id>9</id></Leaves>", c.Generate_LeaveXML("3,7,9"));
            Assert.Equal("<JobRole><id>3</id><id>7</id><id>9</id></JobRole>", c.Generate_JobRoleXML("3,7,9"));
        }

        [Fact]
        public void CreateRandomPassword_has_the_length_asked_for_and_allowed_characters_only()
        {
            // A length of 40 exercises many draws at once. The allowed set contains no vowels and
            // none of 0, 1 or 5.
            string password = c.CreateRandomPassword(40);
            Assert.Equal(40, password.Length);
            Assert.All(password, ch => Assert.Contains(ch, "*2346789!bcdfghjkmnpqrtvwxyzBCDFGHJKLMNPQRTVWXYZ"));
        }

        [Fact]
        public void CreateHash_is_the_same_for_the_same_input_and_differs_otherwise()
        {
            // The hash must decode as non-empty Base64 and come out the same for the same input,
            // so it cannot use a random salt on each call.
            string hash = c.CreateHash("secret1");
            Assert.NotEmpty(Convert.FromBase64String(hash));
            Assert.Equal(hash, c.CreateHash("secret1"));
            Assert.NotEqual(hash, c.CreateHash("secret2"));
        }

        [Fact]
        public void Links_and_file_paths()
        {
            // GetURL ends in a slash. GetActionURL maps a known key to a page with its query
            // string and returns an empty string for an unknown key. GetFilePath joins a fixed
            // base folder to its argument.
            Assert.Equal("https://sys1.taraswms.example/", c.GetURL());
            Assert.Equal("WFHoliday.aspx?Mod=9&Fun=6&Type=Req", c.GetActionURL("HolidayReq"));
            Assert.Equal("", c.GetActionURL("NoSuchType"));
            Assert.Equal(System.IO.Path.Combine(@"C:\tmo\SYSTARAS", "Docs"), c.GetFilePath("Docs"));
        }
    }
}
