// Stand-in for the Windows identity and the directory, which this host cannot give
// (Request.LogonUserIdentity is not implemented by Mono): the user name comes from the query
// (WindowsSignIn.aspx?user=admin), and the sign-in page's own code runs from its settings checks
// to the user's sign-in, with the two fields that its directory lookup fills set here.
using System;
using System.Reflection;

public class WindowsSignIn : GetWindows_Login
{
    private bool inSettingsChecks;

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        inSettingsChecks = true;
        Page_Load(this, e);
        inSettingsChecks = false;
        if (Response.IsRequestBeingRedirected)
        {
            // the settings checks sent the user on: Mono does not always end the request there
            return;
        }
        string userName = Convert.ToString(Request.QueryString["user"]);
        SetField("strDomainusername", userName);
        SetField("ds_UserName", new cls_Common().UserAuthenticateDomain(userName));
        // called as a delegate, not through MethodInfo.Invoke, so that the page's Response.Redirect
        // ends the request the way it does when the page calls it (Mono fails the request otherwise)
        ((Action)Delegate.CreateDelegate(typeof(Action), this, "DomainloginCheckUser"))();
    }

    // the page's message for its failed directory lookup, which this stand-in replaces, is not shown
    public override void RegisterStartupScript(string key, string script)
    {
        if (!inSettingsChecks)
        {
            base.RegisterStartupScript(key, script);
        }
    }

    private void SetField(string name, object value)
    {
        typeof(GetWindows_Login).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(this, value);
    }
}
