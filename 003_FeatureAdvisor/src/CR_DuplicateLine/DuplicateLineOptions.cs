/*
 * Holds two duplicate-line settings, whether to copy the line when no pattern matches and whether
 * to duplicate the previous line, and moves them to and from a DecoupledStorage under the General
 * section. Load starts from defaults and reads each value with its default as fallback; Save
 * writes both and then calls UpdateStorage so the values are stored.
 */
using DevExpress.CodeRush.Core;

namespace CR_DuplicateLine
{
	class DuplicateLineOptions
	{
		#region Private Members
		private const string STR_General = "General";
		private const string STR_CopyLineIfNoMatchFound = "CopyLineIfNoMatchFound";
		private const string STR_DuplicatePreviousLine = "DuplicatePreviousLine";

		/// <summary>
		/// Used by the constructor and as fallbacks in Load, so missing stored values match a fresh
		/// instance.
		/// </summary>
		private const bool DEFAULT_CopyLineIfNoMatchFound = true;
		private const bool DEFAULT_DuplicatePreviousLine = false;

		private bool _CopyLineIfNoMatchFound;
		private bool _DuplicatePreviousLine;
		#endregion

		#region Construction
		public DuplicateLineOptions()
		{
			// Set defaults here
			_CopyLineIfNoMatchFound = DEFAULT_CopyLineIfNoMatchFound;
			_DuplicatePreviousLine = DEFAULT_DuplicatePreviousLine;
		}
		#endregion
		#region Properties
		public bool CopyLineIfNoMatchFound
		{
			get { return _CopyLineIfNoMatchFound; }
			set
			{
				if (_CopyLineIfNoMatchFound == value)
					return;
				_CopyLineIfNoMatchFound = value;
			}
		}
		public bool DuplicatePreviousLine
		{
			get { return _DuplicatePreviousLine; }
			set
			{
				if (_DuplicatePreviousLine == value)
					return;
				_DuplicatePreviousLine = value;
			}
		}
		#endregion

		#region Load and Save Settings
        public static DuplicateLineOptions Load(DecoupledStorage storage)
		{
			DuplicateLineOptions options = new DuplicateLineOptions();

			options.CopyLineIfNoMatchFound   = storage.ReadBoolean(STR_General, STR_CopyLineIfNoMatchFound, DEFAULT_CopyLineIfNoMatchFound);
			options.DuplicatePreviousLine    = storage.ReadBoolean(STR_General, STR_DuplicatePreviousLine, DEFAULT_DuplicatePreviousLine);

			return options;
		}
        public static void Save(DecoupledStorage storage, DuplicateLineOptions options)
		{
			storage.WriteBoolean(STR_General, STR_CopyLineIfNoMatchFound, options.CopyLineIfNoMatchFound);
			storage.WriteBoolean(STR_General, STR_DuplicatePreviousLine, options.DuplicatePreviousLine);

			storage.UpdateStorage();
		}
		#endregion
		#region Default
		/// <summary>
		/// A new instance on each access, so changing one never alters the defaults another caller
		/// sees.
		/// </summary>
		public static DuplicateLineOptions Default
		{
			get
			{
				return new DuplicateLineOptions();
			}
		}
		#endregion
	}
}
