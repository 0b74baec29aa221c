using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Resources;
using System.Threading;
using System.Globalization;



/// <summary>
/// This page is used to check the help.
/// </summary>
public partial class Help_Help : Base.BasePage
{
    #region "Variables"
    protected System.Web.UI.WebControls.Label lbl_Header;
    protected System.Web.UI.WebControls.SiteMapPath site;
    ResourceManager rm;
    CultureInfo ci;
    EmailConfiguration objEmailConfiguration = new EmailConfiguration();
    GetReports objGetReports = new GetReports();
    Cls_CheckUser objCheckUser = new Cls_CheckUser();
    cls_Common objcommon = new cls_Common();

    DataSet ds_Checkuser = new DataSet();
    string strScript = string.Empty;
    string strFileNameandPath = string.Empty;
    string strSetAlert;
    int auEmpId;
    string source_Language;
    int intPreviewShown;
    #endregion
    #region "Page Events"

     protected override void Page_Load(object sender, EventArgs e)
        {  
        base.Page_Load(sender, e);
       
        if (!Page.IsPostBack)
        {
            // Page access and the help menu entry are set up only on the first load, not on
            // postbacks.
            base.CheckPages(249);
            objcommon.menu("Menu_help", "249");
        }
        source_Language = Convert.ToString(Session["Session_ActiveLanguage"]);
        // The resource base name is the session's active language, so each language needs a
        // resource set of that name in App_GlobalResources; an empty session value gives an empty
        // base name.
        rm = new System.Resources.ResourceManager(source_Language, System.Reflection.Assembly.Load("App_GlobalResources"));
        ci = Thread.CurrentThread.CurrentCulture;
        // The session value names the breadcrumb provider and is reapplied on every load,
        // postbacks included.
        site.SiteMapProvider = Convert.ToString(Session["SiteMapProvider"]);
       
        }

    #endregion
}
