using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace DevExpress.CodeAnalysis.CSharp.Simplification {
	/// <summary>
	/// Minimizes a condition of &amp;&amp;, || and ! (Quine-McCluskey): its truth table over its
	/// operands (at most five distinct ones) gives the prime implicants, a cover of them gives a sum
	/// of products, and that is taken when it names fewer operands than the condition does.
	/// Operands are compared by their text, so each is taken to have no side effects.
	/// </summary>
	public class MacClaskiSimplifier {
		const int MaxArgCount = 5;
		public ExpressionSyntax Simplify(ExpressionSyntax expression) {
			var atoms = new List<ExpressionSyntax>();
			if (!CollectAtoms(expression, atoms, out int occurrences) || atoms.Count == 0 || atoms.Count > MaxArgCount || occurrences < 2)
				return expression;
			int count = atoms.Count;
			var minterms = new List<int>();
			for (int row = 0; row < 1 << count; row++)
				if (Evaluate(expression, atoms, row))
					minterms.Add(row);
			if (minterms.Count == 0)
				return SyntaxFactory.LiteralExpression(SyntaxKind.FalseLiteralExpression);
			if (minterms.Count == 1 << count)
				return SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression);
			List<Implicant> cover = Cover(PrimeImplicants(minterms, count), minterms);
			int literalCount = cover.Sum(i => i.LiteralCount(count));
			if (literalCount >= occurrences)
				return expression;
			return Build(cover, atoms).WithTriviaFrom(expression);
		}
		static bool IsLogical(ExpressionSyntax expression) {
			return expression.IsKind(SyntaxKind.LogicalAndExpression) || expression.IsKind(SyntaxKind.LogicalOrExpression) || expression.IsKind(SyntaxKind.LogicalNotExpression)
				|| expression.IsKind(SyntaxKind.ParenthesizedExpression);
		}
		static bool CollectAtoms(ExpressionSyntax expression, List<ExpressionSyntax> atoms, out int occurrences) {
			occurrences = 0;
			var stack = new Stack<ExpressionSyntax>();
			stack.Push(expression);
			while (stack.Count > 0) {
				ExpressionSyntax current = stack.Pop();
				if (current is BinaryExpressionSyntax binary && IsLogical(current)) {
					stack.Push(binary.Right);
					stack.Push(binary.Left);
				} else if (current is PrefixUnaryExpressionSyntax unary && current.IsKind(SyntaxKind.LogicalNotExpression))
					stack.Push(unary.Operand);
				else if (current is ParenthesizedExpressionSyntax parenthesized)
					stack.Push(parenthesized.Expression);
				else {
					occurrences++;
					if (!atoms.Any(a => SyntaxFactory.AreEquivalent(a, current)))
						atoms.Add(current);
				}
			}
			return true;
		}
		static bool Evaluate(ExpressionSyntax expression, List<ExpressionSyntax> atoms, int row) {
			switch (expression) {
				case ParenthesizedExpressionSyntax parenthesized:
					return Evaluate(parenthesized.Expression, atoms, row);
				case PrefixUnaryExpressionSyntax unary when expression.IsKind(SyntaxKind.LogicalNotExpression):
					return !Evaluate(unary.Operand, atoms, row);
				case BinaryExpressionSyntax binary when expression.IsKind(SyntaxKind.LogicalAndExpression):
					return Evaluate(binary.Left, atoms, row) && Evaluate(binary.Right, atoms, row);
				case BinaryExpressionSyntax binary when expression.IsKind(SyntaxKind.LogicalOrExpression):
					return Evaluate(binary.Left, atoms, row) || Evaluate(binary.Right, atoms, row);
			}
			int index = atoms.FindIndex(a => SyntaxFactory.AreEquivalent(a, expression));
			return (row & (1 << index)) != 0;
		}
		/// <summary>A product term: the bits of Value where Mask is set are fixed, the others free.</summary>
		struct Implicant {
			public int Value, Mask;
			public bool Covers(int row) => (row & Mask) == Value;
			public int LiteralCount(int count) {
				int result = 0;
				for (int i = 0; i < count; i++)
					if ((Mask & (1 << i)) != 0)
						result++;
				return result;
			}
		}
		static List<Implicant> PrimeImplicants(List<int> minterms, int count) {
			int full = (1 << count) - 1;
			var current = new HashSet<Implicant>(minterms.Select(m => new Implicant { Value = m, Mask = full }));
			var primes = new List<Implicant>();
			while (current.Count > 0) {
				var next = new HashSet<Implicant>();
				var combined = new HashSet<Implicant>();
				foreach (Implicant a in current)
					foreach (Implicant b in current) {
						if (a.Mask != b.Mask)
							continue;
						int difference = a.Value ^ b.Value;
						if (difference == 0 || (difference & (difference - 1)) != 0)
							continue;
						next.Add(new Implicant { Value = a.Value & ~difference, Mask = a.Mask & ~difference });
						combined.Add(a);
						combined.Add(b);
					}
				primes.AddRange(current.Where(i => !combined.Contains(i)));
				current = next;
			}
			return primes;
		}
		/// <summary>The essential implicants, then the ones that cover the most rows still uncovered.</summary>
		static List<Implicant> Cover(List<Implicant> primes, List<int> minterms) {
			var result = new List<Implicant>();
			var uncovered = new HashSet<int>(minterms);
			foreach (int minterm in minterms) {
				var covering = primes.Where(p => p.Covers(minterm)).ToList();
				if (covering.Count == 1 && !result.Contains(covering[0])) {
					result.Add(covering[0]);
					uncovered.RemoveWhere(covering[0].Covers);
				}
			}
			while (uncovered.Count > 0) {
				Implicant best = primes.OrderByDescending(p => uncovered.Count(p.Covers)).ThenBy(p => p.LiteralCount(32)).First();
				result.Add(best);
				uncovered.RemoveWhere(best.Covers);
			}
			return result;
		}
		static ExpressionSyntax Build(List<Implicant> cover, List<ExpressionSyntax> atoms) {
			ExpressionSyntax sum = null;
			foreach (Implicant implicant in cover) {
				ExpressionSyntax product = null;
				for (int i = 0; i < atoms.Count; i++) {
					if ((implicant.Mask & (1 << i)) == 0)
						continue;
					ExpressionSyntax atom = atoms[i].WithoutTrivia();
					ExpressionSyntax literal = (implicant.Value & (1 << i)) != 0 ? atom : atom.Invert(false);
					product = product == null ? literal : SyntaxFactoryUtil.LogicalAndExpression(product, literal);
				}
				product = product ?? SyntaxFactory.LiteralExpression(SyntaxKind.TrueLiteralExpression);
				sum = sum == null ? product : SyntaxFactoryUtil.LogicalOrExpression(sum, product);
			}
			return sum;
		}
	}
}
