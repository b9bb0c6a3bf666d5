using System;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Contains the logic for showing and hiding SmartTags shared by all description types.
	/// </summary>
	public abstract class SmartTagManagerBase : DisposableObject, ISmartTagManager
	{
		protected enum SmartTagActionResult{Success, Failure, NoAction, Fail = Failure, Failed = Failure};

		private TextView _TextView;
		private TextDocument _TextDocument;
		private SmartTagProviderBase[] _SmartTagProviders;
		private GetSmartTagProvidersHandler _ProvidersFunc;

		private bool _Visible;

		/// <summary>
		/// Shows the SmartTag.
		/// </summary>
		protected abstract SmartTagActionResult ShowSmartTag();
		/// <summary>
		/// Hides the SmartTag.
		/// </summary>
		protected abstract SmartTagActionResult HideSmartTag();

		/// <summary>
		/// Disposing a visible manager hides it first, which also clears its providers.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (_Visible)
				Hide();
		}
		/// <summary>
		/// Fires the Accepted event.
		/// </summary>
		protected void OnAccepted()
		{
			if (Accepted != null)
				Accepted(this, EventArgs.Empty);
		}

        /// <summary>
        /// Gets a SmartTag provider by name
        /// </summary>
        /// <param name="name">String. The name of a SmartTag provider.</param>
		protected SmartTagProviderBase GetSmartTagProvider(string name)
		{
			// Reads through SmartTagProviders, so providers from the handler overload are fetched
			// here. The first provider with a matching name wins.
			SmartTagProviderBase[] providers = SmartTagProviders;
			if (providers == null)
				return null;
			foreach (SmartTagProviderBase proposedProvider in providers)
				if (proposedProvider.ProviderName == name)
					return proposedProvider;

			return null;
		}

		/// <summary>
		/// Clears SmartTag providers.
		/// </summary>
		protected void ClearSmartTagProviders()
		{
			// Each provider clears its menu items before the references are dropped.
			if (_SmartTagProviders != null)
				foreach (SmartTagProviderBase provider in _SmartTagProviders)
					provider.ClearMenuItems();

			_SmartTagProviders = null;
			// Dropping the handler as well means SmartTagProviders cannot be refilled until Show
			// is called again.
			_ProvidersFunc = null;
		}

        /// <summary>
        /// Gets SmartTag's parent TextView.
        /// </summary>
        /// <value>TextView</value>
        protected TextView TextView
		{
			get
			{
				return _TextView;
			}
		}

        /// <summary>
        /// Gets a TextDocument descendant of SmartTag's parent TextView.
        /// </summary>
        /// <value>TextDocument</value>
        protected TextDocument TextDocument
		{
			get
			{
				return _TextDocument;
			}
		}


		/// <summary>
		/// Occurs when a SmartTag item is accepted.
		/// </summary>
		public event EventHandler Accepted;

        /// <summary>
        /// Shows a SmartTag menu inside a TextView.
        /// </summary>
        /// <param name="view">TextView. Defines a specific view to show a SmartTag in.</param>
        /// <param name="providers">SmartTagProviderBase array. Defines an array of SmartTag
        /// providers to use to fill the SmartTag with data.</param>
        public void Show(TextView view, SmartTagProviderBase[] providers)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (providers == null)
				throw new ArgumentNullException("providers");

			// Calling Show while the tag is visible is ignored, so the current view and providers
			// stay in place.
			if (_Visible)
				return;

			// Providers and view are stored before ShowSmartTag so that it can read them through
			// the protected members.
			_SmartTagProviders = providers;

			_TextView = view;
			_TextDocument = view.TextDocument;

			// On failure the fields stay set but Visible remains false, so a later Show can retry.
			if (ShowSmartTag() == SmartTagActionResult.Failure)
				return;

			_Visible = true;
		}

        /// <summary>
        /// Shows a SmartTag menu inside a TextView.
        /// </summary>
        /// <param name="view">TextView. Defines a specific view to show a SmartTag in.</param>
        /// <param name="providersHandler">GetSmartTagProvidersHandler. Defines a handler
        /// that returns the SmartTag providers.</param>
        public void Show(TextView view, GetSmartTagProvidersHandler providersHandler)
		{
			if (view == null)
				throw new ArgumentNullException("view");
			if (providersHandler == null)
				throw new ArgumentNullException("providersHandler");

			if (_Visible)
				return;

			// Only the handler is kept. The providers are fetched on the first read of
			// SmartTagProviders.
			_ProvidersFunc = providersHandler;

			_TextView = view;
			_TextDocument = view.TextDocument;

			if (ShowSmartTag() == SmartTagActionResult.Failure)
				return;

			_Visible = true;
		}

        /// <summary>
        /// Hides the SmartTag menu.
        /// </summary>
        public void Hide()
		{
			if (!_Visible)
				return;

			// The hiding notification is sent before HideSmartTag runs, even when hiding then
			// fails.
			EventNexus.OnSmartTagHiding();

			// A failed hide leaves the manager visible, with its view and providers intact.
			if (HideSmartTag() == SmartTagActionResult.Failure)
				return;

			ClearSmartTagProviders();

			_Visible = false;
			_TextView = null;
			_TextDocument = null;
		}

        /// <summary>
        /// Gets whether one of the SmartTag items popups is visible.
        /// </summary>
        /// <value>Boolean</value>
        public virtual bool MenuActive
		{
			get
			{
				// The base class reports that no popup is open. Derived managers may override
				// this.
				return false;
			}
		}

        /// <summary>
        /// Gets whether the SmartTag menu is visible.
        /// </summary>
        /// <value>Boolean</value>
        public bool Visible
		{
			get
			{
				return _Visible;
			}
		}

		/// <summary>
		/// Gets array of SmartTag providers.
		/// </summary>
		public SmartTagProviderBase[] SmartTagProviders
		{
			get
			{
				// The handler result is cached. If the handler returns null, it is called again on
				// the next read.
				if (_SmartTagProviders == null && _ProvidersFunc != null)
					_SmartTagProviders = _ProvidersFunc(); 

				return _SmartTagProviders;
			}
		}
	}

}
