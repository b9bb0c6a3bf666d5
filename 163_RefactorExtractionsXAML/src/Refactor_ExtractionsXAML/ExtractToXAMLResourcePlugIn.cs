/*
 * Adds three XAML refactorings to CodeRush: moving an attribute's literal value into a resource
 * dictionary file as a keyed resource, doing the same while also replacing every identical value
 * of the same type in the file, and replacing a value with the key of an equal resource that
 * already exists in a dictionary file. Each provider's CheckAvailability handler resolves the
 * attribute under the caret with GetValidHtmlAttribute. For extraction, GetExtractAvailability
 * stores the key, attribute and duplicate ranges in _Target, which the preview and apply handlers
 * read later, so availability must be checked before Apply. Apply builds a FileChangeCollection
 * holding the resource entry in the chosen file, a merged dictionary reference in the edited file
 * and the rewritten values, applies it, reparses and selects the new key. Submenu item names carry
 * the chosen file path, or the target's index, from the availability check to Apply.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;

namespace Refactor_ExtractionsXAML {
    public partial class ExtractToXAMLResourcePlugIn : StandardPlugIn {
        #region Constants
        /// <summary>
        /// Compared against the full names of attribute types, of their resolved declarations and
        /// of those declarations' base types to detect a type converter; a match on any of them
        /// counts as convertible.
        /// </summary>
        const string STR_TypeConverterAttributeNamespace = @"System.ComponentModel.TypeConverterAttribute";
        /// <summary>
        /// Prefix of the markup that replaces an extracted value; its length of 16 characters is
        /// used as an offset when selecting or rewriting the key inside an existing {StaticResource
        /// ...} value.
        /// </summary>
        const string STR_StaticResource = @"{StaticResource ";
        /// <summary>
        /// Splits full type names; a name with exactly two parts, such as System.Int32, is treated
        /// as a simple type in TypeConvertableToString.
        /// </summary>
        const char CHR_Dot = '.';
        const char CHR_Colon = ':';
        #endregion
        #region Fields
        /// <summary>
        /// Extraction state computed by GetExtractAvailability and read later by the preview and
        /// apply handlers of both extract providers; it is rebuilt whenever availability is checked
        /// for a different attribute, so Apply acts on the attribute that was checked last.
        /// </summary>
        ExtractToResourceTarget _Target;
        #endregion

        /// <summary>
        /// InitializeComponent creates the three refactoring providers and wires their
        /// LanguageSupported, CheckAvailability, PreparePreview and Apply events to the handlers
        /// below.
        /// </summary>
        public ExtractToXAMLResourcePlugIn() {
            InitializeComponent();
        }

        #region InitializePlugIn
        /// <summary>
        /// Runs the base initialization first, then replaces the designer-time names, descriptions
        /// and hints with the texts from UI.
        /// </summary>
        public override void InitializePlugIn() {
            base.InitializePlugIn();
            LoadUserInterfaceText();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        /// <summary>
        /// Needs InitializeComponent to have run so the providers exist. The DisplayName set here
        /// is also the caption that ApplyExtract and ApplyReplace pass on when they apply their
        /// changes.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpExtractToXamlResource.DisplayName = UI.ExtractToXamlResource.Name;
            rpExtractToXamlResource.Description = UI.ExtractToXamlResource.Description;
            rpExtractToXamlResource.ActionHintText = UI.ExtractToXamlResource.ActionHintText;
            rpExtractAllToXamlResource.DisplayName = UI.ExtractToXamlResourceReplaceAll.Name;
            rpExtractAllToXamlResource.Description = UI.ExtractToXamlResourceReplaceAll.Description;
            rpExtractAllToXamlResource.ActionHintText = UI.ExtractToXamlResource.ActionHintText;
            rpReplaceWithXamlResource.DisplayName = UI.ReplaceWithXamlResource.Name;
            rpReplaceWithXamlResource.Description = UI.ReplaceWithXamlResource.Description;
            rpReplaceWithXamlResource.ActionHintText = UI.ReplaceWithXamlResource.ActionHintText;
        }
        #endregion

        #region Helpers
        #region TypeConvertableToString
        /// <summary>
        /// Fixed lookup of full type names that count as convertible from attribute text without
        /// inspecting any attributes. Matching is exact and case-sensitive, so a name only matches
        /// when spelled as listed, and every listed name returns true.
        /// </summary>
        bool HasCoreConverter(string typeName) {
            switch (typeName) {
                case "System.Windows.DependencyObject": return true;
                case "System.Windows.AccessibilityObject": return true;
                case "System.Windows.PresentationFrameworkCollection": return true;
                case "System.Double": return true;
                case "System.DDouble": return true;
                case "System.Windows.DPoint": return true;
                case "System.Int32": return true;
                case "System.Windows.Point": return true;
                case "System.Windows.Size": return true;
                case "System.Windows.Rect": return true;
                case "System.Windows.Thickness": return true;
                case "System.Windows.CornerRadius": return true;
                case "System.Windows.Media.Color": return true;
                case "System.Enumerated": return true;
                case "System.Boolean": return true;
                case "System.Windows.Media.FillRule": return true;
                case "System.Windows.Media.PenLineCap": return true;
                case "System.Windows.Media.PenLineJoin": return true;
                case "System.Windows.Media.SweepDirection": return true;
                case "System.Windows.Media.ColorInterpolationMode": return true;
                case "System.Windows.Media.GradientSpreadMethod": return true;
                case "System.Windows.Media.BrushMappingMode": return true;
                case "System.Windows.Input.TabletDeviceType": return true;
                case "System.Windows.Media.Animation.FillBehavior": return true;
                case "System.Windows.Media.Animation.EasingMode": return true;
                case "System.Windows.Media.Animation.ClockState": return true;
                case "System.Windows.Media.AlignmentX": return true;
                case "System.Windows.Media.AlignmentY": return true;
                case "System.Windows.Media.Stretch": return true;
                case "System.Windows.Media.MediaElementState": return true;
                case "System.String": return true;
                case "System.Windows.TextWrapping": return true;
                case "System.Windows.TextTrimming": return true;
                case "System.Windows.LineStackingStrategy": return true;
                case "System.Windows.Media.LogSource": return true;
                case "System.Windows.TextAlignment": return true;
                case "System.Windows.FontWeight": return true;
                case "System.Windows.FontStyle": return true;
                case "System.Windows.FontStretch": return true;
                case "System.Windows.Media.StyleSimulations": return true;
                case "System.Windows.TextDecorationCollection": return true;
                case "System.TimeSpan": return true;
                case "System.Windows.Duration": return true;
                case "System.Windows.Media.Animation.RepeatBehavior": return true;
                case "System.Windows.Media.DoubleCollection": return true;
                case "System.Windows.Media.PointCollection": return true;
                case "System.Windows.Input.Cursor": return true;
                case "System.Windows.Input.Cursors": return true;
                case "System.Windows.Input.StylusPoint": return true;
                case "System.Windows.Input.StylusPointCollection": return true;
                case "System.Windows.Ink.Stroke": return true;
                case "System.Windows.Ink.StrokeCollection": return true;
                case "System.Windows.Visibility": return true;
                case "System.Windows.Media.GeneralTransform": return true;
                case "MS.Internal.InternalTransform": return true;
                case "System.Windows.Media.Transform": return true;
                case "System.Windows.Media.PathSegment": return true;
                case "System.Windows.Media.Brush": return true;
                case "System.Windows.Media.TileBrush": return true;
                case "System.Windows.Media.Geometry": return true;
                case "System.Windows.Media.Animation.Timeline": return true;
                case "System.Windows.Media.Animation.EasingFunctionBase": return true;
                case "System.Windows.Media.Animation.CircleEase": return true;
                case "System.Windows.Media.Animation.BackEase": return true;
                case "System.Windows.Media.Animation.ExponentialEase": return true;
                case "System.Windows.Media.Animation.PowerEase": return true;
                case "System.Windows.Media.Animation.QuadraticEase": return true;
                case "System.Windows.Media.Animation.CubicEase": return true;
                case "System.Windows.Media.Animation.QuarticEase": return true;
                case "System.Windows.Media.Animation.QuinticEase": return true;
                case "System.Windows.Media.Animation.ElasticEase": return true;
                case "System.Windows.Media.Animation.BounceEase": return true;
                case "System.Windows.Media.Animation.SineEase": return true;
                case "System.Windows.UIElement": return true;
                case "System.Windows.FrameworkElement": return true;
                case "System.Windows.Controls.Panel": return true;
                case "System.Windows.Shapes.Shape": return true;
                case "System.Windows.Documents.TextElement": return true;
                case "System.Windows.Documents.TextElementCollection": return true;
                case "MS.Internal.TextPointerWrapper": return true;
                case "System.Windows.Documents.Inline": return true;
                case "System.Windows.Documents.Block": return true;
                case "System.Windows.Documents.InlineCollection": return true;
                case "System.Windows.Documents.BlockCollection": return true;
                case "System.Windows.Controls.Image": return true;
                case "System.Windows.Media.ImageSource": return true;
                case "System.Windows.Media.Imaging.BitmapSource": return true;
                case "System.Windows.Media.Imaging.WriteableBitmap": return true;
                case "System.Windows.Media.Imaging.BitmapImage": return true;
                case "System.Windows.Media.Imaging.BitmapCreateOptions": return true;
                case "System.Windows.Media.RotateTransform": return true;
                case "System.Windows.Media.ScaleTransform": return true;
                case "System.Windows.Media.SkewTransform": return true;
                case "System.Windows.Media.TranslateTransform": return true;
                case "System.Windows.Media.TransformCollection": return true;
                case "System.Windows.Media.TransformGroup": return true;
                case "System.Windows.Media.MatrixTransform": return true;
                case "System.Windows.Media.CompositeTransform": return true;
                case "System.Windows.Media.Matrix": return true;
                case "System.Windows.Media.Media3D.Matrix3D": return true;
                case "System.Windows.Media.LineSegment": return true;
                case "System.Windows.Media.BezierSegment": return true;
                case "System.Windows.Media.QuadraticBezierSegment": return true;
                case "System.Windows.Media.ArcSegment": return true;
                case "System.Windows.Media.PolyLineSegment": return true;
                case "System.Windows.Media.PolyBezierSegment": return true;
                case "System.Windows.Media.PolyQuadraticBezierSegment": return true;
                case "System.Windows.Media.PathSegmentCollection": return true;
                case "System.Windows.Media.PathFigure": return true;
                case "System.Windows.Media.PathFigureCollection": return true;
                case "System.Windows.Media.PathGeometry": return true;
                case "System.Windows.Media.EllipseGeometry": return true;
                case "System.Windows.Media.RectangleGeometry": return true;
                case "System.Windows.Media.LineGeometry": return true;
                case "System.Windows.Media.GeometryCollection": return true;
                case "System.Windows.Media.GeometryGroup": return true;
                case "System.Windows.Media.SolidColorBrush": return true;
                case "System.Windows.Media.GradientStop": return true;
                case "System.Windows.Media.GradientStopCollection": return true;
                case "System.Windows.Media.GradientBrush": return true;
                case "System.Windows.Media.LinearGradientBrush": return true;
                case "System.Windows.Media.RadialGradientBrush": return true;
                case "System.Windows.Media.ImageBrush": return true;
                case "System.Windows.Media.VideoBrush": return true;
                case "System.Windows.Media.ImplicitInputBrush": return true;
                case "System.Windows.Controls.Canvas": return true;
                case "System.Windows.Shapes.Path": return true;
                case "System.Windows.Shapes.Ellipse": return true;
                case "System.Windows.Shapes.Line": return true;
                case "System.Windows.Shapes.Polygon": return true;
                case "System.Windows.Shapes.Polyline": return true;
                case "System.Windows.Shapes.Rectangle": return true;
                case "System.Windows.Documents.Glyphs": return true;
                case "System.Windows.Media.FontFamily": return true;
                case "System.Windows.Controls.TextBlock": return true;
                case "System.Windows.Documents.Run": return true;
                case "System.Windows.Documents.Paragraph": return true;
                case "System.Windows.Documents.Section": return true;
                case "System.Windows.Documents.Span": return true;
                case "System.Windows.Documents.Underline": return true;
                case "System.Windows.Documents.Italic": return true;
                case "System.Windows.Documents.Bold": return true;
                case "System.Windows.Documents.Hyperlink": return true;
                case "System.Windows.Documents.LineBreak": return true;
                case "System.Windows.Documents.InlineUIContainer": return true;
                case "System.Windows.Controls.MediaElement": return true;
                case "System.Windows.TriggerCollection": return true;
                case "System.Windows.TriggerBase": return true;
                case "System.Windows.EventTrigger": return true;
                case "System.Windows.TriggerActionCollection": return true;
                case "System.Windows.TriggerAction": return true;
                case "System.Windows.Media.Animation.BeginStoryboard": return true;
                case "System.Windows.Media.Animation.Storyboard": return true;
                case "System.Windows.Media.Animation.DoubleAnimation": return true;
                case "System.Windows.Media.Animation.ColorAnimation": return true;
                case "System.Windows.Media.Animation.PointAnimation": return true;
                case "System.Windows.Media.Animation.KeyTime": return true;
                case "System.Windows.Media.Animation.KeySpline": return true;
                case "System.Windows.Media.Animation.ColorKeyFrameCollection": return true;
                case "System.Windows.Media.Animation.DoubleKeyFrameCollection": return true;
                case "System.Windows.Media.Animation.PointKeyFrameCollection": return true;
                case "System.Windows.Media.Animation.ObjectKeyFrameCollection": return true;
                case "System.Windows.Media.Animation.DoubleAnimationUsingKeyFrames": return true;
                case "System.Windows.Media.Animation.DoubleKeyFrame": return true;
                case "System.Windows.Media.Animation.DiscreteDoubleKeyFrame": return true;
                case "System.Windows.Media.Animation.LinearDoubleKeyFrame": return true;
                case "System.Windows.Media.Animation.SplineDoubleKeyFrame": return true;
                case "System.Windows.Media.Animation.EasingDoubleKeyFrame": return true;
                case "System.Windows.Media.Animation.ColorAnimationUsingKeyFrames": return true;
                case "System.Windows.Media.Animation.ColorKeyFrame": return true;
                case "System.Windows.Media.Animation.DiscreteColorKeyFrame": return true;
                case "System.Windows.Media.Animation.LinearColorKeyFrame": return true;
                case "System.Windows.Media.Animation.SplineColorKeyFrame": return true;
                case "System.Windows.Media.Animation.EasingColorKeyFrame": return true;
                case "System.Windows.Media.Animation.PointAnimationUsingKeyFrames": return true;
                case "System.Windows.Media.Animation.PointKeyFrame": return true;
                case "System.Windows.Media.Animation.DiscretePointKeyFrame": return true;
                case "System.Windows.Media.Animation.LinearPointKeyFrame": return true;
                case "System.Windows.Media.Animation.SplinePointKeyFrame": return true;
                case "System.Windows.Media.Animation.EasingPointKeyFrame": return true;
                case "System.Windows.Media.Animation.ObjectAnimationUsingKeyFrames": return true;
                case "System.Windows.Media.Animation.ObjectKeyFrame": return true;
                case "System.Windows.Media.Animation.DiscreteObjectKeyFrame": return true;
                case "System.EventArgs": return true;
                case "System.Windows.Input.MouseEventArgs": return true;
                case "System.Windows.Input.MouseButtonEventArgs": return true;
                case "System.Windows.Input.MouseWheelEventArgs": return true;
                case "System.Windows.Input.TouchFrameEventArgs": return true;
                case "System.Windows.Controls.NotifyEventArgs": return true;
                case "System.Windows.Navigation.NavigationEventArgs": return true;
                case "System.Windows.DragEventArgs": return true;
                case "System.Windows.Controls.InkPresenter": return true;
                case "System.Windows.Input.KeyEventArgs": return true;
                case "MS.Internal.ErrorEventArgs": return true;
                case "System.Windows.Media.TimelineMarkerRoutedEventArgs": return true;
                case "System.Windows.ParserErrorEventArgs": return true;
                case "System.Windows.RuntimeErrorEventArgs": return true;
                case "System.Windows.Controls.UIElementCollection": return true;
                case "System.Windows.Media.Animation.TimelineCollection": return true;
                case "MS.Internal.Downloader": return true;
                case "MS.Internal.InternalWebRequest": return true;
                case "System.Windows.Ink.DrawingAttributes": return true;
                case "MS.Internal.StylusInfo": return true;
                case "System.Windows.Controls.MultiScaleImage": return true;
                case "System.Windows.Controls.MultiScaleSubImage": return true;
                case "MS.Internal.MultiScaleSubImageCollection": return true;
                case "System.Windows.Media.MultiScaleTileSource": return true;
                case "System.Windows.Media.DeepZoomImageTileSource": return true;
                case "System.Windows.Media.TimelineMarker": return true;
                case "System.Windows.Media.TimelineMarkerCollection": return true;
                case "System.Windows.Controls.Control": return true;
                case "System.Windows.ErrorType": return true;
                case "System.Windows.ResourceDictionary": return true;
                case "MS.Internal.MediaAttribute": return true;
                case "MS.Internal.MediaAttributeCollection": return true;
                case "System.Windows.RoutedEventArgs": return true;
                case "System.Windows.ExceptionRoutedEventArgs": return true;
                case "System.Windows.MediaFailedRoutedEventArgs": return true;
                case "System.Windows.Media.Imaging.DownloadProgressEventArgs": return true;
                case "System.Windows.Media.LogReadyRoutedEventArgs": return true;
                case "System.Windows.Deployment": return true;
                case "System.Windows.AssemblyPart": return true;
                case "System.Windows.ExtensionPart": return true;
                case "System.Windows.ExternalPart": return true;
                case "System.Windows.AssemblyPartCollection": return true;
                case "System.Windows.ExternalPartCollection": return true;
                case "System.Windows.Application": return true;
                case "System.Windows.StartupEventArgs": return true;
                case "System.Windows.Controls.StackPanel": return true;
                case "System.Windows.Controls.Orientation": return true;
                case "System.Windows.HorizontalAlignment": return true;
                case "System.Windows.VerticalAlignment": return true;
                case "MS.Internal.TextBoxBase": return true;
                case "System.Windows.Controls.TextBox": return true;
                case "System.Windows.Controls.RichTextBox": return true;
                case "MS.Internal.RichTextBoxView": return true;
                case "MS.Internal.TextBoxView": return true;
                case "System.Windows.Controls.TextChangedEventArgs": return true;
                case "System.Windows.Controls.ContentChangedEventArgs": return true;
                case "MS.Internal.RequestBringIntoViewEventArgs": return true;
                case "System.Windows.Controls.PasswordBox": return true;
                case "System.Windows.Controls.RowDefinition": return true;
                case "System.Windows.Controls.ColumnDefinition": return true;
                case "System.Windows.Controls.Grid": return true;
                case "System.Windows.Controls.RowDefinitionCollection": return true;
                case "System.Windows.Controls.ColumnDefinitionCollection": return true;
                case "System.Windows.FrameworkTemplate": return true;
                case "System.Windows.Controls.ControlTemplate": return true;
                case "System.Windows.Controls.UserControl": return true;
                case "System.Windows.GridLength": return true;
                case "System.Windows.GridUnitType": return true;
                case "System.Windows.Input.KeyboardNavigationMode": return true;
                case "System.Windows.DataTemplate": return true;
                case "MS.Internal.RuntimeHostEventArgs": return true;
                case "System.Windows.SizeChangedEventArgs": return true;
                case "System.Windows.Media.RenderingEventArgs": return true;
                case "System.Windows.SourceDownloadEventArgs": return true;
                case "System.Windows.Controls.ItemCollection": return true;
                case "System.Windows.Controls.ItemsControl": return true;
                case "MS.Internal.CorePropertyChangedEventArgs": return true;
                case "MS.Internal.IsEnabledChangedEventArgs": return true;
                case "System.Windows.Controls.Viewbox": return true;
                case "System.Windows.Controls.Primitives.Popup": return true;
                case "System.Windows.Controls.Border": return true;
                case "System.Windows.Media.Projection": return true;
                case "System.Windows.Media.PlaneProjection": return true;
                case "System.Windows.Media.Matrix3DProjection": return true;
                case "System.Windows.Controls.ContentControl": return true;
                case "System.Windows.Controls.ContentPresenter": return true;
                case "MS.Internal.DisplayMemberTemplate": return true;
                case "System.Windows.Controls.ItemsPanelTemplate": return true;
                case "System.Windows.Controls.ItemsPresenter": return true;
                case "MS.Internal.TypeProxy": return true;
                case "System.Windows.Threading.DispatcherTimer": return true;
                case "System.Windows.Input.TextCompositionEventArgs": return true;
                case "System.Windows.Input.TextCompositionStage": return true;
                case "MS.Internal.ManagedObjectReference": return true;
                case "System.Windows.Style": return true;
                case "System.Windows.SetterBase": return true;
                case "System.Windows.Setter": return true;
                case "System.Windows.SetterBaseCollection": return true;
                case "System.Windows.Automation.Peers.AutomationPeer": return true;
                case "MS.Internal.AutomationPropertiesEnum": return true;
                case "MS.Internal.Automation.TextProvider": return true;
                case "MS.Internal.Automation.TextRangeProvider": return true;
                case "System.Windows.Automation.Peers.AutomationControlType": return true;
                case "System.Windows.Automation.Peers.AutomationEvents": return true;
                case "System.Windows.Automation.Peers.PatternInterface": return true;
                case "System.Windows.Automation.Peers.AutomationOrientation": return true;
                case "System.Windows.Automation.DockPosition": return true;
                case "System.Windows.Automation.ExpandCollapseState": return true;
                case "System.Windows.Automation.ScrollAmount": return true;
                case "System.Windows.Automation.RowOrColumnMajor": return true;
                case "System.Windows.Automation.ToggleState": return true;
                case "System.Windows.Automation.WindowVisualState": return true;
                case "System.Windows.Automation.WindowInteractionState": return true;
                case "System.Windows.Automation.Peers.TextBlockAutomationPeer": return true;
                case "MS.Internal.AutomationPeerEventArgs": return true;
                case "System.Windows.Automation.Peers.FrameworkElementAutomationPeer": return true;
                case "System.Windows.Input.InputLangChangeEventArgs": return true;
                case "System.Windows.RootVisual": return true;
                case "System.Windows.CrossDomainAccess": return true;
                case "MS.Internal.DependencyPropertyProxy": return true;
                case "System.Windows.PopupRoot": return true;
                case "System.Windows.VisualState": return true;
                case "System.Windows.Automation.Peers.PasswordBoxAutomationPeer": return true;
                case "System.Windows.Automation.Peers.TextBoxAutomationPeer": return true;
                case "System.Windows.Automation.Peers.ImageAutomationPeer": return true;
                case "System.Windows.StaticResource": return true;
                case "System.Windows.Media.CacheMode": return true;
                case "System.Windows.Media.BitmapCache": return true;
                case "MS.Internal.GlyphTypeface": return true;
                case "MS.Internal.GlyphTypefaceCollection": return true;
                case "System.Windows.PropertyInvalidationReason": return true;
                case "System.Windows.BasedOnSetterCollection": return true;
                case "MS.Internal.ResourceDictionaryCollection": return true;
                case "System.Windows.Media.TextHintingMode": return true;
                case "System.Windows.Media.Effects.PixelShader": return true;
                case "System.Windows.Media.Effects.Effect": return true;
                case "System.Windows.Media.Effects.ShaderEffect": return true;
                case "System.Windows.Media.Effects.BlurEffect": return true;
                case "System.Windows.Media.Effects.DropShadowEffect": return true;
                case "System.Windows.OutOfBrowserSettings": return true;
                case "System.Windows.IconCollection": return true;
                case "System.Windows.Icon": return true;
                case "System.Windows.InstallState": return true;
                case "System.Windows.NetworkStatusEventArgs": return true;
                case "System.Windows.WindowSettings": return true;
                case "System.Windows.WindowStartupLocation": return true;
                case "System.Windows.WindowStyle": return true;
                case "System.Windows.ElevatedPermissions": return true;
                case "System.Windows.SecuritySettings": return true;
                case "System.Windows.VisualStateGroup": return true;
                case "System.Windows.VisualTransition": return true;
                case "MS.Internal.VisualStateGroupCollection": return true;
                case "MS.Internal.VisualTransitionCollection": return true;
                case "MS.Internal.VisualStateCollection": return true;
                case "System.Windows.VisualStateChangedEventArgs": return true;
                case "System.Windows.Data.CollectionViewSource": return true;
                case "System.Windows.CheckAndDownloadUpdateCompletedEventArgs": return true;
                case "System.Windows.Controls.WebBrowser": return true;
                case "System.Windows.Controls.WebBrowserBrush": return true;
                case "System.Windows.NotificationWindow": return true;
                case "System.Windows.Input.TouchPointCollection": return true;
                case "System.Windows.Input.TouchDevice": return true;
                case "System.Windows.Input.TouchPoint": return true;
                case "System.Windows.Input.TouchAction": return true;
                case "System.Windows.FlowDirection": return true;
                case "System.Windows.Controls.StretchDirection": return true;
                case "System.Windows.Input.ImeConversionModeValues": return true;
                case "System.Windows.Input.InputMethodState": return true;
                case "System.Windows.DOCollection": return true;
                case "System.Windows.Window": return true;
                case "System.Windows.Media.VideoCaptureDeviceCollection": return true;
                case "System.Windows.Media.AudioCaptureDeviceCollection": return true;
                case "System.Windows.Media.CaptureDevice": return true;
                case "System.Windows.Media.VideoCaptureDevice": return true;
                case "System.Windows.Media.AudioCaptureDevice": return true;
                case "System.Windows.Media.CaptureSource": return true;
                case "System.Windows.Media.PixelFormatType": return true;
                case "System.Windows.Media.WaveFormatType": return true;
                case "System.Windows.Media.CaptureState": return true;
                case "System.Windows.Printing.PrintDocument": return true;
                case "System.Windows.Printing.PrintPageEventArgs": return true;
                case "System.Windows.Printing.BeginPrintEventArgs": return true;
                case "System.Windows.Printing.EndPrintEventArgs": return true;
                case "System.Windows.PrintRoot": return true;
                case "System.Windows.Data.TemplateBinding": return true;
                case "MS.Internal.TemplateContent": return true;
                case "System.EventHandler": return true;
                case "System.Windows.VisualStateManager": return true;
                case "System.Windows.TextOptions": return true;
                case "System.Windows.Input.InputMethod": return true;
                case "System.Windows.Automation.AutomationProperties": return true;
                case "System.Windows.LengthConverter": return true;
                case "System.Windows.NullExtension": return true;
                case "System.Windows.Automation.Peers.WebBrowserAutomationPeer": return true;
                case "MS.Internal.AutomationTextAttributesEnum": return true;
                case "MS.Internal.DependencyObjectCollection": return true;
                // Any name not listed falls through to false, leaving HasTypeConverterAttribute to
                // inspect the type's attributes.
                default: return false;
            }
        }
        /// <summary>
        /// Accepts a selection only if it covers exactly the attribute's value range, selected
        /// either forwards or backwards; a null attribute, a null selection or a selection that
        /// does not exist returns false.
        /// </summary>
        bool IsValidSelection(HtmlAttribute attribute, TextViewSelection selection) {
            if (attribute == null) return false;
            if (selection == null) return false;
            if (!selection.Exists) return false;

            #region ROW: selection
            SourceRange range = selection.Range;
            #endregion
            #region direct
            SourceRange valueRange = attribute.ValueRange;
            // Example: a value range from (3,12) to (3,20) matches a selection from (3,12) to
            // (3,20) here, or one from (3,20) to (3,12) in the inverse check below; a selection
            // from (3,13) to (3,20) matches neither.
            if (selection.Range.Start == valueRange.Start && selection.Range.End == valueRange.End) {
                return true;
            }
            #endregion
            #region inverse
            if (selection.Range.Start == valueRange.End && selection.Range.End == valueRange.Start) {
                return true;
            }
            #endregion
            return false;
        }
        /// <summary>
        /// Resolves the attribute the refactorings act on: the element itself when it is an
        /// attribute, otherwise the HTMLAttribute child found by FindChildByElementType. A null
        /// result means the refactoring is not offered.
        /// </summary>
        HtmlAttribute GetValidHtmlAttribute(LanguageElement element, TextViewSelection selection) {
            if (element == null) return null;
            HtmlAttribute attr;
            #region NODE: Search for HtmlAttribute
            attr = element as HtmlAttribute;
            if (attr == null) {
                // Lets the caret sit on the element's tag rather than on the attribute itself.
                attr = element.FindChildByElementType(LanguageElementType.HTMLAttribute) as HtmlAttribute;
            }
            #endregion
            if (attr == null)
                return null;
            // Name attributes are never extracted or replaced.
            if (attr.Name == "Name")
                return null;
            if (string.IsNullOrEmpty(attr.Value))
                return null;
            #region COND: contains {}
            // Values containing braces are rejected, so markup extensions such as an existing
            // {StaticResource ...} reference or a binding are never extracted again.
            if (attr.Value.Contains("{"))
                return null;
            if (attr.Value.Contains("}"))
                return null;
            #endregion
            // The owning element must have a parent that is not the source file itself, which
            // rejects attributes on the file's root element.
            HtmlElement parent = attr.GetParent(LanguageElementType.HTMLElement) as HtmlElement;
            if (parent == null)
                return null;
            #region COND: parent is null
            // An element with no parent at all is also rejected.
            if (parent.Parent == null) return null;
            #endregion
            #region COND: parent is sourcefile
            if (parent.Parent is ISourceFile) return null;
            #endregion
            // Without a selection, any caret position on the attribute qualifies; with a
            // selection, it must cover the value exactly.
            if (selection != null) {
                if (selection.Exists) {
                    if (!IsValidSelection(attr, selection)) {
                        return null;
                    }
                }
            }
            return attr;
        }
        #endregion

        #region TypeConvertableToString
        /// <summary>
        /// Gets every base type through CodeRush.Source.GetAllBaseTypes and reports whether any of
        /// them has the converter attribute's full name; a null array gives false.
        /// </summary>
        bool HasConverterInBaseTypes(ITypeElement type) {
            ITypeElement[] types = CodeRush.Source.GetAllBaseTypes(type);
            #region COND: base types are null
            if (types == null) return false;
            #endregion
            for (int i = 0; i < types.Length; ++i) {
                if (types[i].FullName == STR_TypeConverterAttributeNamespace) {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Checks in this order: the built-in list, then for each attribute on the type its root
        /// namespace full name, the full name of its resolved declaration, and the base types of
        /// that declaration. The first match returns true, and a null type returns false.
        /// </summary>
        bool HasTypeConverterAttribute(ITypeElement type) {
            #region COND: null
            if (type == null) return false;
            #endregion
            // The built-in list is consulted before any attribute is resolved, which keeps common
            // framework types cheap to accept.
            if (HasCoreConverter(type.FullName)) return true;
            for (int i = 0; i < type.Attributes.Count; ++i) {
                if (type.Attributes[i].RootNamespaceFullName == STR_TypeConverterAttributeNamespace)
                    return true;
                IAttributeElement attr = type.Attributes[i];
                // An attribute whose declaration cannot be resolved is skipped, and the loop goes
                // on to the next attribute.
                IElement declaration = CodeRush.Source.GetDeclaration(attr);
                #region COND: if declaration is not null
                if (declaration != null) {
                    if (declaration.FullName == STR_TypeConverterAttributeNamespace)
                        return true;
                    // The cast yields null for a declaration that is not a type element;
                    // HasConverterInBaseTypes then receives null.
                    if (HasConverterInBaseTypes(declaration as ITypeElement)) return true;
                }
                #endregion
            }
            return false;
        }
        /// <summary>
        /// Decides whether the attribute's text can stand in a resource element as plain content.
        /// Example: System.Boolean splits into two parts and starts with System., so it passes at
        /// once. System.Windows.Thickness has three parts, so it goes to HasTypeConverterAttribute,
        /// where the built-in list accepts it. The caller guarantees a non-null type.
        /// </summary>
        bool TypeConvertableToString(ITypeElement type) {
            #region COND: type is simple
            if (type.FullName.Split(CHR_Dot).Length == 2 && type.FullName.StartsWith("System.")) return true;
            #endregion
            return HasTypeConverterAttribute(type);
        }
        #endregion
        #region AttributeToRef
        #region FileOperations
        /// <summary>
        /// Builds the initial resource key from the first word of the trimmed value, prefixed with
        /// UI.ExtractToXamlResource.PrefixWord; when ExtractStartingWord yields nothing,
        /// PrefixSymbol takes the place of the word. The caller makes the result unique.
        /// </summary>
        string GenerateResourceKey(HtmlAttribute attr) {
            string firstWord = CodeRush.StrUtil.ExtractStartingWord(attr.Value.Trim());
            if (string.IsNullOrEmpty(firstWord)) firstWord = UI.ExtractToXamlResource.PrefixSymbol;

            return UI.ExtractToXamlResource.PrefixWord + firstWord;
        }
        /// <summary>
        /// Compares the given path with the Name of every file in the active solution; an empty
        /// path or no open solution gives false.
        /// </summary>
        bool FileContainsInSolution(string file) {
            if (string.IsNullOrEmpty(file)) return false;
            SolutionElement sol = CodeRush.Source.ActiveSolution;
            if (sol == null) return false;
            foreach (ISourceFile sf in sol.AllFiles) {
                if (sf.Name == file)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Proposes a new dictionary file in the folder of the attribute's file. Example: for
        /// Views\Main.xaml it tries Views\Words.xaml, then Words1.xaml, Words2.xaml and so on,
        /// skipping names that exist on disk or in the solution. It returns an empty string when
        /// the attribute or its file is missing.
        /// </summary>
        string GenerateNewFileName(HtmlAttribute attr) {
            if (attr == null) return string.Empty;
            SourceFile file = attr.FileNode;
            if (file == null) return string.Empty;
            string dir = Path.GetDirectoryName(file.Name);
            string res = Path.Combine(dir, "Words.xaml");
            int index = 0;
            while (File.Exists(res) || FileContainsInSolution(res)) {
                index += 1;
                res = Path.Combine(dir, String.Format("Words{0}.xaml", index));
            }
            return res;
        }
        #endregion
        /// <summary>
        /// Computes and caches the extraction target for an attribute. When the same attribute is
        /// checked again, the cached _Target is reused, so the key and the duplicate list are
        /// computed once per attribute. It returns false for a null attribute, an unresolved type
        /// or a type that is not convertible from text.
        /// </summary>
        bool GetExtractAvailability(HtmlAttribute attr) {
            if (attr == null) return false;
            #region COND: reuse target
            if (_Target != null && _Target.Attribute == attr) {
                return true;
            }
            #endregion
            // The old target is discarded before the checks below, so after a false result _Target
            // is an empty target without an attribute, and the next check of any attribute
            // recomputes everything.
            _Target = new ExtractToResourceTarget();
            ITypeElement attrType = XamlHelper.GetTypeForAttribute(attr);
            #region COND: null
            if (attrType == null) return false;
            #endregion
            if (!TypeConvertableToString(attrType)) return false;
            string res = GenerateResourceKey(attr);
            // The key is made unique against the attribute's own file here;
            // AddChangesInResourceFile makes it unique again against the resource file chosen
            // later.
            res = XamlHelper.GetUniqueXKey(res, attr.FileNode);
            _Target.Key = res;
            _Target.Attribute = attr;
            #region FIND all attributes of this type
            // Collects the value ranges of other attributes in the same file that have the
            // identical value and the same resolved type; these are the extra places the
            // replace-all variant rewrites and highlights.
            ElementEnumerable matches = new ElementEnumerable(attr.FileNode, LanguageElementType.HTMLAttribute, true);
            foreach (HtmlAttribute attrInMatches in matches) {
                // The comparison is exact, so values that differ only in case or in surrounding
                // spaces are not collected.
                if (attrInMatches.Value != attr.Value)
                    continue;
                if (attrInMatches == attr)
                    continue;
                if (attrType != XamlHelper.GetTypeForAttribute(attrInMatches))
                    continue;
                _Target.DoubleRanges.Add(attrInMatches.ValueRange);
            }
            #endregion
            return true;
        }
        /// <summary>
        /// First offers a new file from GenerateNewFileName, then one item for each dictionary file
        /// from XamlHelper.GetDictionaryFiles. Each item value is a full path, because the Apply
        /// handlers pass SelectedSubMenuItem.Name to ApplyExtract as the target file.
        /// </summary>
        void FillSubMenu(CheckContentAvailabilityEventArgs ea, HtmlAttribute attr) {
            string file = GenerateNewFileName(attr);
            string caption = UI.ExtractToXamlResource.CreateNewFile;
            string description = UI.ExtractToXamlResource.CreateNewFileDescription;
            ea.AddSubMenuItem(file, caption, description);
            SourceFile[] dics = XamlHelper.GetDictionaryFiles(attr.FileNode);
            if (dics != null && dics.Length > 0) {
                foreach (SourceFile dic in dics) {
                    string val = dic.Name;
                    caption = Path.GetFileName(dic.Name);
                    description = UI.ExtractToXamlResource.UseExistsFile;
                    ea.AddSubMenuItem(val, caption, description);
                }
            }
        }
        #region Apply
        /// <summary>
        /// Applies one extraction as a single multi-file compound action named after the provider's
        /// display name, then reparses and selects the new key in the rewritten attribute. The
        /// linked identifier group and the compound action are closed in finally, even when
        /// applying the changes throws.
        /// </summary>
        void ApplyExtract(ExtractToResourceTarget target, string file, bool replaceAll) {
            #region COND: target is null
            if (target == null) return;
            #endregion
            string caption = rpExtractToXamlResource.DisplayName;
            if (replaceAll) {
                caption = rpExtractAllToXamlResource.DisplayName;
            }
            ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(caption, true);
            IMultiLidContainerGroup lidGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                #region RECORD POSITION
                // The start of the whole attribute, bound to the active document so that it can
                // still locate the rewritten attribute after its value changes length.
                SourcePoint position = target.Attribute.Range.Start;
                position.BindToCode(CodeRush.Documents.ActiveTextDocument);
                #endregion
                #region APPLY CHANGES
                FileChangeCollection changes = GetExtractChanges(target, file, replaceAll);
                // Applies every change from GetExtractChanges: the resource file entry, the merged
                // dictionary tag and one or more rewritten values.
                CodeRush.File.ApplyChanges(changes, true, true);
                #endregion
                // Reparses so that GetNodeAt sees the new attribute text rather than the tree from
                // before the change.
                CodeRush.Source.ParseIfTextChanged();
                SourceFile activeSourceFile = CodeRush.Source.ActiveSourceFile;
                if (activeSourceFile != null) {
                    HtmlAttribute attrForSelect = activeSourceFile.GetNodeAt(position) as HtmlAttribute;
                    if (attrForSelect != null) {
                        // The range runs backwards from just before the end of the value and uses
                        // target.Key as updated by AddChangesInResourceFile. Example: with the
                        // value ending at offset 40 and a key of 8 characters, it spans offsets 39
                        // down to 31.
                        SourceRange selectRange =
                                   new SourceRange(attrForSelect.ValueRange.End.Line,
                                                   attrForSelect.ValueRange.End.Offset - 1, // include '"'
                                                   attrForSelect.ValueRange.End.Line,
                                                   attrForSelect.ValueRange.End.Offset - target.Key.Length - 1); // include '"'


                        CodeRush.Documents.ActiveTextDocument.SelectText(selectRange);
                    }
                }

                #region REMOVE BINDING
                // Releases the binding made at the start once the selection is done.
                position.RemoveAllBindings();
                #endregion
            } finally {
                if (lidGroup != null) { lidGroup.Close(); }
                if (compoundAction != null) { compoundAction.Close(); }
            }
        }
        #region Changes
        #region File
        /// <summary>
        /// Returns the solution file with the given path, creating it first when it is missing on
        /// disk: the empty file is created, added to the active project, and both steps are pushed
        /// onto the undo stack. It returns null for an empty path, for a new file with no active
        /// project, with no active solution, or when the path is not found among the solution
        /// files.
        /// </summary>
        SourceFile GetSourceFile(string file) {
            SourceFile res = null;
            #region COND: file is null
            if (string.IsNullOrEmpty(file)) return null;
            #endregion
            #region CREATE FILE
            if (!File.Exists(file)) {
                ProjectElement proj = CodeRush.Source.ActiveProject;
                #region COND: null
                if (proj == null) return null;
                #endregion
                // Close releases the stream that File.Create returns, leaving an empty file on
                // disk.
                File.Create(file).Close();
                CreatedFileUndoUnit newFileUnit = new CreatedFileUndoUnit(file, string.Empty);
                CodeRush.UndoStack.Add(newFileUnit);
                CodeRush.Solution.AddFileToProject(proj.Name, file);
                CodeRush.UndoStack.Add(new AddedProjectFileUndoUnit(proj.Name, file));
                // Project symbols are synced before the solution's file list is searched below.
                proj.SyncProjectSymbolsAfterWait();
            }
            #endregion
            #region
            SolutionElement sol = CodeRush.Source.ActiveSolution;
            #region COND: null
            if (sol == null) return null;
            #endregion
            foreach (SourceFile sf in sol.AllFiles) {
                if (sf.Name == file) {
                    res = sf;
                    break;
                }
            }
            #endregion
            return res;
        }
        #endregion
        #region TAGs
        /// <summary>
        /// Builds the resource entry: a tag named after the resolved attribute type, with the
        /// attribute's value as its text content and Uid and Key attributes set to LinkedKey. Names
        /// are qualified by XamlHelper.GetQualifiedName with the type prefix and the XAML-namespace
        /// prefix. It returns null when the target or its resolved type is missing.
        /// </summary>
        HtmlElement CreateResourceElement(ExtractToResourceTarget target, string qualifier, string sysQualifier) {
            #region COND: null
            if (target == null || target.AttributeResolvedType == null) return null;
            #endregion
            HtmlElement element = new HtmlElement();
            element.Name = XamlHelper.GetQualifiedName(target.AttributeResolvedType.Name, qualifier);
            element.HasCloseTag = true;
            element.AddAttribute(XamlHelper.GetQualifiedName("Uid", sysQualifier), target.LinkedKey);
            element.AddAttribute(XamlHelper.GetQualifiedName("Key", sysQualifier), target.LinkedKey);
            #region NODE: add text in html element
            HtmlText htmlText = new HtmlText();
            htmlText.Text = target.Attribute.Value;
            element.AddNode(htmlText);
            #endregion
            return element;
        }
        #endregion
        #region NameSpaces
        /// <summary>
        /// Builds the clr-namespace mapping for a type and returns the first segment of its full
        /// name as the qualifier. Example: MyApp.Controls.Widget in assembly MyApp gives
        /// clr-namespace:MyApp.Controls;assembly=MyApp with qualifier MyApp. The full name must
        /// contain a dot, because Remove receives the result of LastIndexOf('.').
        /// </summary>
        string GetNameSpaceLink(ITypeElement type, out string qualifier) {
            qualifier = string.Empty;
            #region COND: null
            if (type == null) return string.Empty;
            #endregion
            string fullName = type.FullName;
            string methodBodyToRun = fullName.Remove(fullName.LastIndexOf('.'));
            qualifier = fullName.Split(CHR_Dot)[0];
            // Split returns an empty first part only when the name starts with a dot; in that case
            // the full name is used as the prefix.
            if (string.IsNullOrEmpty(qualifier)) qualifier = fullName;
            string res = string.Format("clr-namespace:{0};assembly={1}", methodBodyToRun, type.AssemblyModel.Assembly.Name);
            return res;
        }
        #endregion
        #region ADD
        #region files
        /// <summary>
        /// Adds to changes the insertion of the new resource entry into the chosen file, plus any
        /// xmlns declarations it needs. A file without a root element gets a complete generated
        /// ResourceDictionary root at its start. Otherwise the entry goes at the end of the
        /// existing root's content. Any null argument, a file that cannot be found or created, or
        /// an unresolved type adds nothing.
        /// </summary>
        void AddChangesInResourceFile(ExtractToResourceTarget target, string file, FileChangeCollection changes) {
            #region COND: nulls
            #region target
            if (target == null) return;
            #endregion
            #region file
            if (string.IsNullOrEmpty(file)) return;
            #endregion
            #region changes
            if (changes == null) return;
            #endregion
            #endregion
            // May create the file and register it in the project; see GetSourceFile.
            SourceFile currentFile = GetSourceFile(file);
            #region COND: null
            if (currentFile == null) return;
            #endregion
            // Rewrites target.Key so it is unique within the resource file as well; the selection
            // in ApplyExtract reads this updated key, while the preview, built earlier, shows the
            // key from GetExtractAvailability.
            target.Key = XamlHelper.GetUniqueXKey(target.Key, currentFile);
            #region RECORD POSITION
            SourcePoint position = SourcePoint.Empty;

            #region COND: null
            if (target.AttributeResolvedType == null) return;
            #endregion

            string qualifier;
            string nameSpace = GetNameSpaceLink(target.AttributeResolvedType, out qualifier);
            // The namespace part of the type's full name, compared below with the namespaces
            // already mapped in the resource file.
            string nameSpaceToCheck = target.AttributeResolvedType.FullName.Remove(target.AttributeResolvedType.FullName.LastIndexOf('.'));
            #region PUT xml headers if need
            // If the namespace is already mapped before the end of the file's last node, the
            // qualifier is cleared, so the resource tag is written without a prefix and no xmlns
            // is added.
            if (currentFile.LastChild != null) {
                #region NODE: get all namespaces before attribute
                var aliases = NamespaceHelper.GetNameSpacesBeforePoint(currentFile, currentFile.LastChild.Range.End);
                #endregion
                foreach (string alias in aliases) {
                    if (alias == nameSpaceToCheck) {
                        qualifier = string.Empty;
                        break;
                    }
                }
            }
            #endregion
            // An existing xmlns prefix for the clr-namespace wins over the computed qualifier;
            // sysQualifier is the existing prefix for the XAML language namespace and is empty
            // when there is none.
            string foundQ = XamlHelper.GetXmlnsQualifier(currentFile, nameSpace);
            string systemNameSpace = "http://schemas.microsoft.com/winfx/2006/xaml";
            string sysQualifier = XamlHelper.GetXmlnsQualifier(currentFile, systemNameSpace);
            if (!string.IsNullOrEmpty(foundQ))
                qualifier = foundQ;
            #region NODE: root tag
            // An empty file, or one whose first node is not an element, takes the generated
            // branch; otherwise the first node is the root that receives the entry.
            HtmlElement root = currentFile.Nodes.Count > 0 ? currentFile.Nodes[0] as HtmlElement : null;
            #region MOCK: add xml tags
            // Builds a whole ResourceDictionary root with the presentation and x namespaces. The
            // type's prefix is dropped when either of those namespaces already covers its
            // namespace, and is declared on the root otherwise. Everything is inserted at the
            // start of the file.
            if (root == null) {
                sysQualifier = "x";
                root = new HtmlElement();
                root.Name = "ResourceDictionary";
                root.HasCloseTag = true;
                root.AddAttribute("xmlns", "http://schemas.microsoft.com/winfx/2006/xaml/presentation");
                root.AddAttribute("xmlns:x", "http://schemas.microsoft.com/winfx/2006/xaml");
                string presentNS = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";
                if (NamespaceHelper.XmlnsContains(presentNS, nameSpaceToCheck)
                    || NamespaceHelper.XmlnsContains(systemNameSpace, nameSpaceToCheck)) {
                    qualifier = string.Empty;
                }
                if (!string.IsNullOrEmpty(qualifier))
                    root.AddAttribute("xmlns:" + qualifier, nameSpace);
                position = new SourcePoint(1, 1);
                root.AddNode(CreateResourceElement(target, qualifier, sysQualifier));
            }
                #endregion
                #region not mock
            else {
                // For an existing file, missing xmlns declarations are queued on the root's start
                // tag, and the entry is inserted at the end of the root's inner range, after the
                // resources already there.
                AddNamespacesIfNeeded(file, changes, qualifier, nameSpace, foundQ, ref sysQualifier, root);
                position = root.InnerRange.End;
                root = CreateResourceElement(target, qualifier, sysQualifier);
            }
            #endregion
            #endregion
            // A single insertion at the chosen point: in the generated case the text is the whole
            // root with the entry inside it, otherwise only the entry.
            changes.Add(new FileChange(file, new SourceRange(position), CodeRush.Language.GenerateElement(root)));
                #endregion
        }
        /// <summary>
        /// Queues xmlns declarations directly after the root's tag name: one for the type's prefix
        /// when the file has no prefix for its clr-namespace and a prefix is still wanted, and one
        /// for x when the XAML namespace has no prefix. sysQualifier is passed by reference so that
        /// the caller's CreateResourceElement uses x in that case.
        /// </summary>
        void AddNamespacesIfNeeded(string file, FileChangeCollection changes, string qualifier, string nameSpace
                , string qFound, ref string sysQualifier, HtmlElement elementForPaste) {
            #region ADD external xml namespace
            if (string.IsNullOrEmpty(qFound) && !string.IsNullOrEmpty(qualifier)) {
                HtmlAttribute newAttribute = new HtmlAttribute();
                newAttribute.Name = "xmlns:" + qualifier;
                // The value carries its own quotation marks when it is handed to GenerateElement.
                newAttribute.Value = "\"" + nameSpace + "\"";
                #region RECORD POSITION
                changes.Add(new FileChange(file, new SourceRange(elementForPaste.NameRange.End), CodeRush.Language.GenerateElement(newAttribute)));
                #endregion
            }
            #endregion
            #region ADD xaml namespace
            if (string.IsNullOrEmpty(sysQualifier)) {
                sysQualifier = "x";
                HtmlAttribute newAttribute = new HtmlAttribute();
                newAttribute.Name = "xmlns:" + sysQualifier;
                newAttribute.Value = "\"http://schemas.microsoft.com/winfx/2006/xaml\"";
                #region RECORD POSITION
                changes.Add(new FileChange(file, new SourceRange(elementForPaste.NameRange.End), CodeRush.Language.GenerateElement(newAttribute)));
                #endregion
            }
            #endregion
        }
        /// <summary>
        /// Turns the resource file path into one relative to the folder of the attribute's file and
        /// adds a merged dictionary reference there. Example: with Views\Main.xaml and
        /// Views\Words.xaml, removing the folder's length leaves \Words.xaml, which the overload
        /// trims to Words.xaml. This relies on the resource file sitting in that folder or below
        /// it.
        /// </summary>
        void AddResourceDictionaryTag(ExtractToResourceTarget target, string file, FileChangeCollection changes) {
            #region COND: nulls
            #region target
            if (target == null) return;
            #endregion
            #region changes
            if (changes == null) return;
            #endregion
            #region file
            if (string.IsNullOrEmpty(file)) return;
            #endregion
            #endregion
            #region SHORT file name
            SourceFile currentFile = target.Attribute.FileNode;
            #region COND: null
            if (currentFile == null) return;
            #endregion
            string shortFile = file.Remove(0, Path.GetDirectoryName(currentFile.Name).Length);
            #endregion
            AddResourceDictionaryTag(shortFile, currentFile, changes);
        }
        /// <summary>
        /// Adds a self-closing ResourceDictionary tag whose Source is the short path, unless some
        /// ResourceDictionary in the file already has exactly that Source. The tag goes at the
        /// start of the inner range of the existing MergedDictionaries element, or of the ancestor
        /// that GenerateDictionaryTag picks when wrappers are needed.
        /// </summary>
        void AddResourceDictionaryTag(string shortFile, SourceFile currentFile, FileChangeCollection changes) {
            #region COND: nulls
            #region changes
            if (changes == null) return;
            #endregion
            #region file name
            if (string.IsNullOrEmpty(shortFile)) return;
            #endregion
            #region file
            if (currentFile == null) return;
            #endregion
            #endregion
            // Only one leading backslash is removed; the rest of the path stays as it is.
            if (shortFile.StartsWith(@"\"))
                shortFile = shortFile.Remove(0, 1);
            HtmlElement childElement = new HtmlElement();
            childElement.Name = "ResourceDictionary";
            childElement.HasCloseTag = false;
            childElement.IsEmptyTag = true;
            childElement.AddAttribute("Source", shortFile);
            #region CHECK resource dictionary in document
            ElementEnumerable elements = new ElementEnumerable(currentFile, LanguageElementType.HTMLElement, true);
            foreach (HtmlElement element in elements) {
                if (element.Name == "ResourceDictionary") {
                    HtmlAttribute attr = element.Attributes["Source"];
                    #region COND: attribute exists and has our file name
                    // Only an exact string match counts as already present.
                    if (attr != null && attr.Value == shortFile) {
                        #region FLAG: already in xaml
                        return;
                        #endregion
                    }
                    #endregion
                }
            }
            #endregion
            // When no MergedDictionaries element is found, GenerateDictionaryTag wraps the new tag
            // in as many containers as are missing and reports the element they go into.
            HtmlElement rootElement = currentFile.FindChildByName("ResourceDictionary.MergedDictionaries") as HtmlElement;
            if (rootElement == null) {
                childElement = GenerateDictionaryTag(currentFile, childElement, out rootElement);
            }
            #region COND: null
            // Nothing is added when no insertion point could be found.
            if (rootElement == null) return;
            #endregion
            #region COND: null 2
            if (childElement == null) return;
            #endregion
            string data = CodeRush.Language.GenerateElement(childElement);
            // Removes a final line terminator from the generated text before it is inserted.
            data = CodeRush.StrUtil.RemoveLastLineTerminator(data);
            changes.Add(new FileChange(currentFile.Name, new SourceRange(rootElement.InnerRange.Start), data));
        }
        #region GenerateTags
        /// <summary>
        /// Wraps one child in a named element with an explicit close tag.
        /// </summary>
        HtmlElement GenerateClosedTag(string name, HtmlElement child) {
            HtmlElement element = new HtmlElement();
            element.Name = name;
            element.HasCloseTag = true;
            element.AddNode(child);
            return element;
        }
        /// <summary>
        /// Builds the missing wrappers from the inside out, returns the outermost one and sets root
        /// to the existing element it goes into. Example: a file whose first child is Window, with
        /// Window.Resources but no ResourceDictionary, yields a ResourceDictionary holding
        /// MergedDictionaries holding the tag, with root set to Window.Resources. The file must
        /// have a first child.
        /// </summary>
        HtmlElement GenerateDictionaryTag(SourceFile currentFile, HtmlElement child, out HtmlElement root) {
            HtmlElement secondChild = GenerateClosedTag("ResourceDictionary.MergedDictionaries", child);
            root = currentFile.FindChildByName("ResourceDictionary") as HtmlElement;
            if (root != null) {
                return secondChild;
            }
            HtmlElement thirdChild = GenerateClosedTag("ResourceDictionary", secondChild);
            // The Resources property element is named from the first child of the file; for a
            // Window root it is Window.Resources.
            root = currentFile.FindChildByName(currentFile.FirstChild.Name + ".Resources") as HtmlElement;
            if (root != null)
                return thirdChild;

            // With no Resources element at all, a Resources wrapper is added and the root element
            // itself becomes the insertion target.
            HtmlElement forthChild = GenerateClosedTag(currentFile.FirstChild.Name + ".Resources", thirdChild);
            root = currentFile.FirstChild as HtmlElement;
            return forthChild;
        }
        #endregion
        #endregion
        /// <summary>
        /// Collects every edit of one extraction: the resource entry in the chosen file, the merged
        /// dictionary reference in the attribute's file, and the attribute's value replaced by
        /// StaticLinkedKey. With replaceAll, each duplicate range from GetExtractAvailability is
        /// replaced as well. A null target gives an empty collection.
        /// </summary>
        FileChangeCollection GetExtractChanges(ExtractToResourceTarget target, string file, bool replaceAll) {
            FileChangeCollection changes = new FileChangeCollection();
            #region COND: null
            if (target == null) return changes;
            #endregion
            // Runs first because it may rewrite target.Key before the attribute changes below read
            // StaticLinkedKey.
            AddChangesInResourceFile(target, file, changes);
            AddResourceDictionaryTag(target, file, changes);
            #region CHANGE target
            string fullFile = target.Attribute.FileNode.Name;
            // Uses the value range recorded during the availability check, which matches the text
            // only while the file is unchanged since then.
            changes.Add(new FileChange(fullFile, target.Attribute.ValueRange, target.StaticLinkedKey));
            #endregion
            #region COND: if !replaceAll
            if (!replaceAll)
                return changes;
            #endregion
            // The duplicate ranges all lie in the same file as the attribute, so they share
            // fullFile.
            foreach (SourceRange range in target.DoubleRanges) {
                changes.Add(new FileChange(fullFile, range, target.StaticLinkedKey));
            }
            return changes;
        }
        #endregion
        #region Preview
        /// <summary>
        /// Highlights the affected values and shows the replacement markup at the start of the
        /// attribute's value. Example: key Brush1 is previewed as {StaticResource Brush1}. The key
        /// shown is the one from GetExtractAvailability, before AddChangesInResourceFile makes it
        /// unique in the chosen file.
        /// </summary>
        void PrepareExtractPreview(PrepareContentPreviewEventArgs ea, ExtractToResourceTarget target, bool replaceAll) {
            #region COND: target is null
            if (target == null) return;
            #endregion
            DrawPreview(ea, target, replaceAll);
            string key = STR_StaticResource + target.Key + "}";
            ea.AddCodePreview(target.Attribute.ValueRange.Start, key);
        }
        #endregion
        #endregion
        #region ReplaceWithRef
        #region GetResrouces
        /// <summary>
        /// Scans the text nodes of one dictionary file for content equal to the value whose parent
        /// tag resolves to the attribute's type and has a key; each match becomes a target holding
        /// the key and the file path. A null file or type gives an empty list.
        /// </summary>
        List<ReplaceWithResourceTarget> GetAlreadyUsedKeys(SourceFile file, ITypeElement attrType, string value) {
            List<ReplaceWithResourceTarget> result = new List<ReplaceWithResourceTarget>();
            #region COND: not valid fields
            if (file == null)
                return result;
            if (attrType == null)
                return result;
            #endregion
            ElementEnumerable elements = new ElementEnumerable(file, LanguageElementType.HTMLText, true);
            foreach (HtmlText text in elements) {
                // Exact match: the resource's text must equal the attribute value character for
                // character.
                if (text.Text != value) continue;
                HtmlElement elem = text.Parent as HtmlElement;
                #region COND: not element
                if (elem == null) continue;
                #endregion
                ITypeElement textType = XamlHelper.GetTypeForTag(elem);
                #region COND: type is different
                // The type elements are interfaces and are compared by reference, as in
                // GetExtractAvailability.
                if (attrType != textType) continue;
                #endregion
                string key = XamlHelper.GetElementKey(elem);
                if (string.IsNullOrEmpty(key)) continue;
                result.Add(new ReplaceWithResourceTarget(key, file.Name));
            }
            return result;
        }
        /// <summary>
        /// Gathers candidate keys across every dictionary file from XamlHelper.GetDictionaryFiles.
        /// It returns null when the attribute is null, no dictionaries exist or the type cannot be
        /// resolved, and an empty list when nothing matches; the availability check treats both as
        /// unavailable.
        /// </summary>
        List<ReplaceWithResourceTarget> GetAlreadyUsedKeys(HtmlAttribute attr) {
            #region COND: invalid args
            if (attr == null)
                return null;
            #endregion
            SourceFile[] dicFiles = XamlHelper.GetDictionaryFiles(attr.FileNode);
            #region COND: null
            if (dicFiles == null || dicFiles.Length == 0) return null;
            #endregion
            ITypeElement attrType = XamlHelper.GetTypeForAttribute(attr);
            #region COND: null
            if (attrType == null) return null;
            #endregion
            List<ReplaceWithResourceTarget> result = new List<ReplaceWithResourceTarget>();
            foreach (SourceFile file in dicFiles) {
                // Candidates from all files are concatenated in dictionary order, and duplicates
                // across files are kept.
                result.AddRange(GetAlreadyUsedKeys(file, attrType, attr.Value));
            }
            return result;
        }
        #endregion
        #region Apply
        /// <summary>
        /// Applies a replacement, then reparses and selects the key inside the new {StaticResource
        /// ...} text. Example: a value starting at offset 10 with key Brush1 selects offsets 26 to
        /// 32, since the prefix is 16 characters long.
        /// </summary>
        void ApplyReplace(HtmlAttribute attr, ReplaceWithResourceTarget target) {
            #region COND: nulls
            #region attr
            if (attr == null) return;
            #endregion
            #region target
            if (target == null) return;
            #endregion
            #endregion
            #region RECORD POSITION
            SourcePoint position = attr.ValueRange.Start;
            position.BindToCode(CodeRush.Documents.ActiveTextDocument);
            #endregion
            #region APPLY CHANGES
            FileChangeCollection changes = GetReplaceChanges(attr, target);
            #region COND: null
            // GetReplaceChanges returns null when the resource file is not in the active project;
            // then nothing is applied, but the selection below is still made.
            if (changes != null)
                XamlHelper.ApplyChanges(changes, rpReplaceWithXamlResource.DisplayName);
            #endregion
            #endregion
            #region SELECT TEXT
            SourceRange selection = new SourceRange(position.Line,
                                                    position.Offset + STR_StaticResource.Length,
                                                    position.Line,
                                                    position.Offset + STR_StaticResource.Length + target.Key.Length);
            #region REMOVE BINDING
            position.RemoveAllBindings();
            #endregion
            CodeRush.Source.ParseIfTextChanged();
            CodeRush.Documents.ActiveTextDocument.SelectText(selection);
            #endregion

        }
        /// <summary>
        /// Builds the edits for a replacement: the attribute value becomes StaticLinkedKey, and a
        /// merged dictionary reference to the resource file is added. In the resource file,
        /// attributes whose value equals the old key are set to LinkedKey. In the attribute's file,
        /// references whose value equals StaticKey get their key part rewritten to LinkedKey.
        /// </summary>
        FileChangeCollection GetReplaceChanges(HtmlAttribute attr, ReplaceWithResourceTarget target) {
            #region COND: nulls
            #region attr
            if (attr == null) return null;
            #endregion
            #region target
            if (target == null) return null;
            #endregion
            #endregion
            FileChangeCollection changes = new FileChangeCollection();
            #region COND: add changes
            changes.Add(new FileChange(attr.FileNode.Name, attr.ValueRange, target.StaticLinkedKey));
            AddResourceDictionaryTag(target.ShortFile, attr.FileNode, changes);
            #endregion
            SourceFile sourceFile = null;
            #region FIND sorce file
            // Only files of the active project are searched, by full path, whereas GetSourceFile
            // searches the whole solution.
            foreach (SourceFile file in CodeRush.Source.ActiveProject.AllFiles) {
                if (file.Name != target.File) continue;
                sourceFile = file;
                break;
            }
            #endregion
            #region COND: null
            if (sourceFile == null) return null;
            #endregion
            #region FIND attribute with old key(linked)
            foreach (HtmlAttribute anyAttr in new ElementEnumerable(sourceFile, LanguageElementType.HTMLAttribute, true)) {
                if (anyAttr.Value != target.Key) continue;
                // Renames every attribute in the resource file whose value is exactly the old key,
                // such as the x:Key and x:Uid written by CreateResourceElement.
                changes.Add(new FileChange(sourceFile.Name, anyAttr.ValueRange, target.LinkedKey));
            }
            #endregion
            #region REPLACE old static key
            foreach (HtmlAttribute anyAttr in new ElementEnumerable(attr.FileNode, LanguageElementType.HTMLAttribute, true)) {
                if (anyAttr.Value != target.StaticKey) continue;
                // The range covers only the key inside the reference. Example: if StaticKey is
                // {StaticResource k1}, 19 characters long, and the value starts at offset 10, the
                // range is offsets 26 to 28, the two characters of k1.
                SourceRange range = new SourceRange(anyAttr.ValueRange.Start.Line,
                                                    anyAttr.ValueRange.Start.Offset + STR_StaticResource.Length,
                                                    anyAttr.ValueRange.Start.Line,
                                                    anyAttr.ValueRange.Start.Offset + target.StaticKey.Length - 1);
                changes.Add(new FileChange(attr.FileNode.Name, range, target.LinkedKey));
            }
            #endregion
            return changes;
        }
        #endregion
        #region Preview
        /// <summary>
        /// Strikes through the current value and shows the chosen target's StaticKey in its place.
        /// </summary>
        void PrepareReplacePreview(PrepareContentPreviewEventArgs ea, HtmlAttribute attr, ReplaceWithResourceTarget target) {
            #region COND: nulls
            #region attr
            if (attr == null) return;
            #endregion
            #region target
            if (target == null) return;
            #endregion
            #endregion
            SourceRange range = attr.ValueRange;
            ea.AddStrikethrough(range);
            ea.AddCodePreview(range.Start, target.StaticKey);
        }
        #endregion
        #endregion
        #endregion
        #endregion
        #endregion

        #region EventHandlers
        /// <summary>
        /// Shared by all three providers, which are offered only for the XAML language.
        /// </summary>
        private void rpExtractToXaml_LanguageSupported(LanguageSupportedEventArgs ea) {
            ea.Handled = (ea.LanguageID == "XAML");
        }
        #region Preview
        /// <summary>
        /// Adds brush-stroke highlights on the attribute's value, plus every duplicate range when
        /// replaceAll is set.
        /// </summary>
        void DrawPreview(PrepareContentPreviewEventArgs ea, ExtractToResourceTarget target, bool replaceAll) {
            #region COND: target is null
            if (target == null) return;
            #endregion
            if (replaceAll) {
                foreach (SourceRange range in target.DoubleRanges) {
                    ea.AddBrushStrokeHighlighter(range, RefactorColors.MoveCode);
                }
            }
            ea.AddBrushStrokeHighlighter(target.Attribute.ValueRange, RefactorColors.MoveCode);
        }
        #endregion
        #region ExtractToResource
        #region Simple
        /// <summary>
        /// Builds or reuses _Target and, when extraction is possible, lists the possible target
        /// files as submenu items; the chosen item's name reaches Apply.
        /// </summary>
        private void rpExtractToXamlResource_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            ea.Available = GetExtractAvailability(attr);
            if (!ea.Available)
                return;
            FillSubMenu(ea, attr);
        }
        private void rpExtractToXamlResource_Apply(object sender, ApplyContentEventArgs ea) {
            // Uses the _Target from the last availability check and the chosen submenu item's name
            // as the resource file path.
            ApplyExtract(_Target, ea.SelectedSubMenuItem.Name, false);
        }
        private void rpExtractToXamlResource_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            #region COND: not selection item
            // No preview is drawn until a target file is chosen in the submenu.
            if (ea.SelectedSubMenuItem == null)
                return;
            #endregion
            PrepareExtractPreview(ea, _Target, false);
        }
        #endregion
        #region ExtractAll
        /// <summary>
        /// Runs the same checks as the single extraction, then also requires
        /// _Target.IsReplaceAllAvailable before it is offered.
        /// </summary>
        private void rpExtractAllToXamlResource_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            bool res = GetExtractAvailability(attr);
            ea.Available = res && _Target != null && _Target.IsReplaceAllAvailable;
            if (!ea.Available)
                return;
            FillSubMenu(ea, attr);

        }
        private void rpExtractAllToXamlResource_Apply(object sender, ApplyContentEventArgs ea) {
            ApplyExtract(_Target, ea.SelectedSubMenuItem.Name, true);
        }
        private void rpExtractAllToXamlResource_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            #region COND: not selection item
            if (ea.SelectedSubMenuItem == null)
                return;
            #endregion
            PrepareExtractPreview(ea, _Target, true);
        }
        #endregion
        #endregion
        #region ReplaceWithResource
        /// <summary>
        /// Offered only when at least one dictionary already holds an equal value of the same type;
        /// each candidate becomes a submenu item whose name is the target's SubMenuIndex and whose
        /// caption shows the key and the short file name.
        /// </summary>
        private void rpReplaceWithXamlResource_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            List<ReplaceWithResourceTarget> targets = GetAlreadyUsedKeys(attr);
            ea.Available = (targets != null) && (targets.Count > 0);
            #region COND: not available
            if (!ea.Available) return;
            #endregion
            foreach (ReplaceWithResourceTarget target in targets) {
                ea.AddSubMenuItem(target.SubMenuIndex, string.Format(UI.ReplaceWithXamlResource.UseKeyFrom, target.Key, target.ShortFile));
            }
        }
        private void rpReplaceWithXamlResource_Apply(object sender, ApplyContentEventArgs ea) {
            // The attribute is resolved again from the current element and selection rather than
            // cached, and the target is rebuilt from the submenu item's name with ParseFromIndex.
            HtmlAttribute attr = GetValidHtmlAttribute(ea.Element, ea.Selection);
            ReplaceWithResourceTarget target = ReplaceWithResourceTarget.ParseFromIndex(ea.SelectedSubMenuItem.Name);
            ApplyReplace(attr, target);
        }
        private void rpReplaceWithXamlResource_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            #region COND: not selection item
            if (ea.SelectedSubMenuItem == null)
                return;
            #endregion
            // Resolves the attribute and the target afresh for each preview, in the same way as
            // Apply.
            PrepareReplacePreview(ea, GetValidHtmlAttribute(ea.Element, ea.Selection), ReplaceWithResourceTarget.ParseFromIndex(ea.SelectedSubMenuItem.Name));
        }
        #endregion
        #endregion
    }
}
