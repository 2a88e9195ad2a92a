// Uses the library as a caller does: a recently-used list, a JSON row diff and the date formats.
// Needs COMMON_SQL_CONNECTION pointing at SQL Server or the stand-in of stubs/SqlServer.
using System;
using System.Data;
using Common;

clsComman common = new clsComman(1);

for (int i = 1; i <= 5; i++)
{
    // False with no error means the item is in the list already.
    if (!common.MaintainMRUList(42, "Employee record " + i, 2, "Edit" + i) && common.ErrorFlag)
        Console.WriteLine("MaintainMRUList failed: " + common.ErrorLog);
}
DataTable list = common.GetRoleMRUList(42);
if (list == null)
    Console.WriteLine("GetRoleMRUList failed: " + common.ErrorLog);
else
    foreach (DataRow row in list.Rows)
        Console.WriteLine("Recently used: " + row["Details"] + " at " + common.DisplayDateTime((DateTime)row["ADate"]));

ClsJson json = new ClsJson();
DataTable employee = new DataTable();
employee.Columns.Add("Name");
employee.Columns.Add("Branch");
employee.Rows.Add("Asha", "Pune");
string[] keys = json.GenerateJsonKey(employee);
string before = json.GenerateJsonString(employee);
employee.Rows[0]["Branch"] = "Delhi";
DataTable changes = json.CompareJsonData(keys, before, json.GenerateJsonString(employee));
if (changes == null)
    Console.WriteLine("CompareJsonData failed: " + json.ErrorLog);
else
    foreach (DataRow row in changes.Rows)
        Console.WriteLine("Changed " + row["Type"] + ": " + row["Oldvalue"] + " -> " + row["NewValue"]);

foreach (string format in new[] { "dd/mm/yyyy", "mm/dd/yyyy" })
    Console.WriteLine("Today in " + format + ": " + common.DisplayDateFormate(0, format, DateTime.Today));
