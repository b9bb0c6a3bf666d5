using System.Reflection;

[assembly: AssemblyTitle("DevExpress.CodeRush.TextEditor")]
[assembly: AssemblyVersion("17.1.7.0")]
