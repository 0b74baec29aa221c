/*
 * Checks the sign-in flow end to end through Host, which serves the site's pages and shares one
 * database through Host.Database. Each test first puts that database into a known state with a
 * Host setup call, then reads the status code, the Location header or the alert text from the
 * responses. The tests cover the redirect after sign-in, the configuration and Index fallbacks,
 * scheduled report requests, the thirty-minute account lock and the licence file. DemoVersion's
 * employee limit and NodeLocking's address check are called directly.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.NetworkInformation;
using System.Reflection;
using Xunit;

namespace TimeAttendance.Tests
{
    public class SignInTests
    {
        [Fact]
        public void Domain_user_signs_in_and_without_licence_moves_to_validation()
        {
            Host.PrepareSignIn();
            Host host = new Host();
            // Found (302) with a TA_UI_Valid.aspx target is the path taken when no licence is
            // present.
            HttpResponseMessage signIn = host.SignIn("admin");
            Assert.Equal(HttpStatusCode.Found, signIn.StatusCode);
            Assert.EndsWith("/TA_UI_Valid.aspx", Host.Location(signIn));
            // The same Host is reused, so Landing.aspx gets the signed-in session and answers OK
            // instead of redirecting.
            Assert.Equal(HttpStatusCode.OK, host.Get("Landing.aspx").StatusCode);
            // the directory lookup fails on this host: the sign-in page says why
            Assert.NotEqual("", Host.Alert(new Host().Get("GetWindows_Login.aspx")));
        }

        [Fact]
        public void Unconfigured_database_moves_to_configuration_page()
        {
            Host.Unconfigure();
            HttpResponseMessage page = new Host().Get("GetWindows_Login.aspx");
            // The database is configured again before the assertion, so a failing assertion cannot
            // leave it unconfigured for later tests.
            Host.EnsureConfigured();
            Assert.EndsWith("/TA_UI_Database_Configuration.aspx", Host.Location(page));
        }

        [Fact]
        public void No_domain_password_moves_to_index()
        {
            Host.PrepareSignIn();
            Host.Database.ExecuteNonQuery("UPDATE TA_Tbl_Settings SET DomainAdminPassword = ''");
            Assert.EndsWith("/Index.aspx", Host.Location(new Host().Get("GetWindows_Login.aspx")));
            Assert.EndsWith("/Index.aspx", Host.Location(new Host().SignIn("admin")));
        }

        [Fact]
        public void Scheduled_report_request_moves_to_report_viewer()
        {
            Host.PrepareSignIn();
            // The "&ScheduleId=7" suffix on the user name must come through into the report
            // viewer's query string unchanged.
            Assert.EndsWith("/Reports/TA_UI_Report_ReportViewer.aspx?user=admin&ScheduleId=7", Host.Location(new Host().SignIn("admin&ScheduleId=7")));
        }

        [Fact]
        public void Account_lock_holds_for_thirty_minutes()
        {
            Host.PrepareSignIn();
            // The lock row is dated ten minutes back, which is still inside the thirty-minute
            // window.
            Host.Database.ExecuteNonQuery("INSERT INTO TA_Tbl_LoginLock VALUES ('admin', 0, NOW() - INTERVAL 10 MINUTE)");
            Host host = new Host();
            HttpResponseMessage locked = host.SignIn("admin");
            Assert.Equal("This user account has been locked. Please try again after 30 minutes.", Host.Alert(locked));
            // A Found answer for Landing.aspx shows that the locked sign-in left no usable
            // session.
            Assert.Equal(HttpStatusCode.Found, host.Get("Landing.aspx").StatusCode);

            // Moving the lock time to 31 minutes back puts it past the window, so the next sign-in
            // goes through.
            Host.Database.ExecuteNonQuery("UPDATE TA_Tbl_LoginLock SET LockedTime = NOW() - INTERVAL 31 MINUTE");
            Assert.EndsWith("/TA_UI_Valid.aspx", Host.Location(host.SignIn("admin")));
            Assert.Equal(true, Host.Database.ExecuteScalar("SELECT IsActive FROM TA_Tbl_LoginLock WHERE LoginName = 'admin'"));
        }

        [Fact]
        public void Unreadable_licence_file_is_refused()
        {
            Host.PrepareSignIn();
            string licence = Path.Combine(Host.Site, "LicenseFile", "TA_LIC.lic");
            File.WriteAllText(licence, "not a licence #");
            // The finally block deletes the bad licence file so later tests do not read it.
            try
            {
                HttpResponseMessage signIn = new Host().SignIn("admin");
                Assert.Equal("License information are not correct.", Host.Alert(signIn));
                Assert.Equal(HttpStatusCode.OK, signIn.StatusCode);
            }
            finally
            {
                File.Delete(licence);
            }
        }

        [Fact]
        public void Licence_allows_no_more_active_employees_than_it_names()
        {
            Host.AddPlainEmployee();
            int active = Convert.ToInt32(Host.Database.ExecuteScalar("SELECT COUNT(*) FROM TA_Tbl_Employee WHERE IsActive = 1"));
            DemoVersion demo = new DemoVersion();
            // Reflection swaps the private objSqlHelper field so DemoVersion counts employees in
            // the test database.
            typeof(DemoVersion).GetField("objSqlHelper", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(demo, Host.Database);
            // These two calls fix the boundary: with 5 active employees, a limit of 5 passes and a
            // limit of 4 fails.
            Assert.True(demo.LoginCheckEmployeeCreation("License", active));
            Assert.False(demo.LoginCheckEmployeeCreation("License", active - 1));
        }

        [Fact]
        public void Node_locking_keeps_a_matching_address_else_gives_the_first()
        {
            string first = NetworkInterface.GetAllNetworkInterfaces()[0].GetPhysicalAddress().ToString();
            NodeLocking locking = new NodeLocking();
            // An address that matches no adapter returns the first adapter's address.
            Assert.Equal(first, locking.VerifyMACAddress("NOT-THIS-SERVER"));
            // Every real adapter address must come back unchanged.
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                string address = adapter.GetPhysicalAddress().ToString();
                Assert.Equal(address, locking.VerifyMACAddress(address));
            }
        }
    }
}
