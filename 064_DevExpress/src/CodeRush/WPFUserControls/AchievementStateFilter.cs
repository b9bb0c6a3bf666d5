namespace DevExpress.CodeRush.WPFUserControls {
    /// <summary>Which achievements the host lists: all, the opened ones, or the next ones to open.</summary>
    public enum AchievementStateFilter {
        All,
        Opened,
        Next
    }

    /// <summary>Which of the host's filter entries (All, Opened, Next) are shown.</summary>
    public class AchievementsDisplayOptions {
        public bool All { get; set; }
        public bool Opened { get; set; }
        public bool Next { get; set; }
    }
}
