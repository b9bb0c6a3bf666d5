/*
 * Declares an updater contract with paired parameterless initialize and finalize methods.
 */
namespace DevExpress.CodeRush.Update {
    public interface IUpdater {
        void InitializeUpdater();
        void FinalizeUpdater();
    }
}
