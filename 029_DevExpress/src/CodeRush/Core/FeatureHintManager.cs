/*
 * Holds the list of FeatureGroup objects and persists them through DecoupledStorage under the
 * section "#Hints#". Save writes the group count and each group's name as Feature0, Feature1 and
 * so on, then has each group save itself into a section named after it. Load reads the count,
 * rebuilds each named group with FeatureGroup.Load and skips empty names. Group names double as
 * section names, so two groups with one name share a section.
 */
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core
{
	public class FeatureHintManager : System.Collections.CollectionBase
	{
		public int Add(FeatureGroup featureGroup)
		{
			return List.Add(featureGroup);
		}

		public int IndexOf(FeatureGroup featureGroup)
		{
			for (int i = 0; i < List.Count; i++)
			{
				// Compares by reference, not by Name.
				if ((object)this[i] == (object)featureGroup)
					return i;
			}
			return -1;
		}

		public void Insert(int index, FeatureGroup featureGroup)
		{
			List.Insert(index, featureGroup);
		}

		public FeatureGroup this[int index]
		{
			get
			{
				return ((FeatureGroup)(List[index]));
			}
			set
			{
				List[index] = value;
			}
		}
		public void Remove(FeatureGroup featureGroup)
		{
			List.Remove(featureGroup);
		}

		/// <summary>
		/// Returns the first group whose Name matches exactly, or null when none does.
		/// </summary>
		public FeatureGroup Find(string featureName)
		{
			foreach (FeatureGroup featureGroup in this)
			{
				if (featureGroup.Name == featureName)
				{
					return featureGroup;
				}
			}
			return null;
		}

		public bool Contains(string featureName)
		{
			return Find(featureName) != null;
		}

		public static FeatureHintManager Load(DecoupledStorage storage)
		{
			FeatureHintManager featureHintManager = new FeatureHintManager();
			const string HintSectionName = "#Hints#";
			// A missing count reads as 0, so empty storage yields an empty manager.
			int featureGroupCount = storage.ReadInt32(HintSectionName, "Count", 0);
			for (int i = 0; i < featureGroupCount; i++)
			{
				string featureName = storage.ReadString(HintSectionName, "Feature" + i.ToString(), "");
				if (featureName != "")
				{
					FeatureGroup featureGroup = FeatureGroup.Load(storage, featureName);
					featureHintManager.Add(featureGroup);
				}
			}
			return featureHintManager;
		}

		public void Save(DecoupledStorage storage)
		{
			// Must match the section name Load reads, or saved groups are not found again.
			const string HintSectionName = "#Hints#";
			storage.WriteInt32(HintSectionName, "Count", Count);
			int i = 0;
			foreach (FeatureGroup featureGroup in this)
			{
				storage.WriteString(HintSectionName, "Feature" + i.ToString(), featureGroup.Name);
				++i;
				featureGroup.Save(storage);
			}
		}
	}
}
