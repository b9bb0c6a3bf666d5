/*
 * Typed list of StandardPlugIn objects over CollectionBase; Contains scans linearly comparing with
 * ==, and the indexer casts the stored element back to StandardPlugIn.
 */
namespace DevExpress.CodeRush.PlugInCore{
	public class StandardPlugInCollection: System.Collections.CollectionBase{
		public void Add(StandardPlugIn aStandardPlugIn){
			this.InnerList.Add(aStandardPlugIn);
		}
		public void Remove(StandardPlugIn aStandardPlugIn) {
			this.InnerList.Remove(aStandardPlugIn);
		}
		public bool Contains(StandardPlugIn aStandardPlugIn) {
			foreach(StandardPlugIn plugIn in this) {
				if (plugIn == aStandardPlugIn)
					return true;
			}
			return false;
		}
		public StandardPlugIn this[int aIndex] {
			get {return (StandardPlugIn)InnerList[aIndex];}
		}

    }
}
