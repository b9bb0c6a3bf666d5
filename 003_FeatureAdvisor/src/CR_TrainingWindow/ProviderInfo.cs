using System.Collections.Generic;
using System.Collections.Specialized;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow {
    /// <summary>
    /// One provider offered at the caret, as the training window lists it: its name and the keys
    /// bound to it (none when null).
    /// </summary>
    public class ProviderInfoItem {
        private string name;
        private StringCollection binding;

        public ProviderInfoItem(string name, StringCollection binding) {
            this.name = name;
            this.binding = binding;
        }

        public string Name {
            get { return name; }
        }
        public StringCollection Binding {
            get { return binding; }
        }
    }

    public class ProviderInfoItemList : List<ProviderInfoItem> {
    }

    /// <summary>
    /// One block of the training window's report: the providers of one kind (refactorings, code
    /// providers, navigation providers) available at the caret, with the block's caption and its
    /// styles (CssStyles); it is shown while its options page check box is on.
    /// </summary>
    public class ProviderInfo {
        internal enum Kind { Refactor, Code, JumpTo }

        private Kind kind;
        private string caption;
        private string captionStyle;
        private string blockStyle;
        private ProviderInfoItemList items = new ProviderInfoItemList();

        internal ProviderInfo(Kind kind, string caption, string captionStyle, string blockStyle) {
            this.kind = kind;
            this.caption = caption;
            this.captionStyle = captionStyle;
            this.blockStyle = blockStyle;
        }

        internal Kind ProviderKind {
            get { return kind; }
        }

        public string Caption {
            get { return caption; }
        }
        public string CaptionStyle {
            get { return captionStyle; }
        }
        public string BlockStyle {
            get { return blockStyle; }
        }
        public ProviderInfoItemList Items {
            get { return items; }
        }
        public bool Enabled {
            get {
                switch (kind) {
                    case Kind.Refactor:
                        return Settings.ShowRefactorBlock;
                    case Kind.Code:
                        return Settings.ShowCodeBlock;
                    default:
                        return Settings.ShowJumpToBlock;
                }
            }
        }
    }

    /// <summary>
    /// The refactor, code and jump to blocks, in that order.
    /// </summary>
    public class ProviderInfoList : List<ProviderInfo> {
        public const string RefactorCaption = "Refactor!";
        public const string CodeCaption = "Code!";
        public const string JumpToCaption = "Jump to";

        /// <summary>
        /// The three blocks with no providers in them.
        /// </summary>
        public static ProviderInfoList GetEmptyProviderInfoList() {
            ProviderInfoList result = new ProviderInfoList();
            result.Add(new ProviderInfo(ProviderInfo.Kind.Refactor, RefactorCaption, CssStyles.RefactorBlockCaptionStyle, CssStyles.RefactorBlockStyle));
            result.Add(new ProviderInfo(ProviderInfo.Kind.Code, CodeCaption, CssStyles.CodeBlockCaptionStyle, CssStyles.CodeBlockStyle));
            result.Add(new ProviderInfo(ProviderInfo.Kind.JumpTo, JumpToCaption, CssStyles.JumpToBlockCaptionStyle, CssStyles.JumpToBlockStyle));
            return result;
        }

        /// <summary>
        /// Adds the item to the block of that caption; an unknown caption adds nothing.
        /// </summary>
        public void AddInfoItemByProviderName(string providerName, ProviderInfoItem item) {
            if (item == null)
                return;
            foreach (ProviderInfo info in this)
                if (info.Caption == providerName) {
                    info.Items.Add(item);
                    return;
                }
        }

        /// <summary>
        /// The refactorings, code providers and navigation providers available at the caret, each
        /// with the keys bound to executing it (SmartTagExecute with its name).
        /// </summary>
        public static ProviderInfoList GetProviderList() {
            ProviderInfoList result = GetEmptyProviderInfoList();
            List<ICommandKeyBinding> bindings = CodeRush.Key.GetByCommandName("SmartTagExecute");
            RefactoringProviderBase[] refactorings = CodeRush.Refactoring.AvailableRefactorings;
            if (refactorings != null)
                foreach (RefactoringProviderBase provider in refactorings)
                    result.AddInfoItemByProviderName(RefactorCaption, CreateItem(provider, bindings));
            CodeProvider[] codeProviders = CodeRush.CodeMod.GetAvailableCodeProviders();
            if (codeProviders != null)
                foreach (CodeProvider provider in codeProviders)
                    result.AddInfoItemByProviderName(CodeCaption, CreateItem(provider, bindings));
            NavigationProviderBase[] navigationProviders = CodeRush.Navigation.AvailableProviders;
            if (navigationProviders != null)
                foreach (NavigationProviderBase provider in navigationProviders)
                    result.AddInfoItemByProviderName(JumpToCaption, CreateItem(provider, bindings));
            return result;
        }

        static ProviderInfoItem CreateItem(PlugInExtension provider, List<ICommandKeyBinding> bindings) {
            if (provider == null)
                return null;
            string name = provider.DisplayName;
            if (string.IsNullOrEmpty(name))
                name = provider.Name;
            StringCollection keys = null;
            if (bindings != null)
                foreach (ICommandKeyBinding binding in bindings) {
                    if (!binding.Enabled || string.IsNullOrEmpty(binding.KeyName))
                        continue;
                    if (binding.Parameters != provider.Name && binding.Parameters != name)
                        continue;
                    if (keys == null)
                        keys = new StringCollection();
                    keys.Add(binding.KeyName);
                }
            return new ProviderInfoItem(name, keys);
        }
    }
}
