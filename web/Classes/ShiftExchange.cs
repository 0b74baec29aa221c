using System.Data;
using DataAccessLayer;

public class ShiftExchange
{
    // The date, time and domain settings
    public DataSet Select_DateandTimeFormat()
    {
        return new SqlHelper().ExecuteDataset("SELECT DateFormat, TimeFormat, isDomain, DomainName, DomainAdminUserName, DomainAdminPassword FROM TA_Tbl_Settings");
    }
}
