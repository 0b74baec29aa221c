using System.Data;
using DataAccessLayer;

public class userRightsEventData
{
    // The organisation levels (comma separated) that the user group may see
    public DataSet SelectLevelRights(int userGroupId)
    {
        return new SqlHelper().ExecuteDataset("SELECT LevelId FROM TA_Tbl_UserGroup WHERE UserGroup_Id = @p0", userGroupId);
    }
}
