/*
 * Declares a native COM interface whose calls take one or more document monikers, with per-file
 * flags and attribute records, and return verdicts or result codes. It also declares a Begin and
 * End pair that brackets save queries. The multi-file calls pass parallel arrays sized by a single
 * count, while the single-file calls pass one attribute record by reference. PreserveSig keeps
 * every HRESULT as an int.
 */
namespace DevExpress.CodeRush.Interop.VSIP {
    [System.Runtime.InteropServices.Guid("53544C4D-5984-11d3-a606-005004775ab1")]
    [System.Runtime.InteropServices.ComVisible(true)]
    [System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsQueryEditQuerySave2 {
        /// <summary>
        /// SizeParamIndex = 1 ties all three arrays to cFiles, so they are parallel: element i of
        /// the moniker, flag and attribute arrays describes the same file, and each array must hold
        /// cFiles entries. For three files, cFiles is 3 and every array has length 3. The verdict
        /// and the extra-information flags come back as two separate out values.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int QueryEditFiles(VSQueryEditFlags rgfQueryEdit, int cFiles, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] rgpszMkDocuments, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] VSQEQSFlags[] rgrgf, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] VSQEQS_FILE_ATTRIBUTE_DATA[] rgFileInfo, out VSQueryEditResult pfEditVerdict, out VSQueryEditResultFlags prgfMoreInfo);
        /// <summary>
        /// rgfQuerySave is a plain int, so its flags pass as raw bits. The arrays follow the same
        /// cFiles rule as QueryEditFiles, and a single out value carries the save result for the
        /// whole set.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int QuerySaveFiles(int rgfQuerySave, int cFiles, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType = System.Runtime.InteropServices.UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] rgpszMkDocuments, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] VSQEQSFlags[] rgrgf, [System.Runtime.InteropServices.In][System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex = 1)] VSQEQS_FILE_ATTRIBUTE_DATA[] rgFileInfo, out VSQuerySaveResult pdwQSResult);
        /// <summary>
        /// Single-file form: the attribute record goes by reference as a pointer to one structure
        /// rather than as an array.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int QuerySaveFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, VSQEQSFlags rgf, [System.Runtime.InteropServices.In] ref VSQEQS_FILE_ATTRIBUTE_DATA pFileInfo, out VSQuerySaveResult pdwQSResult);
        /// <summary>
        /// DeclareReloadableFile, DeclareUnreloadableFile and OnAfterSaveUnreloadableFile share one
        /// shape, which is one moniker, one flag set and one attribute record; only their slot
        /// position tells them apart.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DeclareReloadableFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, VSQEQSFlags rgf, [System.Runtime.InteropServices.In] ref VSQEQS_FILE_ATTRIBUTE_DATA pFileInfo);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DeclareUnreloadableFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, VSQEQSFlags rgf, [System.Runtime.InteropServices.In] ref VSQEQS_FILE_ATTRIBUTE_DATA pFileInfo);
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnAfterSaveUnreloadableFile([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, VSQEQSFlags rgf, [System.Runtime.InteropServices.In] ref VSQEQS_FILE_ATTRIBUTE_DATA pFileInfo);
        /// <summary>
        /// The result comes back as a 4-byte BOOL converted to bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int IsReloadable([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string pszMkDocument, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pbResult);
        /// <summary>
        /// BeginQuerySaveBatch and EndQuerySaveBatch carry no arguments or cookie, so any batch
        /// state lives on the object itself, and paired calls must go to the same instance.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int BeginQuerySaveBatch();
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int EndQuerySaveBatch();
    }
}
