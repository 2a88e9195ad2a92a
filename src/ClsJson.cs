/*
 * Turns a DataTable's column names and cell values into a JSON object string, and compares two
 * JSON object strings key by key, reporting changed values as rows of a DataTable. Names from
 * GenerateJsonKey can serve as CompareJsonData's key list, and text from GenerateJsonString can
 * serve as its old or new JSON. Each of the three conversion methods resets the shared error
 * fields on entry. On any exception it sets them and returns null instead of throwing, so callers
 * check ErrorFlag after each call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Jayrock.Json;
using Jayrock.Json.Conversion;

namespace Common
{
    public class ClsJson
    {
        /// <summary>
        /// Together with vErrorLog this describes only the most recent call, because each
        /// conversion method clears both before doing any work.
        /// </summary>
        bool vErrorFlag;
        string vErrorLog;


        #region "Error"

        public void ClearErrors()
        {
            vErrorFlag = false;
            vErrorLog = string.Empty;
        }

        public String ErrorLog
        {
            get { return vErrorLog; }
            set { vErrorLog = value; }
        }

        public Boolean ErrorFlag
        {
            get { return vErrorFlag; }
            set { vErrorFlag = value; }
        }

        #endregion

        public string[] GenerateJsonKey(DataTable tblJsonKey)
        {
            try
            {
                ClearErrors();
                // The array is sized from the column count and filled in column order, so index i
                // holds the name of column i. A null table throws here, and the caller gets null
                // with ErrorFlag set.
                String[] arrKeys = new String[tblJsonKey.Columns.Count];
                int vI = 0;
                foreach (DataColumn dc in tblJsonKey.Columns)
                {
                    arrKeys[vI] = dc.ColumnName;
                    vI++;
                }
                return arrKeys;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GenerateJsonKey :" + ex.Message;
                return null;
            }
        }

        public String GenerateJsonString(DataTable tblJsonKey)
        {
            try
            {
                ClearErrors();
                Dictionary<string, string> rowValues = new Dictionary<string, string>();
                foreach (DataRow dsRow in tblJsonKey.Rows)
                {
                    foreach (DataColumn Col in tblJsonKey.Columns)
                    {
                        String keysName = Col.ColumnName;
                        // Every value is the cell's ToString text, so a DBNull cell becomes an
                        // empty string and numbers lose their type. For example, a column Age
                        // holding 30 is exported as "Age":"30".
                        String keysValue = dsRow[Col].ToString();

                        rowValues.Add(keysName, keysValue);
                    }
                }
                // Jayrock serializes the dictionary as one JSON object whose members are the
                // column names.
                return giveJson(rowValues);
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "GenerateJsonKey :" + ex.Message;
                return null;
            }
        }

        private String giveJson(Object convertme)
        {
            return Jayrock.Json.Conversion.JsonConvert.ExportToString(convertme);
        }

        public DataTable CompareJsonData(String[] varrKey, String voldJson, String vNewJson)
        {
            try
            {
                ClearErrors();
                DataTable dt = new DataTable();
                dt.Columns.Add("Type", typeof(System.String));
                dt.Columns.Add("Oldvalue", typeof(System.String));
                dt.Columns.Add("NewValue", typeof(System.String));

                JsonObject oJsonOld = Jayrock.Json.Conversion.JsonConvert.Import<JsonObject>(voldJson);
                JsonObject oJsonNew = Jayrock.Json.Conversion.JsonConvert.Import<JsonObject>(vNewJson);

                // The name arrays let the loop require that a requested key exists on both sides.
                // A key missing from either JSON is skipped and adds no row.
                JsonArray arrkeyold = oJsonOld.GetNamesArray();
                JsonArray arrkeyNew = oJsonNew.GetNamesArray();

                for (int vKey = 0; vKey < varrKey.Length; vKey++)
                {
                    if (arrkeyold.Contains(varrKey[vKey]) && arrkeyNew.Contains(varrKey[vKey]))
                    {
                        // Both sides are compared as their string forms, and only differing keys
                        // produce a row. For example, key Status with old 1 and new 2 adds
                        // (Status, 1, 2), so an empty result means no listed key changed.
                        if (Convert.ToString(oJsonOld[varrKey[vKey]]) != Convert.ToString(oJsonNew[varrKey[vKey]]))
                        {
                            dt.Rows.Add(varrKey[vKey], Convert.ToString(oJsonOld[varrKey[vKey]]), Convert.ToString(oJsonNew[varrKey[vKey]]));
                        }
                    }
                }

                return dt;
            }
            catch (Exception ex)
            {
                vErrorFlag = true;
                vErrorLog = "CompareJsonData: " + ex.Message;
                return null;
            }
        }
    }
}
