/*
 * Flags a bodiless method that is not abstract or extern, by giving the base method searcher a
 * filter, a test and the message. The filter keeps only methods without a delimited block, and
 * leaves out constructors, destructors, class operators, partial methods, interface members and
 * FictiveMethod.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class MemberMustDeclareABodyBecauseItIsNotMarkedAbstractOrExternSearcher : BaseMethodsCodeIssueSearcher {
		protected override bool MethodIsAppropriate(IMethodElement method) {
			if(method.IsConstructor)
				return false;
			if(method.IsDestructor)
				return false;
			if(method.IsClassOperator)
				return false;
			if(method.IsPartial)
				return false;
			if(method.ParentType is IInterfaceElement)
				return false;
			if(method.Name == "FictiveMethod")
				return false;
			return !method.HasDelimitedBlock;
		}

		protected override bool MethodHasIssue(IMethodElement method) {
			IElement parent = method.Parent;
			IPropertyElement parentProperty = parent as IPropertyElement;
			if(parentProperty != null && (!parentProperty.IsAbstract && !parentProperty.IsExtern && !parentProperty.IsAutoImplemented)) {
				// An accessor of a concrete property passes only when its first name range spans
				// exactly two characters; a range from offset 10 to 13 spans 3 and is flagged.
				return method.FirstNameRange.End.Offset - method.FirstNameRange.Start.Offset != 2;
			}
			IEventElement parentEvent = parent as IEventElement;
			if(parentEvent != null && (!parentEvent.IsAbstract && !parentEvent.IsExtern))
				return true;
			if(!(parent is IPropertyElement) && !(parent is IEventElement) && (!method.IsAbstract && !method.IsExtern))
				return true;
			return false;
		}

		protected override string IssueMessage {
			get { return "Member must declare a body because it is not marked abstract or extern"; }
		}
	}
}
