/*
 * Builds assertion calls for a method's parameters, or for the one reference under the caret, and
 * inserts them at the caret as a refactoring. IsAvailable picks the mode. It either leaves
 * ActiveReference null, so every reference-type parameter of the active member or property
 * accessor is checked, or it stores the code under the caret so only that element is checked.
 * GetChanges then builds each call's text through ElementToAssertion, collects the namespaces to
 * import and turns the joined text into one insertion. AddContractSettings holds the single option
 * that decides whether a message string is passed as the second assertion argument.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Text;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.CodeRush.Core.Replacement;
using System.Collections.Generic;

namespace Refactor_CreateMethodContract
{
    /// <summary>
    /// Holds one persisted flag, kept under the "General" section of a DecoupledStorage. A new
    /// instance starts with the flag set to true.
    /// </summary>
    public class AddContractSettings
    {
        private const string STR_GeneralSection = "General";
        private const string STR_ProvideDefaultContractMessage = "ProvideDefaultContractMessage";
        private const bool DEFAULT_ProvideDefaultContractMessage = true;

        private bool _ProvideDefaultContractMessage;
        public AddContractSettings()
        {
            _ProvideDefaultContractMessage = DEFAULT_ProvideDefaultContractMessage;
        }

        public bool ProvideDefaultContractMessage
        {
            get { return _ProvideDefaultContractMessage; }
            set { _ProvideDefaultContractMessage = value; }
        }

        /// <summary>
        /// Starts from the defaults and then overwrites them, so a key missing from storage yields
        /// the fallback passed to ReadBoolean, which is true.
        /// </summary>
        internal static AddContractSettings LoadFrom(DecoupledStorage storage)
        {
            AddContractSettings settings = new AddContractSettings();
            settings.Load(storage);
            return settings;
        }

        internal void Load(DecoupledStorage storage)
        {
            ProvideDefaultContractMessage = Convert.ToBoolean(storage.ReadBoolean(AddContractSettings.STR_GeneralSection, AddContractSettings.STR_ProvideDefaultContractMessage, DEFAULT_ProvideDefaultContractMessage));
        }

        internal void Save(DecoupledStorage storage)
        {
            storage.WriteBoolean(AddContractSettings.STR_GeneralSection, AddContractSettings.STR_ProvideDefaultContractMessage, ProvideDefaultContractMessage);
        }

        internal static AddContractSettings GetDefault()
        {
            return new AddContractSettings();
        }
    }

    public class AssertionRefactoring : MethodContractRefactoring
    {
        #region Class Constants
        /// <summary>
        /// Format strings for the optional message: {0} is the element name and {1} is the text
        /// from InfoUtils.GetNullName. STR_DefAssertionMessage fills {0} with that null text when
        /// no name is known.
        /// </summary>
        private const string STR_DefAssertionMessage = "parameter is {0}.";
        private const string STR_NullOrEmptyMessage = "{0} is {1} or empty.";
        private const string STR_NullMessage = "{0} is {1}.";
        #endregion
        #region Class Fields
        /// <summary>
        /// Joined assertion text from the latest GetChanges run; an empty value means there is
        /// nothing to insert.
        /// </summary>
        private string _AssertionExpansion;
        #endregion

        #region Constructors
        public AssertionRefactoring()
        {

        }
        #endregion

        #region Class Methods

        private string FromAssertionMessage(LanguageElement element, bool hasEmptyCheck)
        {
            string name = string.Empty;
            if (element != null)
                name = element.Name;
            return FromAssertionMessage(name, hasEmptyCheck);
        }

        /// <summary>
        /// For name "path" with hasEmptyCheck true, the result is "path is N or empty.", where N is
        /// the text from InfoUtils.GetNullName. With hasEmptyCheck false it is "path is N.". An
        /// empty or null name gives "parameter is N." whatever the flag.
        /// </summary>
        private string FromAssertionMessage(string name, bool hasEmptyCheck)
        {
            if (string.IsNullOrEmpty(name))
                return string.Format(STR_DefAssertionMessage, InfoUtils.GetNullName());
            if (hasEmptyCheck)
                return string.Format(STR_NullOrEmptyMessage, name, InfoUtils.GetNullName());
            return string.Format(STR_NullMessage, name, InfoUtils.GetNullName());
        }


        /// <summary>
        /// Picks the targets: the single stored ActiveReference when IsAvailable found one,
        /// otherwise the reference-type parameters of the property accessor if set, else those of
        /// the active member. Entries that are not LanguageElements, and calls that generate empty
        /// text, are skipped. The rest are appended with no separator added here. No targets gives
        /// an empty string.
        /// </summary>
        private string GetAssertionExpansions()
        {
            IHasParameters member = _ActiveMember;
            if (_PropertyAccessor != null)
                member = _PropertyAccessor;

            ArrayList parameters = null;
            if (ActiveReference != null)
            {
                parameters = new ArrayList();
                parameters.Add(ActiveReference);
            }
            else
                parameters = InfoUtils.GetReferenceTypeParameters(member, AssertionType);
            if ((parameters == null) || parameters.Count == 0)
                return string.Empty;
            StringBuilder source = new StringBuilder();
            for (int i = parameters.Count, j = 0; j < i; j++)
            {
                var element = parameters[j] as LanguageElement;
                if (element == null)
                    continue;
                string assertion = ElementToAssertion(element);
                if ((assertion != null) && (assertion.Length > 0))
                    source.Append(assertion);
            }
            return source.ToString();
        }

        /// <summary>
        /// Set by GetAssertionArguments when any parameter check needs the System namespace. It is
        /// ORed across parameters, so one such check is enough.
        /// </summary>
        private bool needDeclareSystemNamespace = false;

        private bool NeedPasteExpansions()
        {
            return string.IsNullOrEmpty(_AssertionExpansion);

        }

        private void InitializeExpansions()
        {
            _AssertionExpansion = GetAssertionExpansions();
        }

        /// <summary>
        /// Builds the argument list. First comes the check expression: GetCheckForParameter for a
        /// parameter, otherwise the active reference's declaration, wrapped by
        /// GetContractCheckForExpression. Then, outside native projects and when the setting is on,
        /// a string-literal message follows, whose "or empty" wording depends on the out flag from
        /// the check. If no check expression is produced, the list can hold only the message.
        /// </summary>
        protected virtual DevExpress.CodeRush.StructuralParser.ExpressionCollection GetAssertionArguments(LanguageElement element, bool projectIsNative)
        {
            var expressions = new ExpressionCollection();
            var isNull = false;
            Expression expr = null;
            if (element is Param)
            {
                bool needSystem;
                expr = GetCheckForParameter(element as Param, out isNull, out needSystem);
                needDeclareSystemNamespace |= needSystem;
            }
            else
                expr = GetExpressionForActiveDeclaration(ActiveReferenceDeclaration, this, out isNull);
            if (expr != null)
            {
                expr = GetContractCheckForExpression(expr);
                expressions.Add(expr);
            }
            if (!projectIsNative && CreateMethodContractPlugIn.AddContractSettings.ProvideDefaultContractMessage)
            {
                string msg = FromAssertionMessage(element, isNull);
                var primitiveExpression = new PrimitiveExpression(msg);
                primitiveExpression.PrimitiveType = PrimitiveType.String;
                primitiveExpression.PrimitiveValue = msg;
                expressions.Add(primitiveExpression);
            }
            return expressions;
        }

        /// <summary>
        /// Return-value variant: the check is added without a null test, and the message names
        /// "result".
        /// </summary>
        protected virtual DevExpress.CodeRush.StructuralParser.ExpressionCollection GetAssertionArguments(TypeReferenceExpression returnTypeRef, bool projectIsNative)
        {
            var expressions = new ExpressionCollection();
            var isNull = false;
            var expr = GetContraCheckForReturnValue(returnTypeRef, out isNull);
            expressions.Add(expr);
            if (!projectIsNative && CreateMethodContractPlugIn.AddContractSettings.ProvideDefaultContractMessage)
            {
                string msg = FromAssertionMessage("result", isNull);
                var primitiveExpression = new PrimitiveExpression(msg);
                primitiveExpression.PrimitiveType = PrimitiveType.String;
                primitiveExpression.PrimitiveValue = msg;
                expressions.Add(primitiveExpression);
            }
            return expressions;
        }

        /// <summary>
        /// Native projects get a bare assert reference. Other projects get AssertionClassName and
        /// AssertionMethodName joined with a dot by the builder. Callers fill in the arguments
        /// afterwards.
        /// </summary>
        private MethodCall GetMethodCallWithoutArguments(bool projectIsNative)
        {
            var methodCall = new MethodCall();
            if (projectIsNative)
                methodCall.Qualifier = new MethodReferenceExpression("assert", SourceRange.Empty);
            else
                methodCall.Qualifier = _Builder.BuildMemberAccessReference(AssertionClassName, AssertionMethodName, MemberAccesOperatorType.Dot);
            return methodCall;
        }

        /// <summary>
        /// Reads the active project's native flag on every call. No active project counts as
        /// non-native, so the qualified call with an optional message is produced.
        /// </summary>
        protected virtual string ElementToAssertion(LanguageElement element)
        {
            var project = CodeRush.Source.ActiveProject;
            var projectIsNative = project != null ? project.HasNativeCompileOptions : false;
            var methodCall = GetMethodCallWithoutArguments(projectIsNative);
            methodCall.Arguments = GetAssertionArguments(element, projectIsNative);
            return CodeRush.Language.GenerateElement(methodCall);
        }

        protected virtual string ResultToAssertion(Method method)
        {
            if (method == null)
                return string.Empty;
            return this.ResultToAssertion(method.MemberTypeReference);
        }

        protected virtual string ResultToAssertion(TypeReferenceExpression typeRef)
        {
            var project = CodeRush.Source.ActiveProject;
            var projectIsNative = project != null ? project.HasNativeCompileOptions : false;
            var methodCall = GetMethodCallWithoutArguments(projectIsNative);
            methodCall.Arguments = GetAssertionArguments(typeRef, projectIsNative);
            return CodeRush.Language.GenerateElement(methodCall);
        }
        #endregion



        #region Virtual Properties
        protected virtual string AssertionClassName
        {
            get { return "Debug"; }
        }

        protected virtual string AssertionMethodName
        {
            get { return "Assert"; }
        }

        protected virtual string NamespaceReferenceName
        {
            get { return "System" + CodeRush.Language.TypeAccessOperator + "Diagnostics"; }
        }

        protected virtual CheckType AssertionType
        {
            get { return CheckType.Assertion; }
        }

        protected virtual string AssertionMessage
        {
            get { return STR_DefAssertionMessage; }
        }
        #endregion

        #region MethodContractRefactoring overrides
        /// <summary>
        /// Expansions must be built before the System check below, because building them is what
        /// sets the flag. The namespaceReferences out list is assigned even when null is returned
        /// for having nothing to insert.
        /// </summary>
        protected override FileChangeCollection GetChanges(out List<string> namespaceReferences)
        {
            needDeclareSystemNamespace = false;
            InitializeExpansions();
            namespaceReferences = GetNamespaceReferences();
            // The flag is cleared above before each run, so it reflects only the current run.
            if (this.needDeclareSystemNamespace)
                namespaceReferences.Add("System");
            string expasion = _AssertionExpansion;
            if (string.IsNullOrEmpty(expasion))
                return null;
            return GetChangesForExpansion(expasion);
        }


        /// <summary>
        /// Inserts the text as one zero-length change at the active view's caret, after
        /// CorrectReferenceInsertPositionIfNeeded may have moved that point. Empty text gives null.
        /// </summary>
        protected FileChangeCollection GetChangesForExpansion(string expansion)
        {
            if (string.IsNullOrEmpty(expansion))
                return null;
            FileChangeCollection changes = new FileChangeCollection();
            SourcePoint point = _ActiveView.Caret.SourcePoint;
            CorrectReferenceInsertPositionIfNeeded(ref point);


            FileChange change = new FileChange(_ActiveDocument.FullName, new SourceRange(point, point), expansion);
            changes.Add(change);
            return changes;
        }

        /// <summary>
        /// Native projects get no namespace here. Other projects, including when no project is
        /// active, get System.Diagnostics spelled with the language's type access operator.
        /// </summary>
        protected List<string> GetNamespaceReferences()
        {
            List<string> references = new List<string>();
            var project = CodeRush.Source.ActiveProject;
            if ((project == null) || !project.HasNativeCompileOptions)
                references.Add(NamespaceReferenceName);
            return references;
        }


        /// <summary>
        /// Clears both stored targets first, so a target from an earlier check does not carry over.
        /// Parameter mode leaves ActiveReference null, which later makes GetAssertionExpansions
        /// check all reference-type parameters. Reference mode stores the caret's code element, so
        /// only that element is checked.
        /// </summary>
        protected override bool IsAvailable(RefactoringContext context)
        {
            ActiveReference = null;
            ActiveReferenceDeclaration = null;
            if (AvailabilityHelper.IsAvailableForRefParameters(context, AssertionType))
                return true;
            if (AvailabilityHelper.IsAvailableForReference(context, this, AssertionType))
            {
                ActiveReference = context.CodeActive;
                return true;
            }
            return false;
        }

        public override string Name
        {
            get { return UseParameterAssertionsContract.Name; }
        }

        public override string Caption
        {
            get { return UseParameterAssertionsContract.Name; }
        }

        public override string Description
        {
            get { return UseParameterAssertionsContract.Description; }
        }
        #endregion

    }
}
