using System;
using DataAccessLayer;

/// <summary>
/// Checks the database against what the licence allows.
/// </summary>
public class DemoVersion
{
    SqlHelper objSqlHelper = new SqlHelper();

    // The number of enabled (licensed) pages in the database
    public int LicenseModuleCheck()
    {
        return Convert.ToInt32(objSqlHelper.ExecuteScalar("SELECT COUNT(*) FROM TA_Tbl_Page"));
    }

    // True while the active employees are no more than the licence allows
    public bool LoginCheckEmployeeCreation(string licenseType, int allowedEmployees)
    {
        return Convert.ToInt32(objSqlHelper.ExecuteScalar("SELECT COUNT(*) FROM TA_Tbl_Employee WHERE IsActive = 1")) <= allowedEmployees;
    }
}
