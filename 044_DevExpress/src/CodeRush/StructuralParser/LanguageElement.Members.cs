using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>The interface the element is declared in: its nearest enclosing class, interface or struct when that is an interface, else null.</summary>
		public Interface GetParentInterface()
		{
			return GetParentClassInterfaceOrStruct() as Interface;
		}
		/// <summary>Whether the element is declared in an interface (a member there has no body of its own).</summary>
		public bool InsideInterface { get { return GetParentInterface() != null; } }

		/// <summary>The names of the namespaces, types and members that hold the element, outermost first, joined by dots (N.C.F for a local of F).</summary>
		public string ParentPath
		{
			get
			{
				List<string> names = new List<string>();
				for (LanguageElement parent = Parent; parent != null; parent = parent.Parent)
					if (parent is Namespace || parent is TypeDeclaration || parent is Member)
						names.Insert(0, parent.Name);
				return string.Join(".", names);
			}
		}
		/// <summary>The class the element stands in (the nearest enclosing class), or null.</summary>
		public Class GetDeclaringType()
		{
			return GetAncestor<Class>();
		}
		/// <summary>
		/// The text to delete when the element is cut out with what the flags ask for
		/// (GetFullBlockRange), widened to its whole lines as GetFullBlockCutRange() does, and over
		/// the blank lines before (LeadingBlankLines) or after it (TrailingBlankLines).
		/// </summary>
		public SourceRange GetFullBlockCutRange(BlockElements blocks)
		{
			SourceRange range = WidenToWholeLines(GetFullBlockRange(blocks));
			IDocument document = Document;
			if (document == null || range.IsEmpty)
				return range;
			SourcePoint start = range.Start;
			SourcePoint end = range.End;
			int lastLine = document.Range.End.Line;
			if ((blocks & BlockElements.LeadingBlankLines) != 0 && start.Offset == 1)
				while (start.Line > 1 && document.GetText(start.Line - 1).Trim().Length == 0)
					start = new SourcePoint(start.Line - 1, 1);
			if ((blocks & BlockElements.TrailingBlankLines) != 0 && end.Offset == 1)
				while (end.Line < lastLine && document.GetText(end.Line).Trim().Length == 0)
					end = new SourcePoint(end.Line + 1, 1);
			return new SourceRange(start, end);
		}

		/// <summary>The first element with this name among the children (detail nodes, then child nodes), and, when
		/// <paramref name="recursive"/>, in their subtrees, depth first.</summary>
		public LanguageElement FindChildByName(string name, bool recursive)
		{
			if (recursive)
				return FindChildByName(name);
			foreach (LanguageElement child in EnumerateChildren())
				if (child.Name == name)
					return child;
			return null;
		}

		/// <summary>
		/// The element before this one in document order (NextNode's reverse): the last descendant
		/// of the previous sibling, else the previous sibling, else the parent.
		/// </summary>
		public LanguageElement PreviousNode
		{
			get
			{
				LanguageElement previous = PreviousSibling;
				if (previous == null)
					return _Parent;
				while (previous.LastChild != null)
					previous = previous.LastChild;
				return previous;
			}
		}

		/// <summary>The ranges of the element's name (IElement.NameRanges): its NameRange.</summary>
		public ITextRangeCollection NameRanges { get { return ((IElement)this).NameRanges; } }

		/// <summary>The active view of the IDE document the element is in; null when its file isn't open in one (019's Show Color places its picker there, 162's metrics window selects there).</summary>
		public IDXCoreTextView View
		{
			get
			{
				IDocument document = Document;
				return document == null ? null : document.ActiveView;
			}
		}

		/// <summary>True when the element ends before the other one starts.</summary>
		public bool EndsBefore(LanguageElement element)
		{
			return element != null && EndsBefore(element.Range.Start);
		}
		/// <summary>The range of the element's (first) name: its name range.</summary>
		public SourceRange FirstNameRange
		{
			get { return NameRange; }
		}

		/// <summary>
		/// The index of an element kind's icon in the source model image strip (SharedImages.List), the
		/// same frame the lite model's element of that kind gives as its ImageIndex (a class 5, an
		/// interface 27, a method 29, ...); -1 for a kind with no icon.
		/// </summary>
		protected static int GetImageIndex(LanguageElementType elementType)
		{
			switch (elementType)
			{
				case LanguageElementType.Assignment:
				case LanguageElementType.AssignmentExpression:
					return 1;
				case LanguageElementType.Case:
				case LanguageElementType.CaseStatement:
					return 3;
				case LanguageElementType.Class:
				case LanguageElementType.ManagedClass:
				case LanguageElementType.ValueClass:
				case LanguageElementType.DynamicClassType:
				case LanguageElementType.ArrayTypeElement:
					return 5;
				case LanguageElementType.Block:
				case LanguageElementType.BlockStatement:
				case LanguageElementType.AspCodeEmbedding:
				case LanguageElementType.ExternDeclaration:
					return 7;
				case LanguageElementType.Delegate:
				case LanguageElementType.Do:
				case LanguageElementType.DoStatement:
					return 13;
				case LanguageElementType.Else:
				case LanguageElementType.ElseStatement:
					return 14;
				case LanguageElementType.EnumElement:
					return 15;
				case LanguageElementType.Enumeration:
					return 16;
				case LanguageElementType.Event:
					return 17;
				case LanguageElementType.ParenthesizedExpression:
				case LanguageElementType.SizeOfExpression:
				case LanguageElementType.ObjectInitializerExpression:
				case LanguageElementType.MemberInitializerExpression:
				case LanguageElementType.ShortInitializeExpression:
				case LanguageElementType.EmptyArgumentExpression:
				case LanguageElementType.QueryExpression:
				case LanguageElementType.FromExpression:
				case LanguageElementType.WhereExpression:
				case LanguageElementType.SelectExpression:
				case LanguageElementType.GroupByExpression:
				case LanguageElementType.IntoExpression:
				case LanguageElementType.InExpression:
				case LanguageElementType.EqualsExpression:
				case LanguageElementType.AggregateExpression:
					return 18;
				case LanguageElementType.Variable:
				case LanguageElementType.InitializedVariable:
				case LanguageElementType.ImplicitVariable:
				case LanguageElementType.VolatileVariable:
				case LanguageElementType.BitFieldVariable:
				case LanguageElementType.BitFieldVolatile:
				case LanguageElementType.Field:
					return 19;
				case LanguageElementType.Finally:
				case LanguageElementType.FinallyStatement:
					return 21;
				case LanguageElementType.Exit:
					return 22;
				case LanguageElementType.Catch:
				case LanguageElementType.CatchStatement:
					return 23;
				case LanguageElementType.If:
				case LanguageElementType.IfStatement:
				case LanguageElementType.ElseIf:
				case LanguageElementType.ElseIfStatement:
					return 25;
				case LanguageElementType.Interface:
				case LanguageElementType.InterfaceClass:
				case LanguageElementType.InterfaceStruct:
					return 27;
				case LanguageElementType.Method:
				case LanguageElementType.NestedMethod:
				case LanguageElementType.MethodCall:
				case LanguageElementType.MethodCallStatement:
				case LanguageElementType.AnonymousMethodExpression:
				case LanguageElementType.LambdaExpression:
				case LanguageElementType.Lock:
				case LanguageElementType.LockStatement:
					return 29;
				case LanguageElementType.Namespace:
					return 32;
				case LanguageElementType.Property:
					return 34;
				case LanguageElementType.Struct:
				case LanguageElementType.ManagedStruct:
				case LanguageElementType.ValueStruct:
					return 49;
				case LanguageElementType.Switch:
				case LanguageElementType.SwitchStatement:
				case LanguageElementType.CaseClausesList:
					return 50;
				case LanguageElementType.Try:
					return 52;
				case LanguageElementType.NamespaceReference:
				case LanguageElementType.ExternAlias:
					return 53;
				case LanguageElementType.While:
				case LanguageElementType.WhileStatement:
					return 55;
				case LanguageElementType.CaseClause:
				case LanguageElementType.CaseClauseStatement:
				case LanguageElementType.With:
				case LanguageElementType.AddHandler:
				case LanguageElementType.RemoveHandler:
				case LanguageElementType.RemoveHandlerStatement:
				case LanguageElementType.UsingDeclarationStatement:
				case LanguageElementType.ArrayInitializerExpression:
				case LanguageElementType.DefaultValueExpression:
				case LanguageElementType.MemberAccessExpression:
				case LanguageElementType.ReDimExpression:
				case LanguageElementType.CallStatement:
				case LanguageElementType.Constraint:
					return 58;
				case LanguageElementType.Const:
				case LanguageElementType.ConstVolatile:
				case LanguageElementType.BitFieldConst:
				case LanguageElementType.FieldConstElement:
					return 62;
				case LanguageElementType.Fixed:
				case LanguageElementType.FixedStatement:
					return 65;
				case LanguageElementType.Param:
				case LanguageElementType.Parameter:
				case LanguageElementType.ExtensionMethodParam:
				case LanguageElementType.OptionalParameter:
				case LanguageElementType.LambdaImplicitlyTypedParam:
					return 66;
				case LanguageElementType.Attribute:
				case LanguageElementType.AttributeSection:
				case LanguageElementType.HtmlAttribute:
				case LanguageElementType.XmlAttribute:
					return 71;
				case LanguageElementType.Throw:
				case LanguageElementType.AbortStatement:
					return 79;
				case LanguageElementType.Return:
				case LanguageElementType.ReturnStatement:
					return 81;
				case LanguageElementType.Break:
				case LanguageElementType.BreakStatement:
					return 83;
				case LanguageElementType.Goto:
					return 84;
				case LanguageElementType.Label:
					return 85;
				case LanguageElementType.FakeStatement:
					return 86;
				case LanguageElementType.Stop:
					return 88;
				case LanguageElementType.TypeCastExpression:
					return 89;
				case LanguageElementType.TypeOfExpression:
					return 90;
				case LanguageElementType.ObjectCreationExpression:
					return 91;
				case LanguageElementType.MethodCallExpression:
					return 93;
				case LanguageElementType.ElementReferenceExpression:
				case LanguageElementType.ElaboratedType:
					return 94;
				case LanguageElementType.MethodReferenceExpression:
					return 95;
				case LanguageElementType.PrimitiveExpression:
				case LanguageElementType.LiteralExpression:
					return 97;
				case LanguageElementType.TypeReferenceExpression:
				case LanguageElementType.ArgumentDirectionExpression:
					return 98;
				case LanguageElementType.ThisReferenceExpression:
					return 99;
				case LanguageElementType.UnaryOperatorExpression:
					return 100;
				case LanguageElementType.BinaryOperatorExpression:
				case LanguageElementType.TypeOfIsExpression:
				case LanguageElementType.IndexerExpression:
				case LanguageElementType.ConditionalExpression:
					return 101;
				case LanguageElementType.AddressOfExpression:
					return 102;
				case LanguageElementType.ArrayCreateExpression:
				case LanguageElementType.BaseReferenceExpression:
					return 103;
				case LanguageElementType.CheckedExpression:
					return 104;
				case LanguageElementType.ComplexExpression:
					return 105;
				case LanguageElementType.UncheckedExpression:
				case LanguageElementType.JoinExpression:
				case LanguageElementType.JoinIntoExpression:
				case LanguageElementType.LetExpression:
				case LanguageElementType.OrderByExpression:
				case LanguageElementType.OrderingExpression:
					return 106;
				case LanguageElementType.For:
				case LanguageElementType.ForStatement:
				case LanguageElementType.ForEach:
					return 107;
				case LanguageElementType.Continue:
				case LanguageElementType.ContinueStatement:
					return 108;
				case LanguageElementType.UsingStatement:
					return 109;
				case LanguageElementType.ConstructorInitializer:
					return 110;
				case LanguageElementType.TypeParameter:
				case LanguageElementType.GenericParameter:
					return 129;
				case LanguageElementType.XmlElement:
					return 134;
				case LanguageElementType.Project:
					return 135;
				case LanguageElementType.YieldBreak:
				case LanguageElementType.YieldBreakStatement:
					return 143;
				case LanguageElementType.YieldReturn:
				case LanguageElementType.YieldReturnStatement:
					return 144;
				case LanguageElementType.Module:
				case LanguageElementType.MarkupExtensionExpression:
					return 145;
				default:
					return -1;
			}
		}

		[System.NonSerialized]
		LanguageElementTokens _Tokens;

		/// <summary>
		/// The element's tokens with the formatting after each, as the parser read them; an empty list where the
		/// parser recorded none (an element the code builds, a language whose parser records none).
		/// </summary>
		public LanguageElementTokens Tokens
		{
			get
			{
				if (_Tokens == null)
					_Tokens = new LanguageElementTokens();
				return _Tokens;
			}
			set { _Tokens = value; }
		}

		/// <summary>True when the point lies between the start of the first child node and the end of the last
		/// (decompose parameters asks it of any statement; a statement with a body answers it the same way).</summary>
		public bool PointInNodes(SourcePoint point)
		{
			if (NodeCount == 0)
				return false;
			return FirstChild.Range.Start <= point && point <= LastChild.Range.End;
		}

		// Where an element lies against a point or another element, as 011's selections compare the
		// nodes at a selection's ends, and the last sibling before a point.
		/// <summary>True when the element starts before the point.</summary>
		public bool StartsBefore(int line, int offset)
		{
			return StartsBefore(new SourcePoint(line, offset));
		}
		/// <summary>True when the element ends after the point.</summary>
		public bool EndsAfter(SourcePoint point)
		{
			return Range.End > point;
		}
		/// <summary>True when the element ends after the point.</summary>
		public bool EndsAfter(int line, int offset)
		{
			return EndsAfter(new SourcePoint(line, offset));
		}
		/// <summary>True when the element ends after the other one ends.</summary>
		public bool EndsAfter(LanguageElement element)
		{
			return element != null && EndsAfter(element.Range.End);
		}
		/// <summary>True when both elements start at the same point.</summary>
		public bool SameStartPoint(LanguageElement element)
		{
			return element != null && Range.Start == element.Range.Start;
		}
		/// <summary>True when both elements end at the same point.</summary>
		public bool SameEndPoint(LanguageElement element)
		{
			return element != null && Range.End == element.Range.End;
		}
		/// <summary>True when the element has more ancestors than the other one.</summary>
		public bool IsDeeperThan(LanguageElement element)
		{
			return element != null && LevelsDeep > element.LevelsDeep;
		}
		/// <summary>The last of the element's siblings (itself among them) that ends at or before the point; null when none does.</summary>
		public LanguageElement GetSiblingBefore(int line, int offset)
		{
			SourcePoint point = new SourcePoint(line, offset);
			LanguageElement result = null;
			for (LanguageElement sibling = FirstSibling; sibling != null; sibling = sibling.NextSibling)
				if (sibling.Range.End <= point)
					result = sibling;
			return result;
		}

		/// <summary>
		/// The file the element lies in as its project holds it (the disk file, which knows whether
		/// it is a link and to which project and solution it belongs); the parsed file where the
		/// project holds none.
		/// </summary>
		public SourceFile GetSourceFile()
		{
			return SourceModelUtils.GetSourceFileProxy(this) ?? FileNode;
		}
		/// <summary>
		/// The type declared here as the project's source model holds it, with all its partial
		/// declarations (found by its full name from here); null for an element that declares no
		/// type or without a source model.
		/// </summary>
		public IElement GetFromLiteModel()
		{
			if (!(this is ITypeElement) || !ParserServices.HasSourceModelService)
				return null;
			return ParserServices.SourceModelService.FindType(FullName, this);
		}

		/// <summary>The innermost region (#region ... #endregion) of the file that holds the element, or null.</summary>
		public RegionDirective ParentRegion
		{
			get
			{
				SourceFile file = FileNode;
				if (file == null)
					return null;
				RegionDirective result = null;
				foreach (RegionDirective region in file.Regions)
					if (region.Range.Contains(Range) && (result == null || result.Range.Contains(region.Range)))
						result = region;
				return result;
			}
		}
		/// <summary>Whether the element stands among this one's nodes, at any depth below them (the counterpart of HasInDetails).</summary>
		public bool HasInNodes(LanguageElement element)
		{
			for (; element != null; element = element.Parent)
				if (element.Parent == this)
					return !element.IsDetailNode;
			return false;
		}

		/// <summary>
		/// The text to delete when the element alone is cut out (a statement, a guard clause): its
		/// range, widened to its whole lines, line break included, where only white space stands
		/// before it on its first line and after it on its last, so no blank line stays. Without
		/// the document's text it is the element's range.
		/// </summary>
		public SourceRange GetCutRange()
		{
			return WidenToWholeLines(Range);
		}
	}
}
