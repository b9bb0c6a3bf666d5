using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mono.Cecil;
using Mono.Cecil.Cil;

namespace CR_ContinuousTesting.Core
{
    /// <summary>
    /// Finds the methods of a built assembly with their sequence points, read from the assembly's
    /// debug symbols; every point gets an ID of its own (the one the profiler reports a visit by).
    /// A method without symbols is left out.
    /// </summary>
    public class MethodInfoSearcher : IMethodInfoSearcher
    {
        public IEnumerable<IMethodInfo> DiscoverMethods(string path)
        {
            if (!File.Exists(path))
                return null;
            var methods = new List<IMethodInfo>();
            using (ModuleDefinition module = ModuleDefinition.ReadModule(path, new ReaderParameters { ReadSymbols = true }))
            {
                string assemblyName = module.Assembly.Name.Name;
                foreach (TypeDefinition type in module.GetTypes())
                    foreach (MethodDefinition method in type.Methods)
                    {
                        if (!method.HasBody || method.DebugInformation == null || !method.DebugInformation.HasSequencePoints)
                            continue;
                        var sequences = method.DebugInformation.SequencePoints
                            .Select(p => new SequencePoint(ContinuousTestingService.GetUniqueID(), p.Offset, p.StartLine, p.StartColumn, p.EndLine, p.EndColumn))
                            .ToArray();
                        var parents = new List<string>();
                        for (TypeDefinition parent = type.DeclaringType; parent != null; parent = parent.DeclaringType)
                            parents.Insert(0, parent.Name);
                        TypeDefinition outer = type;
                        while (outer.DeclaringType != null)
                            outer = outer.DeclaringType;
                        methods.Add(new MethodInfo(method.MetadataToken.ToInt32(), method.Name, type.Name, parents.ToArray(), outer.Namespace, assemblyName,
                            method.DebugInformation.SequencePoints[0].Document.Url, method.Parameters.Select(p => p.ParameterType.FullName).ToArray(), sequences, null));
                    }
            }
            return methods;
        }
    }
}
