/*
 * Collects overloads by calling a supplied getter and handing the result to a setter action; Stop
 * ends the collection.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Intellisense.UI {
    public interface IOverloadsCollector {
        void CollectOverloads(Func<IEnumerable<IMethod>> getOverloadsFunc, Action<IEnumerable<IMethod>> setOverloadsAction);
        void Stop();
    }
}
