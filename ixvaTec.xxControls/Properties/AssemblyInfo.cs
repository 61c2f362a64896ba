using System.Reflection;
using System.Web.UI;

[assembly: AssemblyTitle("ixvaTec.xxControls")]
[assembly: AssemblyVersion("1.0.0.0")]

#region Client Script Resources
/// <summary>
/// The select-all script of xxGridView and FarGridView, served through WebResource.axd
/// </summary>
[assembly: WebResource("ixvaTec.xxControls.xxGridViewJS.js", "text/javascript")]
[assembly: WebResource("IxlaNo.FarControls.FarGridViewJS.js", "text/javascript")]
#endregion
