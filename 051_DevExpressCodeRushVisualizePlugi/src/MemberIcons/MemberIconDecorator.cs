/*
 * Contract for producing icon data asynchronously: given a Roslyn document and the text spans to
 * cover, it returns a list of MemberIconInfo.
 */
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace DevExpress.CodeRush.VisualizePlugins.MemberIcons
{
	abstract class MemberIconDecorator
	{
		public abstract Task<IReadOnlyList<MemberIconInfo>> GetInfos(Document document, IReadOnlyList<TextSpan> spans, CancellationToken cancellationToken);
	}
}
