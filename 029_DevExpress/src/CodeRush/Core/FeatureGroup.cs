/*
 * Groups HintStats entries under a name, with an on/off flag and a color, and stores and reloads
 * the group through DecoupledStorage using the group name as the section key. Save writes Enabled,
 * Color and the item count, then each item's name as Item0, Item1 and so on, and passes the same
 * section to each HintStats.Save. Load reads that layout back, defaulting to enabled, black and
 * zero items.
 */
using System.Collections.Generic;
using System.Drawing;

namespace DevExpress.CodeRush.Core
{
	public class FeatureGroup : System.Collections.CollectionBase
	{		
		bool _Enabled;
		string _Name;
		Color _Color;

		public const string Navigation = "Navigation";
		public const string SelectionTools = "Selection Tools";
		public const string ToolWindows = "Tool Windows";
		public const string CodeCreation = "Code Creation";
		public const string Templates = "Templates";
		public const string Visualization = "Visualization";
		public const string Refactoring = "Refactoring";

		public FeatureGroup(string name)
		{
			_Name = name;
			// New groups start enabled, which matches the default Load uses when no Enabled value
			// is stored.
			_Enabled = true;
		}
		
		public int Add(HintStats hintStats)
		{
			return List.Add(hintStats);
		}

		public int IndexOf(HintStats hintStats)
		{
			for (int i = 0; i < List.Count; i++)
			{
				// Matches by reference, so a distinct HintStats with the same Name is not found
				// here, unlike Find.
				if ((object)this[i] == (object)hintStats)
					return i;
			}
			return -1;
		}

		public void Insert(int index, HintStats hintStats)
		{
			List.Insert(index, hintStats);
		}

		public HintStats this[int index]
		{
			get
			{
				return ((HintStats)(List[index]));
			}
			set
			{
				List[index] = value;
			}
		}
		public void Remove(HintStats hintStats)
		{
			List.Remove(hintStats);
		}

		/// <summary>
		/// Returns the first entry whose Name equals the argument exactly, or null; with duplicate
		/// names the later entries are never returned.
		/// </summary>
		public HintStats Find(string name)
		{
			foreach (HintStats hintStats in this)
			{
				if (hintStats.Name == name)
				{
					return hintStats;
				}
			}
			return null;
		}

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		public bool Enabled
		{
			get { return _Enabled; }
			set { _Enabled = value; }
		}
		public string Name
		{
			get { return _Name; }
			set { _Name = value; }
		}
		public Color Color
		{
			get { return _Color; }
			set { _Color = value; }
		}

		internal void Save(DecoupledStorage storage)
		{
			storage.WriteBoolean(_Name, "Enabled", Enabled);
			storage.WriteColor(_Name, "Color", Color);
			storage.WriteInt32(_Name, "Items", Count);
			int i = 0;
			foreach (HintStats hintStats in this)
			{
				// The counter gives keys Item0 through Item(Count-1), matching the Items value
				// written above, which Load uses as its loop bound.
				storage.WriteString(_Name, "Item" + i.ToString(), hintStats.Name);
				++i;
				hintStats.Save(storage, _Name);
			}
		}

		internal static FeatureGroup Load(DecoupledStorage storage, string featureName)
		{
			FeatureGroup featureGroup = new FeatureGroup(featureName);
			featureGroup._Enabled = storage.ReadBoolean(featureName, "Enabled", true);
			featureGroup.Color = storage.ReadColor(featureName, "Color", Color.Black);
			int count = storage.ReadInt32(featureName, "Items", 0);
			for (int i = 0; i < count; i++)
			{
				string propertyName = storage.ReadString(featureName, "Item" + i.ToString(), "");
				// Missing or empty item keys are skipped, so a loaded group can hold fewer entries
				// than the stored Items count.
				if (propertyName != "")
				{
					HintStats hintStats = HintStats.Load(storage, featureName, propertyName);
					featureGroup.Add(hintStats);
				}
			}
			return featureGroup;
		}
	}
}
