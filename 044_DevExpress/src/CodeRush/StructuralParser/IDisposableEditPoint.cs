using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A point in a document's text that moves with the document's edits until it is disposed.
	/// </summary>
	public interface IDisposableEditPoint : IDisposable
	{
		int Line { get; }
		int Offset { get; }
		/// <summary>Whether text inserted exactly at the point pushes the point after it.</summary>
		bool IsPushable { get; set; }
	}

	/// <summary>Makes edit points in a document.</summary>
	public interface IDisposableEditPointFactory
	{
		IDisposableEditPoint CreateDisposableEditPoint(int lineNumber, int columnOffset);
	}
}
