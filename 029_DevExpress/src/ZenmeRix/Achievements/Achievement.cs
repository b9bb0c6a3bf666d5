/*
 * Holds one achievement's display data and whether it has been earned, and stores that state in a
 * DecoupledStorage section named after the achievement. Achieve marks it earned with a UTC time
 * stamp. RegisterSharing records each sharing provider name once. Save writes the flag, the time
 * and the providers as one semicolon-joined string, and Load reads them back and splits the
 * string. The three key constants and the section name link Save to Load, so renaming either
 * leaves values stored earlier unread.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements
{
    public abstract class Achievement
    {
        private const string STR_IsAchieved = "isAchieved";
        private const string STR_AchieveTime = "AchieveTime";
        private const string STR_SharedPlatforms = "SharedPlatforms";

        /// <summary>
        /// Set of provider names that is used only for its keys, because each value repeats its
        /// key; Load replaces the whole set.
        /// </summary>
        private Dictionary<string, string> _SharedPlatforms = new Dictionary<string, string>();

        public Achievement(string name)
            : this(name, 1) {}
        public Achievement(string name, int points)
        {
            this.Name = name;
            this.Points = points;
        }

        #region implementation

        /// <summary>
        /// Splits the stored list on ';' and drops empty pieces and duplicates; for example
        /// "A;B;;A" yields keys A and B, and null or empty input yields an empty set.
        /// </summary>
        private Dictionary<string, string> ParseSharingPlatforms(string platformsStr)
        {
            Dictionary<string, string> platforms = new Dictionary<string, string>();
            if (string.IsNullOrEmpty(platformsStr))
                return platforms;

            string[] pl = platformsStr.Split(';');
            if (pl == null)
                return platforms;

            foreach (string platform in pl)
            {
                if (string.IsNullOrEmpty(platform))
                    continue;
                if (!platforms.ContainsKey(platform))
                    platforms.Add(platform, platform);
            }
            return platforms;
        }

        /// <summary>
        /// Joins the keys with ';' and trims the trailing separator, so keys A and B give "A;B" in
        /// the dictionary's enumeration order, and an empty set gives an empty string.
        /// </summary>
        private string GetSharingPlatformsString()
        {
            string res = string.Empty;
            foreach (string s in _SharedPlatforms.Keys)
            {
                res += s + ";";
            }
            res = res.TrimEnd(new char[] { ';' });
            return res;
        }
        #endregion

        #region Public Properties
        public AchievementGroup Group { get; set; }

        public string Name { get; private set; }

        public Bitmap Image { get; set; }

        public string Category { get; set; }

        public string Message { get; set; }

        public string ShareText { get; set; }

        public string Hint { get; set; }

        public int Points { get; set; }

        public DateTime AchieveTime { get; private set; }

        public bool IsAchieved { get; private set; }
        #endregion

        #region Public methods
        /// <summary>
        /// For Name "First" the section is "FirstAchievementSection", so two achievements with the
        /// same Name share stored state.
        /// </summary>
        protected string GetSectionName()
        {
            return string.Format("{0}AchievementSection", Name);
        }

        public virtual void Load(DecoupledStorage storage)
        {
            string sectionName = GetSectionName();

            // The third arguments are the fallbacks, so an achievement that was never saved loads
            // as not achieved, with DateTime.MinValue and no providers.
            IsAchieved = storage.ReadBoolean(sectionName, STR_IsAchieved, false);
            AchieveTime = storage.ReadDateTime(sectionName, STR_AchieveTime, DateTime.MinValue);

            string sharedPlatformsStr = storage.ReadString(sectionName, STR_SharedPlatforms, string.Empty);
            _SharedPlatforms = ParseSharingPlatforms(sharedPlatformsStr);
        }

        public virtual void Save(DecoupledStorage storage)
        {
            string sectionName = GetSectionName();

            storage.WriteBoolean(sectionName, STR_IsAchieved, IsAchieved);                        
            storage.WriteDateTime(sectionName, STR_AchieveTime, AchieveTime);

            string s = GetSharingPlatformsString();
            storage.WriteString(sectionName, STR_SharedPlatforms, s);
        }

        public override string ToString()
        {
            return Name;
        }

        /// <summary>
        /// Calling it again moves AchieveTime to the time of the latest call.
        /// </summary>
        public void Achieve()
        {
            IsAchieved = true;
            AchieveTime = DateTime.UtcNow;
        }

        public bool WasSharedOn(string sharingProviderName)
        {
            return _SharedPlatforms.ContainsKey(sharingProviderName);
        }

        /// <summary>
        /// Duplicate names are ignored, so the saved string never repeats a provider.
        /// </summary>
        public void RegisterSharing(string sharingProviderName)
        {
            if (WasSharedOn(sharingProviderName))
                return;

            _SharedPlatforms.Add(sharingProviderName, sharingProviderName);
        }
        #endregion
    }
}
