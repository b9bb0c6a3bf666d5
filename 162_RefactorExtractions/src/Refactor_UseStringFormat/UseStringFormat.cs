using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Refactor_Strings;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_UseStringFormat
{
	using StringHelper = Refactor_Strings.StringHelper;
	public partial class UseStringFormat : StandardPlugIn
	{
		private const string STR_String = "String";
		private const string STR_string = "string";
		private const string STR_Empty = "Empty";
		private const string STR_SystemString = "System.String";
		private const string STR_JavaScript = "JavaScript";

		private DevExpress.Refactor.Core.RefactoringProvider rpComposition;
		private DevExpress.CodeRush.PlugInCore.ActionHint actComposition;
		private System.ComponentModel.IContainer components;

		#region InitializePlugIn
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#endregion

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.actComposition = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.rpComposition = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actComposition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpComposition)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actComposition
			// 
			this.actComposition.Color = System.Drawing.Color.Red;
			this.actComposition.Feature = null;
			this.actComposition.OptionsPath = null;
			this.actComposition.ResetDisplayCountOnStartup = false;
			this.actComposition.Text = "$Use StringFormat";
			// 
			// rpComposition
			// 
			this.rpComposition.ActionHintText = "";
			this.rpComposition.AutoActivate = true;
			this.rpComposition.AutoUndo = true;
			this.rpComposition.Description = "$Converts a string composition expression into a String.Format.";
			this.rpComposition.ProviderName = "Use String.Format";
			this.rpComposition.Register = true;
			this.rpComposition.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpComposition_CheckAvailability);
			this.rpComposition.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpComposition_SetUp);
			this.rpComposition.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpComposition_PreparePreview);
			this.rpComposition.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpComposition_TearDown);
			this.rpComposition.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpComposition_Apply);
			((System.ComponentModel.ISupportInitialize)(this.actComposition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpComposition)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}


		private SourceTreeResolver _Resolver;
		private bool _ExpressionHasStringElementReferences;
		private TextDocument _TextDocument;
		private TextDocument TextDocument
		{
			get
			{
				if (_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}
		public SourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
				{
					_Resolver = new SourceTreeResolver();
				}
				return _Resolver;
			}
		}

		public UseStringFormat()
		{
			InitializeComponent();
			LoadUserInterfaceText();
		}

		public void LoadUserInterfaceText()
		{
			// Eliminates the need for special installation program steps for localization support.
			rpComposition.Description = DevExpress.Refactor.Core.UI.UseStringFormat.Description; //'Loc OK
			rpComposition.DisplayName = DevExpress.Refactor.Core.UI.UseStringFormat.Name; //'Loc ok
			rpComposition.NeedsSelection = true;
			rpComposition.CodeIssueMessage = "String.Format can be used";
			actComposition.Feature = SharedText.Refactoring;
			actComposition.Text = DevExpress.Refactor.Core.UI.UseStringFormat.Name; //'Loc ok
		}

		private void InitializeFields()
		{
			_ExpressionHasStringElementReferences = false;
			_TextDocument = null;
			_Resolver = null;
		}

		/// <summary>
		/// Gets top binary expression for specified element.
		/// </summary>
		/// <param name="active">The active element.</param>
		/// <returns>Top BinaryExpression that contains active element or null.</returns>
		private BinaryOperatorExpression GetTopBinaryExpression(LanguageElement active)
		{
			if (active == null)
				return null;
			LanguageElement parent = active.Parent;
			LanguageElement childElement = active;
			bool hasPrecBinaryOperation =  parent is BinaryOperatorExpression;
			// When the active element is an arithmetic binary expression directly under a
			// comparison, logical operation or cast, that expression itself is the top, not its
			// parent.
			if (((parent is RelationalOperation || parent is LogicalOperation || parent is ConditionalTypeCast) && (childElement is BinaryOperatorExpression && !(childElement is RelationalOperation || childElement is LogicalOperation || childElement is ConditionalTypeCast))))
				return childElement as BinaryOperatorExpression;
			while (parent is BinaryOperatorExpression || parent is QualifiedElementReference || parent is MethodCallExpression || parent is MethodReferenceExpression || parent is ElementReferenceExpression || parent is IndexerExpression)
			{
				// An operator chain that is an argument of a method call is returned as is, so the
				// climb never spreads out into the call's own qualifier chain.
				if (parent is MethodCallExpression && active is BinaryOperatorExpression)
					return active as BinaryOperatorExpression;
				childElement = parent;
				parent = parent.Parent;

				// Climbing stops at the first parent that is no longer a binary expression, or is
				// an assignment, so the result is the outermost operator chain and never the
				// assignment that holds it.
				if (hasPrecBinaryOperation && (!(parent is BinaryOperatorExpression) || parent is IAssignmentExpression) || childElement is BinaryOperatorExpression && !(parent is BinaryOperatorExpression))
					break;
				// A concatenation that sits inside a comparison, logical operation or conditional
				// type cast is not offered, because rewriting part of such an operand would change
				// what is compared.
				if (parent is RelationalOperation || parent is LogicalOperation || parent is ConditionalTypeCast)
					return null;
			}
			return childElement as BinaryOperatorExpression;
		}
		/// <summary>
		/// Gets elements(LanguageElements) from BinaryExpression.
		/// </summary>
		/// <param name="list">The list of elements.</param>
		/// <param name="expression">The BinaryExpression.</param>
		private void GetElementsFromBinaryExpression(ArrayList list, BinaryOperatorExpression expression)
		{
			if (list == null || expression == null)
				return;
			Expression leftSide = expression.LeftSide;
			Expression rightSide = expression.RightSide;

			if (leftSide == null || rightSide == null)
				return;
			// In Basic, "+" may be numeric addition, and any operator other than add or
			// concatenation is not string joining, so such a node is resolved first to decide
			// whether it is a single value or a split point.
			if (CodeRush.Language.IsBasic && expression.BinaryOperator == BinaryOperatorType.Add
				|| expression.BinaryOperator != BinaryOperatorType.Add && expression.BinaryOperator != BinaryOperatorType.Concatenation)
			{
				IElement resolvedLeft = leftSide.Resolve(ParserServices.SourceTreeResolver);
				IElement resolvedRight = rightSide.Resolve(ParserServices.SourceTreeResolver);
				// When neither side resolves to System.String, the whole node is kept as one
				// format argument, for example "a" & (x + y) keeps x + y together.
				if (resolvedLeft != null && resolvedRight != null && resolvedLeft.FullName != STR_SystemString && resolvedRight.FullName != STR_SystemString)
				{
					list.Add(expression);
					return;
				}
				// Past this point only an add with a string side goes on to be split; other
				// operators with a string side are kept whole as one element.
				if (expression.BinaryOperator != BinaryOperatorType.Add)
				{
					list.Add(expression);
					return;
				}
			}
			// Operands are collected left to right, so the list order matches the source text
			// order that the format string relies on.
			if (leftSide is BinaryOperatorExpression)
				GetElementsFromBinaryExpression(list, leftSide as BinaryOperatorExpression);
			else
				list.Add(leftSide);
			if (rightSide is BinaryOperatorExpression)
				GetElementsFromBinaryExpression(list, rightSide as BinaryOperatorExpression);
			else
				list.Add(rightSide);
		}

		/// <summary>
		/// Gets the exactly selected elements.
		/// </summary>
		/// <param name="selectionRange">The selection range.</param>
		/// <param name="elements">The set of elements.</param>
		/// <param name="binaryExpression">The found BinaryExpression.</param>
		/// <param name="badSelection">'true' if we shouldn't show hints.</param>
		/// <returns>Collection or null if selected elements are not found.</returns>
		private LanguageElementCollection GetExactlySelectedElements(SourceRange selectionRange, ArrayList elements, LanguageElement binaryExpression, ref bool badSelection)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			if (elements == null || elements.Count == 0 || binaryExpression == null)
				return result;
			// With no real selection, the whole top expression counts as selected.
			if (selectionRange.IsEmpty || selectionRange.IsPoint)
				selectionRange = binaryExpression.Range;
			badSelection = false;
			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i] as LanguageElement;
				if (element != null)
				{
					bool startSelected = false;
					bool endSelected = false;
					if (selectionRange.Contains(element.Range.Start))
						startSelected = true;
					if (selectionRange.Contains(element.Range.End))
						endSelected = true;

					// An element with only one end inside the selection makes the selection
					// unusable; the partial result is returned with badSelection set, and callers
					// must check the flag.
					if (startSelected != endSelected)
					{
						badSelection = true;
						return result;
					}
					else
					{
						if (startSelected && endSelected)
							result.Add(element);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Determines whether specified selection range is valid (is selected appropriate part of expression).
		/// </summary>
		/// <param name="range">Selected range.</param>
		/// <param name="binaryExpression">Binary expression.</param>
		/// <returns>
		/// 	<c>true</c> if selection is valid; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidSelection(SourceRange range, LanguageElement binaryExpression)
		{
			if (range.IsEmpty || binaryExpression == null)
				return false;

			SourceRange rng = range.LogicalRange;
			SourceRange logicalRange = binaryExpression.Range.LogicalRange;

			// Only whitespace may lie between the selection and the expression, on either side.
			if (rng.Start < logicalRange.Start)
			{
				SourceRange res = new SourceRange(rng.Start, logicalRange.Start);
				string txt = TextDocument.GetText(res);
				if (txt.Trim() != String.Empty)
					return false;
			}
			if (rng.End > logicalRange.End)
			{
				SourceRange res = new SourceRange(logicalRange.End, rng.End);
				string txt = TextDocument.GetText(res);
				if (txt.Trim() != String.Empty)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Determines whether element type is valid PrimitiveExpression.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if element type is PrimitiveExpression; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidPrimitiveExpressionType(LanguageElement element)
		{
			if (element == null)
				return false;
			if (element is PrimitiveExpression)
			{
				PrimitiveExpression primitive = (PrimitiveExpression)element;
				if (primitive.PrimitiveType == PrimitiveType.Char || primitive.PrimitiveType == PrimitiveType.String
					|| primitive.PrimitiveType == PrimitiveType.Character || primitive.PrimitiveType == PrimitiveType.Enum)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether element type is reference to variable with System.String type.
		/// </summary>
        /// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if element type is reference to variable with string type; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidElementReferenceType(LanguageElement element)
		{
			if (element == null)
				return false;
            // Anything that is not an expression is accepted without resolving.
            if (!(element is Expression))
                return true;
            IElement resolved = ((Expression) element).Resolve(Resolver);
			return resolved != null && resolved.FullName == STR_SystemString;
		}

		/// <summary>
		/// Determines whether specified element type is valid string type.
		/// </summary>
		/// <param name="exp">The element.</param>
		/// <returns>
		/// 	<c>true</c> if specified element type is valid string type; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidExpressionType(IExpression exp)
		{
			if (exp == null)
				return false;

			IElement resolved = exp.Resolve(Resolver);
			return resolved != null && resolved.FullName == STR_SystemString;
		}

		/// <summary>
		/// Determines whether element type declaration is System.String type.
		/// </summary>
		/// <param name="active">The active element.</param>
		/// <returns>
		/// 	<c>true</c> if type declaration of specified element is System.String type; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidDeclarationType(LanguageElement active)
		{
			if (active == null)
				return false;
			// The string type is looked for, in order, on the assigned target, a typed
			// declaration, an implicitly typed variable, and the enclosing member of a return
			// statement; the first enclosing kind found decides the answer.
			LanguageElement parent = active.GetParent(LanguageElementType.Assignment);
			if (parent != null)
			{
				ElementReferenceExpression left = ((Assignment)parent).LeftSide as ElementReferenceExpression;
				return IsValidExpressionType(left);
			}

			parent = active.GetParent(LanguageElementType.InitializedVariable);
			if (parent != null)
			{
				TypeReferenceExpression memberType = ((InitializedVariable)parent).MemberTypeReference;
				if (memberType != null)
					return IsValidExpressionType(memberType.GetElementType());
			}

			parent = active.GetParent(LanguageElementType.ImplicitVariable);
			if (parent != null)
			{
				ImplicitVariable implicitVariable = (ImplicitVariable) parent;
				return IsValidExpressionType(implicitVariable.Expression);
			}

			parent = active.GetParent(LanguageElementType.Return);
			if (parent != null)
			{
				Member member = active.GetParentMethodOrProperty() as Member;
				if (member != null)
				{
					TypeReferenceExpression memberType = member.MemberTypeReference;
					if (memberType != null)
						return IsValidExpressionType(memberType.GetElementType());
				}
			}

			// With no declaring context, the answer falls back to whether
			// AreValidExpressionElements found a string operand, so that method must run first.
			return _ExpressionHasStringElementReferences;
		}

		/// <summary>
		/// Determines whether type of variable reference assignment is valid System.String.
		/// </summary>
		/// <param name="active">The active element.</param>
		/// <returns>
		/// 	<c>true</c> if variable reference assignment is valid System.String type; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidAssignmentReferenceType(LanguageElement active)
		{
			if (active == null)
				return false;
			if (_ExpressionHasStringElementReferences)
				return true;
			if (!IsValidDeclarationType(active))
				return false;
			return true;
		}

		/// <summary>
		/// Determines whether binary expression operator is valid(Perhaps Add or Concatinate).
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <returns>
		/// 	<c>true</c> if expressions operator is valid; otherwise, <c>false</c>.
		/// </returns>
		private bool IsValidBinaryOperator(LanguageElement expression)
		{
			// Null, non-binary elements and binary elements without operator text all count as
			// valid; only a binary with an operator other than "+" or "&" is rejected.
			if (expression == null)
				return true;
			BinaryOperatorExpression binaryExpression = expression as BinaryOperatorExpression;
			if (binaryExpression == null)
				return true;

			if (binaryExpression.OperatorText == null)
				return true;
			string op = binaryExpression.OperatorText.Trim();
			if (op != "+" && op != "&")
				return false;
			return true;
		}

		private bool AreValidElementParents(LanguageElement element)
		{
			if (element == null)
				return false;
			LanguageElement parent = element.Parent;
			if (parent == null)
				return false;
			// An element whose direct parent is a class or method, or that lies inside an
			// initialized value, is not offered.
			if (parent is Class || parent is Method)
				return false;
            if (element.GetParent(LanguageElementType.InitializedValue) != null)
                return false;
			return true;
		}
		/// <summary>
		/// Determines whether all elements are valid(sub expressions in binary expression).
		/// </summary>
		/// <param name="elements">The set of elements.</param>
		/// <returns><c>true</c> If all elements are valid</returns>
		private bool AreValidExpressionElements(LanguageElementCollection elements)
		{
			bool result = false;
			if (elements == null || elements.Count == 0)
				return result;
			int validCount = 0;
			int disabledCount = 0;
			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i];
				if (element == null)
					continue;
				if (IsValidPrimitiveExpressionType(element))
				{
					validCount++;
					// Literals count as both valid and disabled, so a chain made only of literals
					// and constant references gives nothing to format and is rejected.
					disabledCount++;
				}
				if(!AreValidElementParents(element))
					return false;
				if ((element is ElementReferenceExpression))
				{
					if (IsValidElementReferenceType(element))
						validCount++;
					if (IsConstReference(element))
						disabledCount++;
				}
			}
			if (elements.Count == disabledCount)
				return false;
			if (validCount > 0)
				_ExpressionHasStringElementReferences = true;
			return true;
		}

		/// <summary>
		/// Determines whether element is reference to variable with Const modifier.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if element is reference to variable with Const modifier; otherwise, <c>false</c>.
		/// </returns>
		private bool IsConstReference(LanguageElement element)
		{
			if (element == null)
				return false;
			if (!(element is Expression))
				return false;
			return ((Expression)element).GetDeclaration(false) is IConstElement;
		}

		/// <summary>
		/// Gets the active element.
		/// </summary>
		/// <param name="selectedElements">The selected elements.</param>
		/// <param name="element">The element.</param>
		/// <returns>Active element if specified selected elements are found; otherwise, specified element.</returns>
		private LanguageElement GetActiveElement(LanguageElement[] selectedElements, LanguageElement element)
		{
			if (selectedElements == null || selectedElements.Length == 0)
				return element;
			return selectedElements[0];
		}

		/// <summary>
		/// Gets the availability of refactoring.
		/// </summary>
		/// <param name="ea">The <see cref="DevExpress.Refactor.Core.CheckAvailabilityEventArgs"/> instance containing the event data.</param>
		/// <param name="context">The context.</param>
		/// <returns></returns>
		private bool GetAvailability(CheckAvailabilityEventArgs ea, RefactoringContext context)
		{
			// JavaScript is excluded by language name.
			if (context.ActiveLanguage == STR_JavaScript)
				return false;
			LanguageElement active = GetActiveElement(ea.SelectedNodes, ea.Element);
			if (active == null)
				return false;
			return IsValidSelectedBinaryExpression(ea.SelectionRange, active);
		}

		/// <summary>
		/// Determines whether element is valid string expression.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if element is string expression; otherwise, <c>false</c>.
		/// </returns>
		private bool IsElementStringExpression(LanguageElement element)
		{
			if (element == null)
				return false;
			if (element is PrimitiveExpression)
			{
				PrimitiveExpression primitive = (PrimitiveExpression)element;
				if (primitive.PrimitiveType == PrimitiveType.Char || primitive.PrimitiveType == PrimitiveType.String
					|| primitive.PrimitiveType == PrimitiveType.Character)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Converts the verbatim Ansi string without "@".
		/// </summary>
		/// <param name="text">The text without "@".</param>
		/// <returns>String that can be used as Ansi string.</returns>
		private string ConvertVerbatimToAnsiString(string text)
		{
			string result = text;
			if (text == String.Empty)
				return result;
			result = String.Empty;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (ch == '\'')
				{// single quote
					result += "'";
					// The skip drops the second character of a doubled quote pair.
					i++;
					continue;
				}
				else if (ch == '"')
				{// double quote
					result += "\"";
					i++;
					continue;
				}
				else if (ch == '\\')
				{// slash symbol
					result += "\\\\";
				}
				else
				{
					result += ch.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Converts the Ansi string to verbatim with "@" prefix.
		/// </summary>
		/// <param name="text">The string with escaped symbols inside.</param>
		/// <returns>Verbatim string.</returns>
		private string ConvertAnsiToVerbatimString(string text)
		{
			string result = text;
			if (text == String.Empty)
				return result;
			result = String.Empty;
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				// '\0' stands for "no next character" at the end of the text.
				char nextCh = i + 1 < text.Length ? text[i + 1] : '\0';
				//escaping
				if (ch == '\'')
				{// single quote
					result += "'";
					continue;
				}
				else if (ch == '"')
				{// double quote
					result += "\"\"";
					continue;
				}
				else if (ch == '\\')
				{// slash symbol
					// A backslash escape is read as a pair, so the index skips the escaped
					// character; \n, \r and \t become the raw control characters, which a verbatim
					// literal holds as they are.
					int code;
					if (nextCh == 'u' && i + 5 < text.Length && int.TryParse(text.Substring(i + 2, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out code))
					{
						char decoded = (char)code;
						result += decoded == '"' ? "\"\"" : decoded.ToString();
						i += 5;
						continue;
					}
					if (nextCh == 'n')
						result += "\n";
					else if (nextCh == 'r')
						result += "\r";
					else if (nextCh == 't')
						result += "\t";
					else if (nextCh == '\"')
						result += "\"\"";
					else if (nextCh == '\'')
						result += "'";
					else
						result += ch.ToString();
					// An escaped apostrophe keeps only the apostrophe; for any other backslash
					// only the backslash itself is kept, as in the pair \\.
					i++;
				}
				else
				{
					result += ch.ToString();
				}
			}
			return result;
		}

		/// <summary>
		/// Converts the ANSI or verbatim string.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="verbatim">if set to <c>true</c> [verbatim].</param>
		/// <param name="convert">if set to <c>true</c> [convert].</param>
		/// <returns>Converted string.</returns>
		private string ConvertVerbatimString(string text, bool verbatim, bool convert)
		{
			string result = text;
			if (text == String.Empty)
				return result;
			if (convert)
			{
				if (!verbatim)
					result = ConvertVerbatimToAnsiString(text);
			}
			else
			{
				if (verbatim)
					result = ConvertAnsiToVerbatimString(text);
			}
			return result;
		}

		/// <summary>
		/// Converts the special symbols.
		/// </summary>
		/// <param name="text">The text.</param>
		/// <param name="isVerbatim">if set to <c>true</c> [is verbatim].</param>
		/// <returns>Escaped String that can be used in String.Format.</returns>
		private string ConvertSpecialSymbols(string text, bool isVerbatim)
		{
			string result = String.Empty;
			if (text == String.Empty)
				return result;
			char prevChar = '\0';
			for (int i = 0; i < text.Length; i++)
			{
				char ch = text[i];
				if (ch == '{')
				{
					result += "{{";
				}
				else if (ch == '}')
				{
					result += "}}";
				}
				else if (ch == '\"')
				{
					if (!isVerbatim)
					{
						if (!CodeRush.Language.IsBasic)
						{
							// In C# a quote preceded by a backslash is already escaped and is
							// kept; a bare quote gets a backslash. Basic writes quotes doubled and
							// needs no backslash.
							if(prevChar == '\\')
								result += "\"";
							else
								result += "\\\"";
						}
						else
							result += "\"";
					}
					else
						result += "\"";
				}
				else
					result += ch.ToString();
				prevChar = ch;
			}
			return result;
		}

		/// <summary>
		/// Removes the quotes - so removes \" from Ansi strings.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="verbatim">if set to <c>true</c> [verbatim].</param>
		/// <returns>Ansi String without quotes.</returns>
		private string GetStringValueWithoutQuotes(LanguageElement element, bool verbatim)
		{
			string result = String.Empty;
			if (element == null)
				return result;
			string value = TextDocument.GetText(element.Range);
			int len = value.Length;
			// Text shorter than two characters cannot hold a pair of delimiters and is returned as
			// is, without escaping.
			if (len < 2)
				return value;
			bool isVerbatimConvert = false;
			try
			{
				if (value[0] == '@')
				{
					isVerbatimConvert = true;
					// A verbatim literal @"..." loses its leading @" and its trailing quote, hence
					// a start of 2 and a length of len - 3.
					result = value.Substring(2, len - 3);
				}
				else
				{
					int start;
					int end;
					if (element is PrimitiveExpression && ((PrimitiveExpression)element).PrimitiveType == PrimitiveType.Char)
					{
						start = value.IndexOf("'");
						end = value.LastIndexOf("'");
						// A char literal is written in single quotes in C#; in Basic it is "x"c,
						// so double quotes are searched when there are no single quotes, or when
						// both searches land on the same place and the text ends in c.
						if ((start == -1) && (end == -1) || (start == end) && value.EndsWith("c"))
						{
							start = value.IndexOf("\"");
							end = value.LastIndexOf("\"");
						}
					}
					else
					{
						start = value.IndexOf("\"");
						end = value.LastIndexOf("\"");
					}
					if (start == -1 && end == -1)
						result = value.Substring(1, value.Length - 2);
					else
						result = value.Substring(start + 1, end - start - 1);
				}
			}
			catch
			{
				result = value;
			}
			result = ConvertSpecialSymbols(result, verbatim);
            return ConvertVerbatimString(result, verbatim, isVerbatimConvert);
		}

		/// <summary>
		/// Adds the quotes to string parameter.
		/// </summary>
		/// <param name="formatStringParameter">The string parameter.</param>
		/// <param name="verbatim">if set to <c>true</c> [verbatim].</param>
		private void AddQuotesToStringParameter(ref string formatStringParameter, bool verbatim)
		{
			if (verbatim)
				formatStringParameter = "@\"" + formatStringParameter + '\"';
			else
				formatStringParameter = "\"" + formatStringParameter + '\"';
		}

		/// <summary>
		/// Gets the new index of variable in parameters.
		/// </summary>
		/// <param name="elements">All selected elements for BinaryExpression.</param>
		/// <param name="index">The index of element for which we are calculating new index.</param>
		/// <param name="parameterIndex">Index of element.</param>
		/// <param name="elementToCheck">Element for index calculation.</param>
		private void GetNewParameterIndex(LanguageElementCollection elements, int index, ref int parameterIndex, LanguageElement elementToCheck)
		{
			if (elements == null || elements.Count == 0 || elementToCheck == null)
				return;
			List<string> list = new List<string>();
			int resultIndex = -1;
			string text1 = TextDocument.GetText(elementToCheck.Range);
			for (int i = 0; i < index; i++)
			{
				LanguageElement element = elements[i];

				// These kinds are written into the format text and take no argument, so they take
				// up no index.
				if (element == null || IsElementStringExpression(element) || ElementIsStringEmpty(element))
					continue;
				// Elements that may not be reused, such as calls, always take a fresh index, even
				// when their text repeats.
				if (!CanUseSameElement(element))
				{
					resultIndex++;
					continue;
				}
				string text2 = TextDocument.GetText(element.Range);
				if (!list.Contains(text2))
				{
					list.Add(text2);
					resultIndex++;
					if (text2 == text1)
					{
						parameterIndex = resultIndex;
						return;
					}
				}
			}
			// With no earlier match, the element takes the next free index.
			parameterIndex = resultIndex;
			parameterIndex++;
		}

		/// <summary>
		/// Gets the qualifier expression from element.
		/// </summary>
		/// <param name="element">The LanguageElement.</param>
		/// <param name="arguments">Arguments of call.</param>
		/// <returns>Expression</returns>
		private Expression GetQualifier(LanguageElement element, out ExpressionCollection arguments)
		{
			arguments = null;
			MethodCallExpression call = element as MethodCallExpression;
			if (call != null)
			{
				arguments = call.Arguments;
				MethodReferenceExpression methodRef = call.Qualifier as MethodReferenceExpression;
				if (methodRef != null)
				{
					return methodRef.Qualifier;
				}
			}
			QualifiedElementReference memberAccess = element as QualifiedElementReference;
			if (memberAccess != null)
			{
				arguments = new ExpressionCollection();
				return memberAccess.Qualifier;
			}
			return null;
		}

		/// <summary>
		/// Simplifies the specified element.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="hasFormatSpecifiers">if set to <c>true</c> [has format specifiers].</param>
		/// <param name="format">The format.</param>
		/// <returns>Simplified LanguageElement.</returns>
		private LanguageElement SimplifyElement(LanguageElement element, bool hasFormatSpecifiers, out string format)
		{
			element = GetWithoutToString(element, hasFormatSpecifiers, out format);
			ParenthesizedExpression parentheses = element as ParenthesizedExpression;
			if (parentheses != null)
			{
				element = parentheses.Expression;
			}
			return element;
		}

		/// <summary>
		/// Gets the without ToString call(SomeInt.ToString());
		/// </summary>
		/// <param name="element">The element.</param>
		/// <param name="hasFormatSpecifiers">Determines whether string has format specifiers.</param>
		/// <param name="format">The format string.</param>
		/// <returns></returns>
		private LanguageElement GetWithoutToString(LanguageElement element, bool hasFormatSpecifiers, out string format)
		{
			format = String.Empty;
			if (!SourceModelUtils.NamesMatch(element, "ToString"))
            {
                Expression expression;
                if(IsBasicEnumElement(element, out expression))
                    return expression;
                return element;
            }
			ExpressionCollection arguments;
			Expression qualifier = GetQualifier(element, out arguments);
			if (qualifier == null || arguments == null)
				return element;
			if (qualifier is BaseReferenceExpression || qualifier is ThisReferenceExpression || qualifier is MemberAccessExpression)
				return element;
			IMethodElement me = element.GetDeclaration(false) as IMethodElement;
			if (me == null)
				return element;
			IParameterElementCollection parameters = me.Parameters;
			if (parameters == null)
				return element;
			// x.ToString() with no arguments becomes x itself, because the format call converts it
			// the same way.
			if (arguments.Count == 0 && parameters.Count == 0)
				return qualifier;
			// When the format text already has format specifiers, a formatted ToString call is
			// kept as it stands.
			if (hasFormatSpecifiers)
				return element;
			if (arguments.Count != 1 || parameters.Count != 1)
				return element;
			PrimitiveExpression prim = arguments[0] as PrimitiveExpression;
			if (prim == null || prim.PrimitiveType != PrimitiveType.String)
				return element;
			IParameterElement parameter = parameters[0];
			if (parameter == null)
				return element;
			ITypeElement paramType = ParserServices.SourceTreeResolver.ResolveExpression(parameter.Type) as ITypeElement;
			if (paramType == null || paramType.FullName != STR_SystemString)
				return element;
			ITypeElement parentType = me.ParentType;
			// x.ToString("N2") on an IFormattable type becomes x with the item {i:N2}; this only
			// holds for a single string-literal argument and a string parameter.
			if (parentType == null || !parentType.Is("System.IFormattable"))
				return element;
			format = prim.PrimitiveValue as string;
			return qualifier;
		}
		/// <summary>
		/// Adds the indexed parameter.
		/// </summary>
		/// <param name="elements">The elements.</param>
		/// <param name="index">The parameter index.</param>
		/// <param name="formatStringParameter">The format string parameter.</param>
		/// <param name="element">The language element</param>
		/// <param name="parameterIndex">The index of parameter.</param>
		/// <param name="hasFormatSpecifiers">if set to <c>true</c> [has format specifiers].</param>
		private void AddIndexedParameter(LanguageElementCollection elements, int index, ref string formatStringParameter, LanguageElement element, ref int parameterIndex, bool hasFormatSpecifiers)
		{
			if (element == null)
				return;
			string format;
			element = SimplifyElement(element, hasFormatSpecifiers, out format);
			// The simplified element is written back into the list, so the later argument list
			// uses x, not x.ToString().
			elements[index] = element;
			GetNewParameterIndex(elements, index, ref parameterIndex, element);
			if (!String.IsNullOrEmpty(format))
				formatStringParameter += String.Format("{{{0}:{1}}}", parameterIndex, format);
			else
				formatStringParameter += String.Format("{{{0}}}", parameterIndex);
		}

		/// <summary>
		/// Gets the string parameter for String.Format method.
		/// </summary>
		/// <param name="elements">The set of elements that compounds comon BinaryExpression.</param>
		/// <param name="verbatim">'true' if formatString parameter should have "@" prefix, 'false' if not.</param>
		/// <param name="hasFormatSpecifiers">if set to <c>true</c> [has format specifiers].</param>
		/// <returns>Complite formatString parameter without quotes - use AddQuotesToSringParameter.
		/// Result should looks like: "....{0}..{1}...{2}...".</returns>
		private Expression GetFormatStringExpression(LanguageElementCollection elements, bool verbatim, bool hasFormatSpecifiers)
		{
			if (elements == null || elements.Count == 0)
				return null;
			// -1 marks that no argument index has been given yet.
			int parameterIndex = -1;
			string formatStringParameter = String.Empty;
			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i];
				if (element == null)
					continue;
				if (ElementIsStringEmpty(element))
					continue;
				if (element is PrimitiveExpression && IsElementStringExpression(element))
					formatStringParameter += GetStringValueWithoutQuotes(element, verbatim);
				else
					AddIndexedParameter(elements, i, ref formatStringParameter, element, ref parameterIndex, hasFormatSpecifiers);
			}
			AddQuotesToStringParameter(ref formatStringParameter, verbatim);

			// The format text is inserted as raw snippet text, so it must already be quoted and
			// escaped for the active language.
			return new SnippetExpression(formatStringParameter);
		}

		/// <summary>
		/// Determines whether basic enum element.
		/// </summary>
		/// <param name="element">The element.</param>
        ///  <param name="result">Replacepment for the basic enum</param>
        ///  <returns>
		/// 	<c>true</c> if element is basic enum element; otherwise, <c>false</c>.
		/// </returns>
		private bool IsBasicEnumElement(LanguageElement element, out Expression result)
		{
		    result = null;
			if (element == null || !CodeRush.Language.IsBasic) 
				return false;
			ElementReferenceExpression expression = element as ElementReferenceExpression;
			if (expression == null)
				return false;
			// Only a bare name with no child nodes is treated as an enum value here.
			if (expression.NodeCount != 0 || expression.DetailNodeCount != 0)
				return false;
			IEnumerationElement declaration = expression.Resolve(ParserServices.SourceTreeResolver) as IEnumerationElement;
			if (declaration == null)
				return false;
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            // In Basic an enum operand is wrapped as CType(value, underlying type), so the format
            // call gets its number; the type is System.Int32 when none is declared.
            MethodCallExpression convert = eb.BuildMethodCallExpression("CType");
			convert.AddArgument(eb.BuildPrimitive(TextDocument.GetText(element.Range)));
			string typeName = declaration.UnderlyingType;
			if (String.IsNullOrEmpty(typeName))
				typeName = "System.Int32";
			typeName = CodeRush.Language.GetSimpleTypeName(typeName);
			convert.AddArgument(eb.BuildTypeReference(typeName));
		    result = convert;
            return true;
		}

        /// <summary>
        /// Determines whether specified string is verbatim string.
        /// </summary>
        /// <param name="text">The text.</param>
        /// <returns>
        /// 	<c>true</c> if string is verbatim; otherwise, <c>false</c>.
        /// </returns>
        private bool IsStringVerbatim(string text)
        {
            if (text == String.Empty)
                return false;

            if (text.Length > 1)
            {
                if (text[0] == '@')
                    return true;
            }
            return false;
        }

		/// <summary>
		/// Determines whether string has format specifiers.
		/// </summary>
		/// <param name="elements">The elements.</param>
		/// <returns>
		/// 	<c>true</c> if string has format specifiers; otherwise, <c>false</c>.
		/// </returns>
		private bool HasFormatSpecifiers(LanguageElementCollection elements)
		{
			if (elements == null)
				return false;

			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i];
				if (element == null)
					continue;
				if (element is PrimitiveExpression)
				{
					string value = TextDocument.GetText(element.Range);
					// Only a literal containing "{0x" counts as having format specifiers.
					if (value.Contains("{0x"))
						return true;
					else
						continue;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether string has verbatim string.
		/// </summary>
		/// <param name="elements">The elements.</param>
		/// <returns>
		/// 	<c>true</c> if string has verbatim string; otherwise, <c>false</c>.
		/// </returns>
		private bool HasVerbatimString(LanguageElementCollection elements)
		{
			if (elements == null)
				return false;

			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i];
				if (element == null)
					continue;
				if (element is PrimitiveExpression)
				{
					string value = TextDocument.GetText(element.Range);
					if (IsStringVerbatim(value))
						return true;
					else
						continue;
				}
			}
			return false;
		}

		/// <summary>
		/// Determines whether element can be added as many times as it used in string expression.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if element can be used many times; otherwise, <c>false</c>.
		/// </returns>
		private bool CanUseSameElement(LanguageElement element)
		{
			if (element == null)
				return false;
            if (element is PrimitiveExpression)
                return true;
            ElementReferenceExpression exp = element as ElementReferenceExpression;
			if (exp != null)
			{
				IBaseVariable declaraion = exp.GetDeclaration(false) as IBaseVariable;
				if (declaraion != null && (declaraion.IsLocal || declaraion is IConstElement))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether element already contained in used elements list.
		/// </summary>
		/// <param name="elements">The elements.</param>
		/// <param name="index">The element index.</param>
		/// <param name="elementToCheck">The element to check.</param>
		/// <returns>
		/// 	<c>true</c> if element should not be added as separate parameter; otherwise, <c>false</c>.
		/// </returns>
		private bool ElementAlreadyUses(LanguageElementCollection elements, int index, LanguageElement elementToCheck)
		{
			if (elements == null || elements.Count == 0 || elementToCheck == null)
				return false;
			// Only literals, locals and constants may be shared; anything else is always passed
			// again as its own argument. The same rule drives GetNewParameterIndex, and both must
			// agree or the indices drift.
			if (!CanUseSameElement(elements[index]))
				return false;
			string text = TextDocument.GetText(elementToCheck.Range);
			for (int i = 0; i < index; i++)
			{
				LanguageElement current = elements[i];
				if (current == null)
					continue;
				string text1 = TextDocument.GetText(current.Range);
				if (text1 == text)
					return true;
			}
			return false;
		}

		/// <summary>
		/// Determines whether element is System.String.Empty.
		/// </summary>
		/// <param name="element">The element.</param>
		/// <returns>
		/// 	<c>true</c> if element is System.String.Empty; otherwise, <c>false</c>.
		/// </returns>
		private bool ElementIsStringEmpty(LanguageElement element)
		{
			if (element == null)
				return false;
			QualifiedElementReference memberAccess = element as QualifiedElementReference;
			if (memberAccess == null || memberAccess.Name != STR_Empty)
				return false;
			Expression qualident = memberAccess.Qualifier;
			if (qualident == null || (qualident.Name != STR_String && qualident.Name != STR_string))
				return false;
			IElement resolved = qualident.GetDeclaration();
			if (resolved == null || resolved.FullName != STR_SystemString)
				return false;
			return true;
		}

		/// <summary>
		/// Gets the method call arguments.
		/// </summary>
		/// <param name="elements">The elements.</param>
		/// <returns>Set of arguments for method call.</returns>
		private ExpressionCollection GetMethodCallArguments(LanguageElementCollection elements)
		{
			if (elements == null || elements.Count == 0)
				return new ExpressionCollection();
			// One verbatim literal makes the whole format string verbatim, and the regular parts
			// are escaped to match.
			bool isVerbatim = HasVerbatimString(elements);
			bool hasFormatSpecifiers = HasFormatSpecifiers(elements);
			ExpressionCollection resultCollection = new ExpressionCollection();
			// The format string comes first because building it also simplifies the elements in
			// place, and the argument loop below clones those simplified elements.
			Expression expression = GetFormatStringExpression(elements, isVerbatim, hasFormatSpecifiers);
			resultCollection.Add(expression);
			for (int i = 0; i < elements.Count; i++)
			{
				LanguageElement element = elements[i];
				if (element == null)
					continue;
				if (ElementAlreadyUses(elements, i, element) || ElementIsStringEmpty(element))
					continue;
				if (IsElementStringExpression(element))
					continue;
				Expression clone = element.Clone() as Expression;
				resultCollection.Add(clone);
			}
			return resultCollection;
		}

		/// <summary>
		/// Gets the invoke expression for String.Format.
		/// </summary>
		/// <param name="elements">The set of selected elements from BinaryExpression.</param>
		/// <param name="isAppendCall">if set to <c>true</c> is Append call.</param>
		/// <returns>Built MethodCallExpression or null if elements param is invalid.</returns>
		private MethodCallExpression GetMethodInvokeExpression(LanguageElementCollection elements, bool isAppendCall)
		{
			if (elements == null || elements.Count == 0)
				return null;
			ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
			MethodCallExpression stringFormat = null;
			if (isAppendCall)
				stringFormat = eb.BuildMethodCallExpression("AppendFormat");
			else
				stringFormat = eb.BuildMethodCallExpression(StringHelper.GetStringMethodCall("Format"));
			ExpressionCollection args = GetMethodCallArguments(elements);
			stringFormat.Arguments.AddRange(args);
			return stringFormat;
		}

		/// <summary>
		/// Gets the document range of selected elements.
		/// </summary>
		/// <param name="elements">The set of selected elements from BinaryExpression.</param>
		/// <returns>Source range of selected elements.</returns>
		private SourceRange GetSelectedElementsRange(LanguageElementCollection elements)
		{
			if (elements == null || elements.Count == 0)
				return SourceRange.Empty;
			int count = elements.Count;
			LanguageElement first = elements[0];
			LanguageElement last = elements[count - 1];
			if (first == null || last == null)
				return SourceRange.Empty;
			// The range runs from the first element's start to the last element's end, which
			// relies on the list being in source order.
			return new SourceRange(first.Range.Start, last.Range.End);
		}

		/// <summary>
		/// Generates the String.Format call as string.
		/// </summary>
		/// <param name="elements">The set of selected elements from BinaryExpression.</param>
		/// <param name="isAppendCall">if set to <c>true</c> [is append call].</param>
		/// <returns>String.Format call as string or empty string if elements parameter is invalid.</returns>
		private string GenerateStringFormatCall(LanguageElementCollection elements, bool isAppendCall)
		{
			if (elements == null || elements.Count == 0)
				return String.Empty;
			MethodCallExpression stringFormatMethodExp = GetMethodInvokeExpression(elements, isAppendCall);
			string result = CodeRush.Language.GenerateElement(stringFormatMethodExp);
			return result;
		}

		/// <summary>
		/// Replaces selected elements with string format call.
		/// </summary>
		/// <param name="binaryExpressionRange">The binary expression range.</param>
		/// <param name="stringFormatCall">The generated string format call.</param>
		private void ReplaceSelectedElementsWithCall(SourceRange binaryExpressionRange, string stringFormatCall)
		{
			if (binaryExpressionRange == SourceRange.Empty || stringFormatCall == string.Empty)
				return;
			//delete expression
			//insert text
			stringFormatCall = DevExpress.ZenmeRix.Constants.TextCommands.Caret + stringFormatCall;
			// The old text is deleted first, so the insert at the range start goes into the space
			// it leaves.
			TextDocument.DeleteText(binaryExpressionRange);
			CodeRush.TextExpansions.Insert(TextDocument, binaryExpressionRange.Start, stringFormatCall, false, true);
		}

		/// <summary>
		/// Gets the string format call.
		/// </summary>
		/// <param name="selectedNodes">The selected nodes.</param>
		/// <param name="element">The element.</param>
		/// <param name="context">The context.</param>
		/// <param name="selectedElementsRange">The selected elements range.</param>
		/// <returns>Generated string format call.</returns>
		private string GetStringFormatCall(LanguageElement[] selectedNodes, LanguageElement element, RefactoringContext context, out SourceRange selectedElementsRange)
		{
			selectedElementsRange = SourceRange.Empty;
			if (element == null || context == null)
				return String.Empty;
			LanguageElement active = GetActiveElement(selectedNodes, element);
			if (active == null)
				return String.Empty;
			BinaryOperatorExpression binaryExpression = GetTopBinaryExpression(active);
			if (binaryExpression == null)
				return String.Empty;
			ArrayList elements = new ArrayList();
			GetElementsFromBinaryExpression(elements, binaryExpression);
			if (elements == null || elements.Count == 0)
				return String.Empty;
			bool badSelection = false;
			LanguageElementCollection exactlySelectedElements = GetExactlySelectedElements(context.SelectionRange, elements, binaryExpression, ref badSelection);
			if (badSelection || (exactlySelectedElements == null) || (exactlySelectedElements.Count == 0))
				return String.Empty;
			SourceRange appendCallRange = SourceRange.Empty;
			selectedElementsRange = GetSelectedElementsRange(exactlySelectedElements);
			bool isAppendCall = IsStringBuilderAppend(binaryExpression, selectedElementsRange, out appendCallRange);
			if (isAppendCall)
			{
				selectedElementsRange = appendCallRange;
			}
			else if (selectedElementsRange == SourceRange.Empty)
			{
				selectedElementsRange = context.SelectionRange;
				isAppendCall = false;
			}
			return GenerateStringFormatCall(exactlySelectedElements, isAppendCall);
		}

		/// <summary>
		/// Determines whether specified expression is optimizable 'string builder' append call.
		/// </summary>
		/// <param name="expression">The expression.</param>
		/// <param name="selectedElementsRange">The selected elements range.</param>
		/// <param name="appendCallRange">The string builder append call range.</param>
		/// <returns>
		/// 	<c>true</c> if specified expression is 'string builder' append call; otherwise, <c>false</c>.
		/// </returns>
		private bool IsStringBuilderAppend(Expression expression, SourceRange selectedElementsRange, out SourceRange appendCallRange)
		{
			appendCallRange = SourceRange.Empty;
			if (expression == null)
				return false;
			LanguageElement call = null;
			MethodCall appendCall = expression.Parent as MethodCall;
			if (appendCall != null)
			{
				call = appendCall;
			}
			else
			{
				var methodCall = expression.Parent as MethodCallExpression;
				if (methodCall != null)
					call = methodCall; 
			}
			if (call == null)
				return false;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			if (resolver == null)
				return false;
			IElement method = resolver.GetDeclaration(call);
			if (method == null)
				return false;
			IHasParens callExpr = call as IHasParens;
			if (callExpr == null)
				return false;
			SourcePoint start = call.NameRange.Start;
			// The append-call range runs from the method name to the closing parenthesis, so when
			// the call is an append the whole call text is replaced, not just the argument.
			SourcePoint end = end = callExpr.ParensRange.End;
			appendCallRange = new SourceRange(start, end);
			// The range is filled in before this check, but the caller uses it only when this
			// method returns true.
			if (method.FullName != "System.Text.StringBuilder.Append")
			{
				return false;
			}
			//has apped call correct parameter
			if (callExpr.ParensRange.Start.OffsetPoint(0, 1) == selectedElementsRange.Start
				&& callExpr.ParensRange.End.OffsetPoint(0, -1) == selectedElementsRange.End)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Replaces to string format call.
		/// </summary>
		/// <param name="ea">The <see cref="DevExpress.Refactor.Core.ApplyRefactoringEventArgs"/> instance containing the event data.</param>
		/// <param name="context">The context.</param>
		private void ReplaceToStringFormatCall(ApplyRefactoringEventArgs ea, RefactoringContext context)
		{
			SourceRange selectedElementsRange;
			string stringFormatCall = GetStringFormatCall(ea.SelectedNodes, ea.Element, context, out selectedElementsRange);
			if (stringFormatCall == String.Empty)
				return;
			// Expansion characters in the generated code are escaped so that insertion does not
			// read them as commands.
			stringFormatCall = CodeRush.TextExpansions.EscapeExpansionCharacters(stringFormatCall);

			ReplaceSelectedElementsWithCall(selectedElementsRange, stringFormatCall);

			// Adds a reference to the System namespace.
			StringHelper.DeclareSystemNamespaceReference(true);
		}

		private void rpComposition_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Cached state from an earlier check is cleared, so the string-operand flag and the
			// cached document reflect only the current expression.
			InitializeFields();
			ea.Available = GetAvailability(ea, new RefactoringContext(ea));
		}

		private void rpComposition_SetUp(object sender, SetUpRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpComposition_TearDown(object sender, TearDownRefactoringEventArgs ea)
		{
			InitializeFields();
		}

		private void rpComposition_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ReplaceToStringFormatCall(ea, new RefactoringContext(ea));
		}


		private void rpComposition_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
            SourceRange range;
            SourceRange range1;
            // The strikethrough covers the selection, or the whole top expression when nothing is
            // selected; the preview text is placed at the start of the range that will actually be
            // replaced.
            if (ea.SelectionExists)
                range = ea.SelectionRange;
            else
            {
                LanguageElement active = GetActiveElement(ea.SelectedNodes, ea.Element);
                LanguageElement topBinaryExpression = GetTopBinaryExpression(active);

                if (topBinaryExpression == null)
                    return;
                range = topBinaryExpression.Range;
            }

            string stringFormatCall = GetStringFormatCall(ea.SelectedNodes, ea.Element, new RefactoringContext(ea), out range1);
			if (stringFormatCall == string.Empty)
				return;
			ea.AddCodePreview(range1.Top, stringFormatCall);
			ea.AddInsertSymbol(range.Top);
			ea.AddStrikethrough(range);
		}
	}
}
