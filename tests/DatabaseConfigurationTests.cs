using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Cryptographys;
using Xunit;

namespace TimeAttendance.Tests
{
    public class DatabaseConfigurationTests
    {
        /// <summary>
        /// Reads the attribute that follows the named setting's name with one space between; gives
        /// "" when the file has no such match.
        /// </summary>
        static string Setting(string file, string attribute, string name)
        {
            return Regex.Match(File.ReadAllText(file), name + "\" " + attribute + "=\"([^\"]*)\"").Groups[1].Value;
        }

        [Fact]
        public void Save_checks_then_configures_application_and_services_and_page_moves_on()
        {
            // The page is shown only while unconfigured; once configured it answers 302 to
            // Index.aspx.
            Host.Unconfigure();
            Host host = new Host();
            string page = Host.Body(host.Get("TA_UI_Database_Configuration.aspx"));
            Assert.Contains("txtServerName", page);

            // A missing database fails the connection check. The password differs only in case, so
            // the super admin check is case-sensitive.
            Assert.Equal("Enter valid Database Connection information", Host.Alert(host.PostBack("TA_UI_Database_Configuration.aspx", page, Host.ConfigurationForm("no_such_database", "admin@123"))));
            Assert.Equal("Enter valid Timecheck Super Admin User Credentials", Host.Alert(host.PostBack("TA_UI_Database_Configuration.aspx", page, Host.ConfigurationForm("time_attendance", "Admin@123"))));
            HttpResponseMessage saved = host.PostBack("TA_UI_Database_Configuration.aspx", page, Host.ConfigurationForm("time_attendance", "admin@123"));
            Assert.Contains("alert('Configuration Saved Successfully');location.href='Index.aspx';", Host.Body(saved));

            // Must equal the key the site encrypts the connection string with, or Decrypt throws
            // or gives other text.
            string key = "ENCRYPTION_KEY_PLACEHOLDER";
            string application = Cryptography.Decrypt(Setting(Path.Combine(Host.Site, "web.config"), "connectionString", "DBConnection"), key);
            Assert.Equal("Data Source=127.0.0.1;Initial Catalog=time_attendance;User ID=ta_app;pwd=ta_app_pw;", application);
            string services = Path.Combine(Host.Site, "..", "services");
            Assert.Equal(application, Cryptography.Decrypt(Setting(Path.Combine(services, "CollectRawDataService", "CollectRawDataService.config"), "value", "ConnectionString"), key));
            Assert.Equal(application, Cryptography.Decrypt(Setting(Path.Combine(services, "ReportSchedular", "ReportSchedular.config"), "value", "ConnectionString"), key));
            // Only this service gets the OLE DB provider in front of the same connection string.
            Assert.Equal("Provider=SQLOLEDB.1;Data Source=127.0.0.1;Initial Catalog=time_attendance;User ID=ta_app;pwd=ta_app_pw;", Cryptography.Decrypt(Setting(Path.Combine(services, "DataProcessService", "DataProcessService.config"), "value", "ConnectionString"), key));
            // Each service folder gets a marker file reading "Changed".
            Assert.Equal("Changed", File.ReadAllText(Path.Combine(services, "CollectRawDataService", "RawData.txt")));
            Assert.Equal("Changed", File.ReadAllText(Path.Combine(services, "DataProcessService", "DataProcess.txt")));
            Assert.Equal("Changed", File.ReadAllText(Path.Combine(services, "ReportSchedular", "ReportFilePath.txt")));

            // Saving writes web.config, which restarts the site, so wait for it to answer as
            // configured.
            Host.WaitConfigured(true);
            HttpResponseMessage again = new Host().Get("TA_UI_Database_Configuration.aspx");
            Assert.Equal(HttpStatusCode.Found, again.StatusCode);
            Assert.EndsWith("/Index.aspx", Host.Location(again));
        }

        [Fact]
        public void Database_check_tells_empty_missing_and_failing_connections_apart()
        {
            cls_Common common = new cls_Common();
            // An empty string and a string without Initial Catalog both give "0". A failing
            // connection gives the error text, not a code.
            Assert.Equal("0", common.CheckDatabaseExists(""));
            Assert.Equal("0", common.CheckDatabaseExists("Data Source=127.0.0.1;User ID=ta_app;pwd=ta_app_pw;"));
            Assert.Equal("1", common.CheckDatabaseExists(Host.ConnectionString));
            Assert.Contains("Access denied", common.CheckDatabaseExists("Data Source=127.0.0.1;Initial Catalog=time_attendance;User ID=ta_app;pwd=wrong;"));
        }

        [Fact]
        public void Super_admin_check_needs_a_SuperAdmin_member_and_the_exact_password()
        {
            Host.AddPlainEmployee();
            cls_Common common = new cls_Common();
            // admin belongs to SuperAdmin; user2 is in group 2, so even its exact password gives
            // 0.
            Assert.Equal(1, common.CheckSuperAdminUser(Host.ConnectionString, "admin", "admin@123"));
            Assert.Equal(0, common.CheckSuperAdminUser(Host.ConnectionString, "user2", "user2pw"));
        }
    }
}
