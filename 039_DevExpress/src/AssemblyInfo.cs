using System.Reflection;

[assembly: AssemblyTitle("DevExpress.CodeRush.Package")]
[assembly: AssemblyVersion("17.1.7.0")]
