/*
 * Evaluates editor and tool-window contexts for a CodeRush plug-in. Each ContextSatisfied handler
 * reads live IDE state and writes its answer to ea.Satisfied: the caret and parsed source, the
 * selection, which window was last active, the active language, or the clipboard. InComment,
 * InString and InCodeBlock are shared helpers. While a text expansion or a template availability
 * check is running, several text tests read the template engine's LeftText instead of the caret's.
 * Parameterized contexts read named parameters, either from the event arguments or from the
 * context objects themselves.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
namespace MivoVo {
	public partial class CoreContextsPlugIn : StandardPlugIn {

		/// <summary>
		/// Returns true if either the source service or the caret reports a comment, so one
		/// positive answer is enough.
		/// </summary>
		bool InComment() {
			return CodeRush.Source.InsideComment || CodeRush.Caret.InsideComment;
		}

		/// <summary>
		/// Both the caret and the source service are asked, and either one reporting a string is
		/// enough; InCodeBlock and ctxInString both rely on this.
		/// </summary>
		bool InString() {
			return CodeRush.Caret.InsideString || CodeRush.Source.InsideString;
		}

		/// <summary>
		/// A position counts as a code block only inside a method or property accessor body and
		/// outside string or comment text, so a string literal inside a method body fails.
		/// </summary>
		bool InCodeBlock() {
			return CodeRush.Source.InsideMethodOrPropertyAccessor && !InString() && !InComment();
		}

		/// <summary>
		/// Only requires that some method is active; constructors and destructors pass here too.
		/// </summary>
		void ctxCodeInMethod_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Source.ActiveMethod != null;
		}

		/// <summary>
		/// Accepts plain, managed, interface and Other class element kinds; struct kinds are tested
		/// separately by ctxInStruct, and a null active type fails.
		/// </summary>
		void ctxCodeInClass_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			LanguageElement activeType = CodeRush.Source.ActiveType;
			ea.Satisfied = activeType != null
				&& (activeType.ElementType == LanguageElementType.Class
				|| activeType.ElementType == LanguageElementType.ManagedClass
				|| activeType.ElementType == LanguageElementType.InterfaceClass
				|| activeType.ElementType == LanguageElementType.Other);
		}

		/// <summary>
		/// Satisfied when only whitespace follows the test point. The TreatSelectionAsEmptyText and
		/// CheckSelectionStart parameters choose whether that point is the caret or one end of the
		/// selection.
		/// </summary>
		void ctxEndOfLine_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			TextViewSelection sel = null;
			TextView tv = CodeRush.TextViews.Active;
			if (tv != null)
				sel = tv.Selection;
			string textAfter;
			string textBefore;
			CodeRush.Caret.GetSurroundingText(out textBefore, out textAfter);
			bool treatSelectionAsEmptyText = ea.Parameters.GetBool("TreatSelectionAsEmptyText");
			bool checkSelectionStart = ea.Parameters.GetBool("CheckSelectionStart");
			// With no view, no existing selection, or the flag off, the caret's own trailing text
			// is tested; for example, trailing "   " trims to empty and passes, while "x;" fails.
			if ( sel == null || !sel.Exists
				||!treatSelectionAsEmptyText) {
				ea.Satisfied = CodeRush.StrUtil.IsNullOrEmpty(textAfter.Trim());
			} else {
				// With no active document the handler returns without setting Satisfied.
				TextDocument doc = CodeRush.Documents.ActiveTextDocument;
				if (doc == null)
					return;
				SourceRange sr = sel.LogicalRange;
				// CheckSelectionStart picks the logical range's start, otherwise its end, and the
				// text after that point is then tested exactly as for the caret.
				SourcePoint point = checkSelectionStart ? sr.Start : sr.End;
				doc.GetSurroundingText(point, out textBefore, out textAfter);
				ea.Satisfied = CodeRush.StrUtil.IsNullOrEmpty(textAfter.Trim());
			}
		}

		void ctxInString_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = InString();
		}

		void ctxInComment_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = InComment();
		}

		void ctxInConstructor_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			Method activeMethod = CodeRush.Source.ActiveMethod;
			if (activeMethod != null)
				ea.Satisfied = activeMethod.MethodType == MethodTypeEnum.Constructor;
			else
				ea.Satisfied = false;
		}

		void ctxInDestructor_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			Method activeMethod = CodeRush.Source.ActiveMethod;
			if (activeMethod != null)
				ea.Satisfied = activeMethod.MethodType == MethodTypeEnum.Destructor;
			else
				ea.Satisfied = false;
		}

		void ctxInProperty_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Source.ActiveProperty != null;
		}

		/// <summary>
		/// Satisfied when the caret's line is blank, or, with TreatSelectionAsEmptyText set, when a
		/// selection has nothing but whitespace outside it on its lines.
		/// </summary>
		void ctxEmptyLine_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			TextViewSelection sel = null;
			TextView tv = CodeRush.TextViews.Active;
			if (tv != null)
				sel = tv.Selection;
			bool treatSelectionAsEmptyText = ea.Parameters.GetBool("TreatSelectionAsEmptyText");
			if (sel == null || !sel.Exists
				|| !treatSelectionAsEmptyText) {
				// While an expansion or an availability check is running, the template engine's
				// ExpandingOnEmptyLine answer replaces the caret's own line test.
				if (CodeRush.TextExpansions.IsExpanding || CodeRush.Templates.CheckingAvailability)
					ea.Satisfied = CodeRush.Templates.ExpandingOnEmptyLine;
				else
					ea.Satisfied = CodeRush.Caret.OnEmptyLine;
			} else if (treatSelectionAsEmptyText) {
				// check to see if selection comprises empty text:
				TextDocument doc = CodeRush.Documents.ActiveTextDocument;
				if (doc == null)
					return;
				// Unlike the end-of-line test, this uses Range rather than LogicalRange, so the
				// direction of the selection matters.
				SourceRange sr = sel.Range;
				SourcePoint startPoint = sr.Start;
				SourcePoint endPoint = sr.End;
				string textBefore;
				string textAfter;
				doc.GetSurroundingText(endPoint, out textBefore, out textAfter);
				// For a forward selection, the text after the end and the text before the start
				// must both be blank; for a backward one, the roles swap. Example: in "  foo  "
				// with foo selected forward, "  " after the end and "  " before the start both
				// trim to empty, so it is satisfied. If the first check fails, Satisfied is not
				// set.
				if (sr.StartPrecedesEnd) {
					if (CodeRush.StrUtil.IsNullOrEmpty(textAfter.Trim())) { // empty after end of selection
						doc.GetSurroundingText(startPoint, out textBefore, out textAfter);
						ea.Satisfied = CodeRush.StrUtil.IsNullOrEmpty(textBefore.Trim());
					}
				} else {
					if (CodeRush.StrUtil.IsNullOrEmpty(textBefore.Trim())) { // empty before end of selection
						doc.GetSurroundingText(startPoint, out textBefore, out textAfter);
						ea.Satisfied = CodeRush.StrUtil.IsNullOrEmpty(textAfter.Trim());	// empty after start of selection
					}
				}
			}
		}

		void ctxInCodeBlock_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = InCodeBlock();
		}

		void ctxInPropertyAccessor_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Source.ActivePropertyAccessor != null;
		}

		/// <summary>
		/// Accepts plain, managed and interface struct element kinds; a null active type fails.
		/// </summary>
		void ctxInStruct_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			LanguageElement activeType = CodeRush.Source.ActiveType;
			ea.Satisfied = activeType != null
				&& (activeType.ElementType == LanguageElementType.Struct
				|| activeType.ElementType == LanguageElementType.ManagedStruct
				|| activeType.ElementType == LanguageElementType.InterfaceStruct);
		}

		void ctxInInterface_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Source.InsideInterface;
		}

		void ctxInClassStructOrInterface_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Source.InsideClassInterfaceStructOrModule;
		}

		void ctxIntellassistActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Intellassist.Active;
		}

		void ctxFocusToolClassView_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		/// <summary>
		/// This and the other tool-window focus contexts compare the type of the last active
		/// window, not the window active at this moment.
		/// </summary>
		void ctxFocusToolAutos_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Autos;
		}

		void ctxFocusToolOther_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Other;
		}

		void ctxFocusToolSolution_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Solutions;
		}

		void ctxFocusToolTaskList_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.TaskList;
		}

		void ctxFocusToolLocals_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Locals;
		}

		void ctxFocusToolFindResults_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Find;
		}

		void ctxFocusToolBreakpoints_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		void ctxFocusToolCallStack_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.CallStack;
		}

		void ctxFocusToolCommand_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Command;
		}

		void ctxFocusToolWatch_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Watch;
		}

		/// <summary>
		/// The Properties window is accepted if it is reported with its own window type, or as
		/// Other with a caption equal to "Properties"; that string comparison is ordinal and
		/// case-sensitive.
		/// </summary>
		bool CheckLastActiveIsPropertiesWindow() {
			if (CodeRush.Windows.LastActiveType == WindowType.Properties)
				return true;
			if (CodeRush.Windows.LastActiveType == WindowType.Other) {
				EnvDTE.Window win = CodeRush.Windows.LastActive;
				return win.Caption == "Properties";
			}
			return false;
		}

		void ctxFocusToolProperty_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CheckLastActiveIsPropertiesWindow();
		}

		void ctxFocusToolOutput_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Output;
		}

		void ctxFocusDocXmlSchemaView_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		void ctxFocusDocXMLDataView_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		/// <summary>
		/// This check and the HTML view check inspect the currently active window rather than the
		/// last active one.
		/// </summary>
		void ctxFocusDocHTMLDesigner_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.IsHTMLDesigner(CodeRush.Windows.Active);
		}

		void ctxFocusDocXMLView_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		void ctxFocusDocImages_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		void ctxFocusDocHTMLView_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.IsHTMLCodeWindow(CodeRush.Windows.Active);
		}

		void ctxFocusDocCodeEditor_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Editor.HasFocus;
		}

		void ctxFocusDocOther_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		void ctxFocusDocFormDesigner_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Designer.IsActive;
		}

		void ctxFocusDocWebBrowser_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = true;
		}

		void ctxFocusModalDialog_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Modal;
		}

		void ctxToolDocumentOutline_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.DocumentOutline;
		}

		void ctxFocusToolRunningDocuments_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.RunningDocuments;
		}

		void ctxFocusToolThreadView_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.ThreadView;
		}

		void ctxToolToolBox_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.LastActiveType == WindowType.Toolbox;
		}

		/// <summary>
		/// Each selection context compares against a single SelectedState value, so at most one of
		/// the four can hold at a time.
		/// </summary>
		void ctxSelectionNone_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Selection.State == SelectedState.None;
		}

		void ctxSelectionPartial_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Selection.State == SelectedState.Partial;
		}

		void ctxSelectionWholeLine_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Selection.State == SelectedState.WholeLines;
		}

		void ctxSelectionMultiLine_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Selection.State == SelectedState.MultiLine;
		}

		/// <summary>
		/// Only the innermost active element is checked, so a position inside an expression that
		/// lies within a parameter declaration does not count unless the parameter itself is the
		/// active element. A null element fails.
		/// </summary>
		void ctxInParameter_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			LanguageElement activeElement = CodeRush.Source.Active;
			if (activeElement == null) {
				ea.Satisfied = false;
				return;
			}
			ea.Satisfied = activeElement.ElementType == LanguageElementType.Parameter;
		}

		void ctxInAttribute_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Source.InsideAttribute;
		}

		/// <summary>
		/// Scans the source's identifiers for a name equal to the identifierName parameter, using a
		/// culture-sensitive, case-sensitive comparison. The first match sets Satisfied to true. If
		/// nothing matches, Satisfied is left as it was, and a null or empty name or missing source
		/// data fails outright.
		/// </summary>
		void ctxIsIdentifierDeclared_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			string identifierName = ea.Parameters["identifierName"].ValueAsStr;
			if (identifierName == null || identifierName == "") {
				ea.Satisfied = false;
				return;
			}
			if (CodeRush.Source == null || CodeRush.Source.Identifiers == null) {
				ea.Satisfied = false;
				return;
			}
			foreach (LanguageElement element in CodeRush.Source.Identifiers) {
				if (string.Compare(element.Name, identifierName) == 0) {
					ea.Satisfied = true;
					return;
				}
			}
		}

		void ctxIsIntellisenseActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.IsIntellisenseActive;
		}

		/// <summary>
		/// Same scan as the identifier check, but only Property elements are compared, so a field
		/// with the same name does not match.
		/// </summary>
		void ctxIsPropertyDeclared_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			string propertyName = ea.Parameters["propertyName"].ValueAsStr;
			if (propertyName == null || propertyName == "") {
				ea.Satisfied = false;
				return;
			}
			foreach (LanguageElement element in CodeRush.Source.Identifiers) {
				if (element.ElementType == LanguageElementType.Property) {
					if (string.Compare(element.Name, propertyName) == 0) {
						ea.Satisfied = true;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Same scan again, limited to Method elements; any overload with the name is enough.
		/// </summary>
		void ctxIsMethodDeclared_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			string methodName = ea.Parameters["methodName"].ValueAsStr;
			if (methodName == null || methodName == "") {
				ea.Satisfied = false;
				return;
			}
			foreach (LanguageElement element in CodeRush.Source.Identifiers) {
				if (element.ElementType == LanguageElementType.Method) {
					if (string.Compare(element.Name, methodName) == 0) {
						ea.Satisfied = true;
						return;
					}
				}
			}
		}

		/// <summary>
		/// Outside an anonymous method, the caret's own parenthesis test is used. Inside one, the
		/// test is limited to the span between the end of the block's opening delimiter and the
		/// start of its closing one. ParseIfNeeded runs before those block bounds are read.
		/// </summary>
		void ctxInParens_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			AnonymousMethodExpression anonExpression = CodeRush.Source.ActiveAnonymousExpression as AnonymousMethodExpression;
			if (anonExpression == null) {
				ea.Satisfied = CodeRush.Caret.InsideParens;
			} else {
				CodeRush.Source.ParseIfNeeded();
				SourcePoint start = anonExpression.BlockStart.End;
				SourcePoint end = anonExpression.BlockEnd.Start;
				ea.Satisfied = CodeRush.Caret.InsideParensInBlock(start, end);
			}
		}

		void ctxIsTipWindowActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Windows.IsTipWindowActive;
		}

		/// <summary>
		/// True when the active element is the enum itself or one of its values; a null element or
		/// any other kind leaves Satisfied unchanged.
		/// </summary>
		void ctxInEnum_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			LanguageElement active = CodeRush.Source.Active;
			if (active == null)
				return;
			if (active.ElementType == LanguageElementType.Enum || active.ElementType == LanguageElementType.EnumValue)
				ea.Satisfied = true;
		}

		/// <summary>
		/// Any one of the IDE menu, the system menu or the refactoring menu being active is enough.
		/// </summary>
		void ctxIsMenuActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.IDE.IsMenuActive || CodeRush.IDE.IsSysMenuActive || CodeRush.Refactoring.IsMenuActive;
		}

		/// <summary>
		/// Satisfied is cleared first so that every early return reports false. Only the first
		/// character of the parameter is used, so "ab" tests for 'a' to the right of the caret.
		/// </summary>
		void ctxCharRightIs_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = false;
			if (ea.Parameters.Count == 0)
				return;
			string ch1 = ea.Parameters["character"].ValueAsStr;
			if (ch1 != null && ch1.Length > 0) {
				char ch = ch1[0];
				ea.Satisfied = CodeRush.Caret.RightChar == ch;
			}
		}

		/// <summary>
		/// Outside template processing, the caret's left character is compared. During an expansion
		/// or availability check, the template engine's LeftText must end with the character, and a
		/// null LeftText fails.
		/// </summary>
		void ctxCharLeftis_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = false;
			if (ea.Parameters.Count == 0)
				return;
			string c = ea.Parameters["character"].ValueAsStr;
			if (c == null || c.Length == 0)
				return;
			char ch = c[0];
			if (!CodeRush.TextExpansions.IsExpanding && !CodeRush.Templates.CheckingAvailability) {
				ea.Satisfied = CodeRush.Caret.LeftChar == ch;
			} else {
				string leftText = CodeRush.Templates.LeftText;
				ea.Satisfied = leftText != null && leftText.EndsWith(ch.ToString());
			}
		}

		/// <summary>
		/// Uses a culture-sensitive, case-sensitive substring search of the text to the right of
		/// the caret; an empty parameter list fails before the search.
		/// </summary>
		void ctxRightTextContains_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = false;
			if (ea.Parameters.Count == 0)
				return;
			string searchText = ea.Parameters.GetString("searchText");
			ea.Satisfied = CodeRush.Caret.RightText.IndexOf(searchText) >= 0;
		}

		/// <summary>
		/// The left text comes from the caret or from the template engine, chosen the same way as
		/// in ctxCharLeftis. Null or empty left text fails before the substring search.
		/// </summary>
		void ctxLeftTextContains_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = false;
			if (ea.Parameters.Count == 0)
				return;
			string searchText = ea.Parameters.GetString("searchText");
			string leftText;
			if (!CodeRush.TextExpansions.IsExpanding && !CodeRush.Templates.CheckingAvailability) {
				leftText = CodeRush.Caret.LeftText;
			} else {
				leftText = CodeRush.Templates.LeftText;
			}
			if (string.IsNullOrEmpty(leftText)) {
				ea.Satisfied = false;
				return;
			}
			ea.Satisfied = leftText.IndexOf(searchText) >= 0;
		}

		/// <summary>
		/// Both neighbours of the caret must be a tab, a space or '\0'. Example: in "a b" with the
		/// caret after the space, the character before is ' ' but the one after is 'b', so it
		/// fails.
		/// </summary>
		void ctxCursorInWhiteSpace_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			bool satisfiedBefore = false;
			bool satisfiedAfter = false;
			char cBefore, cAfter;
			CodeRush.Caret.GetSurroundingCharacters(out cBefore, out cAfter);
			switch (cBefore) {
				case '\0':
				case '\t':
				case ' ':
					satisfiedBefore = true;
					break;
			}

			switch (cAfter) {
				case '\0':
				case '\t':
				case ' ':
					satisfiedAfter = true;
					break;
			}
			ea.Satisfied = satisfiedBefore && satisfiedAfter;
		}

		void ctxCSharpActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsCSharp;
		}

		void ctxBasicActive_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsBasic;
		}

		void ctxCPlusCPlus_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsCPlusPlus;
		}

		void ctxCSS_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsCSS;
		}

		void ctxXAML_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsXAML;
		}

		void ctxXmlHtml_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsHTML_XML;
		}

		/// <summary>
		/// Reads languageID from the ctxLanguageMatches object's own parameters rather than from
		/// ea, and requires an exact string match with the active language.
		/// </summary>
		void ctxLanguageMatches_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			Parameter param1 = ctxLanguageMatches.Parameters["languageID"];
			ea.Satisfied = CodeRush.Language.Active == param1.ValueAsStr;
		}

		/// <summary>
		/// Both type names come from the ctxTypesMatch object's parameters, and the active language
		/// decides whether they match.
		/// </summary>
		void ctxTypesMatch_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			Parameter param1 = ctxTypesMatch.Parameters["type1"];
			Parameter param2 = ctxTypesMatch.Parameters["type2"];
			ea.Satisfied = CodeRush.Language.TypesMatch(param1.ValueAsStr, param2.ValueAsStr);
		}

		void ctxHasBoolean_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Clipboard.HasType("System.Boolean");
		}

		void ctxHasString_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Clipboard.HasType("System.String");
		}

		/// <summary>
		/// Satisfied if the clipboard holds any of the six signed or unsigned 16-, 32- or 64-bit
		/// integer types; 8-bit types are not in the list.
		/// </summary>
		void ctxHasInteger_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Clipboard.HasType("System.Int16")
				|| CodeRush.Clipboard.HasType("System.Int32")
				|| CodeRush.Clipboard.HasType("System.Int64")
				|| CodeRush.Clipboard.HasType("System.UInt16")
				|| CodeRush.Clipboard.HasType("System.UInt32")
				|| CodeRush.Clipboard.HasType("System.UInt64");
		}

		/// <summary>
		/// A null or empty type parameter returns with Satisfied unchanged.
		/// </summary>
		void ctxHasType_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			Parameter param = ctxHasType.Parameters["type"];
			string typeName = param.ValueAsStr;
			if (CodeRush.StrUtil.IsNullOrEmpty(typeName))
				return;
			ea.Satisfied = CodeRush.Clipboard.HasType(typeName);
		}

		/// <summary>
		/// Satisfied when the clipboard text is a simple identifier under the active language's
		/// rules.
		/// </summary>
		void ctxHasIdentifier_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			ea.Satisfied = CodeRush.Language.IsSimpleIdentifier(CodeRush.Clipboard.GetText());
		}

		/// <summary>
		/// The left text is chosen from the caret or the template engine as in the other left-text
		/// contexts, and is then matched against the pattern parameter.
		/// </summary>
		void ctxLeftTextMatchesRegEx_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			string pattern = ea.Parameters["pattern"].ValueAsStr;
			string leftText;
			if (!CodeRush.TextExpansions.IsExpanding && !CodeRush.Templates.CheckingAvailability) {
				leftText = CodeRush.Caret.LeftText;
			} else {
				leftText = CodeRush.Templates.LeftText;
			}
			ea.Satisfied = CodeRush.RegEx.IsMatch(leftText, pattern);
		}

		/// <summary>
		/// Matches the text right of the caret against the pattern; here the template engine's
		/// state is not consulted.
		/// </summary>
		void ctxRightTextMatchesRegEx_ContextSatisfied(ContextSatisfiedEventArgs ea) {
			string pattern = ea.Parameters["pattern"].ValueAsStr;
			ea.Satisfied = CodeRush.RegEx.IsMatch(CodeRush.Caret.RightText, pattern);
		}
	}
}
