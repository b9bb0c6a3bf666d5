/*
 * Context handlers for the CodeRush plug-in: each one reads the editor state (active parsed
 * element, caret, selection, clipboard, active file or project) and sets ea.Satisfied from it.
 * Most handlers set Satisfied only when their condition holds and otherwise return without
 * touching it. Shared helpers resolve declarations and aliases, split the caret line into
 * declaration-like tokens, walk XML parent chains, and recognise NAnt build files by extension and
 * language. Handlers that depend on fresh parse results call ParseIfTextChanged before reading
 * CodeRush.Source.Active.
 */
using System;
using System.Collections.Generic;
using System.Text;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.Core;
using System.Collections.Specialized;
using System.IO;

namespace MivoVo
{
	 public partial class CoreContextsPlugIn : StandardPlugIn
	 {
		  /// <summary>
		  /// Turns on alias resolution on the shared resolver for one lookup and returns the first
		  /// declaration only if it is an alias declaration. The finally block restores the
		  /// caller's option, so other resolver users keep their setting even when the lookup
		  /// throws. Null input gives null.
		  /// </summary>
		  IElement GetAliasDeclaration(LanguageElement active)
		  {
				if(active == null)
					 return null;

				SourceTreeResolver sourceTreeResolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
				bool oldResolveAliases = sourceTreeResolver.Options.ResolveAliases;
				sourceTreeResolver.Options.ResolveAliases = true;
				try
				{
					 return sourceTreeResolver.FindFirstElementDeclaration(active) as IAliasDeclaration;
				}
				finally
				{
					 sourceTreeResolver.Options.ResolveAliases = oldResolveAliases;
				}
		  }

		  /// <summary>
		  /// For an HTML attribute, the attribute's value text is resolved as a name first, and the
		  /// attribute's own declaration is the fallback. Any other element uses the standard
		  /// lookup and then the alias lookup, so a name that only matches an alias still counts as
		  /// declared.
		  /// </summary>
		  IElement GetDeclaration(LanguageElement active)
		  {
				if(active is HtmlAttribute)
				{
					 IElement declaration = CodeRush.Source.GetDeclaration(active, ((HtmlAttribute)active).Value);
					 if(declaration == null)
						  declaration = active.GetDeclaration();
					 return declaration;
				}

				IElement result = CodeRush.Source.GetDeclaration(active);
				if (result == null)
					 result = GetAliasDeclaration(active);
				return result;
		  }

		  /// <summary>
		  /// True anywhere inside a macro, but inside a #define only when the caret is within the
		  /// directive's name range.
		  /// </summary>
		  bool InDefineDirectiveOrMacroInfo()
		  {
				MacroInfo macroInfo = CodeRush.Source.ActiveMacroInfo;
				if(macroInfo != null)
					 return true;

				DefineDirective define = CodeRush.Source.ActiveDefineDirective;
				return define != null && CaretInNameRange(define);
		  }

		  /// <summary>
		  /// Satisfied when the caret is on a name that resolves to a declaration. An optional
		  /// ParseIfTextChanged parameter reparses first so the active element matches the current
		  /// text. Class operator methods never satisfy, and macros or define names always satisfy
		  /// without resolving.
		  /// </summary>
		  private void ctxInIdentifier_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				if(ea.Parameters.Count > 0)
				{
					 bool parseIfTextChanged = ea.Parameters.GetBool("ParseIfTextChanged");
					 if(parseIfTextChanged)
						  CodeRush.Source.ParseIfTextChanged();
				}

				LanguageElement active = CodeRush.Source.CodeActive;
				if (active == null)
					 return;

				Method method = active as Method;
				if (method != null && method.IsClassOperator)
					 return;

				if (InDefineDirectiveOrMacroInfo())
				{
					 ea.Satisfied = true;
					 return;
				}

				// The element from GetGenericParentIfNeeded must still have the caret inside its
				// name range, and it counts only if GetDeclaration finds something for it.
				LanguageElement parent = GetGenericParentIfNeeded(active);
				if (parent != null && CaretInNameRange(parent))
					 ea.Satisfied = GetDeclaration(parent) != null;
		  }

		  private void ctxSelectionName_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = SelectionEqualsNameRange(CodeRush.Source.CodeActive);
		  }

		  private void ctxBeforeFirstChar_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = !CheckAfterNonWhiteSpace();
		  }

		  private void ctxAtCompilerDirectiveLine_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Caret.AtCompilerDirective;
		  }

		  /// <summary>
		  /// Satisfied when the active element starts at the same offset as its enclosing parenting
		  /// statement. Elements whose parent is not a ParentingStatement leave the context
		  /// unsatisfied.
		  /// </summary>
		  private void ctxNeedsIndenting_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				LanguageElement active = CodeRush.Source.Active;
				if (active == null)
					 return;

				ParentingStatement parent = active.Parent as ParentingStatement;
				if (parent == null)
					 return;

				ea.Satisfied = active.StartOffset == parent.StartOffset;
		  }

		  private void ctxInEvent_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Source.ActiveEvent != null;
		  }

		  private void ctxInEventAccessor_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Source.ActiveEventAccessor != null;
		  }

		  /// <summary>
		  /// The using statement is either the active element or its nearest UsingStatement
		  /// ancestor. The caret must lie inside the parentheses range, and a caret exactly at the
		  /// range's start or end does not count.
		  /// </summary>
		  private void ctxInUsingExpression_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				LanguageElement active = CodeRush.Source.Active;
				if (active == null)
					 return;

				UsingStatement usingStatement = active as UsingStatement;
				if (usingStatement == null)
					 usingStatement = active.GetParent(LanguageElementType.UsingStatement) as UsingStatement;

				if (usingStatement == null)
					 return;

				SourcePoint caret = CodeRush.Caret.SourcePoint;
				SourceRange parens = usingStatement.ParensRange;
				ea.Satisfied = parens.Contains(caret) && parens.Start != caret && parens.End != caret;
		  }

		  private void ctxInXPOPersistentClass_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.XPO.IsPersistent(CodeRush.Source.ActiveClass);
		  }

		  /// <summary>
		  /// Takes the raw text of the declaration and finds its first "=". The candidate range
		  /// runs from just after that "=" to the end minus the statement terminator. Example: "int
		  /// x = 5;" starting at offset 1 has "=" at index 6, so start is 1+6+1=8 and the end drops
		  /// the one-character ";". A declaration with no "=" or an empty computed range is never
		  /// satisfied.
		  /// </summary>
		  private void ctxInFieldInitializer_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				BaseVariable active = CodeRush.Source.ActiveDeclaration;
				if (active == null)
					 return;

				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if (document == null)
					 return;

				SourceRange range = active.Range;
				string text = document.GetText(range);
				if (CodeRush.StrUtil.IsNullOrEmpty(text))
					 return;

				int index = text.IndexOf("=");
				if (index < 0)
					 return;

				SourcePoint caret = CodeRush.Caret.SourcePoint;
				SourcePoint start = new SourcePoint(range.Start.Line, range.Start.Offset + index + 1);
				SourcePoint end = new SourcePoint(range.End.Line, range.End.Offset - CodeRush.Language.StatementTerminator.Length);
				if (end < start)
					 return;

				SourceRange expressionRange = new SourceRange(start, end);
				ea.Satisfied = expressionRange.Contains(caret);
		  }

		  /// <summary>
		  /// Checks the file's imported namespaces first: any WPF namespace gives true, then any
		  /// Forms or Drawing namespace gives false. Only when neither list matches does the
		  /// project's WPF flag decide. Because the WPF list is tested first, a file importing both
		  /// System.Windows and System.Drawing counts as WPF. Matches are exact, so
		  /// System.Windows.Controls.Primitives alone matches nothing.
		  /// </summary>
		  private bool IsWpfFile(SourceFile fileNode)
		  {
				if (fileNode == null)
					 return false;

				ProjectElement project = fileNode.Project as ProjectElement;
				if(project == null)
					 return false;

				bool ignoreCase = !CodeRush.Language.IsCaseSensitive;

				string[] wpfNamespaces = new string[]
				{
					"System.Windows",
					"System.Windows.Controls",
					"System.Windows.Input",
					"System.Windows.Media",
					"System.Windows.Documents",
				};
				string[] nonWpfNamespaces = new string[]
				{
					 "System.Windows.Forms",
					 "System.Drawing"
				};

				StringCollection fileNamespaces = project.GetFileImportedNamespaces(fileNode);
				if(ContainsNamespace(fileNamespaces, wpfNamespaces, ignoreCase))
					 return true;

				if(ContainsNamespace(fileNamespaces, nonWpfNamespaces, ignoreCase))
					 return false;

				return project.IsWpfProject;
		  }

		  /// <summary>
		  /// Compares whole strings pair by pair and honours the language's case sensitivity
		  /// through ignoreCase. An empty testNames array always gives false.
		  /// </summary>
		  private bool ContainsNamespace(StringCollection namespaces, string[] testNames, bool ignoreCase)
		  {
				foreach(string name in testNames)
					 foreach(string ns in namespaces)
						  if(string.Compare(ns, name, ignoreCase) == 0 )
								return true;

				return false;
		  }

		  private void ctxProjectIsWPF_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ProjectElement projectElement = CodeRush.Source.ActiveProject;
				 ea.Satisfied = projectElement != null && projectElement.IsWpfProject;
		  }

		  private void ctxFileIsWPF_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = IsWpfFile(CodeRush.Source.ActiveSourceFile);
		  }

		  /// <summary>
		  /// Returns the first index at or after start that is not a space or tab, or the line
		  /// length when there is none. Callers treat the length as "end of line".
		  /// </summary>
		  private int FindNotSpace(string lineText, int start)
		  {
				for (int i = start; i < lineText.Length; i++)
				{
					 char ch = lineText[i];
					 if (ch != ' ' && ch != '\t')
						  return i;
				}

				return lineText.Length;
		  }

		  /// <summary>
		  /// Stops at whitespace or '&lt;', so a generic argument list always begins a new token.
		  /// </summary>
		  private int FindTokenEnd(string lineText, int start)
		  {
				for (int i = start; i < lineText.Length; i++)
					 if (lineText[i] == ' ' || lineText[i] == '\t' || lineText[i] == '<')
						  return i;

				return lineText.Length;
		  }

		  /// <summary>
		  /// Expects start just past an opening '&lt;', which is why the count begins at 1.
		  /// Example: for "&lt;List&lt;int&gt;&gt; x" from index 1, the '&lt;' at 5 raises the
		  /// count to 2, the '&gt;' at 9 drops it to 1, and the '&gt;' at 10 drops it to 0, so it
		  /// returns 11. An unbalanced list runs to the line length.
		  /// </summary>
		  private int FindGenericEnd(string lineText, int start)
		  {
				int openBrackets = 1;
				for (int i = start; i < lineText.Length; i++)
				{
					 char ch = lineText[i];
					 if (ch == '<')
						  openBrackets++;
					 if (ch == '>')
						  openBrackets--;

					 if (openBrackets == 0)
						  return i + 1; // include the closing bracket
				}

				return lineText.Length;
		  }

		  /// <summary>
		  /// Splits a line on spaces and tabs and glues each bracketed generic part onto the
		  /// preceding token. Example: "List&lt;int&gt; items" gives "List" plus the merged
		  /// "&lt;int&gt;", then "items", so the result is ["List&lt;int&gt;", "items"]. "List
		  /// &lt;int&gt; items" gives the same result. Each pass moves tokenEnd past at least one
		  /// character or to the end, so the loop always terminates.
		  /// </summary>
		  private List<string> SplitByTokens(string lineText)
		  {
				List<string> result = new List<string>();
				int tokenStart = 0;
				int tokenEnd = 0;
				for (int i = 0; i < lineText.Length; i = tokenEnd)
				{
					 tokenStart = FindNotSpace(lineText, i);
					 tokenEnd = tokenStart < lineText.Length && lineText[tokenStart] == '<'
						  ? FindGenericEnd(lineText, tokenStart + 1)
						  : FindTokenEnd(lineText, tokenStart);

					 if (tokenStart != tokenEnd)
					 {
						  string token = lineText.Substring(tokenStart, tokenEnd - tokenStart);
						  // A generic part with no preceding token, such as a line starting with
						  // '<', is kept as a token of its own.
						  if (lineText[tokenStart] == '<' && result.Count > 0)
								result[result.Count - 1] = result[result.Count - 1] + token; // merge '<T>'
						  else
								result.Add(token);
					 }
				}

				return result;
		  }

		  /// <summary>
		  /// Looks at the element or its direct parent, first as a variable and then as a property,
		  /// and reports true on the first one whose name differs from varName. A null element or
		  /// empty varName always gives false.
		  /// </summary>
		  bool VariableOrPropertyDeclaredWithDifferentName(LanguageElement active, string varName)
		  {
				if (active == null || String.IsNullOrEmpty(varName))
					 return false;

				BaseVariable variable = active as BaseVariable;
				if (variable == null)
					 variable = active.Parent as BaseVariable;
				if (variable != null && variable.Name != varName)
					 return true;

				Property property = active as Property;
				if (property == null)
					 property = active.Parent as Property;
				if (property != null && property.Name != varName)
					 return true;

				return false;
		  }

		  /// <summary>
		  /// Decides in order. A query identifier satisfies, a parsed variable named varName
		  /// satisfies, and a variable or property with another name forces false. After that, text
		  /// after the caret must be blank and the trimmed line is tested. A query expression start
		  /// satisfies. Three or more tokens ending in varName satisfy when the first token matches
		  /// the Accessibility alias, as in "private int count". Exactly two tokens satisfy when
		  /// the first matches %Type%, as in "int count".
		  /// </summary>
		  private void ctxAppearsToDeclare_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				TextDocument document = CodeRush.Documents.ActiveTextDocument;
				if (document == null)
					 return;

				CodeRush.Source.ParseIfTextChanged();
				LanguageElement active = CodeRush.Source.Active;
				if (active != null && (active is QueryIdent || active.Parent is QueryIdent))
				{
					 ea.Satisfied = true;
					 return;
				}

				// varName may be empty, and only the two-token check below accepts that, matching
				// any second token.
				string varName = ea.GetRequiredParameter("AppearsToDeclare", "varName");
				if (active != null && active is BaseVariable && ((BaseVariable)active).Name == varName)
				{
					 ea.Satisfied = true;
					 return;
				}

				if (VariableOrPropertyDeclaredWithDifferentName(active, varName))
				{
					 ea.Satisfied = false;
					 return;
				}

				string right = CodeRush.Caret.RightText.Trim();
				if (right != string.Empty)
					 return;

				int currLine = CodeRush.Caret.Line;
				string lineText = document.GetLine(currLine).Trim();
				if (IsQueryExpressionStart(lineText))
				{
					 ea.Satisfied = true;
					 return;
				}

				List<string> tokens = SplitByTokens(lineText);
				int nTokens = tokens.Count;
				if (nTokens > 2)
				{
					 string nameToTest = tokens[nTokens - 1];
					 if (nameToTest == varName)
					 {
						  // For "public string name" with varName "name", the first token plus a
						  // space, "public ", is tested against the language's Accessibility
						  // alias.
						  string text = tokens[0] + " ";
						  string language = CodeRush.Language.Active;
						  AliasCollection aliases = CodeRush.RegEx.GetAliases(language);
						  if (aliases != null && aliases.Count > 0)
						  {
								Alias accessibilityAlias = aliases["Accessibility"];
								if (accessibilityAlias != null)
								{
									 string accessibilityTest = accessibilityAlias.Value;
									 if (CodeRush.RegEx.IsMatch(text, accessibilityTest))
									 {
										  ea.Satisfied = true;
										  return;
									 }
								}
						  }
					 }
				}

				if (nTokens == 2)
				{
					 // The first token is lowercased before the %Type% test, and "return" is
					 // rejected explicitly, so "return value" never counts as a declaration.
					 string firstToken = tokens[0].ToLower();
					 if (!CodeRush.RegEx.IsMatch(firstToken, "%Type%") || firstToken == "return")
						  return;

					 ea.Satisfied = String.IsNullOrEmpty(varName) || tokens[1] == varName;
				}
		  }

		  /// <summary>
		  /// Only a parser deriving from ParserBase can recognise query expressions. Any other
		  /// active parser gives false.
		  /// </summary>
		  bool IsQueryExpressionStart(string s)
		  {
				ParserBase active = CodeRush.Language.ActiveParser as ParserBase;
				if(active == null)
					 return false;

				return active.IsQueryExpressionStart(s);
		  }

		  private void ctxSelectionEquals_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				TextView view = CodeRush.TextViews.Active;
				// Exact, case-sensitive comparison of the whole selection text with the "text"
				// parameter.
				ea.Satisfied = view != null && view.Selection.Text == ea.Parameters.GetString("text");
		  }

		  private void ctxReferences_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Source.AssemblyReferenced(ea.GetRequiredParameter("References", "namespace"));
		  }

		  /// <summary>
		  /// Looks only one level up: the active element if it is XML, otherwise its direct parent
		  /// if that is XML, otherwise null.
		  /// </summary>
		  static XmlElement GetActiveElement()
		  {
				LanguageElement active = CodeRush.Source.Active;
				if (active == null)
					 return null;

				XmlElement activeElement = active as XmlElement;
				if (activeElement != null)
					 return activeElement;

				return active.Parent as XmlElement;
		  }

		  /// <summary>
		  /// Case-insensitive comparison. Under string.Compare two null names also compare equal.
		  /// </summary>
		  static bool NamesMatch(string name1, string name2)
		  {
				return string.Compare(name1, name2, true /* ignore case */) == 0;
		  }

		  static string GetElementName(ContextSatisfiedEventArgs ea)
		  {
				return ea.Parameters.GetString("elementName");
		  }

		  /// <summary>
		  /// Tests the element from GetActiveElement, which is the active XML element itself or the
		  /// direct parent of a non-element node.
		  /// </summary>
		  private void ctxParentIs_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				XmlElement active = GetActiveElement();
				if (active == null)
					 return;

				string name = GetElementName(ea);
				if (NamesMatch(name, active.Name))
					 ea.Satisfied = true;
		  }

		  /// <summary>
		  /// Climbs XmlElement parents from the active element until one matches elementName,
		  /// stopping at the first parent that is not an XmlElement. After 1001 steps it logs an
		  /// error and gives up, leaving the context unsatisfied.
		  /// </summary>
		  private void ctxXmlInSection_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				string name = GetElementName(ea);

				XmlElement parent = GetActiveElement();
				int infLoopCounter = 0;
				while (parent != null)
				{
					 if (NamesMatch(name, parent.Name))
					 {
						  ea.Satisfied = true;
						  return;
					 }

					 parent = parent.Parent as XmlElement;
					 infLoopCounter++;
					 if (infLoopCounter > 1000) // If cyclic (corrupted ), break
					 {
						  Log.SendError(string.Format("infLoopCounter exceeded reasonable threshold for parents (in the InSection context). XML file ({0}) may have corrupt (cyclic) data.", CodeRush.Documents.ActiveFileName));
						  break;
					 }
				}
		  }

		  private void ctxInBreakableLoop_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				LanguageElement active = CodeRush.Source.Active;
				if (IsBreakableLoop(active) || ParentIsBreakableLoop(active))
					 ea.Satisfied = true;
				else
					 ea.Satisfied = false;
		  }

		  bool IsBreakableLoop(LanguageElement element)
		  {
				if (element == null)
					 return false;

				LanguageElementType type = element.ElementType;
				// The source tree's loops are Do, ForEach, For and While; the *Statement types are the lite tree's.
				return type == LanguageElementType.DoWhileStatement
					 || type == LanguageElementType.ForEachStatement
					 || type == LanguageElementType.ForStatement
					 || type == LanguageElementType.WhileStatement
					 || type == LanguageElementType.Do || type == LanguageElementType.ForEach
					 || type == LanguageElementType.For || type == LanguageElementType.While;
		  }

		  private void ctxHasMultipleLines_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				// A clipboard holding only a bare "\n" does not count when Environment.NewLine is
				// "\r\n", because the whole newline sequence is searched.
				string text = CodeRush.Clipboard.GetText();
				if (CodeRush.StrUtil.IsNullOrEmpty(text))
					 return;

				ea.Satisfied = !(text.IndexOf(System.Environment.NewLine) == -1);
		  }

		  private void ctxHasMethodName_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ClipboardEntry lastEntry = CodeRush.Clipboard.LastEntry;
				ea.Satisfied = lastEntry != null && lastEntry.HoldsMethodName;
		  }

		  private void ctxHasImplicitVariableName_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ClipboardEntry lastEntry = CodeRush.Clipboard.LastEntry;
				ea.Satisfied = lastEntry != null && lastEntry.HoldsImplicitVariableName;
		  }

		  private void ctxInStaticType_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				TypeDeclaration type = CodeRush.Source.ActiveType as TypeDeclaration;
				ea.Satisfied = type != null && type.IsStatic;
		  }

		  private void ctxAnalysisTypeImplements_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Source.Implements(
					 ea.GetRequiredParameter("Implements", "typeName"),
					 ea.GetRequiredParameter("Implements", "interfaceName"));
		  }

		  private void ctxInsideMember_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = ea.Parameters.GetString("memberName") == CodeRush.Source.ActiveMemberName;
		  }

		  private void ctxInsideType_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = ea.Parameters.GetString("typeName") == CodeRush.Source.ActiveTypeName;
		  }

		  private void ctxInsideNamespace_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = ea.Parameters.GetString("namespaceName") == CodeRush.Source.ActiveNamespaceName;
		  }

		  /// <summary>
		  /// The clipboard text is treated as a class name and must be a simple identifier before
		  /// the method lookup runs, so qualified names never satisfy.
		  /// </summary>
		  private void ctxHasIdentifierWithMethod_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				string className = CodeRush.Clipboard.GetText();
				string methodName = ea.GetRequiredParameter("HasIdentifierWithMethod", "methodName");

				if (!CodeRush.Language.IsSimpleIdentifier(className))
					 return;

				ea.Satisfied = CodeRush.Source.HasMethod(className, methodName);
		  }

		  private void ctxIsSealedType_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				string fullTypeName = ea.GetRequiredParameter("IsSealedType", "fullTypeName");
				ea.Satisfied = DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsSealedType(fullTypeName);
		  }

		  /// <summary>
		  /// Falls back to the node just before the caret, so a caret placed right after an
		  /// assignment still finds it.
		  /// </summary>
		  Assignment GetActiveAssignment()
		  {
				Assignment assignment = CodeRush.Source.Active as Assignment;
				if (assignment != null)
					 return assignment;

				return CodeRush.Source.GetNodeBefore(CodeRush.Caret.SourcePoint) as Assignment;
		  }

		  /// <summary>
		  /// Resolves the assignment's left side to a type element and requires its full name to
		  /// equal TypeName exactly. An empty TypeName never satisfies.
		  /// </summary>
		  private void ctxAnalysisAssignmentExist_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				string typeName = ea.GetRequiredParameter("AssignmentExist", "TypeName");
				if (string.IsNullOrEmpty(typeName))
					 return;

				Assignment assignment = GetActiveAssignment();
				if (assignment == null)
					 return;

				Expression target = assignment.LeftSide;
				if (target == null)
					 return;

				ITypeElement identifier = target.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
				ea.Satisfied = identifier != null && identifier.FullName == typeName;
		  }

		  private void ctxCodeFixUIIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Issues != null && CodeRush.Issues.CodeFixHintIsActive;
		  }

		  private void ctxInPreprocessorDirective_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Caret.Location == CaretLocation.PreProcessorDirective;
		  }

		  /// <summary>
		  /// Finds the enclosing style definition and satisfies on an attribute named exactly
		  /// "type" with value exactly "text/css". Both comparisons are case-sensitive, so
		  /// TYPE="text/css" does not match, and null attribute entries are skipped.
		  /// </summary>
		  private void ctxInStyleCss_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				LanguageElement active = CodeRush.Source.Active;
				if (active == null)
					 return;

				HtmlStyleDefinition styleDefinition = active as HtmlStyleDefinition;
				if (styleDefinition == null)
					 styleDefinition = active.GetParent(LanguageElementType.HtmlStyleDefinition) as HtmlStyleDefinition;

				if (styleDefinition == null)
					 return;

				HtmlAttributeCollection attributes = styleDefinition.Attributes;
				if (attributes == null || attributes.Count == 0)
					 return;

				foreach (HtmlAttribute attribute in attributes)
				{
					 if (attribute == null)
						  continue;

					 if (attribute.Name == "type" && attribute.Value == "text/css")
					 {
						  ea.Satisfied = true;
						  return;
					 }
				}
		  }

		  private void ctxCodeIssuesZoomWindowIsActive_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = CodeRush.Issues != null && CodeRush.Issues.ZoomWindowHintIsActive;
		  }

		  /// <summary>
		  /// The extension comparison is case-sensitive against the dotted value from
		  /// Path.GetExtension, so "x.BUILD" is rejected. The active language must also be XML or
		  /// XAML.
		  /// </summary>
		  bool IsNAntActiveFile()
		  {
				string activeFile = CodeRush.File.Active;
				if (string.IsNullOrEmpty(activeFile))
					 return false;

				string ext = Path.GetExtension(activeFile);
				if (ext != ".build" && ext != ".nant")
					 return false;

				if (!CodeRush.Language.IsXML && !CodeRush.Language.IsXAML)
					 return false;

				return true;
		  }

		  /// <summary>
		  /// The enclosing HtmlElement found from the element must be "target", and the one found
		  /// from element.Parent must be "project".
		  /// </summary>
		  bool ParentIsNantTarget(LanguageElement element)
		  {
				if (element == null)
					 return false;

				return ParentIsXmlNode(element, "target")
					 && ParentIsNantProject(element.Parent);
		  }

		  bool ParentIsNantProject(LanguageElement element)
		  {
				return ParentIsXmlNode(element, "project");
		  }

		  /// <summary>
		  /// The element name is lowercased before comparing, so nodeName must be passed in
		  /// lowercase to ever match. A null element, empty nodeName or missing HtmlElement
		  /// ancestor gives false.
		  /// </summary>
		  bool ParentIsXmlNode(LanguageElement element, string nodeName)
		  {
				if (element == null || string.IsNullOrEmpty(nodeName))
					 return false;

				HtmlElement htmlElement = element.GetParent(LanguageElementType.HtmlElement) as HtmlElement;
				if (htmlElement == null)
					 return false;

				string name = htmlElement.Name;
				return name != null && name.ToLower() == nodeName;
		  }

		  private void ctxIsNAntProjectFile_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				ea.Satisfied = IsNAntActiveFile();
		  }

		  private void ctxInNAntProject_ContextSatisfied(ContextSatisfiedEventArgs ea)
		  {
				if (!IsNAntActiveFile())
					 return;

				// A text node is replaced by its parent element so that the caret inside plain
				// text between tags is tested against that element.
				HtmlElement element = CodeRush.Source.Active is HtmlText
					 ? CodeRush.Source.Active.Parent as HtmlElement
					 : CodeRush.Source.Active as HtmlElement;

				// The name check here is case-sensitive, unlike ParentIsXmlNode, so "Project" is
				// rejected.
				if (element == null || element.Name != "project")
					 return;

				// Without a closing tag there is no inner range to test. The caret must be between
				// the tags, not on either tag, to satisfy.
				if (!element.HasCloseTag)
					 return;

				ea.Satisfied = element.InnerRange.Contains(CodeRush.Caret.SourcePoint);
		  }
	 }
}
