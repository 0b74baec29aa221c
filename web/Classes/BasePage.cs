/*
 * Gives signed-in pages their shared behaviour. Pages with no user in session are sent to
 * Index.aspx, and so are users whose group menu lacks the page. The class can also sign out every
 * user held in the runtime cache and show browser alerts through startup scripts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Web;
using System.Web.Caching;

namespace Base
{
    /// <summary>
    /// Base of the signed-in pages: session check, page rights, alerts and logging users out.
    /// </summary>
    public class BasePage : System.Web.UI.Page
    {
        /// <summary>
        /// Derived pages that override this without calling the base version skip the session
        /// check.
        /// </summary>
        protected virtual void Page_Load(object sender, EventArgs e)
        {
            // Convert.ToString turns a missing entry into an empty string, so a missing user and
            // an empty one both redirect.
            if (Convert.ToString(Session["user"]) == string.Empty)
            {
                Response.Redirect("Index.aspx");
            }
        }

        // Sends a user whose group has no right to the page to Index.aspx
        public void CheckPages(int pageId)
        {
            cls_Common objCommon = new cls_Common();
            DataSet menu = objCommon.getUserMenu(0, Convert.ToInt16(Session["userGroup_Id"]), "");
            // The page is allowed as soon as one menu row has a matching PageID; if no row
            // matches, the loop ends and the user is redirected.
            foreach (DataRow row in menu.Tables[0].Rows)
            {
                if (Convert.ToInt32(row["PageID"]) == pageId)
                {
                    return;
                }
            }
            Response.Redirect("Index.aspx");
        }

        // Signs every user in the concurrent-user cache out and records the logout
        public void LogoutUsers()
        {
            Cache cache = HttpRuntime.Cache;
            List<string> users = new List<string>();
            // Keys are gathered first and removed in the second loop, so the cache is not changed
            // while it is being enumerated.
            foreach (DictionaryEntry entry in cache)
            {
                // Every key except ActiveYearSetting is taken as a user id.
                if (Convert.ToString(entry.Key) != "ActiveYearSetting")
                {
                    users.Add(Convert.ToString(entry.Key));
                }
            }
            EmployeeEventData objEmployeeEventData = new EmployeeEventData();
            foreach (string userId in users)
            {
                objEmployeeEventData.InsertUpdateLastLogout(userId);
                cache.Remove(userId);
            }
        }

        protected void Message(string messageContent)
        {
            string scriptString = "<script language='javascript' type='text/javascript'>";
            // Quotes become spaces and line breaks are dropped so the text cannot close the
            // JavaScript string; "Can't save" shows as "Can t save".
            scriptString = scriptString + "alert('" + messageContent.Replace("'", " ").Replace("\n", "").Replace("\r", "") + "');";
            scriptString = scriptString + " </script>";
            RegisterStartupScript("setScript", scriptString);
        }

        protected void MessageWithRedirect(string messageContent, string ToPage)
        {
            string scriptString = "<script language='javascript' type='text/javascript'>";
            scriptString = scriptString + "alert('" + messageContent.Replace("'", " ").Replace("\n", "").Replace("\r", "") + "');";
            // After the alert is dismissed, the browser goes to ToPage.
            scriptString = scriptString + "location.href='" + ToPage + "';";
            scriptString = scriptString + " </script>";
            RegisterStartupScript("setScript", scriptString);
        }
    }
}
