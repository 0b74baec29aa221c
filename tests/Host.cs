using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading;
using DataAccessLayer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TimeAttendance.Tests
{
    /// <summary>The application as served by ./run.sh on 127.0.0.1:8080, and its database.</summary>
    public class Host
    {
        public const string BaseUrl = "http://127.0.0.1:8080/";
        public const string ConnectionString = "Data Source=127.0.0.1;Initial Catalog=time_attendance;User ID=ta_app;pwd=ta_app_pw;";
        public static readonly string Site = Environment.GetEnvironmentVariable("TA_SITE");
        public static readonly SqlHelper Database = new SqlHelper(ConnectionString);

        readonly HttpClient client;

        public Host(int timeoutSeconds = 180)
        {
            client = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() });
            client.Timeout = TimeSpan.FromSeconds(timeoutSeconds);
        }

        public HttpResponseMessage Get(string path)
        {
            return client.GetAsync(BaseUrl + path).Result;
        }

        // Posts the page's form back with its hidden fields and the given values
        public HttpResponseMessage PostBack(string path, string html, Dictionary<string, string> values)
        {
            Dictionary<string, string> form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(html, "name=\"(__\\w+)\" id=\"__\\w+\" value=\"([^\"]*)\""))
            {
                form[m.Groups[1].Value] = m.Groups[2].Value;
            }
            foreach (KeyValuePair<string, string> pair in values)
            {
                form[pair.Key] = pair.Value;
            }
            return client.PostAsync(BaseUrl + path, new FormUrlEncodedContent(form)).Result;
        }

        public static string Body(HttpResponseMessage response)
        {
            return response.Content.ReadAsStringAsync().Result;
        }

        public static string Location(HttpResponseMessage response)
        {
            return response.Headers.Location == null ? "" : response.Headers.Location.ToString();
        }

        public static string Alert(HttpResponseMessage response)
        {
            Match m = Regex.Match(Body(response), "alert\\('([^']*)'\\)");
            return m.Success ? m.Groups[1].Value : "";
        }

        public static Dictionary<string, string> ConfigurationForm(string database, string adminPassword)
        {
            return new Dictionary<string, string>
            {
                { "txtServerName", "127.0.0.1" }, { "txtDatabaseName", database }, { "txtDBUserName", "ta_app" },
                { "txtDBPassword", "ta_app_pw" }, { "txtTCUserName", "admin" }, { "txtTCPassword", adminPassword }, { "btnSave", "Save" }
            };
        }

        // Waits until the configuration page answers as configured (302) or not (200) twice in a row,
        // as the site restarts after web.config changes
        public static void WaitConfigured(bool configured)
        {
            int seen = 0;
            for (int i = 0; i < 120 && seen < 2; i++)
            {
                try
                {
                    // a request that reaches the site while it restarts is never answered
                    HttpStatusCode status = new Host(10).Get("TA_UI_Database_Configuration.aspx").StatusCode;
                    seen = status == (configured ? HttpStatusCode.Found : HttpStatusCode.OK) ? seen + 1 : 0;
                }
                catch (AggregateException)
                {
                    seen = 0;
                }
                Thread.Sleep(seen == 1 ? 3000 : 1000);
            }
            if (seen < 2)
            {
                throw new TimeoutException("the site did not take its new configuration");
            }
        }

        public static void Unconfigure()
        {
            string config = File.ReadAllText(Path.Combine(Site, "web.config"));
            string unconfigured = Regex.Replace(config, "(name=\"DBConnection\" connectionString=\")[^\"]*", "$1");
            if (unconfigured != config)
            {
                // each write of web.config restarts the site
                File.WriteAllText(Path.Combine(Site, "web.config"), unconfigured);
            }
            WaitConfigured(false);
        }

        // Configures the database through the configuration page, when it is not yet
        public static void EnsureConfigured()
        {
            Host host = new Host();
            HttpResponseMessage page = host.Get("TA_UI_Database_Configuration.aspx");
            if (page.StatusCode != HttpStatusCode.Found)
            {
                host.PostBack("TA_UI_Database_Configuration.aspx", Body(page), ConfigurationForm("time_attendance", "admin@123"));
                WaitConfigured(true);
            }
        }

        // Configured, with a domain set, no locks and no licence file: ready to sign in
        public static void PrepareSignIn()
        {
            EnsureConfigured();
            Database.ExecuteNonQuery("UPDATE TA_Tbl_Settings SET isDomain = 1, DomainName = 'corp.local', DomainAdminUserName = 'ldap', DomainAdminPassword = @p0", Encryption.Encrypt("secret", "Domain"));
            Database.ExecuteNonQuery("DELETE FROM TA_Tbl_LoginLock");
            foreach (string file in Directory.GetFiles(Path.Combine(Site, "LicenseFile"), "*.lic"))
            {
                File.Delete(file);
            }
        }

        // An active employee of the Employee group, which has no right to the help page: user2 / user2pw
        public static void AddPlainEmployee()
        {
            Database.ExecuteNonQuery("INSERT IGNORE INTO TA_Tbl_Employee (Employee_Id, Employee_Code_Id, EmployeeName, LoginName, Password, UserGroup_Id, Language_Id) VALUES (2, 'E0002', 'Plain Employee', 'user2', 'user2pw', 2, 1)");
        }

        // Signs the user in behind the Windows identity (the sign-in stand-in)
        public HttpResponseMessage SignIn(string user)
        {
            return Get("WindowsSignIn.aspx?user=" + user);
        }

        // A browser session in which the user has signed in
        public static Host SignedIn(string user)
        {
            PrepareSignIn();
            Host host = new Host();
            host.SignIn(user);
            return host;
        }
    }
}
