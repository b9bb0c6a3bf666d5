/*
 * Defines a builder that appends CSS and body HTML to StringBuilders supplied by the caller.
 */
using System.Text;

namespace DevExpress.CodeRush.Core {
	public interface IHtmlContentBuilder {
		void AppendCss(StringBuilder builder);
		void AppendBody(StringBuilder builder);
	}
}
