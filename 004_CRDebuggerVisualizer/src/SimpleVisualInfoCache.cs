/*
 * Keeps visual infos in a list in the order they were added, and hands that list to the base
 * class's adornment and line-layout queries.
 */
using System.Collections.Generic;

namespace CR_DebuggerVisualizer
{
	class SimpleVisualInfoCache : VisualInfoCacheBase
	{
		private List<ElementVisualInfo> _VisualInfos = new List<ElementVisualInfo>();

		public override IEnumerable<ElementVisualInfo> GetVisualInfos()
		{
			return _VisualInfos;
		}

		public void AddVisualInfo(ElementVisualInfo info)
		{
			_VisualInfos.Add(info);
		}
	}
}
