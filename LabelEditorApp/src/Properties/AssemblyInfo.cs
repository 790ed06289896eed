using System.Reflection;
using System.Runtime.InteropServices;

// The updater compares the ProductVersion of these attributes with the version it offers.
[assembly: AssemblyTitle("LabelEditorApp")]
[assembly: AssemblyProduct("LabelEditorApp")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("4.5.0.0")]
[assembly: AssemblyFileVersion("4.5.0.0")]
