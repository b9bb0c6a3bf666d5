/*
 * Base user control for a page in the CodeRush options dialog. The dialog drives each page through
 * the On* methods, which raise the matching events for handlers. Most raisers do nothing when no
 * handler is attached, and they pass a handler exception to HandleException instead of letting it
 * propagate. For storage-backed events they also call UpdateStorage on the args in a finally
 * block. The page first subscribes to EventNexus.OptionsChanged in OnPreparePage and unsubscribes
 * on Dispose. Such notifications reach HandleOptionsChanged only when CanHandleOptionsChanged
 * agrees. FullName is built from Category and PageName, which subclasses override.
 */
using System;
using System.ComponentModel;
using System.Collections.Specialized;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Core.BubbleHints;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// OptionsPageType reads the UserLevel attribute from a page's type, searching inherited
    /// attributes too, and falls back to NewUser when it finds none.
    /// </summary>
    [ToolboxItem(false)]
	[UserLevel(UserLevel.NewUser)]
	public class OptionsPage : XtraUserControl, System.ComponentModel.ISupportInitialize {
        
        /// <summary>
        /// Hidden from designer serialization, so the designer doesn't write it into
        /// InitializeComponent. It is set at runtime in the constructor from SharedImages.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public DevExpress.ZenmeRix.Controls.Utils.ImageCollectionBase Images16x16;
        
        private bool _Modified;
        private bool _AutoModify = true;
        private OptionsPageQuickSettingProvider _QuickSettingProvider;
        private string _LanguageID = String.Empty;
        private string _Title = string.Empty;        
        /// <summary>
        /// Guards against subscribing to OptionsChanged more than once, since OnPreparePage may be
        /// called again for the same page.
        /// </summary>
        private bool _EventsInitialized;

        public OptionsPage() {
            InitializeComponent();
            Images16x16 = SharedImages.Images16x16;
        }

        /// <summary>
        /// Unsubscribing from the static EventNexus event matters here. Without it, that event
        /// would keep a reference to the disposed page and go on calling its handler.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                FinalizeEvents();
            }
            base.Dispose(disposing);
        }
        private void InitializeEvents() {
            EventNexus.OptionsChanged += ehOptionsChanged;
        }
        private void FinalizeEvents() {
            EventNexus.OptionsChanged -= ehOptionsChanged;
        }
        /// <summary>
        /// Filters each notification through CanHandleOptionsChanged, then hands the overridable
        /// hook storage args bound to this page.
        /// </summary>
        private void ehOptionsChanged(OptionsChangedEventArgs ea) {
            if (!CanHandleOptionsChanged(ea))
                return;
            
            OptionsPageStorageEventArgs e = new OptionsPageStorageEventArgs(this);
            HandleOptionsChanged(e);
        }
        /// <summary>
        /// By default the page reacts only to full reloads. An override can also check whether the
        /// changed page set names this page, to respond to targeted changes.
        /// </summary>
        protected virtual bool CanHandleOptionsChanged(OptionsChangedEventArgs ea) {
            return ea.OptionsPages.ReloadAll;
        }
        protected virtual void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
        }

        /* Winforms Designer - do not remove - START */
		private void InitializeComponent() {
			this.SuspendLayout();
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Name = "OptionsPage";
			this.Size = new System.Drawing.Size(530, 480);
			this.ResumeLayout(false);

		}
		/* Winforms Designer - do not remove - END */
		virtual public void BeginInit() { }

		/// <summary>
		/// BeginInit does nothing, so the ISupportInitialize pair only serves to run Initialize
		/// once designer-set properties are applied.
		/// </summary>
		virtual public void EndInit() {
            Initialize();
		}

		/// <summary>
		/// Logs the failing event's name and this page's FullName. The raising method then carries
		/// on, so one faulty handler doesn't break the dialog's call.
		/// </summary>
		virtual protected void HandleException(string eventName, Exception ex) {
			Log.SendException(string.Format("Exception thrown in a handler for the {0} event. OptionsPage: {1}.", eventName, FullName), ex);
        }

        virtual protected void Initialize() {}

        public DecoupledStorage GetStorage()
        {
            return CodeRush.Options.GetStorage(this);
        }
        
        /// <summary>
        /// Both flags are derived from event subscriptions. Attaching a RestoreDefaults or
        /// LanguageChange handler is what turns on restore-defaults or per-language support.
        /// </summary>
        [Browsable(false)]
        public bool CanRestoreDefaults { get { return RestoreDefaults != null; } }

        [Browsable(false)]
        public bool HasMultipleLanguageSupport { get { return LanguageChange != null; } }

        public static UserLevel GetLevel(Type page)
        {
            return CodeRush.Options.GetLevel(page);
        }

        [Category("CodeRush")]
        [Description(@"If true, CodeRush marks this page as modified once it is viewed. If false, you are responsible for setting the Modified flag appropriately. Only pages with their Modified property set to true will have their settings saved.")]
        public bool AutoModify
        {
            get { return _AutoModify; }
            set { _AutoModify = value; }
        }

        [Category("CodeRush")]
        [Description("")]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool Modified
        {
            get { return _Modified; }
            set { _Modified = value; }
        }

        public OptionsPageQuickSettingProvider QuickSettingProvider
        {
            get { return _QuickSettingProvider; }
            set { _QuickSettingProvider = value; }
        }

        /// <summary>
        /// Read-only from outside. It is changed only by OnPreparePage and OnLanguageChange.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string LanguageID
        {
            get { return _LanguageID; }
        }

        /// <summary>
        /// Both return empty here. Subclasses override them to place the page, and FullName,
        /// CreateInstance logging and HandleException all depend on them.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string Category { get { return string.Empty; } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual string PageName { get { return string.Empty; } }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public virtual UserLevel Level { get { return UserLevel.NewUser; } }

        /// <summary>
        /// For example, Category "Editor" with PageName "Formatting" gives "Editor\Formatting". An
        /// empty Category gives just the page name.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string FullName {
            get {
                if (Category != String.Empty)
                    return Category + @"\" + PageName;
                else
                    return PageName;
            }
        }
        [Category("CodeRush")]
        [Description("The title for your options page. The CodeRush options dialog will use the page name if this property is empty.")]
        public string Title {
            get { return _Title; }
            set { _Title = value; }
        }

        [EditorBrowsable(EditorBrowsableState.Never)]
        public virtual bool IsSchemeSwitcherPage {
            get { return false; }
        }

		public delegate void CommitChangesEventHandler(object sender, CommitChangesEventArgs ea);
        [Category("CodeRush"), Description("Occurs when options should be stored.")]
		public event CommitChangesEventHandler CommitChanges;

		/// <summary>
		/// UpdateStorage runs even if a handler threw. The ref flag can only be narrowed: when the
		/// caller passes true, it is replaced by the args' CloseAfterCommitChanges, so a handler
		/// can keep the dialog open. A caller's false stays false whatever handlers do.
		/// </summary>
		public virtual void OnCommitChanges(ref bool closeAfterCommitChanges) {
			if (CommitChanges == null)
				return;
			CommitChangesEventArgs e = new CommitChangesEventArgs(this);
			try {
				CommitChanges(this, e);
			} catch (Exception ex) {
				HandleException("CommitChanges", ex);
			} finally {
				e.UpdateStorage();
				if (closeAfterCommitChanges)
					closeAfterCommitChanges = e.CloseAfterCommitChanges;
			}
		}

		public delegate void PreparePageEventHandler(object sender, OptionsPageStorageEventArgs ea);
        [Category("CodeRush"), Description("Occurs when options should be loaded.")]
		public event PreparePageEventHandler PreparePage;

		/// <summary>
		/// The OptionsChanged subscription and the new LanguageID are set before the no-handler
		/// return. So LanguageID is current, and reload notifications reach the page, even when
		/// nobody handles PreparePage.
		/// </summary>
		public virtual void OnPreparePage(string languageID) {
			if (!_EventsInitialized) {
				InitializeEvents();
				_EventsInitialized = true;
			}

			_LanguageID = languageID;
			if (PreparePage == null)
				return;
			OptionsPageStorageEventArgs e = new OptionsPageStorageEventArgs(this);
			try {
				PreparePage(this, e);
			} catch (Exception ex) {
				HandleException("PreparePage", ex);
			} finally {
				e.UpdateStorage();
			}
		}

		public delegate void CancelChangesEventHandler(object sender, OptionsPageStorageEventArgs ea);
        [Category("CodeRush"), Description("Occurs when the cancel button on the Options dialog is clicked. Most options page plug-in will not need to handle this event.")]
		public event CancelChangesEventHandler CancelChanges;

		/// <summary>
		/// Same pattern as commit: handler errors are logged, and the storage args are updated
		/// afterwards regardless.
		/// </summary>
		public virtual void OnCancelChanges() {
			if (CancelChanges == null)
				return;
			OptionsPageStorageEventArgs e = new OptionsPageStorageEventArgs(this);
			try {
				CancelChanges(this, e);
			} catch (Exception ex) {
				HandleException("CancelChanges", ex);
			} finally {
				e.UpdateStorage();
			}
		}

		public delegate void RestoreDefaultsEventHandler(object sender, OptionsPageEventArgs ea);
        [Category("CodeRush"), Description("Occurs when the Result Defaults button is clicked.")]
        public event RestoreDefaultsEventHandler RestoreDefaults;

		/// <summary>
		/// Unlike commit and cancel, these args carry no storage, so nothing is updated after the
		/// handlers run.
		/// </summary>
		public virtual void OnRestoreDefaults() {
			if (RestoreDefaults == null)
				return;
			try {
				RestoreDefaults(this, new OptionsPageEventArgs(this));
			} catch (Exception ex) {
				HandleException("RestoreDefaults", ex);
            }
        }

        public delegate void ShowHintsEventHandler(object sender, ShowHintsEventArgs ea);
        [Category("CodeRush"), Description("Occurs when Show Hints is checked or unchecked in the CodeRush options dialog.")]
        public event ShowHintsEventHandler ShowHints;

		// Have to call the _BubbleHintController.Enabled here instead of through the ShowHints event
		// since not everyone subscribes to ShowHints.
		public void OnShowHints(bool aHintsEnabled) {
			// Get all fields of type BubbleHintController
			FieldInfo[] fields = this.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public);
			// GetFields returns the runtime type's own instance fields, public or not, plus
			// inherited non-private ones. Only fields declared exactly as BubbleHintController
			// match, not subclasses, and null fields are skipped.
			foreach(FieldInfo fi in fields) {
				if (fi.FieldType == typeof(BubbleHintController)) {
					BubbleHintController hController = fi.GetValue(this) as BubbleHintController;
					if(hController != null)
						hController.Enabled = aHintsEnabled;
				}
			}			
			// The hint controllers above are already switched, so the event is only an extra
			// notice for subscribers.
			if (ShowHints == null)
				return;
			try {
				ShowHintsEventArgs e = new ShowHintsEventArgs(aHintsEnabled);
				ShowHints(this, e);
			} catch (Exception ex) {
				HandleException("ShowHints", ex);
			}
		}

		public delegate void LanguageChangeEventHandler(object sender, LanguageChangedEventArgs ea);
        [Category("CodeRush"), Description("Occurs when the user selects a different language to configure options for. If your options page will support settings for different programming languages (e.g., C#, VB, C++, etc.), you should handle this event.")]
		public event LanguageChangeEventHandler LanguageChange;

		/// <summary>
		/// The old language is captured before the update, so handlers receive both old and new
		/// IDs. LanguageID changes even when no handler is attached.
		/// </summary>
		public void OnLanguageChange(string languageID) {
			string oldLanguage = _LanguageID;
			_LanguageID = languageID;
			if (LanguageChange == null)
				return;
			try {
				LanguageChange(this, new LanguageChangedEventArgs(languageID, oldLanguage));
			} catch (Exception ex) {
				HandleException("LanguageChange", ex);
			}
		}
		public delegate void CustomInitializationEventHandler(object sender, CustomInitializationEventArgs ea);
        [Category("CodeRush"), Description("Occurs when a custom initialization string is sent to the options page (this is typically used with a link in the CodeRush Tutorial to bring up the options dialog and select a particular entry on your page).")]
		public event CustomInitializationEventHandler CustomInitialization;

		/// <summary>
		/// There is no exception handling here, unlike the other raisers, so a handler's exception
		/// reaches the caller.
		/// </summary>
		public virtual void OnCustomInitialization(string initStr) {
			if (CustomInitialization == null)
				return;
			CustomInitializationEventHandler local = CustomInitialization;
			local(this, new CustomInitializationEventArgs(initStr));
		}

		public delegate void GetTechSupportTextEventHandler(object sender, GetTechSupportTextEventArgs ea);
        [Category("CodeRush"), Description("Occurs when tech support text is requsted for the page.")]
		public event GetTechSupportTextEventHandler GetTechSupportText;

		/// <summary>
		/// Always returns a collection from fresh args. Handlers, if any, fill its Steps before it
		/// is returned.
		/// </summary>
		public virtual StringCollection OnGetTechSupportText() {
			GetTechSupportTextEventArgs ea = new GetTechSupportTextEventArgs();
			GetTechSupportTextEventHandler handlers = GetTechSupportText;
			if (handlers != null)
				handlers(this, ea);
			return ea.Steps;
		}
	}
}
