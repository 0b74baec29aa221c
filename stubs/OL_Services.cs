// Stand-in for the online licence server, which cannot be reached from here: it always refuses,
// answering every activation request with no rows.
using System.Data;

namespace OLServices
{
    public class OL_Services
    {
        public DataSet LicenseActivate(short requestId, bool reactivation)
        {
            DataSet ds = new DataSet();
            ds.Tables.Add(new DataTable());
            return ds;
        }
    }
}
