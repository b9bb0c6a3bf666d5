/*
 * Lists five answers: overwrite or skip, once or for all, or cancel.
 */
namespace CR_CodeCleanup
{
    public enum OverwriteDialogResult { Overwrite, OverwriteAll, Skip, SkipAll, Cancel }
}
