using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro.CppParser
{
	/// <summary>
	/// The decisions the grammar can't make from the next token alone (C++ is not LL(1)): each
	/// looks at the tokens ahead (la is the first, the scanner is asked for the rest) and tells
	/// which alternative they start.
	/// </summary>
	public abstract partial class CppParserBase
	{
		const int MaxLookAhead = 512;
		readonly List<Token> _Ahead = new List<Token>();

		#region Looking ahead
		void StartLookAhead()
		{
			ResetPeek();
			_Ahead.Clear();
			_Ahead.Add(la);
		}
		/// <summary>The token i places after la (la itself for 0); the end of the text, or a directive, repeats.</summary>
		Token At(int i)
		{
			while (_Ahead.Count <= i)
			{
				Token last = _Ahead[_Ahead.Count - 1];
				_Ahead.Add(last.Type == 0 || IsPreprocessorDirective(last) || _Ahead.Count > MaxLookAhead ? last : Peek());
			}
			return _Ahead[i];
		}
		int Kind(int i)
		{
			return i < 0 ? 0 : At(i).Type;
		}
		/// <summary>
		/// The position after the template argument list that starts at i ('&lt;'), or -1 where
		/// the '&lt;' is a less-than: no balanced list closes before a ';', a brace, a '&amp;&amp;',
		/// '||' or a parenthesis it didn't open.
		/// </summary>
		int SkipTemplateArguments(int i)
		{
			int depth = 0, parens = 0;
			for (; i < MaxLookAhead; i++)
			{
				switch (Kind(i))
				{
					case 0:
					case 10:
					case 11:
					case 15:
					case 47:
					case 48:
						return -1;
					case 8:
					case 12:
						parens++;
						break;
					case 9:
					case 13:
						if (--parens < 0)
							return -1;
						break;
					case 30:
						if (parens == 0)
							depth++;
						break;
					case 29:
						if (parens == 0 && --depth == 0)
							return i + 1;
						break;
					case 40:
						if (parens == 0 && (depth -= 2) <= 0)
							return i + 1;
						break;
				}
			}
			return -1;
		}
		/// <summary>The position after the parentheses or brackets that open at i.</summary>
		int SkipBalanced(int i)
		{
			int depth = 0;
			for (; i < MaxLookAhead; i++)
			{
				int kind = Kind(i);
				if (kind == 0)
					return -1;
				if (kind == 12 || kind == 8)
					depth++;
				else if ((kind == 13 || kind == 9) && --depth == 0)
					return i + 1;
			}
			return -1;
		}
		/// <summary>
		/// The position after the (qualified, template) name at i (::A&lt;int&gt;::B, ~C), or -1
		/// where no name starts.
		/// </summary>
		int SkipQualifiedName(int i)
		{
			if (Kind(i) == 170)
				i++;
			for (;;)
			{
				if (Kind(i) == 71)
					i++;
				if (Kind(i) == 25)
					i++;
				if (!IsIdentifier(Kind(i)))
					return -1;
				i++;
				if (Kind(i) == 30)
				{
					int next = SkipTemplateArguments(i);
					if (next > 0)
						i = next;
				}
				if (Kind(i) != 170 || Kind(i + 1) == 19)
					return i;
				i++;
			}
		}
		int SkipPointerMarks(int i)
		{
			while (IsPointerMark(Kind(i)) || Kind(i) == 107 || Kind(i) == 135)
				i++;
			return i;
		}
		#endregion

		#region Kinds
		/// <summary>'*', '&amp;', C++/CLI's '^' and '%', and '&amp;&amp;'.</summary>
		static bool IsPointerMark(int kind)
		{
			return kind == 19 || kind == 22 || kind == 26 || kind == 21 || kind == 47;
		}
		static bool IsLiteral(int kind)
		{
			return kind >= 2 && kind <= 5 || kind == 69 || kind == 86;
		}
		/// <summary>The built-in types' keywords (int, unsigned ...).</summary>
		static bool IsSimpleTypeKeyword(int kind)
		{
			switch (kind)
			{
				case 80:
				case 81:
				case 99:
				case 113:
				case 122:
				case 123:
				case 127:
				case 131:
				case 136:
				case 137:
				case 169:
				case 212:
				case 213:
					return true;
			}
			return false;
		}
		/// <summary>
		/// Keywords that start a declaration and nothing else: types, class keys, cv and storage
		/// classes, function specifiers and calling conventions.
		/// </summary>
		static bool IsDeclarationKeyword(int kind)
		{
			if (IsSimpleTypeKeyword(kind))
				return true;
			switch (kind)
			{
				case 55:
				case 56:
				case 57:
				case 62:
				case 63:
				case 65:
				case 71:
				case 72:
				case 73:
				case 88:
				case 95:
				case 98:
				case 103:
				case 104:
				case 106:
				case 107:
				case 108:
				case 110:
				case 112:
				case 116:
				case 117:
				case 124:
				case 126:
				case 135:
				case 142:
				case 144:
				case 176:
				case 184:
				case 186:
				case 187:
				case 188:
				case 211:
					return true;
			}
			return kind >= 202 && kind <= 209 || kind >= 217 && kind <= 222;
		}
		/// <summary>Tokens that start an expression and no declaration (literals, operators, this, new ...).</summary>
		static bool IsExpressionStart(int kind)
		{
			if (IsLiteral(kind))
				return true;
			switch (kind)
			{
				case 12:
				case 17:
				case 18:
				case 19:
				case 21:
				case 22:
				case 24:
				case 25:
				case 51:
				case 52:
				case 58:
				case 66:
				case 68:
				case 74:
				case 75:
				case 82:
				case 102:
				case 111:
				case 115:
				case 121:
				case 134:
				case 138:
				case 140:
				case 175:
				case 191:
				case 192:
				case 193:
				case 199:
				case 201:
					return true;
			}
			return false;
		}
		/// <summary>True inside a function's body (not at file, namespace or class level).</summary>
		bool InsideCode()
		{
			return !(Context == null || Context is SourceFile || Context is Namespace || Context is TypeDeclaration
				|| Context is ExternDeclaration || Context is TemplateModifier);
		}
		#endregion

		#region Decisions
		/// <summary>A name followed by '::' (a class or namespace that qualifies what follows).</summary>
		protected bool IsNestedNameSpecifier()
		{
			StartLookAhead();
			int i = Kind(0) == 71 ? 1 : 0;
			if (!IsIdentifier(Kind(i)) && Kind(i) != 119)
				return false;
			i++;
			if (Kind(i) == 30)
			{
				i = SkipTemplateArguments(i);
				if (i < 0)
					return false;
			}
			return Kind(i) == 170;
		}
		/// <summary>A name with a template argument list after it (List&lt;int&gt;), rather than a name and a less-than.</summary>
		protected bool IsTemplateId()
		{
			StartLookAhead();
			if (!IsIdentifier(Kind(0)) || Kind(1) != 30)
				return false;
			int after = SkipTemplateArguments(1);
			return after > 0 && !IsLiteral(Kind(after));
		}
		/// <summary>A name with no qualifier before it (a, ~A, operator +).</summary>
		protected bool IsUnqualifiedId()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (IsIdentifier(kind))
			{
				int i = 1;
				if (Kind(1) == 30)
				{
					int after = SkipTemplateArguments(1);
					if (after > 0)
						i = after;
				}
				return Kind(i) != 170;
			}
			return kind == 24 || kind == 25 || kind == 61 || kind == 89;
		}
		/// <summary>
		/// A statement that is an expression rather than a declaration: it starts with what only
		/// an expression starts with, or its leading name is followed by what makes it an
		/// expression (a call, an assignment, an operator), not by a declared name (Foo x, Foo* p).
		/// </summary>
		protected bool IsExpressionStatement()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (kind == 15 || IsExpressionStart(kind))
				return true;
			if (!IsIdentifier(kind) && kind != 170)
				return false;
			int end = SkipQualifiedName(0);
			if (end < 0)
				return kind == 170;
			int next = Kind(end);
			if (end == 1 && next == 16)
				return false;
			if (IsIdentifier(next) || IsDeclarationKeyword(next))
				return false;
			if (IsPointerMark(next))
			{
				int name = SkipPointerMarks(end);
				if (IsIdentifier(Kind(name)))
				{
					int after = Kind(name + 1);
					return !(after == 15 || after == 27 || after == 7 || after == 8);
				}
			}
			return true;
		}
		/// <summary>A declarator that declares a function (its parameter list read), not a function pointer.</summary>
		protected bool IsFunctionDeclaration(TelraTro.VariableParametrs.CppDeclarator declarator)
		{
			return declarator != null && declarator.IsFunction && !declarator.IsFunctionPointer;
		}
		/// <summary>
		/// A function declared without its body: after its modifiers (abstract, sealed, override,
		/// new) and "= 0" or "= I::f", no body ('{', a constructor's ':' or a try block) follows.
		/// </summary>
		protected bool IsMethodPrototype()
		{
			StartLookAhead();
			int i = 0;
			for (;;)
			{
				int kind = Kind(i);
				if (kind == 66 || IsAbstractOrSealed(kind) || kind == 180)
					i++;
				else if (kind == 27)
				{
					i++;
					while (Kind(i) != 0 && Kind(i) != 15 && Kind(i) != 10 && Kind(i) != 11)
						i++;
				}
				else
					return !(kind == 10 || kind == 16 || kind == 90 || kind == 94);
			}
		}
		/// <summary>A label (name:), or a case or default label.</summary>
		protected bool IsLabel()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (kind == 87 || kind == 119)
				return true;
			return IsIdentifier(kind) && Kind(1) == 16;
		}
		/// <summary>
		/// A parenthesised type before an operand ((int)x, (Foo*)p), rather than a parenthesised
		/// expression.
		/// </summary>
		protected bool IsCastExpression()
		{
			StartLookAhead();
			if (Kind(0) != 12)
				return false;
			int kind = Kind(1);
			if (IsSimpleTypeKeyword(kind) || kind == 107 || kind == 135 || kind == 57 || kind == 103 || kind == 110 || kind == 55)
				return true;
			if (!IsIdentifier(kind) && kind != 170)
				return false;
			int end = SkipQualifiedName(1);
			if (end < 0)
				return false;
			int close = SkipPointerMarks(end);
			if (Kind(close) != 13)
				return false;
			if (close != end)
				return true;
			int next = Kind(close + 1);
			if (next == 12)
				return IsDeclaredType(At(end - 1).Value);
			return IsIdentifier(next) || IsLiteral(next) || next == 24 || next == 25 || next == 75 || next == 66
				|| next == 134 || next == 175 || next == 111 || next == 115 || next == 138 || next == 140;
		}
		/// <summary>One of the named casts (static_cast&lt;T&gt;(x), safe_cast, __try_cast ...).</summary>
		protected bool IsSpecialCastExpression()
		{
			switch (la.Type)
			{
				case 111:
				case 115:
				case 138:
				case 140:
				case 199:
				case 201:
					return true;
			}
			return false;
		}
		protected bool IsGcNewExpression()
		{
			return la.Type == 175;
		}
		/// <summary>new's placement arguments (new (buffer) T), rather than a parenthesised type (new (T)).</summary>
		protected bool IsNewPlacement()
		{
			StartLookAhead();
			if (Kind(0) != 12)
				return false;
			int after = SkipBalanced(0);
			if (after < 0)
				return false;
			int next = Kind(after);
			return IsIdentifier(next) || IsSimpleTypeKeyword(next) || next == 170 || next == 107;
		}
		/// <summary>A type in sizeof's parentheses (sizeof(int), sizeof(Foo*)), rather than an expression.</summary>
		protected bool IsTypeId()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (IsSimpleTypeKeyword(kind) || IsDeclarationKeyword(kind))
				return true;
			if (!IsIdentifier(kind) && kind != 170)
				return false;
			int end = SkipQualifiedName(0);
			if (end < 0)
				return false;
			int close = SkipPointerMarks(end);
			if (Kind(close) != 13)
				return false;
			return close != end || IsDeclaredType(At(end - 1).Value);
		}
		protected bool IsPtrOperator()
		{
			return StartOf(19);
		}
		/// <summary>
		/// A declarator with no type before it: a constructor (A(, A::A(), a destructor or
		/// finalizer (~A(, !A(, A::~A() or a conversion operator (operator int()).
		/// </summary>
		protected bool IsConstructorOrDestructor()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (kind == 89)
				return true;
			if ((kind == 24 || kind == 25) && IsIdentifier(Kind(1)) && Kind(2) == 12)
				return true;
			if (!IsIdentifier(kind) && kind != 170)
				return false;
			int i = kind == 170 ? 1 : 0;
			string previous = null, last = null;
			bool tilde = false;
			for (;;)
			{
				if (Kind(i) == 24 || Kind(i) == 25)
				{
					tilde = true;
					i++;
				}
				if (Kind(i) == 89)
					return previous != null || last != null;
				if (!IsIdentifier(Kind(i)))
					return false;
				previous = last;
				last = At(i).Value;
				i++;
				if (Kind(i) == 30)
				{
					i = SkipTemplateArguments(i);
					if (i < 0)
						return false;
				}
				if (Kind(i) != 170 || tilde)
					break;
				i++;
			}
			if (Kind(i) != 12)
				return false;
			if (tilde || previous != null && previous == last)
				return true;
			TypeDeclaration type = Context as TypeDeclaration;
			return previous == null && type != null && type.Name == last;
		}
		/// <summary>
		/// Arguments of a constructor after a declared name (Foo x(1, 2)), rather than the
		/// parameters of a function: an expression inside tells; a lone name is a type outside a
		/// function's body and an argument inside one, unless it names a declared type.
		/// </summary>
		protected bool IsConstructorCall()
		{
			StartLookAhead();
			if (Kind(0) != 12)
				return false;
			int kind = Kind(1);
			if (kind == 13 || kind == 8 || kind == 173 || IsDeclarationKeyword(kind))
				return false;
			if (!IsIdentifier(kind) && kind != 170)
				return true;
			int end = SkipQualifiedName(1);
			if (end < 0)
				return true;
			int next = Kind(end);
			if (IsIdentifier(next) || IsDeclarationKeyword(next))
				return false;
			if (IsPointerMark(next) || next == 7 || next == 13)
				return InsideCode() && !IsDeclaredType(At(end - 1).Value);
			return true;
		}
		/// <summary>A bit field (int x : 3, int : 3).</summary>
		protected bool IsBitField()
		{
			StartLookAhead();
			return Kind(0) == 16 || IsIdentifier(Kind(0)) && Kind(1) == 16;
		}
		/// <summary>A template argument that is an expression (5, N + 1), rather than a type.</summary>
		protected bool IsAssignmentExpression()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (IsLiteral(kind) || kind == 12 || kind == 17 || kind == 18 || kind == 24 || kind == 25 || kind == 75 || kind == 134)
				return true;
			if (!IsIdentifier(kind) && kind != 170)
				return false;
			int end = SkipQualifiedName(0);
			switch (Kind(end))
			{
				case 12:
				case 14:
				case 17:
				case 18:
				case 20:
				case 28:
				case 39:
				case 43:
				case 44:
				case 45:
				case 46:
				case 48:
				case 53:
					return true;
			}
			return false;
		}
		/// <summary>
		/// A class key or enum that only names a type (struct A* p; class B;) rather than defining
		/// one: no body or base list follows the name.
		/// </summary>
		protected bool IsElaborated()
		{
			StartLookAhead();
			int i = 0;
			if (Kind(i) == 187)
				i++;
			if (Kind(i) == 93 || Kind(i) == 109)
				i++;
			while (IsAbstractOrSealed(Kind(i)))
				i++;
			int key = Kind(i);
			if (key == 106)
				return true;
			if (key != 55 && key != 57 && key != 103 && key != 110 && (key < 217 || key > 222))
				return false;
			i++;
			if (key == 55 && (Kind(i) == 103 || Kind(i) == 57))
				i++;
			while (Kind(i) == 128 || Kind(i) == 130 || Kind(i) == 141)
				i++;
			if (Kind(i) == 117 || Kind(i) == 211)
				i = Kind(i + 1) == 12 ? SkipBalanced(i + 1) : i + 1;
			if (i < 0 || Kind(i) == 10 || Kind(i) == 16)
				return false;
			int end = SkipQualifiedName(i);
			if (end < 0)
				return false;
			while (IsAbstractOrSealed(Kind(end)))
				end++;
			return Kind(end) != 10 && Kind(end) != 16;
		}
		static bool IsAbstractOrSealed(int kind)
		{
			return kind == 171 || kind == 172 || kind == 189 || kind == 197;
		}
		/// <summary>An if's condition that is an expression, rather than a declaration (if (T x = f())).</summary>
		protected bool IsIfConditionExpression()
		{
			StartLookAhead();
			int kind = Kind(0);
			if (IsDeclarationKeyword(kind))
				return false;
			if (!IsIdentifier(kind) && kind != 170)
				return true;
			int end = SkipQualifiedName(0);
			if (end < 0)
				return true;
			int name = SkipPointerMarks(end);
			return !(IsIdentifier(Kind(name)) && Kind(name + 1) == 27);
		}
		/// <summary>
		/// A member that is a field, method or access declaration, rather than a property, event,
		/// delegate, using, generic, template or extern declaration.
		/// </summary>
		protected bool IsFirstAlternativeOfMemberDeclaration()
		{
			switch (la.Type)
			{
				case 65:
				case 71:
				case 97:
				case 116:
				case 181:
				case 183:
				case 184:
				case 185:
				case 196:
					return false;
			}
			return true;
		}
		/// <summary>A constraint that a type argument be a ref or value class or struct.</summary>
		protected bool IsStandAloneClassModifier()
		{
			return la.Type >= 217 && la.Type <= 220;
		}
		protected bool ContextIsTypeDeclarationOrSourceFile()
		{
			return Context is TypeDeclaration || Context is SourceFile;
		}
		/// <summary>
		/// Whether a type stands before the declarator (not "const x = 1;" or "static y;", where
		/// the name is the declarator's and the type is int). The storage class written so far
		/// is kept for the element the declaration makes.
		/// </summary>
		protected bool HasType(TelraTro.VariableParametrs.CppDeclarator declarator)
		{
			bool hasType;
			int kind = la.Type;
			if (IsIdentifier(kind) || kind == 170)
			{
				StartLookAhead();
				int end = SkipQualifiedName(0);
				int next = end < 0 ? 0 : Kind(end);
				hasType = !(next == 0 || next == 7 || next == 8 || next == 9 || next == 13 || next == 15 || next == 16 || next == 27)
					&& (next != 12 || IsDeclaredType(la.Value) || tToken.Type == 175 || tToken.Type == 66);
			}
			else
				hasType = StartOf(22) || StartOf(57);
			declarator.HasType = hasType;
			KeepStorageClass(declarator);
			return hasType;
		}
		void KeepStorageClass(TelraTro.VariableParametrs.CppDeclarator declarator)
		{
			Token[] tokens = { declarator.StaticToken, declarator.AutoToken, declarator.RegisterToken, declarator.MutableToken };
			SourceRange range = SourceRange.Empty;
			string text = string.Empty;
			foreach (Token token in tokens)
			{
				if (token == null)
					continue;
				range = SourceRange.Union(range, token.Range);
				text = (text + " " + token.Value).Trim();
			}
			if (text.Length == 0)
				return;
			StorageClassRange = range;
			StorageClassSpecifierString = text;
		}
		#endregion
	}
}
