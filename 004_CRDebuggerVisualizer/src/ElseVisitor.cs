/*
 * Finds the next statement inside an Else as a small state machine over entry points: Start falls
 * through to OpenBrace, and OpenBrace falls through to LastChild. It stops at the block start or
 * block end when those exist, descends into the first child, or otherwise moves to the next
 * element. Anything other than an Else returns CannotProcess.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	public class ElseVisitor : INextStatementVisitor
	{
		public NextStatementResult FindNextStatement(LanguageElement startElement, LanguageElement visitedElement,
													 StatementEntryPoint entryPoint, bool firstCheck)
		{
			var theElse = visitedElement as Else;
			if (theElse == null)
				return NextStatementResult.CannotProcess();

			if (entryPoint == StatementEntryPoint.Start)
			{
				if (!theElse.BlockStart.IsEmpty)
					return NextStatementResult.Found(theElse, theElse.BlockStart.Start);
				entryPoint = StatementEntryPoint.OpenBrace;
			}

			if (entryPoint == StatementEntryPoint.OpenBrace)
			{
				if (theElse.FirstChild != null)
					return NextStatementResult.SkipTo(theElse.FirstChild);
				entryPoint = StatementEntryPoint.LastChild;
			}

			if (entryPoint == StatementEntryPoint.LastChild)
			{
				if (!theElse.BlockEnd.IsEmpty)
					return NextStatementResult.Found(theElse, theElse.BlockEnd.Start);
				return NextStatementResult.SkipToNextElement();
			}

			return NextStatementResult.SkipToNextElement();
		}
	}
}
