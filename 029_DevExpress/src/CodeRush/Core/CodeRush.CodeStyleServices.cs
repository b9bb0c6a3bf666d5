using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.ZenmeRix.CodeStyle;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Facade over the code-style engine: every option below is read from Engine on each access and
    /// nothing is cached here, so a changed option shows up on the next read.
    /// </summary>
    internal sealed class CodeStyleServices : Service, ICodeStyleServices
    {
        /// <summary>
        /// Shared by all instances; filled in from outside through the Engine setter, not by this
        /// class.
        /// </summary>
        static ICodeStyleServices _Engine;

        internal CodeStyleServices()
            : base()
        {
        }
        /// <summary>
        /// Nothing to set up or tear down here, because all state lives in the engine behind
        /// Engine.
        /// </summary>
        protected internal override void InitializeService(InitializeCause cause)
        {
        }
        protected internal override void FinalizeService(FinalizeCause cause)
        {
        }
        /// <summary>
        /// The loader demands this service under this name, so it must stay equal to the string
        /// passed to DemandService in Engine.
        /// </summary>
        protected internal override string Name
        {
            get
            {
                return "CodeStyle";
            }
        }

        /// <summary>
        /// Lazily demands the "CodeStyle" service the first time it is needed. The demand is
        /// expected to assign _Engine through the setter; if it fails, only an error is logged and
        /// null is returned, so callers of the members below get a NullReferenceException rather
        /// than a default value.
        /// </summary>
        internal static ICodeStyleServices Engine
        {
            get
            {
                if (_Engine == null)
                {
                    DemandResult result = CodeRush.LoaderEngine.DemandService("CodeStyle");
                    // DemandResult is treated as flags, so Failed is tested with a mask rather
                    // than by equality.
                    if ((result & DemandResult.Failed) == DemandResult.Failed)
                        Log.SendErrorWithStackTrace("Attempt to demand ICodeStyleServices has failed.");
                }
                return _Engine;
            }
            set
            {
                // Allows the engine to be set once and cleared with null, but a second non-null
                // assignment throws instead of silently swapping engines.
                if (_Engine != null && value != null)
                    throw new InvalidOperationException("ICodeStyleServices.Engine is already set.");
                _Engine = value;
            }
        }

        #region ICodeStyleServices Members

        /// <summary>
        /// Reads the switch for omitting default access modifiers straight from the engine.
        /// </summary>
        public bool SuppressDefaultAccessModifiers
        {
            get { return Engine.SuppressDefaultAccessModifiers; }
        }
        /// <summary>
        /// Returns true if the FormatTemplate option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatTemplate
        {
            get { return Engine.FormatTemplate; }
        }
        /// <summary>
        /// Returns true if the FormatSmartPaste option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatSmartPaste
        {
            get { return Engine.FormatSmartPaste; }
        }
        /// <summary>
        /// Returns true if the FormatDuplicateLine option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatDuplicateLine
        {
            get { return Engine.FormatDuplicateLine; }
        }
        /// <summary>
        /// Returns true if the FormatMultiLineEmbedding option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatMultiLineEmbedding
        {
            get { return Engine.FormatMultiLineEmbedding; }
        }
        /// <summary>
        /// Returns true if the FormatSingleLineEmbedding option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatSingleLineEmbedding
        {
            get { return Engine.FormatSingleLineEmbedding; }
        }
        /// <summary>
        /// Returns true if the FormatAutoDeclaration option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatAutoDeclaration
        {
            get { return Engine.FormatAutoDeclaration; }
        }
        /// <summary>
        /// Always returns false.  This property is deprecated.
        /// </summary>
        [Obsolete(), EditorBrowsable(EditorBrowsableState.Never)]
        public bool FormatCodeLibraryClip
        {
            // Kept only for binary compatibility; it never consults the engine.
            get { return false; }
        }

        /// <summary>
        /// Returns true if the FormatRefactoring option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatRefactoring
        {
            get { return Engine.FormatRefactoring; }
        }
        /// <summary>
        /// Returns true if the FormatSelectionInversion option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool FormatSelectionInversion
        {
            get { return Engine.FormatSelectionInversion; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the FieldScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeField
        {
            get { return Engine.ScopeField; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the ConstantScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeConstant
        {
            get { return Engine.ScopeConstant; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the MethodScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeMethod
        {
            get { return Engine.ScopeMethod; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the PropertyScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeProperty
        {
            get { return Engine.ScopeProperty; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the EventScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeEvent
        {
            get { return Engine.ScopeEvent; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the TypeScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeType
        {
            get { return Engine.ScopeType; }
        }
        /// <summary>
        /// Returns the MemberVisibility specified in the NestedTypeScope option in the CodeRush Code Style options page.
        /// </summary>
        public MemberVisibility ScopeNestedType
        {
            get { return Engine.ScopeNestedType; }
        }
        /// <summary>
        /// Returns the Local Variable PrefixLocal specified in the CodeRush Code Style options page.
        /// </summary>
        public string PrefixLocal
        {
            get { return Engine.PrefixLocal; }
        }
        /// <summary>
        /// Returns the Local Variable SuffixLocal specified in the CodeRush Code Style options page.
        /// </summary>
        public string SuffixLocal
        {
            get { return Engine.SuffixLocal; }
        }
        /// <summary>
        /// Returns the Parameter Variable PrefixParam specified in the CodeRush Code Style options page.
        /// </summary>
        public string PrefixParam
        {
            get { return Engine.PrefixParam; }
        }
        /// <summary>
        /// Returns the Parameter Variable SuffixParam specified in the CodeRush Code Style options page.
        /// </summary>
        public string SuffixParam
        {
            get { return Engine.SuffixParam; }
        }
        /// <summary>
        /// Returns the Field Variable PrefixField specified in the CodeRush Code Style options page.
        /// </summary>
        public string PrefixField
        {
            get { return Engine.PrefixField; }
        }
        /// <summary>
        /// Returns the Field Variable SuffixField specified in the CodeRush Code Style options page.
        /// </summary>
        public string SuffixField
        {
            get { return Engine.SuffixField; }
        }
        /// <summary>
        /// Determines if the variable given matches the Local Variable Style specified in the CodeRush Code Style options page.
        /// </summary>
        /// <param name="name">The name of the variable to be tested.</param>
        /// <returns>Returns true if the variable given matches the Local Variable Style specified in the CodeRush Code Style options page.</returns>
        public bool HasLocalStyle(string name)
        {
            // Matching rules, including how null or empty names are treated, belong to the engine.
            return Engine.HasLocalStyle(name);
        }
        /// <summary>
        /// Determines if the variable given matches the Field Variable Style specified in the CodeRush Code Style options page.
        /// </summary>
        /// <param name="name">The name of the variable to be tested.</param>
        /// <returns>Returns true if the variable given matches the Field Variable Style specified in the CodeRush Code Style options page.</returns>
        public bool HasFieldStyle(string name)
        {
            return Engine.HasFieldStyle(name);
        }
        /// <summary>
        /// Determines if the variable given matches the Parameter Variable Style specified in the CodeRush Code Style options page.
        /// </summary>
        /// <param name="name">The name of the variable to be tested.</param>
        /// <returns>Returns true if the variable given matches the Parameter Variable Style specified in the CodeRush Code Style options page.</returns>
        public bool HasParamStyle(string name)
        {
            return Engine.HasParamStyle(name);
        }
        /// <summary>
        /// Returns an IFormattingService instance of the Formatting service.
        /// </summary>
        public IFormattingService Formatting
        {
            get { return Engine.Formatting; }
        }
        /// <summary>
        /// Returns true if the UseMemberSections option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool UseMemberSections
        {
            get { return Engine.UseMemberSections; }
            // Unlike most options here this one is writable, and the write goes through to the
            // engine.
            set { Engine.UseMemberSections = value; }
        }
        /// <summary>
        /// Returns the NamespaceReferencesLocation specified in the CodeRush Code Style options page.
        /// </summary>
        public NamespaceReferencesLocation NamespaceReferencesLocation
        {
            get { return Engine.NamespaceReferencesLocation; }
            // Also writable and forwarded to the engine.
            set { Engine.NamespaceReferencesLocation = value; }
        }
        #endregion

        /// <summary>
        /// Returns true if the UseImplicitVariable option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool UseImplicitVariable
        {
            get { return Engine.UseImplicitVariable; }
        }

        /// <summary>
        /// Returns true if the UseBuiltInTypes option is set in the CodeRush Code Style options page.
        /// </summary>
        public bool UseBuiltInTypes
        {
            get { return Engine.UseBuiltInTypes; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the FieldScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeField property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeField instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility FieldScope
        {
            // The obsolete *Scope members below return the same values as their Scope*
            // counterparts.
            get { return Engine.ScopeField; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the ConstantScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeConstant property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeConstant instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility ConstantScope
        {
            get { return Engine.ScopeConstant; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the MethodScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeMethod property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeMethod instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility MethodScope
        {
            get { return Engine.ScopeMethod; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the PropertyScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeProperty property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeProperty instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility PropertyScope
        {
            get { return Engine.ScopeProperty; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the EventScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeEvent property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeEvent instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility EventScope
        {
            get { return Engine.ScopeEvent; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the TypeScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeType property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeType instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility TypeScope
        {
            get { return Engine.ScopeType; }
        }

        /// <summary>
        /// Returns the MemberVisibility specified in the NestedTypeScope option of the CodeRush Code Style options page.
        /// </summary>
        /// <remarks>
        /// <note type="inheritinfo">
        /// This property is deprecated.  Use the ICodeStyleServices.ScopeNestedType property instead.
        /// </note>
        /// </remarks>
        [Obsolete("Use ScopeNestedType instead."), EditorBrowsable(EditorBrowsableState.Never)]
        public MemberVisibility NestedTypeScope
        {
            get { return Engine.ScopeNestedType; }
        }
    }
}
