namespace TelraTro.CppParser
{
	/// <summary>
	/// The grammar's token sets (StartOf(n)): each is worked out from the productions that test
	/// it. A set that guards alternatives or a loop's body holds the tokens they can start with;
	/// one that recovers from an error (while (!StartOf(n)) { SynErr(...); Get(); }) holds what
	/// may come next there, and the end of the text (0).
	/// </summary>
	public abstract partial class CppParserBase
	{
		const int SetCount = 85;
		/// <summary>The grammar's token kinds: 0 to 231, and 232 for any other.</summary>
		const int TokenKindCount = 233;

		/// <summary>Identifier: a name, or one of C++/CLI's context keywords a name may be.</summary>
		static readonly int[] IdentifierKinds = { 6, 97, 145, 171, 172, 175, 180, 182, 183, 201 };
		/// <summary>Literal: numbers, characters, strings, true, false, nullptr.</summary>
		static readonly int[] LiteralKinds = { 2, 3, 4, 5, 69, 86, 145 };
		/// <summary>The built-in types' keywords (SimpleTypeSpecifier's second alternative).</summary>
		static readonly int[] SimpleTypeKinds = { 80, 81, 99, 113, 122, 123, 127, 131, 136, 137, 169, 212, 213 };
		/// <summary>CallingConventionSpecifier.</summary>
		static readonly int[] CallingConventionKinds = { 73, 88, 95, 104, 144, 186, 202, 203, 204, 205, 206, 207, 208, 209 };
		/// <summary>The case labels of Declaration's simple declaration: what a declaration at file level starts with.</summary>
		static readonly int[] DeclarationKinds = {
			6, 8, 55, 56, 57, 62, 72, 73, 80, 81, 88, 93, 95, 97, 98, 99, 103, 104, 106, 107, 108, 109, 110, 112, 113,
			122, 123, 124, 127, 131, 135, 136, 137, 142, 144, 145, 169, 170, 171, 172, 175, 176, 180, 182, 183, 186, 187,
			189, 192, 196, 197, 201, 202, 203, 204, 205, 206, 207, 208, 209, 212, 213, 217, 218, 219, 220, 221, 222 };
		/// <summary>Operator: the operators a function may be named after (operator +).</summary>
		static readonly int[] OperatorKinds = {
			7, 17, 18, 19, 20, 21, 22, 23, 24, 25, 26, 27, 29, 30, 31, 32, 33, 34, 35, 36, 37, 38, 39, 40, 41, 42, 43,
			44, 45, 46, 47, 48, 51, 52 };
		/// <summary>What may follow signed or unsigned written without a type (unsigned x): SimpleTypeSpecifier's empty alternative.</summary>
		static readonly int[] AfterSignKinds = {
			0, 7, 8, 9, 10, 12, 13, 15, 16, 19, 21, 22, 26, 27, 29, 40, 47, 76, 107, 135, 170, 173, 187, 188, 190 };

		/// <summary>Builds the sets (in an order that has each set ready before the sets made from it).</summary>
		protected bool[,] CreateSetArray()
		{
			bool[,] sets = new bool[SetCount, TokenKindCount];
			Add(sets, 0, 0);
			Add(sets, 8, IdentifierKinds);
			Add(sets, 12, LiteralKinds);
			Add(sets, 13, IdentifierKinds);
			Add(sets, 13, 24, 25, 61, 71, 89, 119, 170);
			Add(sets, 14, IdentifierKinds);
			Add(sets, 14, 24, 25, 61, 89);
			Add(sets, 17, IdentifierKinds);
			Add(sets, 17, 24, 25, 61, 71, 89, 119);
			// SimpleTypeSpecifier: a (qualified) type name, or a built-in type.
			Add(sets, 26, IdentifierKinds);
			Add(sets, 26, 71, 119, 170, 192);
			Add(sets, 27, SimpleTypeKinds);
			Union(sets, 22, 26, 27);
			Add(sets, 28, 80, 81, 99, 122, 131, 136, 169, 212, 213);
			Add(sets, 28, AfterSignKinds);
			Add(sets, 28, IdentifierKinds);
			Add(sets, 28, CallingConventionKinds);
			Add(sets, 29, 81, 122, 136, 137);
			// The expressions: PrimaryExpression, PostfixExpression, UnaryOperator, Expression.
			Add(sets, 21, 6, 12, 75, 193);
			Union(sets, 21, 12, 13);
			Add(sets, 38, 102, 106, 111, 115, 138, 140, 191, 199, 201);
			Union(sets, 38, 21, 22);
			Add(sets, 36, 17, 18, 19, 21, 22, 24, 25, 51, 52);
			Add(sets, 20, 12, 66, 121, 134, 170, 175);
			Union(sets, 20, 36, 38);
			Add(sets, 23, 8, 12, 14, 49, 50, 51, 52, 53);
			Add(sets, 24, IdentifierKinds);
			Add(sets, 24, 25, 71, 119, 170, 192);
			Add(sets, 35, 27, 31, 32, 33, 34, 35, 36, 37, 38, 41, 42);
			Add(sets, 42, 29, 30, 45, 46);
			Add(sets, 18, OperatorKinds);
			Add(sets, 15, 8, 12, 53, 66, 175);
			Union(sets, 15, 18);
			Union(sets, 37, 20);
			Add(sets, 37, 10);
			Union(sets, 39, 20);
			Add(sets, 39, 0, 13);
			Union(sets, 68, 20);
			Add(sets, 68, 7);
			// Declarations: specifiers, declarators, function bodies.
			Add(sets, 4, CallingConventionKinds);
			Add(sets, 6, 66, 171, 172, 180, 189);
			Union(sets, 5, 6);
			Add(sets, 5, 10, 16, 27, 90, 94);
			Add(sets, 34, 56, 72, 112, 142);
			Union(sets, 53, 34);
			Add(sets, 53, 62, 98, 108, 124, 176);
			Add(sets, 28, sets, 53);
			Add(sets, 58, 171, 172, 189, 197);
			Add(sets, 60, 57, 103, 110, 217, 218, 219, 220, 221, 222);
			Add(sets, 63, 55, 57, 93, 103, 106, 109, 110, 187, 217, 218, 219, 220);
			Union(sets, 59, 60);
			Add(sets, 59, 0, 55, 183, 196);
			Add(sets, 57, 8, 55, 93, 109, 183, 187, 196);
			Union(sets, 57, 58, 60, 63);
			Add(sets, 16, 8, 107, 135);
			Union(sets, 16, 53, 22, 57);
			Union(sets, 33, 34);
			Add(sets, 33, 65, 107, 135);
			Union(sets, 11, 20, 33, 16, 13);
			Union(sets, 80, 33, 16);
			Union(sets, 30, 33, 20);
			Union(sets, 50, 20, 16);
			Add(sets, 40, 187, 188, 190);
			Add(sets, 41, 19, 21, 22, 26, 76);
			Union(sets, 19, 40, 41);
			Add(sets, 19, 107, 135);
			Union(sets, 25, 19);
			Add(sets, 25, 8, 12);
			Union(sets, 55, 19, 53, 4, 13);
			Add(sets, 55, 12);
			Union(sets, 54, 16, 55);
			Add(sets, 54, 8, 15);
			Union(sets, 81, 55, 25);
			Add(sets, 66, 8, 12, 187, 188);
			Union(sets, 65, 66, 6);
			Add(sets, 65, 0, 7, 8, 9, 10, 11, 12, 13, 15, 16, 27, 29, 40, 90, 94, 173, 216);
			Union(sets, 67, 16);
			Add(sets, 67, 173);
			Union(sets, 69, 67);
			Add(sets, 69, 13);
			// A parameter list also recovers at a body, a statement's end or a block's end (a missing ")").
			Add(sets, 70, 0, 7, 10, 11, 13, 15, 173);
			// Declaration and the translation unit.
			Add(sets, 2, DeclarationKinds);
			Add(sets, 2, 15, 63, 65, 71, 116, 177, 184, 185);
			Union(sets, 1, 2);
			Add(sets, 1, 0);
			Add(sets, 3, DeclarationKinds);
			Add(sets, 3, 0, 15);
			Add(sets, 7, IdentifierKinds);
			Add(sets, 7, 0, 10, 27);
			Add(sets, 10, IdentifierKinds);
			Add(sets, 10, 24, 25, 61, 89, 106, 119, 170);
			Union(sets, 9, 10);
			Add(sets, 9, 0, 63);
			Union(sets, 31, 8);
			Add(sets, 31, 119);
			Add(sets, 32, IdentifierKinds);
			Add(sets, 32, 71, 192);
			Add(sets, 56, 0, 10);
			Union(sets, 56, 2);
			// Statements.
			Add(sets, 44, 83, 96, 114, 118);
			Add(sets, 45, 93, 101, 109, 182);
			Union(sets, 46, 54);
			Add(sets, 46, 63, 65, 116, 177);
			Union(sets, 48, 20);
			Add(sets, 48, 15);
			Union(sets, 47, 48);
			Add(sets, 47, 0, 82);
			Union(sets, 52, 48, 44, 45, 46, 8);
			Add(sets, 52, 10, 64, 67, 82, 84, 87, 90, 94, 100, 119, 132, 139, 143, 200, 210);
			Union(sets, 43, 52);
			Add(sets, 43, 0);
			Union(sets, 49, 52);
			Add(sets, 49, 0, 11);
			Union(sets, 51, 20);
			Add(sets, 51, 0, 15);
			// Class bodies: members, their declarators, accessors, bases.
			Union(sets, 72, 55, 4);
			Add(sets, 72, 16);
			Add(sets, 64, 8, 15, 65, 71, 97, 116, 124, 142, 178, 179, 181, 183, 184, 185, 194, 196, 198);
			Union(sets, 64, 4, 16, 72);
			Union(sets, 61, 45, 64);
			Add(sets, 62, IdentifierKinds);
			Add(sets, 62, 8);
			Union(sets, 71, 4, 16, 72);
			Add(sets, 71, 0, 15);
			Add(sets, 73, IdentifierKinds);
			Add(sets, 73, 71, 119, 170, 192);
			Union(sets, 74, 64);
			Add(sets, 74, 0, 10);
			Union(sets, 76, 4, 16, 72);
			Add(sets, 76, 8, 15, 124, 142);
			Union(sets, 75, 45, 76);
			Union(sets, 77, 5);
			Add(sets, 77, 7, 15);
			Add(sets, 78, IdentifierKinds);
			Add(sets, 78, 16);
			Union(sets, 79, 45);
			Add(sets, 79, 124);
			// Attributes: the targets ([assembly: ...]), and the names (keywords may be names).
			Add(sets, 83, 55, 57, 97, 103, 181, 183, 225, 226, 227, 228, 229, 230, 231);
			Union(sets, 84, 13);
			for (int kind = 54; kind <= 145; kind++)
				Add(sets, 84, kind);
			Add(sets, 84, 164, 169, 171, 172, 174, 175, 176);
			for (int kind = 178; kind <= 211; kind++)
				Add(sets, 84, kind);
			Union(sets, 82, 83, 84);
			Add(sets, 82, 0);
			return sets;
		}
		void Add(bool[,] sets, int set, params int[] kinds)
		{
			foreach (int kind in kinds)
				sets[set, kind] = true;
		}
		/// <summary>Adds the kinds of another set.</summary>
		void Add(bool[,] sets, int set, bool[,] from, int source)
		{
			for (int kind = 0; kind < TokenKindCount; kind++)
				if (from[source, kind])
					sets[set, kind] = true;
		}
		/// <summary>The set gets the kinds of each source set.</summary>
		void Union(bool[,] sets, int set, params int[] sources)
		{
			foreach (int source in sources)
				Add(sets, set, sets, source);
		}
	}
}
