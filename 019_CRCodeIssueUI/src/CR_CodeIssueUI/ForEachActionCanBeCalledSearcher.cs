/*
 * Finds foreach statements that the content service marks for "ForEach Action can be called". Each
 * one gets a hint with two ranges: the keyword itself, and a span from the keyword to just past
 * the enumerated expression. Statements without an enumerable expression get no hint.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ForEachActionCanBeCalledSearcher : BaseCodeIssueSearcher {
		private IElementCollection GetIssueElements(IElement scope) {
			IElementCollection issueElements = new IElementCollection();
			if(scope == null)
				return issueElements;
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.ForEach))) {
				IForEachStatement forEachStatement = child as IForEachStatement;
				if(forEachStatement == null)
					continue;
				if(ParserServices.ContentService.IsAvailable("ForEach Action can be called", forEachStatement, false))
					issueElements.Add(forEachStatement);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IForEachStatement issueElement in GetIssueElements(ea.Scope)) {
				IExpression enumerable = issueElement.Expression;
				if(enumerable != null) {
					SourcePoint start = issueElement.FirstNameRange.Start;
					// Seven columns from the first name start, the length of "foreach", e.g.
					// offset 8 to 15.
					SourcePoint middle = new SourcePoint(start.Line, start.Offset + "foreach".Length);
					SourceRange firstRange = new SourceRange(start, middle);
					// One column past the enumerable's name end, e.g. "items" ending at offset 30
					// gives 31, which takes in the next character.
					SourcePoint end = new SourcePoint(enumerable.FirstNameRange.End.Line, enumerable.FirstNameRange.End.Offset + 1);
					SourceRange secondRange = new SourceRange(start, end);
					if(!ea.IsSuppressed(issueElement))
						ea.AddHint(firstRange, secondRange, "ForEach Action can be called", null);
				}
			}
		}
	}
}
