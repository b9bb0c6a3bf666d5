/*
 * Describes a method member, and through IMethodSpecInfo a generic method instantiation. Besides
 * its flags and visibility, a method lists the properties and events it is linked to, with flags
 * for its accessor role. For low-level callers it exposes its signature and body data: the code
 * address, local variable signatures, IL instructions, exception handlers and raw body bytes.
 */
using System.ComponentModel;
using DevExpress.ZenmeRix.MetaData.Signatures;
using System.Collections.Generic;
using System.Reflection;
                        
namespace DevExpress.ZenmeRix.MetaData {
    #region IMethodInfo
    /// <summary>
    /// Inheriting IGenericsSupporter makes GenericArguments and IsGenericDefinition apply to
    /// methods as well as types.
    /// </summary>
    public interface IMethodInfo : IMemberInfo, IGenericsSupporter {
        Visibility                  Visibility          { get; }
        ITypeInfo                   ReturnType          { get; }
        IParameterInfo[]            Parameters          { get; }
        /// <summary>
        /// IsExtern, IsPInvokeImpl and IsExternMethodImpl are three separate flags, so test the
        /// exact one the case needs.
        /// </summary>
        bool                IsExtern            { get; }
        bool                IsPInvokeImpl       { get; }
        bool                IsExternMethodImpl  { get; }
        bool                IsStatic            { get; }
        bool                IsFinal             { get; }
        bool                IsVirtual           { get; }
        bool                IsNewSlot           { get; }
        bool                IsHideBySig         { get; }
        bool                IsAbstract          { get; }
        bool                IsConstructor       { get; }
        bool                IsTypeInitializer   { get; }
        bool                IsExtensionMethod   { get; }
        ITypeInfo            ExtensionType       { get; }
        /// <summary>
        /// Properties and Events are arrays, so one method can be linked to several members; the
        /// IsProperty and IsEvent flags below give its role.
        /// </summary>
        IPropertyInfo[]       Properties          { get; }
        bool                IsPropertyGetter    { get; }
        bool                IsPropertySetter    { get; }
        IEventInfo[]          Events              { get; }
        bool                IsEventAddOn        { get; }
        bool                IsEventRemoveOn     { get; }
        bool                IsEventFire         { get; }
        /// <summary>
        /// EditorBrowsable only hides these members from code completion; they remain public and
        /// callable.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Advanced)]
        IMethodSignature    Signature           { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        int                 CodeRVA             { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        List<IMetaDataSignature>  LocalVariables      { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
		object				Token			    { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        List<Instruction>    Instructions        { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        List<ExceptionHandlerData>     Handlers            { get; }
        ///<summary>
        /// PRIVATE!!
        ///</summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		byte[]              MethodBody          { get; }
		string GetImportScope();
		CustomAttributeArgument[] GetImportAttributeArguments();
		/// <summary>
		/// ScopeOptions has a LoadImplAttributeArguments flag of matching name, so the result may
		/// depend on how the scope was loaded.
		/// </summary>
		CustomAttributeArgument[] GetMethodImplAttributeArguments();
    }
	#endregion

    #region IMethodSpecInfo
    /// <summary>
    /// In ECMA-335 a MethodSpec instantiates a generic method named by a MethodDef or a MemberRef;
    /// Method and MethodRef expose those two forms.
    /// </summary>
    public interface IMethodSpecInfo : IMethodInfo {
        IMethodInfo Method { get; }
        IMemberRefInfo MethodRef { get; }
    }
    #endregion
	
}
