using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation.CodeCompletion {
	public partial interface ICompletionSet {
		/// <summary>The list's builder entries (the IDE's, shown above its completions; IntelliRush sizes its list to them too).</summary>
		IList<ICompletion> CompletionBuilders { get; }
	}
}
