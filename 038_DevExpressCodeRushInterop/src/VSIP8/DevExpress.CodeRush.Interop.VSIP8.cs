namespace DevExpress.CodeRush.Interop.VSIP8 {
    
    
    /// <summary>Used to signal what type of expansion function is encapsulated in an IVsExpansionFunction.</summary>
    public enum ExpansionFunctionType {
        
        /// <summary>List-based expansion.</summary>
        eft_List,
        
        /// <summary>Value-based expansion.</summary>
        eft_Value,
    }
    
    /// <summary>Tokens for which you can query Path information through IVsExpansionManager.</summary>
    public enum ExpansionToken {
        
        /// <summary>The "MyDocuments" folder.</summary>
        ET_MyDocs = 1,
        
        /// <summary>Root folder (parent of common7).</summary>
        ET_InstallRoot = 2,
    }
    
    /// <summary>This interface is optional but allows for further behavior refinement in the completion system. If specified, completion will query this interface from the completion set.</summary>
    [System.Runtime.InteropServices.GuidAttribute("3F710016-58D5-4887-AD76-936D1A45A588")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsCompletionSetEx {
        
        /// <summary>
        /// Every method in this interface uses PreserveSig. The int result is the raw HRESULT, and
        /// a failure code comes back as a value, not as a COMException. Callers must check it
        /// before they use any out value, because the out values are undefined on failure. The
        /// interface is IUnknown-based, so the runtime binds calls by vtable slot in declaration
        /// order. Moving, inserting or removing a method here shifts every later slot and calls the
        /// wrong native method without any error. The two colors are returned as unsigned 32-bit
        /// values for the item at iIndex.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetCompletionItemColor([System.Runtime.InteropServices.InAttribute()] int iIndex, out uint dwFGColor, out uint dwBGColor);
        
        /// <summary>
        /// The level is delivered through the out parameter. The return value is only the HRESULT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetFilterLevel(out int iFilterLevel);
        
        /// <summary>
        /// iSelectedItem is the index of the item selected at the moment the filter level is
        /// raised. The returned int is the HRESULT, not the new level; read the new level back with
        /// GetFilterLevel.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int IncreaseFilterLevel([System.Runtime.InteropServices.InAttribute()] int iSelectedItem);
        
        /// <summary>
        /// This mirrors IncreaseFilterLevel. The return value is an HRESULT and does not report the
        /// resulting level.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int DecreaseFilterLevel([System.Runtime.InteropServices.InAttribute()] int iSelectedItem);
        
        /// <summary>
        /// Both strings are passed as BSTRs. lCharactersToCompare limits how many characters take
        /// part in the comparison. The ordering comes back through plResult, not through the return
        /// value, which holds only the HRESULT. A failing code leaves plResult without meaning.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int CompareItems([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrSoFar, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrOther, [System.Runtime.InteropServices.InAttribute()] int lCharactersToCompare, out int plResult);
    }
    
    /// <summary>This interface must be implemented by the client that wants to receive notifications regarding IVsExpansions. Installation-level snippets are provided by default. Retrieve them through the IVsExpansionManager::EnumerateExpansions method. Alternatively, add session-level snippets through the responses from the expansion client's IVsExpansionClient::GetExpansionFunction method.</summary>
    [System.Runtime.InteropServices.GuidAttribute("9DD0F39A-9502-4068-93B7-B6ADAB33ECD8")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsExpansionClient {
        
        /// <summary>
        /// In this IUnknown-based interface the order of the methods fixes the vtable layout. These
        /// declarations must stay in this order so that they line up with the native interface the
        /// IDE calls. xmlFunctionNode is marshalled as a plain IUnknown, so the implementer
        /// receives an untyped COM object and has to query it for whatever interface it needs.
        /// pFunc is an out interface, and an implementation must assign it on every path, null
        /// included, before it returns. The result is the raw HRESULT because of PreserveSig.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetExpansionFunction([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.IUnknown)] object xmlFunctionNode, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFieldName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsExpansionFunction pFunc);
        
        /// <summary>
        /// The span is passed by reference to the native side, so the callee receives the caller's
        /// TextSpan and not a separate value. pBuffer is marshalled as an interface pointer to the
        /// text lines that contain the span.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int FormatSpan([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextLines pBuffer, [System.Runtime.InteropServices.InAttribute()] ref Microsoft.VisualStudio.TextManager.Interop.TextSpan ts);
        
        /// <summary>
        /// This method takes no arguments and returns only an HRESULT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int EndExpansion();
        
        /// <summary>
        /// SizeParamIndex=3 tells the marshaller to take the length of rgTypes from iCountTypes,
        /// the fourth parameter counting from zero. The count must therefore match the array. For
        /// example, two type strings need iCountTypes set to 2; a larger count would make the
        /// marshaller read past the array. Because the method is declared with PreserveSig, it
        /// returns the implementer's HRESULT as an int instead of throwing. An implementation
        /// should return that code directly rather than let a managed exception cross the COM
        /// boundary. The TextSpan is passed by reference, which is why it carries the ref modifier.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int IsValidType([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextLines pBuffer, [System.Runtime.InteropServices.InAttribute()] ref Microsoft.VisualStudio.TextManager.Interop.TextSpan ts, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType=System.Runtime.InteropServices.UnmanagedType.BStr, SizeParamIndex=3)] string[] rgTypes, [System.Runtime.InteropServices.InAttribute()] int iCountTypes);
        
        /// <summary>
        /// bstrKind is a single BSTR. Unlike IsValidType, this method takes no array and no count.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int IsValidKind([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextLines pBuffer, [System.Runtime.InteropServices.InAttribute()] ref Microsoft.VisualStudio.TextManager.Interop.TextSpan ts, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrKind);
        
        /// <summary>
        /// The session is handed in as an interface pointer. This call comes before the snippet
        /// text is inserted, and OnAfterInsertion comes after it.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnBeforeInsertion([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IVsExpansionSession pSession);
        
        /// <summary>
        /// The same session object is passed again once insertion has finished. Its HRESULT goes
        /// back to the caller unchanged.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnAfterInsertion([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IVsExpansionSession pSession);
        
        /// <summary>
        /// The TextSpan is passed by ref, so the caller supplies the span to use for placing the
        /// caret.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int PositionCaretForEditing([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextLines pBuffer, [System.Runtime.InteropServices.InAttribute()] ref Microsoft.VisualStudio.TextManager.Interop.TextSpan ts);
        
        /// <summary>
        /// Title and path arrive as BSTRs for the item chosen in the insertion UI.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnItemChosen([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszTitle, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string pszPath);
    }
    
    /// <summary>Exposes methods to enumerate through a list of code snippets.</summary>
    [System.Runtime.InteropServices.GuidAttribute("341E80BE-5B26-4dee-A111-32A8373D1B51")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsExpansionEnumeration {
        
        /// <summary>Returns the next item in the enumeration.</summary>
        /// <param name="celt">[in] The number of items to retrieve.</param>
        /// <param name="rgelt">[in] The array of VsExpansion items for the retrieved expansions.</param>
        /// <param name="pceltFetched">[out] The number of items actually retrieved.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Next([System.Runtime.InteropServices.InAttribute()] uint celt, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPArray, SizeParamIndex=0)] VsExpansion[] rgelt, out uint pceltFetched);
        
        /// <summary>Resets the enumeration to the first item in the enumeration.</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Reset();
        
        /// <summary>Retrieves a count of the number of expansions in the enumeration.</summary>
        /// <param name="pCount">[out] The number of expansions in the enumeration.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetCount(out uint pCount);
    }
    
    /// <summary>The IVsExpansionEvents interface is implemented by the IDE to receive notifications when code snippets are added through the Package Load Key (PLK), or for keybinding changes.</summary>
    [System.Runtime.InteropServices.GuidAttribute("08107089-905F-47ab-989F-E365C5087402")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsExpansionEvents {
        
        /// <summary>Notifies VsExpansionManager that code snippet schemas and XML files were added to the expansions folder (for example, using a PLK call).</summary>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnAfterSnippetsUpdate();
        
        /// <summary>The OnAfterSnippetsKeybindingChange method is called when the binding changes (used for shortcut keys like Tab/Tab).</summary>
        /// <param name="dwCmdGuid">[in] Identifies the command group that holds the Tab/Tab command.</param>
        /// <param name="dwCmdId">[in] Identifies the Tab/Tab command.</param>
        /// <param name="fBound">[in] true if command is bound; otherwise, false. </param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnAfterSnippetsKeyBindingChange([System.Runtime.InteropServices.InAttribute()] uint dwCmdGuid, [System.Runtime.InteropServices.InAttribute()] uint dwCmdId, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fBound);
    }
    
    /// <summary>The IVsExpansionFunction interface is implemented by objects that can provide additional information to the IVsExpansionClient on a field-by-field basis.</summary>
    [System.Runtime.InteropServices.GuidAttribute("563011A2-1611-48ed-B3B1-189060064F66")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsExpansionFunction {
        
        /// <summary>Returns the type of expansion provided by the expansion function.</summary>
        /// <param name="pFuncType">[out] Type that describes the expansion.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetFunctionType(out DevExpress.CodeRush.Interop.VSIP8.ExpansionFunctionType pFuncType);
        
        /// <summary>Returns the number of elements in the list, if the expansion provider is a list-provider.</summary>
        /// <param name="iCount">[out] The number of elements in the list.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetListCount(out int iCount);
        
        /// <summary>Returns the text of an element in the list.</summary>
        /// <param name="iIndex">[in] The index of the list element.</param>
        /// <param name="pbstrText">[out] The text of the list element.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetListText([System.Runtime.InteropServices.InAttribute()] int iIndex, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrText);
        
        /// <summary>Returns the default value of the expansion, if the expansion provider is a value-provider.</summary>
        /// <param name="bstrValue">[out] The default value of the expansion if it has one. This string is NULL if fHasDefaultValue is false.</param>
        /// <param name="fHasDefaultValue">[out] true if a default value exists; otherwise, false.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetDefaultValue([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string bstrValue, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool fHasDefaultValue);
        
        /// <summary>Notifies the expansion function that a given field has changed.</summary>
        /// <param name="bstrField">[in] The field changed.</param>
        /// <param name="fRequeryFunction">[out] true if the function should be queried again; otherwise, false.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int FieldChanged([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrField, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool fRequeryFunction);
        
        /// <summary>Queries the expansion function for the current value of the field.</summary>
        /// <param name="bstrValue">[out] The current value of the expansion, if it has one.</param>
        /// <param name="fHasCurrentValue">[out] true if current value exists; otherwise, false.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetCurrentValue([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string bstrValue, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool fHasCurrentValue);
        
        /// <summary>Releases the expansion function.</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ReleaseFunction();
    }
    
    /// <summary>The IVsExpansionManager interface provides an entry point for the language service to interact with an expansion.</summary>
    [System.Runtime.InteropServices.GuidAttribute("CA09E5EA-FEE7-4b52-AFE6-8EA2EC53F681")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsExpansionManager {
        
        /// <summary>Enumerates all the expansions in a given language.</summary>
        /// <param name="guidLang">[in] GUID of the language to query for expansions, or GUID_NULL for all languages.</param>
        /// <param name="fShortCutOnly">[in] true selects only shortcut expansions. false also includes surround-with and refactoring expansions.</param>
        /// <param name="bstrTypes">[in] List of strings for specific types to return; NULL for all types.</param>
        /// <param name="iCountTypes">[in] Count of the number of items in the bstrTypes array (0 for all types).</param>
        /// <param name="fIncludeNULLType">[in] true to return empty/null types; otherwise, false.</param>
        /// <param name="fIncludeDuplicates">[in] true to return items with the same title. If false, the system filters out items with the same title, returning only a single instance.</param>
        /// <param name="pEnum">[out] Corresponds to the address of a variable that receives an IVsExpansionEnumeration interface pointer.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int EnumerateExpansions([System.Runtime.InteropServices.InAttribute()] System.Guid guidLang, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fShortCutOnly, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType=System.Runtime.InteropServices.UnmanagedType.BStr, SizeParamIndex=3)] string[] bstrTypes, [System.Runtime.InteropServices.InAttribute()] int iCountTypes, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fIncludeNULLType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fIncludeDuplicates, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out IVsExpansionEnumeration pEnum);
        
        /// <summary>Invokes the insertion user interface.</summary>
        /// <param name="pView">[in] The current IVsTextView being used in the editor.</param>
        /// <param name="pClient">[in] The expansion client.</param>
        /// <param name="guidLang">[in] The language to query for expansions. </param>
        /// <param name="bstrTypes">[in] List of strings of specific types to return; NULL for all types.</param>
        /// <param name="iCountTypes">[in] Count of items in the bstrTypes array (0 for all types).</param>
        /// <param name="fIncludeNULLType">[in] true to return empty/null types; otherwise, false.</param>
        /// <param name="bstrKinds">[in] List of strings of specific kinds to return; NULL for all kinds.</param>
        /// <param name="iCountKinds">[in] Count of items in the bstrKinds array (0 for all kinds).</param>
        /// <param name="fIncludeNULLKind">[in] true to return empty/null kinds; otherwise, false.</param>
        /// <param name="bstrPrefixText">[in] Text to use as a prefix for searches. </param>
        /// <param name="bstrCompletionChar">[in] Completion character (if any) that triggered the UI.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int InvokeInsertionUI([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextView pView, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IVsExpansionClient pClient, [System.Runtime.InteropServices.InAttribute()] System.Guid guidLang, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType=System.Runtime.InteropServices.UnmanagedType.BStr, SizeParamIndex=4)] string[] bstrTypes, [System.Runtime.InteropServices.InAttribute()] int iCountTypes, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fIncludeNULLType, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPArray, ArraySubType=System.Runtime.InteropServices.UnmanagedType.BStr, SizeParamIndex=7)] string[] bstrKinds, [System.Runtime.InteropServices.InAttribute()] int iCountKinds, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fIncludeNULLKind, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrPrefixText, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrCompletionChar);
        
        /// <summary>Retrieves an expansion path and title based on a keyboard shortcut.</summary>
        /// <param name="pClient">[in] Expansion client.</param>
        /// <param name="guidLang">[in] The language to query for the expansion.</param>
        /// <param name="szShortcut">[in] The keyboard shortcut to use for the query.</param>
        /// <param name="pView">[in] The current IVsTextView being used in the editor.</param>
        /// <param name="pts">[in] Specifies the minimum and maximum line and index values within a text range.</param>
        /// <param name="fShowUI">[in] If true and more than one expansion matches, the insertion UI is shown with the shortcut as the prefix.</param>
        /// <param name="pszExpansionPath">[out] If UI was not shown, this contains the expansion path. Otherwise, it will be NULL.</param>
        /// <param name="pszTitle">[out] If UI was not shown, this contains the title for the expansion.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetExpansionByShortcut([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] IVsExpansionClient pClient, [System.Runtime.InteropServices.InAttribute()] System.Guid guidLang, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.LPWStr)] string szShortcut, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] Microsoft.VisualStudio.TextManager.Interop.IVsTextView pView, [System.Runtime.InteropServices.InAttribute()] ref Microsoft.VisualStudio.TextManager.Interop.TextSpan pts, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] bool fShowUI, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pszExpansionPath, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pszTitle);
        
        /// <summary>Returns the path of an integrated development environment (IDE) folder based on its enumerated token value.</summary>
        /// <param name="token">[in] The folder path requested.</param>
        /// <param name="pbstrPath">[out] The string returned that describes the path.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetTokenPath([System.Runtime.InteropServices.InAttribute()] DevExpress.CodeRush.Interop.VSIP8.ExpansionToken token, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrPath);
        
        /// <summary>Returns true if the Tab+Tab shortcut key is bound; otherwise, false.</summary>
        /// <param name="fBound">[out] true if the Tab+Tab key binding is bound, or false otherwise.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetSnippetShortCutKeybindingState([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool fBound);
    }
    
    /// <summary>The IVsExpansionSession interface is supplied by the expansion manager for the client to drive an expansion.</summary>
    [System.Runtime.InteropServices.GuidAttribute("3DFA7603-3B51-4484-81CD-FF1470123C7C")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsExpansionSession {
        
        /// <summary>Notifies the expansion manager that the expansion session should be ended.</summary>
        /// <param name="fLeaveCaret">[out] Specifies an action to take when the session ends.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int EndCurrentExpansion([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool fLeaveCaret);
        
        /// <summary>Tells the Expansion Manager to move the caret to the next expansion field.</summary>
        /// <param name="fCommitIfLast">[out] Indicates what to do when the last expansion field is reached. </param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GoToNextExpansionField([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool fCommitIfLast);
        
        /// <summary>Tells the Expansion Manager to move the caret to the previous expansion field.</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GoToPreviousExpansionField();
        
        /// <summary>Gets the value of the expansion field.</summary>
        /// <param name="bstrFieldName">[in] The field name of the expansion.</param>
        /// <param name="pbstrValue">[out] The value of the expansion field.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetFieldValue([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFieldName, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrValue);
        
        /// <summary>Sets the default value for a field of the expansion.</summary>
        /// <param name="bstrFieldName">[in] The field name of the expansion.</param>
        /// <param name="bstrNewValue">[in] The new value of the field.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetFieldDefault([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrFieldName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNewValue);
        
        /// <summary>Gets a text span that describes the expansion field.</summary>
        /// <param name="bstrField">[in] The field name of the expansion.</param>
        /// <param name="ptsSpan">[out] A text span that describes the expansion.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetFieldSpan([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrField, out Microsoft.VisualStudio.TextManager.Interop.TextSpan ptsSpan);
        
        /// <summary>Retrieves the XmlDoc node for the snippet header information.</summary>
        /// <param name="bstrNode">[in] The string that represents the name of the header node to locate (for example, //Header/Title).</param>
        /// <param name="pNode">[out] Pointer to an XmlDoc node containing snippet header information.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetHeaderNode([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNode, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out object pNode);
        
        /// <summary>Retrieves the XmlDoc node for the snippet declaration information.</summary>
        /// <param name="bstrNode">[in] The string that represents the name of the declaration node to locate (for example, //Declarations/Literal/Maximum).</param>
        /// <param name="pNode">[out] Pointer to an XmlDoc node containing snippet declaration information.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetDeclarationNode([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNode, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out object pNode);
        
        /// <summary>Retrieves the XmlDoc node for the snippet information.</summary>
        /// <param name="bstrNode">[in] The string that represents the name of the snippet node to locate (for example, //Template/Code).</param>
        /// <param name="pNode">[out] Pointer to an XmlDoc node containing snippet information.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetSnippetNode([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string bstrNode, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out object pNode);
        
        /// <summary>Gets the text-span coordinates of the snippet.</summary>
        /// <param name="pts">[out] A Text-span describing the area inside the editor where this snippet's begin and end markers are. Inside the editor the snippet itself appears.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetSnippetSpan(out Microsoft.VisualStudio.TextManager.Interop.TextSpan pts);
        
        /// <summary>Sets the end span of the snippet.</summary>
        /// <param name="ts">[in] A Text-span describing the end span of the snippet.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int SetEndSpan([System.Runtime.InteropServices.InAttribute()] Microsoft.VisualStudio.TextManager.Interop.TextSpan ts);
        
        /// <summary>Gets the end span of the snippet.</summary>
        /// <param name="pts">[out] A Text-span describing the end span of the snippet.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetEndSpan(out Microsoft.VisualStudio.TextManager.Interop.TextSpan pts);
    }
    
    /// <summary>The IVsFontAndColorCacheManager interface determines whether caching a particular font or category should be enabled in the Text Editor, as well as to clear and refresh caches as appropriate.</summary>
    [System.Runtime.InteropServices.GuidAttribute("55D3D8C8-F08C-4b31-B70D-FCC52468A5B2")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsFontAndColorCacheManager {
        
        /// <summary>Determines whether a cache currently has entries in it.</summary>
        /// <param name="rguidCategory">[in] Identifies the category to check.</param>
        /// <param name="pfHasData">[out] true if the cache has entries; otherwise, false.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int CheckCache([System.Runtime.InteropServices.InAttribute()] ref System.Guid rguidCategory, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfHasData);
        
        /// <summary>Clears the cache of a single category.</summary>
        /// <param name="rguidCategory">[in] Reference to a category in the font and color service or in a language service.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ClearCache([System.Runtime.InteropServices.InAttribute()] ref System.Guid rguidCategory);
        
        /// <summary>Refreshes a particular cache, clearing it and then pre-caching all the items in it.</summary>
        /// <param name="rguidCategory">[in] Identifies which category to refresh.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int RefreshCache([System.Runtime.InteropServices.InAttribute()] ref System.Guid rguidCategory);
        
        /// <summary>Determines whether a specific category should be pre-cached when caching is enabled.</summary>
        /// <param name="rguidCategory">[in] Identifies the category to check.</param>
        /// <param name="pfCacheable">[out] true if the category is pre-cached; otherwise, false.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int CheckCacheable([System.Runtime.InteropServices.InAttribute()] ref System.Guid rguidCategory, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfCacheable);
        
        /// <summary>Clears the cache for everything.</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int ClearAllCaches();
    }
    
    /// <summary>The IVsHiColorItem exposes a single method for retrieving a particular color for an item.</summary>
    [System.Runtime.InteropServices.GuidAttribute("16C240B3-4773-43c2-932A-1E8DD2F6F0F8")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsHiColorItem {
        
        /// <summary>Returns the color for a particular element.</summary>
        /// <param name="cdElement">[in] The color data element to return.</param>
        /// <param name="pcrColor">[out] Color for the specific element.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetColorData(int cdElement, out uint pcrColor);
    }
    
    /// <summary>The IVsInsertionUI interface represents the expansion insertion user interface.</summary>
    [System.Runtime.InteropServices.GuidAttribute("BB73A6E1-B824-42a1-9AB1-2F254386DFFC")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsInsertionUI {
        
        /// <summary>Gets an identifying value that uniquely identifies a window.</summary>
        /// <param name="hwnd">[out] HWND associated with IVsInsertionUI.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetWindowHandle(out nint hwnd);
        
        /// <summary>Instructs the inserted UI to hide itself.</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int Hide();
    }
    
    /// <summary>When implemented, this interface allows a Smart Tag User Interface (UI) to retrieve the necessary data for display.</summary>
    [System.Runtime.InteropServices.GuidAttribute("8C2A8A68-8844-4e55-B0A1-805B4DA0DEB2")]
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    [System.Runtime.InteropServices.InterfaceTypeAttribute(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
    public interface IVsSmartTagData {
        
        /// <summary>Gets the index of the smart tag icon in the smart tag image list.</summary>
        /// <param name="piIndex">[out] The index of the icon.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetImageIndex(out int piIndex);
        
        /// <summary>Retrieves the information necessary to show the context menu for the Smart Tag.</summary>
        /// <param name="guidID">[out] The GUID of the Visual Studio IDE command group for the shortcut menu that appears when the menu chrome is clicked. </param>
        /// <param name="nMenuID">[out] The ID of the menu to display if the menu chrome is present.</param>
        /// <param name="pCmdTarget">[out] The concomitant IOleCommandTarget.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetContextMenuInfo(out System.Guid guidID, out int nMenuID, [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Interface)] out DevExpress.CodeRush.Interop.OLE.IOleCommandTarget pCmdTarget);
        
        /// <summary>Retrieves the range corresponding to the text for which a smart context is being shown. If the actual buffer changes (for example, the user makes an actual document edit), then the smart tags are dismissed. Anything else (moving the caret, typing within someone else's range, and so on) does not dismiss the smart tag, but this information can be used to show/hide the smart tags.</summary>
        /// <param name="piPos">[out] The start of the range to be captured, measured in characters.</param>
        /// <param name="piLength">[out] The length of the range to be captured, measured in characters.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetContextStream(out int piPos, out int piLength);
        
        /// <summary>Notifies the smart tag that it is being destroyed (for example, to implement a close action).</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnDismiss();
        
        /// <summary>Notifies the smart tag that it was activated through an UI action (for example, if the user clicks on it or the smart tag Menu Chrome).</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int OnInvocation();
        
        /// <summary>Notifies the smart tag that new UI-related data may be available.</summary>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int UpdateView();
        
        /// <summary>Retrieves the time delay, in milliseconds, for the smart tag before it is hidden.</summary>
        /// <param name="piTime">[out] The time, in milliseconds.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetTimerInterval(out int piTime);
        
        /// <summary>Identifies where the dropdown arrow button for the smart tag menu chrome should be displayed.</summary>
        /// <param name="pfIsLeftJustified">[out] True if dropdown arrow button should be left-justified; false otherwise.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int IsLeftJustified([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Bool)] out bool pfIsLeftJustified);
        
        /// <summary>Retrieves the tip text for the smart tag.</summary>
        /// <param name="pbstrTipText">[out] The tip text.</param>
        /// <returns>If successful, returns S_OK. If unsuccessful, returns an OLE-defined error code.</returns>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.PreserveSig)]
        int GetTipText([System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] out string pbstrTipText);
    }
}
