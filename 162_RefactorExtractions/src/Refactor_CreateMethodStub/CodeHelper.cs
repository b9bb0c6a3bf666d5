/*
 * Builds a statement that throws a new NotImplementedException, for use in generated method stubs.
 * The one-argument overload passes false, so its callers get a plain Throw node. With text fields
 * requested, the node is rendered to code text and returned as a snippet element.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_CreateMethodStub {
    internal sealed class CodeHelper {
        /// <summary>
        /// The private constructor stops instances, so the members are used only statically.
        /// </summary>
        private CodeHelper() { }

        public static LanguageElement GetThrowStatement(SourceFile targetFile) {
            return GetThrowStatement(targetFile, false);
        }

        #region General Statement Helpers

        /// <summary>
        ///   Returns a statement that throws system.NotImplementedException
        /// </summary>
        public static LanguageElement GetThrowStatement(SourceFile targetFile, bool useTextFields) {
            Throw result = new Throw();

            // Joining the parts with the active language's type access operator keeps the name
            // valid for the current language.
            string exceptionName = "System" + CodeRush.Language.TypeAccessOperator + "NotImplementedException";

            TypeReferenceExpression typeReferenceExpression = null;
            // The exception reference is simplified against the target file only when a file is
            // given and the type can be found.
            if (targetFile != null) {
                ITypeElement exceptionType = CodeRush.Source.FindType(exceptionName);
                if (exceptionType != null) {
                    TypeReferenceExpression exceptionReference = SourceModelUtils.CreateTypeReference(exceptionType);
                    if (exceptionReference != null)
                        typeReferenceExpression = SourceModelUtils.SimplifyTypeReference(targetFile, exceptionReference);
                }
            }

            // The fallback uses the name with its namespace stripped when no file, type or
            // reference was available.
            if (typeReferenceExpression == null)
                typeReferenceExpression = new TypeReferenceExpression(CodeRush.Source.StripNamespace(exceptionName));

            result.Expression = new ObjectCreationExpression(typeReferenceExpression);

            if (useTextFields) {
                string s = CodeRush.CodeMod.GenerateCode(result);
                // The generated code is wrapped in final-target markers and ends with CRLF.
                s = TextCommands.FinalTargetStart + s + TextCommands.FinalTargetEnd + "\r\n";
                return new SnippetCodeElement(s);
            }

            return result;
        }
        #endregion
    }
}
