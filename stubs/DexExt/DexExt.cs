// Stand-in for the outside library "Dex.Ext" (collection and general extensions), which no
// registry serves: 031's optimizer imports its namespaces and calls none of its members.
namespace Dex.Ext.Collections { }
namespace Dex.Ext.Extensions { }
