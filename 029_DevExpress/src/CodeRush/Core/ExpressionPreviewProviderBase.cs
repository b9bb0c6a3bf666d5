/*
 * Base for expression-preview providers: supplies the Priority that DebugVisualizerServices sorts
 * providers by (lower first, default 100) and a reusable availability-check argument object; its
 * display and filter texts both come from ProviderName.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace DevExpress.CodeRush.Core
{
	///<summary>
	///This abstract class has base functionality for providers
	///</summary>
	public abstract class ExpressionPreviewProviderBase : ProviderBase, IFilterable, IFilterableDescription
	{
		private CheckExpressionPreviewAvailabilityEventArgs _CheckExpressionPreviewAvailabilityArgs;

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected ExpressionPreviewProviderBase(IContainer container)
			: base(container)
		{
			// Matches the DefaultValue(100) attribute, so designer serialization skips an
			// unchanged priority.
			Priority = 100;
		}

		[SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
		protected ExpressionPreviewProviderBase()
			: base()
		{
			Priority = 100;
		}

		/// <summary>
		/// Returns the same args object on every call, refilled and with Available reset to false,
		/// so an earlier answer never carries into the next check; don't hold it across calls.
		/// </summary>
		protected CheckExpressionPreviewAvailabilityEventArgs GetCheckExpressionPreviewAvailabilityArgs(RuntimeContext context, string displayText)
		{
			if (_CheckExpressionPreviewAvailabilityArgs == null)
				_CheckExpressionPreviewAvailabilityArgs = new CheckExpressionPreviewAvailabilityEventArgs();
			_CheckExpressionPreviewAvailabilityArgs.SetValues(context, displayText);
			return _CheckExpressionPreviewAvailabilityArgs;
		}

		#region Internal Impementation

		/// <summary>
		/// Used to set the Provider Priority.
		/// </summary>
		[DefaultValue(100)]
		public int Priority { get; set; }
		#endregion

		#region IFilterableDescription Members

		/// <summary>
		/// Hides the DisplayText property from the Provider Manager Item explorer.
		/// </summary>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string DisplayText
		{
			get { return ProviderName; }
		}

		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public string FilterText
		{
			get { return ProviderName; }
		}
		#endregion
	}
}
