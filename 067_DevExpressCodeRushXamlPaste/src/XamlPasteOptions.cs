/*
 * Stores the on/off switch for pasting clipboard shapes as XAML/SVG as an application option, and
 * exposes it through IQuickOptionDisable. A quick toggle can read Status, display OptionName and
 * flip the switch through ChangeStatus.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.XamlPaste {
    [Export(typeof(IQuickOptionDisable))]
    [OptionsContainer(CategoryName, PageName, ContainerType.ApplicationSpecific)]
    public class XamlPasteOptions : OptionsContainer, IQuickOptionDisable {
        public XamlPasteOptions() {
            // Starts enabled, which matches the option's declared default value.
            Enabled = true;
        }

        public const string CategoryName = "Editor";
        public const string PageName = "XamlPaste";
        private const string StrPasteAsXamlSvg = "Paste as XAML/SVG";

        [Option]
        [OptionDefaultValue(true)]
        public bool Enabled {
            get { return GetProperty<bool>(() => Enabled); }
            set { SetProperty<bool>(() => Enabled, value); }
        }

        #region IQuickOptionDisable
        /// <summary>
        /// Returns this same container after the change, so the caller gets the updated options
        /// object.
        /// </summary>
        public OptionsContainer ChangeStatus(bool newStatus) {
            Enabled = newStatus;
            return this;
        }
        public string OptionName {
            get {
                return StrPasteAsXamlSvg;
            }
        }
        public bool Status {
            get { return Enabled; }
        }
        #endregion IQuickOptionDisable
    }
}
