/*
 * Gives derived objects lazy, one-time loading: DemandLoad runs the abstract Load under a lock on
 * the instance, then marks it loaded and calls OnLoaded. MarkUnloaded allows a later reload.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal abstract class LODObject : BaseObject
	{
		private enum State
		{
			NotLoaded,
			Loading,
			Loaded
		}
		private LODObject.State m_State;
		protected abstract void Load();
		protected void DemandLoad()
		{
			lock (this)
			{
				// A re-entrant DemandLoad from inside Load finds Loading and returns at once,
				// because the monitor lets the same thread back in.
				if (this.m_State == LODObject.State.NotLoaded)
				{
					this.m_State = LODObject.State.Loading;
					try
					{
						this.Load();
					}
					finally
					{
						// Because this runs in finally, a Load that throws still ends Loaded and
						// still calls OnLoaded, so no retry happens without MarkUnloaded.
						this.m_State = LODObject.State.Loaded;
						this.OnLoaded();
					}
				}
			}
		}
		protected virtual void OnLoaded()
		{
		}
		protected void MarkUnloaded()
		{
			this.m_State = LODObject.State.NotLoaded;
		}
	}
}
