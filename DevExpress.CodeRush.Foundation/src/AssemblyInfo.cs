using System.Reflection;

[assembly: AssemblyTitle("DevExpress.CodeRush.Foundation")]
[assembly: AssemblyVersion("17.1.7.0")]
