/*
 * Wraps a per-account data helper with date formatting and parsing, most-recently-used list
 * upkeep, mail composition and sending, lookup passthroughs, password generation and encryption,
 * and branch-local time calculation. Most public operations begin with ClearErrors, call the
 * helper, turn a null, false, empty or -1 result into an exception, and catch it. The catch block
 * sets ErrorFlag and ErrorLog, prefixed with a label, and returns a fallback value, so callers
 * read the two properties after a call rather than catching exceptions. The error state is held on
 * the instance and is overwritten by the next operation, so it should be read before calling
 * another method on the same object. Several methods call others in this class, such as
 * MaintainMRUList calling CheckRoleMRUList, AddMRUList and DeleteMRUList, and each inner call
 * resets the shared error state first.
 */
using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;
using System.Data;
using System.Net.Mail;
using System.Threading;
using System.Globalization;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace Common
{
    public class clsComman
    {
        #region "Variable Declarations"
        /// <summary>
        /// Set to true by any failing operation and reset by ClearErrors; callers test it after
        /// calls whose fallback return value could also be a real result.
        /// </summary>
        private bool vErrorFlag;
        /// <summary>
        /// Holds the failure text of the last failing operation, usually a label and a colon
        /// followed by the exception message, which is often the helper's own ErrorLog text.
        /// </summary>
        private string vErrorLog;
        /// <summary>
        /// Kept so GenerateResetPasswordHTML can show the account id given at construction,
        /// independent of any account id passed to the mail methods.
        /// </summary>
        private int vAccountId;

        /// <summary>
        /// All database access goes through this helper; after it returns null, false, an empty
        /// string, 0 or -1, its ErrorFlag and ErrorLog tell a real failure apart from an empty
        /// result.
        /// </summary>
        clsCommonDataHelper objclsDataHelp =null;

        #endregion

        #region "Constructor"
        /// <summary>
        /// Binds the instance to one account: the helper is created for that account and the id is
        /// stored for mail text, so a new instance is needed to work on another account.
        /// </summary>
        public  clsComman(int AccountId)
        {
            objclsDataHelp = new clsCommonDataHelper(AccountId);
            vAccountId = AccountId;
        }
        #endregion

        #region "Public Methods"


        /// <summary>
        /// Called at the start of most operations so the flag and log describe only the latest
        /// call; nested calls reset them again, which is why outer methods rethrow the inner log
        /// before it is lost.
        /// </summary>
        public void ClearErrors()
        {
            this.vErrorFlag = false;
            this.vErrorLog = String.Empty;
        }

        /// <summary>
        /// To set or check the Error Flag
        /// </summary>
        public bool ErrorFlag
        {
            set { this.vErrorFlag = value; }
            get { return this.vErrorFlag; }
        }

        /// <summary>
        /// To get the error log of the methods
        /// </summary>
        public string ErrorLog
        {
            set { this.vErrorLog = value; }
            get { return this.vErrorLog; }
        }

        /// <summary>
        /// Builds an XML list from comma-separated ids, for example "3,5" gives
        /// "&lt;Branch&gt;&lt;id&gt;3&lt;/id&gt;&lt;id&gt;5&lt;/id&gt;&lt;/Branch&gt;".
        /// </summary>
        public string Generate_BranchXML(string vStrId)
        {
            // An empty input still splits into one empty element, so it yields
            // "<Branch><id></id></Branch>"; a null input throws, because this method has no try
            // block.
            string[] vStr_Id = vStrId.Split(',');

            int Count = vStr_Id.Length;

            string vStrXML = "<Branch>";

            for (int cnt = 0; cnt <= Count - 1 ; cnt++)
            {
                // Each piece is inserted as given, with no trimming, so "3, 5" produces an id
                // element holding " 5" with its leading space.
                vStrXML = vStrXML + "<id>" + vStr_Id[cnt] + "</id>";
            }

            vStrXML = vStrXML + "</Branch>";

            return vStrXML;
        }

        /// <summary>
        /// Formats as day/month/year. Changing the thread culture first makes the "/" in the
        /// pattern come out as a slash.
        /// </summary>
        public string DisplayDate(DateTime SDate)
        {
            String DDate = "";
            try
            {
                // This culture change outlives the call and affects later culture-dependent
                // parsing and formatting on the same thread, including StoreDate and the "/" and
                // ":" separators in the other formatting methods.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("en-GB");

                DDate = SDate.ToString("dd/MM/yyyy");
                return DDate;
            }
            catch
            {
                return DDate;
            }
        }

        /// <summary>
        /// Parses with the thread's current culture, so whether day or month comes first depends on
        /// earlier culture changes such as the one in DisplayDate.
        /// </summary>
        public DateTime StoreDate(string vStrDOB)
        {
            DateTime vOutDate = DateTime.MinValue;

            try
            {
                DateTime vDOB;

                // A failed parse is turned into an exception only so the catch block can return
                // DateTime.MinValue; no error flag is set, so callers have to compare with
                // MinValue.
                if (!DateTime.TryParse(vStrDOB, out vDOB))
                {
                    throw new Exception("Invalid Date");
                }

                return vDOB;
            }
            catch (Exception ex)
            {
                return vOutDate;
            }
        }

        /// <summary>
        /// To Convert Date and time to String in format dd/mm/yyyy hh:mm:ss 
        /// </summary>
        public string DisplayDateTime(DateTime SDate)
        {
            // Uses 24-hour time, but "/" and ":" follow the current culture's separators, so the
            // output matches the documented pattern only under a culture that uses them.
            String DDate = "";
            try
            {
                DDate = SDate.ToString("dd/MM/yyyy HH:mm:ss");
                return DDate;
            }
            catch
            {
                return DDate;
            }
        }

        /// <summary>
        /// To Convert String to DateTime
        /// </summary>
        /// <param name="DDate"> Accepts the string in format dd/mm/yyyy hh:mm:ss</param>
        public DateTime StoreDateTime(String DDate)
        {
            DateTime SDate = DateTime.MinValue;
            try
            {
                // The en-GB culture reads the day before the month whatever the thread culture is;
                // text that cannot be parsed returns DateTime.MinValue without setting the error
                // flag.
                SDate = DateTime.Parse(DDate,CultureInfo.CreateSpecificCulture("en-GB"));
                return SDate;
            }
            catch
            {
                return SDate;
            }
        }

        public string DisplayTime(DateTime SDate)
        {
            string DTime = "";
            try
            {
                // Extracts only the 24-hour time of day, for example 2:05:09 PM becomes
                // "14:05:09", with the separator taken from the current culture.
                DTime = SDate.ToString("HH:mm:ss");
                return DTime;
            }
            catch
            {
                return DTime;
            }
        }

        public DateTime StoreTime(string DDate)
        {
            // The fallback here is the 1900 default, unlike DateTime.MinValue in StoreDate and
            // StoreDateTime, so callers must check for the value that matches the method they
            // used.
            DateTime DTime = new DateTime(1900, 1, 1, 0, 0, 0);
            try
            {
                // Parses with en-CA rules; a time-only input gets today's date as its date part,
                // as DateTime.Parse always does.
                DTime = DateTime.Parse(DDate, CultureInfo.CreateSpecificCulture("en-CA"));
                return DTime;
            }
            catch(Exception e)
            {
                return DTime;
            }
        }
        #endregion

        #region "MRUFunctions"

        /// <summary>
        /// To Maintain the List of Recently update
        /// </summary>
        public bool MaintainMRUList(int vEmpId, string vDetails, int vModeId, string vFuncId)
        {
            // Keeps at most four MRU rows per employee. With fewer than four it adds one row, with
            // exactly four it deletes the oldest by ADate and then adds, and with more than four
            // it changes nothing and returns true.
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.GetRoleMRUList(vEmpId);

                DataView vdv = new DataView(vdtbl);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }

                // Both branches run the role check first, so a record the employee has no role for
                // is never added; that case returns false without setting the error flag unless
                // the helper reported an error.
                if (vdtbl.Rows.Count < 4)
                {
                    // Check if Employee have Role to Current Record
                    bool ichkRole = CheckRoleMRUList(vEmpId, vModeId, vFuncId);

                    if (!ichkRole)
                    {
                        if (objclsDataHelp.ErrorFlag)
                        {
                            throw new Exception(objclsDataHelp.ErrorLog);
                        }
                        return false;
                    }

                    ClearErrors();

                    bool bRetVal = AddMRUList(vEmpId, vDetails, vModeId, vFuncId);

                    if (!bRetVal)
                    {
                        throw new Exception(this.vErrorLog);
                    }

                }
                else if (vdtbl.Rows.Count == 4)
                {
                    // Check if Employee have Role to Current Record
                    bool ichkRole = CheckRoleMRUList(vEmpId, vModeId, vFuncId);

                    if (!ichkRole)
                    {
                        if (objclsDataHelp.ErrorFlag)
                        {
                            throw new Exception(objclsDataHelp.ErrorLog);
                        }
                        return false;
                    }

                    // Sorting the view by ascending ADate puts the oldest entry in row 0, which is
                    // the one removed to make room.
                    vdv.Sort = "ADate ASC";

                    DataTable vdtblSorted = vdv.ToTable();

                    // The row is deleted before the new row is added, so if the add then fails the
                    // list is left with three rows, and the failure message comes from the inner
                    // method's log.
                    bool bretVal = DeleteMRUList(System.Convert.ToInt32(vdtblSorted.Rows[0]["Id"]));

                    if (!bretVal)
                    {
                        throw new Exception(this.vErrorLog);
                    }

                    bool bRetVal = AddMRUList(vEmpId, vDetails, vModeId, vFuncId);

                    if (!bRetVal)
                    {
                        throw new Exception(this.vErrorLog);
                    }
                }
                // Reached both after a successful add and when the table already has more than
                // four rows, so true does not always mean a row was written.
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetRoleMRUList :" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Thin passthrough: a null table from the helper becomes a failure with the helper's log,
        /// and an empty table is returned as a normal result.
        /// </summary>
        public DataTable GetRoleMRUList(int vEmpId)
        {
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.GetRoleMRUList(vEmpId);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetRoleMRUList :" + ex.Message;
                return null;
            }
        }



        /// <summary>
        /// False has two meanings, which ErrorFlag separates: the employee has no role for that
        /// module and function (flag false), or the helper failed (flag true).
        /// </summary>
        public bool CheckRoleMRUList(Int32 vEmpId,Int32 vModuleId,String vFunctionId)
        {
            try
            {
                ClearErrors();

                bool bRetVal = objclsDataHelp.CheckRoleMRUList(vEmpId, vModuleId , vFunctionId);

                if (!bRetVal)
                {
                    if (objclsDataHelp.ErrorFlag)
	                {
                        throw new Exception(objclsDataHelp.ErrorLog);
	                }
                    return false;
                }
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "CheckRoleMRUList :" + ex.Message;
                return false;
            }
        }

        
        /// <summary>
        /// Adds one MRU row as given; the four-entry limit is applied only by MaintainMRUList, so
        /// calling this directly can push the list above four.
        /// </summary>
        public bool AddMRUList(Int32 vEmpId, String vDetails,Int32 vModeId,String vFuncId)
        {
            try
            {
                ClearErrors();
                bool bRetVal = objclsDataHelp.AddMRUList(vEmpId, vDetails, vModeId, vFuncId);
                if (!bRetVal)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "AddMRUList  : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Deletes the MRU row by its own Id, not by employee; any false from the helper counts as
        /// a failure.
        /// </summary>
        public bool DeleteMRUList(Int32 vId)
        {
            try
            {
                ClearErrors();

                bool bRetVal = objclsDataHelp.DeleteMRUList(vId);

                if (!bRetVal)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DeleteMRUList  : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Rewrites the MRU row identified by Id with the given employee, details, mode and
        /// function values; a false result from the helper becomes a failure carrying its log.
        /// </summary>
        public bool UpdateMRUList(Int32 Id, Int32 vEmpId, String vDetails, Int32 vModeId, String vFuncId)
        {
            try
            {
                ClearErrors();

                bool bRetVal = objclsDataHelp.UpdateMRUList(Id , vEmpId, vDetails, vModeId, vFuncId);

                if (!bRetVal)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "UpdateMRUList  : " + ex.Message;
                return false;
            }
        }

        #endregion

       

        /// <summary>
        /// Same construction as Generate_BranchXML but wrapped in a Leaves element, for example "7"
        /// gives "&lt;Leaves&gt;&lt;id&gt;7&lt;/id&gt;&lt;/Leaves&gt;".
        /// </summary>
        public string Generate_LeaveXML(string vStrId)
        {
            string[] vStr_Id = vStrId.Split(',');

            int Count = vStr_Id.Length;

            string vStrXML = "<Leaves>";

            for (int cnt = 0; cnt <= Count - 1; cnt++)
            {
                vStrXML = vStrXML + "<id>" + vStr_Id[cnt] + "</id>";
            }

            vStrXML = vStrXML + "</Leaves>";

            return vStrXML;
        }

        /// <summary>
        /// Same construction wrapped in a JobRole element; values are inserted unescaped, and a
        /// null input throws to the caller.
        /// </summary>
        public string Generate_JobRoleXML(string vStrId)
        {
            string[] vStr_Id = vStrId.Split(',');

            int Count = vStr_Id.Length;

            string vStrXML = "<JobRole>";

            for (int cnt = 0; cnt <= Count - 1; cnt++)
            {
                vStrXML = vStrXML + "<id>" + vStr_Id[cnt] + "</id>";
            }

            vStrXML = vStrXML + "</JobRole>";

            return vStrXML;
        }

        /// <summary>
        /// Creates a random password of the specified length.  
        /// </summary>
        /// <param name="passwordLength">Length of the password.</param>
        /// <returns>A random password.</returns>
        public string CreateRandomPassword(int passwordLength)
        {
            // The set holds 48 characters; each position draws four cryptographically random bytes
            // and takes the resulting unsigned integer modulo 48 as the index.
            string allowedChars = "*2346789!bcdfghjkmnpqrtvwxyzBCDFGHJKLMNPQRTVWXYZ";
            char[] chars = new char[passwordLength];
            byte[] randomBytes = new byte[4];

            using (RNGCryptoServiceProvider rng = new RNGCryptoServiceProvider())
            {
                for (int i = 0; i < passwordLength; i++)
                {
                    rng.GetBytes(randomBytes);
                    // For example, a drawn value of 100 gives 100 % 48 = 4, and index 4 of the set
                    // is '6'.
                    chars[i] = allowedChars[(int)(BitConverter.ToUInt32(randomBytes, 0) % (uint)allowedChars.Length)];
                }
            }

            // A length of zero gives an empty string; the length is not checked, and this method
            // has no try block.
            return new string(chars);
        }

        /// <summary>
        /// Builds the new-user credentials mail and sends it as HTML through an SMTP server on the
        /// local machine, port 25; any failure, including SMTP errors, returns false with the log
        /// set.
        /// </summary>
        public bool MailAddUserPassword(string vto, int vAccountId,string vEmpCode,string vPassword)
        {
            try
            {
                ClearErrors();
                string vSubject = "Obvoro Username and Password";
                String vBody = GenerateAddEmpHTML(vAccountId,vEmpCode,vPassword);
                // GenerateAddEmpHTML reports failure only through the shared flag and an empty
                // string, so the flag is checked here before anything is sent.
                if (this.vErrorFlag)
                {
                    throw new Exception(this.vErrorLog);
                }

                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress("system@taraswms.example", "Obvoro WMS");
                mail.To.Add(new MailAddress(vto));
                mail.ReplyTo = new MailAddress("system@taraswms.example");
                mail.IsBodyHtml = true;
                mail.Body = vBody;
                mail.Subject = vSubject;
                using SmtpClient smtpClient = new SmtpClient("127.0.0.1", 25);
                // Send blocks until the server accepts or rejects the message; the using
                // declarations dispose the message and client when the method returns.
                smtpClient.Send(mail);
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "MailUserPassword :" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Sends a reset-password mail; the body shows the account id stored at construction, and
        /// the password is placed in the HTML unchanged.
        /// </summary>
        public bool MailUserPassword(string vto, int vAccountId,string vEmpCode,string vPassword)
        {
            try
            {
                ClearErrors();
                string vSubject = "Obvoro Username and Password";
                // GenerateResetPasswordHTML returns an empty string on failure without setting the
                // flag, so an empty body would be sent without an error being raised here.
                String vBody = GenerateResetPasswordHTML(vPassword);

                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress("system@taraswms.example", "Obvoro WMS");
                mail.To.Add(new MailAddress(vto));
                mail.ReplyTo = new MailAddress("system@taraswms.example");
                mail.IsBodyHtml = true;
                mail.Body = vBody;
                mail.Subject = vSubject;
                using SmtpClient smtpClient = new SmtpClient("127.0.0.1", 25);
                smtpClient.Send(mail);
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "MailUserPassword :" + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Sends the caller's body as HTML; a malformed recipient address makes the MailAddress
        /// constructor throw, which is caught and returned as false.
        /// </summary>
        public bool MailNotification(string vSubject,string vto,string vBody)
        {
            try
            {
                ClearErrors();
                using MailMessage mail = new MailMessage();
                mail.From = new MailAddress("system@taraswms.example", "Obvoro WMS");
                mail.To.Add(new MailAddress(vto));
                mail.ReplyTo = new MailAddress("system@taraswms.example");
                mail.IsBodyHtml = true;
                mail.Body = vBody;
                mail.Subject = vSubject;
                using SmtpClient smtpClient = new SmtpClient("127.0.0.1", 25);
                smtpClient.Send(mail);
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "MailUserPassword :" + ex.Message;
                return false;
            }
        }


        /// <summary>
        /// Builds the credentials table; it returns an empty string and sets the flag only when the
        /// company lookup reports an error.
        /// </summary>
        String GenerateAddEmpHTML(int vAccountId,string vEmpCode,string vPassword)
        {
            try
            {
                // An empty company name with no helper error is accepted, and the greeting is then
                // built with a blank name.
                string vrCompName = objclsDataHelp.GetCompanyName();
                if (vrCompName == string.Empty)
                {
                    if (objclsDataHelp.ErrorFlag)
	                {
                        throw new Exception(objclsDataHelp.ErrorLog);
	                }
                }


                String vStrHTML = "<table width='800' border='0' cellspacing='0' cellpadding='0'>";
                // Values are concatenated into the HTML without encoding, so characters such as
                // '<' in the company name, user name or password are read as markup.
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>Your credentials for Obvoro WMS of "+ vrCompName +" are : </td></tr>";

                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>Account Number  : " + vAccountId + "</td></tr>";
                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>User Name  : " + vEmpCode + "</td></tr>";
                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>Password  : " + vPassword + "</td></tr>";

                vStrHTML = vStrHTML + "<tr><td>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#900;'>Please click <a href='http://sys1.taraswms.example'> here </a> to login to your account.</td></tr>";

                vStrHTML = vStrHTML + "<tr><td height='60'>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:11px; color:#000; text-align:justify;'>Regards,<br/><br/>Obvoro Support Team<br/><br/>This is an auto-generated email. Please do not reply to the same. </td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:11px; color:#000; text-align:justify;'>Disclaimer:<br/><br/>This email transmission is privileged, confidential and intended solely for the person or organization to which it is addressed. If you are not the intended recipient, you must not copy, distribute or disseminate the information, or take any action in reliance of it. Any views expressed in this message are those of the individual sender, except where the sender specifically states them to be views of Obvoro Online. If you have received this message in error please notify Obvoro Online immediately on <a href='#'>mailadmin@taraswms.example</a>. All messages passing through this gateway are checked for viruses but we strongly recommend that you check for viruses using your own virus scanner as Obvoro Online will not take responsibility for any damage caused as a result of virus infection. </td></tr>";

                vStrHTML = vStrHTML + "</table>";
                return vStrHTML;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GenerateAddEmpHTML :" + ex.Message;
                return string.Empty;
            }
        }

        /// <summary>
        /// Wraps a caller-supplied message in the standard signature and disclaimer table; the
        /// message is inserted as raw HTML, so callers can include their own markup.
        /// </summary>
        public String  GenerateAttNotiHTML(string vMSG)
        {
            try
            {
                String vStrHTML = "<table width='800' border='0' cellspacing='0' cellpadding='0'>";

                // No part of this concatenation can throw for a null message, since string
                // concatenation treats null as empty, so in practice the catch path is not
                // reached.
                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>" + vMSG + "</td></tr>";

                vStrHTML = vStrHTML + "<tr><td>&nbsp;</td></tr>";

                vStrHTML = vStrHTML + "<tr><td height='60'>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:11px; color:#000; text-align:justify;'>Regards,<br/><br/>Obvoro Support Team<br/><br/>This is an auto-generated email. Please do not reply to the same. </td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:11px; color:#000; text-align:justify;'>Disclaimer:<br/><br/>This email transmission is privileged, confidential and intended solely for the person or organization to which it is addressed. If you are not the intended recipient, you must not copy, distribute or disseminate the information, or take any action in reliance of it. Any views expressed in this message are those of the individual sender, except where the sender specifically states them to be views of Obvoro Online. If you have received this message in error please notify Obvoro Online immediately on <a href='#'>mailadmin@taraswms.example</a>. All messages passing through this gateway are checked for viruses but we strongly recommend that you check for viruses using your own virus scanner as Obvoro Online will not take responsibility for any damage caused as a result of virus infection. </td></tr>";
                vStrHTML = vStrHTML + "</table>";

                return vStrHTML;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GenerateAddEmpHTML :" + ex.Message;
                return string.Empty;
            }
        }


        /// <summary>
        /// Reads the instance field vAccountId set by the constructor rather than taking an account
        /// id argument.
        /// </summary>
        String GenerateResetPasswordHTML(string vPassword)
        {
            try
            {
                String vStrHTML = "<table width='800' border='0' cellspacing='0' cellpadding='0'>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>We have received a request to reset the password for your account with account id " + vAccountId + ".</td></tr>";

                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td height='20' style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#000;'>Your new password is  : " + vPassword + "</td></tr>";

                vStrHTML = vStrHTML + "<tr><td>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:12px; color:#900;'>Please click here to login to your account. <a href='#'>sys1.taraswms.example </a></td></tr>";

                vStrHTML = vStrHTML + "<tr><td height='60'>&nbsp;</td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:11px; color:#000; text-align:justify;'>Regards,<br/><br/>Obvoro Support Team<br/><br/>This is an auto-generated email. Please do not reply to the same. </td></tr>";
                vStrHTML = vStrHTML + "<tr><td style='font-family:Verdana, Geneva, sans-serif; font-size:11px; color:#000; text-align:justify;'>Disclaimer:<br/><br/>This email transmission is privileged, confidential and intended solely for the person or organization to which it is addressed. If you are not the intended recipient, you must not copy, distribute or disseminate the information, or take any action in reliance of it. Any views expressed in this message are those of the individual sender, except where the sender specifically states them to be views of Obvoro Online. If you have received this message in error please notify Obvoro Online immediately on <a href='#'>mailadmin@taraswms.example</a>. All messages passing through this gateway are checked for viruses but we strongly recommend that you check for viruses using your own virus scanner as Obvoro Online will not take responsibility for any damage caused as a result of virus infection. </td></tr>";

                vStrHTML = vStrHTML + "</table>";
                return vStrHTML;
            }
            catch (Exception ex)
            {
                // Unlike the other builders, this catch neither sets ErrorFlag nor logs, and it
                // returns an empty string.
                return string.Empty;
            }
        }


        /// <summary>
        /// To Retrive the Country List Starting wiith Character Given
        /// </summary>
        public DataTable GetCountryName(string vConName)
        {
            try
            {
                ClearErrors();

                // Returns the helper's list of countries for the given starting text; an empty
                // table is a valid result, and only null counts as failure.
                DataTable vdtbl = objclsDataHelp.GetCountryName(vConName);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetCountryName :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Passthrough lookup of currencies matching the given text; null means failure and the
        /// helper's message is copied into ErrorLog.
        /// </summary>
        public DataTable GetCurrencyListLike(string vLikeValue)
        {
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.GetCurrencyListLike(vLikeValue);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetCurrencyListLike :" + ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Fetches the time zone list without a filter; on failure it returns null with the flag
        /// set.
        /// </summary>
        public DataTable GetTimeZoneLike()
        {
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.GetTimeZoneLike();

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetTimeZoneLike :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Filtered time zone lookup; the filter text goes to the helper unchanged, and null means
        /// failure.
        /// </summary>
        public DataTable GetTimeZoneLikeWise(String vLikeWise)
        {
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.GetTimeZoneLikeWise(vLikeWise);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetTimeZoneLikeWise :" + ex.Message;
                return null;
            }
        }


        /// <summary>
        /// Produces Base64 text of the AES-256-CBC encryption of the UTF-8 input with a fixed
        /// derived key and IV, so equal inputs always give equal outputs and stored values can be
        /// compared directly.
        /// </summary>
        public string CreateHash(string vPassWord)
        {
            string Outstr="";
            try
            {
                byte[] SaltValueBytes = UTF8Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

                // PBKDF2 with 1000 iterations turns the fixed passphrase and salt into a byte
                // stream; changing any of these three inputs changes every value this method
                // produces.
                Rfc2898DeriveBytes key = new Rfc2898DeriveBytes("ENCRYPTION_PASSPHRASE_PLACEHOLDER", SaltValueBytes, 1000);

                
                // The two GetBytes calls read one continuous stream, so the key is the first 32
                // bytes and the IV the next 16; swapping or reordering these calls changes the
                // output.
                byte[] key1 = key.GetBytes(32);
                byte[] IV1 = key.GetBytes(16);

                // Padding is left at the default PKCS7, so the ciphertext is the input length
                // rounded up to the next multiple of 16; an 8-byte password gives 16 bytes, which
                // is 24 Base64 characters.
                RijndaelManaged myRijndael = new RijndaelManaged();
                myRijndael.KeySize = 256;
                myRijndael.Mode = CipherMode.CBC;
                myRijndael.Key = key1;
                myRijndael.IV = IV1;


                // A null input throws here, and the catch returns an empty string with the flag
                // set.
                byte[] raw = UTF8Encoding.UTF8.GetBytes(vPassWord);
                System.IO.MemoryStream ms = new System.IO.MemoryStream();
                CryptoStream cs = new CryptoStream(ms, myRijndael.CreateEncryptor(), CryptoStreamMode.Write);
                cs.Write(raw, 0, raw.Length);
                // Closing the CryptoStream writes the final padded block into the MemoryStream;
                // reading ms before this line would miss the last block.
                cs.Close();


                byte[] encrypted = ms.ToArray();

                Outstr = Convert.ToBase64String(encrypted);
                return Outstr;
 
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "CreateHash :" + ex.Message;
                return Outstr;
            }
        }

        /// <summary>
        /// Returns the helper's leave-date table, which GetStartDateOfYear reads for its StartDate
        /// and LeaveYear columns.
        /// </summary>
        public DataTable FindLeaveDate()
        {
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.FindLeaveDate();

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "FindLeaveDate :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Builds the leave-year start date from StartDate, in "day,MonthName" form, and LeaveYear;
        /// any failure returns the 1900 default with the flag set.
        /// </summary>
        public DateTime GetStartDateOfYear()
        {
            DateTime vOutDate = new DateTime(1900, 1, 1, 0, 0, 0);

            try
            {
                ClearErrors();

                // If the table is null but the helper's flag is clear, the 1900 default is
                // returned with no error flag set.
                DataTable vdtbl = objclsDataHelp.FindLeaveDate();

                if (vdtbl == null)
                {
                    if (objclsDataHelp.ErrorFlag)
                    {
                        this.vErrorFlag = true;
                        this.vErrorLog = objclsDataHelp.ErrorLog;
                    }
                }
                else
                {
                    String vStartDate = string.Empty;
                    String vLeaveYear = string.Empty;
                    // Each row overwrites the two values, so only the last row is used; an empty
                    // table leaves them empty, and the day conversion below then throws.
                    foreach (DataRow vrow in vdtbl.Rows)
                    {
                        vStartDate = vrow["StartDate"].ToString();
                        vLeaveYear = vrow["LeaveYear"].ToString();
                    }

                    // The text before the comma is the day and the text after it is the month
                    // name; a missing comma makes the index-1 access throw, which is caught.
                    string[] vDatearr = vStartDate.Split(',');
                    int vDate = Convert.ToInt32(vDatearr[0]);
                    // The month must match FindMonthNum exactly, so a space after the comma or a
                    // lowercase name gives 0, and the DateTime constructor then rejects month 0.
                    int vMonth = FindMonthNum(vDatearr[1]);
                    int vYear = Convert.ToInt32(vLeaveYear);

                    // The constructor also rejects days the month does not have, such as 31 with
                    // month 2; the catch then returns the 1900 default.
                    vOutDate = new DateTime(vYear,vMonth,vDate);
                }                
                return vOutDate;


            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetStartDateOfYear :" + ex.Message;
                return vOutDate;
            }
        }

        /// <summary>
        /// Maps English month names to 1 through 12; the match is exact and case-sensitive, and
        /// anything else, including abbreviations, returns 0.
        /// </summary>
        public int FindMonthNum(string mon)
        {
            int vMonth = 0;

            switch (mon)
            {
                case "January":
                    vMonth = 1;
                    break;
                case "February":
                    vMonth = 2;
                    break;
                case "March":
                    vMonth = 3;
                    break;
                case "April":
                    vMonth = 4;
                    break;
                case "May":
                    vMonth = 5;
                    break;
                case "June":
                    vMonth = 6;
                    break;
                case "July":
                    vMonth = 7;
                    break;
                case "August":
                    vMonth = 8;
                    break;
                case "September":
                    vMonth = 9;
                    break;
                case "October":
                    vMonth = 10;
                    break;
                case "November":
                    vMonth = 11;
                    break;
                case "December":
                    vMonth = 12;
                    break;
            }
            return vMonth;
        }




        /// <summary>
        /// Returns the fixed site root with a trailing slash, so relative paths from GetActionURL
        /// can be appended directly.
        /// </summary>
        public String GetURL()
        {
            return "https://sys1.taraswms.example/";
        }

        /// <summary>
        /// Maps a notification type key to a page path with its query string, relative to GetURL;
        /// the keys must be passed exactly as spelled below, for example "EmpAddReqAprpoved".
        /// </summary>
        public String GetActionURL(string vType)
        {
            switch (vType)
            {
                case    "HolidayReq":
                    {
                        return "WFHoliday.aspx?Mod=9&Fun=6&Type=Req";
                    }
                case    "ApproveMyReq":
                    {
                        return "WFRecords.aspx?Mod=27&Fun=153&Type=MyReq";
                    }
                case    "PendingMyReq":
                    {
                        return "WFRecords.aspx?Mod=27&Fun=152&Type=MyReq";
                    }
                case    "DeclineMyReq":
                    {
                        return "WFRecords.aspx?Mod=27&Fun=154&Type=MyReq";
                    }
                case    "EmpAddReqPending":
                    {
                        return "WFEmpRequest.aspx?Mod=2&Fun=173&Type=Pending";
                    }
                case    "EmpAddReqDeclined":
                    {
                        return "WFEmpRequest.aspx?Mod=2&Fun=173&Type=Declined";
                    }
                case    "EmpAddReqAprpoved":
                    {
                        return "WFEmployee.aspx?Mod=2&Fun=0&Type=Approved";
                    }
                case    "AttReqPending":
                    {
                        return "WFAttendance.aspx?Mod=4&Fun=204&Type=LA";
                    }
                case    "AttReqAprpoved":
                    {
                        return "WFAttendance.aspx?Mod=4&Fun=205&Type=LA";
                    }
                case    "AttReqDeclined":
                    {
                        return "WFAttendance.aspx?Mod=4&Fun=206&Type=LA";
                    }
                case    "NoteReq":
                    {
                        return "WFEmployee.aspx?Mod=2&Fun=210";
                    }
                case    "ALEFlagReq":
                    {
                        return "WFAttendance.aspx?Mod=4&Fun=236&Type=AttReq";
                    }
                case    "AddEmpChangeReq":
                    {
                        return "WFEmpRequestchange.aspx?Mod=2&Type=Pending";
                    }
                case    "ApproveEmpChangeReq":
                    {
                        return "WFEmpRequestchange.aspx?Mod=2";
                    }
                case    "DeclineEmpChangeReq":
                    {
                        return "WFEmpRequestchange.aspx?Mod=2&Type=Declined";
                    }
                case    "PassportVisaNoti":
                    {
                        return "WFEmployee.aspx?Mod=2&Type=Alert";
                    }
                case    "EmpDOJ":
                    {
                        return "WFEmployee.aspx?Mod=2&Type=EmpDOJ";
                    }

                // Unknown keys give an empty string rather than an error, and the error flag is
                // not touched.
                default:
                    {
                        return "";
                    }
            }
        }


        /// <summary>
        /// Computes the branch's current local time from UTC, a stored offset and the branch zone's
        /// daylight-saving rule, and returns it as "yyyy-MM-dd HH:mm:ss".
        /// </summary>
        public string GetTimeZoneUsingBranchId(int vbranchid)
        {
            // This 1900 value is returned when the table is empty, when the stored offset is blank
            // or starts with another character, or when a failure happens before the offset is
            // applied.
            DateTime vInDate = new DateTime(1900, 1, 1);

            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.gettimezoneusingbranchid(vbranchid);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }

                if (vdtbl.Rows.Count > 0)
                {
                    string vTimeZones = string.Empty ;
                    string vTimeZonesId = string.Empty;
                    // Only the last row's values are kept, so a branch with several rows uses the
                    // final one.
                    foreach(DataRow vrow in vdtbl.Rows)
                    {
                          vTimeZones = Convert.ToString(vrow["TimeZones"]);
                          vTimeZonesId = Convert.ToString(vrow["TimeZonesId"]);
                    }
                    if (vTimeZones != string.Empty)
                    {
                        // Expects a leading sign followed by five characters such as "05:30"; a
                        // string shorter than six characters makes Substring throw, which is
                        // caught.
                        string gmtdata = vTimeZones.Substring(0, 1);
                        string gmttime = vTimeZones.Substring(1,5);

                        if (gmtdata == "+" || gmtdata == "-")
                        {
                            if (gmtdata == "+")
                            {
                                // Converting UtcNow to text and back uses the current culture and
                                // drops fractional seconds; the result has Unspecified kind.
                                DateTime vgmtutcDateTime = DateTime.Parse(Convert.ToString(DateTime.UtcNow));

                                TimeSpan t = TimeSpan.Parse(gmttime);

                                // For example, UTC 10:00 with "+05:30" gives 15:30, and with
                                // "-03:00" the branch below gives 07:00.
                                vInDate = vgmtutcDateTime + t;
                                
                            }
                            if (gmtdata == "-")
                            {
                                DateTime vgmtutcDateTime = DateTime.Parse(Convert.ToString(DateTime.UtcNow));

                                TimeSpan t = TimeSpan.Parse(gmttime);

                                vInDate = vgmtutcDateTime - t;
                            }
                        }

                        // A leading ")" is handled as a zero offset, so the time stays at UTC.
                        if (gmtdata == ")")
                        {
                            DateTime vgmtutcDateTime = DateTime.Parse(Convert.ToString(DateTime.UtcNow));

                            TimeSpan t = TimeSpan.Zero;

                            vInDate = vgmtutcDateTime + t;

                        }

                        // An unknown zone id throws here; because vInDate was already set, the
                        // catch returns the offset time without the daylight adjustment, with the
                        // flag set.
                        TimeZoneInfo branchZone = TimeZoneInfo.FindSystemTimeZoneById(vTimeZonesId);
                        // The Unspecified time is read as a time in the branch zone, and the
                        // zone's rules decide whether daylight saving is in effect at that moment.
                        bool isDaylightSavings = branchZone.IsDaylightSavingTime(vInDate);
                        if (isDaylightSavings)
                        {
                            // Daylight saving always adds exactly one hour, whatever the zone's
                            // real daylight offset is.
                            vInDate = vInDate.AddHours(1);
                        }

                    }
                }
                return vInDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetTimeZoneUsingBranchId :" + ex.Message;
                // Returns the partially computed or default time instead of an empty string, so
                // callers must check ErrorFlag to know whether the time is valid.
                return vInDate.ToString("yyyy-MM-dd HH:mm:ss");
            }
        }


        /// <summary>
        /// Stores one mobile error entry; any false from the helper counts as failure and is
        /// reported with the helper's log.
        /// </summary>
        public bool AddMobileErrorLog(Int32 vEmpId,DateTime vDateTime,String vMessage)
        {
            try
            {
                ClearErrors();
                bool bRetVal = objclsDataHelp.AddMobileErrorLog( vEmpId, vDateTime, vMessage);
                if (!bRetVal)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "AddMobileErrorLog  : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Imports a JSON array of objects with EmpId, DateTime and ErrorMessage keys and stores
        /// each entry in order.
        /// </summary>
        public bool AddMobileErrorLogFromJSon(string vJsonErrorLog)
        {
            try
            {
                ClearErrors();

                // Rows stored before a later element fails stay stored, since each call to the
                // helper is separate and nothing is rolled back.
                JsonArray jsonArray = JsonConvert.Import<JsonArray>(vJsonErrorLog);
                for (int i = 0; i < jsonArray.Length; i++)
                {
                    // Each element is turned back into JSON text and imported again as a
                    // JsonObject, so an element that is not an object throws and ends the loop.
                    JsonObject jsonErrorLogObject = JsonConvert.Import<JsonObject>(jsonArray[i].ToString());
                   

                    bool bRetval = objclsDataHelp.AddMobileErrorLog(Convert.ToInt32(jsonErrorLogObject["EmpId"].ToString()),
                        Convert.ToDateTime(jsonErrorLogObject["DateTime"]), Convert.ToString(jsonErrorLogObject["ErrorMessage"]));
                    // A false result with the helper's flag clear is skipped and the loop goes on,
                    // so true means no reported failure rather than that every entry was stored.
                    if (!bRetval)
                    {
                        if (objclsDataHelp.ErrorFlag)
                        {
                            throw new Exception(objclsDataHelp.ErrorLog);
                        }
                    }

                }

                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "AddMobileErrorLogFromJSon  : " + ex.Message;
                return false;
            }
        }

        #region ApprovalFlow
        /// <summary>
        /// -1 is the failure sentinel; the helper's own -1 is treated as an error and its log is
        /// copied, so -1 can never be returned as a real flow id.
        /// </summary>
        public int GetApprovalFlowByName(string vName,int vStatus)
        {
            try
            {
                ClearErrors();
                int iRetVal = objclsDataHelp.GetApprovalFlowByName(vName, vStatus);

                if (iRetVal == -1)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return iRetVal;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetApprovalFlowByName:" + ex.Message;
                return -1;
            }
        }

        /// <summary>
        /// Sets the status of the named approval flow; a false result from the helper is reported
        /// as a failure.
        /// </summary>
        public bool UpdateApprovalFlowStatus(String vName,Int32 vStatus)
        {
            try
            {
                ClearErrors();

                bool bRetVal = objclsDataHelp.UpdateApprovalFlowStatus(vName , vStatus);

                if (!bRetVal)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return true;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "UpdateApprovalFlowStatus  : " + ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the named flow's status, with -1 reserved for failure as in
        /// GetApprovalFlowByName.
        /// </summary>
        public int GetApprovalFlowStatus(String vName)
        {
            try
            {
                ClearErrors();

                int iRetVal = objclsDataHelp.GetApprovalFlowStatus(vName);

                if (iRetVal == -1)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }

                return iRetVal;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetApprovalFlowStatus:" + ex.Message;
                return -1;
            }

        }
        #endregion
        /// <summary>
        /// Calls the helper's job-role lookup with the filter text; null means failure, and the
        /// failure is logged under this method's name.
        /// </summary>
        public DataTable GetJobRoleDetail(string vLikeWise)
        {
            try
            {
                ClearErrors();

                DataTable vdtbl = objclsDataHelp.GetJobRoleLikeWise(vLikeWise);

                if (vdtbl == null)
                {
                    throw new Exception(objclsDataHelp.ErrorLog);
                }
                return vdtbl;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetJobRoleDetail :" + ex.Message;
                return null;
            }
        }

        /// <summary>
        /// An empty result is always a failure: either the helper's error, or "No Date Formate
        /// Available" when the helper reported none.
        /// </summary>
        public String GetDateFormate(Int32 vLocaleId)
        {
            try
            {
                ClearErrors();

                String vRetVal = objclsDataHelp.GetDateFormate(vLocaleId);
                // Only String.Empty is tested here, so a null from the helper would be returned to
                // the caller as is.
                if (vRetVal == String.Empty)
                {
                    if (objclsDataHelp.ErrorFlag)
	                {
                        throw new Exception(objclsDataHelp.ErrorLog);
	                }
                    throw new Exception("No Date Formate Available");
                }

                return vRetVal;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetDateFormate :" + ex.Message;
                return "";
            }
        }


        /// <summary>
        /// vDateFormate must be exactly "dd/mm/yyyy" or "mm/dd/yyyy" in lowercase, the form
        /// GetDateFormate returns; any other value falls back to day-first.
        /// </summary>
        public String DisplayDateTimeFormate(Int32 vLocaleId, String vDateFormate,DateTime vDate)
        {
            try
            {
                ClearErrors();

                // The "/" and ":" in the pattern follow the current culture's separators; a
                // culture with another date separator changes the output.
                if (vDateFormate == "dd/mm/yyyy")
                {
                    return vDate.ToString("dd/MM/yyyy HH:mm:ss");
                }
                else if (vDateFormate == "mm/dd/yyyy")
                {
                    return vDate.ToString("MM/dd/yyyy HH:mm:ss");
                }

                return vDate.ToString("dd/MM/yyyy HH:mm:ss"); 
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DisplayDateTimeFormate :" + ex.Message;
                // On failure the error text itself is returned in place of a date, so ErrorFlag is
                // the only way to tell the two apart.
                return vErrorLog;
            }
        }

        /// <summary>
        /// Same selection as DisplayDateTimeFormate, but the dashes are literal characters and do
        /// not depend on culture, for example "25-12-2000 08:00:00" in day-first order.
        /// </summary>
        public String DisplayDashDateTimeFormate(Int32 vLocaleId, String vDateFormate, DateTime vDate)
        {
            try
            {
                ClearErrors();

                if (vDateFormate == "dd/mm/yyyy")
                {
                    return vDate.ToString("dd-MM-yyyy HH:mm:ss");
                }
                else if (vDateFormate == "mm/dd/yyyy")
                {
                    return vDate.ToString("MM-dd-yyyy HH:mm:ss");
                }

                return vDate.ToString("dd-MM-yyyy HH:mm:ss");
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DisplayDashDateTimeFormate :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Date-only form of the same selection; unknown format strings give day-first order.
        /// </summary>
        public String DisplayDateFormate(Int32 vLocaleId, String vDateFormate, DateTime vDate)
        {
            try
            {
                ClearErrors();

                if (vDateFormate == "dd/mm/yyyy")
                {
                    return vDate.ToString("dd/MM/yyyy");
                }
                else if (vDateFormate == "mm/dd/yyyy")
                {
                    return vDate.ToString("MM/dd/yyyy");
                }

                return vDate.ToString("dd/MM/yyyy"); 
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DisplayDateFormate :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Two-digit-year version, for example day-first "dd/MM/yy"; the century is dropped, so the
        /// result cannot be parsed back without ambiguity.
        /// </summary>
        public String DisplayDateFormateShort(Int32 vLocaleId, String vDateFormate, DateTime vDate)
        {
            try
            {
                ClearErrors();

                if (vDateFormate == "dd/mm/yyyy")
                {
                    return vDate.ToString("dd/MM/yy");
                }
                else if (vDateFormate == "mm/dd/yyyy")
                {
                    return vDate.ToString("MM/dd/yy");
                }

                return vDate.ToString("dd/MM/yy");
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DisplayDateFormateShort :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Date-only form with literal dashes; on failure the error log text is returned instead of
        /// a date.
        /// </summary>
        public String DisplayDashDateFormate(Int32 vLocaleId, String vDateFormate, DateTime vDate)
        {
            try
            {
                ClearErrors();

                if (vDateFormate == "dd/mm/yyyy")
                {
                    return vDate.ToString("dd-MM-yyyy");
                }
                else if (vDateFormate == "mm/dd/yyyy")
                {
                    return vDate.ToString("MM-dd-yyyy");
                }

                return vDate.ToString("dd-MM-yyyy"); 
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DisplayDashDateFormate :" + ex.Message;
                return vErrorLog;
            }
        }

        /// <summary>
        /// Day and month only, in the order set by the format string; the year is omitted.
        /// </summary>
        public String DisplayDateFormatMMDD(Int32 vLocaleId, String vDateFormate, DateTime vDate)
        {
            try
            {
                ClearErrors();

                if (vDateFormate == "dd/mm/yyyy")
                {
                    return vDate.ToString("dd/MM");
                }
                else if (vDateFormate == "mm/dd/yyyy")
                {
                    return vDate.ToString("MM/dd");
                }

                return vDate.ToString("dd/MM"); 
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "DisplayDashDateFormate :" + ex.Message;
                return vErrorLog;
            }
        }


        /// <summary>
        /// 0 is both the failure value and possibly a real helper result; only a set helper flag
        /// makes it an error, so with the flag clear 0 is returned as an ordinary value.
        /// </summary>
        public Int32 GetLocaleIdFromCompanyMaster()
        {
            try
            {
                ClearErrors();

                Int32 vLocaleId= objclsDataHelp.GetLocaleIdFromCompanyMaster();

                if (vLocaleId == 0)
                {
                    if (objclsDataHelp.ErrorFlag)
                    {
                        throw new Exception(objclsDataHelp.ErrorLog);
                    }                   
                }
                return vLocaleId;
            }
            catch (Exception ex)
            {
                this.vErrorFlag = true;
                this.vErrorLog = "GetLocaleIdFromCompanyMaster :" + ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Joins a folder name onto a fixed root folder; no folder is created and existence is not
        /// checked.
        /// </summary>
        public string GetFilePath(string FolderName)
        {
            string vRootFolder = @"C:\tmo\SYSTARAS";
            // Path.Combine returns FolderName unchanged when it is itself a rooted path, so the
            // fixed root is not applied in that case.
            string vFilePath = Path.Combine(vRootFolder, FolderName);
            return vFilePath;
        }
    }
}
