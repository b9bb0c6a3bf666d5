using System;
using System.ComponentModel;
                        
namespace DevExpress.ZenmeRix.MetaData {

                        
	#region ScopeOptions
	/// <summary>
	/// A flags enum, so values combine with bitwise OR. For example, LoadAssemblyReferences |
	/// LoadInternalElements = 1 | 4 = 5.
	/// </summary>
	[
		Flags
	]
	public enum ScopeOptions {
		None					= 0,
		/// <summary>
		/// Requests that the assemblies referenced by the scope are loaded too.
		/// </summary>
		LoadAssemblyReferences	= 1,
		OpenLocal				= 2,
		/// <summary>
		/// Internal members are loaded only when this flag is set. See
		/// IMetaDataScope.LoadInternalMembers.
		/// </summary>
		LoadInternalElements	= 4,
		[EditorBrowsable(EditorBrowsableState.Never)]
		LoadPrivateElements		= 8,
		[EditorBrowsable(EditorBrowsableState.Never)]
		LoadInvalidTypes		= 10,
		[EditorBrowsable(EditorBrowsableState.Never)]
		LoadMethodBodies		= 32,
		[EditorBrowsable(EditorBrowsableState.Never)]
		SkipInstructionArgumentsParsing = 64,
		[EditorBrowsable(EditorBrowsableState.Never)]
		LoadImplAttributeArguments = 128,
		///<summary>
		///PRIVATE!!
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		SkipLoadingTypeDefCore	= 256,
		///<summary>
		///PRIVATE!!
		///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		RaiseTypeDefRowLoadedEvent = 512,
		[EditorBrowsable(EditorBrowsableState.Never)]
		RaiseMemberDefRowLoadedEvent = 1024,
		/// <summary>
		/// Marks a scope that a resolver opened on demand for a reference of another scope.
		/// </summary>
		Partial = 2048,
		/// <summary>
		/// The options an assembly model is loaded with when none are given.
		/// </summary>
		Default = None,
		/// <summary>
		/// Everything an assembly model shows: internal, private and invalid types too.
		/// </summary>
		Full = LoadInternalElements | LoadPrivateElements | LoadInvalidTypes,
		/// <summary>
		/// Together with UseDefaultDocCommentLoader the bits of LoadInvalidTypes.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		AllExtensionMethods = 2,
		[EditorBrowsable(EditorBrowsableState.Never)]
		UseDefaultDocCommentLoader = 8,
	}
	#endregion
	
}
