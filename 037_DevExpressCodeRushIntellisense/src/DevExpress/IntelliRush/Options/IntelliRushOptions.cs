/*
 * Holds the IntelliRush settings as an options container on the "Editor" category's "IntelliRush"
 * page. Each option is stored through the base class's GetProperty and SetProperty and has a
 * language-neutral default declared in its attribute. The class is also exported as
 * IQuickOptionDisable, which lets the feature be switched through the Enabled flag. The
 * DisabledLanguages collection forwards its own changes as property changes so the container
 * notices in-place edits.
 */
using DevExpress.CodeRush.Foundation;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Media;

namespace DevExpress.IntelliRush.Options
{
    [OptionsContainer(IntelliRushOptions.CategoryName, IntelliRushOptions.PageName, ContainerType.Miscellaneous)]
    [Export(typeof(IQuickOptionDisable))]
    public class IntelliRushOptions : OptionsContainer, IQuickOptionDisable
    {
        public const string CategoryName = "Editor";

        public IntelliRushOptions()
        {
            // Sets up the collection through the setter so it starts non-null and already forwards
            // change notifications. The null branch of the setter depends on this.
            DisabledLanguages = new ObservableCollection<string>();
        }
        public const string PageName = "IntelliRush";

        /// <summary>
        /// The master switch, off by default. It is also the Status reported through
        /// IQuickOptionDisable.
        /// </summary>
        [Option(Description = "Enable")]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool Enabled
        {
            get { return GetProperty(() => Enabled); }
            set { SetProperty(() => Enabled, value); }
        }
        [Option]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool InsertCharacter
        {
            get { return GetProperty(() => InsertCharacter); }
            set { SetProperty(() => InsertCharacter, value); }
        }
        [Option]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool InsertEmptyParensForMethod
        {
            get { return GetProperty(() => InsertEmptyParensForMethod); }
            set { SetProperty(() => InsertEmptyParensForMethod, value); }
        }
        [Option]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool InsertArgumentList
        {
            get { return GetProperty(() => InsertArgumentList); }
            set { SetProperty(() => InsertArgumentList, value); }
        }
        /// <summary>
        /// Defaults to 3000. The unit is not stated in this class.
        /// </summary>
        [Option]
        [OptionDefaultValue(3000, CRCOptionLanguages.Neutral)]
        [DisplayName("Tap Delay")]
        [Description("The amount of time during which the Ctrl key should be pressed to be considered a 'tap' and open the IntelliRush filtering menu. If the key is pressed for a longer period, this will be considered a 'hold' action.")]
        public int TapDelay
        {
            get { return GetProperty(() => TapDelay); }
            set { SetProperty(() => TapDelay, value); }
        }

        [Option]
        [OptionDefaultValue(true, CRCOptionLanguages.Neutral)]
        public bool HighlightText
        {
            get { return GetProperty(() => HighlightText); }
            set { SetProperty(() => HighlightText, value); }
        }

        [Option]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool HandleHomeEnd
        {
            get { return GetProperty(() => HandleHomeEnd); }
            set { SetProperty(() => HandleHomeEnd, value); }
        }

        /// <summary>
        /// Meant to match the XmlDocVisitor setting of the same name, which controls whether cref
        /// namespaces are shown before the class name.
        /// </summary>
        [Option]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool ShowFullyQualifiedPathToTypes
        {
            get { return GetProperty(() => ShowFullyQualifiedPathToTypes); }
            set { SetProperty(() => ShowFullyQualifiedPathToTypes, value); }
        }

        /// <summary>
        /// The default is given as a hex color string and converted to a Color when the default is
        /// applied.
        /// </summary>
        [Option]
        [OptionDefaultValue("FF0066FF", CRCOptionLanguages.Neutral)]
        [DisplayName("Highlight Color")]
        [Description("A highlighting color of the matched completion text.")]
        public Color HighlightColor
        {
            get { return GetProperty(() => HighlightColor); }
            set { SetProperty(() => HighlightColor, value); }
        }
        [Option]
        [OptionDefaultValue("FFFF0000", CRCOptionLanguages.Neutral)]
        [DisplayName("Shortcut Letter Color")]
        [Description("A highlighting color of the shortcut letter used to filter the list of IntelliSense suggestions.")]
        public Color FilterShortcutLetterColor
        {
            get { return GetProperty(() => FilterShortcutLetterColor); }
            set { SetProperty(() => FilterShortcutLetterColor, value); }
        }

        /// <summary>
        /// Defaults to the CodeRush field type.
        /// </summary>
        [Option]
        [OptionDefaultValue(TextFieldType.CodeRush, CRCOptionLanguages.Neutral)]
        public TextFieldType TextFieldType
        {
            get { return GetProperty(() => TextFieldType); }
            set { SetProperty(() => TextFieldType, value); }
        }

        [Option]
        [DisplayName("Disabled Languages")]
        [Description("A list of languages for which IntelliRush is disabled. Possible values: 'CSharp', 'Basic', 'XAML', 'HTML', 'XML', 'JavaScript',  'TypeScript', 'CSS'")]
        public ObservableCollection<string> DisabledLanguages
        {
            get { return GetProperty(() => DisabledLanguages); }
            set {
                // Assigning null empties the current collection and raises the change instead of
                // storing null, so the property keeps a collection.
                if (value == null)
                {
                    DisabledLanguages.Clear();
                    OnPropertyChanged("DisabledLanguages");
                    return;
                }
                SetProperty(() => DisabledLanguages, value);
                // Forwards add, remove and clear on the new collection as a DisabledLanguages
                // property change. This makes in-place edits, such as CollectChanges, visible to
                // the container.
                DisabledLanguages.CollectionChanged += (s, e) => OnPropertyChanged("DisabledLanguages"); 
            }
        }
        public bool IsDisabledLanguage(string language)
        {
            if (String.IsNullOrEmpty(language))
                return false;
            if (DisabledLanguages == null)
                return false;
            // The match is ordinal-insensitive to case under the invariant culture, so "csharp"
            // matches a stored "CSharp". An empty or null name is never disabled.
            return DisabledLanguages.Any(x => String.Compare(x, language, StringComparison.InvariantCultureIgnoreCase) == 0);
        }
        string IQuickOptionDisable.OptionName { get { return IntelliRushOptions.PageName; } }
        bool IQuickOptionDisable.Status { get { return this.Enabled; } }

        /// <summary>
        /// Hidden from property grids by Browsable(false). Defaults to -1.
        /// </summary>
        [Option]
        [OptionDefaultValue(-1.0d, CRCOptionLanguages.Neutral)]
        [Browsable(false)]
        public double UserDefinedWidth
        {
            get { return GetProperty(() => UserDefinedWidth); }
            set { SetProperty(() => UserDefinedWidth, value); }
        }

        [Option]
        [OptionDefaultValue(-1.0d, CRCOptionLanguages.Neutral)]
        [Browsable(false)]
        public double UserDefinedHeight
        {
            get { return GetProperty(() => UserDefinedHeight); }
            set { SetProperty(() => UserDefinedHeight, value); }
        }
        /// <summary>
        /// Defaults to 10 lines.
        /// </summary>
        [Option]
        [OptionDefaultValue(10, CRCOptionLanguages.Neutral)]
        [DisplayName("Max Line Count")]
        [Description("The default height of the IntelliSense windows. Applies only if the 'Limit showed items count' checkbox is enabled.")]
        public int MaxLineCount
        {
            get { return GetProperty(() => MaxLineCount); }
            set { SetProperty(() => MaxLineCount, value); }
        }
        [Option]
        [OptionDefaultValue(false, CRCOptionLanguages.Neutral)]
        public bool LimitLineCount
        {
            get { return GetProperty(() => LimitLineCount); }
            set { SetProperty(() => LimitLineCount, value); }
        }
        /// <summary>
        /// Changes Enabled on this same instance and returns it. Saving is left to the caller.
        /// </summary>
        OptionsContainer IQuickOptionDisable.ChangeStatus(bool newStatus)
        {
            this.Enabled = newStatus;
            return this;
        }
    }
}
