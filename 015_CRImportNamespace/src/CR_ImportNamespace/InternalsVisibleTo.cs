using System.Runtime.CompilerServices;

// The plug-in's own tests (src/CR_ImportNamespace/Testing) set its instance, its index check and its storage's
// creation switch, which are internal: they are built in tests/015_CRImportNamespace.NUnit.
[assembly: InternalsVisibleTo("015_CRImportNamespace.NUnit")]
