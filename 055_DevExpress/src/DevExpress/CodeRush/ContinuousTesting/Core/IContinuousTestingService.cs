using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.ContinuousTesting.Core {
	/// <summary>Keeps the methods that test runs with coverage reached, and which tests reached each.</summary>
	public interface IContinuousTestingService {
		/// <summary>Takes a test's run; it replaces that test's earlier run.</summary>
		void AcceptResult(CoverageResult result);
		/// <summary>Every method known from the runs (tests included), each once.</summary>
		IEnumerable<IMethodInfo> Methods { get; }
		/// <summary>The known methods of a file (its path compared ignoring case).</summary>
		IEnumerable<IMethodInfo> GetMethodsInDocument(string filePath);
		/// <summary>The tests whose last run reached the method: those to run again when it changes.</summary>
		IEnumerable<IMethodInfo> GetCoveringTests(IMethodInfo method);
		/// <summary>Drops every method and result (the solution closed).</summary>
		void Clear();
		event EventHandler Changed;
	}
}
