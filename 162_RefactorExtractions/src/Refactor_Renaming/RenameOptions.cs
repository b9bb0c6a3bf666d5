/*
 * Holds three rename settings: the link selection mode, cascade rename and progress display. It
 * reads and writes them as values under the "General" section of a DecoupledStorage. A new
 * instance, including Default, starts at Smart, false and false. Load replaces each value from
 * storage and passes those same defaults to the reads.
 */
using DevExpress.CodeRush.Core;

namespace Refactor_Renaming
{
	/// <summary>
	/// Summary description for RenameOptions.
	/// </summary>
	public class RenameOptions
	{
		#region constants
		private const string STR_Selection = "Selection";
		private const string STR_UseCascade = "UseCascade";
		private const string STR_VisualizeProgress = "VisualizeProgress";
		private const LinkSelection _DefaultSelectionOption = LinkSelection.Smart;
		private const bool _DefaultUseCascade = false;
		private const bool _DefaultVisualizeProgress = false;
		#endregion
		#region fields
		private LinkSelection _SelectionOption;
		private bool _UseCascadeRename;
		private bool _VisualizeProgress;
		#endregion

		public RenameOptions()
		{
			_SelectionOption = _DefaultSelectionOption;
			_UseCascadeRename = _DefaultUseCascade;
		}
		public void Load(DecoupledStorage storage)
		{
			// A null storage keeps the current values, so a new instance stays at its defaults.
			if (storage == null)
				return;
			_SelectionOption = (LinkSelection)storage.ReadEnum("General", STR_Selection, typeof(LinkSelection), _DefaultSelectionOption);
			_UseCascadeRename = storage.ReadBoolean("General", STR_UseCascade, _DefaultUseCascade);
			_VisualizeProgress = storage.ReadBoolean("General", STR_VisualizeProgress, _DefaultVisualizeProgress);;
		}
		public void Save(DecoupledStorage storage)
		{
			if (storage == null)
				return;
			storage.WriteEnum("General", STR_Selection, _SelectionOption);
			storage.WriteBoolean("General", STR_UseCascade, _UseCascadeRename);
			storage.WriteBoolean("General", STR_VisualizeProgress, _VisualizeProgress);
		}
		/// <summary>
		/// Builds a new instance on every call, so a caller can change the result without affecting
		/// any other caller.
		/// </summary>
		public static RenameOptions Default { get {return new RenameOptions();}}
		public LinkSelection SelectionOption
		{
			get { return _SelectionOption; }
			set { _SelectionOption = value; }
		}
		public bool UseCascadeRename
		{
			get { return _UseCascadeRename; }
			set { _UseCascadeRename = value; }
		}
		public bool VisualizeProgress
		{
			get { return _VisualizeProgress; }
			set { _VisualizeProgress = value; }
		}
	}
}
