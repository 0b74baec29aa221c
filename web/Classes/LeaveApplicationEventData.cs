using System.Data;
using DataAccessLayer;

public class LeaveApplicationEventData
{
    public DataSet GetEmployeeGroupName(int employeeId)
    {
        // Employees without a matching group are dropped by the join, giving an empty table.
        return new SqlHelper().ExecuteDataset("SELECT g.GroupName, g.hasSpecialRights, g.ReportsBasedOn, g.IndividualUsers FROM TA_Tbl_Employee e JOIN TA_Tbl_UserGroup g ON g.UserGroup_Id = e.UserGroup_Id WHERE e.Employee_Id = @p0", employeeId);
    }
}
