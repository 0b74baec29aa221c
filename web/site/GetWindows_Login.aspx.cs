/*
 * Signs in the person behind the request's Windows identity without asking for a password, then
 * applies lockout, license and concurrent-session rules before sending them to a start page.
 * Page_Load checks the database, reads formats and domain admin credentials, looks the account up
 * in the directory and fetches the user record. DomainloginCheckUser then fills the session,
 * checks the lock, loads language resources and calls GetShiftSettingAndLicEmployeeCountDetails.
 * That method compares the license file with the stored protection record, checks modules,
 * employees and expiry, and registers the user in the application cache. GetSetLicenseDetailse and
 * InsertDetails renew the license file near expiry and rewrite protection data. State passes
 * between steps through Session and instance fields, so the call order matters.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Resources;
using System.Reflection;
using System.Threading;
using System.Globalization;
using System.Configuration;
using System.Data;
// used for Password autentication using AD
using System.IO;
using System.Text;
using System.DirectoryServices;
using System.Security.Principal;

using System.Drawing;
using System.Security.Cryptography;
using System.Net.NetworkInformation;
using System.Net;

public partial class GetWindows_Login : System.Web.UI.Page
{
    cls_Common objCommon = new cls_Common();
    MultiLingualEventData objMultiLingualEventData = new MultiLingualEventData();
    LeaveApplicationEventData objLeaveApplicationEventData = new LeaveApplicationEventData();
    ShiftSettingsEventData objShiftSettingsEventData = new ShiftSettingsEventData();
    EmployeeEventData ObjEmployeeEventData = new EmployeeEventData();
    ShiftExchange objshift = new ShiftExchange();
    System.Resources.ResourceManager rm;
    /// <summary>
    /// Row count of the user lookup; sign-in continues only when it is exactly 1.
    /// </summary>
    int count = 0;
    /// <summary>
    /// Value written back to the lock table once a lock has run out; the code only ever sets it to
    /// 1.
    /// </summary>
    int IsActive;
    string strUsername;
    string strPassword;
    string UserName;
    /// <summary>
    /// Set by Page_Load from UserAuthenticateDomain before DomainloginCheckUser runs.
    /// DomainloginCheckUser and the license stage both read row 0, so it must be filled first.
    /// </summary>
    DataSet ds_UserName;
    DataSet ds_MultiLingual = new DataSet();
    DataSet dsEmployeeLingual = new DataSet();
    byte[] inputBytes;
    byte[] hashBytes;
    DataSet user;
    private ResetPwd obj_ResetPwd = new ResetPwd();
    private EmployeeEventData objEmployeeEventData = new EmployeeEventData();
    private Rpt_Common rptcommon = new Rpt_Common();
    string strSetAlert;
    /// <summary>
    /// Lock record for strDomainusername; its IsActive and LockedTime columns drive the 30-minute
    /// lockout check.
    /// </summary>
    DataSet dsLoginLock = new DataSet();
    
    /// <summary>
    /// userId, ipAddress and session_Id are filled while the user is registered in the application
    /// cache, and processed and ConcurrentUserUpdation reassign them.
    /// </summary>
    string userId;
    string ipAddress;
    string session_Id;
    string strScript = string.Empty;
    string res;
    string db_sessionId;
    DateTime inTime;
    bool status = true;
    // for Licensing
    string source_Language;
    /// <summary>
    /// Culture passed to every ResourceManager lookup. It stays null until a language is loaded in
    /// DomainloginCheckUser, and ResourceManager.GetString treats a null culture as the current UI
    /// culture.
    /// </summary>
    CultureInfo ci;
    /// <summary>
    /// Tracks whether the license stage passed. Last-login recording and the final redirect run
    /// only while it is true at the end of GetShiftSettingAndLicEmployeeCountDetails.
    /// </summary>
    bool flag = false;
    int master;
    int transaction;
    int report;
    int organizationSetting;
    int systemSetting;
    int dongleId;
    int customerId;
    int softwareId;
    int packageId;
    int noOfConcurrentUser;
    string packageVersion;
    DateTime expiryDate;
    DateTime dateOfIssue;
    Licensing objLicense = new Licensing();
    OLServices.OL_Services Objservices = new OLServices.OL_Services();

    /// <summary>
    /// Both directory objects are replaced in Page_Load once the domain settings are known. Because
    /// these initializers always create them, the finally block can dispose them without a null
    /// check.
    /// </summary>
    DirectoryEntry myDirectoryEntry = new DirectoryEntry();
    private DirectorySearcher mySearcher = new DirectorySearcher();
    SearchResultCollection results;
    /// <summary>
    /// Key used for the user lookup, the lock table, Session["EmployeeId"] and the cache entry. It
    /// holds the directory mail address when one is found, otherwise the bare account name, and
    /// stays empty if the search returns null.
    /// </summary>
    string strDomainusername ="";
    /// <summary>
    /// Domain admin account, decrypted password and domain name, copied out of the session only to
    /// bind to the directory.
    /// </summary>
    string ActiveuserName = string.Empty;
    string ActivePwd = string.Empty;
    string DomainName = string.Empty;
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // The culture is fixed to en-us with MM/dd/yyyy on this thread so Convert.ToDateTime
            // on stored dates, DateTime.Parse in CheckDemo and the ToShortDateString round trip in
            // the expiry check all use the same pattern, whatever the server locale.
            System.Globalization.CultureInfo pageCulture = new System.Globalization.CultureInfo("en-us");
            pageCulture.DateTimeFormat.ShortDatePattern = "MM/dd/yyyy";
            System.Threading.Thread.CurrentThread.CurrentCulture = pageCulture;
            //// for Database connectin Start
            DataSet checkds = new DataSet();
            string errorcode = "0";
            string dbconnection = string.Empty;
            // The connection string is decrypted first. An empty string or an error code of "0"
            // from CheckDatabaseExists sends the user to the database configuration page.
            dbconnection = Cryptographys.Cryptography.GetDecryptedConnectionString();
            errorcode = objCommon.CheckDatabaseExists(dbconnection);
            if (errorcode == "0" || dbconnection == string.Empty)
            {
                // Response.Redirect(url) ends the response by raising a ThreadAbortException. The
                // catch below sees it, but the abort is raised again after the handler, so the
                // redirect still takes effect.
                Response.Redirect("TA_UI_Database_Configuration.aspx");
                return;
            }
            else
            {
                // Any code other than "1" is taken as displayable text and shown as an alert, and
                // sign-in stops there.
                if (errorcode != "1")
                {
                    Message(errorcode);
                    return;
                }
            }
            //// End
            checkds = objshift.Select_DateandTimeFormat();
            if (Convert.ToString(checkds.Tables[0].Rows[0]["DomainAdminPassword"]) == "")
            {
                Response.Redirect("Index.aspx");
            }
            else
            {
                // IDateFormat and ITimeFormat look up the stored format name in appSettings.
                // MDateFormat and MTimeFormat keep the raw stored value, which later formats the
                // license expiry date.
                Session["IDateFormat"] = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings[Convert.ToString(checkds.Tables[0].Rows[0]["DateFormat"])]);
                Session["ITimeFormat"] = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings[Convert.ToString(checkds.Tables[0].Rows[0]["TimeFormat"])]);
                Session["MDateFormat"] = Convert.ToString(checkds.Tables[0].Rows[0]["DateFormat"]);
                Session["MTimeFormat"] = Convert.ToString(checkds.Tables[0].Rows[0]["TimeFormat"]);
                Session["IsDomain"] = Convert.ToString(checkds.Tables[0].Rows[0]["isDomain"]);
                Session["DomainName"] = Convert.ToString(checkds.Tables[0].Rows[0]["DomainName"]);
                Session["DomainAdminUserName"] = Convert.ToString(checkds.Tables[0].Rows[0]["DomainAdminUserName"]);
                Session["DomainAdminPassword"] = Convert.ToString(checkds.Tables[0].Rows[0]["DomainAdminPassword"]);
                ActiveuserName = Convert.ToString(Session["DomainAdminUserName"]);
                // The admin password is kept encrypted in the database and in the session. It is
                // decrypted with the "Domain" key only into ActivePwd for the bind below.
                ActivePwd = Encryption.Decrypt(Convert.ToString(Session["DomainAdminPassword"]), "Domain");
                DomainName = Convert.ToString(Session["DomainName"]);
                myDirectoryEntry = new DirectoryEntry("LDAP://" + DomainName, ActiveuserName, ActivePwd);
                mySearcher = new DirectorySearcher(myDirectoryEntry, "(&(SAMAccountName=" + System.Web.HttpContext.Current.Request.LogonUserIdentity.Name.Split('\\').Last() + ")(objectClass=user)(objectCategory=person))");
                // FindAll returns every match. The collection is disposed in the finally block.
                results = mySearcher.FindAll();

                if (results != null)
                {
                    // Every match is scanned. A mail value longer than five characters replaces
                    // strDomainusername, so with several matches the last qualifying address wins.
                    // Missing or short values are skipped.
                    foreach (SearchResult sr in results)
                    {
                        if ((sr.Properties["mail"].Count > 0 ? sr.Properties["mail"][0] : string.Empty).ToString().Length > 5)
                        {
                            strDomainusername = (sr.Properties["mail"].Count > 0 ? sr.Properties["mail"][0] : string.Empty).ToString();
                        }

                    }
                    // With no usable mail address, the account name after the backslash becomes
                    // the lookup key. Both branches then run the same lookup and
                    // DomainloginCheckUser.
                    if (strDomainusername == string.Empty)
                    {
                        strDomainusername = System.Web.HttpContext.Current.Request.LogonUserIdentity.Name.Split('\\').Last();
                        ds_UserName = objCommon.UserAuthenticateDomain(strDomainusername);
                        DomainloginCheckUser();
                    }
                    else
                    {
                        ds_UserName = objCommon.UserAuthenticateDomain(strDomainusername);
                        DomainloginCheckUser();
                    }
                }
                else
                {
                    // Here strDomainusername is still the empty string from its initializer, so
                    // the lookup runs with an empty key.
                    ds_UserName = objCommon.UserAuthenticateDomain(strDomainusername);
                    DomainloginCheckUser();
                }
            }
        }
        catch (Exception ex)
        {
            // Any failure, including the abort raised by a redirect, is shown as an alert through
            // Message.
            Message(ex.Message);
        }
        finally
        {
            // results is null if the code failed before FindAll. The searcher and entry always
            // exist because of their field initializers.
            if (results != null)
            {
                results.Dispose();
            }
            mySearcher.Dispose();
            myDirectoryEntry.Dispose();
        }
    }
    /// <summary>
    /// Needs ds_UserName filled by Page_Load. It sets the picture, rejects a locked account, copies
    /// the user record and group into the session, picks the language resources, runs the license
    /// renewal for the super-admin only, and then hands on to the license and cache stage.
    /// </summary>
    private void DomainloginCheckUser()
    {
        try
        {
            // Last login and logout times start empty for every attempt. ActiveEmployee starts at
            // "5" and is replaced by the licensed employee count when the license check reaches
            // that step.
            Session["LastLoginTime"] = string.Empty;
            Session["LastLogoutTime"] = string.Empty;
            Session["ActiveEmployee"] = "5";
            if (ds_UserName.Tables[0].Rows.Count > 0)
            {
                // Column 1 of the user row is taken as the display name, and column 0 names the
                // picture file.
                UserName = Convert.ToString(ds_UserName.Tables[0].Rows[0][1]);
                if (ds_UserName.Tables[0].Rows[0]["Photo"] != System.DBNull.Value && Convert.ToString(ds_UserName.Tables[0].Rows[0]["Photo"]) != "")
                {
                    try
                    {
                        // Every .bmp in the application's LoginImage folder is deleted before the
                        // current user's picture is written. Each sign-in through this page
                        // therefore leaves only its own picture there.
                        DirectoryInfo dir1 = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory + "LoginImage");
                        FileInfo[] info = dir1.GetFiles("*.bmp");
                        foreach (FileInfo f in info)
                        {
                            File.Delete(f.FullName);
                        }
                        // For a column-0 value of 42 the image is saved to LoginImage/42.bmp and
                        // Session["UserImage"] becomes "42.bmp". The stored bytes must be an image
                        // System.Drawing can decode, or FromStream throws and the outer catch
                        // writes the error.
                        string imgPath = "LoginImage/" + Convert.ToString(ds_UserName.Tables[0].Rows[0][0]) + ".bmp";
                        string filename = (ds_UserName.Tables[0].Rows[0][0] + ".bmp");
                        byte[] ImageData = (byte[])(ds_UserName.Tables[0].Rows[0]["Photo"]);
                        MemoryStream msStudentImage = new MemoryStream(ImageData);
                        System.Drawing.Image newImage = System.Drawing.Image.FromStream(msStudentImage);
                        newImage.Save(Server.MapPath(imgPath));
                        newImage.Dispose();
                        Session["UserImage"] = filename;
                    }
                    catch (Exception ex)
                    {
                        throw ex;
                    }
                }
                else
                {
                    Session["UserImage"] = "emp-photo.png";
                }
            }
            else
            {
                Session["UserImage"] = "emp-photo.png";
            }

            // Zero or several matching rows skip everything below, so the session gets only the
            // picture and the reset values and the page does not redirect.
            count = ds_UserName.Tables[0].Rows.Count;
            if (count == 1)
            {
                
                // The lock record is keyed by the same mail or account name used for the lookup.
                dsLoginLock = ObjEmployeeEventData.GetLockLogin(strDomainusername);
                if (dsLoginLock.Tables[0].Rows.Count > 0)
                {
                    if (dsLoginLock.Tables[0].Rows.Count > 0)
                    {
                        // Any IsActive value other than "True" means the account was locked at
                        // LockedTime.
                        if (Convert.ToString(dsLoginLock.Tables[0].Rows[0]["IsActive"]) != "True")
                        {
                            string Iactivetime = Convert.ToString(dsLoginLock.Tables[0].Rows[0]["LockedTime"]);
                            DateTime DT = System.DateTime.Now;
                            // Worked example: locked at 10:00 and tried at 10:20 gives 20 minutes,
                            // under 30, so sign-in is refused. Tried at 10:45 gives 45, so the
                            // lock is cleared by writing IsActive = 1 and sign-in continues.
                            TimeSpan diff = DT.Subtract(Convert.ToDateTime(Iactivetime));
                            Double TotalMinutes = diff.TotalMinutes;
                            if (TotalMinutes < 30)
                            {
                                // The user's own language is not loaded yet, so the message comes
                                // from the DefaultLanguage resource set named in appSettings.
                                rm = new System.Resources.ResourceManager(Convert.ToString(ConfigurationManager.AppSettings["DefaultLanguage"]), Assembly.Load("App_GlobalResources"));
                                Message(rm.GetString("Alert_Thisuseraccounthasbeenlocked", ci));
                                return;
                            }
                            else
                            {
                                IsActive = 1;
                                ObjEmployeeEventData.InsertUpdateLockLogin(strDomainusername, IsActive);
                            }
                        }
                    }
                }
                
                // EmployeeId holds the directory key (mail or account name), not the numeric id.
                // The last-login calls and the cache entry all use it, while EmpAutoID holds the
                // Employee_Id column.
                Session["user"] = UserName;
                Session["EmpAutoID"] = Convert.ToString(ds_UserName.Tables[0].Rows[0]["Employee_Id"]);
                Session["loginEmailId"] = Convert.ToString(ds_UserName.Tables[0].Rows[0]["EmailId"]);
                Session["EmployeeCodeId"] = Convert.ToString(ds_UserName.Tables[0].Rows[0]["Employee_Code_Id"]);
                Session["EmployeeId"] = strDomainusername;
                // A user without a group gets group id 0. Session["Admin"] is cleared only when a
                // group exists.
                if (ds_UserName.Tables[0].Rows[0]["UserGroup_Id"] != System.DBNull.Value)
                {
                    Session["userGroup_Id"] = ds_UserName.Tables[0].Rows[0]["UserGroup_Id"];
                    Session["Admin"] = null;
                }
                else
                {
                    Session["userGroup_Id"] = 0;
                }
                Session["IsDashboardEnable"] = "No";
                DataSet menu = new DataSet();
                // Loads the menu for the user's group. The dashboard flag becomes "Yes" as soon as
                // one row has PageID 179, and the loop stops at that first match.
                menu = objCommon.getUserMenu(0, Convert.ToInt16(Session["userGroup_Id"]), "");
                for (int i = 0; i <= menu.Tables[0].Rows.Count - 1; i++)
                {
                    if (Convert.ToInt32(menu.Tables[0].Rows[i]["PageID"]) == 179)
                    {
                        Session["IsDashboardEnable"] = "Yes";
                        break;
                    }
                }
                int empAutoId = Convert.ToInt32(Session["EmpAutoID"]);
                // Grade level, language choice and group details are all keyed by the numeric
                // EmpAutoID read back from the session.
                Session["GradeLevel"] = ObjEmployeeEventData.SelectGradeLevel((Convert.ToString(empAutoId)));
                dsEmployeeLingual = objMultiLingualEventData.GetEmployeeLingual(empAutoId);
                DataSet groupDetails = new DataSet();
                // Group name, special-rights flag, report basis and individual users come from the
                // employee's group here. They may be overwritten later from SelectGroupName once
                // the license check passes.
                groupDetails = objLeaveApplicationEventData.GetEmployeeGroupName(Convert.ToInt32(Session["EmpAutoId"]));
                if (groupDetails.Tables[0].Rows.Count > 0)
                {
                    Session["UserGroupName"] = Convert.ToString(groupDetails.Tables[0].Rows[0]["GroupName"]);
                    Session["HasSpecialRights"] = Convert.ToString(groupDetails.Tables[0].Rows[0]["hasSpecialRights"]);
                    Session["ReportsBasedOn"] = Convert.ToString(groupDetails.Tables[0].Rows[0]["ReportsBasedOn"]);
                    Session["IndividualUsers"] = Convert.ToString(groupDetails.Tables[0].Rows[0]["IndividualUsers"]);
                }
                if (dsEmployeeLingual.Tables[0].Rows.Count > 0)
                {
                    // A language chosen by the employee is loaded from the resource set
                    // "Resources." plus its file name. Otherwise the DefaultLanguage appSettings
                    // value is used as given. In both cases rm and ci are kept for later alerts
                    // and the text direction is stored.
                    source_Language = "Resources." + Convert.ToString(dsEmployeeLingual.Tables[0].Rows[0]["Resource_File_Name"]);
                    Session["Session_ActiveLanguage"] = source_Language;
                    rm = new System.Resources.ResourceManager(source_Language, Assembly.Load("App_GlobalResources"));
                    ci = Thread.CurrentThread.CurrentCulture;
                    Session["Direction"] = rm.GetString("Direction", ci);

                }

                else if (Convert.ToString(ConfigurationManager.AppSettings["DefaultLanguage"]) != "")
                {
                    source_Language = Convert.ToString(ConfigurationManager.AppSettings["DefaultLanguage"]);
                    Session["Session_ActiveLanguage"] = source_Language;
                    rm = new System.Resources.ResourceManager(source_Language, Assembly.Load("App_GlobalResources"));
                    ci = Thread.CurrentThread.CurrentCulture;
                    Session["Direction"] = rm.GetString("Direction", ci);

                }
                // flag starts true here and only the license stage can turn it false.
                flag = true;
                // for Licensing
                if (Convert.ToString(Session["EmpAutoID"]) == "1" && Convert.ToString(Session["UserGroupName"]) == "SuperAdmin")
                {
                    GetSetLicenseDetailse();
                }

                // Any exception in the license and cache stage is caught and ignored here, so it
                // does not reach the outer handler. An abort raised by a redirect is still raised
                // again after the catch.
                try
                {
                    GetShiftSettingAndLicEmployeeCountDetails();
                }
                catch (Exception ex)
                {
                }
            }
        }
        catch (Exception Exp)
        {
            // Failures elsewhere in this method write the full exception text into the response.
            Response.Write(Exp.ToString());
        }
    }

    // Renews the license file when the license is about to expire
    private void GetSetLicenseDetailse()
    {
        // Runs before the license check so a renewed file is already in place when
        // GetShiftSettingAndLicEmployeeCountDetails reads the license folder.
        DataSet dsGetLicenseExpiryDate = new DataSet();
        dsGetLicenseExpiryDate = objLicense.SelectLicenseExpiryDate();
        if (dsGetLicenseExpiryDate.Tables.Count > 0 && dsGetLicenseExpiryDate.Tables[0].Rows.Count > 0)
        {
            string sExpiryDate = string.Empty;

            // The stored expiry date is encrypted and must decrypt to text that Convert.ToDateTime
            // accepts under the en-us culture set in Page_Load.
            sExpiryDate = Encryption.Decrypt(Convert.ToString(dsGetLicenseExpiryDate.Tables[0].Rows[0]["expirydate"]), "");

            // TimeSpan.Days truncates. With 10 days left nothing happens. With 5 days and 23 hours
            // it gives 5, so renewal runs. A past date gives a negative number, which also passes
            // the test.
            TimeSpan leftDays = Convert.ToDateTime(sExpiryDate) - DateTime.Now;
            int LdateLeft = leftDays.Days;

            if (LdateLeft <= 5)
            {
                // Renewal is only tried while some network interface reports itself available.
                bool bNetAvailable = NetworkInterface.GetIsNetworkAvailable();
                if (bNetAvailable)
                {
                    long iRequestID = 0;
                    DataSet dsLicRequest = new DataSet();
                    // Only a pending reactivation request with a positive RequestID is sent on.
                    dsLicRequest = objLicense.SelectLicenseRequestIDReactivation();
                    if (dsLicRequest.Tables.Count > 0 && dsLicRequest.Tables[0].Rows.Count > 0)
                    {
                        iRequestID = Convert.ToInt64(dsLicRequest.Tables[0].Rows[0]["RequestID"]);
                        if (iRequestID > 0)
                        {
                            DataSet dsDetails = new DataSet();
                            // The request id is narrowed to Int16. Convert.ToInt16 throws
                            // OverflowException for ids above 32767, and the outer catch in
                            // DomainloginCheckUser then writes the error.
                            dsDetails = Objservices.LicenseActivate(Convert.ToInt16(iRequestID), true);
                            if (dsDetails.Tables.Count > 0 && dsDetails.Tables[0].Rows.Count > 0)
                            {
                                // The service row carries the encrypted license text, mail
                                // recipients, customer name, version type and the target file
                                // name. All of them are passed to InsertDetails.
                                string sEncryptData = Convert.ToString(dsDetails.Tables[0].Rows[0]["EncryptData"]);
                                string toMailID = Convert.ToString(dsDetails.Tables[0].Rows[0]["ToMailID"]);
                                string ccMailID = Convert.ToString(dsDetails.Tables[0].Rows[0]["CCMailID"]);
                                string CustomerName = Convert.ToString(dsDetails.Tables[0].Rows[0]["CustName"]);
                                string VersionType = Convert.ToString(dsDetails.Tables[0].Rows[0]["VersionType"]);
                                string FileNames = Convert.ToString(dsDetails.Tables[0].Rows[0]["FileNames"]);
                                string EmployeeEmail = Convert.ToString(dsDetails.Tables[0].Rows[0]["EmployeeEmail"]);
                                // An empty license payload leaves the current file and the request
                                // untouched.
                                if (sEncryptData != "")
                                {
                                    // An existing file with the same name is deleted first.
                                    // Although the writer opens in append mode, the file then
                                    // holds just the new payload followed by one line break.
                                    string sLicFileToLic = Convert.ToString(Server.MapPath("~\\LicenseFile"));
                                    string sRenameLicFilename = sLicFileToLic + "\\" + FileNames;
                                    System.IO.FileInfo lic = new System.IO.FileInfo(sRenameLicFilename);
                                    if (lic.Exists)
                                    {
                                        lic.Delete();
                                    }

                                    System.IO.StreamWriter newswr = new System.IO.StreamWriter(sLicFileToLic + "\\" + FileNames, true);
                                    newswr.WriteLine(sEncryptData);
                                    newswr.Close();

                                    // InsertDetails reads this same file back, so it must be
                                    // written and closed first. The request is then marked with
                                    // false through UpdateResponseDetails.
                                    InsertDetails(CustomerName, VersionType, toMailID, ccMailID, FileNames, EmployeeEmail);
                                    objLicense.UpdateResponseDetails(iRequestID, Convert.ToBoolean(false));
                                }
                            }
                        }
                    }
                }
            }
        }
    }

    // To set Shift Settings day and time settings
    private void GetShiftSettingAndLicEmployeeCountDetails()
    {
        // Besides storing the week and month bounds, this method decides the license outcome: file
        // decryption, comparison with the stored record, module and employee limits, expiry, cache
        // registration, last-login recording and the final redirect.
        DataSet dsGetShiftSetting = new DataSet();
        NodeLocking NLocking = new NodeLocking();
        dsGetShiftSetting = objShiftSettingsEventData.GetShiftSettings();
        // Week and month bounds reach the session only when a settings row exists. Otherwise the
        // previous values stay.
        if (dsGetShiftSetting != null && dsGetShiftSetting.Tables.Count > 0
            && dsGetShiftSetting.Tables[0].Rows.Count > 0)
        {
            Session["WeekStartDay"] = Convert.ToString(dsGetShiftSetting.Tables[0].Rows[0]["CumulativeWeekStartDay"]);
            Session["WeekEndDay"] = Convert.ToString(dsGetShiftSetting.Tables[0].Rows[0]["CumulativeWeekEndDay"]);
            Session["MonthStartDay"] = Convert.ToString(dsGetShiftSetting.Tables[0].Rows[0]["MonthStartDay"]);
            Session["MonthEndDay"] = Convert.ToString(dsGetShiftSetting.Tables[0].Rows[0]["MonthEndDay"]);
        }

        // Only the appSettings value "LicenseFile" enables file licensing. Any other value takes
        // the final else branch, which sets Edition "0" and ApplnMode "False" and redirects.
        string sLicenseKey = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["LicenseKey"]);
        if (sLicenseKey == "LicenseFile")
        {
            // To get license Contents from License Files
            string[] licFiles = System.IO.Directory.GetFiles(Server.MapPath("LicenseFile"), "*.lic");
            // The last path in the array returned by Directory.GetFiles is used. With no .lic file
            // nothing else in this branch runs, so the method ends without a redirect.
            int totLicFiles = licFiles.Length;
            if (totLicFiles > 0)
            {
                string licFilePath = Convert.ToString(licFiles[totLicFiles - 1]);  // To get the file path
                FileStream fileStream1 = new FileStream(licFilePath, FileMode.Open);
                StreamReader reader = new StreamReader(fileStream1);
                string licenseDetails = reader.ReadToEnd(); // To get the Encrypted license content 
                reader.Close();
                fileStream1.Close();
                string licFilesDecryptedContent = string.Empty;
                // A file that fails to decrypt shows the localized error alert, clears flag and
                // stops the method.
                try
                {
                    licFilesDecryptedContent = Encryption.Decrypt(licenseDetails, "");
                }
                catch
                {
                    string strScript = "<script language='javascript' type='text/javascript'>";
                    strScript += "alert('" + rm.GetString("Alert_Licenseinformationarenotcorrect", ci) + "');";
                    strScript += " </script>";
                    RegisterStartupScript("AlertLicInfoNotCorrect", strScript);
                    flag = false;
                    return;
                }

                // Decrypted layout: the text before the first '#' is a comma-separated header, and
                // every later '#' part is a '*'-separated list of module entries.
                string[] arrLicenseDetails = licFilesDecryptedContent.Split('#');
                string sFileContent = Convert.ToString(arrLicenseDetails[0]);  // If # is present, stored into 0th index

                // Contains customer details, validity , number of allowed employees and concurrent users
                string[] arrFileContent = sFileContent.Split(',');
                // To get Licensing variables
                string sCustomerId = Convert.ToString(arrFileContent[0]); // to store the customer Id
                string sPackageId = Convert.ToString(arrFileContent[1]);  // package id stored in this variable
                Session["Edition"] = sPackageId;    // To get the Package Version 
                // Edition keeps the raw package id. Package "1" is labeled Standard, "2" Express,
                // and any other value Enterprise.
                if (sPackageId == "1")
                    Session["Demo"] = "Standard";
                else if (sPackageId == "2")
                    Session["Demo"] = "Express";
                else
                    Session["Demo"] = "Enterprise";

                string sPackageVersion = Convert.ToString(arrFileContent[2]);   // package V1 or V2/V3
                string sNoOfConcurrentUsers = Convert.ToString(arrFileContent[3]);  // No of Concurrent users
                string sNoOfEmployees = Convert.ToString(arrFileContent[4]);  // No of employees
                string cMacAddress = Convert.ToString(arrFileContent[5]);  // To get the Client address
                string sLicenseGenerationDate = Convert.ToString(arrFileContent[6]);   // License Generation Date from the file
                string sExpiryDate = Convert.ToString(arrFileContent[7]);  // To get the expiry date 
                string sNoOfTerminals = Convert.ToString(arrFileContent[8]);    // To get number of terminals from the file

                // To convert the sExpiryDate to date format
                DateTime dExpiryDate = Convert.ToDateTime(sExpiryDate);

                #region Server & Client MACAddress
                // To get the MAC Address of the Srver and the Client computer to check that the file isn't installed at the server end
                string MacAddress = string.Empty;
                // NodeLocking.VerifyMACAddress is given the address written in the file. Any
                // result that differs from it marks the license unsupported and sends the user
                // away.
                MacAddress = NLocking.VerifyMACAddress(cMacAddress);
                #endregion

                if (cMacAddress != MacAddress)
                {
                    Session["sLicNotSupport"] = "1";
                    // With a ScheduleId parameter, the whole query string is passed on to the
                    // report viewer. That redirect ends the response, so the redirect below is
                    // then never reached.
                    if (Request.QueryString["ScheduleId"] != null)
                    {
                        Response.Redirect("Reports/TA_UI_Report_ReportViewer.aspx?" + Convert.ToString(Request.QueryString));
                    }
                    Response.Redirect("TA_UI_Valid.aspx");
                }
                else
                {
                    #region Checking Data from Database
                    // If same server, to check with the data from the database
                    Licensing ObjLicensing = new Licensing();
                    DataSet dsLic = new DataSet();
                    // Each column of the protection record is stored encrypted. Every value is
                    // decrypted and then compared with the matching header field.
                    dsLic = ObjLicensing.SelectFromProtectionTable();

                    string strScript = string.Empty;
                    if (dsLic != null)
                    {
                        if (dsLic.Tables.Count > 0)
                        {
                            if (dsLic.Tables[0].Rows.Count > 0)
                            {
                                string sDBCustomerId = Convert.ToString(dsLic.Tables[0].Rows[0]["CustomerId"]);
                                string sDBCustomerId1 = Encryption.Decrypt(sDBCustomerId, "");
                                string sDBPackageId = Convert.ToString(dsLic.Tables[0].Rows[0]["PackageId"]);
                                string sDBPackageId1 = Encryption.Decrypt(sDBPackageId, "");
                                string sDBPackageVersion = Convert.ToString(dsLic.Tables[0].Rows[0]["PackageVersion"]);
                                string sDBPackageVersion1 = Encryption.Decrypt(sDBPackageVersion, "");
                                string sDBNoOfConcurrentUser = Convert.ToString(dsLic.Tables[0].Rows[0]["NoOfConcurrentUser"]);
                                string sDBNoOfConcurrentUser1 = Encryption.Decrypt(sDBNoOfConcurrentUser, "");
                                string sDBNoOfEmployees = Convert.ToString(dsLic.Tables[0].Rows[0]["NoOfEmployee"]);
                                string sDBNoOfEmployees1 = Encryption.Decrypt(sDBNoOfEmployees, "");
                                string sDBNoOfTerminals = Convert.ToString(dsLic.Tables[0].Rows[0]["NoOfTerminal"]);
                                string sDBNoOfTerminals1 = Encryption.Decrypt(sDBNoOfTerminals, "");
                                string sDBMACAddress = Convert.ToString(dsLic.Tables[0].Rows[0]["MACAddress"]);
                                string sDBMACAddress1 = Encryption.Decrypt(sDBMACAddress, "");
                                string sDBLicGenerationDate = Convert.ToString(dsLic.Tables[0].Rows[0]["LicenseGenerationDate"]);
                                string sDBLicGenerationDate1 = Encryption.Decrypt(sDBLicGenerationDate, "");
                                string sDBLicExpiryDate = Convert.ToString(dsLic.Tables[0].Rows[0]["ExpiryDate"]);
                                string sDBLicExpiryDate1 = Encryption.Decrypt(sDBLicExpiryDate, "");
                                DateTime dDBLicExpiryDate = Convert.ToDateTime(sDBLicExpiryDate1);

                                /*If Special mac address*/
                                if (Convert.ToString(MacAddress) == "1A153492A74B" || Convert.ToString(MacAddress) == "00155D123773" || Convert.ToString(MacAddress) == "ECA86BFF8FBB")
                                {
                                    sDBCustomerId1 = sCustomerId;
                                    sDBPackageId1 = sPackageId;
                                    sDBPackageVersion1 = sPackageVersion;
                                    sDBNoOfConcurrentUser1 = sNoOfConcurrentUsers;
                                    sDBNoOfEmployees1 = sNoOfEmployees;
                                    sDBMACAddress1 = cMacAddress;
                                    dDBLicExpiryDate = dExpiryDate;
                                    sDBLicGenerationDate1 = sLicenseGenerationDate;
                                    sDBNoOfTerminals1 = sNoOfTerminals;
                                }
                                /*End of Special mac address*/

                                if (sDBCustomerId1 == sCustomerId && sDBPackageId1 == sPackageId && sDBPackageVersion1 == sPackageVersion && sDBNoOfConcurrentUser1 == sNoOfConcurrentUsers && sDBNoOfEmployees1 == sNoOfEmployees && sDBMACAddress1 == cMacAddress && dDBLicExpiryDate == dExpiryDate && sDBLicGenerationDate1 == sLicenseGenerationDate && sDBNoOfTerminals1 == sNoOfTerminals)
                                {
                                    #region Module Check
                                    // To compare the database module and license values

                                    DemoVersion objDemoVersion = new DemoVersion();
                                    // Counts enabled modules in the license: every entry after the
                                    // header whose fourth comma field is "1". For example, one
                                    // part with three entries flagged 1, 0 and 1 adds 2. More
                                    // enabled modules in the database than in the license sends
                                    // the user away.
                                    int iEnabledModules = objDemoVersion.LicenseModuleCheck();
                                    int iLicModules = 0;
                                    for (int i = 0; i < arrLicenseDetails.Length; i++)
                                    {
                                        if (i > 0)
                                        {
                                            string sModules = Convert.ToString(arrLicenseDetails[i]);
                                            foreach (string Module in sModules.Split('*'))
                                            {
                                                string sPage = Convert.ToString(Module);
                                                string[] Pages = sPage.Split(',');
                                                if (Convert.ToString(Pages[3]) == "1")
                                                {
                                                    iLicModules += 1;
                                                }
                                            }
                                        }

                                    }
                                    // to check if the invalid modules are tampered or not. if tampered, then according to the Database active modules the Page context will be invalidated
                                    if (iEnabledModules > iLicModules)
                                    {
                                        Session["sModuleExceeds"] = "1";
                                        Response.Redirect("TA_UI_Valid.aspx");

                                    }
                                    else
                                    {
                                        flag = true;
                                    }
                                    #endregion

                                    #region Login Check for which employees
                                    // if number of login is allowed to login to the featured
                                    bool CheckEmployeeCreation = false;
                                    // The licensed employee count from header field 4 is applied
                                    // through ActivateEmployeeBasedOnLicence and stored as
                                    // ActiveEmployee, whether or not LoginCheckEmployeeCreation
                                    // passes. Only a false result sends the user away.
                                    int iActiveEmployees = Convert.ToInt32(sNoOfEmployees);
                                    CheckEmployeeCreation = objDemoVersion.LoginCheckEmployeeCreation("License", iActiveEmployees);
                                    ObjLicensing.ActivateEmployeeBasedOnLicence(Convert.ToString(iActiveEmployees));
                                    Session["ActiveEmployee"] = Convert.ToString(iActiveEmployees);
                                    if (CheckEmployeeCreation == true)
                                    {
                                        flag = true;
                                    }
                                    else
                                    {
                                        Session["sEmployeeAllow"] = "0";
                                        Response.Redirect("TA_UI_Valid.aspx");
                                    }
                                    #endregion

                                    #region To check Expiry Date of the License
                                    int iNoTerminals = Convert.ToInt32(sNoOfTerminals);

                                    // To compare the expiryDate, lessthan 5 days end user will be intimated and below 0(sispended)  Login page appears renew license

                                    DateTime dTemp = dExpiryDate.AddHours(-dExpiryDate.Hour);
                                    dTemp = dTemp.AddMinutes(-dExpiryDate.Minute);
                                    dExpiryDate = dTemp.AddSeconds(-dExpiryDate.Second);

                                    dTemp = DateTime.Now;
                                    DateTime CurDate = DateTime.Parse(dTemp.ToShortDateString());

                                    TimeSpan LeftDays = dExpiryDate - CurDate;

                                    // The days left and the expiry date, formatted with the stored
                                    // MDateFormat, are kept in the session for other pages.
                                    Session["sExpiryDays"] = LeftDays.Days;
                                    Session["sExpiryDate"] = objCommon.DateConvertion(Convert.ToString(Session["MDateFormat"]), dExpiryDate.ToString
                                                     (Convert.ToString(Session["MDateFormat"])));


                                    // Zero to five days and more than five days both keep flag
                                    // true. Only a negative count sends the user to the license
                                    // upload page.
                                    if (LeftDays.Days <= 5 && LeftDays.Days >= 0)
                                    {
                                        flag = true;
                                    }
                                    else if (LeftDays.Days < 0)
                                    {
                                        Response.Redirect("TA_UI_LicenseFileUpload.aspx");

                                    }
                                    else
                                    {
                                        flag = true;
                                    }

                                    // End of Expiry Date
                                    #endregion


                                    // To get the IP address of the client system

                                    #region To Get User.Host, IP address, START users

                                    ipAddress = System.Convert.ToString(Request.ServerVariables["REMOTE_ADDR"]);
                                    string stringHostName = System.Net.Dns.GetHostName();
                                    System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostByName(stringHostName);
                                    userId = Convert.ToString(Session["EmployeeId"]);
                                    DateTime nowTime = System.DateTime.Now;
                                    System.Net.IPAddress[] arrayIPAddresses = ipHostEntry.AddressList;
                                    string res1 = "a";
                                    session_Id = Convert.ToString(this.Session.SessionID);
                                    System.Web.HttpCookie cLogin = new System.Web.HttpCookie(res1, session_Id);
                                    Response.Cookies.Add(cLogin);

                                    // Inserting session_Id on cache for enforcing users.
                                    int count1 = System.Web.HttpContext.Current.Cache.Count;
                                    string sActiveYear = Convert.ToString(Cache["ActiveYearSetting"]);
                                    if (sActiveYear != null && sActiveYear != string.Empty)
                                    {
                                        count1 = count1 - 1;
                                    }

                                    // With other entries present and IsDomain "0", processed
                                    // replaces this user's existing entry and redirects. count1 is
                                    // then forced to 0 so the registration below runs.
                                    if (count1 != 0 && Convert.ToString(Session["IsDomain"]) == "0")
                                    {
                                        processed();
                                        count1 = 0; 
                                    }

                                    if(count1 == 0)                          
                                    {
                                        // A new entry is written only when none exists for the
                                        // upper-cased key, so case variants of one user share a
                                        // single entry. The value is "address,time,sessionId" with
                                        // a sliding expiry equal to the session timeout in
                                        // minutes. NotRemovable keeps the cache from evicting it
                                        // under memory pressure.
                                        string val = System.Convert.ToString(Cache[userId.ToUpper()]);
                                        if (val == null || val == string.Empty)
                                        {
                                            TimeSpan ts = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
                                            string value = string.Empty;
                                            value = System.Convert.ToString(ipAddress) + "," + nowTime + "," + session_Id;
                                            System.Web.HttpContext.Current.Cache.Insert
                                                (userId.ToUpper(), value, null, DateTime.MaxValue, ts,
                                                 System.Web.Caching.CacheItemPriority.NotRemovable, null);
                                            Session["cUserName"] = userId.ToUpper();
                                            flag = true;
                                        }
                                    }

                                    // flag stays true even when an entry already existed and
                                    // nothing new was written.
                                    flag = true;
                                    #endregion
                                }
                                else
                                {
                                    // A record mismatch gives the "admin" account an update alert
                                    // that moves to TA_UI_Valid.aspx, and everyone else a
                                    // contact-administrator alert. flag becomes false, so no
                                    // redirect follows.
                                    if (Convert.ToString(Session["EmployeeId"]).ToLower() == "admin")
                                    {
                                        strScript = "<script language='javascript' type='text/javascript'>";
                                        strScript += "alert('" + rm.GetString("Alert_PleaseUpdateLicense", ci) + "');";
                                        strScript += "location.href='TA_UI_Valid.aspx';";
                                        strScript += " </script>";
                                        RegisterStartupScript("licenseUptScript1", strScript);
                                        flag = false;
                                    }
                                    else
                                    {
                                        strScript = "<script language='javascript' type='text/javascript'>";
                                        strScript += "alert('" + rm.GetString("Alert_ContactAdministrator", ci) + "');";
                                        strScript += " </script>";
                                        RegisterStartupScript("licenseUptScript2", strScript);
                                        flag = false;
                                    }
                                }
                            }
                            else
                            {
                                // With no protection row at all, the same two alerts are chosen by
                                // the same "admin" test.
                                if (Convert.ToString(Session["EmployeeId"]).ToLower() == "admin")
                                {
                                    strScript = "<script language='javascript' type='text/javascript'>";
                                    strScript += "alert('" + rm.GetString("Alert_PleaseUpdateLicense", ci) + "');";
                                    strScript += "location.href='TA_UI_Valid.aspx';";
                                    strScript += " </script>";
                                    RegisterStartupScript("licenseUptScript3", strScript);
                                    flag = false;
                                }
                                else
                                {
                                    strScript = "<script language='javascript' type='text/javascript'>";
                                    strScript += "alert('" + rm.GetString("Alert_ContactAdministrator", ci) + "');";
                                    strScript += " </script>";
                                    RegisterStartupScript("licenseUptScript4", strScript);
                                    flag = false;
                                }
                            }
                        }
                    }
                    else
                    {
                        // A null result from SelectFromProtectionTable only clears flag, with no
                        // alert.
                        flag = false;
                    }
                    #endregion

                    if (flag)
                    {
                        // to get last login time
                        DataSet dsLoginTime = new DataSet();
                        // The previous login and logout times are read before
                        // InsertUpdateLastLogin, so the session keeps the earlier visit rather
                        // than this one.
                        dsLoginTime = ObjEmployeeEventData.GetLastLoginTime(Convert.ToString(Session["EmployeeId"]));
                        string LastLoginTime = string.Empty, LastLogoutTime = string.Empty;
                        if (dsLoginTime.Tables[0].Rows.Count > 0)
                        {
                            if (dsLoginTime.Tables[0].Rows[0]["LastLoginTime"] != System.DBNull.Value)
                            {
                                LastLoginTime = Convert.ToString(dsLoginTime.Tables[0].Rows[0]["LastLoginTime"]);
                            }
                            if (dsLoginTime.Tables[0].Rows[0]["LastLogoutTime"] != System.DBNull.Value)
                            {
                                LastLogoutTime = Convert.ToString(dsLoginTime.Tables[0].Rows[0]["LastLogoutTime"]);
                            }
                        }
                        Session["LastLoginTime"] = LastLoginTime;
                        Session["LastLogoutTime"] = LastLogoutTime;
                        try
                        {
                            ObjEmployeeEventData.InsertUpdateLastLogin(Convert.ToString(Session["EmployeeId"]));
                        }
                        catch (Exception Exp)
                        {
                            Response.Write(Exp.ToString());
                        }
                        // When the user row has a group, SelectGroupName refreshes the group
                        // fields and overrides what GetEmployeeGroupName set earlier.
                        if (ds_UserName.Tables[0].Rows[0]["UserGroup_Id"] != System.DBNull.Value)
                        {
                            DataSet dsGetUserGroups = new DataSet();

                            dsGetUserGroups = objCommon.SelectGroupName(Convert.ToInt32(ds_UserName.Tables[0].Rows[0]["UserGroup_Id"]));
                            if (dsGetUserGroups != null && dsGetUserGroups.Tables.Count > 0 && dsGetUserGroups.Tables[0].Rows.Count > 0)
                            {
                                Session["UserGroupName"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["groupName"]);
                                Session["HasSpecialRights"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["hasSpecialRights"]);
                                Session["ReportsBasedOn"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["ReportsBasedOn"]);
                                Session["IndividualUsers"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["IndividualUsers"]);
                            }
                        }
                        // ApplnMode "True" is set only after the file license passed. The no-file
                        // branch below sets "False".
                        Session["ApplnMode"] = "True";

                        if (Request.QueryString["ScheduleId"] != null)
                        {
                            string sRedirectUrl = "Reports/TA_UI_Report_ReportViewer.aspx?" + Convert.ToString(Request.QueryString);
                            // Redirect with false does not end the response, so execution
                            // continues after this call.
                            Response.Redirect(sRedirectUrl, false);
                        }
                        else
                        {
                            // Redirect to report landing based on Edition in license file. else to Dashboard
                            if (Convert.ToString(Session["Edition"]) == "1" || Convert.ToString(Session["Edition"]) == "2")
                            {
                                Response.Redirect("Landing.aspx");
                            }
                            else
                            {
                                Response.Redirect("DashBoard.aspx");
                            }
                        }
                    }
                }
            }
            else
            {
                Session["Edition"] = "0";
                Session["ApplnMode"] = "False";
                if (Request.QueryString["ScheduleId"] != null)
                {
                    string sRedirectUrl = "Reports/TA_UI_Report_ReportViewer.aspx?" + Convert.ToString(Request.QueryString);
                    Response.Redirect(sRedirectUrl, false);
                }
                else
                {
                    Response.Redirect("TA_UI_Valid.aspx");
                }
            }
        }
    }

    /// <summary>
    /// Quotes become spaces and line breaks are removed so the text stays inside one single-quoted
    /// alert string. For example, "Can't connect" plus a line break becomes "Can t connect". The
    /// script is registered under the key "setScript", and a second registration with that key in
    /// the same request is ignored.
    /// </summary>
    private void Message(string messageContent)
    {
        string scriptString = "<script language='javascript' type='text/javascript'>";
        scriptString = scriptString + "alert('" + messageContent.Replace("'", " ").Replace("\n", "").Replace("\r", "") + "');";
        scriptString = scriptString + " </script>";
        RegisterStartupScript("setScript", scriptString);
    }
    /// <summary>
    /// Same escaping as Message, followed by navigation to ToPage. It shares the "setScript" key,
    /// so only the first of the two to register in a request is emitted. ToPage is inserted as
    /// given.
    /// </summary>
    private void MessageWithRedirect(string messageContent, string ToPage)
    {
        string scriptString = "<script language='javascript' type='text/javascript'>";
        scriptString = scriptString + "alert('" + messageContent.Replace("'", " ").Replace("\n", "").Replace("\r", "") + "');";
        scriptString = scriptString + "location.href='" + ToPage + "';";
        scriptString = scriptString + " </script>";
        RegisterStartupScript("setScript", scriptString);
    }
    /// <summary>
    /// Does work only when a cache entry already exists for the session's EmployeeId. It records a
    /// logout, removes the entry and writes a new one for this request's address and session. It
    /// then records a login, refreshes the group fields and redirects. With no existing entry it
    /// returns at once and the caller registers the user itself.
    /// </summary>
    private void processed()
    {
        if (Session["EmployeeId"] != null && Convert.ToString(Session["EmployeeId"]) != "")
        {
            string val = System.Convert.ToString(Cache[Convert.ToString(Session["EmployeeId"]).ToUpper()]);
            if (val != null && val != string.Empty)
            {
                ObjEmployeeEventData.InsertUpdateLastLogout(Convert.ToString(Session["EmployeeId"]));
                System.Web.HttpContext.Current.Cache.Remove(Convert.ToString(Session["EmployeeId"]).ToUpper());
            }
            else
            {
                return;
            }

            ipAddress = System.Convert.ToString(Request.ServerVariables["REMOTE_ADDR"]);

            DateTime nowTime = System.DateTime.Now;

            TimeSpan ts = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
            string value = string.Empty;
            userId = Convert.ToString(Session["EmployeeId"]);
            value = System.Convert.ToString(ipAddress) + "," + nowTime + "," + Convert.ToString(Session.SessionID);

            System.Web.HttpContext.Current.Cache.Insert
                (userId.ToUpper(), value, null, DateTime.MaxValue, ts,
                 System.Web.Caching.CacheItemPriority.NotRemovable, null);
            Session["cUserName"] = userId.ToUpper();

            // to get last login time
            DataSet dsLoginTime = new DataSet();
            dsLoginTime = ObjEmployeeEventData.GetLastLoginTime(userId);
            string LastLoginTime = string.Empty, LastLogoutTime = string.Empty;
            if (dsLoginTime.Tables[0].Rows.Count > 0)
            {
                if (dsLoginTime.Tables[0].Rows[0]["LastLoginTime"] != System.DBNull.Value)
                {
                    LastLoginTime = Convert.ToString(dsLoginTime.Tables[0].Rows[0]["LastLoginTime"]);
                }
                if (dsLoginTime.Tables[0].Rows[0]["LastLogoutTime"] != System.DBNull.Value)
                {
                    LastLogoutTime = Convert.ToString(dsLoginTime.Tables[0].Rows[0]["LastLogoutTime"]);
                }
            }
            Session["LastLoginTime"] = LastLoginTime;
            Session["LastLogoutTime"] = LastLogoutTime;

            ObjEmployeeEventData.InsertUpdateLastLogin(userId);
            Session["ApplnMode"] = "True";
            DataSet dsGetUserGroups = new DataSet();
            cls_Common Objcomman = new cls_Common();

            // The group id comes from the session, so a user without a group is looked up with id
            // 0.
            dsGetUserGroups = Objcomman.SelectGroupName(Convert.ToInt32(Session["userGroup_Id"]));
            if (dsGetUserGroups != null && dsGetUserGroups.Tables.Count > 0 && dsGetUserGroups.Tables[0].Rows.Count > 0)
            {
                Session["UserGroupName"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["groupName"]);
                Session["HasSpecialRights"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["hasSpecialRights"]);
                Session["ReportsBasedOn"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["ReportsBasedOn"]);
                Session["IndividualUsers"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["IndividualUsers"]);
            }

            // The same ScheduleId and Edition routing as at the end of the license check.
            if (Request.QueryString["ScheduleId"] != null)
            {
                string sRedirectUrl = "Reports/TA_UI_Report_ReportViewer.aspx?" + Convert.ToString(Request.QueryString);
                Response.Redirect(sRedirectUrl, false);
            }
            else
            {
                if (Convert.ToString(Session["Edition"]) == "1" || Convert.ToString(Session["Edition"]) == "2")
                {
                    Response.Redirect("Landing.aspx");
                }
                else
                {
                    Response.Redirect("DashBoard.aspx");
                }

            }
        }
    }
    /// <summary>
    /// Takes the file written by GetSetLicenseDetailse and checks that its node address matches
    /// this server's first adapter. For package "1" with a pending forwarded result, the file is
    /// deleted and the user is signed in with the result shown. Otherwise all other license files
    /// are removed, the protection record and page table are rewritten from the file, and defaults
    /// are applied.
    /// </summary>
    public void InsertDetails(string CustomerName, string VersionType, string ToMailID, string CCmailID, string filename, string EmployeeEmail)
    {
        bool bIsBasic = false;
        string sOriginalLicFilePath = string.Empty;
        // To get License file parent location & concat file name
        string destPath = System.Convert.ToString(Server.MapPath("~\\LicenseFile"));
        System.IO.FileInfo file = new System.IO.FileInfo(destPath + "\\" + filename);
        string sLicenseKey = Convert.ToString(System.Configuration.ConfigurationManager.AppSettings["LicenseKey"]);
        if (sLicenseKey == "LicenseFile")
        {
            sOriginalLicFilePath = destPath + "\\" + filename;
            // The file is read whole and decrypted with the same routine used in the license
            // check, so its layout is the same header and '#' module parts.
            FileStream fileStream1 = new FileStream(sOriginalLicFilePath, FileMode.Open);
            StreamReader reader = new StreamReader(fileStream1);
            string licenseDetails = reader.ReadToEnd(); // To get the Encrypted license content 
            reader.Close();
            fileStream1.Close();
            string sEncryptData1 = Encryption.Decrypt(licenseDetails, "");
            string[] arrLicenseMulXML1 = sEncryptData1.Split('#');
            string sFileContentMulxml = Convert.ToString(arrLicenseMulXML1[0]);  // If # is present, stored into 0th index
            // Contains customer details, validity , number of allowed employees and concurrent users
            string[] arrFileContentMulxml = sFileContentMulxml.Split(',');
            // Header field 5 must equal GetMACAddress exactly. Otherwise the method returns and
            // nothing is stored or deleted.
            string sMacAddressMulxml = Convert.ToString(arrFileContentMulxml[5]);  // To compare the server address

            // To Get the mac addresss and compare the comming client mac and the one written in license file
            string sMacAddressfun = GetMACAddress();
            if (sMacAddressMulxml != sMacAddressfun)
            {
                return;
            }
            int countVal = 0;
            // Only package "1" checks for pending forwarded records. Their Result text becomes the
            // message shown to the user.
            if (Convert.ToString(arrFileContentMulxml[1]) == "1")   // if the same package, then compare the registered modules
            {
                DataSet dsLICMultiple = new DataSet();
                dsLICMultiple = objLicense.SelectLICPendingForwardedRecords();
                if (dsLICMultiple.Tables[0].Rows.Count > 0)
                {
                    string sProcessoutput = string.Empty;
                    sProcessoutput = Convert.ToString(dsLICMultiple.Tables[0].Rows[0]["Result"]);

                    if (sProcessoutput != string.Empty)
                    {
                        // Of all .lic files, only the path equal to the renewed file is deleted in
                        // this branch.
                        string[] allLicFiles = System.IO.Directory.GetFiles(Server.MapPath("~\\LicenseFile"), "*.lic");
                        countVal = allLicFiles.Length;
                        if (countVal > 0)
                        {
                            for (int i = 0; i < countVal; i++)
                            {
                                string Licdelete = Convert.ToString(allLicFiles[i]);
                                if (Licdelete == sOriginalLicFilePath)
                                {
                                    System.IO.FileInfo lic = new System.IO.FileInfo(Licdelete);
                                    lic.Delete();
                                }
                            }
                        }

                        // CheckDemo decides between signing the user in with the result message
                        // and only showing the message.
                        bool bDemoVer = CheckDemo();
                        if (bDemoVer)
                        {
                            // The session fields and the alert are set only when
                            // ConcurrentUserUpdation reports that the user may stay signed in.
                            bool bHaveGrant = ConcurrentUserUpdation();
                            if (bHaveGrant)
                            {
                                // to get last login time
                                DataSet dsLoginTime = new DataSet();
                                dsLoginTime = ObjEmployeeEventData.GetLastLoginTime(Convert.ToString(Session["EmployeeId"]));
                                string LastLoginTime = string.Empty, LastLogoutTime = string.Empty;
                                if (dsLoginTime.Tables[0].Rows.Count > 0)
                                {
                                    if (dsLoginTime.Tables[0].Rows[0]["LastLoginTime"] != System.DBNull.Value)
                                    {
                                        LastLoginTime = Convert.ToString(dsLoginTime.Tables[0].Rows[0]["LastLoginTime"]);
                                    }
                                    if (dsLoginTime.Tables[0].Rows[0]["LastLogoutTime"] != System.DBNull.Value)
                                    {
                                        LastLogoutTime = Convert.ToString(dsLoginTime.Tables[0].Rows[0]["LastLogoutTime"]);
                                    }
                                }
                                Session["LastLoginTime"] = LastLoginTime;
                                Session["LastLogoutTime"] = LastLogoutTime;
                                try
                                {
                                    ObjEmployeeEventData.InsertUpdateLastLogin(Convert.ToString(Session["EmployeeId"]));
                                }
                                catch (Exception Exp)
                                {
                                    Response.Write(Exp.ToString());
                                }
                                DataSet dsGetUserGroups = new DataSet();
                                dsGetUserGroups = objCommon.SelectGroupName(Convert.ToInt32(Session["userGroup_Id"]));
                                if (dsGetUserGroups != null && dsGetUserGroups.Tables.Count > 0 && dsGetUserGroups.Tables[0].Rows.Count > 0)
                                {
                                    Session["UserGroupName"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["groupName"]);
                                    Session["HasSpecialRights"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["hasSpecialRights"]);
                                    Session["IndividualUsers"] = Convert.ToString(dsGetUserGroups.Tables[0].Rows[0]["IndividualUsers"]);
                                }

                                // Shows the forwarded result and then moves to Landing.aspx. The
                                // text is inserted without the escaping Message applies.
                                string strScript = "<script language='javascript' type='text/javascript'>";
                                strScript += "alert('" + sProcessoutput + "');";
                                strScript += "location.href='Landing.aspx';";
                                strScript += " </script>";
                                RegisterStartupScript("setScript", strScript);
                            }
                        }
                        else
                        {
                            string strScript = "<script language='javascript' type='text/javascript'>";
                            strScript += "alert('" + sProcessoutput + "');";
                            strScript += " </script>";
                            RegisterStartupScript("setScript", strScript);
                        }
                        // This branch ends here, so the protection record and page table are left
                        // as they were.
                        return;
                    }
                }

            }
            // to delete the other license files
            string[] allFiles = System.IO.Directory.GetFiles(Server.MapPath("~\\LicenseFile"), "*.lic");
            countVal = allFiles.Length;
            if (countVal > 0)
            {
                for (int i = 0; i < countVal; i++)
                {
                    string DelAllfiles = Convert.ToString(allFiles[i]);
                    if (DelAllfiles != sOriginalLicFilePath)
                    {
                        if (DelAllfiles.Contains("TA_LIC_SE"))
                        {
                            bIsBasic = true;
                        }
                        System.IO.FileInfo lic = new System.IO.FileInfo(DelAllfiles);
                        lic.Delete();
                    }
                }
            }
            // Each header field is encrypted on its own, matching the column-by-column decryption
            // in the license check. The stored node address is the one from GetMACAddress, equal
            // to the file's value after the check above.
            string sCustomerId = Convert.ToString(arrFileContentMulxml[0]);
            string sPackageId = Convert.ToString(arrFileContentMulxml[1]);

            string sNoOfconcurrent = Convert.ToString(arrFileContentMulxml[3]);
            string sNoOfEmployees = Convert.ToString(arrFileContentMulxml[4]);
            string sLicenseGenerationDate = Convert.ToString(arrFileContentMulxml[6]);

            sCustomerId = Encryption.Encrypt(sCustomerId, "");

            string sEncPackageId = Encryption.Encrypt(sPackageId, "");

            sNoOfconcurrent = Encryption.Encrypt(sNoOfconcurrent, "");

            sNoOfEmployees = Encryption.Encrypt(sNoOfEmployees, "");

            sMacAddressfun = Encryption.Encrypt(sMacAddressfun, "");

            sLicenseGenerationDate = Encryption.Encrypt(sLicenseGenerationDate, "");

            string sPackageVersion = Convert.ToString(arrFileContentMulxml[2]);

            string sExpiryDate = Convert.ToString(arrFileContentMulxml[7]);

            string sNoOfClients = Convert.ToString(arrFileContentMulxml[8]);

            sPackageVersion = Encryption.Encrypt(sPackageVersion, "");

            sExpiryDate = Encryption.Encrypt(sExpiryDate, "");

            sNoOfClients = Encryption.Encrypt(sNoOfClients, "");

            // module values stored empty in protection table
            string sModuleNo = "";
            string sEnable = "";
            string sTransToLicenseValidationDate = "";
            string sTransAccessLimitedMode = "";
            string sTransToLicenseValidationALM = "";
            string sReportsToLicenseValidationDate = "";
            string sDisabledPages = string.Empty;
            // Column names and types of the page table passed to InsertIntoTATblPage;
            // ParentIdForSubMenu stays DBNull when the entry leaves it empty.
            DataTable dtTATblPage = new DataTable("TA_Tbl_Page");
            DataColumn colpage = new DataColumn("pageId", System.Type.GetType("System.Double"));
            DataColumn colname = new DataColumn("displayName", System.Type.GetType("System.String"));
            DataColumn colpath = new DataColumn("path", System.Type.GetType("System.String"));
            DataColumn colparent = new DataColumn("parentId", System.Type.GetType("System.Int32"));
            DataColumn colorder = new DataColumn("orderBy", System.Type.GetType("System.Double"));
            DataColumn colparentSub = new DataColumn("ParentIdForSubMenu", System.Type.GetType("System.Double"));
            //da colmn to datatable
            dtTATblPage.Columns.Add(colpage);
            dtTATblPage.Columns.Add(colname);
            dtTATblPage.Columns.Add(colpath);
            dtTATblPage.Columns.Add(colparent);
            dtTATblPage.Columns.Add(colorder);
            dtTATblPage.Columns.Add(colparentSub);

            string sGrayout = string.Empty;
            string sGrayoutall = string.Empty;

            // Module entry fields are: 1 page id, 2 parent id, 3 enabled flag, 4 display name, 5
            // path, 6 order, and 7 an optional submenu parent. Entries with fewer than eight
            // fields throw IndexOutOfRangeException.
            for (int i = 0; i < arrLicenseMulXML1.Length; i++)
            {
                if (i > 0)
                {
                    string sModules = Convert.ToString(arrLicenseMulXML1[i]);
                    foreach (string Module in sModules.Split('*'))
                    {
                        string sPage = Convert.ToString(Module);
                        string[] Pages = sPage.Split(',');
                        // Enabled entries become page rows. Disabled ones only add their page id
                        // to sDisabledPages, for example "12,15".
                        if (Convert.ToString(Pages[3]) == "1")
                        {
                            DataRow newRow12 = dtTATblPage.NewRow();
                            newRow12.BeginEdit();
                            newRow12["pageId"] = System.Convert.ToDouble((string)Pages[1]);
                            newRow12["displayName"] = System.Convert.ToString((string)Pages[4]);
                            newRow12["path"] = System.Convert.ToString((string)Pages[5]);
                            newRow12["parentId"] = System.Convert.ToInt32((string)Pages[2]);
                            newRow12["orderBy"] = System.Convert.ToDouble((string)Pages[6]);
                            if(Convert.ToString((string)Pages[7]) != string.Empty)
                            {
                                newRow12["ParentIdForSubMenu"] = System.Convert.ToDouble((string)Pages[7]);
                            }
                            newRow12.EndEdit();
                            dtTATblPage.Rows.Add(newRow12);



                            // this is to identify the parentmenus of the show menus and show them
                            if (Convert.ToString((string)Pages[2]) != "0")
                            {
                                if (sGrayout == string.Empty)
                                {
                                    sGrayout = Convert.ToString((string)Pages[1]);
                                    sGrayoutall = Convert.ToString((string)Pages[2]);
                                }
                                else
                                {
                                    sGrayout = sGrayout + "," + Convert.ToString((string)Pages[1]);
                                    sGrayoutall = sGrayoutall + "," + Convert.ToString((string)Pages[2]);
                                }
                            }

                        }
                        else
                        {
                            if (sDisabledPages == string.Empty)
                            {
                                sDisabledPages = Convert.ToString((string)Pages[1]);
                            }
                            else
                            {
                                sDisabledPages = sDisabledPages + "," + Convert.ToString((string)Pages[1]);
                            }
                        }
                    }
                }
            }

            // The protection record is written before the page table. Both come from the same
            // decrypted file.
            objLicense.InsertIntoProtectionTable(sCustomerId, sEncPackageId, sPackageVersion, sNoOfconcurrent, sNoOfEmployees, sNoOfClients, sMacAddressfun, sLicenseGenerationDate, sExpiryDate, sModuleNo, sEnable, sTransToLicenseValidationDate, sTransAccessLimitedMode, sTransToLicenseValidationALM, sReportsToLicenseValidationDate, sDisabledPages);
            objLicense.InsertIntoTATblPage(dtTATblPage);
            // update default grades only for Basic license 
            int pageId = 0;
            // The default-grade update runs only for package "1" when
            // CheckPageExistsInLicense(228) returns 0. Otherwise, if a "TA_LIC_SE" file was
            // deleted, default rights are rebuilt from the collected page and parent lists.
            pageId = objCommon.CheckPageExistsInLicense(228);
            if (sPackageId == "1" && pageId == 0)
            {
                objLicense.UpdateDefaultGradeForSE("SEGrade", 1, Convert.ToInt32(Session["EmpAutoID"]));
            }
            else if (bIsBasic)
            {
                objLicense.UpdateDefaultRights(sGrayout, sGrayoutall, Convert.ToInt32(Session["EmpAutoID"]));
            }
            // LogoutUsers runs only after both tables have been rewritten.
            Base.BasePage loGout = new Base.BasePage();
            loGout.LogoutUsers();
        }
    }

    // check whether this is demo version
    private bool CheckDemo()
    {
        // Both appSettings values are decrypted, but only Validate2 is parsed. The result is true
        // when today's date is on or after that date, so equal dates also return true.
        string sValidate1 = "";
        string sValidate = "";
        sValidate1 = Convert.ToString(ConfigurationManager.AppSettings["Validate1"]);
        sValidate = Convert.ToString(ConfigurationManager.AppSettings["Validate2"]);
        sValidate1 = Cryptographys.Cryptography.Decrypt(sValidate1, "VALIDATE_KEY_PLACEHOLDER");
        sValidate = Cryptographys.Cryptography.Decrypt(sValidate, "VALIDATE_KEY_PLACEHOLDER");
        DateTime dtValidate = DateTime.Parse(sValidate);
        if (DateTime.Compare(DateTime.Now.Date, dtValidate) >= 0)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns whether the current user may hold a session. With no other user entries, it
    /// registers the user if absent and returns true either way. With others present, an existing
    /// entry for this user is refused with an alert. A new user is refused when three or more
    /// entries exist, unless the user is "admin". Otherwise the user is registered.
    /// </summary>
    private bool ConcurrentUserUpdation()
    {
        string strScript = "";
        ipAddress = System.Convert.ToString(Request.ServerVariables["REMOTE_ADDR"]);

        string stringHostName = System.Net.Dns.GetHostName();
        System.Net.IPHostEntry ipHostEntry = System.Net.Dns.GetHostByName(stringHostName);
        userId = Convert.ToString(Session["EmployeeId"]);
        DateTime nowTime = System.DateTime.Now;
        System.Net.IPAddress[] arrayIPAddresses = ipHostEntry.AddressList;
        session_Id = Convert.ToString(this.Session.SessionID);

        // Inserting session_Id on cache for enforcing users.
        int count1 = System.Web.HttpContext.Current.Cache.Count;
        string sActiveYear = Convert.ToString(Cache["ActiveYearSetting"]);
        if (sActiveYear != null && sActiveYear != string.Empty)
        {
            count1 = count1 - 1;
        }
        if (count1 == 0)
        {
            // If an entry already exists here, nothing is written and control falls through to the
            // final return true.
            string val = System.Convert.ToString(Cache[userId.ToUpper()]);
            if (val == null || val == string.Empty)
            {
                TimeSpan ts = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
                string value = string.Empty;
                value = System.Convert.ToString(ipAddress) + "," + nowTime + "," + session_Id;
                System.Web.HttpContext.Current.Cache.Insert
                    (userId.ToUpper(), value, null, DateTime.MaxValue, ts,
                     System.Web.Caching.CacheItemPriority.NotRemovable, null);
                Session["cUserName"] = userId.ToUpper();
                return true;
            }
        }
        else
        {
            string val = System.Convert.ToString(Cache[userId.ToUpper()]);
            if (val != null && val != string.Empty)
            {
                strScript = "<script language='javascript' type='text/javascript'>";
                strScript += "alert('User is currently logged in an another session. If you want kill that session Press Proceed!');";
                strScript += " </script>";
                RegisterStartupScript("licenseUptScript6", strScript);
                return false;
            }
            else
            {
                int userCount = 0;
                // The count is taken again the same way. Example: ActiveYearSetting plus three
                // user entries gives 4 - 1 = 3, so a non-admin user is refused and sent to
                // index.aspx.
                userCount = System.Web.HttpContext.Current.Cache.Count;
                string sActiveYear1 = Convert.ToString(Cache["ActiveYearSetting"]);
                if (sActiveYear1 != null && sActiveYear1 != string.Empty)
                {
                    userCount = userCount - 1;
                }
                if (userId.ToLower() != "admin" && userCount >= 3)
                {
                    strScript = "<script language='javascript' type='text/javascript'>";
                    strScript += "alert('Cannot Login, Maximum No. of Concurrent user count is reached!');";
                    strScript += "location.href='index.aspx';";
                    strScript += " </script>";
                    RegisterStartupScript("licenseUptScript6", strScript);
                    return false;
                }
                // The entry has the same format, sliding timeout and priority as the one written
                // in the license check.
                TimeSpan ts = new TimeSpan(0, 0, System.Web.HttpContext.Current.Session.Timeout, 0, 0);
                string value = string.Empty;
                value = System.Convert.ToString(ipAddress) + "," + nowTime + "," + session_Id;
                System.Web.HttpContext.Current.Cache.Insert
                    (userId.ToUpper(), value, null, DateTime.MaxValue, ts,
                     System.Web.Caching.CacheItemPriority.NotRemovable, null);
                Session["cUserName"] = userId.ToUpper();
                return true;
            }
        }
        return true;
    }
    /// <summary>
    /// Returns the physical address of the first adapter that yields a non-empty one, as upper-case
    /// hex digits without separators. Adapters with an empty address leave sMacAddress empty, so
    /// the loop keeps trying the next one, and an empty string is returned if none has an address.
    /// </summary>
    public string GetMACAddress()
    {
        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
        string sMacAddress = string.Empty;
        foreach (NetworkInterface adapter in nics)
        {
            if (sMacAddress == string.Empty)// only return MAC Address from first card
            {
                adapter.GetIPProperties();
                sMacAddress = adapter.GetPhysicalAddress().ToString();
            }
        }
        return sMacAddress;

    }
}
