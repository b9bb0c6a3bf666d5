using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	/// <summary>
	/// Rules shared by the unused-element issue searchers: which members may be reported unused,
	/// and which members an interface requires (and so are used through it).
	/// </summary>
	public static partial class UnusedElementSearchHelper {
		/// <summary>
		/// A member can be reported unused only when it is private and nothing outside its body can
		/// require it: not abstract, virtual, override or extern, and implementing no interface member.
		/// </summary>
		public static bool CanCheckUnusedDeclaration(IElement declaration) {
			IMemberElement member = declaration as IMemberElement;
			if (member == null)
				return false;
			if (member.Visibility != MemberVisibility.Private)
				return false;
			if (member.IsAbstract || member.IsVirtual || member.IsOverride || member.IsExtern)
				return false;
			return !IsInterfaceImplementedMember(member);
		}
		/// <summary>
		/// True when the member implements an interface member: explicitly, through an Implements
		/// clause, or by name in an interface its type (or a base type) declares.
		/// </summary>
		public static bool IsInterfaceImplementedMember(IMemberElement member) {
			if (member == null)
				return false;
			if (member.IsExplicitInterfaceMember)
				return true;
			if (member.Implements != null && member.Implements.Count > 0)
				return true;
			ITypeElement type = member.ParentType;
			if (type == null || type is IInterfaceElement)
				return false;
			return DeclaresMember(type, member.Name, new HashSet<ITypeElement>());
		}
		static bool DeclaresMember(ITypeElement type, string name, HashSet<ITypeElement> visited) {
			ITypeElement[] baseTypes = type.GetBaseTypes();
			if (baseTypes == null)
				return false;
			foreach (ITypeElement baseType in baseTypes) {
				if (baseType == null || !visited.Add(baseType))
					continue;
				if (baseType is IInterfaceElement && baseType.FindMember(name, true) != null)
					return true;
				if (DeclaresMember(baseType, name, visited))
					return true;
			}
			return false;
		}
	}
}
