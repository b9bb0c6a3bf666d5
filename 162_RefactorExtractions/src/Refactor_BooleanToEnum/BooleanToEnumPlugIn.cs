/*
 * Turns a bool return type or a bool parameter of a method into a new two-member enumeration and
 * rewrites the code that depends on it. The provider's CheckAvailability handler runs
 * GetAvailability, which finds the type reference at the caret and vets the method. It also
 * records in _BooleanToEnumType, and for parameters in _ParamIndex, which conversion applies; the
 * PreparePreview and Apply handlers later read that state without recomputing it. Apply builds the
 * enum node and collects call-site rewrites across files into _ChangeCollection. It queues
 * in-document edits as index-aligned lists of delete ranges, insertion points and texts, then
 * applies everything in one compound action, inserts the enum and drops a marker at the method
 * start.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Diagnostics;

namespace Refactor_BooleanToEnum
{
    /// <summary>
    /// This plug-in can convert a boolean type into an enumeration type. It can transform either a return
    /// type or method parameter conversion, updating client code if necessary.
    /// </summary>
    public partial class BooleanToEnumPlugIn : StandardPlugIn
    {
		#region Names

		/// <summary>
		/// Suffixes added to the method name to form the enum name: a method Save gives SaveResult
		/// for a return conversion and SaveParam for a parameter conversion, before any collision
		/// renaming.
		/// </summary>
		private const string STR_Result         = "Result";
		/// <summary>
		/// Full type name that IsBooleanTypeReference compares against, both for a resolved element
		/// and for a name the language service expands when resolution fails.
		/// </summary>
		private const string STR_SystemBoolean  = "System.Boolean";
		private const string STR_Param          = "Param";

        /// <summary>
        /// Names of the two enum members. GetEnumReferenceName maps true to the first and false to
        /// the second, so every rewritten literal, comparison, conditional and reassignment depends
        /// on this pairing. Both are passed through TextCommands.MultiLink, which is why preview
        /// text has its tags stripped before display.
        /// </summary>
        private string STR_EnumTrue   = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink("Success");
        private string STR_EnumFalse  = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink("Failure");
      
        #endregion

        #region Components

        /// <summary>
        /// Refactoring provider whose CheckAvailability, PreparePreview and Apply events are wired
        /// in InitializeComponent; its DisplayName also names the compound action that groups all
        /// edits in BooleanToEnum.
        /// </summary>
        private DevExpress.Refactor.Core.RefactoringProvider rpBooleanToEnum;
        /// <summary>
        /// Change representor; its Stopped handler releases _ChangeCollection and its
        /// PrepareForStart handler reports no document changes.
        /// </summary>
        private DevExpress.CodeRush.PlugInCore.ChangeRepresentor crBooleanToEnum;
        private System.ComponentModel.IContainer components;

        #endregion

        #region Cached data variables

        // holds all changes that should be applied when refactoring is applied
        private FileChangeCollection _ChangeCollection;

        // differentiates between a parameter and return type conversion
        private BooleanToEnumType _BooleanToEnumType;

        // holds the parameter index value for a parameter conversion
        private int _ParamIndex;

        // holds all text ranges that should be modified
        private SourceRangeCollection _RemoveRanges;

        // holds all replacement data for rem
        private System.Collections.ArrayList _ExpansionData;

        // holds all text document points to indicate where replacement data should be inserted
        private System.Collections.ArrayList _ExpansionPoints;

        #region Argument Variable Names Cache
        // keeps track of the variable names created when converting arguments that are being passed by reference
        private Dictionary<LanguageElement, int> _ArgumentVarNamesCache;
        #endregion

        #endregion

        #region ctr

        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes into the
        /// provider that it creates; the resource texts then replace the strings set by the
        /// designer code.
        /// </summary>
        public BooleanToEnumPlugIn()
        {
            InitializeComponent();
			LoadUserInterfaceText();
        }

        /// <summary>
        /// Copies the display name, description and action hint from the BooleanToEnum UI resource
        /// onto the provider, so the provider must already exist.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpBooleanToEnum.DisplayName = DevExpress.Refactor.Core.UI.BooleanToEnum.Name;
            rpBooleanToEnum.Description = DevExpress.Refactor.Core.UI.BooleanToEnum.Description;
            rpBooleanToEnum.ActionHintText = DevExpress.Refactor.Core.UI.BooleanToEnum.ActionHintText;
        }

        #endregion

        #region InitializePlugIn() + FinalizePlugIn()

        /// <summary>
        /// Only forwards to the base class; the per-operation lists are created and released around
        /// each apply rather than here.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Required method for DesignerSupport - 
        /// do not modify the following code.
        /// </summary>
        private void InitializeComponent()
        {
          components = new System.ComponentModel.Container();
          this.rpBooleanToEnum = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
          this.crBooleanToEnum = new DevExpress.CodeRush.PlugInCore.ChangeRepresentor(this.components);
          ((System.ComponentModel.ISupportInitialize)(this.rpBooleanToEnum)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this.crBooleanToEnum)).BeginInit();
          ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
          // 
          // rpBooleanToEnum
          // 
          this.rpBooleanToEnum.ActionHintText = "$Boolean to Enum";
          this.rpBooleanToEnum.AutoActivate = true;
          this.rpBooleanToEnum.AutoUndo = false;
          this.rpBooleanToEnum.Description = "$Converts a boolean type to an enumeration, updating client code if necessary.";
          this.rpBooleanToEnum.ProviderName = "Boolean to Enum";
          this.rpBooleanToEnum.Register = true;
          this.rpBooleanToEnum.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpBooleanToEnum_CheckAvailability);
          this.rpBooleanToEnum.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpBooleanToEnum_PreparePreview);
          this.rpBooleanToEnum.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpBooleanToEnum_Apply);
          // 
          // crBooleanToEnum
          // 
          this.crBooleanToEnum.IsPaused = false;
          this.crBooleanToEnum.LeaveMarkers = false;
          this.crBooleanToEnum.Stopped += new System.EventHandler(this.crBooleanToEnum_Stopped);
          this.crBooleanToEnum.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crBooleanToEnum_PrepareForStart);
          ((System.ComponentModel.ISupportInitialize)(this.rpBooleanToEnum)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this.crBooleanToEnum)).EndInit();
          ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Language Dependent Analysis

        #region IsBooleanTypeReference()

        /// <summary>
        /// Resolves the reference through the source tree resolver and compares the resolved
        /// element's full name with System.Boolean. When resolution fails, it falls back to
        /// CodeRush.Language.GetFullTypeName on the spelled name, so a name that cannot be resolved
        /// can still match. A null reference gives false.
        /// </summary>
        private bool IsBooleanTypeReference(DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active)
        {
            if(active == null)
                return false;

            DevExpress.CodeRush.StructuralParser.IElement element = active.Resolve(DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver);
            if(element == null)
            {
                // Only the written name is available here, so the language service expands it into
                // a full type name before the comparison.
                string fullTypeName = DevExpress.CodeRush.Core.CodeRush.Language.GetFullTypeName(active.Name);
                if(fullTypeName != STR_SystemBoolean)
                    return false;
            }
            else if(element.FullName != STR_SystemBoolean)
                return false;

            return true;
        }
        #endregion

        #region IsValidFlowBreak()

        /// <summary>
        /// Gives true only when flow break analysis reports Breaked for the method; any other
        /// result, or a null method, rules out the return-type conversion.
        /// </summary>
        private bool IsValidFlowBreak(DevExpress.CodeRush.StructuralParser.Method parentMethod)
        {
            if(parentMethod == null)
                return false;

            // every path of the method ends in a return (or a throw), so updating the return
            // statements found updates every value the method gives
            if(DevExpress.CodeRush.StructuralParser.CodeAnalysis.FlowBreakAnalysis.Detect(parentMethod) == DevExpress.CodeRush.StructuralParser.CodeAnalysis.FlowBreakAnalysisResult.Breaked)
                return true;

            return false;

        }
        #endregion

        #endregion

        #region IsValidMethod()

        /// <summary>
        /// Rejects methods whose parent is an interface, and methods reporting the Resolver or
        /// Getter characteristics; the two flags are OR-combined and tested in a single
        /// HasCharacteristics call.
        /// </summary>
        private bool IsValidMethod(DevExpress.CodeRush.StructuralParser.Method method)
        {
            if(method == null)
                return false;

            if(method.Parent is Interface)
                return false;

            if (method.HasCharacteristics(MethodCharacteristics.Resolver | MethodCharacteristics.Getter))
                return false;

            return true;
        }
        #endregion

        #region IsValidParameterAvailability()

        /// <summary>
        /// Validates the parameter case and, as a side effect, stores in _ParamIndex the position
        /// of the parameter whose range contains the type reference. ReplaceMethodCallArgument
        /// later uses that index to pick the argument at each call site. An optional parameter is
        /// refused unless the active language is Basic.
        /// </summary>
        private bool IsValidParameterAvailability(Method parentMethod, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, SourcePoint caretPos)
        {
            if(parentMethod == null || active == null)
                return false;

            Param param = active.GetParent(LanguageElementType.Param) as Param;
            if(param == null)
                return false;

            if (param.IsOptional && !DevExpress.CodeRush.Core.CodeRush.Language.IsBasic)
                return false;

            SourceRange typeRange    = param.TypeRange;
            SourceRange nameRange    = param.NameRange;

            // The caret must be on the parameter's type or on its name; elsewhere inside the
            // parameter the refactoring is not offered.
            if(!typeRange.Contains(caretPos) &&
                !nameRange.Contains(caretPos))
                return false;

            int paramCount = parentMethod.Parameters.Count;
            // Linear scan for the position: for M(int a, bool b) with the caret on bool, the loop
            // stops with _ParamIndex set to 1.
            for(int i = 0; i < paramCount; i++)
            {
                if(parentMethod.Parameters[i].Range.Contains(active.Range))
                {
                    _ParamIndex = i;
                    break;
                }
            }

            return true;
        }
        #endregion

        #region IsValidReturnTypeAvailability()

        /// <summary>
        /// Accepts the return-type case only when the caret is on the method's return type or name,
        /// the method contains at least one return statement, and flow break analysis passes.
        /// </summary>
        private bool IsValidReturnTypeAvailability(Method parentMethod, SourcePoint caretPos)
        {
            if(parentMethod == null)
                return false;

            SourceRange typeRange = parentMethod.TypeRange;
            SourceRange nameRange = parentMethod.NameRange;

            if(!typeRange.Contains(caretPos) &&
                !nameRange.Contains(caretPos))
                return false;

            // method contains no return statements
            LanguageElementCollection returns = CollectReturnStatements(parentMethod);
            if(returns == null || returns.Count < 1)
                return false;

            if(!IsValidFlowBreak(parentMethod))
                return false;

            return true;
        }
        #endregion

        #region IsValidSelection()

        /// <summary>
        /// Requires both a type reference and a selection object, and any existing selection turns
        /// the refactoring off; the caret argument is not consulted.
        /// </summary>
        private bool IsValidSelection(TypeReferenceExpression active, TextViewSelection selection, SourcePoint caret)
        {
            if(active == null || selection == null)
                return false;

            // cannot handle selection (at this time)
            if(selection.Exists)
                return false;

            return true;
        }
        #endregion

        #region SetBooleanToEnumType()

        /// <summary>
        /// Resets the mode to None first, so a mode left over from an earlier check cannot survive
        /// a failed one. The method's own return type reference selects ReturnType, and being
        /// inside a Param selects Parameter; the return-type test is made first.
        /// </summary>
        private void SetBooleanToEnumType(DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, Method parentMethod)
        {
            _BooleanToEnumType = BooleanToEnumType.None;
            if(active == null || parentMethod == null)
                return;

            if(parentMethod.MemberTypeReference == active)
            {
                _BooleanToEnumType = BooleanToEnumType.ReturnType;
                return;
            }

            Param param = active.GetParent(LanguageElementType.Param) as Param;
            if(param != null)
                _BooleanToEnumType = BooleanToEnumType.Parameter;

        }
        #endregion

        #region ValidMethodAttributes()

        /// <summary>
        /// Refuses class operators, explicit interface members, extern methods and anything
        /// virtual, abstract or overriding. Each of these signatures is tied to other declarations
        /// or to external code, which this refactoring does not rewrite.
        /// </summary>
        private bool ValidMethodAttributes(Method method)
        {
            if(method == null)
                return false;

            if(method.IsClassOperator)
                return false;

            if(method.IsExplicitInterfaceMember)
                return false;

            if(method.IsExtern)
                return false;

            if(method.IsVirtual)
                return false;

            if(method.IsAbstract)
                return false;

            if(method.IsOverride)
                return false;

            return true;

        }
        #endregion

        #region CheckAvailability

        /// <summary>
        /// Runs the checks in order and returns None at the first failure. Along the way it sets
        /// _BooleanToEnumType and, for parameters, _ParamIndex, which the preview and apply
        /// handlers read later. SetBooleanToEnumType must run before the switch that dispatches on
        /// its result, and the selection and parent method checks come before anything that
        /// dereferences the method.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active = GetActiveTypeReference(ea.Element);

            if(active == null)
                return RefactoringAvailability.None;

            if(!IsValidSelection( 
                                active,
                                ea.TextView.Selection,
                                ea.Caret))
                return RefactoringAvailability.None;

            // In C++ the refactoring is withheld for the active project when it has native compile
            // options; other C++ projects go on to the remaining checks.
            if (CodeRush.Language.IsCPlusPlus)
            {
                ProjectElement project = CodeRush.Source.ActiveProject;
                if (project != null && project.HasNativeCompileOptions)
                    return RefactoringAvailability.None;
            }

            Method parentMethod = GetParentMethod(active);
            
            if(parentMethod == null)
                return RefactoringAvailability.None;

            if(!ValidMethodAttributes(parentMethod))
                return RefactoringAvailability.None;

            if(!IsBooleanTypeReference(active))
                return RefactoringAvailability.None;

            if(!IsValidMethod(parentMethod))
                return RefactoringAvailability.None;

            SetBooleanToEnumType(active, parentMethod);
            if(_BooleanToEnumType == BooleanToEnumType.None)
                return RefactoringAvailability.None;

            // None has already returned above, so only the two real modes reach this switch, and
            // each adds its own caret and structure checks.
            switch (_BooleanToEnumType)
            {
                case BooleanToEnumType.Parameter:
                    if(!IsValidParameterAvailability(parentMethod, active, ea.Caret))
                        return RefactoringAvailability.None;
                    break;
                case BooleanToEnumType.ReturnType:
                    if(!IsValidReturnTypeAvailability(parentMethod, ea.Caret))
                        return RefactoringAvailability.None;
                    break;
            }

            return RefactoringAvailability.Available;

        }
        #endregion

        #region Algorithm Helpers

        #region CollectParamReferences()

        /// <summary>
        /// Finds every reference to the parameter inside the method. When call-site changes are
        /// already queued in _ChangeCollection, the list is rebuilt. A reference is kept, at most
        /// once, when at least one queued change is in another file or, in the same file, does not
        /// contain the reference's name range. During apply, this keeps uses that sit inside a call
        /// already being rewritten from getting a second, overlapping edit. With no queued changes
        /// the search result is returned as is.
        /// </summary>
        private LanguageElementCollection CollectParamReferences(Method method, Param param)
        {
            if(method == null || param == null)
                return LanguageElementCollection.Empty;

            IElementCollection references = CodeRush.Refactoring.FindAllReferences(method, param);
            if( references == null )
            {
                return LanguageElementCollection.Empty;
            }

            if(_ChangeCollection != null && _ChangeCollection.Count > 0)
            {
                IElementCollection newReferences = new IElementCollection();
                foreach(DevExpress.CodeRush.StructuralParser.IElement element in references)
                {
                    foreach(FileChange fileChange in _ChangeCollection)
                    {
                        // File names are compared as plain strings; a change in another file
                        // cannot cover this reference, so that branch keeps it.
                        if(fileChange.File == element.FirstFile.Name)
                        {
                            SourceRange range = fileChange.Range;
                            if(!range.Contains(element.FirstNameRange))
                            {
                                if(!newReferences.Contains(element))
                                    newReferences.Add(element);
                            }
                        }
                        else
                        {
                            if(!newReferences.Contains(element))
                                   newReferences.Add(element);
                        }
                    }
                }

                return newReferences.ToLanguageElementCollection();
            }

			return references.ToLanguageElementCollection();
        }
        #endregion

        #region CollectReturnStatements()

        /// <summary>
        /// A null method gives the shared Empty collection rather than null.
        /// </summary>
        private LanguageElementCollection CollectReturnStatements(Method method)
        {
            if(method == null)
                return LanguageElementCollection.Empty;

			return CodeRush.Refactoring.FindAllReturnStatements(method);
        }
        #endregion

        #region DropSourceMethodMarker()

        /// <summary>
        /// Drops a reference-style marker at the method start. The point was bound before any edit,
        /// so it still lands on the method after text above it changes. An empty point drops
        /// nothing.
        /// </summary>
        private void DropSourceMethodMarker(SourcePoint methodStart)
        {
            if (methodStart.IsEmpty)
                return;

			CodeRush.Markers.Drop(CodeRush.Documents.ActiveTextDocument, methodStart, DevExpress.CodeRush.Core.MarkerStyle.Reference, 0, false, true);
        }
        #endregion

        #region GetActiveTypeReference()

        /// <summary>
        /// Maps the element at the caret to a type reference: a Method gives its return type
        /// reference, a Param gives its declared type reference, and any other element is used only
        /// if it is itself a TypeReferenceExpression, otherwise null.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.TypeReferenceExpression GetActiveTypeReference(DevExpress.CodeRush.StructuralParser.LanguageElement element)
        {
            if(element == null)
                return null;

            if(element is Method)
                return ((Method)element).MemberTypeReference;
            else if(element is Param)
                return ((Param)element).MemberTypeReference;
			else
				return element as DevExpress.CodeRush.StructuralParser.TypeReferenceExpression;
        }
        #endregion

        #region GetElementCode()

        private string GetElementCode(LanguageElement element)
        {
            return GetElementCode(element, true);
        }

        /// <summary>
        /// Generates source text for a syntax node. By default the trailing line terminator is
        /// removed, so the text can sit inline inside an expression or statement. The variable
        /// declaration in CreateVariableAndReassignArgumentExpression passes false to keep its
        /// terminator, since it goes on its own line before the call.
        /// </summary>
        private string GetElementCode(LanguageElement element, bool removeLineTerminator)
        {
            if(element == null)
                return string.Empty;

            string result = CodeRush.Language.GenerateElement(element);

            return removeLineTerminator ? result = CodeRush.StrUtil.RemoveLastLineTerminator(result) : result;
        }
        #endregion

        #region GetEnumReferenceName()

        private string GetEnumReferenceName(bool primitiveValue)
        {
            if(!primitiveValue)
                return STR_EnumFalse;

            return STR_EnumTrue;
        }
        #endregion

        #region GetEnumerationElement()

        /// <summary>
        /// Builds the new enum node with the true member first and the false member second,
        /// internal visibility, and a name that passes through MultiLink and sits between the Caret
        /// and BlockAnchor text commands. The name comes from GetEnumerationName, which reads
        /// _BooleanToEnumType, so the mode must already be set.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.Enumeration GetEnumerationElement(Method method)
        {
            if(method == null)
                return null;

            string enumName = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(GetEnumerationName(method));

            DevExpress.CodeRush.StructuralParser.Enumeration result = new DevExpress.CodeRush.StructuralParser.Enumeration(DevExpress.ZenmeRix.Constants.TextCommands.Caret + enumName + DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor);

            result.AddNode(new DevExpress.CodeRush.StructuralParser.EnumElement(STR_EnumTrue));
            result.AddNode(new DevExpress.CodeRush.StructuralParser.EnumElement(STR_EnumFalse));

            result.Visibility = MemberVisibility.@internal;

            return result;
        }
        #endregion

        #region GetEnumerationName()

        /// <summary>
        /// Builds the name from the method name with keyword escape characters removed, plus the
        /// suffix for the mode. It then makes the name unique in the enclosing namespace and then
        /// in the containing type. For a parameter, the name is first made unique inside the method
        /// as well. Example: method Load in return mode gives LoadResult, or whatever variant
        /// NameCollision picks if that name is taken.
        /// </summary>
        private string GetEnumerationName(Method method)
        {
            string result           = String.Empty;
            if(method == null)
				return result;

			LanguageElement parentNamespace = method.GetParentNamespace();

            string methodName       = method.Name;
            CodeRush.Language.RemoveKeywordEscapeCharactersFromIdentifier(ref methodName);

            switch(_BooleanToEnumType)
            {
                case BooleanToEnumType.Parameter:
                    result = methodName + STR_Param;
                    result = NameCollision.GetUniqueNameInsideScope(method, result);
                    break;
                case BooleanToEnumType.ReturnType:
                    result = methodName + STR_Result;
                    break;
            }

			result = NameCollision.GetUniqueNameInsideScope(parentNamespace, result);
			return NameCollision.GetUniqueNameInsideScope(method.GetParentClassInterfaceStructOrModule(), result);
        }

        #endregion

        #region GetEnumerationPoint()

        private SourcePoint GetEnumerationPoint(Method method)
        {
            SourcePoint result = SourcePoint.Empty;

			// The enum goes at the end of the active type's full block, in C++ at its start (a
			// C++ type is known only below its declaration), or above a C++ function outside any
			// type. When there is no active type the point is empty, and BooleanToEnum still
			// binds and uses it.
			LanguageElement classOrInterface = CodeRush.Source.ActiveClassInterfaceStructOrModule;
			if (classOrInterface == null && CodeRush.Language.IsCPlusPlus)
				classOrInterface = method;
            if (classOrInterface == null)
                return result;

			if (CodeRush.Language.IsCPlusPlus)
				return classOrInterface.GetFullBlockRange().Start;
			return classOrInterface.GetFullBlockRange().End;
        }
        #endregion

        #region GetEnumConditionalExpression()

        private string GetEnumConditionalExpression(DevExpress.CodeRush.StructuralParser.Expression expression, string enumName)
        {
            return GetEnumConditionalExpression(expression, enumName, false);
        }

        /// <summary>
        /// Wraps a boolean expression as cond ? True member : False member in the language's
        /// conditional syntax, working on a clone of the expression. With addParens the whole
        /// conditional is parenthesized, which the caller asks for when the result becomes one
        /// operand of a comparison. Example: flag with enum E gives flag ? E.Success : E.Failure in
        /// C#.
        /// </summary>
        private string GetEnumConditionalExpression(DevExpress.CodeRush.StructuralParser.Expression expression, string enumName, bool addParens)
        {
            if(expression == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
                return string.Empty;

            DevExpress.CodeRush.StructuralParser.Expression exp;

            DevExpress.CodeRush.StructuralParser.ArgumentDirectionExpression argumentDirectionExp = expression as DevExpress.CodeRush.StructuralParser.ArgumentDirectionExpression;

            // For an out or ref argument the direction keyword is dropped, and only the variable
            // it applies to becomes the condition.
            if(argumentDirectionExp != null)
                exp = argumentDirectionExp.Expression.Clone() as DevExpress.CodeRush.StructuralParser.Expression;
            else
                exp = expression.Clone() as DevExpress.CodeRush.StructuralParser.Expression;

            DevExpress.CodeRush.StructuralParser.Expression TrueValue   = new DevExpress.CodeRush.StructuralParser.SnippetExpression(GetEnumExpressionFromBoolean(enumName, true));
            DevExpress.CodeRush.StructuralParser.Expression FalseValue  = new DevExpress.CodeRush.StructuralParser.SnippetExpression(GetEnumExpressionFromBoolean(enumName, false));
          
            DevExpress.CodeRush.StructuralParser.ConditionalExpression condition = new DevExpress.CodeRush.StructuralParser.ConditionalExpression(exp, TrueValue, FalseValue); 
            
            if(addParens)
            {
                DevExpress.CodeRush.StructuralParser.ParenthesizedExpression parenthesizedExp = new DevExpress.CodeRush.StructuralParser.ParenthesizedExpression(condition);
                return GetElementCode(parenthesizedExp);
            }

            return GetElementCode(condition);
        }
        #endregion

		#region GetEnumExpressionFromBoolean()

		/// <summary>
		/// Joins the enum name, the language's type access operator and the member chosen by
		/// GetEnumReferenceName; with enum SaveResult and true, C# gives SaveResult.Success. An
		/// empty enum name gives empty text.
		/// </summary>
		private string GetEnumExpressionFromBoolean(string enumName, bool primitiveValue)
		{
			if (CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;

			string enumReferenceName = GetEnumReferenceName(primitiveValue);
			return string.Format("{0}{1}{2}", enumName,
				CodeRush.Language.TypeAccessOperator, enumReferenceName);
		}

		#endregion

		#region GetNewReturnExpression()

		/// <summary>
		/// A true or false literal becomes the matching member directly. Any other expression
		/// becomes an unparenthesized conditional, since after return it stands alone: return x
		/// &gt; 0; becomes return x &gt; 0 ? E.Success : E.Failure;.
		/// </summary>
		private string GetNewReturnExpression(DevExpress.CodeRush.StructuralParser.Expression expression, string enumName)
		{
			if (expression == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;

			if (expression is DevExpress.CodeRush.StructuralParser.PrimitiveExpression && ((DevExpress.CodeRush.StructuralParser.PrimitiveExpression)expression).IsBooleanLiteral)
			{
				bool boolValue = (bool)((DevExpress.CodeRush.StructuralParser.PrimitiveExpression)expression).PrimitiveValue;
				return GetEnumExpressionFromBoolean(enumName, boolValue);
			}

			return GetEnumConditionalExpression(expression, enumName);
		}
		#endregion

        #region ConvertExpressionFromBooleanToEnum()

        /// <summary>
        /// Converts the other operand of a comparison, or the right side of an assignment to the
        /// parameter. Boolean literals map straight to a member. A literal that is not boolean
        /// gives empty text, which makes the caller fall back to its default rewrite. Other
        /// expressions become a conditional, parenthesized when addParens is true.
        /// </summary>
        private string ConvertExpressionFromBooleanToEnum(DevExpress.CodeRush.StructuralParser.Expression expression, string enumName, bool addParens)
        {
            if(expression == null)
                return string.Empty;

            if(expression is DevExpress.CodeRush.StructuralParser.PrimitiveExpression)
            {
                DevExpress.CodeRush.StructuralParser.PrimitiveExpression primitive = (DevExpress.CodeRush.StructuralParser.PrimitiveExpression)expression;
                if(primitive.IsBooleanLiteral)
                    return GetEnumExpressionFromBoolean(enumName, (bool)primitive.PrimitiveValue);
                else
                    return string.Empty;
            }

            DevExpress.CodeRush.StructuralParser.Expression exp = expression.Clone() as DevExpress.CodeRush.StructuralParser.Expression;
            if(exp == null)
                return string.Empty;

            return GetEnumConditionalExpression(exp, enumName, addParens);
            
        }
        #endregion
        
        #region GetParamReferenceReplaceTextForRelationOperation()

        /// <summary>
        /// Picks the comparison operand that is not the parameter reference and narrows
        /// replaceRange to that operand, so the parameter and the operator stay in place and only
        /// the compared value changes. Example: b == true becomes b == E.Success, and b != other
        /// becomes b != (other ? E.Success : E.Failure).
        /// </summary>
        private string GetParamReferenceReplaceTextForRelationOperation(RelationalOperation relational, LanguageElement reference, string enumName, ref SourceRange replaceRange)
        {

            if(relational == null || reference == null || string.IsNullOrEmpty(enumName))
                return string.Empty;

            string result = string.Empty;

            DevExpress.CodeRush.StructuralParser.Expression exp = ( relational.LeftSide == reference) ? relational.RightSide : relational.LeftSide;
            if(exp == null)
                return string.Empty;

            replaceRange = exp.Range;
            return ConvertExpressionFromBooleanToEnum(exp, enumName, true);
        }
        #endregion

        #region GetParamReferenceReplaceTextForAssignment()
        /// <summary>
        /// Rewrites only assignments to the parameter: replaceRange becomes the right side,
        /// converted without parentheses, so b = x &gt; y becomes b = x &gt; y ? E.Success :
        /// E.Failure. Otherwise it returns empty text and the caller uses its default comparison
        /// rewrite.
        /// </summary>
        private string GetParamReferenceReplaceTextForAssignment(Assignment assignment, LanguageElement reference, string enumName, ref SourceRange replaceRange)
        {
            if(assignment == null)
                return string.Empty;

            DevExpress.CodeRush.StructuralParser.Expression leftSide = assignment.LeftSide;
            DevExpress.CodeRush.StructuralParser.Expression rightSide = assignment.Expression;

            if(leftSide == null || rightSide == null)
                return string.Empty;

            if(leftSide == reference)
            {
                replaceRange = rightSide.Range;
                return ConvertExpressionFromBooleanToEnum(rightSide, enumName, false);
            }

            /** Hack: We don't bother sorting out the direction of the inception in this instance because it is
             * extremely difficult to determine which part of an assignment maps to the original return
             * statements and in turn is covered by the changing expression. There are no claims that this
             * conversion will actually work with a set of all results, but producing a working expression
             * in this instance is rather difficult so simple time constraints here make this explicit
             * issue appropriate for the time being.
             */

            return string.Empty;
		}
        #endregion

		#region GetParamReferenceReplaceText()

		/// <summary>
		/// Decides how one use of the parameter changes once its type is the enum. By default the
		/// reference itself is replaced by b == E.Success, which gives back a boolean. A logical
		/// inversion such as !b is replaced as a whole by b == E.Failure. Comparisons and
		/// assignments try their own rewrite first and fall back to the default when it yields no
		/// text.
		/// </summary>
		private string GetParamReferenceReplaceText(LanguageElement reference, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if(reference == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;

			string result           = GetEnumExpressionFromBoolean(enumName, true);

			replaceRange            = reference.Range;
			LanguageElement parent  = reference.Parent;
			
			if(parent is LogicalInversion)
			{
				replaceRange        = parent.Range;
				result              = GetEnumExpressionFromBoolean(enumName, false);

			}
			else if(parent is RelationalOperation)
			{
                string relationalResult = GetParamReferenceReplaceTextForRelationOperation(parent as RelationalOperation, reference, enumName, ref replaceRange);
                if(!string.IsNullOrEmpty(relationalResult))
                    return relationalResult;
			}
            else if(parent is Assignment)
            {
                string assignmentResult = GetParamReferenceReplaceTextForAssignment(parent as Assignment, reference, enumName, ref replaceRange);
                if(!string.IsNullOrEmpty(assignmentResult))
                    return assignmentResult;
            }

            // The default comparison is parenthesized when its parent is some other binary
            // operator, so the inserted equality groups as one operand. Directly under a
            // comparison or a logical operation it is left bare.
            RelationalOperation relationalOperation = new RelationalOperation(new SnippetExpression(reference.Name), RelationalOperator.Equality, new SnippetExpression(result));
            if(parent is BinaryOperatorExpression && !(parent is RelationalOperation) && !(parent is LogicalOperation))
                return GetElementCode(new ParenthesizedExpression(relationalOperation));
            else
                return GetElementCode(relationalOperation);
		}
		#endregion

		#region GetParentMethod()

		private DevExpress.CodeRush.StructuralParser.Method GetParentMethod(DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active)
		{
			if(active == null)
				return null;

			return active.GetParentMethod();
		}
		#endregion

        #region InsertEnumerationElement

        /// <summary>
        /// Called after the other in-document edits. insertionPoint was bound before them, so it
        /// has moved along with them to the right spot.
        /// </summary>
        private void InsertEnumerationElement(TextDocument document, Enumeration enumeration, SourcePoint insertionPoint)
        {
            if(document == null || enumeration == null)
                return;

            // The leading line break starts the enum on a new line after the end of the enclosing
            // type's block; above a C++ type, a line break ends it instead.
            string enumCode = CodeRush.Language.IsCPlusPlus ? GetElementCode(enumeration) + "\r\n" : "\r\n" + GetElementCode(enumeration);
            CodeRush.TextExpansions.Insert(document, insertionPoint, enumCode, false, true);

        }
        #endregion

		#region IsRecursiveCallReturnStatement

		/// <summary>
		/// True when any reference to the method lies inside the returned expression, as in return
		/// Check(n - 1);. Such returns are left as written, because the call already yields the
		/// enum once the signature changes. A null argument gives false.
		/// </summary>
		private bool IsRecursiveCallReturnStatement(IElementCollection methodReferences, DevExpress.CodeRush.StructuralParser.Expression exp)
		{
			if(methodReferences == null || exp == null)
				return false;

			SourceRange expRange = exp.Range;
			foreach(IElement element in methodReferences)
			{
				if(expRange.Contains(element.FirstNameRange))
					return true;
			}

			return false;
		}
		#endregion

        #region ReplaceParamReference()

        /// <summary>
        /// Queues one edit. The replace range is bound to the document, so it follows other edits,
        /// and its start, bound separately, becomes the insertion point. The three lists stay
        /// index-aligned, and entry i of _ExpansionData is inserted at entry i of _ExpansionPoints.
        /// </summary>
        private void ReplaceParamReference(TextDocument document, LanguageElement reference, string enumName)
        {
            if(document == null || reference == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
                return;

            SourceRange replaceRange;
            string replaceWithThis  = GetParamReferenceReplaceText(reference, enumName, out replaceRange);

            SourcePoint newPoint    = replaceRange.Start;

            replaceRange.BindToCode(document);
            newPoint.BindToCode(document);
            _RemoveRanges.Add(replaceRange);
            _ExpansionData.Add(replaceWithThis);
            _ExpansionPoints.Add(newPoint);

        }
        #endregion

		#region ReplaceParamReferences()
		/// <summary>
		/// Queues the uses from the last entry of the collection back to the first.
		/// </summary>
		private void ReplaceParamReferences(TextDocument document, LanguageElementCollection paramReferences, string enumName)
		{
			if(document == null || paramReferences == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

            for(int i = paramReferences.Count - 1; i >= 0; i--)
                ReplaceParamReference(document, paramReferences[i], enumName);
		}
		#endregion

		#region ReplaceParamType

		/// <summary>
		/// Queues replacement of the parameter's declared type by the enum name, binding clones of
		/// the range and its start rather than the Param's own TypeRange.
		/// </summary>
		private void ReplaceParamType(TextDocument document, Param activeParam, string enumName)
		{
			if(document == null || activeParam == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

			SourceRange paramTypeRange              = activeParam.TypeRange.Clone();
			SourcePoint newPoint                    = paramTypeRange.Start.Clone();

			paramTypeRange.BindToCode(document);
			_RemoveRanges.Add(paramTypeRange);

			newPoint.BindToCode(document);
			_ExpansionData.Add(enumName);
			_ExpansionPoints.Add(newPoint);

		}
		#endregion

		#region ReplaceReturnExpression

		/// <summary>
		/// Queues replacement of one returned expression by its enum form. When
		/// GetNewReturnExpression gives empty text, nothing is queued, so this method never deletes
		/// a range without replacement text.
		/// </summary>
		private void ReplaceReturnExpression(TextDocument document, DevExpress.CodeRush.StructuralParser.Expression expression, string enumName)
		{
			if(document == null || expression == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

			string replaceText  = GetNewReturnExpression(expression, enumName);
			if(CodeRush.StrUtil.IsNullOrEmpty(replaceText))
				return;

			SourceRange replaceRange               = expression.Range;
			SourcePoint newPoint                    = replaceRange.Start;

			replaceRange.BindToCode(document);
			_RemoveRanges.Add(replaceRange);

			newPoint.BindToCode(document);
			_ExpansionData.Add(replaceText);
			_ExpansionPoints.Add(newPoint);

		}
		#endregion

		#region ReplaceReturnStatements()
		/// <summary>
		/// Queues a rewrite for each return except those whose expression contains a call to this
		/// method. A Return with no expression passes null down, and ReplaceReturnExpression queues
		/// nothing for it.
		/// </summary>
		private void ReplaceReturnStatements(TextDocument document, IElementCollection methodReferences, LanguageElementCollection returnStatements, string enumName)
		{
			if(document == null || returnStatements == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

			foreach(Return retStmt in returnStatements)
			{
				DevExpress.CodeRush.StructuralParser.Expression retExp = retStmt.Expression;
				if(IsRecursiveCallReturnStatement(methodReferences, retExp))
					continue;

				ReplaceReturnExpression(document, retExp, enumName);
			}

		}
		#endregion

		#region ReplaceReturnType()

		/// <summary>
		/// Queues replacement of the return type text with the enum name, using a cloned range
		/// bound to the document; both modes queue their type edit last.
		/// </summary>
		private void ReplaceReturnType(TextDocument document, Method method, string enumName)
		{
			if(document == null || method == null)
				return;

			SourceRange typeNode				    = method.TypeRange.Clone();
			typeNode.BindToCode(document);
			_RemoveRanges.Add(typeNode);

			SourcePoint newPoint					= typeNode.Start;
			newPoint.BindToCode(document);

			_ExpansionData.Add(enumName);
			_ExpansionPoints.Add(newPoint);

		}
		#endregion

		#region SetupCodeReplacer()

        #region IsValidReference()

        /// <summary>
        /// Filters references to the method down to call sites whose text GetFileChange can
        /// rewrite. In return mode, a reference directly under a return inside the method itself is
        /// skipped, matching what ReplaceReturnStatements leaves alone, and then only
        /// MethodCallExpression is accepted. In parameter mode, MethodCallExpression, MethodCall
        /// and ObjectCreationExpression are accepted. Any other reference is ignored, and so is
        /// everything in mode None.
        /// </summary>
        private bool IsValidReference(Method method, LanguageElement reference)
        {
            if(method == null || reference == null)
                return false;

            LanguageElement owningElement = reference.Parent;

            if(_BooleanToEnumType == BooleanToEnumType.ReturnType)
            {
                // ignore return value recursive calls -- because we handle those separately...
                if(owningElement is Return && method.Range.Contains(reference.Range))
                    return false;
            }

            // only support :
            // member ref
            // --method call
            // methodcall args
            // --object creation

            if(_BooleanToEnumType == BooleanToEnumType.ReturnType && reference is MethodCallExpression)
                return true;

            if(_BooleanToEnumType == BooleanToEnumType.Parameter)
            {
                if(reference is MethodCallExpression || reference is MethodCall || reference is ObjectCreationExpression)
                    return true;
            }

            return false;
        }
        #endregion

        #region GetFileChange()
        /// <summary>
        /// Turns one call site into a FileChange over the range chosen by GetNewMethodCallCode. A
        /// reference with no file node, or a rewrite that comes out empty, gives null, which
        /// SetupCodeReplacer skips.
        /// </summary>
        private FileChange GetFileChange(LanguageElement reference, string enumName)
        {
            if(reference == null)
                return null;

            // is this a global method...
            if(reference.FileNode == null)
                return null;

            SourceRange replaceRange;

            string fileName     = reference.FileNode.Name;
            string replaceWith  = GetNewMethodCallCode(
                                                        reference,
                                                        enumName,
                                                        out replaceRange);

            if(CodeRush.StrUtil.IsNullOrEmpty(replaceWith))
                return null;

            return new FileChange(fileName, replaceRange, replaceWith);
        }
            #endregion

		#region GetEnumExpressionFromArgument()
		/// <summary>
		/// A PrimitiveExpression argument has its value cast to bool and mapped to a member. Any
		/// other argument, including an out or ref one, becomes a conditional: Save(ready) becomes
		/// Save(ready ? E.Success : E.Failure).
		/// </summary>
		private string GetEnumExpressionFromArgument(DevExpress.CodeRush.StructuralParser.Expression arg, string enumName)
		{
			if(arg == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;

			if(arg is PrimitiveExpression)
			{
				PrimitiveExpression litExp	= arg as PrimitiveExpression;
				bool primitiveValue			= (bool)litExp.PrimitiveValue;
				return GetEnumExpressionFromBoolean(enumName, primitiveValue);
			}
			else
			{
				return GetEnumConditionalExpression(arg, enumName);
			}

		}
		#endregion

		#region GetEnumReference()

		/// <summary>
		/// Chooses the enum value a call site is compared with once the method returns the enum,
		/// and widens replaceRange to the whole expression being rewritten. !Call() maps to the
		/// false member over the inversion's range. Call() == literal, or Call() == v where v
		/// resolves to a variable initialized with a boolean literal, maps to that literal's member
		/// over the comparison's range. A plain use maps to the true member over the call's range.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.Expression GetEnumReference(LanguageElement methodCall, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if(methodCall == null)
				return null;

			string enumReference        = string.Empty;
			replaceRange                = methodCall.Range;

			LanguageElement methodCaller = methodCall.Parent;
			if(methodCaller is LogicalInversion)
			{
				replaceRange                = methodCaller.Range;
				enumReference               = GetEnumExpressionFromBoolean(enumName, false);

			}
			else if(methodCaller is RelationalOperation)
			{
				RelationalOperation relational          = (RelationalOperation)methodCaller;

				replaceRange                            = relational.Range;
				DevExpress.CodeRush.StructuralParser.Expression exp = null;

				// Whichever side is not the call holds the compared value, so Check() == true and
				// true == Check() are handled alike.
				if(relational.LeftSide == methodCall)
					exp = relational.RightSide;
				else
					exp = relational.LeftSide;

				if(exp != null)
				{
					if(exp is PrimitiveExpression)
					{
						PrimitiveExpression litExp  = exp as PrimitiveExpression;
						if(litExp.IsBooleanLiteral)
							enumReference               = GetEnumExpressionFromBoolean(enumName, (bool)litExp.PrimitiveValue);
					}
					else
					{
                        // The operand is not a literal, so it is resolved, and it is used only
                        // when it declares a variable whose initializer is a boolean literal. In
                        // every other case enumReference stays empty and the snippet holds empty
                        // text.
                        IElement referenceElement = exp.Resolve(ParserServices.SourceTreeResolver);
                        if (referenceElement != null)
                        {
                            LanguageElement resolvedElement = referenceElement.ToLanguageElement();
                            if (resolvedElement != null)
                            {
                                if (resolvedElement is InitializedVariable)
                                {
                                    DevExpress.CodeRush.StructuralParser.Expression variableExpression = ((InitializedVariable)resolvedElement).Expression;
                                    if (variableExpression is PrimitiveExpression)
                                    {
                                        PrimitiveExpression primitive = variableExpression as PrimitiveExpression;
                                        if (primitive != null)
                                        {
                                            if (primitive.IsBooleanLiteral)
                                                enumReference = GetEnumExpressionFromBoolean(enumName, (bool)primitive.PrimitiveValue);
                                        }
                                    }
                                }
                            }
						}
					}
				}

			}
            else
            {
				enumReference               = GetEnumExpressionFromBoolean(enumName, true);
            }

			return new DevExpress.CodeRush.StructuralParser.SnippetExpression(enumReference);
		}
		#endregion

		#region GetMethodCallArguments

		/// <summary>
		/// Elements without arguments give a new empty collection, so the index check in
		/// ReplaceMethodCallArgument rejects them.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
		{
			if(methodCall is IHasArguments)
				return ((IHasArguments)methodCall).Arguments;

			return (new DevExpress.CodeRush.StructuralParser.ExpressionCollection());
		}
		#endregion

		#region GetMethodReferencesScope

		/// <summary>
		/// Limits the reference search: a private method is searched only within its containing
		/// type, and a method of any other visibility is searched across the whole solution.
		/// </summary>
		private LanguageElement GetMethodReferencesScope(Method method)
		{
			if(method == null)
				return null;

			if(method.Visibility == MemberVisibility.@private)
				return method.GetParentClassInterfaceStructOrModule();

			return method.Solution as LanguageElement;
		}
		#endregion

		#region GetNewMethodCallCode()
		private string GetNewMethodCallCode(LanguageElement reference, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if (reference == null)
				return string.Empty;

			LanguageElement methodCall = GetMethodCallFromReference(reference);

			return GetNewMethodCallElement(methodCall, enumName, out replaceRange);
		}
		#endregion

		#region GetNewMethodCallElement

		/// <summary>
		/// Parameter mode rewrites the argument at _ParamIndex. Return mode wraps the call in a
		/// comparison with the value from GetEnumReference, over the range that method widened. So
		/// if (!Check()) becomes if (Check() == E.Failure), and Check() != true becomes Check() !=
		/// E.Success. Mode None gives the call's own code.
		/// </summary>
		private string GetNewMethodCallElement(LanguageElement methodCall, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if (methodCall == null)
				return string.Empty;

			switch (_BooleanToEnumType)
			{
				case BooleanToEnumType.Parameter:
					return ReplaceMethodCallArgument(methodCall, enumName, out replaceRange);
				case BooleanToEnumType.ReturnType:
					{
						DevExpress.CodeRush.StructuralParser.Expression enumReference =  GetEnumReference(methodCall, enumName, out replaceRange);

						DevExpress.CodeRush.StructuralParser.MethodCallExpression methodCallExp = methodCall as DevExpress.CodeRush.StructuralParser.MethodCallExpression;
						// The enum reference becomes the right side of "call == value", or of the
						// caller's own comparison operator when the call was compared. That value
						// may hold the original comparison's meaning or the default true member.
						RelationalOperation caller              = methodCall.Parent as RelationalOperation;
						RelationalOperation relational          = new RelationalOperation(methodCallExp, caller != null ? caller.RelationalOperator : RelationalOperator.Equality, enumReference);

						return GetElementCode(relational);
					}
			}

			return GetElementCode(methodCall);
		}

		#endregion

		#region GetNewParameterDefaultValue()

		private string GetNewParameterDefaultValue(string temp)
		{
			string result = DefaultValueGenerator.GenerateDefaultValueForType(new DevExpress.CodeRush.StructuralParser.TypeReferenceExpression(""));

			if(temp == null || temp == string.Empty)
				return CodeRush.StrUtil.AddTypeTagsToText(result);
			else
				return result;

		}
		#endregion

		#region GetNewParameterExpression()

		private DevExpress.CodeRush.StructuralParser.Expression GetNewParameterExpression()
		{
			return new DevExpress.CodeRush.StructuralParser.SnippetExpression(GetNewParameterDefaultValue(""));
		}
		#endregion

        #region ReplaceMethodCallArgumentByIndex()

        /// <summary>
        /// Works on the cloned call: it removes the argument at index and inserts a snippet with
        /// the new text at the same position, so argument order is kept. The three branches do the
        /// same steps for the three call kinds IsValidReference accepts in parameter mode. Other
        /// kinds are left as they are, and empty text changes nothing.
        /// </summary>
        private void ReplaceMethodCallArgumentByIndex(LanguageElement newMethodCall, int index, string enumExpression)
        {
            if(CodeRush.StrUtil.IsNullOrEmpty(enumExpression))
                return;

            if(newMethodCall is DevExpress.CodeRush.StructuralParser.MethodCallExpression)
            {
                DevExpress.CodeRush.StructuralParser.MethodCallExpression methodCallExp = newMethodCall as DevExpress.CodeRush.StructuralParser.MethodCallExpression;
                methodCallExp.Arguments.RemoveAt(index);
                methodCallExp.Arguments.Insert(index, new DevExpress.CodeRush.StructuralParser.SnippetExpression(enumExpression));
            }
            else if(newMethodCall is DevExpress.CodeRush.StructuralParser.MethodCall)
            {
                DevExpress.CodeRush.StructuralParser.MethodCall methodCallExp = newMethodCall as DevExpress.CodeRush.StructuralParser.MethodCall;
                methodCallExp.Arguments.RemoveAt(index);
                methodCallExp.Arguments.Insert(index, new DevExpress.CodeRush.StructuralParser.SnippetExpression(enumExpression));
            }
            else if(newMethodCall is DevExpress.CodeRush.StructuralParser.ObjectCreationExpression)
            {
                DevExpress.CodeRush.StructuralParser.ObjectCreationExpression methodCallExp = newMethodCall as DevExpress.CodeRush.StructuralParser.ObjectCreationExpression;
                methodCallExp.Arguments.RemoveAt(index);
                methodCallExp.Arguments.Insert(index, new DevExpress.CodeRush.StructuralParser.SnippetExpression(enumExpression));
            }
            return;           
        }
        #endregion

        #region CreateVariableAndReassignArgumentExpression()

        /// <summary>
        /// An out or ref argument must stay a variable, so this builds three pieces. The first
        /// declares a local of the enum type, initialized with the enum expression. The second
        /// passes that local with the original direction keyword. The third assigns the original
        /// variable from local == E.Success. Example: M(ref flag) becomes E argument = flag ?
        /// E.Success : E.Failure; M(ref argument); flag = argument == E.Success;.
        /// </summary>
        private string CreateVariableAndReassignArgumentExpression(LanguageElement methodCall, string enumName, string enumExpression, ref string varCode, ref string reassignmentCode, ArgumentDirectionExpression argumentDirectionExp)
        {
            LanguageElement element   = methodCall.GetParentMethodOrAccessor();
            string varName = "argument";

            int count;

            if(_ArgumentVarNamesCache != null)
            {
                if(_ArgumentVarNamesCache.ContainsKey(element))
                {
                    if(_ArgumentVarNamesCache.TryGetValue(element, out count))
                    {
                        varName += count.ToString();
                        _ArgumentVarNamesCache.Remove(element);
                        _ArgumentVarNamesCache.Add(element, count + 1);
                    }
                }
                else
                {
                    _ArgumentVarNamesCache.Add(element, 1);
                }
            }

            // The base name goes through the FormatLocalName string and is then made unique inside
            // the method or accessor holding the call.
            varName = CodeRush.Strings.Get("FormatLocalName", varName);
            varName = NameCollision.GetUniqueNameInsideScope(element, varName);

            InitializedVariable variable            = new InitializedVariable(enumName, varName);
            variable.Expression                     = new DevExpress.CodeRush.StructuralParser.SnippetExpression(enumExpression);

            ArgumentDirectionExpression argDirExp   = new ArgumentDirectionExpression(argumentDirectionExp.Direction, new DevExpress.CodeRush.StructuralParser.SnippetExpression(varName));
            string result                           = CodeRush.Language.GenerateExpressionCode(argDirExp);

            varCode                                 = GetElementCode(variable, false);

            Assignment assignment                   = new Assignment();
            assignment.LeftSide                     = argumentDirectionExp.Expression.Clone() as DevExpress.CodeRush.StructuralParser.Expression;
            string relationalExpression             = GetEnumExpressionFromBoolean(enumName, true);
            assignment.Expression                   = new RelationalOperation(new DevExpress.CodeRush.StructuralParser.SnippetExpression(varName), RelationalOperator.Equality, new DevExpress.CodeRush.StructuralParser.SnippetExpression(relationalExpression));

            // The leading line break puts the reassignment on its own line after the call.
            reassignmentCode                        = "\r\n" + GetElementCode(assignment);

            // When the language reports block information for the call's parent statement, its
            // start tag goes before the declaration and its end tag after the reassignment, so all
            // three pieces share one block.
            ParentingStatement parent = methodCall.Parent as ParentingStatement;
            if(parent != null)
            {
                BlockInformationArgs blockCreationInfo = CodeRush.Language.GetBlockNecessityInformation(parent);

                if(blockCreationInfo != null)
                {
                    varCode = blockCreationInfo.BlockStartTag + varCode;
                    reassignmentCode += "\r\n" + blockCreationInfo.BlockEndTag;
                }
            }

            return result;
        }
        #endregion

		#region ReplaceMethodCallArgument()

		/// <summary>
		/// Rewrites the whole call: replaceRange is the call's range, and the clone gets the new
		/// argument at _ParamIndex. For an out or ref argument, the declaration and reassignment
		/// texts go before and after the call. When _ParamIndex is outside the argument list, the
		/// unchanged clone is returned, so the call is rewritten to itself. Example: Save(true)
		/// becomes Save(E.Success).
		/// </summary>
		private string ReplaceMethodCallArgument(LanguageElement methodCall, string enumName, out SourceRange replaceRange)
		{
			replaceRange = SourceRange.Empty;
			if(methodCall == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return string.Empty;

			replaceRange                        = methodCall.Range;
			LanguageElement newMethodCall       = (LanguageElement)methodCall.Clone();

			DevExpress.CodeRush.StructuralParser.ExpressionCollection argCollection  = GetMethodCallArguments(methodCall);

			// error: _ParamIndex is not valid in reference (cannot access into the specific arguments collection).
			if(_ParamIndex >= argCollection.Count || _ParamIndex < 0)
				return GetElementCode(newMethodCall);

			for(int i = 0; i < argCollection.Count; i++)
			{
				if(i == _ParamIndex)
				{
                    DevExpress.CodeRush.StructuralParser.Expression arg         = argCollection[i];
					string enumRef      = GetEnumExpressionFromArgument(arg, enumName);
					
					string argumentCode;
					string varCode = String.Empty;
					string reassignmentCode = String.Empty;

                    ArgumentDirectionExpression argDirExp = arg as ArgumentDirectionExpression;
                    if(argDirExp != null)
                    {
                        argumentCode = CreateVariableAndReassignArgumentExpression(methodCall, enumName, enumRef, ref varCode, ref reassignmentCode, argDirExp);                      
                    }
                    else
                    {
                        argumentCode = enumRef;
                    }

                    ReplaceMethodCallArgumentByIndex(newMethodCall, i, argumentCode);

					// Joins the declaration, the rewritten call and the reassignment in that
					// order; for a plain argument the first and last are empty.
					return varCode + GetElementCode(newMethodCall) + reassignmentCode;
				}

			}

			return GetElementCode(newMethodCall);
		}
		#endregion

		#region ReplaceReferences()
		/// <summary>
		/// Applies every queued call-site change across files and returns, per file, the ranges
		/// that were written, which SetupLinkedIdentifiers then links.
		/// </summary>
		private DevExpress.CodeRush.StructuralParser.FileSourceRangeCollection ReplaceReferences()
		{
            return CodeRush.File.ApplyChanges(_ChangeCollection, true, true);
		}
		#endregion

        #region SetupCodeReplacer()

        /// <summary>
        /// Always starts a fresh _ChangeCollection, even when no scope or references are found, so
        /// CollectParamReferences and ReplaceReferences see only this run's changes. References
        /// come from ReferenceSearcher over the scope chosen by visibility. Each reference
        /// IsValidReference accepts becomes a FileChange, and references that give no change are
        /// skipped.
        /// </summary>
        private void SetupCodeReplacer(Method method, string enumName)
        {
            _ChangeCollection               = new FileChangeCollection();
            LanguageElement methodScope     = GetMethodReferencesScope(method);

            if(methodScope == null)
                return;

			LanguageElementCollection references = new ReferenceSearcher().FindReferences(methodScope, method);

            if(references == null || references.Count == 0)
                return;

            int referencesCount = references.Count;
            for(int i = 0; i < referencesCount; i++)
            {
                LanguageElement reference   = references[i];

                if(IsValidReference(method, reference))
                {
                    FileChange fileChange = GetFileChange(reference, enumName);

					if(fileChange != null)
					{
							_ChangeCollection.Add(fileChange);
					}

                }

            }

        }
        #endregion

		#endregion

		#endregion

		#region Operation Algorithms

		#region BooleanToEnumParameter

		/// <summary>
		/// Queues the parameter's uses first and its type last. The uses are collected after
		/// SetupCodeReplacer has filled _ChangeCollection, so uses inside call sites already being
		/// rewritten are filtered out.
		/// </summary>
		private void BooleanToEnumParameter(TextDocument document, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, Method method, string enumName)
		{
			if(document == null || active == null || method == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

			Param activeParam						= active.GetParent(LanguageElementType.Param) as Param;
			LanguageElementCollection paramReferences = CollectParamReferences(method, activeParam);

			ReplaceParamReferences(document, paramReferences, enumName);
			ReplaceParamType(document, activeParam, enumName);
			
		}
		#endregion

		#region BooleanToEnumReturnType

		/// <summary>
		/// Queues the return expressions and then the return type; the method's references are
		/// passed along so returns that contain a recursive call keep their text.
		/// </summary>
		private void BooleanToEnumReturnType(TextDocument document, Method method, string enumName) 
		{
			if(document == null || method == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

			IElementCollection references							= method.FindAllReferences();
			LanguageElementCollection returnStatements				= CollectReturnStatements(method);

			ReplaceReturnStatements(document, references, returnStatements, enumName);
			ReplaceReturnType(document, method, enumName);
		}
		#endregion

		#region ApplyBooleanToEnum()

		/// <summary>
		/// Dispatches on the mode recorded by the last availability check, which apply does not
		/// recompute; mode None queues nothing here.
		/// </summary>
		private void ApplyBooleanToEnum(TextDocument document, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, Method method, string enumName)
		{
			if(document == null || active == null || method == null || CodeRush.StrUtil.IsNullOrEmpty(enumName))
				return;

			switch(_BooleanToEnumType)
			{
				case BooleanToEnumType.Parameter:
					{
						BooleanToEnumParameter(document, active, method, enumName);
						break;
					}
				case BooleanToEnumType.ReturnType:
					{
						BooleanToEnumReturnType(document, method, enumName);
						break;
					}
			}
		}
		#endregion

        #region Replacement Data Constructor/Disposer

        /// <summary>
        /// Creates the edit lists and the local-name counter at the start of BooleanToEnum, before
        /// any Replace method adds to them; ClearFields undoes this in that method's finally block.
        /// </summary>
        private void InitializeFields()
        {
            _RemoveRanges           = new SourceRangeCollection();
            _ExpansionData          = new System.Collections.ArrayList();
            _ExpansionPoints        = new System.Collections.ArrayList();
            _ArgumentVarNamesCache  = new Dictionary<LanguageElement, int>();
        }

        /// <summary>
        /// Drops the lists after each apply; _ChangeCollection is kept and released only when the
        /// change representor stops.
        /// </summary>
        private void ClearFields()
        {
            _RemoveRanges           = null;
            _ExpansionData          = null;
            _ExpansionPoints        = null;
            _ArgumentVarNamesCache  = null;
        }
        #endregion

        #region InsertTextExpansions()

        /// <summary>
        /// Deletes every queued range, from the last entry back to the first, and unbinds each one;
        /// the bound insertion points stay valid while text before them is removed. All texts are
        /// then inserted in one call at their points, the points are unbound, and the view scrolls
        /// to the last inserted range. Points and data must stay index-aligned.
        /// </summary>
        private void InsertTextExpansions(TextDocument document)
        {
            if(document == null)
                return;

            // remove all ranges
            for(int i = _RemoveRanges.Count - 1; i >= 0; i--)
            {
                document.DeleteText(_RemoveRanges[i]);
                _RemoveRanges[i].RemoveBinding();
            }

            // insert all text
            SourcePoint[] points    = (SourcePoint[])_ExpansionPoints.ToArray(typeof(SourcePoint));
            string[] data           = (string[])_ExpansionData.ToArray(typeof(string));
            SourceRange[] ranges    = CodeRush.TextExpansions.Insert(document, points, data, false, true);

            foreach(SourcePoint point in points)
                point.RemoveBinding();

            TextView view = document.ActiveView;
            if(view == null)
                return;

            // Both modes queue the type replacement last, so the view scrolls to the new type in
            // the signature.
            view.MakeVisible(ranges[ranges.Length - 1]);
        }
        #endregion

        #region SetupLinkedIdentifiers()

        /// <summary>
        /// For each file that ReplaceReferences changed, gets its text buffer, opening it if it is
        /// not loaded, and adds each written range as a multi-link keyed by that range's current
        /// text. Files whose buffer cannot be obtained, and entries whose Data is not a SourceRange
        /// array, are skipped.
        /// </summary>
        private void SetupLinkedIdentifiers(FileSourceRangeCollection ranges)
        {
            if(ranges == null)
                return;

            foreach(FileSourceRange fileRange in ranges)
            {
                string fileName = fileRange.File.Name;

                ITextBuffer buffer = CodeRush.TextBuffers[fileName];
                if(buffer == null)
                    buffer = CodeRush.TextBuffers.Open(fileName);

                if(buffer == null)
                    continue;

                SourceRange[] sourceRanges = fileRange.Data as SourceRange[];
                if(sourceRanges != null)
                {
                    foreach(SourceRange range in sourceRanges)
                    {
                        string text = buffer.GetText(range);
                        CodeRush.LinkedIdentifiers.AddMultiLink(buffer, range, text);
                    }
                }
            }
        }
        #endregion

		#region BooleanToEnum()
		/// <summary>
		/// The order is fixed. Call-site changes are computed before the in-document edits are
		/// queued, because CollectParamReferences filters against them. They are applied before the
		/// queued edits are expanded. The enum goes in last, at a point bound beforehand, and the
		/// marker uses a method start bound before any edit. One compound action and one
		/// linked-identifier group span everything, and the finally block closes both and clears
		/// the point bindings and the lists.
		/// </summary>
		private void BooleanToEnum(TextDocument document, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, Method method, DevExpress.CodeRush.StructuralParser.Enumeration enumeration)
		{
			if(document == null || method == null || enumeration == null)
				return;

            InitializeFields();

            // figure out a proper location to place this new enum...
			SourcePoint insertionPoint  = GetEnumerationPoint(method);
            // Not pushed by the new return type written at a C++ function's start.
            insertionPoint.BindToCode(document, false);

            // A bound clone of the method start follows the edits and later places the marker.
            SourcePoint methodStart     = method.Range.Start.Clone();
            methodStart.BindToCode(document);

			// Groups the edits in every file into one compound action named with the provider's
			// display name.
			DevExpress.ZenmeRix.TextBuffers.ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpBooleanToEnum.DisplayName, true);
			IMultiLidContainerGroup action2 = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();

            try
            {
				// Computed again, from the same method and mode as in GetEnumerationElement and
				// before any edit, then passed through MultiLink for use in the rewritten code.
				string enumName             = DevExpress.ZenmeRix.Constants.TextCommands.MultiLink(GetEnumerationName(method));
                SetupCodeReplacer(method, enumName);

                ApplyBooleanToEnum(document, active, method, enumName);

                // Call-site edits are applied first and can touch other files; the queued local
                // edits use bound ranges, so they still point at the right text afterwards.
                FileSourceRangeCollection fileSourceRanges = ReplaceReferences();
                SetupLinkedIdentifiers(fileSourceRanges);

                InsertTextExpansions(document);

                InsertEnumerationElement(document, enumeration, insertionPoint);

                DropSourceMethodMarker(methodStart);

            }
            finally
            {
				action2.Close();
				action.Close();
                insertionPoint.RemoveAllBindings();
                methodStart.RemoveAllBindings();
                ClearFields();
            }

		}

		#endregion

		#region ApplyRefactoring()

		/// <summary>
		/// Logs an error with a stack trace and stops when the document, type reference or method
		/// is missing. Otherwise it builds the enum node, which reads _BooleanToEnumType, and runs
		/// the whole operation.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, Method method)
		{
			if(document == null)
			{
				Log.SendErrorWithStackTrace("Active document is null.");
				return;
			}

			if(active == null)
			{
				Log.SendErrorWithStackTrace("Active TypeReferenceExpression is null.");
				return;
			}

			if(method == null)
			{
				Log.SendErrorWithStackTrace("Active method is null.");
				return;
			}

            //Enumeration
			Enumeration enumeration      = GetEnumerationElement(method);
			                
			BooleanToEnum(document, active, method, enumeration);

		}
		#endregion

		#endregion

		#region rpBooleanToEnum Event Handlers

		#region rpBooleanToEnum_CheckAvailability()

		/// <summary>
		/// Besides the availability, GetAvailability leaves _BooleanToEnumType and _ParamIndex set
		/// for the preview and apply handlers.
		/// </summary>
		private void rpBooleanToEnum_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = GetAvailability(ea);
		}
		#endregion

		#region rpBooleanToEnum_Apply()

		/// <summary>
		/// Recomputes the type reference and method from the event's element, but relies on the
		/// mode and parameter index from the last availability check.
		/// </summary>
		private void rpBooleanToEnum_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active        = GetActiveTypeReference(ea.Element);
			ApplyRefactoring(ea.TextDocument, active, GetParentMethod(active));
		}
		#endregion

		#endregion

		#region crBooleanToEnum Event Handlers

		#region crBooleanToEnum_PrepareForStart()

		private void crBooleanToEnum_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
		{
			docChanges = null;
		}
		#endregion

		#region crBooleanToEnum_Stopped()

		/// <summary>
		/// Releases the call-site changes when the representor stops; SetupCodeReplacer creates a
		/// new collection at each apply.
		/// </summary>
		private void crBooleanToEnum_Stopped(object sender, EventArgs e)
		{
			_ChangeCollection = null;
		}
		#endregion
        #endregion

        /// <summary>
        /// Adds preview text without editing anything. The enum name, without MultiLink wrapping,
        /// goes at the top of the type reference. Return mode adds the new text of each return that
        /// has no recursive call, and parameter mode adds each use's replacement text. The text
        /// commands carried by the member names are stripped for display, and empty results show
        /// nothing.
        /// </summary>
        private void CreateCodePreviewWindows(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, Method parentMethod, LanguageElementCollection references)
        {
            if(references == null || active == null || parentMethod == null)
                return;

            SourceRange activeRange = active.Range;
            string enumName = GetEnumerationName(parentMethod);
            ea.AddCodePreview(activeRange.Top, enumName);

            if(_BooleanToEnumType == BooleanToEnumType.ReturnType)
            {
                IElementCollection methodReferences									= parentMethod.FindAllReferences();

                foreach(Return item in references)
                {
                    DevExpress.CodeRush.StructuralParser.Expression expression = item.Expression;
                    if(expression != null)
                    {
						if(IsRecursiveCallReturnStatement(methodReferences, expression))
							continue;
                        string newExpression = GetNewReturnExpression(expression, enumName);
						CodeRush.StrUtil.RemoveTagsForPreview(ref newExpression);
                        if(!CodeRush.StrUtil.IsNullOrEmpty(newExpression))
                            ea.AddCodePreview(expression.Range.Top, newExpression);
                    }
                }
            }
            else
            {
                foreach(LanguageElement reference in references)
                {
                    SourceRange replaceRange;
                    string replaceText = GetParamReferenceReplaceText(reference, enumName, out replaceRange);

                    CodeRush.StrUtil.RemoveTagsForPreview(ref replaceText);
                    CodeRush.StrUtil.RemoveTagsForPreview(ref replaceText);

                    if(!CodeRush.StrUtil.IsNullOrEmpty(replaceText))
                        ea.AddCodePreview(replaceRange.Top, replaceText);
                }
            }
        }

        /// <summary>
        /// Marks what would change: the type reference, each return expression in return mode, and
        /// in parameter mode each use, widened to an enclosing inversion, comparison or assignment.
        /// For comparisons and assignments this mark is wider than the actual edit, which replaces
        /// one operand. Requires a non-null active, which the caller checks.
        /// </summary>
        private void AddPreviewItems(DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea, DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active, LanguageElementCollection references)
        {
            if(references == null)
                return;

            SourceRange activeRange = active.Range;
            ea.AddStrikethrough(activeRange);
            ea.AddInsertSymbol(activeRange.Top);

            if(_BooleanToEnumType == BooleanToEnumType.ReturnType)
            {
                foreach(Return item in references)
                {
                    DevExpress.CodeRush.StructuralParser.Expression expression = item.Expression;
                    if(expression != null)
                    {
                        ea.AddStrikethrough(expression.Range);
                        ea.AddInsertSymbol(expression.Range.Top);
                    }
                }
            }
            else
            {
                foreach(LanguageElement reference in references)
                {
                    SourceRange refRange    = reference.Range;
                    LanguageElement parent  = reference.Parent;
                    if(parent is LogicalInversion || parent is RelationalOperation || parent is Assignment)
                        refRange = parent.Range;

                    ea.AddStrikethrough(refRange);
                    ea.AddInsertSymbol(refRange.Top);
                }
            }
        }

		#region rpBooleanToEnum_PreparePreview()

		/// <summary>
		/// Gathers what the preview shows, using the mode from the last availability check:
		/// parameter uses for a parameter, return statements for a return type. No call-site
		/// changes are computed for the preview, so CollectParamReferences filters only if
		/// _ChangeCollection still holds entries.
		/// </summary>
		private void rpBooleanToEnum_PreparePreview(object sender, DevExpress.CodeRush.Core.PrepareContentPreviewEventArgs ea)
		{
			DevExpress.CodeRush.StructuralParser.TypeReferenceExpression active        = GetActiveTypeReference(ea.Element);
            if(active == null)
                return;

            Method parentMethod                         = GetParentMethod(active);
            SourceRange activeRange                     = active.Range;
            LanguageElementCollection referenceCollect  = null;

            switch(_BooleanToEnumType)
            {
                case BooleanToEnumType.Parameter:
                    {
                        Param param                         = active.GetParent(LanguageElementType.Param) as Param;
                        referenceCollect                    = CollectParamReferences(parentMethod, param);
                        break;
                    }
                case BooleanToEnumType.ReturnType:
                    {
                        referenceCollect                    = CollectReturnStatements(parentMethod);
                        break;
                    }
            }

            CreateCodePreviewWindows(ea, active, parentMethod, referenceCollect);
            AddPreviewItems(ea, active, referenceCollect);
		}
		#endregion
    }
}
