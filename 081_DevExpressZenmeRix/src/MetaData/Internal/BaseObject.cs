/*
 * Base class whose virtual GetTotalMemory delegates to MemoryHelper.GetObjectFieldSize for the
 * instance.
 */
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal class BaseObject
	{
		internal virtual int GetTotalMemory()
		{
			return MemoryHelper.GetObjectFieldSize(this);
		}
	}
}
