using System.Runtime.InteropServices;
namespace DevExpress.ZenmeRix.Decompiler.Pdb {
  /// <summary>
  /// The runtime's metadata dispenser (CLSID_CorMetaDataDispenser), created through COM.
  /// </summary>
  [ComImport, Guid("E5CB7A31-7512-11d2-89CE-0080C792E5D8"), ClassInterface(ClassInterfaceType.None)]
  class CoMetaDataDispenserClass {
  }
}
