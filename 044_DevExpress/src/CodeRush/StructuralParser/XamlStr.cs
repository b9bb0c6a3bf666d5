/*
 * String and character constants for reading XAML: namespace and URI fragments, the XAML language
 * namespaces, and full names of WPF types and of members written as type name, separator and
 * member name, plus resource and file names. The EditorBrowsable attribute hides the class from
 * IntelliSense, and the internal constants are visible only inside this assembly.
 */
namespace DevExpress.CodeRush.StructuralParser {
	using System.ComponentModel;

	[EditorBrowsable(EditorBrowsableState.Never)]
	public static class XamlStr {
		/// <summary>
		/// Separates a type from its member in the full names below; for example, STR_Binding + '.'
		/// + "Path" gives STR_BindingPath.
		/// </summary>
		public const char CHAR_NameSeparator = '.';
		/// <summary>
		/// Separates a namespace prefix from a local name, as in x:Key, where STR_Key is the part
		/// after the colon.
		/// </summary>
		public const char CHAR_AliasSeparator = ':';
		public const string STR_xmlns = "xmlns";
		/// <summary>
		/// With STR_assembly these make a CLR namespace mapping such as
		/// clr-namespace:My.Ns;assembly=MyLib; the assembly part begins with its semicolon, so
		/// joining namespace and assembly needs no extra separator.
		/// </summary>
		internal const string STR_clrNamespace = "clr-namespace:";
		internal const string STR_assembly = ";assembly=";
		/// <summary>
		/// The using: form maps a CLR namespace without naming an assembly.
		/// </summary>
		internal const string STR_using = "using:";
		/// <summary>
		/// Pack URI authorities for the application and for its site of origin; a component path
		/// follows as /AssemblyName;component/Path, with STR_UriDelimiter and STR_UriComponent
		/// supplying the semicolon and the word component.
		/// </summary>
		internal const string STR_UriPackApplication = "pack://application:,,,";
		internal const string STR_UriPackSiteOfOrigin = "pack://siteoforigin:,,,";
		internal const string STR_UriComponent = "component";
		/// <summary>
		/// A char, unlike the strings of the other STR_ members, so it can be passed straight to
		/// String.Split.
		/// </summary>
		internal const char STR_UriDelimiter = ';';
		public const string STR_Class = "Class";
		public const string STR_Subclass = "Subclass";
		/// <summary>
		/// The 2006 and 2009 XAML language namespaces; either can be bound to the x prefix, so a
		/// check for x: attributes has to accept both.
		/// </summary>
		public const string STR_nsXaml_2006 = "http://schemas.microsoft.com/winfx/2006/xaml";
		public const string STR_nsXaml_2009 = "http://schemas.microsoft.com/winfx/2009/xaml";
		public const string STR_InitializeComponent = "InitializeComponent";
		public const string STR_ProvideValue = "ProvideValue";
		public const string STR_SystemString = "System.String";
		public const string STR_SystemObject = "System.Object";
		public const string STR_UIElement = "System.Windows.UIElement";
		public const string STR_MarkupExtension = "System.Windows.Markup.MarkupExtension";
		public const string STR_xType = "System.Windows.Markup.TypeExtension";
		public const string STR_DependencyProperty = "System.Windows.DependencyProperty";
		public const string STR_DependencyPropertyKey = "System.Windows.DependencyPropertyKey";
		public const string STR_PropertyPath = "System.Windows.PropertyPath";
		public const string STR_RoutedEvent = "System.Windows.RoutedEvent";
		public const string STR_Binding = "System.Windows.Data.Binding";
		public const string STR_BindingElementName = "System.Windows.Data.Binding.ElementName";
		public const string STR_BindingRelativeSource = "System.Windows.Data.Binding.RelativeSource";
		public const string STR_BindingSource = "System.Windows.Data.Binding.Source";
		public const string STR_BindingPath = "System.Windows.Data.Binding.Path";
		public const string STR_Setter = "System.Windows.Setter";
		public const string STR_SetterTargetName = "System.Windows.Setter.TargetName";
		public const string STR_SetterProperty = "System.Windows.Setter.Property";
		public const string STR_SetterValue = "System.Windows.Setter.Value";
		public const string STR_Trigger = "System.Windows.Trigger";
		public const string STR_TriggerSourceName = "System.Windows.Trigger.SourceName";
		public const string STR_TriggerProperty = "System.Windows.Trigger.Property";
		public const string STR_TriggerValue = "System.Windows.Trigger.Value";
		public const string STR_EventTrigger = "System.Windows.EventTrigger";
		public const string STR_EventTriggerSourceName = "System.Windows.EventTrigger.SourceName";
		public const string STR_EventTriggerRoutedEvent = "System.Windows.EventTrigger.RoutedEvent";
		public const string STR_EventSetter = "System.Windows.EventSetter";
		public const string STR_EventSetterEvent = "System.Windows.EventSetter.Event";
		public const string STR_EventSetterHandler = "System.Windows.EventSetter.Handler";
		public const string STR_ControlTemplate = "System.Windows.Controls.ControlTemplate";
		public const string STR_ControlTemplateTargetType = "System.Windows.Controls.ControlTemplate.TargetType";
		public const string STR_DataTemplate = "System.Windows.DataTemplate";
		public const string STR_DataTemplateDataType = "System.Windows.DataTemplate.DataType";
		public const string STR_Style = "System.Windows.Style";
		public const string STR_StyleTargetType = "System.Windows.Style.TargetType";
		public const string STR_TemplateBinding = "System.Windows.TemplateBindingExtension";
		public const string STR_TemplateBindingProperty = "System.Windows.TemplateBindingExtension.Property";
		public const string STR_RelativeSource = "System.Windows.Data.RelativeSource";
		public const string STR_StaticResourceExtension = "System.Windows.StaticResourceExtension";
		public const string STR_StaticResourceExtensionResourceKey = "System.Windows.StaticResourceExtension.ResourceKey";
		public const string STR_DynamicResourceExtension = "System.Windows.DynamicResourceExtension";
		public const string STR_DynamicResourceExtensionResourceKey = "System.Windows.DynamicResourceExtension.ResourceKey";
		public const string STR_xStatic = "System.Windows.Markup.StaticExtension";
		public const string STR_xStaticMember = "System.Windows.Markup.StaticExtension.Member";
		public const string STR_xReference = "System.Windows.Markup.Reference";
		public const string STR_xReferenceName = "System.Windows.Markup.Reference.Name";
		public const string STR_Key = "Key";
		public const string STR_Application = "Application";
		public const string STR_Extension = "Extension";
		/// <summary>
		/// With its leading dot this matches the end of a property element name such as
		/// Window.Resources, while STR_Resources matches the bare member name.
		/// </summary>
		public const string STR_dotResources = ".Resources";
		public const string STR_Resources = "Resources";
		public const string STR_Children = "Children";
		public const string STR_ResourceDictionary = "ResourceDictionary";
		public const string STR_SystemWindowsResourceDictionary = "System.Windows.ResourceDictionary";
		public const string STR_MergedDictionaries = "MergedDictionaries";
		/// <summary>
		/// A relative path with a Windows backslash, so it matches a file path but not the
		/// forward-slash path inside a pack URI.
		/// </summary>
		public const string STR_ThemesGenericXaml = "Themes\\Generic.xaml";
	}
}
