using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix;
using Constants = DevExpress.ZenmeRix.Constants;

namespace Refactor_AnonymousTypes {
    /// <summary>
    /// Помощник для работы с анонимными переменными.
    /// </summary>
    public sealed partial class VariableHelper
    {
        #region Fields
        
        /// <summary>
        /// Имя типа, к которому приводятся анонимные переменные.
        /// </summary>
        public const string STR_Object = "Object";
        /// <summary>
        /// Имя типа, обозначающее неявное приведение.
        /// </summary>
        public const string STR_Var = "var";

        #endregion

        #region Constructors

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="VariableHelper"/>.
        /// </summary>
        private VariableHelper() { }

        #endregion

        #region Methods

        /// <summary>
        /// Возвращает переменную по заданному элементу кода.
        /// </summary>
        /// <param name="element">Элемент кода для поиска.</param>
        /// <returns>Объект типа <see cref="ImplicitVariable"/>.</returns>
        public static ImplicitVariable GetImplicitVariable(LanguageElement element) {
            // A null element yields null rather than throwing, so callers can pass the element
            // under the caret directly.
            if (element == null)
                return null;
            // The element may be the variable itself or any node nested inside it, such as part of
            // its initializer; the parent lookup covers the second case.
            ImplicitVariable variable = element as ImplicitVariable;
            if (variable == null)
                variable = element.GetParent(LanguageElementType.ImplicitVariable) as ImplicitVariable;
            return variable;
        }

        /// <summary>
        /// Возвращает код невявной переменной или константы в текстовом формате.
        /// </summary>
        /// <param name="element">Переменная/константа.</param>
        public static string GetVariableCode(LanguageElement element) {
            // The generated text ends with a line terminator, which is stripped so the result can
            // be spliced into the middle of an existing line.
            string variableText = CodeRush.Language.GenerateElement(element);
            return CodeRush.StrUtil.RemoveTrailingLineTerminator(variableText);
        }

        /// <summary>
        /// Возвращает имя неявной переменной или константы.
        /// </summary>
        /// <param name="variable">Переменная/константа.</param>
        /// <returns>Имя переменной/константы.</returns>
        public static string GetVariableName(Variable variable) {
            if (variable == null)
                return string.Empty;
            // The caret offset is taken relative to the start of the name so the caret marker
            // lands where the user was inside the name.
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            SourceRange nameRange = variable.NameRange;
            int cursorPos = caret.Offset - nameRange.Start.Offset;
            string name = variable.Name;
            // A caret before the name, for example on the type, clamps to 0, and one past the end
            // clamps to the name length; without this, Insert would throw.
            if (cursorPos < 0)
                cursorPos = 0;
            if (cursorPos > name.Length)
                cursorPos = name.Length;
            // For name "count" with the caret two characters in, the result is "co" + caret marker
            // + "unt".
            return name.Insert(cursorPos, Constants.TextCommands.Caret);
        }

        /// <summary>
        /// Определяет, является ли переменная неявной.
        /// </summary>
        /// <param name="variable">Проверяемая переменная.</param>
        /// <returns>
        /// Истина – если переменная является неявной; иначе – ложь.
        /// </returns>
        public static bool IsImplicitVariable(InitializedVariable variable) {
            return variable is ImplicitVariable;
        }

        /// <summary>
        /// Определяет, допустимо ли выделение участка кода.
        /// </summary>
        /// <param name="variable">Переменная, относящаяся к выделенному участку.</param>
        /// <param name="selection">Выделенный участок текста.</param>
        /// <param name="caret">Позиция курсора.</param>
        /// <returns>
        /// Истина – если выделенный участок является допустимым; иначе – ложь.
        /// </returns>
        public static bool IsValidSelection(Variable variable,
                                            TextViewSelection selection,
                                            SourcePoint caret) {
            if (variable == null || selection == null)
                return false;
            // With an active selection, only a selection covering exactly the name is accepted;
            // partial or wider selections are rejected.
            if (selection.Exists)
                return selection.LogicalRange == variable.NameRange;

            SourceRange nameRange = variable.NameRange;
            SourceRange typeRange = variable.TypeRange;
            // An implicit declaration has no type range, so the first word of the declaration,
            // such as "var", stands in for it.
            if (typeRange.IsEmpty)
                typeRange = CodeRush.Source.GetStartWordRange(variable);
            if (nameRange.Contains(caret) || typeRange.Contains(caret))
                return true;

            // The caret may also sit inside the "As" part of the declaration; an empty range is
            // skipped.
            SourceRange initRange = variable.AsRange;
            if (!initRange.IsEmpty && initRange.Contains(caret))
                return true;

            return false;
        }

        /// <summary>
        /// Определяет, является ли переменная полностью определенной (с выражением инициализации). 
        /// </summary>
        /// <param name="variable">Проверяемая переменная.</param>
        /// <returns>
        /// Истина – если является полностью определенной; иначе – ложь.
        /// </returns>
        public static bool IsValidVariable(InitializedVariable variable) {
            if (variable == null)
                return false;
            if (variable.Expression == null)
                return false;
            // Both the initializer and a resolved type are required, because the explicit form
            // needs a concrete type to write in place of the implicit one.
            if (variable.MemberTypeReference == null)
                return false;
            return true;
        }

        /// <summary>
        /// Формирует обычную переменную или константу на основе имени, типа и
        /// выражения инициализации.
        /// </summary>
        /// <param name="active">Активная неявная переменная / константа.</param>
        /// <param name="name">Имя переменной / константы.</param>
        /// <param name="type">Тип переменной / константы.</param>
        /// <param name="expr">Выражение инициализации переменной / константы.</param>
        /// <returns>Обычная переменная, сформированная по переданным параметрам.</returns>
        public static string MakeExplicit(Variable active, string name, TypeReferenceExpression type, Expression expr) {
            if (CodeRush.StrUtil.IsNullOrEmpty(name) || type == null)
                return string.Empty;
            Variable variable;
            // Without an initializer a plain declaration is built; a const keeps its kind only
            // when an initializer exists to assign.
            if (expr == null)
                variable = new Variable();
            else if (active != null && active.IsConst) {
                variable = new Const();
                ((Const)variable).Expression = expr;
            } else {
                variable = new InitializedVariable();
                ((InitializedVariable)variable).Expression = expr;
            }
            variable.Name = name;
            variable.MemberTypeReference = type;
            // Modifiers are copied from the original declaration so the rewritten text keeps its
            // static, detail and array shape.
            if (active != null) {
                variable.IsDetailNode = active.IsDetailNode;
                variable.IsStatic = active.IsStatic;
                // Visibility is copied only for fields with explicit visibility, so default
                // visibility is not written out.
                if (active.IsField && !active.IsDefaultVisibility)
                    variable.Visibility = active.Visibility;
                if (active.HasArrayNameModifiers)
                    variable.ArrayNameModifiers.AddRange(active.ArrayNameModifiers);
            }
            return GetVariableCode(variable);
        }

        /// <summary>
        /// Заменяет участок кода, отвечающий за объявление переменной, на указанный элемент. 
        /// </summary>
        /// <param name="document">Документ, в котором хранится код.</param>
        /// <param name="variable">Заменяемая переменная.</param>
        /// <param name="newVariable">Объявление новой переменной.</param>
        public static void ReplaceDeclaration(TextDocument document,
                                              LanguageElement variable,
                                              string newVariable) {
            // The range is cloned so later edits to the document do not shift the range this call
            // works on.
            ReplaceDeclaration(document, variable.Range.Clone(), newVariable);
        }

        /// <summary>
        /// Заменяет участок кода, отвечающий за объявление переменной, на указанную.
        /// </summary>
        /// <param name="document">Документ, в котором хранится код.</param>
        /// <param name="varRange">Диапазон кода заменяемой переменной.</param>
        /// <param name="newVariable">Объявление новой переменной.</param>
        public static void ReplaceDeclaration(TextDocument document,
                                              SourceRange varRange,
                                              string newVariable) {
            if (document == null || CodeRush.StrUtil.IsNullOrEmpty(newVariable))
                return;
            SourceRange replaceRange = varRange;
            // If the old text ends with ";" but the new text does not, the semicolon is kept by
            // shrinking the deleted range by one character.
            if (document.GetText(varRange).EndsWith(";") && !newVariable.EndsWith(";"))
                replaceRange = new SourceRange(varRange.Start, varRange.End.OffsetPoint(0, -1));
            document.DeleteText(replaceRange);
            // Insertion uses the original start, which deleting text from that point onward leaves
            // unchanged.
            CodeRush.TextExpansions.Insert(document, varRange.Start, newVariable, false, true);
        }

        #endregion
    }
} 
