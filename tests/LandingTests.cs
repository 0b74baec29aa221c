using System.Net;
using System.Net.Http;
using Xunit;

namespace TimeAttendance.Tests
{
    public class LandingTests
    {
        static string SignedInLanding()
        {
            HttpResponseMessage page = Host.SignedIn("admin").Get("Landing.aspx");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            return Host.Body(page);
        }

        [Fact]
        public void Without_session_moves_to_index()
        {
            Assert.EndsWith("/Index.aspx", Host.Location(new Host().Get("Landing.aspx")));
        }

        [Fact]
        public void Signed_in_user_gets_alert_texts_their_functions_and_date_format()
        {
            // With no year setting the date format field keeps dd/mm/yyyy.
            Host.Database.ExecuteNonQuery("DELETE FROM TA_Tbl_YearSettings");
            string page = SignedInLanding();
            Assert.Contains("MaxLengthh('Maximum length is');SetAlertMessages('Enter the date.','Enter the to date.');SetAlertCheckDate('Enter a valid date as month/date/four-digit year.'", page);
            Assert.Contains("function MaxLengthh(", page);
            Assert.Contains("function SetAlertMessages(", page);
            Assert.Contains("function SetAlertCheckDate(", page);
            Assert.Contains("id=\"Hidden1\" type=\"hidden\" value=\"dd/mm/yyyy\"", page);
        }

        [Fact]
        public void Renders_with_an_active_year_setting()
        {
            Host.Database.ExecuteNonQuery("DELETE FROM TA_Tbl_YearSettings");
            // Removed in finally so other tests still see no year setting.
            Host.Database.ExecuteNonQuery("INSERT INTO TA_Tbl_YearSettings (FromDate, ToDate, IsActive) VALUES ('2026-01-01', '2026-12-31', 1)");
            try
            {
                Assert.Contains("SetAlertCheckDate(", SignedInLanding());
            }
            finally
            {
                Host.Database.ExecuteNonQuery("DELETE FROM TA_Tbl_YearSettings");
            }
        }
    }
}
