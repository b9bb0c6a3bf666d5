/*
 * Turns plug-in assemblies into grid records and finds the assembly behind a grid row.
 * CollectPluginAssemblies filters an assembly collection into records. GetFocusedRowAssembly reads
 * the focused row's "Name" cell and passes it to CollectionGetAssemblyByName, which scans the
 * displayed records for a matching name.
 */
using System;


namespace DX_PlugInManager
{
    using DevExpress.CodeRush.Common;
    using DevExpress.ZenmeRix.Controls.XtraGrid.Views.Grid;
    using System.IO;

    class PluginManagerHelper
    {
        /// <summary>
        /// Collects into specified collection the assemblies we want to see in PlugInManager
        /// </summary>
        internal static void CollectPluginAssemblies(IPlugInAssemblyCollection assembplies, GridIBindingListRecords collection, bool showOnlyUnderDevelop, bool communityAssembly)
        {
            // A null assembly collection adds nothing and leaves the target collection unchanged.
            if (assembplies != null)
            {
                foreach (IPlugInAssembly assem in assembplies)
                {
                    // Assemblies whose file is not on disk are skipped, whatever their load state.
                    if (File.Exists(assem.FileName))
                    {
                        // With showOnlyUnderDevelop false every existing file is added; with it
                        // true only assemblies enabled both now and after restart are added.
                        if (showOnlyUnderDevelop == false ||
                            (assem.LoadAbility == LoadAbilityType.Enabled &&
                             assem.LoadAbilityAfterRestart == LoadAbilityType.Enabled))
                            collection.Add(new GridIBindingListRecord(assem, communityAssembly));
                    }
                }
            }
        }

        /// <summary>
        /// Returns the focused plugin assembly from grid view
        /// </summary>
        internal static IPlugInAssembly GetFocusedRowAssembly(GridView gridView, GridIBindingListRecords displayedCollection)
        {
            IPlugInAssembly assembly = null;

            try
            {
                // A negative handle means no data row is focused, for example in an empty grid.
                if (gridView.FocusedRowHandle < 0)
                    return null;

                string assemblyName = gridView.GetFocusedRowCellValue("Name").ToString();
                assembly = CollectionGetAssemblyByName(assemblyName, displayedCollection);
            }
            catch (Exception)
            {
                // Any exception, such as ToString on a null cell value, yields null instead of
                // propagating.
                return null;
            }

            return assembly;
        }

        /// <summary>
        /// Finds the IPlugInAssembly into the specified collection by giving its name
        /// </summary>
        internal static IPlugInAssembly CollectionGetAssemblyByName(string assemblyname, GridIBindingListRecords displayedCollection)
        {
            IPlugInAssembly pIPlugInAssembly = null;
            // Null or empty names return null without scanning.
            if (string.IsNullOrEmpty(assemblyname))
                return pIPlugInAssembly;

            // Linear scan, so if two records share a name the first one is returned.
            for (int i = 0; i < displayedCollection.Count; i++)
            {
                var temp = displayedCollection[i];
                if (temp.Name == assemblyname)
                {
                    pIPlugInAssembly = temp.lPlugInAssembly;
                    break;
                }
            }

            return pIPlugInAssembly;
        }
    }

}
