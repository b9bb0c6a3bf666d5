using System;

namespace DevExpress.CodeRush.Core {
  public partial class DecoupledStorage {
    /// <summary>
    /// Loads an object saved by SaveSerializedXml; a file of the older binary form loads with no binder.
    /// </summary>
    public object LoadSerializedXml(string fileName, Type type)
    {
      return LoadSerializedXml(fileName, type, null);
    }
  }
}
