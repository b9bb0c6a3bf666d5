/*
 * Models one parsed call-stack line and locates the matching source code. ParameterInfo holds one
 * argument's type, name, value and direction flags. StackLineInfo holds the frame's module,
 * declaring type, member name, generic arguments, parameters, file and line. It turns raw runtime
 * member names (accessors, constructors, indexers, iterators) into names that can be looked up in
 * source, then searches the declaring type's elements for members or anonymous methods whose
 * signature and line range fit. Its three comparisons (Equals, CanUnwindTo, CanMerge) apply
 * different strictness when deciding whether two frames are the same.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace DevExpress.CodeRush.Core.CallStack {
	/// <summary>
	/// One parameter of a stack frame's member; equality ignores Value and treats ref and out as
	/// the same.
	/// </summary>
	public class ParameterInfo : System.IEquatable<ParameterInfo> {
		public TypeInfo Type { get; private set; } 
		public string Name { get; private set; } 
		public string Value { get; private set; } 
		/// <summary>
		/// Direction flags for the parameter; the constructor never leaves this null or empty.
		/// </summary>
		public StructuralParser.ArgumentDirection[] Direction { get; private set; } 
		public bool IsRef { 
			get { return Direction.Contains(StructuralParser.ArgumentDirection.ByRef); } 
			// Setting true replaces the whole array with the single ByRef flag, discarding any
			// other flags. Setting false removes only ByRef.
			set { 
				if (value == true) { 
					Direction = new StructuralParser.ArgumentDirection[] { StructuralParser.ArgumentDirection.ByRef }; 
					return; 
				} 
				RemoveDirection(StructuralParser.ArgumentDirection.ByRef);
			} 
		} 
		public bool IsOut { 
			get { return Direction.Contains(StructuralParser.ArgumentDirection.Out); } 
			set { 
				if (value == true) { 
					Direction = new StructuralParser.ArgumentDirection[] { StructuralParser.ArgumentDirection.Out }; 
					return; 
				} 
				RemoveDirection(StructuralParser.ArgumentDirection.Out); 
			} 
		} 
		public bool IsIn { 
			get { return Direction.Contains(StructuralParser.ArgumentDirection.In); } 
			set { 
				if (value == true) {
					Direction = _InParameter; 
					return; 
				} 
				RemoveDirection(StructuralParser.ArgumentDirection.In); 
			} 
		} 
		/// <summary>
		/// Shared one-element array holding the enum's default value, used whenever no direction is
		/// given or IsIn is set true.
		/// </summary>
		private static readonly StructuralParser.ArgumentDirection[] _InParameter = new StructuralParser.ArgumentDirection[1]; 

		/// <summary>
		/// An omitted, null or empty direction list is replaced by the shared default array, so
		/// Direction is never null afterwards.
		/// </summary>
		public ParameterInfo(TypeInfo type, string name, string value, params StructuralParser.ArgumentDirection[] direction) { 
			Type = type; 
			Name = name; 
			Value = value; 
			if (direction == null || direction.Length == 0) 
				direction = _InParameter; 
			Direction = direction; 
		} 
		public bool Equals(ParameterInfo other) { 
			if (other == null) 
				return false; 
			// A null Type is compared as TypeInfo.Empty, so two parameters with null types can be
			// equal. Ref and out count as one "by reference" state, so a ref argument equals an
			// out argument with the same type and name.
			return (Type ?? TypeInfo.Empty).Equals(other.Type ?? TypeInfo.Empty) && 
				Name == other.Name && 
				IsIn == other.IsIn && 
				(IsOut || IsRef) == (other.IsOut || other.IsRef); 
		} 
		public override bool Equals(object obj) { 
			return Equals(obj as ParameterInfo); 
		} 
		/// <summary>
		/// Hash comes from the "Type Name" text, so two parameters that are Equals share type and
		/// name and therefore hash alike.
		/// </summary>
		public override int GetHashCode() { 
			return ToString().GetHashCode(); 
		} 
		public override string ToString() { 
			if (Type == null) 
				return Name; 
			return Type.ToString() + " " + Name; 
		} 
		/// <summary>
		/// Builds a shorter copy without the given flag and returns early when the flag is absent.
		/// </summary>
		private void RemoveDirection(StructuralParser.ArgumentDirection direction) { 
			if (!Direction.Contains(direction)) 
				return; 
			StructuralParser.ArgumentDirection[] newDirection = new StructuralParser.ArgumentDirection[Direction.Length - 1]; 
			int newIndex = 0; 
			for (int i = 0; i < Direction.Length; i++) { 
				if (Direction[i] == direction) 
					continue; 
				newDirection[newIndex] = Direction[i]; 
				newIndex++; 
			} 
			Direction = newDirection; 
		} 
	} 
	/// <summary>
	/// One frame of a call stack. Member lookups need Parameters to be non-null, and constructor
	/// names need Type.
	/// </summary>
	public class StackLineInfo : System.IEquatable<StackLineInfo> { 
		/// <summary>
		/// Name the runtime uses for indexers; substituted for "this[...]" forms.
		/// </summary>
		private const string STR_Item = "Item";
		private string _MemberName; 
		public StackLineInfo() { 
			SelectionRange = StructuralParser.SourceRange.Empty; 
		} 
		public string Module { get; set; } 
		public string Language { get; set; } 
		public TypeInfo Type { get; set; } 
		public TypeInfo ExplicitInterfaceType { get; set; } 
		public IList<TypeInfo> MemberGenericArguments { get; set; } 
		public IList<ParameterInfo> Parameters { get; set; } 
		public string AnonymousMethodCounter { get; set; } 
		public int? LineNumber { get; set; } 
		public string FileName { get; set; } 
		public string StaticInfo { get; set; } 
		public bool NeedsOutline { get; set; } 
		public StructuralParser.SourceRange SelectionRange { get; set; } 
		/// <summary>
		/// Maps runtime names to source names. ".ctor" and ".cctor" become the type's own name, an
		/// iterator frame reports its iterator method, and "this[int].get" keeps its last four
		/// characters to give "Item.get".
		/// </summary>
		public string MemberName { 
			get { 
				if (_MemberName == ".ctor" || _MemberName == ".cctor") 
					return Type.Name; 
				if (IsIteratorMethodCall) 
					return IteratorMethodName; 
				if (IsIndexerCall && _MemberName.StartsWith("this")) 
					return STR_Item + _MemberName.Substring(_MemberName.Length - 4); 
				return _MemberName; 
			} 
			set { 
				_MemberName = value; 
			} 
		} 
		/// <summary>
		/// Name used to find the member in source. For non-generic members longer than four
		/// characters, accessor prefixes and suffixes are stripped: "get_Count" and "Count.get"
		/// both become "Count", "remove_Click" becomes "Click", and any indexer becomes "Item". An
		/// explicit interface implementation is prefixed with that interface's name, as "IFoo.Bar".
		/// </summary>
		public string NavigationMemberName {
			get {
				if (!MemberIsGeneric && _MemberName.Length > 4) {
					if (IsIndexerCall)
						return STR_Item;
					if (_MemberName.StartsWith("get_") || _MemberName.StartsWith("set_") || _MemberName.StartsWith("add_"))
						return _MemberName.Substring(4);
					if (_MemberName.StartsWith("remove_"))
						return _MemberName.Substring(7);
					if (_MemberName.EndsWith(".get") || _MemberName.EndsWith(".set") || _MemberName.EndsWith(".add"))
						return _MemberName.Substring(0, _MemberName.Length - 4);
					if (_MemberName.EndsWith(".remove"))
						return _MemberName.Substring(0, _MemberName.Length - 7);
				}
				if (IsIteratorMethodCall)
					return IteratorMethodName;
				if (ExplicitInterfaceType != null)
					return ExplicitInterfaceType.Name + "." + MemberName;
				return MemberName;
			}
		}
		public string IteratorMethodName { get; set; } 
		public bool MemberIsGeneric { 
			get { return MemberGenericArguments != null && MemberGenericArguments.Count > 0; } 
		} 
		public bool MemberHasParameters { 
			get { return Parameters != null && Parameters.Count > 0; } 
		} 
		public bool IsAnonymousMethodCall { 
			get { return !string.IsNullOrEmpty(AnonymousMethodCounter); } 
		} 
		public bool IsIteratorMethodCall { 
			get { return !string.IsNullOrEmpty(IteratorMethodName); } 
		} 
		/// <summary>
		/// True for both the "get_Item"/"set_Item" form and the "this[...].get"/"this[...].set"
		/// form. _MemberName must be non-null.
		/// </summary>
		public bool IsIndexerCall { 
			get {
				return _MemberName == "get_Item" || _MemberName == "set_Item" ||
					(_MemberName.StartsWith("this[") && (_MemberName.EndsWith("].get") || _MemberName.EndsWith("].set")));
			}
		} 
		/// <summary>
		/// StaticInfo holds text for frames that have no member, such as external or native frames.
		/// When it is set, the line does not refer to code.
		/// </summary>
		public bool RefersToCode { 
			get { return String.IsNullOrEmpty(StaticInfo); } 
		} 
		/// <summary>
		/// Depth-first search for the first type whose Id matches, checked in order across the
		/// declaring type, each parameter type and then the member's generic arguments. Returns
		/// null when none match.
		/// </summary>
		public TypeInfo FindTypeInfo(string typeId) { 
			TypeInfo result = FindTypeInfo(typeId, Type);
			if (result != null)
				return result;
			foreach (ParameterInfo parameter in Parameters) { 
				result = FindTypeInfo(typeId, parameter.Type); 
				if (result != null) 
					return result; 
			} 
			if (MemberIsGeneric) {
				foreach (var typeArgument in MemberGenericArguments) { 
					result = FindTypeInfo(typeId, typeArgument); 
					if (result != null) 
						return result; 
				} 
			}
			return result; 
		} 
		/// <summary>
		/// Follows array and pointer element types through BaseType and recurses into generic
		/// arguments, so "List&lt;Foo&gt;[]" can yield Foo.
		/// </summary>
		private TypeInfo FindTypeInfo(string typeId, TypeInfo typeInfo) { 
			if (typeInfo == null) 
				return null; 
			if (typeInfo.Id == typeId) 
				return typeInfo; 
			if ((typeInfo.IsArray || typeInfo.IsPointer) && typeInfo.BaseType != null) 
				return FindTypeInfo(typeId, typeInfo.BaseType); 
			if (typeInfo.IsGeneric) {
				foreach (TypeInfo typeArgument in typeInfo.GenericArguments) { 
					TypeInfo result = FindTypeInfo(typeId, typeArgument); 
					if (result != null) 
						return result; 
				} 
			}
			return null; 
		} 
		/// <summary>
		/// Returns null when no declaring type was parsed. The file name is passed on to narrow the
		/// type search.
		/// </summary>
		public IEnumerable<StructuralParser.ITypeElement> GetMatchingTypeElements(SearchReason reason) { 
			if (Type == null) 
				return null; 
			return Type.GetMatchingTypeElements(FileName, reason); 
		} 
		public IEnumerable<StructuralParser.IMemberElement> GetMatchingMembers() { 
			return GetMatchingMembersCore(); 
		} 
		/// <summary>
		/// Returns null unless exactly one member matches, so overloads that cannot be told apart
		/// give no result.
		/// </summary>
		public StructuralParser.IMemberElement GetSingleMatchingMember() { 
			List<StructuralParser.IMemberElement> result = GetMatchingMembersCore(); 
			if (result == null || result.Count != 1) 
				return null; 
			return result[0]; 
		} 
		/// <summary>
		/// Finds the lambda or anonymous method this frame ran in. It first needs a single matching
		/// containing member, then scans that member for anonymous methods with the same parameter
		/// count and names. Type names are compared only when both sides have them, and the
		/// method's range must contain LineNumber when one is known. Zero or several candidates
		/// give null.
		/// </summary>
		public StructuralParser.IAnonymousMethodExpression GetMatchingAnonymousMethod() {
			if (!IsAnonymousMethodCall)
				return null;
			StructuralParser.IMemberElement member = GetSingleMatchingMember();
			if (member == null)
				return null;
			var filter = new StructuralParser.PredicateElementFilter(e => e is StructuralParser.IAnonymousMethodExpression);
			var enumerator = StructuralParser.SourceModelUtils.GetElementEnumerator(member, filter);
			List<StructuralParser.IAnonymousMethodExpression> result = new List<StructuralParser.IAnonymousMethodExpression>(); 
			foreach (StructuralParser.IAnonymousMethodExpression anonymous in enumerator) {
				if (anonymous.Parameters.Count == Parameters.Count) { 
					bool parametersMatch = true; 
					for (int i = 0; i < Parameters.Count; i++) { 
						ParameterInfo callParam = Parameters[i]; 
						StructuralParser.IParameterElement declParam = anonymous.Parameters[i]; 
						if (declParam.Name != callParam.Name) { 
							parametersMatch = false; 
							break; 
						} 
						if (callParam.Type != null && declParam.Type != null && declParam.Type.Name != callParam.Type.Name) { 
							parametersMatch = false; 
							break; 
						} 
					} 
					if (parametersMatch) {
						if (LineNumber != null) {
							if (anonymous.FirstRange.Start.Line > LineNumber)
								continue;
							if (anonymous.FirstRange.End.Line < LineNumber)
								continue;
						}
						result.Add(anonymous);
					}
				}
			}
			if (result.Count == 1)
				return result[0];
			return null; 
		}
		/// <summary>
		/// Gathers members of every matching type element whose name equals NavigationMemberName.
		/// Each must also pass the parameter, generic-arity and line checks below. Returns an empty
		/// list, never null.
		/// </summary>
		private List<StructuralParser.IMemberElement> GetMatchingMembersCore() { 
			var result = new List<StructuralParser.IMemberElement>(); 
			var typeElements = GetMatchingTypeElements(SearchReason.Analysis); 
			if (typeElements == null) 
				return result; 
			foreach (StructuralParser.ITypeElement typeElement in typeElements) { 
				StructuralParser.IMemberElementCollection members = StructuralParser.LiteModelUtils.FindMembers(typeElement, NavigationMemberName, StructuralParser.ElementFilters.Member, true); 
				if (members == null || members.Count == 0) 
					continue; 
				foreach (StructuralParser.IMemberElement member in members) { 
					// Only members declared directly on the searched type are kept.
					if (member.ParentType != null && member.ParentType != typeElement) 
						continue; // We found an inherited member. Don't include it.
					// Signature checks apply only to ordinary calls; for anonymous-method frames
					// the name and line decide.
					if (!IsAnonymousMethodCall) { 
						var methodMember = member as StructuralParser.IWithParameters; 
						// A frame with no parsed parameters accepts any overload, so line range
						// and arity must narrow the choice.
						if (Parameters.Count > 0) { 
							if (methodMember == null || methodMember.Parameters.Count != Parameters.Count) 
								continue; 
							bool parametersMatch = true; 
							for (int i = 0; i < Parameters.Count; i++) {
								var dt = methodMember.Parameters[i]?.Type;
								var ct = Parameters[i]?.Type;
								// Walks declared and call types in step through BaseType (element
								// types of arrays and pointers). Array and pointer shapes must
								// agree at each level, and the walk stops when either chain ends.
								while (dt != null && ct != null) {
									if (dt.IsArrayType != ct.IsArray || dt.IsPointerType != ct.IsPointer) {
										parametersMatch = false;
										break;
									}
									string dn = dt.Name;
									string cn = ct.Name;
									// When short names differ, both sides are compared by full
									// name, with the call name expanded in this frame's language.
									// The frame's language is tried first, then the type element's
									// language, then the active language, and C# is the fallback.
									// A mismatch counts only when both the short and the full
									// names differ.
									if (!ct.IsArray && !ct.IsPointer && dn != cn) {
										var declaration = dt.GetDeclaration(false);
										dn = declaration.Name;
										string df = declaration.FullName;
										string dl = Language;
										if (string.IsNullOrEmpty(dl))
											dl = CodeRush.Language.GetLanguageID(typeElement) ?? CodeRush.Language.Active;
										if (string.IsNullOrEmpty(dl) || dl == "Unknown")
											dl = "CSharp";
										string cf = CodeRush.Language.GetFullTypeName(cn, dl);
										if (dn != cn && df != cf) {
											parametersMatch = false;
											break;
										}
									}
									dt = dt.BaseType;
									ct = ct.BaseType;
								}
								if (!parametersMatch)
									break;
							}
							if (!parametersMatch)
								continue;
						}
						// A non-generic frame rejects generic members. A generic frame needs a
						// generic member with the same number of type parameters.
						var genericMember = member as StructuralParser.IGenericElement; 
						if (MemberIsGeneric == false && genericMember != null && genericMember.IsGeneric) 
							continue; 
						if (MemberIsGeneric == true) { 
							if (genericMember == null || genericMember.IsGeneric == false || genericMember.TypeParameters.Count != MemberGenericArguments.Count) 
								continue; 
						} 
					}
					// Attribute sections that start before the member are added to its range, so a
					// line pointing at an attribute still maps to the member.
					if (LineNumber != null) {
						StructuralParser.SourceRange range = member.FirstRange.ToSourceRange();
						if (member.Attributes.Count > 0) {
							StructuralParser.Member languageElement = member.ToLanguageElement() as StructuralParser.Member;
							if (languageElement == null)
								continue; // Can't determine if within range, skip
							foreach (StructuralParser.AttributeSection section in languageElement.AttributeSections) {
								StructuralParser.SourceRange sectionRange = section.Range;
								if (sectionRange.StartsBefore(range.Start.Line, range.Start.Offset))
									range = new StructuralParser.SourceRange(sectionRange.Start, range.End);
							}
						}
						// Members whose widened range does not contain LineNumber are dropped;
						// with no LineNumber every candidate is kept.
						if (LineNumber < range.Start.Line)
							continue;
						if (LineNumber > range.End.Line)
							continue;
					}
					result.Add(member); 
				} 
			} 
			return result; 
		} 
		/// <summary>
		/// Frames without code always qualify; otherwise the type's namespace must be under
		/// System.Threading or Microsoft.VisualStudio, or the type must be System.AppDomain.
		/// </summary>
		public bool CanBeVisualStudioDebugCall() { 
			if (!RefersToCode) 
				return true; 
			if (Type == null || Type.Namespace == null) 
				return false; 
			return Type.Namespace.StartsWith("System.Threading") || 
					Type.Namespace.StartsWith("Microsoft.VisualStudio") || 
					(Type.Namespace == "System" && Type.Name == "AppDomain"); 
		} 
		/// <summary>
		/// Frames without code always qualify; otherwise only types directly in
		/// System.Runtime.CompilerServices do.
		/// </summary>
		public bool CanBeCompilerInjectedCall() { 
			if (!RefersToCode) 
				return true; 
			if (Type == null || Type.Namespace == null) 
				return false; 
			return Type.Namespace == "System.Runtime.CompilerServices"; 
		} 
		/// <summary>
		/// Loosest comparison. It ignores Module and requires equal types that also pass
		/// TypeInfo.CanMerge. Generic arguments and parameter types are compared only with
		/// TypeInfo.CanMerge, so parameter names and directions do not matter.
		/// </summary>
		public bool CanMerge(StackLineInfo other) { 
			if (other == null) 
				return false; 
			if ((FileName ?? string.Empty) != (other.FileName ?? string.Empty) || 
					LineNumber != other.LineNumber || 
					IsAnonymousMethodCall != other.IsAnonymousMethodCall || 
					(MemberName ?? string.Empty) != (other.MemberName ?? string.Empty) || 
					MemberIsGeneric != other.MemberIsGeneric || 
				   !(Type ?? TypeInfo.Empty).Equals(other.Type ?? TypeInfo.Empty) || 
				   (StaticInfo ?? string.Empty) != (other.StaticInfo ?? string.Empty) || 
				   MemberHasParameters != other.MemberHasParameters) 
				   return false; 
			if (!(Type ?? TypeInfo.Empty).CanMerge(other.Type ?? TypeInfo.Empty)) 
				return false; 
			if (IsAnonymousMethodCall && AnonymousMethodCounter != other.AnonymousMethodCounter) 
				return false; 
			if (MemberIsGeneric) {
				if (MemberGenericArguments.Count != other.MemberGenericArguments.Count) 
					return false;
				for (int i = 0; i < MemberGenericArguments.Count; i++) {
					TypeInfo type1 = MemberGenericArguments[i]; 
					TypeInfo type2 = other.MemberGenericArguments[i]; 
					if (!type1.CanMerge(type2)) 
						return false; 
				}
			} 
			if (MemberHasParameters) {
				if (Parameters.Count != other.Parameters.Count) 
					return false; 
				for (int i = 0; i < Parameters.Count; i++) {
					ParameterInfo param1 = Parameters[i]; 
					ParameterInfo param2 = other.Parameters[i]; 
					if (!(param1.Type ?? TypeInfo.Empty).CanMerge(param2.Type ?? TypeInfo.Empty))
						return false;
				}
			} 
			return true; 
		} 
		/// <summary>
		/// Same as Equals except that LineNumber is ignored, so a frame matches the same method at
		/// a different line.
		/// </summary>
		public bool CanUnwindTo(StackLineInfo other) { 
			if (other == null) 
				return false; 
			if ((FileName ?? string.Empty) != (other.FileName ?? string.Empty) || 
					IsAnonymousMethodCall != other.IsAnonymousMethodCall ||
					(MemberName ?? string.Empty) != (other.MemberName ?? string.Empty) || 
					MemberIsGeneric != other.MemberIsGeneric || 
				   (Module ?? string.Empty) != (other.Module ?? string.Empty) ||
				   !(Type ?? TypeInfo.Empty).Equals(other.Type ?? TypeInfo.Empty) || 
				   (StaticInfo ?? string.Empty) != (other.StaticInfo ?? string.Empty) || 
				   MemberHasParameters != other.MemberHasParameters) 
				   return false; 
			if (IsAnonymousMethodCall && AnonymousMethodCounter != other.AnonymousMethodCounter) 
				return false; 
			if (MemberIsGeneric) {
				if (MemberGenericArguments.Count != other.MemberGenericArguments.Count) 
					return false;
				for (int i = 0; i < MemberGenericArguments.Count; i++) {
					TypeInfo type1 = MemberGenericArguments[i]; 
					TypeInfo type2 = other.MemberGenericArguments[i]; 
					if (!type1.Equals(type2)) 
						return false; 
				}
			} 
			if (MemberHasParameters) {
				if (Parameters.Count != other.Parameters.Count) 
					return false; 
				for (int i = 0; i < Parameters.Count; i++) {
					ParameterInfo param1 = Parameters[i]; 
					ParameterInfo param2 = other.Parameters[i]; 
					if (!param1.Equals(param2))
						return false;
				}
			} 
			return true; 
		} 
		/// <summary>
		/// Strictest comparison: file, line, module, type, name, static text and the
		/// anonymous-method counter must agree, along with every generic argument and parameter by
		/// Equals. Null strings are compared as empty.
		/// </summary>
		public bool Equals(StackLineInfo other) { 
			if (other == null) 
				return false; 
			if ((FileName ?? string.Empty) != (other.FileName ?? string.Empty) || 
					LineNumber != other.LineNumber || 
					IsAnonymousMethodCall != other.IsAnonymousMethodCall || 
					(MemberName ?? string.Empty) != (other.MemberName ?? string.Empty) || 
					MemberIsGeneric != other.MemberIsGeneric || 
				   (Module ?? string.Empty) != (other.Module ?? string.Empty) ||
				   !(Type ?? TypeInfo.Empty).Equals(other.Type ?? TypeInfo.Empty) || 
				   (StaticInfo ?? string.Empty) != (other.StaticInfo ?? string.Empty) || 
				   MemberHasParameters != other.MemberHasParameters) 
				   return false; 
			// The counter tells apart anonymous methods in the same member, so it matters only
			// when both frames are anonymous.
			if (IsAnonymousMethodCall && AnonymousMethodCounter != other.AnonymousMethodCounter) 
				return false; 
			if (MemberIsGeneric) {
				if (MemberGenericArguments.Count != other.MemberGenericArguments.Count) 
					return false;
				for (int i = 0; i < MemberGenericArguments.Count; i++) {
					TypeInfo type1 = MemberGenericArguments[i]; 
					TypeInfo type2 = other.MemberGenericArguments[i]; 
					if (!type1.Equals(type2)) 
						return false; 
				}
			} 
			if (MemberHasParameters) {
				if (Parameters.Count != other.Parameters.Count) 
					return false; 
				for (int i = 0; i < Parameters.Count; i++) {
					ParameterInfo param1 = Parameters[i]; 
					ParameterInfo param2 = other.Parameters[i]; 
					if (!param1.Equals(param2))
						return false;
				}
			} 
			return true; 
		} 
		public override bool Equals(object obj) { 
			return Equals(obj as StackLineInfo); 
		} 
		/// <summary>
		/// Hash comes from the printed form, which includes the fields Equals checks.
		/// </summary>
		public override int GetHashCode() { 
			return ToString().GetHashCode(); 
		} 
		public override string ToString() { 
			if (!RefersToCode) 
				return StaticInfo; 
			StringBuilder sb = new StringBuilder(); 
			if (!String.IsNullOrEmpty(Module)) 
				sb.AppendFormat("{0}!", Module); 
			sb.AppendFormat("{0}.{1}", Type, MemberName); 
			if (IsAnonymousMethodCall) 
				sb.AppendFormat(".AnonymousMethod__{0}", AnonymousMethodCounter); 
			sb.AppendFormat("({0})", string.Join(", ", Parameters ?? Enumerable.Empty<ParameterInfo>())); 
			if (!String.IsNullOrEmpty(FileName)) 
				sb.AppendFormat(" in {0}", FileName); 
			if (LineNumber != null) 
				sb.AppendFormat(" line {0}", LineNumber); 
			return sb.ToString(); 
		} 
	} 
}
