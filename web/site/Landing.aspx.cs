/*
 * Prepares the dashboard landing page for a signed-in user. It loads localized alert texts into
 * client script, warns about license expiry, and loads the active year setting. It also stores the
 * user's level rights and organisation levels in session. Page_Load drives all of it and depends
 * on session values set elsewhere, such as the active language, user group and date formats. The
 * helpers write their results into Session and the application Cache rather than returning them,
 * so other pages read Session["LevelRights"], Session["OrgLevels"], Session["CheckMandatoryPage"],
 * Session["SearchFromDate"] and Cache["ActiveYearSetting"].
 */
using System;
using System.Data;
using System.Web.UI;
using System.Text;
using System.Reflection;
using System.Resources;
using System.Threading;
using System.Globalization;
using System.Web.Caching;
using System.IO;

public partial class Landing : Base.BasePage
{
    /// <summary>
    /// Rebuilt on every request in Page_Load from the session's language name; ci is the current
    /// thread culture used for every resource lookup.
    /// </summary>
    ResourceManager rm;
    CultureInfo ci;
    cls_Common objCommon = new cls_Common();
    EmployeeEventData ObjEmployeeEventData = new EmployeeEventData();
    DataSet dstAttendance = new DataSet();
    GetReports rptEmp = new GetReports();
    Rpt_Common rptcommon = new Rpt_Common();
    /// <summary>
    /// Runs the base load first, then the language check, client alerts, license check, year
    /// setting and level rights. Order matters because the organisation level query below reads
    /// Session["LevelRights"], which is written earlier in this same call.
    /// </summary>
    protected override void Page_Load(object sender, EventArgs e)
    {
        base.Page_Load(sender, e);
        if (!IsPostBack)
            objCommon.menu("Dashboard", "179");
        // Without a language the resource names cannot be resolved; Response.Redirect with one
        // argument ends the response, so nothing after it runs for such a request.
        if (Session["Session_ActiveLanguage"] == null)
        {
            Response.Redirect("Index.aspx");
        }
        string strResource = Convert.ToString(Session["Session_ActiveLanguage"]);
        rm = new ResourceManager(strResource, Assembly.Load("App_GlobalResources"));
        ci = Thread.CurrentThread.CurrentCulture;
        string strMessage = "";
        strMessage += "<script language='javascript'>";
        // Each call hands localized texts to a client-side function so its validation alerts
        // appear in the user's language; the block is rebuilt and registered on every request,
        // postbacks included.
        strMessage = strMessage + "MaxLengthh('" + rm.GetString("Alert_MaximumLengthis", ci) + "');";
        strMessage = strMessage + "SetAlertMessages('" + rm.GetString("Alert_EnterDate", ci) + "','" + rm.GetString("Alert_EnterToDate", ci) + "');";
        // SetAlertCheckDate takes sixteen messages by position, and some keys are passed twice to
        // fill separate slots; changing the order changes which alert appears for which error.
        strMessage = strMessage + "SetAlertCheckDate('" + rm.GetString("Alert_Validmonthdatefourdigit", ci) + "','" + rm.GetString("Alert_Validdatemonthfourdigit", ci) + "','" + rm.GetString("Alert_Invalidyearentry", ci) + "','" + rm.GetString("Alert_Invalidmonthentry", ci) + "','" + rm.GetString("Alert_Invaliddateentry", ci) + "','" + rm.GetString("Alert_IncorrectdateformatDDMONYYYY", ci) + "','" + rm.GetString("Alert_Entertime", ci) + "','" + rm.GetString("Alert_Invalidvalueforhours", ci) + "','" + rm.GetString("Alert_Invalidvalueforminites", ci) + "','" + rm.GetString("Alert_Invalidtimeformat1", ci) + "','" + rm.GetString("Alert_PleaseentervalidDateandTime", ci) + "','" + rm.GetString("Alert_ValiddatemonthMMDDYYHHMM", ci) + "','" + rm.GetString("Alert_ValiddatemonthMMDDYYHHMMTT", ci) + "','" + rm.GetString("Alert_PleaseentervalidDateandTime", ci) + "','" + rm.GetString("Alert_Invalidvalueforhours", ci) + "','" + rm.GetString("Alert_Invalidvalueforminites", ci) + "');";
        strMessage += "</script>";
        Page.RegisterStartupScript("SetAlertMessages", strMessage);

        CheckDemoVersion();

        GenerateMenu();

        //Check the Rights
        if (Session["Session_ActiveLanguage"] != null)
        {
            strResource = Convert.ToString(Session["Session_ActiveLanguage"]);
            rm = new ResourceManager(strResource, Assembly.Load("App_GlobalResources"));
            ci = Thread.CurrentThread.CurrentCulture;

            //Access Right For Page Level
            userRightsEventData ObjUserRights = new userRightsEventData();
            DataSet DTuserMgt = new DataSet();

            // Session["LevelRights"] defaults to "0" and is replaced only when the first returned
            // row has a non-null LevelId.
            DTuserMgt = ObjUserRights.SelectLevelRights(Convert.ToInt32(Session["userGroup_Id"]));
            Session["LevelRights"] = "0";
            if ((DTuserMgt != null) && (DTuserMgt.Tables.Count > 0))
            {
                if ((DTuserMgt.Tables[0].Rows.Count > 0))
                {
                    if (!(DTuserMgt.Tables[0].Rows[0]["LevelId"] == DBNull.Value))
                    {
                        string strLevelId = Convert.ToString(DTuserMgt.Tables[0].Rows[0]["LevelId"]);
                        Session["LevelRights"] = strLevelId;
                    }
                }
            }

            // Runs whenever a language is set, which the earlier redirect already guarantees for
            // any request that reaches here.
            CheckMandatoryPage();
        }

        // Passes the input date format to client script through the hidden field, refreshed on
        // every request.
        Hidden1.Value = Convert.ToString(Session["IDateFormat"]);

        if (!IsPostBack)
        {


            cls_master_levels obj_master = new cls_master_levels();
            DataSet ds = new DataSet();
            if ((Session["UserGroupName"]!=null))
            {
                // Fetches the organisation levels allowed by the level rights just stored; when
                // UserGroupName is missing, the empty DataSet created above is what gets stored.
                ds = obj_master.getOrgLevelUpdated (0, Convert.ToString(Session["LevelRights"]), 0, Convert.ToString(Session["UserGroupName"] ));
            }

            Session["OrgLevels"] = ds;

            // A null value converts to zero in the second test, so in effect this clears
            // parentLevelId whenever it holds any value.
            if (Session["parentLevelId"] != null || Convert.ToInt32(Session["parentLevelId"]) != 0)
            {
                Session["parentLevelId"] = null;
            }

        }

        // Checked last so that every session value above is in place before the user is sent on to
        // the pending page.
        if (Session["SanctionUrl"] != null)
        {
            Response.Redirect(Session["SanctionUrl"].ToString());
        }
    }

    /// <summary>
    /// Stores "Not Required" only when the first row has a non-null MandatoryChecking equal to 0; a
    /// null or non-zero value, a null result or no rows all give "Required".
    /// </summary>
    protected void CheckMandatoryPage()
    {
        cls_Common objcommon = new cls_Common();

        DataSet ds = new DataSet();

        ds = objcommon.GetCheckMandatory();

        if (ds != null && ds.Tables[0].Rows.Count > 0)
        {
            if (ds.Tables[0].Rows[0]["MandatoryChecking"] != DBNull.Value && Convert.ToInt16(ds.Tables[0].Rows[0]["MandatoryChecking"]) == 0)
            {
                Session["CheckMandatoryPage"] = "Not Required";
            }
            else
            {
                Session["CheckMandatoryPage"] = "Required";
            }
        }
        else
            Session["CheckMandatoryPage"] = "Required";


    }


    /// <summary>
    /// Treats at least one .lic file in the LicenseFile folder as a licensed install; otherwise the
    /// label text becomes the demo notice. The label is hidden in both branches.
    /// </summary>
    protected void CheckDemoVersion()
    {
        string[] destPaths;
        destPaths = System.IO.Directory.GetFiles(Server.MapPath("LicenseFile"), "*.lic");
        int intLength = destPaths.Length;

        if (intLength > 0)
        {
            lblDemo.Visible = false;
            lblDemo.Text = "Welcome<br />" + Session["user"].ToString();

            // A missing day count converts to 0 and so leads to the expires-today alert.
            Int32 intRemaningDays = Convert.ToInt32(Session["sExpiryDays"]);
            String sremainingDate = Convert.ToString(Session["sExpiryDate"]);

            // Only 0 to 5 remaining days raise an alert: 3 gives "within 3 day(s)", 0 uses the
            // expires-today text, and 6 or a negative count shows nothing. Both alerts share one
            // script key, so only one is registered.
            if (intRemaningDays <= 5 && intRemaningDays >= 0)
            {
                if (intRemaningDays == 0)
                {
                    String strMessageLC;
                    strMessageLC = "<script language='javascript' type='text/javascript'>";
                    strMessageLC = strMessageLC + "alert('Your Software License will be expired Today, Please update license On/Before " + sremainingDate + "');";
                    strMessageLC += " </script>";
                    this.RegisterStartupScript("licenseUptScript", strMessageLC);
                }
                else
                {
                    String strMessageLC;
                    strMessageLC = "<script language='javascript' type='text/javascript'>";
                    strMessageLC = strMessageLC + "alert('Your Software License will be expired within " + intRemaningDays.ToString() + " day(s) , Please update license On/Before " + sremainingDate + "');";
                    strMessageLC += " </script>";
                    this.RegisterStartupScript("licenseUptScript", strMessageLC);
                }
            }
        }
        else
        {
            lblDemo.Visible = false;
            lblDemo.Text = "Demo Version";
        }
    }

    /// <summary>
    /// Loads the active year setting and stores its id, bounds and default search start date in
    /// Session. It keeps a label of the form "StartMonth StartYear - EndMonth EndYear" in the
    /// application-wide Cache, which every user's requests share.
    /// </summary>
    protected void GenerateMenu()
    {
        cls_Common objCommon = new cls_Common();
        DataSet Years = new DataSet();
        string strActYrSett,strFromYear,strToMonth, strToYear,strFromMonth;

        Years = objCommon.GetYearsetting();

        // Only the first row is used; with no rows the else branch sets the cached label to empty.
        if (Years.Tables[0].Rows.Count > 0)
        {
            Session["YearSettingsId"] = Convert.ToInt32(Years.Tables[0].Rows[0]["YearSettings_Id"]);
            Session["YearSettingFromDate"] = Convert.ToString(Years.Tables[0].Rows[0]["YearSettingFromDate"]);
            Session["YearSettingToDate"] = Convert.ToString(Years.Tables[0].Rows[0]["YearSettingToDate"]);
            strFromYear = Years.Tables[0].Rows[0]["StartYear"].ToString();
            strFromMonth = Years.Tables[0].Rows[0]["StartMonth"].ToString();

            strToYear = Years.Tables[0].Rows[0]["EndYear"].ToString();
            strToMonth = Years.Tables[0].Rows[0]["EndMonth"].ToString();
            //default search date
            Session["SearchFromDate"] =Convert.ToDateTime(Years.Tables[0].Rows[0]["FromDate"]);
            

            strActYrSett = strFromMonth + " " + strFromYear + " - " + strToMonth + " " + strToYear;
            // Convert.ToString turns a missing entry into an empty string, so the empty test is
            // what detects an absent label.
            string strActYrSettCache = Convert.ToString(Cache["ActiveYearSetting"]);// Read data from the Cache object
            if ((strActYrSettCache == null) || (strActYrSettCache == string.Empty))
            {
                // If the data is not in the cache, add it to the Cache object
                TimeSpan OffsetTime = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
                System.Web.HttpContext.Current.Cache.Remove("ActiveYearSetting");

                System.Web.HttpContext.Current.Cache.Insert("ActiveYearSetting", strActYrSett, null, DateTime.MaxValue, OffsetTime, System.Web.Caching.CacheItemPriority.NotRemovable, null);
            }
            else
            {
                // The entry is replaced only when the label built from the database differs from
                // the cached one.
                if (strActYrSett != strActYrSettCache)
                {
                    // Else Remove the present cache and Update the latest Active Year Settings 
                    TimeSpan OffsetTime = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
                    System.Web.HttpContext.Current.Cache.Remove("ActiveYearSetting");
                    System.Web.HttpContext.Current.Cache.Insert("ActiveYearSetting", strActYrSett, null, DateTime.MaxValue, OffsetTime, System.Web.Caching.CacheItemPriority.NotRemovable, null);
                }
            }
        }
        else
        {
            // Without a year setting row, the label is cached as empty and the search start date
            // falls back to today.
            TimeSpan OffsetTime = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
            System.Web.HttpContext.Current.Cache.Remove("ActiveYearSetting");
            System.Web.HttpContext.Current.Cache.Insert("ActiveYearSetting", "", null, DateTime.MaxValue, OffsetTime, System.Web.Caching.CacheItemPriority.NotRemovable, null);
            // Today's date is shortened, parsed back and formatted with Session["MDateFormat"],
            // which must be set or the ToString call on it throws.
            Session["SearchFromDate"] = Convert.ToDateTime(DateTime.Now.ToShortDateString()).ToString(Session["MDateFormat"].ToString());
        }
    }
}
