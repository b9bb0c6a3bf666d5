/*
 * Event delegate signatures for batches of assemblies that were loaded or unloaded, and for
 * references that could not be resolved.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Decompiler.Loader {
    public delegate void LoadAssembliesEventHandler(IEnumerable<IAssemblyItem> loadedAssemblies);
    public delegate void UnloadAssembliesEventHandler(IEnumerable<IAssemblyItem> unloadedAssemblies);
    public delegate void ResolveCandidatesEventHandler(CantResolveEventArgs ea);
}
