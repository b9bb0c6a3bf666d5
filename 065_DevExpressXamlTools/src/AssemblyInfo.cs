using System.Runtime.CompilerServices;

// The metafile records and their reader are internal; the tests read a metafile through them.
[assembly: InternalsVisibleTo("065_DevExpressXamlTools.Tests")]
