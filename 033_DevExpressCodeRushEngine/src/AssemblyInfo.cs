using System.Reflection;

[assembly: AssemblyTitle("DevExpress.CodeRush.Engine")]
[assembly: AssemblyVersion("17.1.7.0")]
