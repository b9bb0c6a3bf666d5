using System;
using System.Resources;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security.Permissions;

// General Information about an assembly is controlled through the following
// set of attributes. Change these attribute values to modify the information
// associated with an assembly.
[assembly: CLSCompliant(true)]

// Setting ComVisible to false makes the types in this assembly not visible
// to COM components. If you need to access a type in this assembly from
// COM, set the ComVisible attribute to true on that type.
[assembly: ComVisible(false)]

// The following GUID is for the ID of the typelib if this project is exposed to COM
[assembly: Guid("3bef7c57-16ef-4b4b-84b0-cff3584d0270")]

// Marks the assembly as a plug-in assembly, so that the loader loads it (it takes no assembly without this).
[assembly: DevExpress.CodeRush.Common.ZenmeRixAssembly("CRImportNamespace", DevExpress.CodeRush.Common.ZenmeRixAssemblyType.Universal)]
