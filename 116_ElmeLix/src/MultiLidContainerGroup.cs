/*
 * Collects multi-document containers in the order they are added and exposes them as a typed
 * array. Close asks the engine plugin to close the group and does nothing without an engine.
 */
using System.Collections;

using DevExpress.CodeRush.Core;

namespace ElmeLix
{
  public class MultiLidContainerGroup : IMultiLidContainerGroup
  {
    private MultiDocumentLidEnginePlugIn _Engine;
    private ArrayList _Containers;

    public MultiLidContainerGroup(MultiDocumentLidEnginePlugIn engine)
    {
      _Engine = engine;
      _Containers = new ArrayList();
    }

    public void Add(IMultiDocumentLinkedIdentifierContainter container)
    {
      _Containers.Add(container);
    }

    public void Close()
    {
      if (_Engine == null)
        return;

      _Engine.CloseMultiLidContainerGroup();
    }
    public IMultiDocumentLinkedIdentifierContainter[] Containers
    {
      // Each read builds a new array, so changing it doesn't alter the stored list.
      get{ return (IMultiDocumentLinkedIdentifierContainter[])_Containers.ToArray(typeof(IMultiDocumentLinkedIdentifierContainter));}
    }

  }
}
