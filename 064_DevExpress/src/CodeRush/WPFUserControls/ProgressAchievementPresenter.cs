/*
 * Achievement presenter that adds a ProgressPercent dependency property for IHasProgress and uses
 * its own default style key.
 */
using System.Windows;
using DevExpress.ZenmeRix.Achievements;

namespace DevExpress.CodeRush.WPFUserControls {
    public class ProgressAchievementPresenter : AchievementPresenter, IHasProgress {
        public ProgressAchievementPresenter() {
            // Overrides the key set by the base constructor, which runs first, so this type's own
            // style is used.
            DefaultStyleKey = typeof(ProgressAchievementPresenter);
        }
        #region props
        public double ProgressPercent {
            get { return (double)GetValue(ProgressPercentProperty); }
            set { SetValue(ProgressPercentProperty, value); }
        }
        #endregion

        public static readonly DependencyProperty ProgressPercentProperty = DependencyProperty.Register("ProgressPercent", typeof(double), typeof(ProgressAchievementPresenter), null);
    }
}
