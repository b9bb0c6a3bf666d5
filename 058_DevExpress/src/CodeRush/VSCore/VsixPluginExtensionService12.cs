/*
 * Finds plugin extensions inside other enabled Visual Studio extensions. For each extension it
 * picks the content entries declared as MEF components whose assembly references
 * DevExpress.CodeRush.Common, and adds each such assembly to an aggregate catalog. A single
 * composition then fills Extensions, which VsixExtensions returns. The constructor logs any
 * failure instead of throwing. If composition never runs, Extensions stays null.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Registration;
using System.IO;
using System.Reflection;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser.Diagnostics;

namespace DevExpress.CodeRush.VSCore
{
    public class VsixPluginExtensionService12 : VsixPluginExtensionService
    {
        public VsixPluginExtensionService12()
        {
            try
            {
                FixCatalogs();
            }
            catch (Exception ex)
            {
                Log.SendError(ex.Message);
            }
        }

        private void FixCatalogs()
        {
            AggregateCatalog catalog = new AggregateCatalog();
            RegistrationBuilder builder = new RegistrationBuilder();
            // The convention adds an export for every type that carries ExportAttribute declared
            // directly on it, because inherited attributes are not considered.
            builder.ForTypesMatching(t => t != null && t.IsDefined(typeof(ExportAttribute), false)).Export();

            foreach (VsInstalledExtension extension in Manager.ExtensionManager.EnabledExtensions)
            {
                IEnumerable<VsInstalledExtensionContent> contents = extension.Content;
                if (contents == null)
                    continue;

                foreach (VsInstalledExtensionContent content in contents)
                {
                    // Requires an exact, case-sensitive match of the content type name.
                    if (string.Compare(content.ContentTypeName, "Microsoft.VisualStudio.MefComponent") != 0)
                        continue;

                    try
                    {
                        string assemblyPath = Path.Combine(extension.InstallPath, content.RelativePath);
                        if (!File.Exists(assemblyPath))
                            continue;

                        // A reflection-only load is used only to read the referenced assembly
                        // names; the catalog loads the assembly again from its path.
                        Assembly assembly = Assembly.ReflectionOnlyLoadFrom(assemblyPath);
                        if (assembly == null)
                            continue;

                        AssemblyName[] references = assembly.GetReferencedAssemblies();
                        if (references == null)
                            continue;

                        foreach (AssemblyName reference in references)
                        {
                            // The first matching reference adds the assembly once and stops
                            // scanning its references.
                            if (reference.Name == "DevExpress.CodeRush.Common")
                            {
                                catalog.Catalogs.Add(new AssemblyCatalog(assemblyPath, builder));
                                break;
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // A failure for one content entry is logged and the scan continues with
                        // the next.
                        Log.SendError(ex.Message);
                    }
                }
            }

            // Imports are satisfied once with no recomposition, so extensions enabled later are
            // not picked up by this instance.
            new CompositionContainer(catalog).SatisfyImportsOnce(this);
        }

        [ImportMany(typeof(IVsixPluginExtension))]
        private List<IVsixPluginExtension> Extensions { get; set; }

        public override IEnumerable<IVsixPluginExtension> VsixExtensions
        {
            get { return Extensions; }
        }
    }
}
