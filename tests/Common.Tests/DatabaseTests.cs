using System;
using Common;
using Xunit;

namespace Common.Tests
{
    /// <summary>Tests that set COMMON_SQL_CONNECTION run one at a time in this collection.</summary>
    [CollectionDefinition("Database")]
    public class DatabaseCollection { }

    [Collection("Database")]
    public class UnreachableDatabaseTests
    {
        [Fact]
        public void A_data_call_with_the_database_down_returns_null_with_its_error()
        {
            Environment.SetEnvironmentVariable("COMMON_SQL_CONNECTION",
                "Server=127.0.0.1,1;Database=Account{0};User Id=sa;Password=x;Connect Timeout=2");
            clsComman c = new clsComman(1);

            Assert.Null(c.GetCountryName("In"));
            Assert.True(c.ErrorFlag);
            Assert.StartsWith("GetCountryName :", c.ErrorLog);
        }
    }
}
