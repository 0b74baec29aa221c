using System.Data;
using DataAccessLayer;

public class MultiLingualEventData
{
    public DataSet GetEmployeeLingual(int employeeId)
    {
        // Empty result when the employee is missing or its language has no row.
        return new SqlHelper().ExecuteDataset("SELECT l.Resource_File_Name FROM TA_Tbl_Employee e JOIN TA_Tbl_Language l ON l.Language_Id = e.Language_Id WHERE e.Employee_Id = @p0", employeeId);
    }
}
