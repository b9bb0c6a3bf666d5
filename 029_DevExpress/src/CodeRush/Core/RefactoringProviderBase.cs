using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core.Replacement;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Provides a base class for all refactoring providers in CodeRush.
	/// </summary>
	/// <remarks>
	/// This class should be used as a base class for all custom refactoring providers.
	/// It implements all the methods and properties, needed to make a refactoring provider.
	/// </remarks>
	public abstract class RefactoringProviderBase : ProviderBase, IFeatureInfo {
		/// <summary>
		/// Applies the provider immediately unless a subclass or the designer changes it.
		/// </summary>
		ExclusiveAvailabilityBehavior _ExclusiveAvailabilityBehavior = ExclusiveAvailabilityBehavior.ApplyProvider;
		bool _SupportsAsyncMode;
		bool _IsNestedProvider;
		RefactoringAvailability _LastAvailability;
		/// <summary>
		/// Default leaves the choice to the Confirm Changes service; Prompt makes the user approve
		/// changes through the UI.
		/// </summary>
		ConfirmChangesMode _ReplacementsMode = ConfirmChangesMode.Default;

		/// <summary>
		/// Executes a refactoring operation.
		/// </summary>
		/// <remarks>
		/// The Execute abstract method is the entry point for all refactoring actions.
		/// This method is called from the refactoring manager when the refactoring is to be
		/// processed (when any of the possible user interface actions occurred).
		/// All actual processing is to be implemented in the Execute method.
		/// You should specify the conditions when the refactoring operation is available
		/// in the ParseContext.IsAvailable method.
		/// </remarks>
		public abstract void Execute();

		/// <summary>
		/// Cancels a refactoring operation that is in process.
		/// </summary>
		/// <remarks>
		/// The Cancel abstract method gives the ability to cancel the current operation.
		/// This method is called from the refactoring manager when the refactoring
		/// is to be cancelled (when any of the possible user interface actions are performed).
		/// You should implement here all clean-up code that required when the refactoring does not
		/// run completely (for example, make the visual hints visible if you hid them at the Execute method).
		/// The ClientSite property is available at this method.
		/// </remarks>
		public abstract void Cancel();

		/// <summary>
		/// Displays the preview window for a refactoring operation.
		/// </summary>
		/// <param name="menuRect">The rectangle in which the hint appears.</param>
		[Obsolete("Use ShowContentPreview instead."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public abstract void ShowRefactoringPreview(System.Drawing.Rectangle menuRect);

		/// <summary>
		/// Displays the preview window for a refactoring operation.
		/// </summary>
		/// <param name="menuRect">The rectangle in which the hint appears.</param>
		/// <param name="previewRectangles">The rectangles of the preview window.</param>
		/// <param name="hintLegend">The hint within which the preview window is displayed.</param>
		[Obsolete("Use ShowContentPreview instead."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public abstract void ShowRefactoringPreview(System.Drawing.Rectangle menuRect, out System.Drawing.Rectangle[] previewRectangles, out HintSurface hintLegend);

		/// <summary>
		/// Hides the preview window for a refactoring operation.
		/// </summary>
		/// <param name="menuRect">The rectangle in which the hint appears.</param>
		[Obsolete("Use HideContentPreview instead."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public abstract void HideRefactoringPreview(System.Drawing.Rectangle menuRect);

		/// <summary>
		/// Indicates whether the refactoring operation available for the current user.
		/// </summary>
		/// <returns>RefactoringAvailability.Available if the refactoring operation is available for the current user, 
		/// otherwise RefactoringAvailability.NotAvailable.</returns>
		public abstract RefactoringAvailability GetAvailability();

		/// <summary>
		/// Stores last refactoring availability
		/// </summary>
		protected void SetLastAvailability(RefactoringAvailability availability) {
			// Kept so the last result can be read later through LastAvailability without calling
			// GetAvailability again.
			_LastAvailability = availability;
		}

		/// <summary>
		/// Activates the current refactoring
		/// Active refactoring will be show in the presence menu and perform shortcuts
		/// </summary>
		public void Activate() {
			// A nested provider is never registered with the refactoring service, so activation
			// does nothing for it; it runs only inside another provider.
			if (IsNestedProvider)
				return;
			CodeRush.Refactoring.ActivateRefactoring(this);
		}

		/// <summary>
		/// Deactivates the current refactoring
		/// Deactive refactoring will be hide in the presence menu and perform shortcuts
		/// </summary>
		public void Deactivate() {
			// Mirrors Activate: nested providers were never activated, so there is nothing to
			// deactivate.
			if (IsNestedProvider)
				return;
			CodeRush.Refactoring.DeactivateRefactoring(this);
		}

		/// <summary>
		/// Gets provider specific Exclusive Availability Behavior.
		/// </summary>
		public virtual ExclusiveAvailabilityBehavior GetExclusiveAvailabilityBehavior() {
			// Virtual so a provider can pick the behavior per call; the base version returns the
			// property value.
			return ExclusiveAvailabilityBehavior;
		}

		/// <summary>
		/// Last refactoring availability.
		/// </summary>
		public RefactoringAvailability LastAvailability { get { return _LastAvailability; } }

		/// <summary>
		/// Determines what will happen when the Refactor Action is invoked without parameters  and this is the only provider available.
		/// Default behavior is to immediately apply the provider.
		/// However for certain providers having unexpected or potentially surprising side-effects, it may make more sense to show the Refactor menu,
		/// which provides an opportunity to review  impact (through the preview hint) before committing.
		/// </summary>
		[DefaultValue(ExclusiveAvailabilityBehavior.ApplyProvider)]
		[Description("Determines what will happen when the Refactor Action is invoked without parameters  and this is the only provider available. Default behavior is to immediately apply the provider. However for certain providers having unexpected or potentially surprising side-effects, it may make more sense to show the Refactor menu, which provides an opportunity to review  impact (through the preview hint) before committing.")]
		public ExclusiveAvailabilityBehavior ExclusiveAvailabilityBehavior {
			get { return _ExclusiveAvailabilityBehavior; }
			set { _ExclusiveAvailabilityBehavior = value; }
		}

		/// <summary>
		/// Indicates whether the refactoring is currently available for the current user.
		/// </summary>
		/// <remarks>
		/// Use RefactoringProviderBase.GetAvailability method to check if the 
		/// refactoring is currently available.
		/// </remarks>
		[Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsAvailable {
			// Calls GetAvailability on every read, so the result can differ between reads. Any
			// value other than NotAvailable counts as available.
			get { return GetAvailability() != RefactoringAvailability.NotAvailable; }
			// The setter does not feed the getter: it only records LastAvailability, which the
			// getter never reads.
			set {
				if (value)
					_LastAvailability = RefactoringAvailability.Available;
				else
					_LastAvailability = RefactoringAvailability.NotAvailable;
			}
		}

		/// <summary>
		/// Set <b>SupportsAsyncMode</b> to true if your <b>CheckAvailability</b> event handler takes a long time to process and can be called in a non-UI thread.
		/// </summary>
		[Description("Set SupportsAsyncMode to true if your CheckAvailability event handler takes a long time to process and can be called in a non-UI thread.")]
		public bool SupportsAsyncMode { get { return _SupportsAsyncMode; } set { _SupportsAsyncMode = value; } }

		/// <summary>
		/// Defines the mode of the Confirm Changes service if it is used to process changes from this provider. Set this property to Prompt if user should approve the changes through UI.
		/// </summary>
		[DefaultValue(ConfirmChangesMode.Default)]
		[Description("Defines the mode of the Confirm Changes service if it is used to process changes from this provider. Set this property to Prompt if user should approve the changes through UI.")]
		public ConfirmChangesMode Mode { get { return _ReplacementsMode; } set { _ReplacementsMode = value; } }

		/// <summary>
		/// Gets or sets whether this is a nested refactoring.
		/// </summary>
		[Obsolete("Use IsNestedProvider instead.")]
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsNestedRefactoring { get { return _IsNestedProvider; } set { _IsNestedProvider = value; } }

		/// <summary>
		/// Gets or sets whether this is a nested refactoring.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never), Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public bool IsNestedProvider { get { return _IsNestedProvider; } set { _IsNestedProvider = value; } }

		/// <summary>
		/// Indicates whether the refactoring operation available for the current user.
		/// </summary>
		[Obsolete("Use RefactoringProviderBase.GetAvailability instead."), EditorBrowsable(EditorBrowsableState.Never), Browsable(false)]
		public RefactoringAvailability Availability { get { return GetAvailability(); } }

		/// <summary>
		/// Executes a refactoring operation.
		/// </summary>
		[Obsolete("Use Apply instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public void ExecuteRefactoring() {
			// Kept for older callers; it forwards straight to Execute with no extra work.
			Execute();
		}

		/// <summary>
		/// Cancels a refactoring operation that is in process.
		/// </summary>
		[Obsolete("Use Cancel instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public void CancelRefactoring() {
			// Kept for older callers; it forwards straight to Cancel, so the cleanup rules of
			// Cancel apply.
			Cancel();
		}
	}
}
