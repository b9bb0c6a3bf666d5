using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// One error a parser reported: where it stands in the text and what it says.
	/// </summary>
	public class Error
	{
		public Error(int line, int col, string message)
		{
			Line = line;
			Col = col;
			Message = message;
		}

		public int Line { get; private set; }
		public int Col { get; private set; }
		public string Message { get; private set; }

		public override string ToString()
		{
			return string.Format("({0},{1}): {2}", Line, Col, Message);
		}
	}

	/// <summary>
	/// The errors of one parse, in the order the parser reported them.
	/// </summary>
	public class ErrorList : List<Error>
	{
		/// <summary>A copy that keeps the errors when this list is reused.</summary>
		public ErrorList GetClonedErrorList()
		{
			ErrorList result = new ErrorList();
			result.AddRange(this);
			return result;
		}
	}
}
