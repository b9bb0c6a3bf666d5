/*
 * Options page with a single check box that maps to OptOptionsSettings.IsModal. Reload reads
 * stored settings into the control when the page is prepared or the options change.
 * RestoreDefaults fills the control from a fresh settings object, and CommitChanges copies the
 * check box into a new settings object and writes it. The static IsModal reads storage on every
 * access, so callers get the last committed value without an open page.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Controls.XtraEditors;

using DevExpress.CodeRush.Core;

namespace ValbeTix
{
	[UserLevel(UserLevel.NewUser)]
	public partial class OptOptionsDialog : OptionsPage
	{
		#region Constructors

		public OptOptionsDialog()
		{
			InitializeComponent();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Methods

		void InitControls(OptOptionsSettings settings)
		{
			chkIsModal.Checked = settings.IsModal;
		}

		void FromControls(OptOptionsSettings settings)
		{
			settings.IsModal = chkIsModal.Checked;
		}

		void Reload()
		{
			// The constructor has already applied defaults, so Read replaces them only with stored
			// values.
			OptOptionsSettings settings = new OptOptionsSettings();
			settings.Read();
			InitControls(settings);
		}

		#endregion

		protected override void Initialize()
		{
			base.Initialize();
		}
		public static string GetCategory()
		{
			return "";
		}

		public static string GetPageName()
		{
			return "Dialog Options";
		}
		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
		{
			Reload();
		}

		public static bool IsModal
		{
			get
			{
				OptOptionsSettings settings = new OptOptionsSettings();
				settings.Read();
				return settings.IsModal;
			}
		}

		#region Private Events
		void OptOptionsDialog_PreparePage(object sender, OptionsPageStorageEventArgs ea)
		{
			Reload();
		}
		void OptOptionsDialog_RestoreDefaults(object sender, OptionsPageEventArgs ea)
		{
			// Read is not called, so the control shows the constructor defaults; nothing is stored
			// until the page commits.
			OptOptionsSettings settings = new OptOptionsSettings();
			InitControls(settings);
		}
		void OptOptionsDialog_CommitChanges(object sender, CommitChangesEventArgs ea)
		{
			OptOptionsSettings settings = new OptOptionsSettings();
			FromControls(settings);
			// Write disposes the storage it receives, and Storage creates a new one on each
			// access, so no instance is reused.
			settings.Write(Storage);
		}
		#endregion
		public static DecoupledStorage Storage
		{
			get { return IntegratedOptionsForm.CreateOptionsStorage(); }
		}
		public override string Category
		{
			get
			{
				return GetCategory();
			}
		}
		public override string PageName
		{
			get
			{
				return GetPageName();
			}
		}
	}
}
