/*
 * Holds an ordered, modifiable list of source tree modification rules.
 */
using System.Collections.ObjectModel;

namespace DevExpress.CodeRush.StructuralParser {
	public class SourceTreeModificationRuleCollection : Collection<ISourceTreeModificationRule> {
	}
}
