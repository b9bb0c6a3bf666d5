/*
 * Shared state passed to each search action, holding the solution, its cache, the progress sink,
 * fingerprint vectors with an int-keyed hash of them, and the clusters. SetData and GetData carry
 * any extra values by string key.
 */
using System.Collections.Generic;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.SearchActions {
  class DuplicateCodeSearcherActionContext {
    Dictionary<string, object> _Data;

    public SolutionElement Solution;
    public SolutionDuplicateCodeCache SolutionCache;
    public ITaskProgress Progress;

    public List<DuplicateCodeBlockFingerPrint> AllVectors;
    public Dictionary<int, List<DuplicateCodeBlockFingerPrint>> AllVectorsHash;
    public List<DuplicateCodeCluster> Clusters;

    public DuplicateCodeSearcherActionContext() {
      _Data = new Dictionary<string, object>();
    }

    public void SetData<T>(T data, string key) {
      // The indexer overwrites any value already stored under the same key.
      _Data[key] = data;
    }
    public T GetData<T>(string key) {
      object result;
      if(_Data.TryGetValue(key, out result))
        return (T)result;
      return default(T);
    }
  }
}
