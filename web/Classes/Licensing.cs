using System;
using System.Data;
using DataAccessLayer;

/// <summary>
/// The installed licence: the protection row, the licensed pages and the licence requests.
/// </summary>
public class Licensing
{
    SqlHelper objSqlHelper = new SqlHelper();

    public DataSet SelectLicenseExpiryDate()
    {
        // The alias keeps the lowercase column name that readers use.
        return objSqlHelper.ExecuteDataset("SELECT ExpiryDate AS expirydate FROM TA_Tbl_Protection");
    }

    public DataSet SelectLicenseRequestIDReactivation()
    {
        // Only the newest pending request; an empty table when none is pending.
        return objSqlHelper.ExecuteDataset("SELECT RequestID FROM TA_Tbl_LicenseRequest WHERE IsPending = 1 ORDER BY RequestID DESC LIMIT 1");
    }

    public void UpdateResponseDetails(long requestId, bool isPending)
    {
        objSqlHelper.ExecuteNonQuery("UPDATE TA_Tbl_LicenseRequest SET IsPending = @p1 WHERE RequestID = @p0", requestId, isPending);
    }

    public DataSet SelectLICPendingForwardedRecords()
    {
        return objSqlHelper.ExecuteDataset("SELECT Result FROM TA_Tbl_LicenseRequest WHERE IsPending = 1 ORDER BY RequestID DESC");
    }

    public DataSet SelectFromProtectionTable()
    {
        return objSqlHelper.ExecuteDataset("SELECT * FROM TA_Tbl_Protection");
    }

    // Only the first licensed number of employees stay active
    public void ActivateEmployeeBasedOnLicence(string noOfEmployees)
    {
        // Employees with the lowest ids stay active and all others become inactive. For example,
        // "2" with ids 1, 2 and 5 leaves 1 and 2 active. Text that is not a number throws before
        // the update.
        objSqlHelper.ExecuteNonQuery("UPDATE TA_Tbl_Employee e LEFT JOIN (SELECT Employee_Id FROM TA_Tbl_Employee ORDER BY Employee_Id LIMIT @p0) l ON l.Employee_Id = e.Employee_Id SET e.IsActive = l.Employee_Id IS NOT NULL", Convert.ToInt32(noOfEmployees));
    }

    public void InsertIntoProtectionTable(string customerId, string packageId, string packageVersion, string noOfConcurrentUser, string noOfEmployee, string noOfTerminal, string macAddress, string licenseGenerationDate, string expiryDate, string moduleNo, string enable, string transToLicenseValidationDate, string transAccessLimitedMode, string transToLicenseValidationALM, string reportsToLicenseValidationDate, string disabledPages)
    {
        // Keeps a single protection row. The delete and insert are separate statements, so a
        // failing insert leaves the table empty.
        objSqlHelper.ExecuteNonQuery("DELETE FROM TA_Tbl_Protection");
        // Values go by position, so their order must match the table's columns.
        objSqlHelper.ExecuteNonQuery("INSERT INTO TA_Tbl_Protection VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12, @p13, @p14, @p15)", customerId, packageId, packageVersion, noOfConcurrentUser, noOfEmployee, noOfTerminal, macAddress, licenseGenerationDate, expiryDate, moduleNo, enable, transToLicenseValidationDate, transAccessLimitedMode, transToLicenseValidationALM, reportsToLicenseValidationDate, disabledPages);
    }

    // The licensed pages replace the ones stored
    public void InsertIntoTATblPage(DataTable pages)
    {
        // Separate statements: a failing row leaves only the rows inserted before it.
        objSqlHelper.ExecuteNonQuery("DELETE FROM TA_Tbl_Page");
        foreach (DataRow row in pages.Rows)
        {
            // Each named column must exist in pages, or reading the row throws.
            objSqlHelper.ExecuteNonQuery("INSERT INTO TA_Tbl_Page (pageId, displayName, path, parentId, orderBy, ParentIdForSubMenu) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", row["pageId"], row["displayName"], row["path"], row["parentId"], row["orderBy"], row["ParentIdForSubMenu"]);
        }
    }

    // Gives the employees without a grade the default grade of the basic edition
    public void UpdateDefaultGradeForSE(string gradeName, int gradeLevel, int modifiedBy)
    {
        // Adds the grade only when none of that name exists.
        objSqlHelper.ExecuteNonQuery("INSERT INTO TA_Tbl_Grade (GradeName, GradeLevel) SELECT @p0, @p1 FROM DUAL WHERE NOT EXISTS (SELECT 1 FROM TA_Tbl_Grade WHERE GradeName = @p0)", gradeName, gradeLevel);
        // Only employees without a grade are touched; LIMIT 1 picks one when names repeat.
        objSqlHelper.ExecuteNonQuery("UPDATE TA_Tbl_Employee SET Grade_Id = (SELECT Grade_Id FROM TA_Tbl_Grade WHERE GradeName = @p0 LIMIT 1) WHERE Grade_Id IS NULL", gradeName);
    }

    // Gives the SuperAdmin group the rights to the licensed pages and their parent menus
    public void UpdateDefaultRights(string pageIds, string parentIds, int modifiedBy)
    {
        // Both lists are joined and empty entries dropped. For example, "3,4" and "" give 3 and 4;
        // a non-number throws.
        foreach (string pageId in (pageIds + "," + parentIds).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
        {
            // INSERT IGNORE skips rights already held. Nothing is added when there is no
            // SuperAdmin group.
            objSqlHelper.ExecuteNonQuery("INSERT IGNORE INTO TA_Tbl_UserRights (UserGroup_Id, PageID) SELECT UserGroup_Id, @p0 FROM TA_Tbl_UserGroup WHERE GroupName = 'SuperAdmin'", Convert.ToInt32(pageId));
        }
    }
}
