/*
 * Keeps a count for each named feature as an options list of FeatureDescriptor name/counter pairs,
 * and converts that list to and from a dictionary. Callers read the counts with
 * GetFeatureDescriptorsDictionary, raise one with IncrementFeatureCounter, and write them back
 * with SetFeatureDescriptors, which replaces the whole collection.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    [OptionsContainer(CategoryName, PageName, default(ContainerType))]
    class MenuItemsPriorityDescriptor : OptionsContainer {
        public const string CategoryName = "Menu";
        public const string PageName = "Features Priority";
        public MenuItemsPriorityDescriptor() {

        }
        [Option, OptionDefaultValue(typeof(ObservableCollection<FeatureDescriptor>))]
        public ObservableCollection<FeatureDescriptor> FeatureDescriptors { get; set; }

        /// <summary>
        /// Entries with a null or empty name are skipped. Dictionary.Add throws ArgumentException
        /// if two entries share the same name.
        /// </summary>
        public Dictionary<string, uint> GetFeatureDescriptorsDictionary() {
            Dictionary<string, uint> descriptors = new Dictionary<string, uint>();
            if(FeatureDescriptors == null)
                return descriptors;
            foreach(FeatureDescriptor descriptor in FeatureDescriptors) {
                if(!string.IsNullOrEmpty(descriptor.FeatureName))
                    descriptors.Add(descriptor.FeatureName, descriptor.Counter);
            }
            return descriptors;
        }
        /// <summary>
        /// A null argument leaves the current list unchanged. Otherwise a new collection is built
        /// in the dictionary's enumeration order.
        /// </summary>
        public void SetFeatureDescriptors(Dictionary<string, uint> featureDescriptors) {
            if(featureDescriptors == null)
                return;
            FeatureDescriptors = new ObservableCollection<FeatureDescriptor>();
            foreach(KeyValuePair<string, uint> pair in featureDescriptors)
                FeatureDescriptors.Add(new FeatureDescriptor(pair.Key, pair.Value));
        }
        /// <summary>
        /// For example, {"Rename": 2} becomes {"Rename": 3}, and a name that is not yet present
        /// starts at 1. A null dictionary or an empty name does nothing.
        /// </summary>
        public static void IncrementFeatureCounter(Dictionary<string, uint> features, string featureName) {
            if(features == null || string.IsNullOrEmpty(featureName))
                return;
            if(features.ContainsKey(featureName))
                features[featureName] = features[featureName] += 1;
            else
                features[featureName] = 1;

        }
    }
    class FeatureDescriptor : OptionsContainer {
        public FeatureDescriptor() {

        }
        public FeatureDescriptor(string featureName, uint counter) {
            Counter = counter;
            FeatureName = featureName;
        }
        /// <summary>
        /// New descriptors start with a count of 0 and an empty name, and an entry with an empty
        /// name is dropped when the list becomes a dictionary.
        /// </summary>
        [Option, OptionDefaultValue(0)]
        public uint Counter { get; set; }
        [Option, OptionDefaultValue("")]
        public string FeatureName { get; set; }
    }
}
