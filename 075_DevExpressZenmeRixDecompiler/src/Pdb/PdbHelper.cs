/*
 * Reads debug symbols for one module path through System.Diagnostics.SymbolStore. GetSymReader
 * lazily opens the module's metadata scope with the COM dispenser, hands the import pointer to
 * SymBinder.GetReader and caches the resulting reader for all later calls. GetLocalVariablesNames
 * and GetMethodOffsets look a method up by metadata token, and they turn a missing reader or
 * method, or any exception, into null or empty results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.SymbolStore;
using System.Runtime.InteropServices;
using DevExpress.ZenmeRix.MetaData;
namespace DevExpress.ZenmeRix.Decompiler.Pdb {
  public class PdbHelper {
    string _Path;
    /// <summary>
    /// Starts empty and is passed to SymBinder.GetReader as the search path.
    /// </summary>
    string _ProjectRoot;
    ISymbolReader _SymReader;

    [DllImport("ole32.dll")]
    public static extern int CoCreateInstance([In] ref Guid rclsid, [In, MarshalAs(UnmanagedType.IUnknown)] Object pUnkOuter, [In] UInt32 dwClsContext, [In] ref Guid riid, [Out, MarshalAs(UnmanagedType.Interface)] out Object ppv);

    public PdbHelper(string path) {
      _Path = path;
      _ProjectRoot = string.Empty;
    }
    [System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityAction.Demand, Flags = System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode)]
    private ISymbolReader GetSymReader() {
      if(string.IsNullOrEmpty(_Path)) return null;
      // The reader is cached, so a SetProjectRoot call made after the first successful load has no
      // effect.
      if(_SymReader != null) return _SymReader;
      Guid IID_IMetaDataImport = new Guid(0x7DAC8207, 0xD3AE, 0x4C75, 0x9B, 0x67, 0x92, 0x80, 0x1A, 0x49, 0x7D, 0x44);
      IMetaDataDispenser r = (IMetaDataDispenser)(new CoMetaDataDispenserClass());
      IntPtr unk = IntPtr.Zero;
      r.OpenScope(_Path, 0x00000000 /* read */, ref IID_IMetaDataImport, out unk);
      SymBinder bind = new SymBinder();
      try {
        _SymReader = bind.GetReader(unk, _Path, _ProjectRoot);
      } finally {
        // Releases the pointer from OpenScope in finally, so the reference is dropped whether
        // GetReader succeeds or throws.
        if(unk != IntPtr.Zero) Marshal.Release(unk);
      }
      return _SymReader;
    }

    /// <summary>
    /// Adds only the locals declared directly in this scope and does not descend into its children.
    /// </summary>
    void GetVariablesFromScope(ISymbolScope scope, List<string> result) {
      if(scope == null) return;
      var vars = scope.GetLocals();
      for(int i = 0; i < vars.Length; i++) {
        result.Add(vars[i].Name);
      }
    }
    public List<string> GetLocalVariablesNames(IMethodInfo info) {
      try {
        if(info == null) return null;
        ISymbolReader reader = GetSymReader();
        if(reader == null) return null;
        int token = Convert.ToInt32(info.Token);
        SymbolToken st = new SymbolToken(token);
        ISymbolMethod method = reader.GetMethod(st);
        if(method == null) return null;
        ISymbolScope rootScope = method.RootScope;
        if(rootScope == null) return null;

        var result = new List<string>();
        GetVariablesFromScope(rootScope, result);
        // Only the root scope and its direct children are visited.
        foreach(ISymbolScope scope in rootScope.GetChildren()) {
          GetVariablesFromScope(scope, result);
        }
        return result;
      } catch {
        return null;
      }
    }
    /// <summary>
    /// All out arrays are null and firstFileUrl is empty when there is no reader or method, or when
    /// an exception occurs. Otherwise the arrays are sized by SequencePointCount and filled in
    /// parallel, so index i across them describes one sequence point. firstFileUrl comes only from
    /// the first point's document.
    /// </summary>
    public void GetMethodOffsets(int tokenValue, out int[] offsets, out int[] startColumns, out int[] endColumns, out int[] startRows, out int[] endRows, out string firstFileUrl) {
      offsets = null;
      startColumns = null;
      endColumns = null;
      startRows = null;
      endRows = null;
      firstFileUrl = string.Empty;
      try {
        ISymbolReader reader = GetSymReader();
        if(reader == null) return;
        SymbolToken st = new SymbolToken(tokenValue);
        ISymbolMethod method = reader.GetMethod(st);
        if(method == null) return;
        int count = method.SequencePointCount;
        ISymbolDocument[] docs = new ISymbolDocument[count];
        offsets = new int[count];
        startColumns = new int[count];
        endColumns = new int[count];
        startRows = new int[count];
        endRows = new int[count];
        method.GetSequencePoints(offsets, docs, startRows, startColumns, endRows, endColumns);
        if(docs != null && docs.Length > 0 && docs[0] != null)
          firstFileUrl = docs[0].URL;
      } catch {
      }
    }

    public void SetProjectRoot(string rootFolder) {
      _ProjectRoot = rootFolder;
    }
  }
}
