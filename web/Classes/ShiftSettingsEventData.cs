using System.Data;
using DataAccessLayer;

public class ShiftSettingsEventData
{
    public DataSet GetShiftSettings()
    {
        // With no WHERE clause, every shift settings row is returned.
        return new SqlHelper().ExecuteDataset("SELECT CumulativeWeekStartDay, CumulativeWeekEndDay, MonthStartDay, MonthEndDay FROM TA_Tbl_ShiftSettings");
    }
}
