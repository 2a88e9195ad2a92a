/*
 * Checks the library's mail methods against a local netDumbster SMTP server. xUnit builds a new
 * instance for each test, so every test starts its own server on port 25 and Dispose stops it,
 * which frees the port for the next test and means each test sees only its own mail. Each test
 * calls a clsComman mail method, asserts that it returns true, and then reads back the one
 * captured message through TheOneMessageTo.
 */
using System;
using Common;
using netDumbster.smtp;
using Xunit;

namespace Common.Tests
{
    /// <summary>Each test starts an SMTP server on 127.0.0.1:25, where the library sends its mail.</summary>
    [Collection("Database")]
    public class MailTests : IDisposable
    {
        /// <summary>
        /// Only the first test uses this fixture, to create an account and store a company name for
        /// it.
        /// </summary>
        readonly SqlServerFixture db;
        /// <summary>
        /// Binds port 25 when the test instance is constructed, so a port already in use fails the
        /// test before it runs.
        /// </summary>
        readonly SimpleSmtpServer smtp = SimpleSmtpServer.Start(25);

        public MailTests(SqlServerFixture db) { this.db = db; }

        /// <summary>
        /// Runs after each test. The last test has already disposed the server by the time this
        /// runs.
        /// </summary>
        public void Dispose() { smtp.Dispose(); }

        /// <summary>
        /// Fails the test unless exactly one message arrived, with exactly one recipient equal to
        /// address and the fixed system sender. It returns that message so the caller can check the
        /// subject and body.
        /// </summary>
        SmtpMessage TheOneMessageTo(string address)
        {
            SmtpMessage message = Assert.Single(smtp.ReceivedEmail);
            Assert.Equal(address, Assert.Single(message.ToAddresses).Address);
            Assert.Equal("system@taraswms.example", message.FromAddress.Address);
            return message;
        }

        [Fact]
        public void MailAddUserPassword_sends_the_credentials_with_the_company_name()
        {
            // The company row is inserted under the new account id, which is where
            // MailAddUserPassword reads the name it puts in the body.
            int account = db.NewAccount();
            db.Sql(account, "INSERT INTO CompanyMaster (CompanyName) VALUES (@p0)", "Acme Widgets");
            clsComman c = new clsComman(account);

            // Passing c.ErrorLog as the assertion message puts the library's own error text into
            // the failure report.
            Assert.True(c.MailAddUserPassword("asha@example.com", 4711, "EMP042", "pa55word"), c.ErrorLog);

            SmtpMessage message = TheOneMessageTo("asha@example.com");
            Assert.Equal("Obvoro Username and Password", message.Subject);
            string body = message.MessageParts[0].BodyData;
            // The body is checked by substring, so the surrounding layout can change freely. The
            // double spaces before each colon are part of the expected text.
            foreach (string part in new[] { "Account Number  : 4711", "User Name  : EMP042", "Password  : pa55word", "Acme Widgets" })
                Assert.Contains(part, body);
        }

        [Fact]
        public void MailUserPassword_sends_the_new_password_and_the_account_id()
        {
            // No rows are seeded here. Account 815 goes to both the constructor and the call, and
            // the body must echo it.
            clsComman c = new clsComman(815);

            Assert.True(c.MailUserPassword("asha@example.com", 815, "EMP042", "n3wPass"), c.ErrorLog);

            string body = TheOneMessageTo("asha@example.com").MessageParts[0].BodyData;
            Assert.Contains("account id 815.", body);
            Assert.Contains("Your new password is  : n3wPass", body);
        }

        [Fact]
        public void MailNotification_sends_the_subject_and_text()
        {
            clsComman c = new clsComman(1);

            // GenerateAttNotiHTML wraps the text, and the plain sentence must still appear inside
            // the resulting body.
            Assert.True(c.MailNotification("Leave approved", "ravi@example.com", c.GenerateAttNotiHTML("Your leave of 14/12 is approved.")), c.ErrorLog);

            SmtpMessage message = TheOneMessageTo("ravi@example.com");
            Assert.Equal("Leave approved", message.Subject);
            Assert.Contains("Your leave of 14/12 is approved.", message.MessageParts[0].BodyData);
        }

        [Fact]
        public void With_no_mail_server_MailNotification_fails_with_its_error()
        {
            // Stopping the server first leaves nothing listening, so the send must fail. The
            // method has to report this through a false return, ErrorFlag and a non-empty
            // ErrorLog, because a thrown exception would fail the test.
            smtp.Dispose();
            clsComman c = new clsComman(1);

            Assert.False(c.MailNotification("Leave approved", "ravi@example.com", "text"));
            Assert.True(c.ErrorFlag);
            Assert.NotEmpty(c.ErrorLog);
        }
    }
}
