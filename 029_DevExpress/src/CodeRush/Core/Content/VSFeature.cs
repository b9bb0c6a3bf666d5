namespace DevExpress.CodeRush.Core.Content {
    using System.ComponentModel;

    /// <summary>
    /// A feature of the host IDE that the core can run in its place, such as one of the IDE's own
    /// refactorings. Execute runs it only while it is available.
    /// </summary>
    [EditorBrowsable(EditorBrowsableState.Never)]
    public abstract class VSFeature {
        public abstract bool IsAvailable();
        public abstract bool ExecuteCore();
        /// <summary>
        /// False when the feature is not available; else what ExecuteCore returns.
        /// </summary>
        public bool Execute() {
            if (!IsAvailable())
                return false;
            return ExecuteCore();
        }
    }
}
