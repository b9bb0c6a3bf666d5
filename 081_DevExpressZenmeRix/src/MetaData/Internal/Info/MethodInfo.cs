/*
 * Represents one MethodDef row and derives most facts about the method from it. Flag tests read
 * the row's Flags and ImplFlags. The signature, the parameters, the linked properties and events,
 * and the body (locals, instructions and exception handlers) are loaded on first use and cached in
 * fields. Parameters combine the parsed signature with the Param rows. The three body lists share
 * one gate, the _Instructions field, and load only when the scope asks for method bodies or for a
 * parameterless static constructor in a WPF scope. The static New methods pick the concrete
 * subclass from the framework major version, and the remaining helpers rebuild MethodImplAttribute
 * arguments from the implementation flags.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using DevExpress.ZenmeRix.MetaData.Interop;
using DevExpress.ZenmeRix.MetaData.Internal.Rows;
using DevExpress.ZenmeRix.MetaData.Internal.Signatures;
using DevExpress.ZenmeRix.MetaData.Signatures;

namespace DevExpress.ZenmeRix.MetaData.Internal.Info
{

    internal abstract class MethodInfo: MemberInfo,
        IMethodInfo
    {
        #region Constructor
        /// <summary>
        /// Resolves the MethodDef row from the token and links it back through ParentInfo. The
        /// second constructor takes a row that is already in hand.
        /// </summary>
        public MethodInfo(MetaDataScope scope, uint token, TypeInfo type)
            : base(scope, token, type)
        {
            m_Row = (MetaDataMethodDefRow)Scope.FindRowByToken(Token);
            m_Row.ParentInfo = this;
        }

        public MethodInfo(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
            : base(scope, row, type)
        {
            m_Row = (MetaDataMethodDefRow)row;
            m_Row.ParentInfo = this;
        }
        #endregion

        #region cached values for this class
        /// <summary>
        /// Custom attribute tokens come straight from the MethodDef row.
        /// </summary>
        protected override IList<uint> GetCustomAttributes()
        {
            return m_Row.CustomAttributes;
        }

        #endregion

        private MetaDataMethodDefRow m_Row;
        private MethodSig m_Signature;
        private ParameterInfo[] m_Parameters;

        protected MetaDataMethodDefRow Row
        {
            get
            {
                return m_Row;
            }
        }

        /// <summary>
        /// The slot count follows the parsed signature, not the Param rows, so every parameter
        /// exists even when the table has no row for it. Param rows only attach their token to the
        /// matching slot.
        /// </summary>
        private void LoadParameters()
        {
            IParameterSignature[] sigParams = Signature.Parameters;
            int count = sigParams.Length;
            m_Parameters = new ParameterInfo[count];

            // set the types on the parameters
            for (int i = 0; i < count; i++)
            {
                m_Parameters[i] = new ParameterInfo(Scope, this, sigParams[i]);
            }

            // get the list of parameters for the method if any
            uint[] paramList = m_Row.Parameters;
            int cParamList = paramList.Length;

            // find the tokens of parameters and set them in their corresponding positions

            for (int i = 0; i < cParamList; i++)
            {
                // Sequence 0 is the row for the return value and is skipped. For example, Sequence
                // 2 is stored in slot 1. A token that resolves to no row is ignored.
                MetaDataParamRow row = (MetaDataParamRow)Scope.FindRowByToken(paramList[i]);
                // note that parameter position starts at 1
                if (row != null && row.Sequence > 0)
                    m_Parameters[row.Sequence - 1].SetParamToken(paramList[i]);
            }
        }
        /// <summary>
        /// Built on first read from the signature and the Param rows, then cached.
        /// </summary>
        internal ParameterInfo[] Parameters
        {
            get
            {
                if (m_Parameters == null)
                    LoadParameters();
                return m_Parameters;
            }
        }

        private void LoadSignature()
        {
            if (m_Signature != null)
                return;
            SignatureParser parser = SignatureParser.New(m_Row.Blob);
            m_Signature = parser.ReadMethodSig(this);
            SignatureParser.Release(parser);
        }
        /// <summary>
        /// Parsed from the row's signature blob on first read and then cached. ReturnType and
        /// Parameters both depend on it.
        /// </summary>
        internal MethodSig Signature
        {
            get
            {
                if (m_Signature == null)
                    LoadSignature();
                return m_Signature;
            }
        }

        #region PropertyEvent
        /// <summary>
        /// Set only after both arrays are built, so a load that throws is tried again on the next
        /// access.
        /// </summary>
        private bool m_PropertyOrEventLoaded = false;
        private PropertyInfo[] m_Properties;
        private EventInfo[] m_Events;

        /// <summary>
        /// Sorts each token in the row's EventsOrProperties by its table. Property tokens resolve
        /// through ParentType.GetProperty, event tokens through GetEvent, and tokens from other
        /// tables are skipped. A null list gives two empty arrays. The borrowed lists are handed
        /// back in finally whether or not loading throws.
        /// </summary>
        private void LoadPropertyOrEvent()
        {
            ArrayList properties = MemoryHelper.RequestArrayList();
            ArrayList events = MemoryHelper.RequestArrayList();
            try
            {
                List<uint> row = Row.EventsOrProperties;
                if (row != null)
                    foreach (uint item in Row.EventsOrProperties)
                    {
                        uint type = MetaDataToken.TypeFromToken(item);
                        switch (type)
                        {
                            case MetaDataToken.mdtProperty:
                                properties.Add(ParentType.GetProperty(item));
                                break;
                            case MetaDataToken.mdtEvent:
                                events.Add(ParentType.GetEvent(item));
                                break;
                        }
                    }


                m_Properties = (PropertyInfo[])properties.ToArray(typeof(PropertyInfo));
                m_Events = (EventInfo[])events.ToArray(typeof(EventInfo));
                m_PropertyOrEventLoaded = true;
            }
            finally
            {
                MemoryHelper.ReleaseArrayList(events);
                MemoryHelper.ReleaseArrayList(properties);
            }
        }

        #endregion

        // used to check whether we need to load method body for method constructor
        // performs load method body for WPF assembly because InitializeComponent method
        // uses DataBinding operations in constructor. Since this type of assembly
        // will always be used in VS we can expect to have access to metadata scope even
        // on disk so there will be no memory usage as well. Also there is no chance that
        // we'll end up with not loaded values in case of using such type of assemlies from
        // not WPF applications since VS won't enlist into process when this application starts
        // because it is not a WPF assembly
        private bool IsStaticConstructor
        {
            get { return IsStatic && IsConstructor; }
        }

        /// <summary>
        /// Runs only when the scope loads bodies in general, or for a parameterless static
        /// constructor in a WPF scope. Otherwise the body fields stay null, so each later read of
        /// LocalVariables, Instructions or Handlers checks this condition again and returns null.
        /// </summary>
        private void LoadMethodBody()
        {
            if (Scope.LoadMethodBodies
                || (IsStaticConstructor && Parameters.Length == 0 && Scope.IsWPFScope))
            {
                LoadLocalVariables();
                LoadInstructions();
                LoadExceptionHandlers();
            }
        }

        private void LoadExceptionHandlers()
        {
            // Handlers come from the row. Null means there are none and leaves Handlers null.
            _Handlers = m_Row.ExceptionHandlers;
            if (_Handlers == null)
                return;
            for (int i = 0; i < _Handlers.Count; i++)
            {
                ExceptionHandlerData handlerData = _Handlers[i];
                uint typeToken = 0;
                try
                {
                    // Finally clauses carry no class token, so typeToken stays 0. A value that
                    // Convert cannot turn into a uint also ends as 0 through the catch.
                    if (handlerData.Type != ExceptionHandlerType.FinallyClause)
                        typeToken = Convert.ToUInt32(handlerData
                            .ExceptionClassTokenOrFilterOffset);
                }
                catch
                {
                    typeToken = 0;
                }
                // Filter clauses are skipped because their value is a filter offset, not a type
                // token. The name is taken from a TypeRef row, or failing that from a TypeDef row.
                // Any other kind of row leaves ClassName unchanged.
                if (typeToken != 0
                    && handlerData.Type != ExceptionHandlerType.ExceptionFilterAndHanlderClause)
                {
                    MetaDataTableRow tokenRow = Scope.FindRowByToken(typeToken);
                    MetaDataTypeRefRow typeRef;
                    typeRef = tokenRow as MetaDataTypeRefRow;
                    if (typeRef != null)
                        handlerData.ClassName = typeRef.Name;
                    else
                    {
                        MetaDataTypeDefRow typeDef= tokenRow as MetaDataTypeDefRow;
                        if (typeDef != null)
                            handlerData.ClassName = typeDef.Name;
                    }
                    // handlerData is a local read from the list, so it is stored back for the new
                    // ClassName to reach Handlers.
                    _Handlers[i] = handlerData;
                }
            }
        }


        private void LoadInstructions()
        {
            // Assigned before the early return, so a method without a body still ends with an
            // empty list. That non-null list marks the body as loaded for the three getters.
            _Instructions = new List<Instruction>();

            if (m_Row == null || m_Row.MethodBody == null || m_Row.MethodBody.Length == 0)
                return;

            InstructionParser parser = new InstructionParser(Scope, m_Row.MethodBody, this);
            // Instruction operands are parsed only when the scope does not ask to skip them.
            parser.ParseArgument = !Scope.SkipInstructionArgumentsParsing;
            _Instructions = parser.Parse();
        }

        private void LoadLocalVariables()
        {
            if (m_Row == null)
                return;
            // Created before the token checks, so a method with no local signature, or with a
            // token that does not resolve, yields an empty list rather than null.
            _LocalVariables = new List<IMetaDataSignature>();

            if (m_Row.LocalVariablesToken == 0)
                return;
            MetaDataSignatureRow row = Scope.FindRowByToken(m_Row.LocalVariablesToken)
                as MetaDataSignatureRow;
            if (row == null)
                return;

            SignatureParser parser = SignatureParser.New(row.Blob);
            try
            {
                // An InvalidOperationException while reading the signature is swallowed, which
                // leaves the list with whatever was added before it. The parser goes back through
                // Release in every case.
                LocalVarSig localVars = parser.ReadLocalVarSig(this);
                if (localVars == null || localVars.Vars == null || localVars.Vars.Length == 0)
                    return;
                for (int i = 0; i < localVars.Vars.Length; i++)
                    _LocalVariables.Add(localVars.Vars[i]);
            }
            catch (InvalidOperationException)
            { }
            finally
            {
                SignatureParser.Release(parser);
            }
        }

        #region IMethodInfo Members
        IMethodSignature IMethodInfo.Signature
        {
            get { return this.Signature; }
        }

        /// <summary>
        /// The relative virtual address from the row is narrowed to int by the cast.
        /// </summary>
        int IMethodInfo.CodeRVA
        {
            get { return (int)m_Row.CodeRVA; }
        }
        #endregion
        #region public Propertyies
        public override void BuildDisplayText(StringBuilder builder, DisplayTextOptions options)
        {
            builder.Append(m_Row.Name);
            ((IDisplayableItem)Signature).BuildDisplayText(builder, options);
        }

        /// <summary>
        /// True only when the Param row for the return value carries an attribute named by
        /// STR_SystemRuntimeCompilerServicesDynamicAttribute. A missing row, no attributes, or
        /// attributes that do not resolve all give false.
        /// </summary>
        public override bool IsDynamic
        {
            get
            {
                if (m_Row == null)
                    return false;
                uint returnToken = m_Row.ReturnType;
                if (returnToken == 0)
                    return false;
                MetaDataParamRow row = Scope.FindRowByToken(returnToken) as MetaDataParamRow;
                if (row == null)
                    return false;
                if (row.CustomAttributes == null || row.CustomAttributes.Count == 0)
                    return false;
                foreach (uint item in row.CustomAttributes)
                {
                    CustomAttributeInfo customAttr = Module.GetCustomAttribute(item);
                    if (customAttr == null)
                        continue;
                    if (customAttr.Name == STR_SystemRuntimeCompilerServicesDynamicAttribute)
                        return true;
                }
                return false;
            }
        }

        public override string Name
        {
            get
            {
                return m_Row.Name;
            }
        }

        public byte[] MethodBody
        {
            get
            {
                return m_Row.MethodBody;
            }
        }

        public Visibility Visibility
        {
            get
            {
                // Visibility is decoded from the row's Flags.
                return CorMethodAttr.GetVisibility(m_Row.Flags);
            }
        }

        public ITypeInfo ReturnType
        {
            get
            {
                // Reading this forces the signature to be parsed.
                return Signature.ReturnType.Type;
            }
        }

        IParameterInfo[] IMethodInfo.Parameters
        {
            get
            {
                return this.Parameters;
            }
        }

        public bool IsPInvokeImpl
        {
            get
            {
                return CorMethodAttr.IsMdPinvokeImpl(m_Row.Flags);
            }
        }

        /// <summary>
        /// Any nonzero implementation flag counts here, not one specific bit.
        /// </summary>
        public bool IsExternMethodImpl
        {
            get
            {
                return m_Row.ImplFlags != 0;
            }
        }
        /// <summary>
        /// Needs both an extern-style flag and no instructions. When bodies are not loaded,
        /// Instructions is null, so the flags alone decide.
        /// </summary>
        public bool IsExtern
        {
            get
            {
                return (IsPInvokeImpl || IsExternMethodImpl)
                    && (Instructions == null || Instructions.Count == 0);
            }
        }
        public bool IsStatic
        {
            get
            {
                return CorMethodAttr.IsMdStatic(m_Row.Flags);
            }
        }

        public bool IsFinal
        {
            get
            {
                return CorMethodAttr.IsMdFinal(m_Row.Flags);
            }
        }

        public bool IsVirtual
        {
            get
            {
                return CorMethodAttr.IsMdVirtual(m_Row.Flags);
            }
        }

        public bool IsNewSlot
        {
            get
            {
                return CorMethodAttr.IsMdNewSlot(m_Row.Flags);
            }
        }

        public bool IsHideBySig
        {
            get
            {
                return CorMethodAttr.IsMdHideBySig(m_Row.Flags);
            }
        }

        public bool IsAbstract
        {
            get
            {
                return CorMethodAttr.IsMdAbstract(m_Row.Flags);
            }
        }

        /// <summary>
        /// Covers both instance constructors and type initializers. The tests use the name as well
        /// as the flags.
        /// </summary>
        public bool IsConstructor
        {
            get
            {
                return CorMethodAttr.IsMdInstanceInitializer(m_Row.Flags, m_Row.Name)
                    || CorMethodAttr.IsMdClassConstructor(m_Row.Flags, m_Row.Name);
            }
        }

        public bool IsTypeInitializer
        {
            get
            {
                return CorMethodAttr.IsMdClassConstructor(m_Row.Flags, m_Row.Name);
            }
        }

        abstract public bool IsGeneric { get; }
        abstract public bool IsGenericDefinition { get; }
        abstract public bool HasGenericParameters{get;}
        abstract public ITypeInfo[] GenericArguments{get;}
        abstract public int GenericArgumentsCount { get; }

        public bool IsExtensionMethod
        {
            get { return IsDefined("System.Runtime.CompilerServices.ExtensionAttribute", false); }
        }

        /// <summary>
        /// The extended type is the declared type of the first parameter. The result is null for a
        /// method that is not an extension method, or for one with no parameters.
        /// </summary>
        public ITypeInfo ExtensionType
        {
            get
            {
                if (!IsExtensionMethod || Parameters.Length == 0)
                    return null;
                return Parameters[0].Type;
            }
        }

        object IMethodInfo.Token
        {
            get
            {
                // With no row, the token is reported as a boxed 0.
                if (m_Row != null)
                    return m_Row.Token;
                else
                    return 0;
            }
        }
        List<IMetaDataSignature> _LocalVariables;
        /// <summary>
        /// Checks _Instructions rather than _LocalVariables, because LoadMethodBody loads all three
        /// body lists together.
        /// </summary>
        public List<IMetaDataSignature> LocalVariables
        {
            get
            {
                if (_Instructions == null)
                    LoadMethodBody();
                return _LocalVariables;
            }
        }

        List<Instruction> _Instructions;
        public List<Instruction> Instructions
        {
            get
            {
                if (_Instructions == null)
                    LoadMethodBody();
                return _Instructions;
            }
        }
        List<ExceptionHandlerData> _Handlers;
        public List<ExceptionHandlerData> Handlers
        {
            get
            {
                if (_Instructions == null)
                    LoadMethodBody();
                return _Handlers;
            }
        }

        #region Property and Event Support Propertyies
        public IPropertyInfo[] Properties
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                return m_Properties;
            }
        }
        /// <summary>
        /// True if any property this method is tied to marks it as a getter in the semantics flags
        /// for that property's token. A method with no properties gives false.
        /// </summary>
        public bool IsPropertyGetter
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                foreach (PropertyInfo property in m_Properties)
                {
                    if (CorMethodSemanticsAttr.IsMsGetter(Row.GetSemanticsFlags(property.Token)))
                        return true;
                }
                return false;
            }
        }

        public bool IsPropertySetter
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                foreach (PropertyInfo property in m_Properties)
                {
                    if (CorMethodSemanticsAttr.IsMsSetter(Row.GetSemanticsFlags(property.Token)))
                        return true;
                }
                return false;
            }
        }

        public IEventInfo[] Events
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                return m_Events;
            }
        }
        /// <summary>
        /// Uses the same pattern as the property tests, applied to the event tokens and the add-on
        /// semantics flag. IsEventRemoveOn and IsEventFire below work the same way.
        /// </summary>
        public bool IsEventAddOn
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                foreach (EventInfo evt in m_Events)
                {
                    if (CorMethodSemanticsAttr.IsMsAddOn(Row.GetSemanticsFlags(evt.Token)))
                        return true;
                }
                return false;
            }
        }
        public bool IsEventRemoveOn
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                foreach (EventInfo evt in m_Events)
                {
                    if (CorMethodSemanticsAttr.IsMsRemoveOn(Row.GetSemanticsFlags(evt.Token)))
                        return true;
                }
                return false;
            }
        }

        public bool IsEventFire
        {
            get
            {
                if (!m_PropertyOrEventLoaded)
                    LoadPropertyOrEvent();
                foreach (EventInfo evt in m_Events)
                {
                    if (CorMethodSemanticsAttr.IsMsFire(Row.GetSemanticsFlags(evt.Token)))
                        return true;
                }
                return false;
            }
        }
        #endregion
        #endregion

        #region helper
        /// <summary>
        /// Major version 1 selects MethodInfo1. Version 2 and every other version fall through to
        /// MethodInfo2.
        /// </summary>
        public static MethodInfo New(MetaDataScope scope, uint token, TypeInfo type)
        {
            switch (ScopeManager.FrameworkVersion.Major)
            {
                case 1: return new MethodInfo1(scope, token, type);
                case 2:
                default:
                    return new MethodInfo2(scope, token, type);

            }
        }
        public static MethodInfo New(MetaDataScope scope, MetaDataTableRow row, TypeInfo type)
        {
            switch (ScopeManager.FrameworkVersion.Major)
            {
                case 1: return new MethodInfo1(scope, row, type);
                case 2:
                default:
                    return new MethodInfo2(scope, row, type);

            }
        }
        #endregion
        string IMethodInfo.GetImportScope()
        {
            return Module.GetImportScope(Token);
        }

        public CustomAttributeArgument[] GetImportAttributeArguments()
        {
            // Returns null, not an empty array, when the scope does not load implementation
            // attribute arguments.
            if (!Scope.LoadImplAttributeArguments)
                return null;
            return Module.GetImportAttributeArguments(this);
        }


        private const string STR_MethodImplOptions = "System.Runtime.CompilerServices.MethodImplOptions";
        private const string STR_MethodCodeType = "System.Runtime.CompilerServices.MethodCodeType";
        private const string STR_MethodImplAttribute = "System.Runtime.CompilerServices.MethodImplAttribute";
        private const string STR_Mscorlib = "mscorlib";

        #region Method implementation support
        /// <summary>
        /// Looks up the MethodImplOptions type in mscorlib and maps the flags to one of its enum
        /// fields. The checks run in a fixed order and only the first match is returned. For
        /// example, flags that mark both Synchronized and NoInlining yield only the Synchronized
        /// element. No matching flag, or no such type in the scope, gives null.
        /// </summary>
        private CustomAttributeArgument GetMethodImplOptionsArgument(uint flags)
        {
            TypeInfo methodImplOptions = Scope.SearchForType(STR_MethodImplOptions, STR_Mscorlib);
            if (methodImplOptions == null)
                return null;

            if (CorMethodImplAttr.IsForwardRef(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodImplOptions.FindField(delegate(IFieldInfo field)
                        { return field.Name == "ForwardRef"; }));
            else if (CorMethodImplAttr.IsInternalCall(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodImplOptions.FindField(delegate(IFieldInfo field)
                        { return field.Name == "InternalCall"; }));
            else if (CorMethodImplAttr.IsSynchronized(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodImplOptions.FindField(delegate(IFieldInfo field)
                        { return field.Name == "Synchronized"; }));
            else if (CorMethodImplAttr.IsNoInlining(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodImplOptions.FindField(delegate(IFieldInfo field)
                        { return field.Name == "NoInlining"; }));

            return null;
        }

        private const string STR_IL = "IL";
        private const string STR_Native = "Native";
        private const string STR_OPTIL = "OPTIL";
        private const string STR_Runtime = "Runtime";

        /// <summary>
        /// Uses the same first-match scheme for the code-type bits, tested in the order IL, Native,
        /// OPTIL, Runtime. The result is a named argument bound to the MethodCodeType field passed
        /// in.
        /// </summary>
        private CustomAttributeArgument GetMethodCodeTypeArgument(
            IFieldInfo methodCodeTypeField, uint flags)
        {
            TypeInfo methodCodeType = Scope.SearchForType(STR_MethodCodeType, STR_Mscorlib);
            if (methodCodeType == null)
                return null;

            if (CorMethodImplAttr.IsCIL(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodCodeType.FindField(delegate(IFieldInfo field)
                    { return field.Name == STR_IL; }))
                { FieldOrPropName = STR_IL, FieldOrProperty = methodCodeTypeField };
            else if (CorMethodImplAttr.IsNative(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodCodeType.FindField(delegate(IFieldInfo field)
                    { return field.Name == STR_Native; }))
                { FieldOrPropName = STR_Native, FieldOrProperty = methodCodeTypeField };
            else if (CorMethodImplAttr.IsOPTIL(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodCodeType.FindField(delegate(IFieldInfo field)
                    { return field.Name == STR_OPTIL; }))
                { FieldOrPropName = STR_OPTIL, FieldOrProperty = methodCodeTypeField };
            else if (CorMethodImplAttr.IsRuntime(flags))
                return new CustomAttributeArgument(CustomAttributeArgumentType.EnumElement,
                    methodCodeType.FindField(delegate(IFieldInfo field)
                    { return field.Name == STR_Runtime; }))
                { FieldOrPropName = STR_Runtime, FieldOrProperty = methodCodeTypeField };

            return null;
        }

        /// <summary>
        /// Rebuilds the arguments of MethodImplAttribute from ImplFlags. The MethodImplOptions
        /// value comes first, then the named MethodCodeType value, and each is added only when
        /// found. Null means the feature is off or the attribute type is not found. An empty array
        /// means neither value matched.
        /// </summary>
        public CustomAttributeArgument[] GetMethodImplAttributeArguments()
        {
            if (!Scope.LoadImplAttributeArguments)
                return null;

            List<CustomAttributeArgument> attributeArguments = new List<CustomAttributeArgument>();
            TypeInfo methodImplAttribute = Scope.SearchForType(STR_MethodImplAttribute, STR_Mscorlib);

            if (methodImplAttribute == null)
                return null;

            uint flags = m_Row.ImplFlags;

            CustomAttributeArgument methodImplOptionsArgument = GetMethodImplOptionsArgument(flags);
            if (methodImplOptionsArgument != null)
                attributeArguments.Add(methodImplOptionsArgument);

            CustomAttributeArgument methodCodeTypeArgument =
                GetMethodCodeTypeArgument(methodImplAttribute.FindField(delegate(IFieldInfo field)
                    { return field.Name == "MethodCodeType"; }), flags);
            if (methodCodeTypeArgument != null)
                attributeArguments.Add(methodCodeTypeArgument);

            return attributeArguments.ToArray();
        }

        public bool IsPreserveSig
        {
            get
            {
                // Read from ImplFlags, not from the method's Flags.
                return CorMethodImplAttr.IsPreserveSig(m_Row.ImplFlags);
            }
        }

        #endregion
    }
}
