using System.Data;
using DataAccessLayer;

public class cls_master_levels
{
    // The organisation levels that the level rights allow; the SuperAdmin group sees every level
    public DataSet getOrgLevelUpdated(int parentLevelId, string levelRights, int levelId, string userGroupName)
    {
        return new SqlHelper().ExecuteDataset("SELECT Level_Id, LevelName, ParentLevel_Id FROM TA_Tbl_OrgLevel WHERE @p1 = 'SuperAdmin' OR FIND_IN_SET(Level_Id, @p0) > 0 ORDER BY Level_Id", levelRights, userGroupName);
    }
}
