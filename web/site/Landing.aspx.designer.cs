public partial class Landing
{
    protected global::System.Web.UI.WebControls.Label lblDemo;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Hidden1;
}
