using System;
using System.Data;
using DataAccessLayer;

/// <summary>
/// Employee sign-in data: account locks, grade and last login / logout times.
/// </summary>
public class EmployeeEventData
{
    SqlHelper objSqlHelper = new SqlHelper();

    public DataSet GetLockLogin(string loginName)
    {
        return objSqlHelper.ExecuteDataset("SELECT IsActive, LockedTime FROM TA_Tbl_LoginLock WHERE LoginName = @p0", loginName);
    }

    public void InsertUpdateLockLogin(string loginName, int isActive)
    {
        // Keeps one row per login through the duplicate key. On update only IsActive changes and
        // LockedTime keeps its first value.
        objSqlHelper.ExecuteNonQuery("INSERT INTO TA_Tbl_LoginLock (LoginName, IsActive, LockedTime) VALUES (@p0, @p1, NOW()) ON DUPLICATE KEY UPDATE IsActive = @p1", loginName, isActive);
    }

    public string SelectGradeLevel(string employeeId)
    {
        // No employee or no grade gives "".
        return Convert.ToString(objSqlHelper.ExecuteScalar("SELECT g.GradeLevel FROM TA_Tbl_Employee e JOIN TA_Tbl_Grade g ON g.Grade_Id = e.Grade_Id WHERE e.Employee_Id = @p0", employeeId));
    }

    public DataSet GetLastLoginTime(string loginName)
    {
        // Matches the login name or the email address, so either may be passed.
        return objSqlHelper.ExecuteDataset("SELECT LastLoginTime, LastLogoutTime FROM TA_Tbl_Employee WHERE LoginName = @p0 OR EmailId = @p0", loginName);
    }

    public void InsertUpdateLastLogin(string loginName)
    {
        objSqlHelper.ExecuteNonQuery("UPDATE TA_Tbl_Employee SET LastLoginTime = NOW() WHERE LoginName = @p0 OR EmailId = @p0", loginName);
    }

    public void InsertUpdateLastLogout(string loginName)
    {
        // Updates every employee whose login or email matches.
        objSqlHelper.ExecuteNonQuery("UPDATE TA_Tbl_Employee SET LastLogoutTime = NOW() WHERE LoginName = @p0 OR EmailId = @p0", loginName);
    }
}
