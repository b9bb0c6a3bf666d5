// The fixtures' helpers are internal to the fixtures; their tests reach them.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("088_DevExpressZenmeRix.Tests")]
