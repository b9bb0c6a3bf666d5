using System.Reflection;

[assembly: AssemblyTitle("DevExpress.CodeRush.Metadata")]
[assembly: AssemblyVersion("17.1.7.0")]
