/*
 * Service front end for achievements that forwards every query to one static IAchievementEngine
 * shared by all instances. Reading Engine while it is unset asks the CodeRush loader to demand the
 * "Achievements" service and logs an error if the demand reports failure. It then returns whatever
 * the field holds, which may still be null. Every forwarding member treats a null engine as no
 * achievements or as disabled. Providers lists the registered plug-in extensions of the same
 * category, and FindAchievement filters the engine's achievements by exact name.
 */
using System;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Common;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.Diagnostics;

namespace DevExpress.ZenmeRix.Achievements
{
    public interface IAchievementEngine : IService
    {
        Achievement[] GetAchievements(Predicate<Achievement> check);
        Achievement[] GetAchievements();

        bool IsEnabled { get; }
    }

    public class AchievementServices : Service, IAchievementEngine
    {
        private const string ExtensionName = "Achievements";
        
        /// <summary>
        /// Static, so every AchievementServices instance shares it; it is assigned through the
        /// Engine setter.
        /// </summary>
        private static IAchievementEngine _Engine;

        #region properties
        protected internal override string Name
        {
            get { return ExtensionName; }
        }

        internal static IAchievementEngine Engine
        {
            get
            {
                if(_Engine == null)
                {
                    DevExpress.CodeRush.Common.DemandResult result = 
                        DevExpress.CodeRush.Core.CodeRush.LoaderEngine.DemandService(ExtensionName);
                    
                    // Failed is tested as a flag bit, so it is caught even when other result flags
                    // are set with it.
                    if((result & DevExpress.CodeRush.Common.DemandResult.Failed) == DevExpress.CodeRush.Common.DemandResult.Failed)
                        Log.SendErrorWithStackTrace("Attempt to demand AchievementServices has failed.");
                }
                return _Engine;
            }
            set
            {
                // Replacing one engine with another throws, but assigning null is always allowed,
                // so a reset must come before a new engine is set.
                if(_Engine != null && value != null)
                    throw new InvalidOperationException("AchievementServices.Engine is already set.");
                _Engine = value;
            }
        }

        public AchievementServices() 
        {}
        #endregion

        #region IAchievementEngine impl
        public Achievement[] GetAchievements(Predicate<Achievement> check)
        {
            if(Engine == null)
                return new Achievement[0];
            return Engine.GetAchievements(check);
        }

        public Achievement[] GetAchievements()
        {
            if (Engine == null)
                return new Achievement[0];
            return Engine.GetAchievements();
        }
        #endregion

        #region public

        public AchievementProvider[] Providers 
        {
            get
            {
                PlugInExtension[] pvds = DevExpress.CodeRush.Core.CodeRush.PlugInExtensions[ExtensionName];
                AchievementProvider[] providers = ArrayEx.Convert<PlugInExtension, AchievementProvider>(pvds);
                return providers;
            }
        }
        
        public bool IsEnabled
        {
            get
            {
                return Engine != null ? Engine.IsEnabled : false;
            }
        }

        public Achievement FindAchievement(string name)
        {
            Achievement[] achievements = GetAchievements(new Predicate<Achievement>(
                delegate(Achievement ach)
                {
                    // The comparison is case-sensitive, and null entries are skipped rather than
                    // dereferenced.
                    return ach != null && string.Compare(ach.Name, name, false) == 0;
                }));
            // When several achievements match, the first one the engine returns wins; no match
            // gives null.
            if(achievements == null || achievements.Length == 0)
                return null;
            return achievements[0];
        }
        #endregion
    }
}
