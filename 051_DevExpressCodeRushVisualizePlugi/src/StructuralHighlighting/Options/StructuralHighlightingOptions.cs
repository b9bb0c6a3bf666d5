/*
 * Holds the persisted Structural Highlighting settings: an on/off switch, theme-aware default line
 * color, opacity, thickness, drawing flags and a list of per-element overrides. Property values
 * are read and written through the base container's GetProperty/SetProperty calls. Setters
 * normalize input: colors are forced opaque and thickness is clamped to 1..5.
 * GetDefaultNodesOptions builds the shipped per-element list. NodeOptionsResetToDefault replaces
 * the saved list with it, and NodeOptionsMergeWithDefault reconciles a saved list with it. The
 * class also exports itself as an IQuickOptionDisable, whose status and toggle map onto Enabled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Composition;
using System.Linq;
using System.Windows.Media;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Wpf;
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using System.Linq.Expressions;
using System.CodeDom.Compiler;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
    /// <summary>
    /// Registers this container under the category and page constants below, and exports it through
    /// MEF so quick-disable consumers can find and toggle the feature.
    /// </summary>
    [OptionsContainer(CategoryName, PageName, ContainerType.Neutral)]
    [Export(typeof(IQuickOptionDisable))]
    internal sealed class StructuralHighlightingOptions : OptionsContainer, IQuickOptionDisable {
        /// <summary>
        /// The same category and page strings appear literally in the options page's
        /// RegisterOptionsPage attribute, so a change here must be made there too.
        /// </summary>
        internal const string CategoryName = "Editor\\Painting";
        internal const string PageName = "Structural Highlighting";

        /// <summary>
        /// Used only as attribute defaults for DefaultOpacity and DefaultThickness; the per-node
        /// defaults below carry their own literal values.
        /// </summary>
        const byte DefaultOpacityDefaultValue = 75;
        const byte DefaultThicknesDefaultValue = 1;

        /// <summary>
        /// Builds a new collection and new node objects on every call, so callers may keep and edit
        /// the result without changing later defaults. There are 35 entries. NodeName equals ItemId
        /// in each, and NodeName is the key the merge matches on. The five type-level entries
        /// (Namespace through Enum) have SuppressDrawing set to true. Every other entry draws, with
        /// opacities of 96, 72 or 48 and a thickness of 1 or 2.
        /// </summary>
        static ObservableCollection<NodeHighlightingOptions> GetDefaultNodesOptions() {
            var general = new ObservableCollection<NodeHighlightingOptions>() { 
                new NodeHighlightingOptions() { NodeName = "Namespace", SuppressDrawing = true, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 75, UseCustomThickness = false, CustomThickness = 1, ItemId = "Namespace" },
                new NodeHighlightingOptions() { NodeName = "Class", SuppressDrawing = true, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 75, UseCustomThickness = false, CustomThickness = 1, ItemId = "Class" },
                new NodeHighlightingOptions() { NodeName = "Struct", SuppressDrawing = true, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 75, UseCustomThickness = false, CustomThickness = 1, ItemId = "Struct" },
                new NodeHighlightingOptions() { NodeName = "Interface", SuppressDrawing = true, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 75, UseCustomThickness = false, CustomThickness = 1, ItemId = "Interface" },
                new NodeHighlightingOptions() { NodeName = "Enum", SuppressDrawing = true, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 75, UseCustomThickness = false, CustomThickness = 1, ItemId = "Enum" },
                new NodeHighlightingOptions() { NodeName = "Method", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = true, CustomOpacity = 96, UseCustomThickness = false, CustomThickness = 1, ItemId = "Method" },
                new NodeHighlightingOptions() { NodeName = "Property", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkGreen, CustomDarkColor = Colors.LightGreen, UseCustomOpacity = true, CustomOpacity = 96, UseCustomThickness = false, CustomThickness = 1, ItemId = "Property" },
                new NodeHighlightingOptions() { NodeName = "Property Getter", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = true, CustomOpacity = 96, UseCustomThickness = false, CustomThickness = 1, ItemId = "Property Getter" },
                new NodeHighlightingOptions() { NodeName = "Property Setter", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = true, CustomOpacity = 96, UseCustomThickness = false, CustomThickness = 1, ItemId = "Property Setter" },
                new NodeHighlightingOptions() { NodeName = "Event", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = false, CustomOpacity = 96, UseCustomThickness = false, CustomThickness = 1, ItemId = "Event" },
                new NodeHighlightingOptions() { NodeName = "Event Add", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = true, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 1, ItemId = "Event Add"  },
                new NodeHighlightingOptions() { NodeName = "Event Remove", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = true, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 1, ItemId = "Event Remove"  },
                new NodeHighlightingOptions() { NodeName = "Event Raise", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkRed, CustomDarkColor = Colors.Red, UseCustomOpacity = true, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 1, ItemId = "Event Raise"  },
                new NodeHighlightingOptions() { NodeName = "Try", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Try" },
                new NodeHighlightingOptions() { NodeName = "Finally", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Finally" },
                new NodeHighlightingOptions() { NodeName = "Catch", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Catch" },
                new NodeHighlightingOptions() { NodeName = "For", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "For" },
                new NodeHighlightingOptions() { NodeName = "ForEach", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "ForEach" },
                new NodeHighlightingOptions() { NodeName = "Block", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Block" },
                new NodeHighlightingOptions() { NodeName = "While", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "While" },
                new NodeHighlightingOptions() { NodeName = "Do", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Do" },
                new NodeHighlightingOptions() { NodeName = "With", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DodgerBlue, CustomDarkColor = Colors.DodgerBlue, UseCustomOpacity = true, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "With" },
                new NodeHighlightingOptions() { NodeName = "Switch", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkOrange, CustomDarkColor = Colors.DarkOrange, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Switch" },
                new NodeHighlightingOptions() { NodeName = "Case", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkOrange, CustomDarkColor = Colors.DarkOrange, UseCustomOpacity = false, CustomOpacity = 72,  UseCustomThickness = false, CustomThickness = 1, ItemId = "Case" },
                new NodeHighlightingOptions() { NodeName = "If", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkOrange, CustomDarkColor = Colors.DarkOrange, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "If" },
                new NodeHighlightingOptions() { NodeName = "Else", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DarkOrange, CustomDarkColor = Colors.DarkOrange, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Else" },
                new NodeHighlightingOptions() { NodeName = "Fixed", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Fixed"  },
                new NodeHighlightingOptions() { NodeName = "Lock", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Lock" },
                new NodeHighlightingOptions() { NodeName = "Using", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Using" },
                new NodeHighlightingOptions() { NodeName = "Unsafe", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 72, UseCustomThickness = false, CustomThickness = 1, ItemId = "Unsafe" },
                new NodeHighlightingOptions() { NodeName = "Object initializer", SuppressDrawing = false, UseCustomColor = true, CustomLightColor = Colors.DodgerBlue, CustomDarkColor = Colors.DodgerBlue, UseCustomOpacity = true, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 1, ItemId = "Object initializer" },
                new NodeHighlightingOptions() { NodeName = "Anonymous method", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 2, ItemId = "Anonymous method" },
                new NodeHighlightingOptions() { NodeName = "Lambda expression", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 2, ItemId = "Lambda expression" },
                new NodeHighlightingOptions() { NodeName = "Array initializer", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 48, UseCustomThickness = false, CustomThickness = 2, ItemId = "Array initializer" },
                new NodeHighlightingOptions() { NodeName = "Xaml element", SuppressDrawing = false, UseCustomColor = false, CustomLightColor = Colors.DarkBlue, CustomDarkColor = Colors.LightBlue, UseCustomOpacity = false, CustomOpacity = 96, UseCustomThickness = false, CustomThickness = 2, ItemId = "Xaml element" }
            };
            return general;
        }

        /// <summary>
        /// Discards all saved per-node customizations. The new nodes have no ParentOptions set, so
        /// a caller that needs that link must assign it afterwards, as the options page does.
        /// </summary>
        public void NodeOptionsResetToDefault() {
            ObservableCollection<NodeHighlightingOptions> general = GetDefaultNodesOptions();
            GeneralNodes = general;
        }

        /// <summary>
        /// Produces a list in default order, using the saved entry wherever one has the same
        /// NodeName and the default entry elsewhere. For example, with saved entries "Method" and
        /// "Foo", the result has the saved Method, the default for each of the other 34 names, and
        /// no "Foo". Saved entries whose names are not in the defaults are therefore dropped, and
        /// new default entries are added.
        /// </summary>
        public void NodeOptionsMergeWithDefault() {
            ObservableCollection<NodeHighlightingOptions> def = GetDefaultNodesOptions();
            ObservableCollection<NodeHighlightingOptions> custom = GeneralNodes;
            // A missing saved list is treated as no customizations at all.
            if(custom == null) {
                GeneralNodes = def;
                return;
            }

            // Entries with a null or empty NodeName are skipped because they cannot be matched.
            // Two saved entries with the same NodeName make ToDictionary throw an
            // ArgumentException.
            Dictionary<string, NodeHighlightingOptions> customDict = custom.Where(opt => !string.IsNullOrEmpty(opt.NodeName)).ToDictionary(opt => opt.NodeName);
            ObservableCollection<NodeHighlightingOptions> mergedResult = new ObservableCollection<NodeHighlightingOptions>();

            foreach(NodeHighlightingOptions defNode in def) {
                NodeHighlightingOptions customNode;
                // Every default NodeName is a non-empty literal, so the lookup key is never null.
                if(customDict.TryGetValue(defNode.NodeName, out customNode)) {
                    // The saved object itself is reused rather than copied, so its other settings
                    // carry over unchanged.
                    mergedResult.Add(customNode);
                    continue;
                }
                mergedResult.Add(defNode);
            }
            // Replaces the whole collection through the setter. Default nodes added here have no
            // ParentOptions set.
            GeneralNodes = mergedResult;
        }

        /// <summary>
        /// Master switch, off by default. The IQuickOptionDisable members read and write this
        /// property.
        /// </summary>
        [  Option ]
        [  OptionDefaultValue(false, OptionDefaultValueType.Neutral) ]
        public bool Enabled {
            get { return GetProperty<bool>( () => Enabled ); }
            set { SetProperty<bool>( () => Enabled, value ); }
        }
		
        /// <summary>
        /// Not marked as an Option, so it stores nothing of its own. It reads and writes whichever
        /// of DefaultLightColor or DefaultDarkColor matches the current UI theme.
        /// </summary>
        [  DisplayName("Default Color"), 
           Description("The color of the Structural Highlighting lines for those code elements whose color is not configured separately.") ]
        public Color DefaultColor {
            get {
                // The theme is checked on every read, so the returned value changes when the theme
                // changes.
                return UIThemeHolder.Instance.IsDarkTheme ? DefaultDarkColor : DefaultLightColor;
            }
            set {
                Color color = value;
                // Alpha is forced to fully opaque while RGB is kept; for example, ARGB 80 FF 00 00
                // is stored as FF FF 00 00.
                if (color.A != 0xFF)
                    color = Color.FromArgb(0xFF, color.R, color.G, color.B);
                // This writes the theme-specific option directly rather than through its setter;
                // the alpha was already normalized above.
                if ( UIThemeHolder.Instance.IsDarkTheme)
                    SetProperty<Color>(() => DefaultDarkColor, color);
                else
                    SetProperty<Color>(() => DefaultLightColor, color);
                // A change notification is raised separately for this computed property, because
                // SetProperty above reports only the underlying light or dark property.
                OnPropertyChanged(nameof(DefaultColor), false);
            }
        }
		
        /// <summary>
        /// Used in the light theme and reached through DefaultColor when that theme is active. Its
        /// default is written as an ARGB hex string.
        /// </summary>
        [  Option ]
        [  DisplayName("Default Light Color"),
           Description("The color of the Structural Highlighting lines for those code elements whose color is not configured separately. This color applies only in the light theme.") ]
        [  OptionDefaultValue("FF00008B", OptionDefaultValueType.Neutral) ]
        public Color DefaultLightColor {
            get { return GetProperty<Color>( () => DefaultLightColor ); }
            set {
                Color color = value;
                // Same opacity normalization as in DefaultColor, so a value set directly also ends
                // up fully opaque.
                if (color.A != 0xFF)
                    color = Color.FromArgb(0xFF, color.R, color.G, color.B);
                SetProperty<Color>( () => DefaultLightColor, color);
            }
        }
		
        /// <summary>
        /// Dark-theme counterpart of DefaultLightColor, also reached through DefaultColor, with the
        /// same alpha normalization.
        /// </summary>
        [  Option ]
        [  DisplayName("Default Dark Color"),
           Description("The color of the Structural Highlighting lines for those code elements whose color is not configured separately. This color applies only in the dark theme.") ]
        [  OptionDefaultValue("FFADD8E6", OptionDefaultValueType.Neutral) ]
        public Color DefaultDarkColor {
            get { return GetProperty<Color>( () => DefaultDarkColor ); }
            set {
                Color color = value;
                if (color.A != 0xFF)
                    color = Color.FromArgb(0xFF, color.R, color.G, color.B);
                SetProperty<Color>( () => DefaultDarkColor, color);
            }
        }

        /// <summary>
        /// Opacity applied when a node does not use a custom opacity. It is not clamped, so any
        /// byte value from 0 to 255 is stored.
        /// </summary>
        [  Option ]
        [  DisplayName("Default Opacity"),
           Description("The opacity of the Structural Highlighting lines for those code elements whose appearance is not configured separately."),
           OptionDefaultValue(DefaultOpacityDefaultValue, OptionDefaultValueType.Neutral)]
        public byte DefaultOpacity {
            get { return GetProperty<byte>( () => DefaultOpacity ); }
            set { SetProperty<byte>( () => DefaultOpacity, value ); }
        }

        [  Option ]
        [  DisplayName("Default Thickness"),
           Description("The thickness of the Structural Highlighting lines for those code elements whose appearance is not configured separately."),
           OptionDefaultValue(DefaultThicknesDefaultValue, OptionDefaultValueType.Neutral)]
        public byte DefaultThickness {
            get { return GetProperty<byte>( () => DefaultThickness ); }
            set {
                // Clamps the value to the range 1..5; for example, 0 is stored as 1 and 9 is
                // stored as 5.
                byte temp = value;
                if (temp < 1) temp = 1;
                if (temp > 5) temp = 5;
                    SetProperty<byte>( () => DefaultThickness, temp);
            }
        }

        /// <summary>
        /// Defaults to HorizontalAndVertical. The other DrawingMode values are not listed here.
        /// </summary>
        [  Option ]
        [  OptionDefaultValue(DrawingMode.HorizontalAndVertical, OptionDefaultValueType.Neutral) ]
        public DrawingMode DrawingMode {
            get { return GetProperty<DrawingMode>( () => DrawingMode ); }
            set { SetProperty<DrawingMode>( () => DrawingMode, value ); }
        }

        /// <summary>
        /// Defaults to true.
        /// </summary>
        [  Option ]
        [  OptionDefaultValue(true, OptionDefaultValueType.Neutral) ]
        public bool ConnectTagsCenters {
            get { return GetProperty<bool>( () => ConnectTagsCenters ); }
            set { SetProperty<bool>( () => ConnectTagsCenters, value ); }
        }

        /// <summary>
        /// Defaults to false.
        /// </summary>
        [  Option ]
        [  OptionDefaultValue(false, OptionDefaultValueType.Neutral) ]
        public bool SuppressSingleLineHorizontalConnection {
            get { return GetProperty<bool>(() => SuppressSingleLineHorizontalConnection); }
            set { SetProperty<bool>(() => SuppressSingleLineHorizontalConnection, value); }
        }

        
        /// <summary>
        /// Per-element override list. The setter replaces the whole collection, and the reset and
        /// merge methods above assign through it.
        /// </summary>
        [Option]
        [OptionDefaultValue(typeof(ObservableCollection<NodeHighlightingOptions>), OptionDefaultValueType.Neutral)]
        public ObservableCollection<NodeHighlightingOptions> GeneralNodes {
            get { return this.GetProperty<ObservableCollection<NodeHighlightingOptions>>(() => GeneralNodes); }
            set { this.SetProperty<ObservableCollection<NodeHighlightingOptions>>(() => GeneralNodes, value); }
        }
        #region IQuickOptionDisable Members
        /// <summary>
        /// Shows the page name as the label for the quick enable/disable toggle.
        /// </summary>
        string IQuickOptionDisable.OptionName {
            get { return PageName; }
        }

        bool IQuickOptionDisable.Status {
            get { return Enabled; }
        }
        /// <summary>
        /// Sets Enabled and returns this container so the caller gets back the options object that
        /// changed.
        /// </summary>
        OptionsContainer IQuickOptionDisable.ChangeStatus(bool newStatus) {
            Enabled = newStatus;
            return this;
        }
        #endregion
    }
}
