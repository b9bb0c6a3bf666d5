/*
 * Plug-in provider in the "Achievements" extension category that collects achievements by raising
 * events. GetAchievements raises CheckAchievements with a single argument object, so every
 * subscribed handler adds to the same collection, and the result is copied into a new array.
 * IsLanguageSupported lets LanguageSupported handlers reject a language and treats it as supported
 * by default. The designer-style constructor adds the provider to an optional container and
 * creates a components container that Dispose releases.
 */
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements
{
    public class AchievementProvider : ProviderBase
    {
        private System.ComponentModel.Container components;

        public AchievementProvider()
            : this(null) { }

        public AchievementProvider(IContainer container)
        {
            if (container != null)
                container.Add(this);

            this.InitializeComponent();
        }

        #region Designer code
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }
        #endregion

        #region Internal stuff
        /// <summary>
        /// Returns an empty array when nothing is subscribed, so callers never get null.
        /// </summary>
        protected Achievement[] OnGetAchievements()
        {
            if (this.CheckAchievements == null)
                return new Achievement[0];
            CheckAchievementsEventArgs e = new CheckAchievementsEventArgs();
            this.CheckAchievements(e);

            List<Achievement> achievements = new List<Achievement>(e.Achievements);
            return achievements.ToArray();
        }

        public override bool IsLanguageSupported(string languageID)
        {
            LanguageSupportedEventArgs e = GetLanguageSupportedArgs(languageID);
            // Handled starts as true, so a language counts as supported unless a handler clears
            // it.
            e.Handled = true;

            if (LanguageSupported != null)
                LanguageSupported(e);

            return e.Handled;
        }
        #endregion

        #region Public methods
        public Achievement[] GetAchievements()
        {
            return OnGetAchievements();
        }
        #endregion

        #region Extension support
        /// <summary>
        /// AchievementServices finds providers by this same "Achievements" string.
        /// </summary>
        protected internal override string ExtensionCategory { get { return "Achievements"; } }
        #endregion

        #region Events
        [Category("Achievement"), Description("Handle this event to search for achievenents.")]
        public event GetAchievementsEventHandler CheckAchievements;

        [Category("CodeIssue"), Description("Handle this optional event if you want to restrict your achievement to one or more programming languages.If you do not handle this event, your achievement provider will be available in all programming languages.")]
        public event LanguageSupportedEventHandler LanguageSupported;
        #endregion
    }
}
