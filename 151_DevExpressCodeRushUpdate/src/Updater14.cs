/*
 * Implements IUpdater by adding an open-window handler through UpdaterHelper on initialize and
 * removing it on finalize.
 */
namespace DevExpress.CodeRush.Update
{
	public class Updater14 : IUpdater
	{
		public void FinalizeUpdater()
		{
			UpdaterHelper.RemoveHandlerToOpenWindow();
		}

		public void InitializeUpdater()
		{
			UpdaterHelper.AddHandlerToOpenWindow();
		}
	}
}
