/*
 * Holds a hint's designer-editable settings: text, color, options path, feature name, display
 * limit and the per-session reset flag. It also exposes two events that callers handle. ID
 * defaults to Text, so hints are identified by their text unless a subclass overrides it.
 * CanDisableFeature and CanProvideFeatureAssistance report only whether handlers are attached.
 * OnDisableFeature raises DisableFeature, passing the current Feature and Text.
 */
using System.ComponentModel;
using System.Drawing;
namespace DevExpress.CodeRush.Core
{
	[ToolboxItem(false)]
	public class HintBase : Component
	{
		private string _Text;
		private string _OptionsPath;
		private int _DisplayLimit;
		private string _Feature;
		private bool _ResetDisplayCountOnStartup;
		private Color _Color = Color.DarkGray;
		[Browsable(false)]
		public virtual string ID
		{
			get { return Text; }
		}
		[
			Description("The text displayed in the hint. Keep this text very short."),
			Editor(typeof(DevExpress.CodeRush.Core.Design.TextEditor), typeof(System.Drawing.Design.UITypeEditor))
		]
		public string Text
		{
			get { return _Text; }
			set { _Text = value; }
		}
		[Description("The color of the hint.")]
		public System.Drawing.Color Color
		{
			get { return _Color; }
			set { _Color = value; }
		}
		[
			Description("A path to the options page where users can configure settings related to the action that triggered this hint.")
		]
		public string OptionsPath
		{
			get { return _OptionsPath; }
			set { _OptionsPath = value; }
		}
		[
			Description("The name of the feature this hint is associated with. This name is displayed on the ActionHints options page where users can enable or disable hints for individual features.")
		]
		public string Feature
		{
			get { return _Feature; }
			set { _Feature = value; }
		}
		[
			Description("The number of times hints for this feature should be displayed before they are suppressed. If you want your hint to be displayed this many times every VS session, then set ResetDisplayCountOnStartup to true."),
			DefaultValue(0)
		]
		public int DisplayLimit
		{
			get { return _DisplayLimit; }
			set { _DisplayLimit = value; }
		}
		[
			Description("Resets the display count for this hint each time CodeRush starts. If true, this hint will be shown the first DisplayLimit times that the feature is used in each session.")
		]
		public bool ResetDisplayCountOnStartup
		{
			get { return _ResetDisplayCountOnStartup; }
			set { _ResetDisplayCountOnStartup = value; }
		}
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool CanDisableFeature { get { return DisableFeature != null; } }
		[
			Browsable(false),
			DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)
		]
		public bool CanProvideFeatureAssistance { get { return GetFeatureAssistance != null; } }
		[
			Category("CodeRush"),
			Description("Occurs when the user requests to disable the feature associated with this hint.")
		]
		public event DisableFeatureHandler DisableFeature;
		[
			Category("CodeRush"),
			Description("Occurs when the user requests assistance with the feature associated with this hint.")
		]
		public event GetFeatureAssistanceHandler GetFeatureAssistance;
		/// <summary>
		/// Does nothing when there are no subscribers. The event arguments capture Feature and Text
		/// as they are at the moment of the call.
		/// </summary>
		public virtual void OnDisableFeature()
		{
			if (DisableFeature != null)
				DisableFeature(this, new DisableFeatureEventArgs(Feature, Text));
		}
	}
}
