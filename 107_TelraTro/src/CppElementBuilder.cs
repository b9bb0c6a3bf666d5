/*
 * Builds C++ code elements for the structural parser: constructor initializers, interfaces,
 * member-access references and qualified type references. Member initializers are gathered into
 * one complex initializer group kept as the constructor's first child node, so each call to
 * AddConstructorInitializer appends to that group instead of adding a separate node. Every
 * interface request produces a managed interface class or interface struct element, and base or
 * this constructor initializers are never built.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace TelraTro
{
	public class CppElementBuilder : ElementBuilder
	{
		public override ConstructorInitializer BuildConstructorInitializer(string name, ExpressionCollection arguments)
		{
			ConstructorInitializer element = new ConstructorInitializer();
			element.Target = InitializerTarget.Default;
			// The name becomes the initializer's reference node; the arguments are stored both in
			// Arguments and as detail nodes, so the argument list and the node tree both hold
			// them.
			this.AddNode(element, new ElementReferenceExpression(name));

			element.Arguments.AddRange(arguments);
			this.AddDetailNodes(element, arguments);
			return element;
		}

		public override ConstructorInitializer AddConstructorInitializer(Method parent, ConstructorInitializer initializer)
		{
			if (initializer == null)
				return null;
			// Without a parent method the initializer is added as a free node, with no group
			// around it.
			if (parent == null)
				return (ConstructorInitializer)this.AddNode(null, initializer);

			ComplexConstructorInitializer MemberInitializer = null;
			// Reuses the existing initializer, or else the group already inserted as the first
			// child, only if it is complex. Otherwise a new group is created.
			if (parent.Initializer != null)
				MemberInitializer = parent.Initializer as ComplexConstructorInitializer;
			else if (parent.HasInitializer)
				MemberInitializer = parent.Nodes[0] as ComplexConstructorInitializer;
			if (MemberInitializer == null)
				MemberInitializer = new ComplexConstructorInitializer();
			MemberInitializer.AddDetailNode(initializer);

			// The group is inserted as the first child, unless it is already there.
			if (!parent.HasInitializer || parent.Nodes[0] != MemberInitializer)
				parent.InsertNode(0, MemberInitializer);

			return initializer;
		}

		/// <summary>
		/// A plain interface request gives an interface class, the same result as
		/// BuildInterfaceClass.
		/// </summary>
		public override Interface BuildInterface(string interfaceName)
		{
			return new InterfaceClass(interfaceName);
		}

		public override Interface BuildInterfaceClass(string interfaceName)
		{
			return new InterfaceClass(interfaceName);
		}

		public override Interface BuildInterfaceStruct(string interfaceName)
		{
			return new InterfaceStruct(interfaceName);
		}

		/// <summary>
		/// Returns null, so no base constructor initializer is built;
		/// BuildThisConstructorInitializer below does the same for this-initializers.
		/// </summary>
		public override ConstructorInitializer BuildBaseConstructorInitializer(ExpressionCollection arguments)
		{
			return null;
		}

		public override ConstructorInitializer BuildThisConstructorInitializer(ExpressionCollection arguments)
		{
			return null;
		}

		/// <summary>
		/// The operator picks the reference kind: no left expression gives a bare qualified
		/// reference, Pointer gives a pointer access, Colons gives a nested scope access, and any
		/// other operator falls back to a qualified element reference built from the original
		/// source.
		/// </summary>
		public override ElementReferenceExpression BuildMemberAccessReference(object source, string name, MemberAccesOperatorType operatorType)
		{
			Expression left = GetExpression(source);
			if (left == null)
				return new QualifiedElementReference(name);
			if (operatorType == MemberAccesOperatorType.Pointer)
				return new PointerElementReference(left, name, SourceRange.Empty);
			if (operatorType == MemberAccesOperatorType.Colons)
				return new QualifiedNestedReference(left, name, SourceRange.Empty);

			return BuildQualifiedElementReference(source, name);
		}

		/// <summary>
		/// When no type reference can be taken from the source, the name stands alone; otherwise it
		/// is nested under that source reference.
		/// </summary>
		public override TypeReferenceExpression BuildTypeReference(object source, string name)
		{
			TypeReferenceExpression result = GetTypeReferenceExpression(source);
			if (result == null)
				return new TypeReferenceExpression(name);
			else
				return new QualifiedNestedTypeReference(result, name, SourceRange.Empty);
		}
	}
}
