using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	using CodeRush = DevExpress.CodeRush.Core.CodeRush;
	/// <summary>
	/// Provides helper methods for converting fields into declarations and generating declarations for fields
	/// </summary>
	public partial class DeclarationsHelper {
		/// <summary>
		/// Returned by GetMethodName when no element is given, so callers always get a non-empty
		/// name.
		/// </summary>
		private const string STR_DefaultMethodName = "Method";
		#region Properties and Fields
		/// <summary>
		/// Shared across all calls. GetFieldName overwrites it on each conversion, so it holds the
		/// name from the most recent call only.
		/// </summary>
		static string _FieldName = string.Empty;
		/// <summary>
		/// The name of the field that represents a converted local declaration
		/// </summary>
		public static string FieldName {
			get { return DeclarationsHelper._FieldName; }
			set {
				if (DeclarationsHelper._FieldName == value)
					return;
				DeclarationsHelper._FieldName = value;
			}
		}

		/// <summary>
		/// Updated after each replacement and read by GetPositionPointBelow as a fallback insertion
		/// point. It keeps the position from the most recent conversion until another one
		/// overwrites it.
		/// </summary>
		static SourcePoint _FieldEndPoint = SourcePoint.Empty;
		/// <summary>
		/// The position of the end of the field that represents a converted local declaration
		/// </summary>
		public static SourcePoint FieldEndPoint {
			get { return DeclarationsHelper._FieldEndPoint; }
			set {
				if (DeclarationsHelper._FieldEndPoint == value)
					return;
				DeclarationsHelper._FieldEndPoint = value;
			}
		}
		#endregion

		#region GetElementName
		private static string GetElementName(LanguageElement element) {
			string result = string.Empty;
			if (element == null)
				return result;

			// Brackets are stripped so that a name such as "a[]" becomes "a" before the naming
			// convention is applied. The array part is added back later from the declaration's
			// array name modifiers.
			result = element.Name;
			result = result.Replace("[", "");
			result = result.Replace("]", "");
			return result;
		}
		#endregion
		#region GetUniqueName
		private static string GetUniqueName(LanguageElement element, string name) {
			string result = string.Empty;
			if (element == null || name == string.Empty)
				return result;

			// If the naming format leaves the name as it was, the collision check is skipped and
			// the original name is kept, because it already exists in scope as the field being
			// converted.
			result = CodeRush.Strings.Get("FormatFieldName", name);
			if (name != result)
				result = NameCollision.GetUniqueNameInsideScope(element.GetParentClassInterfaceStructOrModule(), result);
			return result;
		}
		#endregion
		#region GetFieldName
		/// <summary>
		/// Sets FieldName as a side effect even when convertName is false. The cast to Variable
		/// throws if the element is not a Variable, but both public entry points check this first.
		/// </summary>
		private static string GetFieldName(LanguageElement declaration, bool convertName) {
			string result = string.Empty;
			if (declaration == null)
				return result;

			// Records the unconverted name first, so FieldName is still correct if a later step
			// returns early.
			FieldName = declaration.Name;
			if (!convertName)
				return FieldName;
			
			string elementName = GetElementName(declaration);
			result = GetUniqueName(declaration, elementName);
			
			string newFieldName = FormatNameFromArrayModifiers(declaration, result);
			FieldName = newFieldName;
			result = newFieldName;
			
			// A Basic WithEvents field must keep its modifier, so it is put in front of the
			// generated name.
			if (((Variable) declaration).IsWithEvents)
				return "WithEvents " + result;
			return result;
		}
		#endregion
		#region GetFieldType
		private static string GetFieldType(LanguageElement declaration) {
			if (declaration == null)
				return string.Empty;
			
			// The type text is copied straight from the active document, so the new field keeps
			// the exact spelling the user wrote, including any generic arguments.
			SourceRange typeRange = ((Variable) (Variable) declaration).TypeRange;
			if (typeRange == SourceRange.Empty)
				return string.Empty;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return string.Empty;			
			
			return document.GetText(typeRange);
		}
		#endregion
		#region GetVariableRangeWithComments
		/// <summary>
		/// Ends the range where the first comment detail starts, so that a trailing comment stays
		/// in place when SetText replaces the declaration. With no comment detail, the whole
		/// element range is used.
		/// </summary>
		static SourceRange GetVariableRangeWithComments(LanguageElement element) {
			if (element == null)
				return SourceRange.Empty;

			for (int index = 0; index < element.DetailNodeCount; index++) {
				LanguageElement elementDetail = element.DetailNodes[index] as LanguageElement;
				if (elementDetail == null)
					continue;
				if (elementDetail is Comment)
					return new SourceRange(element.Range.Start.Line, element.Range.Start.Offset, elementDetail.Range.Start.Line, elementDetail.Range.Start.Offset);
			}
			return element.Range;
		}
		#endregion
		#region FormatNameFromArrayModifiers
		/// <summary>
		/// Adds the text of every modifier to the name in order. For example, the name "_items"
		/// with the modifiers "[" and "]" gives "_items[]". Null modifiers are skipped.
		/// </summary>
		private static string FormatNameFromArrayModifiers(LanguageElementCollection nameModifiers, TextDocument document, string result) {
			if (nameModifiers == null || document == null || result == null)
				return string.Empty;
			
			string modifiers = string.Empty;			
			for (int index = 0; index < nameModifiers.Count; index++) {				
				LanguageElement modifier = nameModifiers[index];
				if (modifier != null) {
					string nameModifier = document.GetText(modifier.Range);					
					modifiers += nameModifier;
				}
			}
			return string.Format("{0}{1}", result, modifiers);
		}
		private static string FormatNameFromArrayModifiers(LanguageElement declaration, string name) {
			string result = name;
			if (declaration == null || name == string.Empty)
				return result;
			
			LanguageElementCollection nameModifiers = ((BaseVariable) (Variable) declaration).ArrayNameModifiers;
			if (nameModifiers == null || nameModifiers.Count == 0)
				return result;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return result;
			
			return FormatNameFromArrayModifiers(nameModifiers, document, result);
		}
		#endregion
		#region ReplaceFieldFromDeclarationList
		private static void ReplaceFieldFromDeclarationList(LanguageElement declaration, TextDocument document, string newDeclaration) {
			if (declaration == null || document == null || newDeclaration == string.Empty)
				return;

			// The new declaration is placed at the start of the whole list, not at the variable's
			// own position, so it comes out as a separate statement before the remaining
			// variables.
			LanguageElement firstVariable = GetFirstVariableFromList(declaration);
			LanguageElement lastVariable = GetLastVariableFromList(declaration);
			if (firstVariable == null)
				firstVariable = declaration;
			if (lastVariable == null)
				lastVariable = declaration;
			SourcePoint endPoint = lastVariable.Range.End;
			SourcePoint beginPoint = firstVariable.Range.Start;
			string insertCode = newDeclaration + "\r\n";
			//Bind points to code
			beginPoint.BindToCode(document);
			endPoint.BindToCode(document);
			//Cut variable from declaration
			ElementDeletion.RemoveVariableFromMultipleDeclaration(declaration);
			//Insert new declaration
			SourceRange newRange = document.InsertText(beginPoint, insertCode);
			//Format new range
			SourceRange formatedRange = document.Format(newRange);
			//Remove bindings
			if (beginPoint.IsBoundToCode)
				beginPoint.RemoveBinding();
			if (endPoint.IsBoundToCode)
				endPoint.RemoveBinding();
			// This is the end of the original list after both edits, not the end of the inserted
			// text.
			FieldEndPoint = endPoint;
		}
		#endregion
		#region ReplaceFieldDeclarationVariable
		private static void ReplaceFieldDeclarationVariable(LanguageElement element, TextDocument document, string declaration) {
			if (element == null || document == null || declaration == string.Empty)
				return;
			SourceRange elementRange = GetVariableRangeWithComments(element);
			SourceRange setedRange = document.SetText(elementRange, declaration);
			FieldEndPoint = setedRange.End;
		}
		#endregion
		#region ReplaceField
		private static void ReplaceField(LanguageElement element, string declaration) {
			if (element == null || declaration == string.Empty)
				return;
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			if (document == null)
				return;
			
			// A variable that shares a declaration with others cannot be replaced in place. It is
			// cut out of the list and then declared separately.
			if (((Variable) element).IsInDeclarationList)
				ReplaceFieldFromDeclarationList(element, document, declaration);
			else
				ReplaceFieldDeclarationVariable(element, document, declaration);
		}
		#endregion
		#region SetVariableProperties
		private static void SetVariableProperties(Variable variable, Variable declaration, MemberVisibility visibility) {
			if (variable == null || declaration == null)
				return;
			
			variable.Visibility = visibility;
			variable.IsStatic = declaration.IsStatic;
			variable.IsReadOnly = declaration.IsReadOnly;
			variable.IsWriteOnly = declaration.IsWriteOnly;
		}
		#endregion
		#region GenerateElement
		private static string GenerateElement(LanguageElement element) {
			if (element == null)
				return string.Empty;

			string result = CodeRush.Language.GenerateElement(element);
			return CodeRush.StrUtil.RemoveLastLineTerminator(result);
		}
		#endregion
		#region GetInitializedVariableField
		private static string GetInitializedVariableField(LanguageElement declaration, MemberVisibility visibility, string name, string type) {
			if (declaration == null || name == string.Empty || type == string.Empty)
				return string.Empty;

			ElementBuilder elBuilder = CodeRush.Language.GetActiveElementBuilder();
			// The cast to InitializedVariable runs whenever this method is called, and
			// GetFieldDeclaration calls it only for InitializedVariable, so the initializer
			// expression is carried over.
			InitializedVariable newVariable = elBuilder.BuildInitializedVariable(type, name, ((InitializedVariable)(Variable)declaration).Expression);
			SetVariableProperties(newVariable, declaration as Variable, visibility);
			if (declaration is InitializedVariable)
				newVariable.IsObjectCreationInit = ((InitializedVariable) (Variable) declaration).IsObjectCreationInit;

			return GenerateElement(newVariable);
		}
		#endregion
		#region GetVariableDeclaration
		private static string GetVariableDeclaration(LanguageElement declaration, MemberVisibility visibility, string name, string type) {
			if (declaration == null || name == string.Empty || type == string.Empty)
				return string.Empty;

			ElementBuilder elBuilder = CodeRush.Language.GetActiveElementBuilder();
			Variable newVariable = elBuilder.BuildVariable(type, name);
			SetVariableProperties(newVariable, declaration as Variable, visibility);			
			return GenerateElement(newVariable);
		}
		#endregion
		#region GetFieldDeclaration
		private static string GetFieldDeclaration(LanguageElement declaration, MemberVisibility visibility, bool convertName) {
			if (declaration == null)
				return string.Empty;
			
			string name = GetFieldName(declaration, convertName);
			string type = GetFieldType(declaration);

			if (declaration is InitializedVariable)
				return GetInitializedVariableField(declaration, visibility, name, type);

			return GetVariableDeclaration(declaration, visibility, name, type);
		}
		#endregion
		#region GetPositionPointType
		/// <summary>
		/// Returns a SourcePoint that represents the end of the content of the field declaration block 
		/// </summary>
		/// <param name="element">The field declaration element</param>
		/// <returns>The SourcePoint that represents the end of the content of the field declaration block </returns>
		public static SourcePoint GetPositionPointType(LanguageElement element) {
			// Stays SourcePoint.Empty if there is no enclosing type. Otherwise it is set through
			// the ref argument to the position the language service reports.
			SourcePoint sourcePoint = SourcePoint.Empty;
			if (element == null)
				return sourcePoint;

			LanguageElement activeClassInterfaceStructOrModule = element.GetParentClassInterfaceStructOrModule();
			if (activeClassInterfaceStructOrModule != null)
				CodeRush.Language.GetCodeBlockStart(activeClassInterfaceStructOrModule, ref sourcePoint);
			return sourcePoint;
		}
		#endregion
		#region GetPositionPointBelow
		/// <summary>
		/// Returns a SourcePoint that represents the end of the list of field declarations
		/// </summary>
		/// <param name="element">The field declaration element</param>
		/// <returns>A SourcePoint that represents the end of the list of field declarations</returns>
		public static SourcePoint GetPositionPointBelow(LanguageElement element) {
			if (element == null)
				return SourcePoint.Empty;
			
			LanguageElement lastFieldDeclaration = null;
			LanguageElement currentStatement = element.GetParentClassInterfaceStructOrModule();
			// Scans only the leading run of Variable nodes and stops at the first member that is
			// not a field. Fields that come after other members are ignored.
			for (Int32 _i = 0; _i < currentStatement.NodeCount; _i++) {
				LanguageElement statement = currentStatement.Nodes[_i] as Variable;
				if (statement == null)
					break;
				lastFieldDeclaration = statement;
			}
			// When the type has no leading fields, the point from the last conversion is used. It
			// may still be Empty.
			if (lastFieldDeclaration == null)
				return _FieldEndPoint;
			
			SourceRange elementRange = lastFieldDeclaration.Range;
			// A trailing comment attached to the last field pushes the insertion point past that
			// comment.
			if ((lastFieldDeclaration is Member) && (((Member) lastFieldDeclaration).CommentCount > 0)) {
				LanguageElement comment = ((Member) lastFieldDeclaration).Comments[((Member) lastFieldDeclaration).CommentCount - 1];
				elementRange = comment.Range;
			}
			SourcePoint sourcePoint = elementRange.End;
			// Returns whichever is later, the end of the last field or the end of the previous
			// conversion. This keeps new fields in the order they were created.
			if (sourcePoint > _FieldEndPoint)
				return sourcePoint;
			return _FieldEndPoint;
		}
		#endregion
		#region GetFirstVariableFromList
		/// <summary>
		/// Returns the first variable declaration in a list of variable declarations
		/// </summary>
		/// <param name="element">The variable</param>
		/// <returns>The first variable declaration in a list of variable declarations</returns>
		public static LanguageElement GetFirstVariableFromList(LanguageElement element) {
			if (element == null)
				return null;
			
			// Throws InvalidCastException for elements that are not Variables. It walks
			// PreviousVariable links to the head of the declaration list.
			Variable variable = (Variable) element;
			Variable previousVariable = variable.PreviousVariable;
			while (previousVariable != null) {
				variable = previousVariable;
				previousVariable = variable.PreviousVariable;
			}
			return variable;
		}
		#endregion
		#region GetLastVariableFromList
		/// <summary>
		/// Returns the last variable declaration in a list of variable declarations
		/// </summary>
		/// <param name="element">The variable</param>
		/// <returns>The last variable declaration in a list of variable declarations</returns>
		public static LanguageElement GetLastVariableFromList(LanguageElement element) {
			if (element == null)
				return null;
			
			Variable variable = (Variable) element;
			Variable nextVariable = variable.NextVariable;
			while (nextVariable != null) {
				variable = nextVariable;
				nextVariable = variable.NextVariable;
			}
			return variable;
		}
		#endregion
		#region GetMethodName
		/// <summary>
		/// Returns a name for the method you want to move to
		/// </summary>
		/// <param name="variable">The field</param>
		/// <param name="prefix">The method prefix</param>
		/// <param name="addPrefix">Set to true to include the prefix in the method's name</param>
		/// <returns>A name for the method you want to move to</returns>
		public static string GetMethodName (IElement variable, string prefix, bool addPrefix) {
			if (variable == null)
				return STR_DefaultMethodName;
				
			if (!addPrefix || prefix == null)
				prefix = string.Empty;
			string initialValue = CodeRush.Strings.Get("PropertyNameFromField", variable.Name);
			string rawName = string.Format("{0}{1}", prefix, initialValue);
			string result = string.Empty;
			// Keeps only the characters that the active language allows inside an identifier, so a
			// prefix or a formatted name can't produce an invalid method name.
			foreach (char charac in rawName) {
				if (CodeRush.Language.IsTrailingIdentifierChar(charac))
					result += charac.ToString();
			}
			// The third argument is passed through to the collision check as true.
			return NameCollision.GetUniqueNameInsideScope(GetParentClassInterfaceStructOrModule(variable), result, true);
		}
		/// <summary>
		/// Returns a name for the method you want to move to
		/// </summary>
		/// <param name="variable">The field</param>
		/// <param name="prefix">The method prefix</param>
		/// <returns>A name for the method that you want to move to</returns>
		public static string GetMethodName(IElement variable, string prefix) {
			return GetMethodName(variable, prefix, true);
		}
		#endregion
		#region GetMethodVisibility
		/// <summary>
		/// Translates DeclarationVisibility to MemberVisibility
		/// </summary>
		/// <param name="visibility">The DeclarationVisibility value</param>
		/// <returns>The MemberVisibility</returns>
		public static MemberVisibility GetMethodVisibility(DeclarationVisibility visibility) {
			switch (visibility) {
				case DeclarationVisibility.Private:
					return MemberVisibility.Private;
				case DeclarationVisibility.Public:
					return MemberVisibility.Public;
				case DeclarationVisibility.Internal:
					return MemberVisibility.Internal;
				case DeclarationVisibility.Protected:
					return MemberVisibility.Protected;
				case DeclarationVisibility.ProtectedInternal:
					return MemberVisibility.ProtectedInternal;
				// Values not matched above fall back to Internal.
				default:
					return MemberVisibility.Internal;
			}
		}
		#endregion
		#region ConvertField
		/// <summary>
		/// Performs the refactor to convert the field declaration into local declarations. It also converts the array declarations.
		/// <param name="declaration">The field declaration element.</param>
		/// </summary>
		public static void ConvertFieldDeclaration(LanguageElement declaration) {
			if (declaration == null)
				return;
			if (!(declaration is Variable))
				return;
			
			ConvertFieldDeclaration(declaration, ((Variable) declaration).Visibility, true);
		}
		/// <summary>
		/// Performs the refactor to convert the field declaration into local declarations. It also converts the array declarations.
		/// </summary>
		/// <param name="declaration">The field declaration element.</param>
		/// <param name="visibility">The new visibility that will be applied on the fields declaration.</param>
		/// <param name="convertName">Set to true if you want to convert names. If the language does not supports this then this attribute will not be applied.</param>
		public static void ConvertFieldDeclaration(LanguageElement declaration, MemberVisibility visibility, bool convertName) {
			if (declaration == null)
				return;
			if (!(declaration is Variable))
				return;
			
			string newDecl = GetFieldDeclaration(declaration, visibility, convertName);
			ReplaceField(declaration, newDecl);
		}
		#endregion
	}
}
