using System.Reflection;

[assembly: AssemblyTitle("DevExpress.CodeRush.Wpf")]
[assembly: AssemblyVersion("17.1.7.0")]
