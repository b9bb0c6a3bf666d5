/*
 * Supplies an "IL" view that produces no syntax. Both Build overloads return the item's
 * DisplayName as the view content, or the text "null" when the item is missing, and options are
 * read live through the supplied provider.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.Mvvm.UI;
using System.Reflection.Metadata;

using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Decompiler.Syntax;

namespace DevExpress.CodeRush.Decompiler.ViewModel.IL
{
    public class ILViewBuilder : IViewBuilder
    {
        public ILViewBuilder(IOptionProvider optionProvider)
        {
            OptionProvider = optionProvider;
        }

        public object Build(ITreeListRow item, Context context = null)
        {
            if(item == null)
                return "null";
            return item.DisplayName;
        }

        /// <summary>
        /// The handle path and context are not consulted; only the assembly's display name is
        /// shown.
        /// </summary>
        public object Build(Metadata.IAssemblyItem assembly, Stack<Handle> handle, Context context = null)
        {
            if(assembly == null)
                return "null";
            return assembly.DisplayName;
        }
        public override string ToString()
        {
            return Name;
        }

        public string Name
        {
            get { return "IL"; }
        }

        public IViewOptions Options { get { return OptionProvider.Options; } }
        public IOptionProvider OptionProvider { get; private set; }
    }
}
