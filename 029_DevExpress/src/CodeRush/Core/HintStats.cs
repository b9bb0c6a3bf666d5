using System;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// How often one hint (by its ID) was asked for and shown, kept with its feature group in the
	/// hint settings (FeatureGroup.Save/Load).
	/// </summary>
	public class HintStats
	{
		private string _Name;
		private bool _Enabled = true;
		private int _DisplayLimit;
		private bool _PerSessionDisplayLimits;
		private int _DisplayCount;
		private int _ExecutionCount;

		public HintStats(string name)
		{
			_Name = name;
		}

		/// <summary>
		/// Counts one display and tells whether it is within DisplayLimit (a limit of zero or less
		/// means no limit).
		/// </summary>
		public bool DisplayWithinLimits()
		{
			if (_DisplayLimit > 0 && _DisplayCount >= _DisplayLimit)
				return false;
			++_DisplayCount;
			return true;
		}

		/// <summary>
		/// The values go under the group's section, each key starting with the hint's name. The
		/// display count of a hint limited per session is not kept.
		/// </summary>
		internal void Save(DecoupledStorage storage, string section)
		{
			storage.WriteBoolean(section, _Name + ".Enabled", _Enabled);
			storage.WriteInt32(section, _Name + ".DisplayLimit", _DisplayLimit);
			storage.WriteBoolean(section, _Name + ".PerSessionDisplayLimits", _PerSessionDisplayLimits);
			storage.WriteInt32(section, _Name + ".DisplayCount", _PerSessionDisplayLimits ? 0 : _DisplayCount);
			storage.WriteInt32(section, _Name + ".ExecutionCount", _ExecutionCount);
		}
		internal static HintStats Load(DecoupledStorage storage, string section, string name)
		{
			HintStats stats = new HintStats(name);
			stats._Enabled = storage.ReadBoolean(section, name + ".Enabled", true);
			stats._DisplayLimit = storage.ReadInt32(section, name + ".DisplayLimit", 0);
			stats._PerSessionDisplayLimits = storage.ReadBoolean(section, name + ".PerSessionDisplayLimits", false);
			stats._DisplayCount = stats._PerSessionDisplayLimits ? 0 : storage.ReadInt32(section, name + ".DisplayCount", 0);
			stats._ExecutionCount = storage.ReadInt32(section, name + ".ExecutionCount", 0);
			return stats;
		}

		public string Name
		{
			get { return _Name; }
		}
		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public int DisplayLimit
		{
			get { return _DisplayLimit; }
			set { _DisplayLimit = value; }
		}
		/// <summary>
		/// The display count starts again at zero in each session.
		/// </summary>
		public bool PerSessionDisplayLimits
		{
			get { return _PerSessionDisplayLimits; }
			set { _PerSessionDisplayLimits = value; }
		}
		/// <summary>
		/// How often the hint's feature was used while the hint was enabled.
		/// </summary>
		public int ExecutionCount
		{
			get { return _ExecutionCount; }
			set { _ExecutionCount = value; }
		}
	}
}
