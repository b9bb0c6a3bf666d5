/*
 * Builds guard clauses of the form "if (check) throw new ArgumentNullException(...)" or
 * "ArgumentException(...)" and inserts them at the caret. IsAvailable first clears the active
 * reference and its declaration, then asks the availability helper whether reference parameters
 * qualify. GetChanges calls InitializeExpansions, which collects either the single active
 * reference or the member's reference-type parameters. It then renders one guard per element
 * through ParamToTrowException and concatenates them into _ThrowExceptionExpansions. Non-empty
 * text becomes one insertion FileChange, and the System namespace is requested for non-native
 * projects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;

using DevExpress.Refactor.Core;

using DevExpress.CodeRush.StructuralParser;

namespace Refactor_CreateMethodContract
{
    public class ThrowExceptionsRefactoring : MethodContractRefactoring
    {
        private const string STR_System = "System";

        private const string STR_DefMessage = "parameter is {0}.";
        /// <summary>
        /// Placeholder {0} receives the element name and {1} the language's null keyword from
        /// InfoUtils.GetNullName; if that returns "null", a parameter "text" yields "text is null
        /// or empty.".
        /// </summary>
        private const string STR_NullOrEmptyMessage = "{0} is {1} or empty.";
        private const string STR_NullMessage = "{0} is {1}.";

        private const string STR_ExceptionNullText = "ArgumentNullException";
        private const string STR_ExceptionNullOrEmptyText = "ArgumentException";

        string _ThrowExceptionExpansions;
        bool needDeclareSystemNamespace = false;

        public ThrowExceptionsRefactoring()
            : base()
        {
        }

        #region Add Paramter contract

        // generate "if (parameter == null)  throw new ArgumentNullException("<Param.Name>", <string defMessage>);" code
        string ParamToTrowException(LanguageElement element, out bool needDeclareSystemNamespace)
        {
            // The out flag is assigned before any early return, so every exit path leaves it
            // defined, as C# requires.
            needDeclareSystemNamespace = false;
            if (element == null)
                return string.Empty;

            bool couldBeEmpty = false;

            Expression check = null;

            // Parameters get their check from GetCheckForParameter; any other element falls back
            // to the active reference declaration, and with neither no guard is produced.
            if (element is Param)
            {
                Param param = element as Param;
                check = GetCheckForParameter(param, out couldBeEmpty, out needDeclareSystemNamespace);
            }
            else if (ActiveReferenceDeclaration != null)
                check = GetExpressionForActiveDeclaration(ActiveReferenceDeclaration, this, out couldBeEmpty);

            if (check == null)
                return string.Empty;

            string message = STR_NullMessage;

            // When the helper reports the value could be empty, the message, argument order and
            // exception type all switch to the null-or-empty variant.
            if (couldBeEmpty)
                message = STR_NullOrEmptyMessage;

            message = string.Format(message, element.Name, InfoUtils.GetNullName());

            PrimitiveExpression defaultMessage = new PrimitiveExpression(message);
            defaultMessage.PrimitiveValue = message;
            defaultMessage.PrimitiveType = PrimitiveType.String;

            PrimitiveExpression namePrimitive = new PrimitiveExpression(element.Name);
            namePrimitive.PrimitiveValue = element.Name;
            namePrimitive.PrimitiveType = PrimitiveType.String;

            ExpressionCollection args = new ExpressionCollection();
            // The order follows the .NET constructors: ArgumentException takes (message,
            // paramName) while ArgumentNullException takes (paramName, message). With the
            // default-message setting off, only the name literal is passed.
            if (couldBeEmpty)
            {
                if (CreateMethodContractPlugIn.AddContractSettings.ProvideDefaultContractMessage)
                     args.Add(defaultMessage);
                args.Add(namePrimitive);
            }
            else
            {
                args.Add(namePrimitive);
                if (CreateMethodContractPlugIn.AddContractSettings.ProvideDefaultContractMessage)
                    args.Add(defaultMessage);
            }

            string Type = STR_ExceptionNullText;
            if (couldBeEmpty)
                Type = STR_ExceptionNullOrEmptyText;

            Expression exception = _Builder.BuildManagedObjectCreationExpression(Type, args);

            ProjectElement project = CodeRush.Source.ActiveProject;
            // For projects with native compile options, the thrown expression is replaced by the
            // message string literal itself instead of an exception object.
            if ((project != null) && (project.HasNativeCompileOptions))
            // C++/CLI project
                exception = defaultMessage;

            Throw throwException = new Throw();
            throwException.Expression = exception;

            // The throw is added as the if's child node, and GenerateElement renders the whole
            // statement in the active language.
            If ifElement = new If();
            ifElement.Expression = check;
            ifElement.AddNode(throwException);

            return CodeRush.Language.GenerateElement(ifElement);
        }

        #endregion Add Paramter contract

        #region Generate Expansions syblings

        string GetThrowExceptionExpansions()
        {
            // A property accessor, when present, takes precedence over the active member as the
            // source of parameters.
            IHasParameters member = _ActiveMember;
            if (_PropertyAccessor != null)
                member = _PropertyAccessor;

            ArrayList parameters = null;
            // An active reference limits the output to that one element instead of scanning every
            // reference-type parameter.
            if (ActiveReference != null)
            {
                parameters = new ArrayList();
                parameters.Add(ActiveReference);
            }
            else
                parameters = InfoUtils.GetReferenceTypeParameters(member, CheckType.ThrowException);

            if (parameters == null || parameters.Count == 0)
                return string.Empty;

            StringBuilder builder = new StringBuilder();
            int count = parameters.Count;
            for (int i = 0; i < count; i++)
            {
                LanguageElement element = parameters[i] as LanguageElement;
                if (element == null)
                    continue;

                bool needDeclareSys = false; ;
                string result = ParamToTrowException(element, out needDeclareSys);
                // Elements for which no check could be built contribute nothing and are skipped.
                if (result == null || result.Length <= 0)
                    continue;

                needDeclareSystemNamespace = needDeclareSys;
                builder.Append(result);
            }

            return builder.ToString();
        }

        bool NeedPasteExpansions()
        {
            return !CodeRush.StrUtil.IsNullOrEmpty(_ThrowExceptionExpansions);
        }

        void InitializeExpansions()
        {
            _ThrowExceptionExpansions = GetThrowExceptionExpansions();
        }

        #endregion Generate Expansions syblings

        protected override FileChangeCollection GetChanges(out List<string> namespaceReferences)
        {
            namespaceReferences = new List<String>();
            // This must run first, because NeedPasteExpansions and the rest of GetChanges read the
            // cached _ThrowExceptionExpansions field.
            InitializeExpansions();

            // Returning null signals that there is nothing to insert.
            if (!NeedPasteExpansions())
                return null;

            ProjectElement project = CodeRush.Source.ActiveProject;
            SourcePoint target = _ActiveView.Caret.SourcePoint;
            // The caret point is passed by reference so the base helper can move it to a valid
            // insertion position before the change is built.
            CorrectReferenceInsertPositionIfNeeded(ref target);
            string fileName = _ActiveDocument.FullName;

            FileChangeCollection methodContracts = new FileChangeCollection();

            if (!CodeRush.StrUtil.IsNullOrEmpty(_ThrowExceptionExpansions))
            {
                // A null project, or one with native compile options, gets no System reference.
                if ((project != null) && (!project.HasNativeCompileOptions))
                    namespaceReferences.Add(STR_System);
                // The start and end of the range are the same point, so the change inserts text
                // without replacing any.
                FileChange fc = new FileChange(fileName,
                    new SourceRange(target, target), _ThrowExceptionExpansions);

                methodContracts.Add(fc);
            }
            return methodContracts;
        }

        #region IRefactoring members

        protected override bool IsAvailable(RefactoringContext context)
        {
            // These are reset on every availability check so that a reference left from an earlier
            // invocation does not steer the next one.
            ActiveReference = null;
            ActiveReferenceDeclaration = null;

            if (AvailabilityHelper.IsAvailableForRefParameters(context, CheckType.ThrowException))
                return true;

            return false;
        }

        public override string Name
        {
            get { return DevExpress.Refactor.Core.UI.ThrowExceptionsContract.Name; }
        }

        public override string Caption
        {
            // Caption reuses the Name text rather than a separate caption resource.
            get { return DevExpress.Refactor.Core.UI.ThrowExceptionsContract.Name; }
        }

        public override string Description
        {
            get { return DevExpress.Refactor.Core.UI.ThrowExceptionsContract.Description; }
        }

        #endregion IRefactoring members
    }
}
