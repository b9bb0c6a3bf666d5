using System.Collections;

using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Extensions
{
	/// <summary>
	/// Orders language elements by the values that its code metric provider measures.
	/// </summary>
	public interface ICodeMetricComparer : IComparer
	{
		ICodeMetricProvider Provider { get; }
	}
}
