/*
 * Saves the database connection settings for the web application and its three background
 * services. A save first checks that the entered server, database and login reach a database and
 * that the given super admin credentials are valid. It then locates each service's .config file
 * through a path stored in a text file under a setup folder and confirms that file's ServiceName
 * entry. Only after every check passes is the connection string encrypted and written into
 * web.config and the service configs, followed by a "Changed" marker file beside each service
 * config. Page_Load sends the user away when the stored connection already reaches a database.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;
using System.Configuration;
using System.Data.Common;
using DataAccessLayer;
using System.Data.OleDb;
using System.Data.SqlClient;
using Microsoft.Win32;

using System.ServiceProcess;
using System.Security.Principal;
using System.Diagnostics;
using Cryptographys;


public partial class TA_UI_Database_Configuration : Base.BasePage
{
    cls_Common objCommon = new cls_Common();
    /// <summary>
    /// Filled by the Build methods during a save; a new page object serves each request, so each
    /// save starts from empty builders. sbConnection holds the SqlClient form and
    /// sbDataProcessConnection holds the OLE DB form.
    /// </summary>
    StringBuilder sbConnection = new StringBuilder();
    StringBuilder sbDataProcessConnection = new StringBuilder();
    /// <summary>
    /// Set to the machine name in btnSave_Click and used as the target machine by StartService and
    /// StopService.
    /// </summary>
    string gstrServerName = string.Empty;
    /// <summary>
    /// Set on each load and passed to Cryptography.Encrypt for every connection string that is
    /// written out.
    /// </summary>
    string gstrEncryptedKey = string.Empty;
    /// <summary>
    /// The three service config paths are filled by the Get...ServicePath methods and read by the
    /// Overwrite methods, so those getters must run first.
    /// </summary>
    string strRawDataFileName = string.Empty;
    string strRawDataFileType = string.Empty;
    string strDataProcessFileName = string.Empty;
    string strDataProcessFileType = string.Empty;
    string strEmailSchedularFileName = string.Empty;
    string strEmailSchedularFileType = string.Empty;
    /// <summary>
    /// CheckDatabaseExists returns "1" on success, "0" for invalid details, or other text that is
    /// shown to the user as the error.
    /// </summary>
    string strDBExists = "0";
    private bool blnRawDataExists;
    private bool blnEmailSchedularExists;
    private bool blnDataProcessExists;

    private int intSuperAdminUser;

    private string strDelarLogo;

    /// <summary>
    /// If the stored connection string, once decrypted, reaches a database, the first load
    /// redirects to Index.aspx. Postbacks skip this check so that a save can go ahead.
    /// </summary>
    protected override void Page_Load(object sender, EventArgs e)
    {
        GetImagePath();
        gstrEncryptedKey = "ENCRYPTION_KEY_PLACEHOLDER";
        if (!IsPostBack)
        {
            string strDBStatus = "0";
            string strDBConStr = string.Empty;
            // fetch previous DB connection string
            strDBConStr = Cryptography.GetDecryptedConnectionString();
            strDBStatus = objCommon.CheckDatabaseExists(strDBConStr);
            if (strDBStatus == "1")
            {
                Response.Redirect("Index.aspx");
            }
        }//if end here
    }
    #region "Dealer Logo"
    /// <summary>
    /// Shows the image from the DelarLogo app setting and hides it when the setting is empty. A
    /// missing setting makes ToString throw; the catch ignores that, so the image keeps its markup
    /// state.
    /// </summary>
    protected void GetImagePath()
    {
        try
        {
            if (ConfigurationManager.AppSettings["DelarLogo"].ToString() != "")
            {
                strDelarLogo = ConfigurationManager.AppSettings["DelarLogo"].ToString();
                IMG2.Visible = true;
                IMG2.Src = strDelarLogo;
            }
            else
            {
                IMG2.Visible = false;
            }
        }
        catch (Exception)
        {
        }
    }
    #endregion
    protected void btnBack_Click(object sender, EventArgs e)
    {
        Response.Redirect("Index.aspx");
    }
    /// <summary>
    /// Each check below shows its message and returns, so no file is written until connectivity,
    /// credentials and all three service configs have passed.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        try
        {

            gstrServerName = Server.MachineName;

        }
        catch (Exception ex)
        {

            throw ex;
        }

        //set connection String
        BuildDatabaseConnectionString();
        BuildDataProcessConnectionString();
        //check DB Connectivity
        strDBExists = objCommon.CheckDatabaseExists(sbConnection.ToString());

        if (strDBExists == "0")
        {
            this.Message("Enter valid Database Connection information");
            return;
        }
        else if (strDBExists != "1")
        {
            this.Message(strDBExists);
            return;
        }

        // Runs against the entered database; 0 means the credentials did not match a super admin
        // user.
        intSuperAdminUser = objCommon.CheckSuperAdminUser(sbConnection.ToString(), txtTCUserName.Text , txtTCPassword.Text);


        if (intSuperAdminUser == 0)
        {
            this.Message("Enter valid Timecheck Super Admin User Credentials");
            return;
        }


        // An empty path, returned when the setup folder holds no .txt file, fails File.Exists and
        // leads to the not-exists message.
        strRawDataFileName = GetRawDataServicePath();

        if (File.Exists(strRawDataFileName))
        {
            strRawDataFileType = Path.GetExtension(strRawDataFileName);
        }
        else
        {            
            this.Message("Collect Raw Data File path not exists");
            return;
        }

        // The extension comparison is exact and case-sensitive, so ".CONFIG" is rejected.
        if (!strRawDataFileType.Equals(".config"))
        {
            this.Message("Not a valid Collect Raw Data Configuration file");
            return;
        }
        // Content check: the file must name CollectRawDataService as its ServiceName.
        blnRawDataExists = CheckValidRawDataFile(strRawDataFileName);
        if (!blnRawDataExists)
        {
            this.Message("Not a valid Collect Raw Data Configuration file");
            return;
        }

        strDataProcessFileName = GetDataProcessServicePath();

        if (File.Exists(strDataProcessFileName))
        {
            strDataProcessFileType = Path.GetExtension(strDataProcessFileName);
        }
        else
        {
            this.Message("Data Process File path not exists");
            return;
        }

        if (!strDataProcessFileType.Equals(".config"))
        {
            this.Message("Not a valid Data Process Configuration file");
            return;
        }
        blnDataProcessExists = CheckValidDataProcessFile(strDataProcessFileName);
        if (!blnDataProcessExists)
        {
            this.Message("Not a valid Data Process Configuration file");
            return;
        }

        strEmailSchedularFileName = GetEmailSchedularServicePath();

        if (File.Exists(strEmailSchedularFileName))
        {
            strEmailSchedularFileType = Path.GetExtension(strEmailSchedularFileName);
        }
        else
        {
            this.Message("Email Schedular File path not exists");
            return;
        }

        if (!strEmailSchedularFileType.Equals(".config"))
        {
            this.Message("Not a valid Email Schedular Configuration file");
            return;
        }
        blnEmailSchedularExists = CheckValidEmailShedularFile(strEmailSchedularFileName);
        if (!blnEmailSchedularExists)
        {
            this.Message("Not a valid Email Schedular Configuration file");
            return;
        }

        // The raw data and email scheduler services get the same encrypted string as web.config;
        // the data process service gets its own, encrypted from the OLE DB form.
        string Encrcon = Cryptography.Encrypt(sbConnection.ToString(), gstrEncryptedKey);

        try
        {
            // Each file is saved as soon as it is updated, so an exception partway leaves the
            // earlier files already holding the new value.
            OverwriteApplicationConnectionString(Encrcon);
            OverwriteRawDataConnectionString(Encrcon);
            OverwriteEmailSchedularConnectionString(Encrcon);
            Encrcon = Cryptography.Encrypt(sbDataProcessConnection.ToString(), gstrEncryptedKey);
            OverwriteDataProcessConnectionString(Encrcon);

        }
        catch (Exception ex)
        {
            throw ex;
        }

        try
        {
            // Marker files are written only after every connection string has been saved; each
            // holds the text "Changed".
            OverWriteRawDataStatus();
            OverWriteEmailSchedularStatus();
            OverWriteDataProcessStatus();

        }
        catch (Exception ex)
        {

            throw ex;
        }

        try
        {
            this.MessageWithRedirect("Configuration Saved Successfully","Index.aspx");

        }
        catch (Exception ex)
        {
            throw ex;
        }
    }




    #region "Build Database Connection String"

    /// <summary>
    /// AppendKeyValuePair adds a semicolon before each pair once the builder is non-empty and
    /// quotes values when needed, giving for example "Data Source=S1;Initial Catalog=D1;User
    /// ID=u;pwd=p;".
    /// </summary>
    private void BuildDatabaseConnectionString()
    {
        DbConnectionStringBuilder.AppendKeyValuePair(sbConnection, "Data Source", txtServerName.Text.Trim());
        DbConnectionStringBuilder.AppendKeyValuePair(sbConnection, "Initial Catalog", txtDatabaseName.Text.Trim());
        DbConnectionStringBuilder.AppendKeyValuePair(sbConnection, "User ID", txtDBUserName.Text.Trim());
        DbConnectionStringBuilder.AppendKeyValuePair(sbConnection, "pwd", txtDBPassword.Text.Trim());
        sbConnection.Append(";");
    }

    /// <summary>
    /// Same server, database and login, prefixed with the SQLOLEDB provider so the data process
    /// service can open it through OLE DB.
    /// </summary>
    private void BuildDataProcessConnectionString()
    {
        sbDataProcessConnection.Append("Provider=SQLOLEDB.1;");
        DbConnectionStringBuilder.AppendKeyValuePair(sbDataProcessConnection, "Data Source", txtServerName.Text.Trim());
        sbDataProcessConnection.Append(";");
        DbConnectionStringBuilder.AppendKeyValuePair(sbDataProcessConnection, "Initial Catalog", txtDatabaseName.Text.Trim());
        sbDataProcessConnection.Append(";");
        DbConnectionStringBuilder.AppendKeyValuePair(sbDataProcessConnection, "User ID", txtDBUserName.Text.Trim());
        sbDataProcessConnection.Append(";");
        DbConnectionStringBuilder.AppendKeyValuePair(sbDataProcessConnection, "pwd", txtDBPassword.Text.Trim());
        sbDataProcessConnection.Append(";");
    }
    #endregion

    #region "Modify Database Connection String"

    /// <summary>
    /// Replaces the connectionString of every add entry named DBConnection in the application's
    /// web.config and leaves the other entries unchanged. Each add entry needs a name attribute or
    /// the lookup throws. ASP.NET restarts the application when web.config changes.
    /// </summary>
    public void OverwriteApplicationConnectionString(string ConnStr)
    {
        XmlDocument doc = new XmlDocument();
        // With a null resolver, external references in the file are not fetched while it loads.
        doc.XmlResolver = null;
        string filepath = System.Web.Configuration.WebConfigurationManager.OpenWebConfiguration(this.Request.ApplicationPath).FilePath;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/connectionStrings/add");
        for (int i = 0; i < nodes.Count; i++)
        {
            XmlAttribute keyAttribute = nodes[i].Attributes["name"];
            XmlAttribute valueAttribute = nodes[i].Attributes["connectionString"];

            if (keyAttribute.Value == "DBConnection")
                valueAttribute.Value = ConnStr;


        }
        doc.Save(filepath);
    }

    #endregion

    #region "Modify Collect Raw Data Service connection string"
    /// <summary>
    /// Every appSettings add entry with key ConnectionString gets the new value; each add entry
    /// must carry both key and value attributes.
    /// </summary>
    public void OverwriteRawDataConnectionString(string ConnStr)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string filepath = strRawDataFileName;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
        for (int i = 0; i < nodes.Count; i++)
        {
            XmlAttribute keyAttribute = nodes[i].Attributes["key"];
            XmlAttribute valueAttribute = nodes[i].Attributes["value"];

            if (keyAttribute.Value == "ConnectionString")
                valueAttribute.Value = ConnStr;
        }
        doc.Save(filepath);
    }

    /// <summary>
    /// Same update as the raw data config, applied to the data process config with the OLE DB
    /// string.
    /// </summary>
    public void OverwriteDataProcessConnectionString(string ConnStr)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string filepath = strDataProcessFileName;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
        for (int i = 0; i < nodes.Count; i++)
        {
            XmlAttribute keyAttribute = nodes[i].Attributes["key"];
            XmlAttribute valueAttribute = nodes[i].Attributes["value"];

            if (keyAttribute.Value == "ConnectionString")
            {
                valueAttribute.Value = ConnStr;
            }
        }
        doc.Save(filepath);
    }

    /// <summary>
    /// Same update, applied to the email scheduler config.
    /// </summary>
    public void OverwriteEmailSchedularConnectionString(string ConnStr)
    {
        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string filepath = strEmailSchedularFileName;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
        for (int i = 0; i < nodes.Count; i++)
        {
            XmlAttribute keyAttribute = nodes[i].Attributes["key"];
            XmlAttribute valueAttribute = nodes[i].Attributes["value"];

            if (keyAttribute.Value == "ConnectionString")
                valueAttribute.Value = ConnStr;
        }
        doc.Save(filepath);
    }

    /// <summary>
    /// True if any appSettings entry has key ServiceName and value CollectRawDataService. Entries
    /// missing either attribute are skipped, no entries gives false, and malformed XML throws from
    /// Load. The result is also stored in blnRawDataExists.
    /// </summary>
    public bool CheckValidRawDataFile(string strRawDataFileName)
    {

        blnRawDataExists = false;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string filepath = strRawDataFileName;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
        if (nodes.Count > 0)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlAttribute keyAttribute = nodes[i].Attributes["key"];
                XmlAttribute valueAttribute = nodes[i].Attributes["value"];

                if (keyAttribute != null && valueAttribute != null)
                {
                    if (keyAttribute.Value == "ServiceName" && valueAttribute.Value == "CollectRawDataService")
                    {
                        blnRawDataExists = true;
                    }

                }
            }
        }
        return blnRawDataExists;
    }

    /// <summary>
    /// Same test as CheckValidRawDataFile, expecting the ServiceName ReportSchedular.
    /// </summary>
    public bool CheckValidEmailShedularFile(string strEmailSchedularFileName)
    {

        blnEmailSchedularExists = false;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string filepath = strEmailSchedularFileName;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
        if (nodes.Count > 0)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlAttribute keyAttribute = nodes[i].Attributes["key"];
                XmlAttribute valueAttribute = nodes[i].Attributes["value"];

                if (keyAttribute != null && valueAttribute != null)
                {
                    if (keyAttribute.Value == "ServiceName" && valueAttribute.Value == "ReportSchedular")
                    {
                        blnEmailSchedularExists = true;
                    }

                }
            }
        }
        return blnEmailSchedularExists;
    }

    #region "Get Collect Raw Data Service path from setup file"
    /// <summary>
    /// Reads the config path from a .txt file in the raw data setup folder. With several files, the
    /// last one in the returned array is used, and its whole content, trimmed, is the path. No file
    /// yields an empty string. The result is also stored in strRawDataFileName.
    /// </summary>
    public string GetRawDataServicePath()
    {
        string strPath = string.Empty;

        string[] setupFiles = System.IO.Directory.GetFiles(Server.MapPath("TimecheckCollectRawDataSetup"), "*.txt");
        int length = setupFiles.Length;
        if (length > 0)
        {
            string readPath = setupFiles[length - 1];
            FileStream fstrmRead = new FileStream(readPath, FileMode.Open);
            StreamReader strmRead = new StreamReader(fstrmRead);
            strPath = strmRead.ReadToEnd();
            strmRead.Close();
            fstrmRead.Close();
        }

        strRawDataFileName = strPath.Trim();

        return strRawDataFileName;
    }
    #endregion
    #region "Get Data Process Service path from setup file"
    /// <summary>
    /// Same lookup in the data process setup folder, stored in strDataProcessFileName.
    /// </summary>
    public string GetDataProcessServicePath()
    {
        string strPath = string.Empty;

        string[] setupFiles = System.IO.Directory.GetFiles(Server.MapPath("TimecheckDataProcessSetup"), "*.txt");
        int length = setupFiles.Length;
        if (length > 0)
        {
            string readPath = setupFiles[length - 1];
            FileStream fstrmRead = new FileStream(readPath, FileMode.Open);
            StreamReader strmRead = new StreamReader(fstrmRead);
            strPath = strmRead.ReadToEnd();
            strmRead.Close();
            fstrmRead.Close();
        }

        strDataProcessFileName = strPath.Trim();

        return strDataProcessFileName;
    }
    #endregion
    #region "Get Email Schedular Service path from setup file"
    /// <summary>
    /// Same lookup in the email scheduler setup folder, stored in strEmailSchedularFileName.
    /// </summary>
    public string GetEmailSchedularServicePath()
    {
        string strPath = string.Empty;

        string[] setupFiles = System.IO.Directory.GetFiles(Server.MapPath("TimecheckEmailSchedulerSetup"), "*.txt");
        int length = setupFiles.Length;
        if (length > 0)
        {
            string readPath = setupFiles[length - 1];
            FileStream fstrmRead = new FileStream(readPath, FileMode.Open);
            StreamReader strmRead = new StreamReader(fstrmRead);
            strPath = strmRead.ReadToEnd();
            strmRead.Close();
            fstrmRead.Close();
        }
        strEmailSchedularFileName = strPath.Trim();

        return strEmailSchedularFileName;
    }
    #endregion

    #region "Check Data Process File real file"
    /// <summary>
    /// Same test as CheckValidRawDataFile, expecting the ServiceName DataProcessService.
    /// </summary>
    public bool CheckValidDataProcessFile(string strDataProcessFileName)
    {

        blnDataProcessExists = false;

        XmlDocument doc = new XmlDocument();
        doc.XmlResolver = null;
        string filepath = strDataProcessFileName;
        doc.Load(filepath);
        XmlNodeList nodes = doc.SelectNodes("configuration/appSettings/add");
        if (nodes.Count > 0)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                XmlAttribute keyAttribute = nodes[i].Attributes["key"];
                XmlAttribute valueAttribute = nodes[i].Attributes["value"];

                if (keyAttribute != null && valueAttribute != null)
                {
                    if (keyAttribute.Value == "ServiceName" && valueAttribute.Value == "DataProcessService")
                    {
                        blnDataProcessExists = true;
                    }

                }
            }
        }
        return blnDataProcessExists;
    }
    #endregion

    #region "Overwrite Files"
    /// <summary>
    /// Creates or replaces RawData.txt in the folder that holds the raw data config: for
    /// "D:\Svc\Raw.exe.config", cutting at the last backslash gives "D:\Svc\RawData.txt". A path
    /// with no backslash makes LastIndexOf return -1, and Substring then throws.
    /// </summary>
    public void OverWriteRawDataStatus()
    {
        int i = strRawDataFileName.LastIndexOf("\\");
        string strFileName = strRawDataFileName.Substring(0, i) + "\\RawData.txt";

        StreamWriter sw = File.CreateText(strFileName);
        sw.Write("Changed");
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// Same for the data process config, writing DataProcess.txt.
    /// </summary>
    public void OverWriteDataProcessStatus()
    {
        int i = strDataProcessFileName.LastIndexOf("\\");
        string strFileName = strDataProcessFileName.Substring(0, i) + "\\DataProcess.txt";

        StreamWriter sw = File.CreateText(strFileName);
        sw.Write("Changed");
        sw.Flush();
        sw.Close();
    }

    /// <summary>
    /// Same for the email scheduler config, but the file written is ReportFilePath.txt.
    /// </summary>
    public void OverWriteEmailSchedularStatus()
    {
        int i = strEmailSchedularFileName.LastIndexOf("\\");
        string strFileName = strEmailSchedularFileName.Substring(0, i) + "\\ReportFilePath.txt";

        StreamWriter sw = File.CreateText(strFileName);
        sw.Write("Changed");
        sw.Flush();
        sw.Close();
    }
    #endregion

    #endregion

    #region "Service Installation"

    /// <summary>
    /// Impersonates the current Windows identity, then starts each service whose display name
    /// matches, and only if it is stopped; Start does not wait for the service to run. The target
    /// machine is gstrServerName, which only btnSave_Click sets.
    /// </summary>
    public void StartService(string strServiceDisplayName)
    {

        string strMachineName = gstrServerName;
        WindowsImpersonationContext impersonationContext = null;

        try
        {           

            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = currentIdentity.Impersonate();
            System.ServiceProcess.ServiceController[] scServices;
            scServices = System.ServiceProcess.ServiceController.GetServices();

            for (int i = 0; i < scServices.Length; i++)
            {
                if (scServices[i].DisplayName == strServiceDisplayName)
                {
                    // The display name is passed as the service name; ServiceController accepts
                    // either one.
                    System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController(scServices[i].DisplayName, strMachineName);
                    if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Stopped)
                    {

                        sc.Start();

                    }
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            // Reverts the impersonation whether the loop finished or threw.
            impersonationContext.Undo();
        }
    }

    /// <summary>
    /// Mirrors StartService: stops each matching service that is running, without waiting for it to
    /// stop.
    /// </summary>
    public void StopService(string strServiceDisplayName)
    {

        string strMachineName = gstrServerName;
        WindowsImpersonationContext impersonationContext = null;

        try
        {

            WindowsIdentity currentIdentity = WindowsIdentity.GetCurrent();
            impersonationContext = currentIdentity.Impersonate();
            System.ServiceProcess.ServiceController[] scServices;
            scServices = System.ServiceProcess.ServiceController.GetServices();

            for (int i = 0; i < scServices.Length; i++)
            {
                if (scServices[i].DisplayName == strServiceDisplayName)
                {
                    System.ServiceProcess.ServiceController sc = new System.ServiceProcess.ServiceController(scServices[i].DisplayName, strMachineName);
                    if (sc.Status == System.ServiceProcess.ServiceControllerStatus.Running)
                    {

                        sc.Stop();

                    }
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
        finally
        {
            impersonationContext.Undo();
        }
    }

    #endregion
}
