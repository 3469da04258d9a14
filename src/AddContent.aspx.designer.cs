public partial class manage_Mobile_AddContent
{
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl topWord;
    protected global::System.Web.UI.WebControls.TextBox txtTitle;
    protected global::System.Web.UI.WebControls.TextBox txt_Content;
    protected global::System.Web.UI.WebControls.LinkButton logBtn;
    protected global::System.Web.UI.WebControls.Button readContent;
    protected global::System.Web.UI.HtmlControls.HtmlInputHidden Info;
}
