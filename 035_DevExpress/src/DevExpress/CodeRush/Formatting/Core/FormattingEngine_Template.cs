/*
 * Turns Roslyn syntax nodes into token streams, which are ordered lists of token, trivia,
 * handled-trivia and nested-stream items, and works out indent levels for long-line formatting.
 * FormatterVisitor folds a node's children and tokens into items, reverses the result into a
 * TokenStream, and rewrites its trivia with UpdateTrivia. Nodes listed in updateChildrenSet whose
 * stream is multiline then get a second UpdateChildren pass. IndentLevelVisitor walks the tree
 * from the top, giving each child node an indent through the getIndent and setIndent functions
 * before it recurses. TokenStream answers the queries made on a built stream: its first and last
 * token, its text, and whether it passes a margin.
 */
using App.Formatting2;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using Microsoft.FSharp.Collections;
using Microsoft.FSharp.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.Formatting.Core {
	public partial class TokenStream {
		/// <summary>
		/// Items are kept in source order, while lastToken is a separate field that GetLastToken
		/// and IsLong read instead of scanning the list.
		/// </summary>
		internal FSharpList<TokenStreamItem> items;
		internal bool handled;
		internal SyntaxToken lastToken;
		internal bool isMultiline;

		public FSharpList<TriviaData> GetAllTriviaData() {
			// Each item maps to its own list of TriviaData, and Concat flattens these in item
			// order into one list.
			FSharpList<FSharpList<TriviaData>> triviaData = ListModule.Map<TokenStreamItem, FSharpList<TriviaData>>(new LongLineFormatting.TriviaDataCollector(), items);
			return ListModule.Concat<TriviaData>(triviaData);
		}

		public SyntaxToken GetFirstToken()// returns SyntaxUtils.defaultToken for empty list
		{
			// TryPick stops at the first item the selector turns into a token, so any earlier
			// items that give nothing are passed over.
			return Operators.DefaultArg<SyntaxToken>(ListModule.TryPick<TokenStreamItem, SyntaxToken>(new LongLineFormatting.FirstTokenSelector(), items), SyntaxUtils.defaultToken);
		}
		public SyntaxToken GetLastToken() {
			return lastToken;
		}

		public bool IsMultiLine() {
			return isMultiline;
		}
		public bool IsHandled {
			get {
				return handled;
			}
		}


		public string ToFullString() {
			// The fold starts from an empty string and visits items left to right, so the text
			// follows the order of the list.
			return ListModule.Fold<TokenStreamItem, string>(new LongLineFormatting.FullStringAccumulator(this), "", items);
		}

		public bool IsLong(FormattingContext context,int margin) {
			var stream = this;
			// The result is true only when the last token's end column is strictly greater than
			// the margin: a token at column 96 with length 5 ends at 101, which is long for margin
			// 100 but not for margin 101.
			return margin < stream.getTokenEndColumn(new LongLineFormatting.TokenColumnGetter(context), lastToken);
		}

		public FSharpList<TokenStreamItem> UpdateTrivia(FormattingContext context,SyntaxNode parentNode, TokenStream parentStream) {
			// Both update methods return a new item list and leave this stream's items as they
			// are, so the caller must wrap the result in a new TokenStream.
			return ListModule.Map<TokenStreamItem, TokenStreamItem>(new LongLineFormatting.TriviaItemLongMapper(context, parentNode, parentStream), items);
		}
		public FSharpList<TokenStreamItem> UpdateChildren(FormattingContext context,SyntaxNode parentNode,TokenStream parentStream) {
			return ListModule.Map<TokenStreamItem, TokenStreamItem>(new LongLineFormatting.ItemLongMapper(context, parentNode, parentStream), items);
		}
		/// <summary>
		/// A token item uses SyntaxToken.ToString, which leaves out trivia; trivia items look up
		/// their TriviaInfo by index in their source stream; a nested stream gives its own full
		/// string.
		/// </summary>
		internal string toFullString(TokenStreamItem item){String ret;
		if(item.IsTokenItem){ret = ((TokenStreamItem.TokenItem)item).item.ToString();}
		else if(item.IsTriviaItem){TriviaData triviaData = ((TokenStreamItem.TriviaItem)item).item;
		ret = triviaData.tokenStream.GetTriviaInfo(triviaData.triviaInfoIdx).ToFullString();}
		else if(item.IsHandledTriviaItem){TriviaData handledTriviaData = ((TokenStreamItem.HandledTriviaItem)item).item;
		ret = handledTriviaData.tokenStream.GetTriviaInfo(handledTriviaData.triviaInfoIdx).ToFullString();}
		else{TokenStreamItem.StreamItem streamItem = (TokenStreamItem.StreamItem)item; ret = streamItem.item.ToFullString();};
		return ret;
		}

		internal int getTokenEndColumn(FSharpFunc
			<SyntaxToken,int> getTokenColumn, SyntaxToken token) {
			// The span excludes trivia, so a token at column 10 with span length 4 ends at column
			// 14.
			return getTokenColumn.Invoke(token) + token.Span.Length;
		}

		internal int getLongestColumn(FSharpFunc
			<SyntaxToken,int> map, TokenStreamItem item) {
			TokenStream stream = this;
			SyntaxToken token;
			// Each kind of item is measured by one token: the token itself, token1 for either
			// trivia kind, or the nested stream's lastToken.
			if(item.IsTokenItem){token = ((TokenStreamItem.TokenItem)item).item;}
			else if(item.IsTriviaItem){token = ((TokenStreamItem.TriviaItem)item).item.token1;}
			else if(item.IsHandledTriviaItem){token = ((TokenStreamItem.HandledTriviaItem)item).item.token1;}
			else{token = ((TokenStreamItem.StreamItem)item).item.lastToken;};
			return stream.getTokenEndColumn(map, token);
		}
	}
	public class RecursiveVisitor : CSharpSyntaxVisitor
	{
		public override void DefaultVisit(SyntaxNode node) {
			// Only child nodes reach the action, so tokens and trivia are never visited here.
			SeqModule.Iterate<SyntaxNode>(new LongLineFormatting.RecursiveVisitAction(this), node.ChildNodes());
		}
	}
	public class IndentLevelVisitor : RecursiveVisitor {
		internal FormattingContext context;
		internal FSharpFunc<SyntaxNode,int> getIndent;
		internal FSharpFunc<int,FSharpFunc<SyntaxNode,Unit>> setIndent;
		/// <summary>
		/// Children of type T keep the parent's indent, and all other children get the parent's
		/// indent plus the delta; with an indent of 2 and a delta of 1, a nested binary child gets
		/// 2 and its operand identifiers get 3.
		/// </summary>
		public void SetChildrenPartition<T>(SyntaxNode node) where T : SyntaxNode {
			IndentLevelVisitor visitor = this;
			int indent = this.getIndent.Invoke(node);
			int indentDelta = visitor.getIndentDelta(node);
			Tuple<FSharpList<SyntaxNode>, FSharpList<SyntaxNode>> partition = ListModule.Partition<SyntaxNode>(new LongLineFormatting.NodeTypeTest<T>(), SeqModule.ToList<SyntaxNode>(node.ChildNodes()));
			FSharpList<SyntaxNode> matching = partition.Item1;
			FSharpList<SyntaxNode> others = partition.Item2;
			// setIndent is curried, so Invoke(indent) gives a function that is then applied to
			// each node.
			ListModule.Iterate<SyntaxNode>(setIndent.Invoke(indent), matching);
			ListModule.Iterate<SyntaxNode>(setIndent.Invoke(indent + indentDelta), others);
		}



		public override void VisitBinaryExpression(BinaryExpressionSyntax node) {
			IndentLevelVisitor visitor = this;
			visitor.SetChildrenPartition<BinaryExpressionSyntax>(node);
			// The base call ends in the overridden DefaultVisit, which also runs
			// setChildrenIndentSame on this node before recursing into its children.
			base.VisitBinaryExpression(node);
		}

		public override void VisitAssignmentExpression(AssignmentExpressionSyntax node) {
			IndentLevelVisitor visitor = this;
			visitor.SetChildrenPartition<AssignmentExpressionSyntax>(node);
			base.VisitAssignmentExpression(node);
		}

		public override void VisitInvocationExpression(InvocationExpressionSyntax node) {
			IndentLevelVisitor visitor = this;
			MemberAccessExpressionSyntax memberAccess = node.Expression as MemberAccessExpressionSyntax;
			// When the call target is not a member access, as in Foo(x), Bind yields nothing and
			// the delta falls back to 0.
			int indentDelta = Operators.DefaultArg<int>(Utils.nullable.Bind<MemberAccessExpressionSyntax, int>(memberAccess, new LongLineFormatting.MemberAccessIndentSelector(this)), 0);
			if (indentDelta > 0) {
				int indent = this.getIndent.Invoke(node);
				SyntaxNode fixedIndent = node.Expression;
				// With a positive delta, the called expression stays at the parent's indent and
				// only the argument list moves in by the delta.
				this.setIndent.Invoke(indent).Invoke(fixedIndent);
				SyntaxNode incIndent = node.ArgumentList;
				this.setIndent.Invoke(indent + indentDelta).Invoke(incIndent);
			}
			else {
				visitor.setChildrenIndentSame(node);
			}
			base.VisitInvocationExpression(node);
		}

		public override void VisitConditionalExpression(ConditionalExpressionSyntax node) {
			IndentLevelVisitor visitor = this;
			visitor.setChildrenIndentPlusOneIfWrap(node);
			base.VisitConditionalExpression(node);
		}

		public override void VisitArgumentList(ArgumentListSyntax node) {
			IndentLevelVisitor visitor = this;
			visitor.setChildrenIndentPlusOneIfWrap(node);
			base.VisitArgumentList(node);
		}

		public override void DefaultVisit(SyntaxNode node) {
			IndentLevelVisitor visitor = this;
			visitor.setChildrenIndentSame(node);
			base.DefaultVisit(node);
		}
		internal int getIndentDelta(SyntaxNode node) {
			// Enumerable.Max throws InvalidOperationException when the node has no direct child
			// tokens.
			return node.ChildTokens().Max(new Func<SyntaxToken, int>(new LongLineFormatting.TokenIndentGetter(this).Invoke));
		}

		internal void setChildrenIndent(SyntaxNode node,int delta) {
			SeqModule.Iterate<SyntaxNode>(new LongLineFormatting.ChildIndentAdjuster(this, node, delta), node.ChildNodes());
		}

		internal void setChildrenIndentPlusOneIfWrap(SyntaxNode node) {
			IndentLevelVisitor visitor = this;
			// Whether anything is added depends only on what getIndentDelta returns, because this
			// method makes no check of its own.
			visitor.setChildrenIndent(node, visitor.getIndentDelta(node));
		}

		internal void setChildrenIndentSame(SyntaxNode node) {
			IndentLevelVisitor visitor = this;
			visitor.setChildrenIndent(node, 0);
		}
	}
	public partial class FormatterVisitor : CSharpSyntaxVisitor<TokenStream> {
		internal FormattingContext context;
		/// <summary>
		/// Holds the nodes whose multiline streams get the UpdateChildren pass in
		/// HandleChildNodesAndTokens.
		/// </summary>
		internal HashSet<SyntaxNode> updateChildrenSet;

		public TokenStream LeaveExistingFormatting(SyntaxNode node) {
			ISyntaxTokenStream stream = context.syntaxTokenStream;
			SyntaxToken firstToken = node.GetFirstToken();
			ITokenInfo firstInfo = stream.GetTokenInfo(firstToken);
			SyntaxToken lastToken = node.GetLastToken();
			ITokenInfo lastInfo = stream.GetTokenInfo(lastToken);
			// The range runs inclusively from the first token's index to one before the last
			// token's index; for indices 5 to 8 it folds over 5, 6 and 7. A node of a single token
			// gives an empty range.
			FSharpList<TokenStreamItem> nodeAndTriviaItems = ListModule.Fold<int, FSharpList<TokenStreamItem>>(
				new LongLineFormatting.TokenTriviaAccumulator(this, stream),
				FSharpList<TokenStreamItem>.Empty,
				SeqModule.ToList<int>(Operators.CreateSequence<int>(Operators.OperatorIntrinsics.RangeInt32(firstInfo.Index, 1, lastInfo.Index - 1))));
			// The fold builds the list back to front, so consing the last token and then reversing
			// puts that token at the end.
			FSharpList<TokenStreamItem> fullList = ListModule.Reverse<TokenStreamItem>(FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTokenItem(lastToken), nodeAndTriviaItems));
			return new TokenStream(context,fullList,true);
		}

		public TokenStream HandleChildNodesAndTokens(CSharpSyntaxNode node) {
			ChildSyntaxList iChildren = node.ChildNodesAndTokens();
			// Folding with prepends leaves the children in reverse order, which the Reverse below
			// puts right.
			FSharpList<TokenStreamItem> initialTokenStream = SeqModule.Fold<SyntaxNodeOrToken, FSharpList<TokenStreamItem>>(
				new LongLineFormatting.NodeOrTokenStreamFolder(this),
				FSharpList<TokenStreamItem>.Empty,
				iChildren);
			TokenStream tokenStream = new TokenStream(context, ListModule.Reverse<TokenStreamItem>(initialTokenStream));
			FSharpList<TokenStreamItem> postTriviaStream = tokenStream.UpdateTrivia(context,node, tokenStream);
			TokenStream postTriviaTokenStream = new TokenStream(context,postTriviaStream);
			// The second pass runs only when both conditions hold; single-line streams return
			// after the trivia update alone.
			if (this.updateChildrenSet.Contains(node) && postTriviaTokenStream.isMultiline) {
				FSharpList<TokenStreamItem> postNodeStream = postTriviaTokenStream.UpdateChildren(context,node,postTriviaTokenStream);
				return new TokenStream(context,postNodeStream);
			}
			return postTriviaTokenStream;
		}

    	public override TokenStream VisitCompilationUnit(CompilationUnitSyntax node) {
			FormatterVisitor formatter = this;
			TokenStream fullStream = formatter.HandleChildNodesAndTokens(node);
			SyntaxToken first = fullStream.GetFirstToken();
			SyntaxToken last = fullStream.lastToken;
			// The stream is wrapped by the first token's leading trivia and the last token's
			// trailing trivia, with defaultToken on the open side of each, so the result has three
			// items: leading trivia, the whole stream, and trailing trivia.
			TriviaData leadingData = new TriviaData(context.syntaxTokenStream, SyntaxUtils.defaultToken, first,false,false,SeqModule.ToList<SyntaxTrivia>(first.LeadingTrivia));
			TriviaData trailingData = new TriviaData(context.syntaxTokenStream,last,SyntaxUtils.defaultToken,false,false,SeqModule.ToList<SyntaxTrivia>(last.TrailingTrivia));
			return new TokenStream(
				context,
				FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTriviaItem(leadingData),FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewStreamItem(fullStream),FSharpList<TokenStreamItem>.Cons(TokenStreamItem.NewTriviaItem(trailingData),FSharpList<TokenStreamItem>.Empty))));
		}

	}
}
