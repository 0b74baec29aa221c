using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Xunit;

namespace TimeAttendance.Tests
{
    public class HelpTests
    {
        [Fact]
        public void User_with_the_right_sees_header_and_breadcrumb_also_after_postback()
        {
            Host host = Host.SignedIn("admin");
            HttpResponseMessage page = host.Get("Help/Help.aspx");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            // The breadcrumb must be rebuilt on postback too, not only on the first load.
            string trail = "<span><a href=\"/Landing.aspx\">Home</a></span><span> &gt; </span><span>Help</span>";
            Assert.Contains(trail, Host.Body(page));
            Assert.Contains("<span id=\"lbl_Header\">Help</span>", Host.Body(page));

            HttpResponseMessage postBack = host.PostBack("Help/Help.aspx", Host.Body(page), new Dictionary<string, string>());
            Assert.Equal(HttpStatusCode.OK, postBack.StatusCode);
            Assert.Contains(trail, Host.Body(postBack));
        }

        [Fact]
        public void Help_is_refused_without_session_or_right()
        {
            // With no session the page goes to Index.aspx.
            Assert.EndsWith("/Index.aspx", Host.Location(new Host().Get("Help/Help.aspx")));
            Host.AddPlainEmployee();
            Host host = Host.SignedIn("user2");
            // user2 has a session here, so the refusal below comes from the page right, not the
            // session.
            Assert.Equal(HttpStatusCode.OK, host.Get("Landing.aspx").StatusCode);
            Assert.EndsWith("/Index.aspx", Host.Location(host.Get("Help/Help.aspx")));
        }
    }
}
