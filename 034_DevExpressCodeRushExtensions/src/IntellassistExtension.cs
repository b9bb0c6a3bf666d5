/*
 * Lets a plug-in supply Intellassist completion suggestions through the GetSuggestions event and
 * learn through SuggestionAccepted when one is picked. OnGetSuggestions raises the event and,
 * while it runs, publishes the raising extension in the static ActiveExtension field. Two nested
 * option objects describe where the extension applies. ExtensionUsability answers, through
 * ContextSatisfied, whether a caret context qualifies. CharCountActivationOverrides holds
 * per-context minimum character counts, which LoadActivationSettings refreshes from stored options
 * once initialization ends.
 */
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	public class IntellassistExtension : ExtensionBase
	{
		private System.ComponentModel.Container components;
		/// <summary>
		/// Adding the instance to the container ties its lifetime to that container, which disposes
		/// it when the container itself is disposed.
		/// </summary>
		public IntellassistExtension(System.ComponentModel.IContainer container)
		{
			container.Add(this);
			InitializeComponent();
		}
		public IntellassistExtension()
		{
			InitializeComponent();
		}
		/// <summary>
		/// Disposes the private components container only on an explicit dispose, not during
		/// finalization, and then lets the base release its own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
		}
		/// <summary>
		/// Stored activation settings are read only after base initialization finishes, so any
		/// override values already set act as the fallbacks that ReadInt32 returns when storage
		/// holds no entry for this extension.
		/// </summary>
		protected override void EndInit()
		{
			base.EndInit();
			LoadActivationSettings();
		}
		protected override string ExtensionCategory
		{
			get { return "Intellassist"; }
		}
		/// <summary>
		/// Shared by every instance, it points at the extension whose GetSuggestions handlers are
		/// currently running and is null otherwise.
		/// </summary>
		internal static IntellassistExtension ActiveExtension;
		/// <summary>
		/// With no handlers attached, the method returns without touching ActiveExtension.
		/// Otherwise the finally block clears ActiveExtension even when a handler throws, so it
		/// does not keep pointing at this extension after the call.
		/// </summary>
		public virtual void OnGetSuggestions(GetIntellassistSuggestionsEventArgs e)
		{
			if (GetSuggestions == null)
				return;
			ActiveExtension = this;
			try
			{
				GetSuggestions(e);
			}
			finally
			{
				ActiveExtension = null;
			}
		}
		public virtual void OnSuggestionAccepted(SuggestionAcceptedEventArgs e)
		{
			// Raises SuggestionAccepted with the arguments unchanged when at least one handler is
			// attached, and does nothing otherwise.
			if (SuggestionAccepted != null)
				SuggestionAccepted(e);
		}
		/// <summary>
		/// Occurs when a suggestion provided by this Intellassist extension is accepted by the user.
		/// </summary>
		[Description("Occurs when a suggestion provided by this Intellassist extension is accepted by the user.")]
		public event SuggestionAcceptedEventHandler SuggestionAccepted;
		/// <summary>
		/// Occurs when Intellassist is triggered. Handle this event to provide a list of your custom suggestions.
		/// </summary>
		[Description("Occurs when Intellassist is triggered. Handle this event to provide a list of your custom suggestions.")]
		public event GetIntellassistSuggestionsEventHandler GetSuggestions;
		private ExtensionUsability _Usable = new ExtensionUsability();
		/// <summary>
		/// Content serialization makes the designer write out the nested flags of this read-only
		/// property instead of assigning a new object, and the expandable converter lets the flags
		/// be edited inside the property grid.
		/// </summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ExtensionUsability Useable { get { return _Usable; } }
		private CharCountActivationOverrides _ActivationOverrides = new CharCountActivationOverrides();
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public CharCountActivationOverrides ActivationOverrides { get { return _ActivationOverrides; } }
		/// <summary>
		/// Values are keyed by ExtensionName. For each of the three counts the current value is
		/// passed as the default, so a missing entry leaves it unchanged: if InCode is 3 and
		/// nothing is stored, it stays 3.
		/// </summary>
		public void LoadActivationSettings()
		{
			using (DecoupledStorage store = DevExpress.CodeRush.Core.CodeRush.Options.GetStorage("Editor\\Auto Complete\\Intellassist", "Activation"))
			{
				_ActivationOverrides.InCode = store.ReadInt32(ExtensionName, "InCode", _ActivationOverrides.InCode);
				_ActivationOverrides.InStrings = store.ReadInt32(ExtensionName, "InStrings", _ActivationOverrides.InStrings);
				_ActivationOverrides.InComments = store.ReadInt32(ExtensionName, "InComments", _ActivationOverrides.InComments);
			}
		}

		/// <summary>
		/// Flags describing where the extension may be offered. All of them start false, so a fresh
		/// instance satisfies no context until a flag is set.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class ExtensionUsability
		{
			private bool _InComments = false;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("If true, this Intellassist extension is appropriate for use in comments.")]
			public bool InComments
			{
				get { return _InComments; }
				set
				{
					if (_InComments == value)
						return;

					_InComments = value;
				}
			}
			private bool _InStrings = false;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("If true, this Intellassist extension is appropriate for use in strings.")]
			public bool InStrings
			{
				get { return _InStrings; }
				set
				{
					if (_InStrings == value)
						return;
					_InStrings = value;
				}
			}
			private bool _InMethods = false;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("If true, this Intellassist extension is appropriate for use in methods and properties.")]
			public bool InMethods
			{
				get { return _InMethods; }
				set
				{
					if (_InMethods == value)
						return;
					_InMethods = value;
				}
			}
			private bool _InClasses = false;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("If true, this Intellassist extension is appropriate for use inside a classes, structs, or interfaces.")]
			public bool InClasses
			{
				get { return _InClasses; }
				set
				{
					if (_InClasses == value)
						return;
					_InClasses = value;
				}
			}
			private bool _Anywhere = false;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("If true, this Intellassist extension is appropriate for use anywhere (not explicitely prohibited by other \"UseIn...\" properties) in the source file.")]
			public bool Anywhere
			{
				get { return _Anywhere; }
				set
				{
					if (_Anywhere == value)
						return;
					_Anywhere = value;
				}
			}
			/// <summary>
			/// Anywhere wins outright; otherwise a context passes if any set flag matches it. With
			/// only InStrings set, a caret inside a string returns true, while one inside a comment
			/// returns false.
			/// </summary>
			public bool ContextSatisfied(CaretContext context)
			{
				if(_Anywhere)
					return true;
				if(_InComments && context.InComment)
					return true;
				if(_InStrings && context.InString)
					return true;
				if(_InMethods && context.InMethod)
					return true;
				if(_InClasses && context.InClass)
					return true;

				return false;
			}
		}
		/// <summary>
		/// Per-context minimum character counts. 0 leaves the global Intellassist setting in force,
		/// while a positive value replaces it. LoadActivationSettings reads any stored user value
		/// over these.
		/// </summary>
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public class CharCountActivationOverrides
		{
			private int _InComments = 0;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("Set to a number greater than zero to override the Intellassist minimum character count settings for activation in comments. This is a default override -- customers can specify a value that overrides this.")]
			public int InComments
			{
				get { return _InComments; }
				set
				{
					if (_InComments == value)
						return;

					_InComments = value;
				}
			}
			private int _InStrings = 0;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("Set to a number greater than zero to override the Intellassist minimum character count settings for activation in strings. This is a default override -- customers can specify a value that overrides this.")]
			public int InStrings
			{
				get { return _InStrings; }
				set
				{
					if (_InStrings == value)
						return;
					_InStrings = value;
				}
			}
			private int _InCode = 0;
			[Category("Intellassist")]
			[DefaultValue(false)]
			[Description("Set to a number greater than zero to override the Intellassist minimum character count settings for activation in source code (not in comments or strings). This is a default override -- customers can specify a value that overrides this.")]
			public int InCode
			{
				get { return _InCode; }
				set
				{
					if (_InCode == value)
						return;
					_InCode = value;
				}
			}
		}
	}
}
