namespace Debug
{
    public partial class Test01
    {
        protected global::System.Web.UI.HtmlControls.HtmlForm form1;

        protected global::ixvaTec.xxControls.xxGridView gv_main;
    }
}
