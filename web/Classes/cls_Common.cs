using System;
using System.Data;
using System.Globalization;
using System.Web;
using DataAccessLayer;
using MySqlConnector;

/// <summary>
/// Common look-ups shared by the pages.
/// </summary>
public class cls_Common
{
    SqlHelper objSqlHelper = new SqlHelper();

    // "1" when the database named in the connection string exists and opens, "0" when the string is
    // empty or names no database on the server, else the error's text
    public string CheckDatabaseExists(string connectionString)
    {
        try
        {
            if (connectionString == string.Empty)
            {
                return "0";
            }
            MySqlConnectionStringBuilder builder = new MySqlConnectionStringBuilder(connectionString);
            string database = builder.Database;
            builder.Database = string.Empty;
            object found = new SqlHelper(builder.ConnectionString).ExecuteScalar("SELECT COUNT(*) FROM information_schema.SCHEMATA WHERE SCHEMA_NAME = @p0", database);
            if (database == string.Empty || Convert.ToInt32(found) == 0)
            {
                return "0";
            }
            new SqlHelper(connectionString).ExecuteScalar("SELECT 1");
            return "1";
        }
        catch (Exception ex)
        {
            return ex.Message;
        }
    }

    // 1 when the user name and password are a SuperAdmin group member's, else 0
    public int CheckSuperAdminUser(string connectionString, string userName, string password)
    {
        try
        {
            object count = new SqlHelper(connectionString).ExecuteScalar("SELECT COUNT(*) FROM TA_Tbl_Employee e JOIN TA_Tbl_UserGroup g ON g.UserGroup_Id = e.UserGroup_Id WHERE g.GroupName = 'SuperAdmin' AND e.LoginName = @p0 AND BINARY e.Password = @p1", userName, password);
            return Convert.ToInt32(count) > 0 ? 1 : 0;
        }
        catch (Exception)
        {
            return 0;
        }
    }

    // The active employee whose login name or mail is the given name
    public DataSet UserAuthenticateDomain(string name)
    {
        return objSqlHelper.ExecuteDataset("SELECT Employee_Id AS EmpId, EmployeeName, Photo, Employee_Id, EmailId, Employee_Code_Id, UserGroup_Id FROM TA_Tbl_Employee WHERE IsActive = 1 AND (LoginName = @p0 OR EmailId = @p0)", name);
    }

    // The pages that the user group has rights to
    public DataSet getUserMenu(int parentId, short userGroupId, string menuName)
    {
        return objSqlHelper.ExecuteDataset("SELECT PageID FROM TA_Tbl_UserRights WHERE UserGroup_Id = @p0", userGroupId);
    }

    public DataSet SelectGroupName(int userGroupId)
    {
        return objSqlHelper.ExecuteDataset("SELECT GroupName AS groupName, hasSpecialRights, ReportsBasedOn, IndividualUsers FROM TA_Tbl_UserGroup WHERE UserGroup_Id = @p0", userGroupId);
    }

    // The date written in the given format, as the thread culture's short date
    public string DateConvertion(string format, string date)
    {
        return DateTime.ParseExact(date, format, CultureInfo.CurrentCulture).ToShortDateString();
    }

    // The page id when the licensed pages hold it, else 0
    public int CheckPageExistsInLicense(int pageId)
    {
        return Convert.ToInt32(objSqlHelper.ExecuteScalar("SELECT COUNT(*) FROM TA_Tbl_Page WHERE pageId = @p0", pageId)) > 0 ? pageId : 0;
    }

    // Sets up the page's menu entry: the menu names the breadcrumb's site map provider
    public void menu(string menuName, string pageId)
    {
        HttpContext.Current.Session["SiteMapProvider"] = menuName;
    }

    public DataSet GetCheckMandatory()
    {
        return objSqlHelper.ExecuteDataset("SELECT MandatoryChecking FROM TA_Tbl_Settings");
    }

    // The active year setting
    public DataSet GetYearsetting()
    {
        return objSqlHelper.ExecuteDataset("SELECT YearSettings_Id, FromDate AS YearSettingFromDate, ToDate AS YearSettingToDate, YEAR(FromDate) AS StartYear, MONTHNAME(FromDate) AS StartMonth, YEAR(ToDate) AS EndYear, MONTHNAME(ToDate) AS EndMonth, FromDate FROM TA_Tbl_YearSettings WHERE IsActive = 1");
    }
}
