/*
 * Makes C# available to the CodeRush editor as a language: it registers a LanguageExtension with
 * fixed C# syntax settings and subscribes handlers to its events. Most handlers pass the question
 * on to a CSharpLanguageExtensionBase, which the LanguageExtension property creates on first use
 * from the running Visual Studio version and then reuses. The other handlers build their answers
 * here: they turn literal text into its character value, format regions and using directives, pick
 * code generators and find block delimiters. They also add and strip the "@" keyword escape. The
 * constructor must run InitializeComponent, or no event is wired.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using EnvDTE;
using System;
using System.Collections.Specialized;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Text;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser.CSharp;
using Microsoft.CSharp;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;

namespace RallaTo {
	public partial class CSharpLanguage : StandardPlugIn {
		/// <summary>
		/// Every setting and event subscription comes from InitializeComponent, so an instance is
		/// ready for the editor as soon as it is built.
		/// </summary>
		public CSharpLanguage() {
			InitializeComponent();
		}
		/// <summary>
		/// Settings and subscriptions sit between BeginInit and EndInit, so the extension and the
		/// plug-in see a complete configuration when EndInit signals that setup is done. A handler
		/// added here must exist below with the matching delegate signature.
		/// </summary>
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.lngExtCSharp = new DevExpress.CodeRush.Extensions.LanguageExtension(this.components);
			((System.ComponentModel.ISupportInitialize)(this.lngExtCSharp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// lngExtCSharp
			// 
			this.lngExtCSharp.BaseInstanceKeyword = "base";
			this.lngExtCSharp.CheckBaseMemberVirtualModifier = true;
			this.lngExtCSharp.ClassInstanceKeyword = "this";
			this.lngExtCSharp.DeclaresTypeBeforeName = true;
			this.lngExtCSharp.Description = "";
			this.lngExtCSharp.DotNetLanguageType = DevExpress.CodeRush.StructuralParser.DotNetLanguageType.CSharp;
			this.lngExtCSharp.ExtensionName = "CSharpExtension";
			this.lngExtCSharp.HasSerialMembersOrder = false;
			this.lngExtCSharp.IsCaseSensitive = true;
			this.lngExtCSharp.LanguageID = "CSharp";
			this.lngExtCSharp.LineContinuationCharacter = null;
			this.lngExtCSharp.MemberAccessOperator = ".";
			this.lngExtCSharp.PointerAccessOperator = ".";
			this.lngExtCSharp.RegionKeywords.End = "#endregion";
			this.lngExtCSharp.RegionKeywords.Start = "#region";
			this.lngExtCSharp.Register = true;
			this.lngExtCSharp.SingleLineCommentBegin = "//";
			this.lngExtCSharp.StatementTerminator = ";";
			this.lngExtCSharp.SupportedFileExtensions = ".cs";
			this.lngExtCSharp.SupportsAutoImplementedPropertyAccessorVisibility = true;
			this.lngExtCSharp.SupportsCLRSettings = false;
			this.lngExtCSharp.SupportsConstantDeclarations = true;
			this.lngExtCSharp.SupportsDecoupledForeachDeclaration = false;
			this.lngExtCSharp.SupportsFileBuildAction = true;
			this.lngExtCSharp.SupportsImplicitImplementationRename = true;
			this.lngExtCSharp.SupportsImplicitPointers = true;
			this.lngExtCSharp.SupportsIncrementalParsing = true;
			this.lngExtCSharp.SupportsMacroses = false;
			this.lngExtCSharp.SupportsMultiLineComments = true;
			this.lngExtCSharp.SupportsNestedLanguages = false;
			this.lngExtCSharp.SupportsNestedNamespaceSearch = false;
			this.lngExtCSharp.SupportsObjectCreationFromMethod = false;
			this.lngExtCSharp.SupportsOutParameters = true;
			this.lngExtCSharp.SupportsParenslessCalls = false;
			this.lngExtCSharp.SupportsPrototypesAndImplementations = false;
			this.lngExtCSharp.SupportsRootMembers = false;
			this.lngExtCSharp.SupportsRootNamespace = false;
			this.lngExtCSharp.SupportsTernaryExpressions = true;
			this.lngExtCSharp.SupportsTypes = true;
			this.lngExtCSharp.SupportsWithStatement = false;
			this.lngExtCSharp.TypeAccessOperator = ".";
			this.lngExtCSharp.VariableModifier = "";
			this.lngExtCSharp.XMLDocCommentBegin = "///";
			this.lngExtCSharp.XMLMultilineDocCommentBegin = "/**";
			this.lngExtCSharp.XMLMultilineDocCommentEnd = "*/";
			this.lngExtCSharp.CheckKeyword += new DevExpress.CodeRush.Core.CheckKeywordEventHandler(this.lngExtCSharp_CheckKeyword);
			this.lngExtCSharp.CheckKeywordElement += new DevExpress.CodeRush.Core.CheckKeywordElementEventHandler(this.lngExtCSharp_CheckKeywordElement);
			this.lngExtCSharp.EscapeIdentifier += new DevExpress.CodeRush.Core.EscapeIdentifierEventHandler(this.lngExtCSharp_EscapeIdentifier);
			this.lngExtCSharp.CheckNumber += new DevExpress.CodeRush.Core.CheckNumberEventHandler(this.lngExtCSharp_CheckNumber);
			this.lngExtCSharp.CheckBuiltInType += new DevExpress.CodeRush.Core.CheckBuiltInTypeEventHandler(this.lngExtCSharp_CheckBuiltInType);
			this.lngExtCSharp.CheckProject += new DevExpress.CodeRush.Core.CheckProjectEventHandler(this.lngExtCSharp_CheckProject);
			this.lngExtCSharp.FormatRegion += new DevExpress.CodeRush.Core.FormatRegionEventHandler(this.lngExtCSharp_FormatRegion);
			this.lngExtCSharp.FormatUsingDirective += new DevExpress.CodeRush.Core.FormatUsingDirectiveEventHandler(this.lngExtCSharp_FormatUsingDirective);
			this.lngExtCSharp.GetEscapedString += new DevExpress.CodeRush.Core.EscapedStringEventHandler(this.lngExtCSharp_GetEscapedString);
			this.lngExtCSharp.GetParser += new DevExpress.CodeRush.Core.GetParserEventHandler(this.lngExtCSharp_GetParser);
			this.lngExtCSharp.GetCodeDomProvider += new DevExpress.CodeRush.Core.GetCodeDomProviderEventHandler(this.lngExtCSharp_GetCodeDomProvider);
			this.lngExtCSharp.GetSimpleTypeName += new DevExpress.CodeRush.Core.GetSimpleTypeNameEventHandler(this.lngExtCSharp_GetSimpleTypeName);
			this.lngExtCSharp.GetBuiltInTypeNarrowingConversionTable += new DevExpress.CodeRush.Core.GetBuiltInTypeNarrowingConversionTableEventHandler(this.lngExtCSharp_GetBuiltInTypeNarrowingConversionTable);
			this.lngExtCSharp.GetBuiltInTypeWideningConversionTable += new DevExpress.CodeRush.Core.GetBuiltInTypeWideningConversionTableEventHandler(this.lngExtCSharp_GetBuiltInTypeWideningConversionTable);
			this.lngExtCSharp.GetFullTypeName += new DevExpress.CodeRush.Core.GetFullTypeNameEventHandler(this.lngExtCSharp_GetFullTypeName);
			this.lngExtCSharp.GetVisibility += new DevExpress.CodeRush.Core.GetVisibilityEventHandler(this.lngExtCSharp_GetVisibility);
			this.lngExtCSharp.GetCaretLocation += new DevExpress.CodeRush.Core.GetCaretLocationEventHandler(this.lngExtCSharp_GetCaretLocation);
			this.lngExtCSharp.CreateLanguageElement += new DevExpress.CodeRush.Core.CreateLanguageElementEventHandler(this.lngExtCSharp_CreateLanguageElement);
			this.lngExtCSharp.GetVariableRemoveRanges += new DevExpress.CodeRush.Core.GetVariableRemoveRangesEventHandler(this.lngExtCSharp_GetVariableRemoveRanges);
			this.lngExtCSharp.GetCodeGenerator += new DevExpress.CodeRush.Core.GetCodeGeneratorEventHandler(this.lngExtCSharp_GetCodeGenerator);
			this.lngExtCSharp.GetElementBuilder += new DevExpress.CodeRush.Core.GetElementBuilderEventHandler(this.lngExtCSharp_GetElementBuilder);
			this.lngExtCSharp.GetExpressionCodeGenerator += new DevExpress.CodeRush.Core.GetExpressionCodeGeneratorEventHandler(this.lngExtCSharp_GetExpressionCodeGenerator);
			this.lngExtCSharp.GetXmlCodeGenerator += new DevExpress.CodeRush.Core.GetXmlCodeGeneratorEventHandler(this.lngExtCSharp_GetXmlCodeGenerator);
			this.lngExtCSharp.GetLanguageElementCodeGenerator += new DevExpress.CodeRush.Core.GetLanguageElementCodeGeneratorEventHandler(this.lngExtCSharp_GetLanguageElementCodeGenerator);
			this.lngExtCSharp.GetCodeBlockStart += new DevExpress.CodeRush.Core.GetCodeBlockStartEventHandler(this.lngExtCSharp_GetCodeBlockStart);
			this.lngExtCSharp.GetBlockNecessityInformation += new DevExpress.CodeRush.Core.GetBlockNecessityInformationEventHandler(this.lngExtCSharp_GetBlockNecessityInformation);
			this.lngExtCSharp.GetLanguageElementIsCollapsible += new DevExpress.CodeRush.Core.GetLanguageElementIsCollapsibleEventHandler(this.lngExtCSharp_GetLanguageElementIsCollapsible);
			this.lngExtCSharp.GetLanguageElementCollapsibleRange += new DevExpress.CodeRush.Core.GetLanguageElementCollapsibleRangeEventHandler(this.lngExtCSharp_GetLanguageElementCollapsibleRange);
			this.lngExtCSharp.GetDefaultAssemblyReferences += new DevExpress.CodeRush.Core.GetDefaultAssemblyReferencesEventHandler(this.lngExtCSharp_GetDefaultAssemblyReferences);
			this.lngExtCSharp.GetIdentifierFromKeyword += new DevExpress.CodeRush.Core.GetIdentifierFromKeywordEventHandler(this.lngExtCSharp_GetIdentifierFromKeyword);
			this.lngExtCSharp.RemoveKeywordEscapeCharactersFromIdentifier += new DevExpress.CodeRush.Core.RemoveKeywordEscapeCharactersFromIdentifierEventHandler(this.lngExtCSharp_RemoveKeywordEscapeCharactersFromIdentifier);
			this.lngExtCSharp.GetImplementsCode += new DevExpress.CodeRush.Core.GetImplementsCodeEventHandler(this.lngExtCSharp_GetImplementsCode);
			this.lngExtCSharp.GetHexadecimalValuePresentation += new DevExpress.CodeRush.Core.GetHexadecimalValuePresentationEventHandler(this.lngExtCSharp_GetHexadecimalValuePresentation);
			this.lngExtCSharp.GetContinueStatement += new DevExpress.CodeRush.Core.GetContinueStatementEventHandler(this.lngExtCSharp_GetContinueStatement);
			this.lngExtCSharp.GetSealedKeyword += new DevExpress.CodeRush.Core.GetSealedKeywordEventHandler(this.lngExtCSharp_GetSealedKeyword);
			this.lngExtCSharp.GetTokens += new DevExpress.CodeRush.Core.GetTokensEventHandler(this.lngExtCSharp_GetTokens);
			this.lngExtCSharp.GetTokenCategory += new DevExpress.CodeRush.Core.GetTokenCategoryEventHandler(this.lngExtCSharp_GetTokenCategory);
			this.lngExtCSharp.GetNullReferenceExpression += new DevExpress.CodeRush.Core.GetNullReferenceExpressionEventHandler(this.lngExtCSharp_GetNullReferenceExpression);
			this.lngExtCSharp.GetObjectTypeReferenceExpression += new DevExpress.CodeRush.Core.GetObjectTypeReferenceExpressionEventHandler(this.lngExtCSharp_GetObjectTypeReferenceExpression);
			this.lngExtCSharp.GetTypeParameterInitializer += new DevExpress.CodeRush.Core.GetTypeParameterInitializerEventHandler(this.lngExtCSharp_GetTypeParameterInitializer);
			this.lngExtCSharp.GetProjectLoader += new DevExpress.CodeRush.Core.GetProjectLoaderEventHandler(this.lngExtCSharp_GetProjectLoader);
			this.lngExtCSharp.ImplementInterface += new DevExpress.CodeRush.Core.ImplementInterfaceEventHandler(this.lngExtCSharp_ImplementInterface);
			this.lngExtCSharp.InheritType += new DevExpress.CodeRush.Core.InheritTypeEventHandler(this.lngExtCSharp_InheritType);
			this.lngExtCSharp.GetTypeInheritanceArgs += new DevExpress.CodeRush.Core.GetTypeInheritanceArgsEventHandler(this.lngExtCSharp_GetTypeInheritanceArgs);
			this.lngExtCSharp.ProvideLinkClient += new DevExpress.CodeRush.Core.ProvideLinkClientEventHandler(this.lngExtCSharp_ProvideLinkClient);
			this.lngExtCSharp.ProvideTypeLinkClient += new DevExpress.CodeRush.Core.ProvideTypeLinkClientEventHandler(this.lngExtCSharp_ProvideTypeLinkClient);
			this.lngExtCSharp.GetDefaultValueExpression += new DevExpress.CodeRush.Core.GetDefaultValueExpressionHandler(this.lngExtCSharp_GetDefaultValueExpression);
			this.lngExtCSharp.GetNullCheckExpression += new DevExpress.CodeRush.Core.GetNullCheckExpressionHandler(this.lngExtCSharp_GetNullCheckExpression);
			this.lngExtCSharp.CheckIsExtensionMethod += new DevExpress.CodeRush.Core.CheckIsExtensionMethodEventHandler(this.lngExtCSharp_CheckIsExtensionMethod);
			this.lngExtCSharp.GetOverloadableOperatorName += new DevExpress.CodeRush.Core.GetOverloadableOperatorNameEventHandler(this.lngExtCSharp_GetOverloadableOperatorName);
			((System.ComponentModel.ISupportInitialize)(this.lngExtCSharp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		public LanguageElement CreateLanguageElement(LanguageElementType type) {
			return null;
		}
		/// <summary>
		/// The language extension component that holds the C# settings and raises the events
		/// handled below.
		/// </summary>
		private DevExpress.CodeRush.Extensions.LanguageExtension lngExtCSharp;
		/// <summary>
		/// Container that owns lngExtCSharp, which is created into it in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components;
		#region lngExtCSharp
		/// <summary>
		/// Cache for the LanguageExtension property; it stays null until that property is first
		/// read.
		/// </summary>
		CSharpLanguageExtensionBase _LanguageExtension;
		public CSharpLanguageExtensionBase LanguageExtension {
			get {
				if(_LanguageExtension == null) {
					// The version is read only on this first access, so the chosen extension stays
					// fixed for the life of the plug-in.
					VisualStudioVersion version = CodeRush.VSSettings.VisualStudioVersion;
					_LanguageExtension = CSharpLanguageExtensionBase.FromVisualStudioVersion(version);
				}
				return _LanguageExtension;
			}
		}
		/// <summary>
		/// For the caption "Fields" this gives the header "#region Fields" and the footer
		/// "#endregion".
		/// </summary>
		void lngExtCSharp_FormatRegion(string caption, ref string header, ref string footer) {
			header = string.Format("#region {0}", caption);
			footer = "#endregion";
		}
		/// <summary>
		/// For "System.Text" this gives "using System.Text;".
		/// </summary>
		void lngExtCSharp_FormatUsingDirective(string aNamespace, ref string aUsingDirective) {
			aUsingDirective = String.Format("using {0};", aNamespace);
		}
		/// <summary>
		/// Despite its name, this decodes source-literal text into the characters it stands for. In
		/// verbatim mode it only collapses each doubled quote into one quote. Otherwise it decodes
		/// escapes until it meets something a regular literal can't hold, then returns only what it
		/// decoded before that point. For example, backslash-t between a and b gives a, tab, b,
		/// while a"b gives just "a".
		/// </summary>
		void lngExtCSharp_GetEscapedString(string value, bool isVerbatim, ref string escapedValue) {
			if(isVerbatim) {
				escapedValue = value.Replace(@"""""", @"""");
				return;
			}
			StringBuilder sb = new StringBuilder();
			bool isLiteral = false;
			int length = value.Length;
			for(int i = 0; i < length; i++) {
				char c = value[i];
				switch(c) {
					case '\n':
					case '\r':
					case '\"':
					case '\u2028':
					case '\u2029':
						// A raw line break, quote or line/paragraph separator can't stand
						// unescaped in a regular literal, so decoding stops without appending this
						// character.
						isLiteral = true;
						break;
					case '\\':
						// A backslash that is the last character has nothing to escape, so
						// decoding stops here.
						if(i + 1 >= length) {
							isLiteral = true;
							break;
						}
						char cNext = value[i + 1];
						switch(cNext) {
							case '\'':
								sb.Append('\'');
								i++;
								break;
							case '\"':
								sb.Append('\"');
								i++;
								break;
							case '\\':
								sb.Append('\\');
								i++;
								break;
							case '0':
								sb.Append('\0');
								i++;
								break;
							case 'a':
								sb.Append('\a');
								i++;
								break;
							case 'b':
								sb.Append('\b');
								i++;
								break;
							case 'f':
								sb.Append('\f');
								i++;
								break;
							case 'n':
								sb.Append('\n');
								i++;
								break;
							case 'r':
								sb.Append('\r');
								i++;
								break;
							case 't':
								sb.Append('\t');
								i++;
								break;
							case 'v':
								sb.Append('\v');
								i++;
								break;
							case 'x':
								// \x needs at least one hex digit after the x; without one,
								// decoding stops.
								if(i + 2 >= length) {
									isLiteral = true;
									break;
								}
								if("0123456789abcdefABCDEF".IndexOf(value[i + 2]) == -1) {
									isLiteral = true;
									break;
								}
								// n counts hex digits and starts at 1 because value[i + 2] was
								// checked above; at most four digits are taken.
								int n = 1;
								for(; n < 4; n++) {
									if(i + 2 + n >= length)
										break;
									if("0123456789abcdefABCDEF".IndexOf(value[i + 2 + n]) == -1)
										break;
								}
								string lexem = value.Substring(i + 2, n);
								int charVal = Convert.ToInt32(lexem, 16);
								sb.Append(Convert.ToChar(charVal));
								// For \x41 followed by z at i = 0, n is 2 and "41" gives 'A'. i
								// becomes 3 here and the loop's increment moves it to 4, the z.
								i += n + 1;
								break;
							case 'u':
								if(i + 5 >= length) {
									isLiteral = true;
									break;
								}
								// The loop keeps running after a bad digit, but one bad digit is
								// enough to set isLiteral and stop the decode.
								for(int n1 = i + 2; n1 <= i + 5; n1++) {
									if("0123456789abcdefABCDEF".IndexOf(value[n1]) == -1) {
										isLiteral = true;
									}
								}
								if(isLiteral)
									break;
								lexem = value.Substring(i + 2, 4);
								charVal = Convert.ToInt32(lexem, 16);
								sb.Append(Convert.ToChar(charVal));
								// This skips the u and three of the digits; the loop's increment
								// passes the fourth.
								i += 5;
								break;
							default:
								isLiteral = true;
								break;
						}
						break;
					default:
						sb.Append(c);
						break;
				}
				// Inner breaks only leave the switch, so this check is what ends the scan over the
				// whole string.
				if(isLiteral)
					break;
			}
			// When decoding stopped early, the result holds only the characters decoded before the
			// stopping point.
			escapedValue = sb.ToString();
		}
		void lngExtCSharp_GetParser(ref ParserBase aParser) {
			aParser = LanguageExtension.Parser;
		}
		void lngExtCSharp_GetFullTypeName(string simpleName, ref string fullName) {
			fullName = LanguageExtension.GetFullTypeName(simpleName);
		}
		void lngExtCSharp_GetSimpleTypeName(string aFullTypeName, ref string aSimpleTypeName) {
			aSimpleTypeName = LanguageExtension.GetSimpleTypeName(aFullTypeName);
		}
		/// <summary>
		/// aSupported is true only when CodeGenHelper returns a non-empty keyword for the
		/// visibility.
		/// </summary>
		void lngExtCSharp_GetVisibility(MemberVisibility aVisibility, ref string aName, ref bool aSupported) {
			aName = CodeGenHelper.GetVisibility(aVisibility);
			aSupported = false;
			if(aName.Length > 0) aSupported = true;
		}
		CaretLocation lngExtCSharp_GetCaretLocation(string leftText, string rightText,
		  LanguageElement activeElement) {
			return CSharpLanguageExtensionHelper.GetCaretLocation(leftText, rightText);
		}
		void lngExtCSharp_CheckKeyword(string keyword, ref bool result) {
			result = LanguageExtension.CheckKeyword(keyword);
		}
		private void lngExtCSharp_CreateLanguageElement(CreateLanguageElementEventArgs ea) {
			ea.Result = CreateLanguageElement(ea.ElementType);
		}
		void lngExtCSharp_GetCodeDomProvider(ref CodeDomProvider provider) {
			provider = new CSharpCodeProvider();
		}
		/// <summary>
		/// For a standalone variable the whole declaration range is removed. In "int a, b, c;",
		/// removing a or b takes the text from its name up to the next name, such as "a, ".
		/// Removing c takes the text from the point GetVariableEndPoint gives for b to the point it
		/// gives for c. A null variable adds nothing. For a first or middle variable, NextVariable
		/// is used without a null check.
		/// </summary>
		void lngExtCSharp_GetVariableRemoveRanges(Variable variable, System.Collections.ArrayList ranges) {
			if(variable != null)
				if(!variable.IsInDeclarationList)
					ranges.Add(variable.Range);
				else if(variable.IsStart || variable.IsMiddle) {
					Variable nextVariable = variable.NextVariable;
					ranges.Add(new SourceRange(variable.NameRange.Start, nextVariable.NameRange.Start));
				} else if(variable.IsEnd) {
					Variable previousVariable = variable.PreviousVariable;
					ranges.Add(new SourceRange(GetVariableEndPoint(previousVariable), GetVariableEndPoint(variable)));
				}
		}
		SourceRange lngExtCSharp_GetLanguageElementCollapsibleRange(LanguageElement element) {
			return LanguageExtension.GetCollapsibleRangeFromLanguageElement(element);
		}
		bool lngExtCSharp_GetLanguageElementIsCollapsible(LanguageElement element) {
			return LanguageExtension.IsLanguageElementCollapsible(element);
		}
		void lngExtCSharp_CheckBuiltInType(string typeName, ref bool result) {
			result = LanguageExtension.IsStandardType(typeName);
		}
		void lngExtCSharp_GetExpressionCodeGenerator(ref ExpressionCodeGenBase generator) {
			generator = new CSharpExpressionCodeGen(new CSharpCodeGen());
		}
		void lngExtCSharp_GetXmlCodeGenerator(ref XmlCodeGenBase generator) {
			generator = new CSharpXmlCodeGen(new CSharpCodeGen());
		}
		/// <summary>
		/// The first type test that matches wins, so the order matters for an element that fits
		/// more than one branch. An element that matches none gets a null generator, and every
		/// match gets a fresh CSharpCodeGen.
		/// </summary>
		void lngExtCSharp_GetLanguageElementCodeGenerator(LanguageElement element, ref LanguageElementCodeGenBase generator) {
			generator = null;
			if(element == null)
				return;
			if(element is Expression) {
				generator = new CSharpExpressionCodeGen(new CSharpCodeGen());
			} else if(element is DevExpress.CodeRush.StructuralParser.Member) {
				generator = new CSharpMemberCodeGen(new CSharpCodeGen());
			} else if(element is Statement) {
				generator = new CSharpStatementCodeGen(new CSharpCodeGen());
			} else if(element is SupportElement) {
				generator = new CSharpSupportElementCodeGen(new CSharpCodeGen());
			} else if(element is TypeDeclaration) {
				generator = new CSharpTypeDeclarationCodeGen(new CSharpCodeGen());
			} else if(element is XmlDocComment) {
				generator = new CSharpXmlCodeGen(new CSharpCodeGen());
			} else if(element is NamespaceReference) {
				generator = new CSharpNamespaceReferenceGen(new CSharpCodeGen());
			} else if(element is Namespace) {
				generator = new CSharpNamespaceGen(new CSharpCodeGen());
			}
		}
		void lngExtCSharp_GetCodeBlockStart(LanguageElement element, ref SourcePoint start) {
			if(element == null) {
				start = SourcePoint.Empty;
				return;
			}
			start = element.Range.Start;
			if(element is DelimiterCapableBlock) {
				DelimiterCapableBlock p = (DelimiterCapableBlock)element;
				int startLineNumber = p.BlockStart.Start.Line;
				if(startLineNumber == p.BlockEnd.Start.Line)
					start = new SourcePoint(startLineNumber, p.BlockStart.Start.Offset + 1);
				else
					start = new SourcePoint(startLineNumber + 1, 1);
			}
		}
		/// <summary>
		/// All four results are reset first, so every early return reports that no braces are
		/// needed.
		/// </summary>
		void lngExtCSharp_GetBlockNecessityInformation(LanguageElement element, BlockInformationArgs ea) {
			ea.BlockStartTag = String.Empty;
			ea.BlockEndTag = String.Empty;
			ea.BlockStartPoint = SourcePoint.Empty;
			ea.BlockEndPoint = SourcePoint.Empty;
			ParentingStatement parentingStatement = element as ParentingStatement;
			// Braces are suggested only for a parenting statement that has no block but has child
			// nodes; a case label never gets them.
			if(parentingStatement == null || parentingStatement.HasBlock || parentingStatement.NodeCount == 0)
				return;
			if(parentingStatement is DevExpress.CodeRush.StructuralParser.Case)
				return;
			SourceRange delimitersRange = SourceModelUtils.GetBlockDelimitersRange(parentingStatement);
			if(delimitersRange.IsEmpty)
				return;
			ea.BlockStartTag = "{";
			ea.BlockEndTag = "}";
			ea.BlockStartPoint = delimitersRange.Start;
			ea.BlockEndPoint = delimitersRange.End;
		}
		private void lngExtCSharp_GetCodeGenerator(ref CodeGen generator) {
			generator = LanguageExtension.GetCodeGenerator();
		}
		/// <summary>
		/// The collection is left exactly as it was passed in.
		/// </summary>
		void lngExtCSharp_GetDefaultAssemblyReferences(ref StringCollection assemblyNames) {
		}

		string lngExtCSharp_GetContinueStatement() {
			return "continue;";
		}
		TokenCollection lngExtCSharp_GetTokens(string text) {
			return LanguageExtension.GetTokenCollection(text);
		}
		string lngExtCSharp_GetTokenCategory(Token token) {
			return LanguageExtension.GetTokenCategory(token);
		}
		void lngExtCSharp_CheckProject(EnvDTE.Project project, ref bool isSupported) {
			isSupported = LanguageExtension.IsProjectSupported(project);
		}
		void lngExtCSharp_GetProjectLoader(ref ProjectLoaderBase loader) {
			loader = LanguageExtension.CreateProjectLoader();
		}
		void lngExtCSharp_GetElementBuilder(ref ElementBuilder builder) {
			builder = LanguageExtension.GetElementBuilder();
		}
		void lngExtCSharp_GetIdentifierFromKeyword(ref string keyword) {
			if(keyword == null || keyword.Length == 0)
				return;
			bool isKeyword = LanguageExtension.CheckKeyword(keyword) || LanguageExtension.IsStandardType(keyword);
			if(!isKeyword)
				return;
			keyword = "@" + keyword;
		}
		void lngExtCSharp_RemoveKeywordEscapeCharactersFromIdentifier(ref string identifier) {
			if(identifier == null || identifier.Length <= 0)
				return;
			if(!identifier.StartsWith(@"@"))
				return;
			identifier = identifier.Replace("@", String.Empty);
		}
		string lngExtCSharp_GetImplementsCode(Interface element, Member member, bool isFirstImplements) {
			return LanguageExtension.GenerateImplementsCode(element, null, isFirstImplements);
		}
		void lngExtCSharp_ImplementInterface(TypeDeclaration type, Interface newInterface) {
			LanguageExtension.ImplementInterfaceForType(type, newInterface);
		}
		ITypeLinkClient lngExtCSharp_ProvideTypeLinkClient() {
			return LanguageExtension.GetTypeLinkClient();
		}
		ILinkClient lngExtCSharp_ProvideLinkClient() {
			return LanguageExtension.GetLinkClient();
		}
		/// <summary>
		/// Builds default(name) as a call to a method named "default" with the type name as its
		/// argument. A null or empty name leaves the initializer untouched.
		/// </summary>
		void lngExtCSharp_GetTypeParameterInitializer(string name, ref Expression initializer) {
			if(CodeRush.StrUtil.IsNullOrEmpty(name))
				return;
			MethodReferenceExpression methodRef = new MethodReferenceExpression("default");
			MethodCallExpression defaultCall = new MethodCallExpression(methodRef);
			defaultCall.Arguments.Add(new ElementReferenceExpression(name));
			initializer = defaultCall;
		}
		void lngExtCSharp_GetNullReferenceExpression(ref Expression expr) {
			expr = LanguageExtension.GetNullReferenceExpression();
		}
		Expression lngExtCSharp_GetDefaultValueExpression(PrimitiveExpression primitive) {
			return LanguageExtension.GetDefaultValueExpression(primitive);
		}
		void lngExtCSharp_CheckNumber(string number, ref bool result) {
			result = LanguageExtension.CheckNumber(number);
		}
		void lngExtCSharp_GetObjectTypeReferenceExpression(ref TypeReferenceExpression expr) {
			expr = LanguageExtension.GetObjectTypeReferenceExpression();
		}
		void lngExtCSharp_CheckExtensionMethod(IMethodElement method, ref bool isExtension) {
			isExtension = CheckIsExtensionMethod(method);
		}
		void lngExtCSharp_GetBuiltInTypeWideningConversionTable(out System.Collections.Hashtable conversionTable) {
			conversionTable = LanguageExtension.GetBuiltInTypeWideningConversionTable();
		}
		/// <summary>
		/// For "x" this builds the expression x == null, using the extension's null literal.
		/// </summary>
		Expression lngExtCSharp_GetNullCheckExpression(string valueName) {
			ElementReferenceExpression valueRef = new ElementReferenceExpression(valueName);
			Expression nullRef = LanguageExtension.GetNullReferenceExpression();
			Expression condition = new RelationalOperation(valueRef, RelationalOperator.Equality, nullRef);
			return condition;
		}
		void lngExtCSharp_GetOverloadableOperatorName(OperatorType op, int count, ref string operatorName) {
			operatorName = CSharpOperatorHelper.GetOperatorName(op, count);
		}
		void lngExtCSharp_InheritType(TypeDeclaration type, TypeDeclaration ancestor) {
			LanguageExtension.InheritType(type, ancestor);
		}
		void lngExtCSharp_GetBuiltInTypeNarrowingConversionTable(out System.Collections.Hashtable conversionTable) {
			conversionTable = LanguageExtension.GetBuiltInTypeNarrowingConversionTable();
		}
		/// <summary>
		/// Always two uppercase hex digits, so 10 becomes "0x0A".
		/// </summary>
		string lngExtCSharp_GetHexadecimalValuePresentation(byte color) {
			return String.Format("0x{0}", color.ToString("X2"));
		}
		string lngExtCSharp_GetSealedKeyword() {
			return "sealed";
		}
		/// <summary>
		/// A name counts only if the extension calls it a keyword. "get" and "set", compared
		/// case-sensitively, count only when the element is a method whose parent is a property, so
		/// a variable named get is not reported.
		/// </summary>
		void lngExtCSharp_CheckKeywordElement(IElement element, ref bool result) {
			result = false;
			if(element == null || string.IsNullOrEmpty(element.Name))
				return;
			string name = element.Name;
			result = LanguageExtension.CheckKeyword(name);
			if(!result)
				return;
			if((string.Compare(name, "get", false) == 0) || (string.Compare(name, "set", false) == 0)) {
				IMethodElement method = element as IMethodElement;
				if((method == null) || !(element.Parent is IPropertyElement))
					result = false;
			}
		}
		#endregion
		/// <summary>
		/// A method counts as an extension method only when its first parameter is an
		/// IExtensionMethodParam. A null method, a null parameter list or an empty one gives false.
		/// </summary>
		bool CheckIsExtensionMethod(IMethodElement method) {
			if(method == null || method.Parameters == null || method.Parameters.Count == 0)
				return false;
			IParameterElement firstParam = method.Parameters[0];
			return firstParam is IExtensionMethodParam;
		}

		/// <summary>
		/// This is the handler subscribed to CheckIsExtensionMethod; it hands the event's method to
		/// CheckIsExtensionMethod and stores the answer in args.Result.
		/// </summary>
		void lngExtCSharp_CheckIsExtensionMethod(object sender, CheckIsExtensionMethodEventArgs args) {
			args.Result = CheckIsExtensionMethod(args.Method);
		}

		void lngExtCSharp_GetTypeInheritanceArgs(TypeDeclaration decl, string typeName, out SourcePoint start, out string code) {
			LanguageExtension.GetTypeInheritanceArgs(decl, typeName, out start, out code);
		}

		/// <summary>
		/// Unlike lngExtCSharp_GetIdentifierFromKeyword, this adds "@" without checking whether the
		/// identifier is a keyword.
		/// </summary>
		void lngExtCSharp_EscapeIdentifier(ref string identifier) {
			identifier = "@" + identifier;
		}
	}
}
