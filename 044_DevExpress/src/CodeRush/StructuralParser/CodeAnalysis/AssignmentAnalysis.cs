/*
 * Answers assignment questions about a named reference. It builds a program graph with
 * PGConstructor, either from one element or from a list of element nodes, and asks that graph for
 * a detection result. Overloads that omit considerFlowBreaks or the resolver use true and null.
 * The node-list form always passes a null resolver. ParamererCanBeReturn runs the element form
 * over a parameter's parent method.
 */
using System.Collections;


namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis
{
	public class AssignmentAnalysis
	{
		public AssignmentAnalysis()
		{
		}

		#region Public API

		public static AssignmentAnalysisResult Detect(IElement element, string refName)
		{
			return Detect(element, refName, true, null);
		}

		public static AssignmentAnalysisResult Detect(IElement element, string refName, bool considerFlowBreaks, ISourceTreeResolver resolver)
		{
			PGConstructor constructor = new PGConstructor();
			PGNode progGraphNode = constructor.GetPGNodeFromElement(null, element);
			if (progGraphNode == null)
				return AssignmentAnalysisResult.NotReferencedAndNotAssigned;

			ReturnState returnState;
			// The return state is required by the call but is not used here.
			return progGraphNode.GetDetectionResult(refName, considerFlowBreaks, resolver, out returnState);
		}

		public static AssignmentAnalysisResult Detect(IElement element, string refName, ISourceTreeResolver resolver)
		{
			return Detect(element, refName, true, resolver);
		}
		public static AssignmentAnalysisResult Detect(ArrayList nodes, string refName)
		{
			return Detect(nodes, refName, true);
		}

		public static AssignmentAnalysisResult Detect(ArrayList nodes, string refName, bool considerFlowBreaks)
		{
			PGConstructor constructor = new PGConstructor();
			PGNodeCollection collection = constructor.GetPGNodeCollectionFromElementNodes(null, nodes);
			return collection.Detect(refName, considerFlowBreaks, null);
		}

		public static bool ParamererCanBeReturn(IParameterElement param)
		{
			if (param == null)
				return false;

			IElement method = param.ParentMethodOrAccessor;
			if (method == null)
				return false;

			// An out parameter always qualifies, and any direction other than out or ref never
			// does.
			if (param.Direction == ArgumentDirection.Out)
				return true;

			if (param.Direction != ArgumentDirection.Ref)
				return false;


			// A ref parameter qualifies only when the analysis over its whole method yields one of
			// the five results listed below.
			AssignmentAnalysisResult result = Detect(method, param.Name);

			return ((result == AssignmentAnalysisResult.NotReferencedAndNotAssigned)
					|| (result == AssignmentAnalysisResult.PossiblyAssigned)
					|| (result == AssignmentAnalysisResult.AssignedOnly)
					|| (result == AssignmentAnalysisResult.FirstUseIsAssignment)
					|| (result == AssignmentAnalysisResult.AssignedBeforeReferenced));
		}

		#endregion
	}
}
