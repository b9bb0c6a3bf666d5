/*
 * Supplies ordering, hashing and equality for seventeen cases of the Core TokenKind union, namely
 * those whose case classes name parameter lists, argument lists and array, collection and object
 * initializers. It also holds a few shared static values built once in the static constructor.
 * Each comparison method switches on the first token's Tag and casts to the matching case class to
 * read its two-field integral item. The two-token methods cast the second token to that same
 * class, so both tokens must already share the tag. Ordering is lexicographic on the item, hashing
 * mixes the tag with both fields, and any other tag takes a default: 0, the tag itself, or true.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;

using DevExpress.CodeRush.Formatting.Core;

using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;
using Microsoft.FSharp.Core;
using static Microsoft.FSharp.Core.LanguagePrimitives;

namespace App.Formatting2 {
	/// <summary>
	/// A static holder that cannot be instantiated; its static fields are shared by every caller
	/// for the life of the app domain, and the readonly ones are fixed once the static constructor
	/// has run.
	/// </summary>
	static class TokenKindHelpers {

		/// <summary>
		/// Runs once, before the first access to any static member, so every readonly field below
		/// is set by the time a caller reads it. If any of these constructions throws, the type
		/// cannot be initialized and every later access throws TypeInitializationException.
		/// </summary>
		static TokenKindHelpers() {
			// A single UserTrivia made by NewWhitespace with the argument 1; every reader of the
			// field gets this same object.
			WhitespaceTrivia = UserTrivia.NewWhitespace( 1 );
			// A shared (false, null) pair; System.Tuple exposes only read-only items, so one
			// caller cannot change what another sees through this instance.
			NoNodeResult = Tuple.Create( false, (SyntaxNode) null );
			// Holds an instance of a DomainHelpers type through its
			// FSharpFunc<SyntaxNode,SyntaxNode> base, so callers can run it with Invoke or pass it
			// wherever an F# function from node to node is expected.
			LeadingNodeTransform = new DomainHelpers.CastToObjectInitializer();
			// Built the same way as LeadingNodeTransform, but from a different DomainHelpers type
			// and as its own instance.
			TrailingNodeTransform = new DomainHelpers.CastToArrayInitializer();
			// The third transform, again stored under the FSharpFunc base type and created only
			// once per app domain.
			WrappedNodeTransform = new DomainHelpers.CastToCollectionInitializer();
		}
		
		/// <summary>
		/// DebuggerBrowsable with Never hides the field from debugger variable windows; it changes
		/// neither runtime behaviour nor access from code.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly static UserTrivia WhitespaceTrivia;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly static Tuple<bool,SyntaxNode> NoNodeResult;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly static FSharpFunc<SyntaxNode,SyntaxNode> LeadingNodeTransform;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly static FSharpFunc<SyntaxNode,SyntaxNode> TrailingNodeTransform;
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal readonly static FSharpFunc<SyntaxNode,SyntaxNode> WrappedNodeTransform;
		/// <summary>
		/// The one mutable static here: it is not readonly, its field initializer sets it to 0
		/// before the static constructor body runs, and any code in the assembly may change it;
		/// this class adds no synchronization around it.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		internal static int Counter = 0;
		/// <summary>
		/// Returns -1, 0 or 1 by ordering two tokens of the same case on their item, first field
		/// first and the second field only on a tie. For example, (3, 7) against (3, 9) gives -1
		/// and (5, 0) against (2, 100) gives 1. For any listed tag, it returns 0 exactly when
		/// AreTokensEqual returns true for the same pair.
		/// </summary>
		internal static int CompareTokenPositions( TokenKind _this, TokenKind obj, Unit unitVar ) {
			// Each case assigns only its own pair of these locals and leaves the rest unassigned,
			// which C# accepts because no local is read outside the case that assigns it.
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectRight;
			// Only _this.Tag picks the branch; obj's tag is never tested, so the method assumes
			// both tokens were built from the same case.
			switch (_this.Tag) {
				// Tag 4 is the OpenParenOfParameterList case. The steps here set the pattern that
				// every later case repeats with only the case class changed.
				case 4:
					// The cast of obj is where a mismatch surfaces: an obj of another case throws
					// InvalidCastException, and a null obj passes the cast but then throws
					// NullReferenceException when its item is read.
					openParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) _this;
					openParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) obj;
					// Locals declared with var in one switch section share the whole switch
					// block's scope, which is why the later cases reassign leftItem, rightFirst
					// and the rest instead of declaring them again.
					var leftItem = openParenParamLeft.item;
					var rightItem = openParenParamRight.item;
					var leftFirst = leftItem.Item1;
					var leftSecond = leftItem.Item2;
					var rightFirst = rightItem.Item1;
					var rightSecond = rightItem.Item2;
					// Comparing with < and > instead of subtracting keeps the result within -1..1
					// and avoids overflow: with int fields, int.MinValue - 1 would wrap to a large
					// positive value and invert the order. For example, (2, 9) against (5, 0)
					// yields -1 here before the second fields are considered.
					var firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					// Only an exact tie on the first field reaches the second-field test. For
					// example, (3, 7) against (3, 9) gives 0 here, and then 7 < 9 returns -1.
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						// This branch is reached only when leftSecond >= rightSecond: (3, 9)
						// against (3, 7) returns 1, and (3, 7) against (3, 7) returns 0.
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 5, CloseParenOfParameterList: (0, 4) against (0, 4) passes both tests and
				// reaches the last line, returning 0.
				case 5:
					closeParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) _this;
					closeParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) obj;
					leftItem = closeParenParamLeft.item;
					rightItem = closeParenParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 6, CommaOfParameterList: (10, 1) against (9, 50) returns 1 from the
				// first-field test, and the right token's larger second field is never compared.
				case 6:
					commaParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) _this;
					commaParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) obj;
					leftItem = commaParamLeft.item;
					rightItem = commaParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tags 7 through 34 have no section in this switch and reach the default. Tag 35,
				// OpenBracketOfParameterList, resumes the same two-field rule.
				case 35:
					openBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) _this;
					openBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) obj;
					leftItem = openBracketParamLeft.item;
					rightItem = openBracketParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 36, CloseBracketOfParameterList. Negative fields order as signed integers
				// do, so (-2, 0) against (-1, 0) returns -1.
				case 36:
					closeBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) _this;
					closeBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) obj;
					leftItem = closeBracketParamLeft.item;
					rightItem = closeBracketParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 37, OpenParenOfArgumentList, is the first of the argument-list cases 37 to
				// 39; its casts and comparisons match tag 4 exactly.
				case 37:
					openParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) _this;
					openParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) obj;
					leftItem = openParenArgLeft.item;
					rightItem = openParenArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 38, CloseParenOfArgumentList. Swapping the arguments negates the result: if
				// a against b gives -1, then b against a gives 1, as a comparer must.
				case 38:
					closeParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) _this;
					closeParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) obj;
					leftItem = closeParenArgLeft.item;
					rightItem = closeParenArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 39, CommaOfArgumentList. The order is plain lexicographic order on two
				// integers and is therefore transitive, for example (1, 5) < (2, 0) < (2, 3).
				case 39:
					commaArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) _this;
					commaArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) obj;
					leftItem = commaArgLeft.item;
					rightItem = commaArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tags 40 to 42 are the array-initializer cases, and tag 40 is
				// OpenBraceOfArrayInitializer.
				case 40:
					openBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) _this;
					openBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) obj;
					leftItem = openBraceArrayLeft.item;
					rightItem = openBraceArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 41, CloseBraceOfArrayInitializer. If obj is an OpenBraceOfArrayInitializer,
				// the cast below still throws InvalidCastException even though the two cases sit
				// side by side.
				case 41:
					closeBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) _this;
					closeBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) obj;
					leftItem = closeBraceArrayLeft.item;
					rightItem = closeBraceArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 42, CommaOfArrayInitializer. With int fields, (int.MaxValue, 0) against
				// (int.MinValue, 0) still returns 1, where a subtraction would have wrapped to a
				// negative value.
				case 42:
					commaArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) _this;
					commaArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) obj;
					leftItem = commaArrayLeft.item;
					rightItem = commaArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tags 43 to 45 are the collection-initializer cases, and tag 43 is
				// OpenBraceOfCollectionInitializer.
				case 43:
					openBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) _this;
					openBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) obj;
					leftItem = openBraceCollectionLeft.item;
					rightItem = openBraceCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 44, CloseBraceOfCollectionInitializer: (7, 7) against (7, 6) ties on the
				// first field, passes the less-than test and returns 1 from the last line.
				case 44:
					closeBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) _this;
					closeBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) obj;
					leftItem = closeBraceCollectionLeft.item;
					rightItem = closeBraceCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 45, CommaOfCollectionInitializer. Every section returns from inside its
				// if/else, so control never falls out of a section, which C# requires.
				case 45:
					commaCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) _this;
					commaCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) obj;
					leftItem = commaCollectionLeft.item;
					rightItem = commaCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tags 46 to 48 are the object-initializer cases, and tag 46 is
				// OpenBraceOfObjectInitializer.
				case 46:
					openBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) _this;
					openBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) obj;
					leftItem = openBraceObjectLeft.item;
					rightItem = openBraceObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 47, CloseBraceOfObjectInitializer: (0, -1) against (0, 0) ties on the first
				// field and returns -1 from the second-field test.
				case 47:
					closeBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) _this;
					closeBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) obj;
					leftItem = closeBraceObjectLeft.item;
					rightItem = closeBraceObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 48, CommaOfObjectInitializer, is the last tag with an item comparison; any
				// higher tag goes to the default.
				case 48:
					commaObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) _this;
					commaObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) obj;
					leftItem = commaObjectLeft.item;
					rightItem = commaObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Any unlisted tag yields 0 without casting obj, so two such tokens rank as equal
				// whatever obj's tag. A null obj also raises no exception on this path.
				default:
					return 0;
				}
		}
		/// <summary>
		/// Follows CompareTokenPositions case for case and returns the same value for every pair,
		/// with objTemp in the place of obj. The two methods are separate copies, so a change to
		/// the ordering rule in one is not seen by the other.
		/// </summary>
		internal static int CompareTokenSpans( TokenKind _this, TokenKind objTemp, Unit unitVar ) {
			// As in CompareTokenPositions, each case assigns only its own pair of these case-typed
			// locals.
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectRight;
			// The branch depends on _this.Tag alone; objTemp is assumed to carry the same tag and
			// is never checked.
			switch (_this.Tag) {
				// Tag 4, OpenParenOfParameterList: both tokens are cast and their items are
				// ordered exactly as in CompareTokenPositions.
				case 4:
					openParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) _this;
					// A differently tagged objTemp throws InvalidCastException here, before any
					// field is read.
					openParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) objTemp;
					var leftItem = openParenParamLeft.item;
					var rightItem = openParenParamRight.item;
					var leftFirst = leftItem.Item1;
					var leftSecond = leftItem.Item2;
					var rightFirst = rightItem.Item1;
					var rightSecond = rightItem.Item2;
					// The result carries only a sign: (100, 0) against (1, 0) returns 1, not 99,
					// so callers can rely only on the values -1, 0 and 1.
					var firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					// A non-zero result from the first fields is final; the second fields only
					// break ties.
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 5, CloseParenOfParameterList: (4, 4) against (4, 5) returns -1 from the
				// second-field test.
				case 5:
					closeParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) _this;
					closeParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) objTemp;
					leftItem = closeParenParamLeft.item;
					rightItem = closeParenParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 6, CommaOfParameterList: (0, 0) against (0, 0) returns 0, which a sort
				// treats as a tie.
				case 6:
					commaParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) _this;
					commaParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) objTemp;
					leftItem = commaParamLeft.item;
					rightItem = commaParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 35, OpenBracketOfParameterList. As in the other methods, tags 7 to 34 fall
				// to the default.
				case 35:
					openBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) _this;
					openBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) objTemp;
					leftItem = openBracketParamLeft.item;
					rightItem = openBracketParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 36, CloseBracketOfParameterList: (-1, 9) against (0, -9) returns -1, because
				// the first fields already decide the result.
				case 36:
					closeBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) _this;
					closeBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) objTemp;
					leftItem = closeBracketParamLeft.item;
					rightItem = closeBracketParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 37, OpenParenOfArgumentList: (12, 3) against (12, 3) returns 0 even when the
				// two tokens are distinct objects, because only field values are compared.
				case 37:
					openParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) _this;
					openParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) objTemp;
					leftItem = openParenArgLeft.item;
					rightItem = openParenArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 38, CloseParenOfArgumentList: (6, 2) against (5, 8) returns 1.
				case 38:
					closeParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) _this;
					closeParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) objTemp;
					leftItem = closeParenArgLeft.item;
					rightItem = closeParenArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 39, CommaOfArgumentList: (2, 1) against (2, 2) returns -1.
				case 39:
					commaArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) _this;
					commaArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) objTemp;
					leftItem = commaArgLeft.item;
					rightItem = commaArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 40, OpenBraceOfArrayInitializer: (1, 1) against (1, 0) returns 1 from the
				// last line.
				case 40:
					openBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) _this;
					openBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) objTemp;
					leftItem = openBraceArrayLeft.item;
					rightItem = openBraceArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 41, CloseBraceOfArrayInitializer: (3, 0) against (4, 0) returns -1 at the
				// first-field test.
				case 41:
					closeBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) _this;
					closeBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) objTemp;
					leftItem = closeBraceArrayLeft.item;
					rightItem = closeBraceArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 42, CommaOfArrayInitializer: the result is the same as CompareTokenPositions
				// gives for the pair, for example 0 for (8, 8) against (8, 8).
				case 42:
					commaArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) _this;
					commaArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) objTemp;
					leftItem = commaArrayLeft.item;
					rightItem = commaArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 43, OpenBraceOfCollectionInitializer: (5, 10) against (5, 2) returns 1.
				case 43:
					openBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) _this;
					openBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) objTemp;
					leftItem = openBraceCollectionLeft.item;
					rightItem = openBraceCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 44, CloseBraceOfCollectionInitializer: (0, 0) against (1, -100) returns -1.
				case 44:
					closeBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) _this;
					closeBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) objTemp;
					leftItem = closeBraceCollectionLeft.item;
					rightItem = closeBraceCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 45, CommaOfCollectionInitializer: (9, 9) against (9, 10) returns -1.
				case 45:
					commaCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) _this;
					commaCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) objTemp;
					leftItem = commaCollectionLeft.item;
					rightItem = commaCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 46, OpenBraceOfObjectInitializer: (2, 2) against (2, 2) returns 0.
				case 46:
					openBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) _this;
					openBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) objTemp;
					leftItem = openBraceObjectLeft.item;
					rightItem = openBraceObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 47, CloseBraceOfObjectInitializer: (20, 0) against (19, 99) returns 1.
				case 47:
					closeBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) _this;
					closeBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) objTemp;
					leftItem = closeBraceObjectLeft.item;
					rightItem = closeBraceObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Tag 48, CommaOfObjectInitializer, is the last case with a comparison; tags above
				// 48 reach the default.
				case 48:
					commaObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) _this;
					commaObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) objTemp;
					leftItem = commaObjectLeft.item;
					rightItem = commaObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					firstComparison = (leftFirst < rightFirst ? -1 : (leftFirst > rightFirst ? 1 : 0));
					if (firstComparison != 0)
					{
						return firstComparison;
					} else if (leftSecond < rightSecond) {
						return -1;
					} else {
						return leftSecond > rightSecond ? 1 : 0;
					}
				// Unlisted tags return 0 without touching objTemp, so a null or differently tagged
				// objTemp passes here without an exception.
				default:
					return 0;
				}
		}
		/// <summary>
		/// Hashes one token. For the seventeen listed tags, it seeds with the tag number and mixes
		/// in both item fields; any other tag returns the tag itself. Tokens with the same tag that
		/// AreTokensEqual accepts get the same hash, because the result depends only on the tag and
		/// the two fields. The reverse does not hold.
		/// </summary>
		internal static int GetTokenHash( TokenKind _this, Unit unitVar ) {
			// The initial 0 is never read: each listed case overwrites hash with its tag before
			// mixing, and the default returns the tag field directly.
			int hash = 0;
			switch (_this.Tag) {
				case 4:
					// Seeding with the case number makes the same item hash differently under
					// different tags: (1, 2) gives -1640531235 under tag 4 but -1640531171 under
					// tag 5.
					hash = 4;
					var openParenParam = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) _this;
					var item = openParenParam.item;
					var first = item.Item1;
					// (first << 5) + first equals first * 33; it is XORed with the second field,
					// then added to (hash << 6) + (hash >> 2) and the constant. For tag 4 and item
					// (1, 2): 33 ^ 2 = 35, 256 + 1 = 257, and 35 + 257 = 292, so the hash is
					// -1640531527 + 292 = -1640531235. Large fields overflow, and in C#'s default
					// unchecked context the sums wrap instead of throwing.
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 5: (5 << 6) + (5 >> 2) = 320 + 1 = 321, so item (1, 2) hashes to -1640531527
				// + 35 + 321 = -1640531171.
				case 5:
					hash = 5;
					var closeParenParam = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) _this;
					item = closeParenParam.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 6: the seed term is 384 + 1 = 385, and item (0, 0) adds 0 ^ 0 = 0, giving
				// -1640531142.
				case 6:
					hash = 6;
					var commaParam = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) _this;
					item = commaParam.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 35: the seed term is 2240 + 8 = 2248. For item (2, 1), 66 ^ 1 = 67, so the
				// hash is -1640531527 + 2315 = -1640529212.
				case 35:
					hash = 35;
					var openBracketParam = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) _this;
					item = openBracketParam.item;
					first = item.Item1;
					// Distinct items can collide: (0, 33) and (1, 0) both give 33 from the XOR, so
					// under one tag they hash alike and only an equality check tells them apart.
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 36: the seed term (36 << 6) + (36 >> 2) = 2304 + 9 = 2313 is the same for
				// every tag-36 token.
				case 36:
					hash = 36;
					var closeBracketParam = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) _this;
					item = closeBracketParam.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 37: the seed term is 2368 + 9 = 2377, so item (0, 0) hashes to -1640529150.
				case 37:
					hash = 37;
					var openParenArg = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) _this;
					item = openParenArg.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 38: the seed term is 2432 + 9 = 2441. Item (0, 1) adds 0 ^ 1 = 1, giving
				// -1640531527 + 2442 = -1640529085.
				case 38:
					hash = 38;
					var closeParenArg = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) _this;
					item = closeParenArg.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 39: the seed term is 2496 + 9 = 2505.
				case 39:
					hash = 39;
					var commaArg = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) _this;
					item = commaArg.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 40: the seed term is 2560 + 10 = 2570, so item (0, 0) hashes to -1640528957.
				case 40:
					hash = 40;
					var openBraceArray = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) _this;
					item = openBraceArray.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 41: the seed term is 2624 + 10 = 2634.
				case 41:
					hash = 41;
					var closeBraceArray = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) _this;
					item = closeBraceArray.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 42: the seed term is 2688 + 10 = 2698.
				case 42:
					hash = 42;
					var commaArray = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) _this;
					item = commaArray.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 43: the seed term is 2752 + 10 = 2762. Item (3, 3) gives 99 ^ 3 = 96, so the
				// hash is -1640531527 + 2858 = -1640528669.
				case 43:
					hash = 43;
					var openBraceCollection = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) _this;
					item = openBraceCollection.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 44: the seed term is 2816 + 11 = 2827.
				case 44:
					hash = 44;
					var closeBraceCollection = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) _this;
					item = closeBraceCollection.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 45: the seed term is 2880 + 11 = 2891.
				case 45:
					hash = 45;
					var commaCollection = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) _this;
					item = commaCollection.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 46: the seed term is 2944 + 11 = 2955.
				case 46:
					hash = 46;
					var openBraceObject = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) _this;
					item = openBraceObject.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 47: the seed term is 3008 + 11 = 3019.
				case 47:
					hash = 47;
					var closeBraceObject = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) _this;
					item = closeBraceObject.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Tag 48: the seed term is 3072 + 12 = 3084, the largest among the listed tags.
				case 48:
					hash = 48;
					var commaObject = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) _this;
					item = commaObject.item;
					first = item.Item1;
					hash = -1640531527 + ((((first << 5) + first) ^ item.Item2) + ((hash << 6) + (hash >> 2)));
					return hash;
				// Any unlisted tag returns its own tag number, so, for example, a tag-7 token
				// hashes to 7 and every tag-7 token shares that hash. This matches both equality
				// methods, which return true for unlisted tags.
				default:
					return _this._tag;
				}
		}
		/// <summary>
		/// Returns true for a listed tag only when both item fields match, comparing the first
		/// field before the second; any unlisted tag returns true. For each listed tag, it returns
		/// true exactly when CompareTokenPositions returns 0.
		/// </summary>
		internal static bool AreTokensEqual( TokenKind _this, TokenKind that, Unit unitVar ) {
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectRight;
			// As in the comparers, only _this.Tag is tested, so a that of a different case throws
			// at the cast below instead of yielding false.
			switch (_this.Tag) {
				// Tag 4, OpenParenOfParameterList: equality is by field value, not by reference.
				case 4:
					openParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) _this;
					// A null that passes this cast and then throws NullReferenceException when its
					// item is read.
					openParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) that;
					var leftItem = openParenParamLeft.item;
					var rightItem = openParenParamRight.item;
					var leftFirst = leftItem.Item1;
					var leftSecond = leftItem.Item2;
					var rightFirst = rightItem.Item1;
					var rightSecond = rightItem.Item2;
					// When the first fields differ, the method returns false without comparing the
					// second fields; for example, (4, 7) against (3, 7) returns false.
					if (leftFirst == rightFirst)
					{
						// Reached only on a first-field tie: (3, 7) against (3, 9) returns false
						// here, and (3, 7) against (3, 7) returns true.
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 5, CloseParenOfParameterList: (2, 2) against (2, 2) returns true from the
				// second-field test.
				case 5:
					closeParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) _this;
					closeParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) that;
					leftItem = closeParenParamLeft.item;
					rightItem = closeParenParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 6, CommaOfParameterList: (1, 0) against (0, 0) returns false without
				// comparing the second fields.
				case 6:
					commaParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) _this;
					commaParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) that;
					leftItem = commaParamLeft.item;
					rightItem = commaParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 35, OpenBracketOfParameterList. Tags 7 to 34 skip to the default, which
				// returns true.
				case 35:
					openBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) _this;
					openBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) that;
					leftItem = openBracketParamLeft.item;
					rightItem = openBracketParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 36, CloseBracketOfParameterList: (5, 6) against (5, 7) passes the first test
				// and returns false from the second.
				case 36:
					closeBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) _this;
					closeBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) that;
					leftItem = closeBracketParamLeft.item;
					rightItem = closeBracketParamRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 37, OpenParenOfArgumentList: two tokens built separately with item (4, 4)
				// compare equal.
				case 37:
					openParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) _this;
					openParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) that;
					leftItem = openParenArgLeft.item;
					rightItem = openParenArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 38, CloseParenOfArgumentList: (0, -1) against (0, -1) returns true.
				case 38:
					closeParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) _this;
					closeParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) that;
					leftItem = closeParenArgLeft.item;
					rightItem = closeParenArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 39, CommaOfArgumentList: (3, 3) against (3, 4) returns false.
				case 39:
					commaArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) _this;
					commaArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) that;
					leftItem = commaArgLeft.item;
					rightItem = commaArgRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 40, OpenBraceOfArrayInitializer. The array-initializer cases 40 to 42
				// compare exactly as the parameter-list cases do.
				case 40:
					openBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) _this;
					openBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) that;
					leftItem = openBraceArrayLeft.item;
					rightItem = openBraceArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 41, CloseBraceOfArrayInitializer: (9, 1) against (8, 1) returns false at the
				// first test.
				case 41:
					closeBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) _this;
					closeBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) that;
					leftItem = closeBraceArrayLeft.item;
					rightItem = closeBraceArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 42, CommaOfArrayInitializer: (0, 0) against (0, 0) returns true.
				case 42:
					commaArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) _this;
					commaArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) that;
					leftItem = commaArrayLeft.item;
					rightItem = commaArrayRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 43, OpenBraceOfCollectionInitializer, the first collection-initializer case:
				// (6, 2) against (6, 2) returns true.
				case 43:
					openBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) _this;
					openBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) that;
					leftItem = openBraceCollectionLeft.item;
					rightItem = openBraceCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 44, CloseBraceOfCollectionInitializer: (1, 2) against (2, 1) returns false,
				// because the fields are matched by position and not as a set.
				case 44:
					closeBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) _this;
					closeBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) that;
					leftItem = closeBraceCollectionLeft.item;
					rightItem = closeBraceCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 45, CommaOfCollectionInitializer: the result is true exactly when both
				// comparers return 0 for the same pair.
				case 45:
					commaCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) _this;
					commaCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) that;
					leftItem = commaCollectionLeft.item;
					rightItem = commaCollectionRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 46, OpenBraceOfObjectInitializer, the first object-initializer case: (7, 0)
				// against (7, 1) returns false.
				case 46:
					openBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) _this;
					openBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) that;
					leftItem = openBraceObjectLeft.item;
					rightItem = openBraceObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 47, CloseBraceOfObjectInitializer: (11, 11) against (11, 11) returns true.
				case 47:
					closeBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) _this;
					closeBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) that;
					leftItem = closeBraceObjectLeft.item;
					rightItem = closeBraceObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Tag 48, CommaOfObjectInitializer, is the last listed tag: (2, 5) against (3, 5)
				// returns false.
				case 48:
					commaObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) _this;
					commaObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) that;
					leftItem = commaObjectLeft.item;
					rightItem = commaObjectRight.item;
					leftFirst = leftItem.Item1;
					leftSecond = leftItem.Item2;
					rightFirst = rightItem.Item1;
					rightSecond = rightItem.Item2;
					if (leftFirst == rightFirst)
					{
						return leftSecond == rightSecond;
					} else {
						return false;
					}
				// Unlisted tags return true without looking at that, so this method alone never
				// separates two unlisted tokens, even ones with different tags.
				default:
					return true;
				}
		}
		/// <summary>
		/// Gives the same verdict as AreTokensEqual, but it passes each item tuple whole to F#'s
		/// generic equality instead of testing the fields one by one. The method switches only on
		/// _this.Tag and casts obj to the matching case, so obj must share that tag. Any unlisted
		/// tag returns true.
		/// </summary>
		internal static bool AreTokensStructurallyEqual( TokenKind _this, TokenKind obj, Unit unitVar ) {
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList openParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList closeParenParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList commaParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList openBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList closeBracketParamRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList openParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList closeParenArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList commaArgRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer openBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer closeBraceArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer commaArrayRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer openBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer closeBraceCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer commaCollectionRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer openBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer closeBraceObjectRight;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectLeft;
			DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer commaObjectRight;
			// The branch depends on _this.Tag only; a mismatched obj throws at its cast, and a
			// null obj throws when its item is read.
			switch (_this.Tag) {
				// Tag 4, OpenParenOfParameterList. For two-field tuples, F# generic equality
				// compares Item1 and then Item2, so (3, 7) against (3, 7) is true even though the
				// tuples are separate objects.
				case 4:
					openParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) _this;
					openParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfParameterList) obj;
					// The ER form of F# equality treats NaN as equal to itself, which differs from
					// == only for floating-point values. With the integral fields used here, the
					// result matches AreTokensEqual.
					return HashCompare.GenericEqualityERIntrinsic(openParenParamLeft.item, openParenParamRight.item);
				// Tag 5, CloseParenOfParameterList: (1, 2) against (1, 3) is false.
				case 5:
					closeParenParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) _this;
					closeParenParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfParameterList) obj;
					return HashCompare.GenericEqualityERIntrinsic(closeParenParamLeft.item, closeParenParamRight.item);
				// Tag 6, CommaOfParameterList: no short-circuit or tie-break is written here,
				// because the library call walks the tuple fields itself.
				case 6:
					commaParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) _this;
					commaParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfParameterList) obj;
					return HashCompare.GenericEqualityERIntrinsic(commaParamLeft.item, commaParamRight.item);
				// Tag 35, OpenBracketOfParameterList. Tags 7 to 34 reach the default and return
				// true.
				case 35:
					openBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) _this;
					openBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBracketOfParameterList) obj;
					return HashCompare.GenericEqualityERIntrinsic(openBracketParamLeft.item, openBracketParamRight.item);
				// Tag 36, CloseBracketOfParameterList: (0, 0) against (0, 0) is true.
				case 36:
					closeBracketParamLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) _this;
					closeBracketParamRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBracketOfParameterList) obj;
					return HashCompare.GenericEqualityERIntrinsic(closeBracketParamLeft.item, closeBracketParamRight.item);
				// Tag 37, OpenParenOfArgumentList: (8, 1) against (1, 8) is false, because fields
				// are compared by position.
				case 37:
					openParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) _this;
					openParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenParenOfArgumentList) obj;
					return HashCompare.GenericEqualityERIntrinsic(openParenArgLeft.item, openParenArgRight.item);
				// Tag 38, CloseParenOfArgumentList: (5, 5) against (6, 5) is false on the first
				// field.
				case 38:
					closeParenArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) _this;
					closeParenArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseParenOfArgumentList) obj;
					return HashCompare.GenericEqualityERIntrinsic(closeParenArgLeft.item, closeParenArgRight.item);
				// Tag 39, CommaOfArgumentList: (2, 9) against (2, 9) is true.
				case 39:
					commaArgLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) _this;
					commaArgRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArgumentList) obj;
					return HashCompare.GenericEqualityERIntrinsic(commaArgLeft.item, commaArgRight.item);
				// Tag 40, OpenBraceOfArrayInitializer, the first array-initializer case, follows
				// the same whole-tuple rule.
				case 40:
					openBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) _this;
					openBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfArrayInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(openBraceArrayLeft.item, openBraceArrayRight.item);
				// Tag 41, CloseBraceOfArrayInitializer: (4, 0) against (4, 1) is false on the
				// second field.
				case 41:
					closeBraceArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) _this;
					closeBraceArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfArrayInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(closeBraceArrayLeft.item, closeBraceArrayRight.item);
				// Tag 42, CommaOfArrayInitializer: (-3, -3) against (-3, -3) is true.
				case 42:
					commaArrayLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) _this;
					commaArrayRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfArrayInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(commaArrayLeft.item, commaArrayRight.item);
				// Tag 43, OpenBraceOfCollectionInitializer, the first collection-initializer case,
				// follows the same rule.
				case 43:
					openBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) _this;
					openBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfCollectionInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(openBraceCollectionLeft.item, openBraceCollectionRight.item);
				// Tag 44, CloseBraceOfCollectionInitializer: (10, 2) against (10, 2) is true.
				case 44:
					closeBraceCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) _this;
					closeBraceCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfCollectionInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(closeBraceCollectionLeft.item, closeBraceCollectionRight.item);
				// Tag 45, CommaOfCollectionInitializer: (1, 1) against (2, 2) is false.
				case 45:
					commaCollectionLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) _this;
					commaCollectionRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfCollectionInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(commaCollectionLeft.item, commaCollectionRight.item);
				// Tag 46, OpenBraceOfObjectInitializer, the first object-initializer case, follows
				// the same rule.
				case 46:
					openBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) _this;
					openBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.OpenBraceOfObjectInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(openBraceObjectLeft.item, openBraceObjectRight.item);
				// Tag 47, CloseBraceOfObjectInitializer: (0, 7) against (0, 7) is true.
				case 47:
					closeBraceObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) _this;
					closeBraceObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CloseBraceOfObjectInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(closeBraceObjectLeft.item, closeBraceObjectRight.item);
				// Tag 48, CommaOfObjectInitializer, is the last listed tag: (3, 4) against (3, 5)
				// is false.
				case 48:
					commaObjectLeft = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) _this;
					commaObjectRight = (DevExpress.CodeRush.Formatting.Core.TokenKind.CommaOfObjectInitializer) obj;
					return HashCompare.GenericEqualityERIntrinsic(commaObjectLeft.item, commaObjectRight.item);
				// Unlisted tags return true without casting obj, so a null or differently tagged
				// obj raises no exception on this path.
				default:
					return true;
				}
		}
	}
}
