/*
 * Tidies a generated method syntax tree in two ways: it cleans up goto/label pairs and it renames
 * generated local variables. RetrieveGotosAndLabels groups every Goto and Label under its label
 * text. CleanupGotosAndLabels then deletes groups that have no goto, retargets switch-default
 * jumps, and gives the remaining groups numbered names through one shared names dictionary.
 * RenameLocalVariables collects name suggestions for each variable from its usage, its type and
 * optional PDB names, picks the highest-ranked one, and makes it unique against keywords, other
 * locals, parameters and the parent type's fields and properties. The remaining helpers attach
 * processed accessor bodies, merge cache entries and match specific call patterns.
 */
using System;
using System.Collections.Generic;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Decompiler.Pdb;

namespace DevExpress.ZenmeRix.Decompiler {
	public partial class InstructionProcessor {
		/// <summary>
		/// Succeeds only when the group has exactly one label, every goto lies in the same Switch,
		/// and that label is the block label of that switch's default Case. In that case the gotos
		/// are retargeted to the language's default keyword and the labels are removed.
		/// </summary>
		bool CheckSwitchDefault(List<LanguageElement> elements, int labelCount) {
			if(labelCount != 1)
				return false;
			Switch swtch = null;
			foreach(LanguageElement le in elements) {
				Goto ge = le as Goto;
				if(ge != null) {
					// Takes the nearest enclosing Switch. A single goto outside any switch rejects
					// the whole group.
					Switch innerSwitch = ge.GetParent(LanguageElementType.Switch) as Switch;
					if(innerSwitch == null)
						return false;
					if(swtch == null)
						swtch = innerSwitch;
					if(swtch != innerSwitch)
						return false;
				}
			}
			// A group with no gotos at all fails here, because no switch was recorded.
			if(swtch == null)
				return false;
			foreach(LanguageElement le in elements) {
				Label lb = le as Label;
				if(lb != null) {
					// The comparison is by reference, so a label in a different switch, or under a
					// switch that is not an AdvancedSwitch, fails here before asw is dereferenced.
					AdvancedSwitch asw = lb.GetParent(LanguageElementType.Switch) as AdvancedSwitch;
					if(asw != swtch)
						return false;
					Label switchLabel;
					if(asw.IsSwitchBlockLabel(lb.Name, out switchLabel) == false || switchLabel == null)
						return false;
					Case cs = switchLabel.GetParent(LanguageElementType.Case) as Case;
					if(cs == null || cs.IsDefault == false)
						return false;
				}
			}
			foreach(LanguageElement le in elements) {
				Goto ge = le as Goto;
				if(ge != null) {
					// Only C# and Visual Basic get a new target. The labels below are still
					// removed for any language.
					if(_LanguageID == ParserLanguageID.CSharp)
						ge.Label = "default";
					else if(_LanguageID == ParserLanguageID.VisualBasic)
						ge.Label = "Else";
				}
			}
			// Passing null as the label to keep.
			RemoveAllLabelsExceptOne(elements, null);
			return true;
		}
		/// <summary>
		/// For a single-label group, swaps every Goto for a CorrectGoto with the same label. The
		/// swap is made in the group list and in the tree, so later passes over the list see the
		/// same nodes as the tree.
		/// </summary>
		bool CheckOneLabel(List<LanguageElement> elements, int labelCount) {
			if(labelCount != 1)
				return false;
			for(int i = 0; i < elements.Count; i++) {
				Goto g = elements[i] as Goto;
				if(g != null) {
					Goto gotoReplacement = new CorrectGoto() { Label = g.Label };
					elements[i] = gotoReplacement;
					g.Parent.ReplaceNode(g, gotoReplacement);
				}
			}
			return true;
		}
		/// <summary>
		/// The order matters: a loop-start label is tried first, then a switch default, and only
		/// otherwise does the group get a generic "Label" name. Each earlier case returns, so a
		/// group is renamed at most once.
		/// </summary>
		void CleanLabels(List<LanguageElement> elements, int labelCount, Dictionary<string, List<LanguageElement>> names) {
			Label lbl = CheckLoopStart(elements, labelCount);
			if(lbl != null) {
				RemoveAllLabelsExceptOne(elements, lbl);
				CorrectLabelNames(elements, "LoopStart", names);
				return;
			}
			if(CheckSwitchDefault(elements, labelCount))
				return;
			CorrectLabelNames(elements, "Label", names);
		}
		/// <summary>
		/// Null entries are skipped. Elements that are neither Goto nor Label are left untouched.
		/// </summary>
		void RenameElements(List<LanguageElement> elements, string name) {
			foreach(LanguageElement el in elements) {
				if(el == null)
					continue;
				Goto gto = el as Goto;
				if(gto != null) {
					gto.Label = name;
					continue;
				}
				Label lb = el as Label;
				if(lb != null) {
					lb.Name = name;
					continue;
				}
			}
		}
		/// <summary>
		/// Example: the first group becomes "Label". A second group finds "Label" taken, so it
		/// becomes "Label2" and the earlier group is renamed "Label1" under a new key. A third
		/// group then finds no plain "Label" key and counts up past "Label1" and "Label2" to
		/// "Label3".
		/// </summary>
		void CorrectLabelNames(List<LanguageElement> elements, string prefix, Dictionary<string, List<LanguageElement>> names) {
			if(names.ContainsKey(prefix)) {
				RenameElements(elements, prefix + "2");
				names.Add(prefix + "2", elements);
				// Switches to the earlier group so its gotos and label are renamed as well, not
				// the new group's.
				elements = names[prefix];
				RenameElements(elements, prefix + "1");
				names.Remove(prefix);
				names.Add(prefix + "1", elements);
			} else {
				int i = 1;
				while(names.ContainsKey(prefix + i))
					i++;
				string needSuffix = i > 1 ? prefix + i : prefix;
				RenameElements(elements, needSuffix);
				names.Add(needSuffix, elements);
			}
		}
		void CleanupGotosAndLabels(Dictionary<string, List<LanguageElement>> gotosAndLabels) {
			// Local to each call, so label numbering starts again for every cleanup.
			Dictionary<string, List<LanguageElement>> names = new Dictionary<string, List<LanguageElement>>();
			foreach(KeyValuePair<string, List<LanguageElement>> kvp in gotosAndLabels) {
				bool inference = true;
				int gotoCount = 0, labelCount = 0;
				List<LanguageElement> elements = kvp.Value; ;
				for(int i = 0; i < elements.Count; i++) {
					LanguageElement element = elements[i];
					if(element == null)
						continue;
					if(element.ElementType == LanguageElementType.Goto) {
						gotoCount++;
						inference &= element is CorrectGoto;
					}
					if(element.ElementType == LanguageElementType.Label)
						labelCount++;
				}
				// A label that no goto targets is pointless, so every element of the group is
				// detached from its parent. Elements that are already parentless are skipped.
				if(gotoCount == 0) {
					for(int i = 0; i < elements.Count; i++) {
						LanguageElement element = elements[i];
						if(element == null || element.Parent == null)
							continue;
						element.Parent.RemoveNode(element);
					}
				} else {
					CleanLabels(elements, labelCount, names);
				}
			}
		}
		/// <summary>
		/// Walks the tree depth-first, keyed by label text, so a goto and its label land in the
		/// same list. Goto and Label nodes are recorded but not descended into.
		/// </summary>
		void RetrieveGotosAndLabels(LanguageElement root, Dictionary<string, List<LanguageElement>> gotosAndLabels) {
			for(int i = 0; i < root.NodeCount; i++) {
				LanguageElement element = root.Nodes[i] as LanguageElement;
				if(element.ElementType == LanguageElementType.Goto) {
					Goto g = (Goto)element;
					if(gotosAndLabels.ContainsKey(g.Label))
						gotosAndLabels[g.Label].Add(g);
					else
						gotosAndLabels.Add(g.Label, new List<LanguageElement>(new LanguageElement[] { g }));
				} else if(element.ElementType == LanguageElementType.Label) {
					Label lbl = (Label)element;
					if(gotosAndLabels.ContainsKey(lbl.Name))
						gotosAndLabels[lbl.Name].Add(lbl);
					else
						gotosAndLabels.Add(lbl.Name, new List<LanguageElement>(new LanguageElement[] { lbl }));
				} else if(element.NodeCount > 0)
					RetrieveGotosAndLabels(element, gotosAndLabels);
			}
		}
		/// <summary>
		/// True only if the member carries the CompilerGenerated attribute and every reference
		/// resolves to a field whose type, resolved if needed, is a delegate. An empty refs list
		/// passes once the attribute check holds.
		/// </summary>
		bool IsCachedDelegate(IMemberInfo member, ExpressionList refs) {
			if(member == null ||
				IsAttributeDefined(member, STR_SystemRuntimeCompilerServicesCompilerGenerated) == false)
				return false;
			foreach(Expression reference in refs) {
				IFieldInfo fieldInfo = _Cache.GetDeclaration(reference) as IFieldInfo;
				if(fieldInfo == null)
					return false;
				ITypeInfo type = fieldInfo.Type;
				if(type == null)
					return false;
				if(type.IsUnresolved)
					type = type.Resolve();
				if(type == null || type.IsDelegate == false)
					return false;
			}
			return true;
		}
		/// <summary>
		/// PDB names are read only when UsePDBSymbols is set and AssemblyPath is given. They are
		/// matched to _Variables by position, and a variable without a matching entry gets an empty
		/// suggestion, which AddPdbSuggestion ignores.
		/// </summary>
		void RenameLocalVariables() {
			if(_Variables == null || _Variables.Count == 0)
				return;
			List<string> names = null;
			if(UsePDBSymbols && string.IsNullOrEmpty(AssemblyPath) == false) {
				PdbHelper helper = new PdbHelper(AssemblyPath);
				names = helper.GetLocalVariablesNames(_MethodInfo);
			}
			for(int i = 0; i < _Variables.Count; i++) {
				string name = string.Empty;
				if(names != null && names.Count > i)
					name = names[i];
				RenameVariable(_Variables[i], name);
			}
		}
		/// <summary>
		/// Only variables still carrying the STR_VarPrefix name are renamed. Unreferenced ones are
		/// skipped unless they are InitializedUnusedVariable. Suggestions are gathered from usage
		/// first, then type, then PDB, and ChooseBestSuggestion decides among them.
		/// </summary>
		void RenameVariable(Variable variable, string pdbSuggestion) {
			if(variable.Name.StartsWith(STR_VarPrefix) == false)
				return;
			ExpressionList references = _Cache.GetReferences(variable);
			if(references.Count == 0 && variable is InitializedUnusedVariable == false)
				return;
			List<VariableNameSuggestion> nameSuggestions = GetNameSuggestions(variable, references);
			AddTypeNameSuggestion(nameSuggestions, variable);
			AddPdbSuggestion(nameSuggestions, pdbSuggestion);
			if(nameSuggestions.Count == 0)
				return;
			VariableNameSuggestion suggestion = ChooseBestSuggestion(nameSuggestions);
			if(suggestion == null)
				return;
			if(string.IsNullOrEmpty(suggestion.Name))
				return;
			// Starts at iterator 1, so the bare suggested name is tried before any numbered form.
			string newName = MakeUniqueName(suggestion.Name, 1, variable);
			variable.Name = newName;
			// Every reference gets the new name too, so the uses keep matching the declaration.
			for(int i = 0; i < references.Count; i++)
				references[i].Name = newName;
		}
		void AddPdbSuggestion(List<VariableNameSuggestion> suggestions, string pdbSuggestion) {
			// Names containing '$' are rejected.
			if(string.IsNullOrEmpty(pdbSuggestion) == false && pdbSuggestion.Contains("$") == false)
				suggestions.Add(new VariableNameSuggestion(pdbSuggestion, VariableSuggestionType.Pdb));
		}
		/// <summary>
		/// A name counts as a keyword only if it tokenizes to exactly one token whose category is
		/// "Keyword". Without a helper, nothing is a keyword.
		/// </summary>
		bool IsKeyword(string name, ITokenCategoryHelper helper) {
			if(helper == null) return false;
			TokenCollection tokens = helper.GetTokens(name);
			if(tokens.Count != 1) return false;
			return helper.GetTokenCategory(tokens[0]) == "Keyword";
		}
		bool IsKeyword(string name) {
			return IsKeyword(name, TokenCategoryHelperFactory.CreateHelper(_LanguageID));
		}
		/// <summary>
		/// Clashes with a field or property of the parent type restart MakeUniqueName with the next
		/// number. baseName strips the digits appended so far: at iterator 2, "count2" becomes
		/// "count", and the retry at iterator 3 tries "count3".
		/// </summary>
		string CheckForFieldsAndProperties(ITypeInfo parentType, string tempName, int iterator, Variable variableToRename) {
			if(string.IsNullOrEmpty(tempName) || parentType == null)
				return tempName;
			string baseName = iterator > 1 ? tempName.Substring(0, tempName.Length - iterator.ToString().Length) : tempName;
			for(int i = 0; i < parentType.Fields.Length; i++) {
				if(parentType.Fields[i].Name == tempName)
					return MakeUniqueName(baseName, iterator + 1, variableToRename);
			}
			for(int i = 0; i < parentType.Properties.Length; i++) {
				if(parentType.Properties[i].Name == tempName)
					return MakeUniqueName(baseName, iterator + 1, variableToRename);
			}
			return tempName;
		}
		/// <summary>
		/// Recurses with iterator + 1 until a candidate passes every check: not a keyword, not
		/// another local's name (the variable itself is ignored), not a parameter, and not a field
		/// or property name. Example: if "str" is taken, the candidate becomes "str2", then "str3".
		/// </summary>
		string MakeUniqueName(string newName, int iterator, Variable variableToRename) {
			string tempName = newName;
			if(iterator > 1)
				tempName += iterator.ToString();
			if(IsKeyword(tempName))
				return MakeUniqueName(newName, iterator + 1, variableToRename);
			for(int i = 0; i < _Variables.Count; i++) {
				Variable variable = _Variables[i];
				if(variable != variableToRename && variable.Name == tempName)
					return MakeUniqueName(newName, iterator + 1, variableToRename);
			}
			for(int i = 0; i < _MethodInfo.Parameters.Length; i++) {
				IParameterInfo parameter = _MethodInfo.Parameters[i];
				if(tempName == parameter.Name)
					return MakeUniqueName(newName, iterator + 1, variableToRename);
			}
			tempName = CheckForFieldsAndProperties(_MethodInfo.ParentType, tempName, iterator, variableToRename);
			return tempName;
		}
		/// <summary>
		/// Keeps the suggestion with the strictly highest VariableSuggestionType value, so ties
		/// keep the earliest. Later entries with empty names are ignored, but the first entry is
		/// the starting choice even when its name is empty, which RenameVariable checks afterward.
		/// </summary>
		VariableNameSuggestion ChooseBestSuggestion(List<VariableNameSuggestion> suggestions) {
			VariableNameSuggestion key = suggestions[0];
			for(int i = 1; i < suggestions.Count; i++) {
				if(suggestions[i].Type > key.Type && string.IsNullOrEmpty(suggestions[i].Name) == false)
					key = suggestions[i];
			}
			return key;
		}
		/// <summary>
		/// Builds the name recursively: arrays and pointers append "Arr" or "Ptr" to the suggestion
		/// for BaseType. Nullable appends "Null" to its first generic argument's name, so
		/// Nullable&lt;Int32&gt; gives "intNumNull".
		/// </summary>
		string GetTypeNameSuggestion(ITypeInfo type) {
			if(type == null) return string.Empty;
			if(type.IsArray)
				return GetTypeNameSuggestion(type.BaseType) + "Arr";
			if(type.IsPointer)
				return GetTypeNameSuggestion(type.BaseType) + "Ptr";
			if(DevExpress.CodeRush.StructuralParser.MetaDataHelper.IsNullable(type) && type.GenericArguments != null && type.GenericArguments.Length > 0)
				return GetTypeNameSuggestion(type.GenericArguments[0]) + "Null";
			string typeName = type.FullName;
			if(string.IsNullOrEmpty(typeName))
				return string.Empty;
			if(IsSimpleType(typeName))
				return GetSimpleTypeName(typeName);
			// indx > 0 leaves a name that starts with a dot whole. Otherwise only the part after
			// the last dot is kept, with its first letter lowercased, so
			// "System.Text.StringBuilder" gives "stringBuilder".
			int indx = typeName.LastIndexOf(".");
			if(indx > 0)
				typeName = typeName.Substring(indx + 1);
			typeName = FirstCharToLower(typeName);
			return typeName;
		}
		void AddTypeNameSuggestion(List<VariableNameSuggestion> suggestions, Variable variable) {
			ITypeInfo type = _Cache.GetDeclaration(variable.MemberTypeReference) as ITypeInfo;
			string suggestion = GetTypeNameSuggestion(type);
			if(string.IsNullOrEmpty(suggestion) == false)
				suggestions.Add(new VariableNameSuggestion(suggestion, VariableSuggestionType.Type));
		}
		/// <summary>
		/// Maps the names accepted by IsSimpleType to short forms. Any other name comes back
		/// unchanged.
		/// </summary>
		string GetSimpleTypeName(string typeName) {
			string name = typeName;
			if(typeName == STR_SystemString)
				name = "str";
			if(typeName == STR_SystemBoolean)
				name = "flag";
			if(typeName == "System.Int16")
				name = "shortNum";
			if(typeName == STR_SystemInt32)
				name = "intNum";
			if(typeName == "System.Int64")
				name = "longNum";
			if(typeName == "System.Decimal")
				name = "decimalNum";
			if(typeName == "System.Object")
				name = "obj";
			if(typeName == "System.Char")
				name = "ch";
			if(typeName == "System.Double")
				name = "dblNum";
			if(typeName == "System.Byte")
				name = "byteNum";
			return name;
		}
		void ReturnSimpleTypeNameSuggestion(string typeName, List<VariableNameSuggestion> suggestions) {
			string name = GetSimpleTypeName(typeName);
			suggestions.Add(new VariableNameSuggestion(name, VariableSuggestionType.Type));
		}
		bool IsSimpleType(string typeName) {
			return typeName == STR_SystemString ||
				typeName == STR_SystemInt32 ||
				typeName == "System.Object" ||
				typeName == "System.Char" ||
				typeName == "System.Int16" ||
				typeName == "System.Int64" ||
				typeName == "System.Decimal" ||
				typeName == "System.Double" ||
				typeName == "System.Byte" ||
				typeName == STR_SystemBoolean;
		}
		string FirstCharToLower(string typeName) {
			if(string.IsNullOrEmpty(typeName)) return typeName;
			string suggestion = typeName.Substring(0, 1);
			suggestion = suggestion.ToLower();
			if(typeName.Length == 1) return suggestion;
			return suggestion + typeName.Substring(1);
		}
		/// <summary>
		/// A "Get" prefix is dropped when something follows it: "GetValue" gives "Value", while
		/// "Get" stays as is. Otherwise a prefix ending in '_' at index 1 to 4 is dropped if the
		/// characters checked before it are lowercase, so "m_count" gives "count". An underscore at
		/// index 5 or later, a missing underscore, or a trailing underscore leaves the name
		/// unchanged.
		/// </summary>
		string RemovePrefixOrGet(string memberName) {
			if(string.IsNullOrEmpty(memberName))
				return memberName;
			int length = memberName.Length;
			if(memberName.StartsWith("Get") && length > 3)
				return memberName.Substring(3);
			int startIndex = memberName.IndexOf("_");
			if((startIndex >= 5) || (startIndex == -1) ||
				(startIndex == (length - 1)))
				return memberName;
			for(int i = 0; i < startIndex - 1; i++)
				if(char.IsLower(memberName[i]) == false)
					return memberName;
			return memberName.Substring(startIndex + 1);
		}
		/// <summary>
		/// Example: "GetValue" becomes "value".
		/// </summary>
		string GetMemberAssignmentSuggestion(string memberName) {
			memberName = RemovePrefixOrGet(memberName);
			return FirstCharToLower(memberName);
		}
		/// <summary>
		/// For each reference, the first matching rule adds at most one suggestion, so a variable
		/// can collect several, including duplicates. The catch check depends only on the variable,
		/// so a catch variable gets "ex" for each reference that is not a loop iterator.
		/// </summary>
		List<VariableNameSuggestion> GetNameSuggestions(Variable variable, ExpressionList references) {
			List<VariableNameSuggestion> suggestions = new List<VariableNameSuggestion>();
			for(int i = 0; i < references.Count; i++) {
				Expression reference = references[i];
				if(IsLoopIterator(reference))
					suggestions.Add(new VariableNameSuggestion("i", VariableSuggestionType.LoopIterator));
				else if(IsCatchVariable(variable))
					suggestions.Add(new VariableNameSuggestion("ex", VariableSuggestionType.UsageContext));
				else if(IsMethodCallArgument(reference)) {
					ParameterReferenceExpression p = reference as ParameterReferenceExpression;
					if(p != null && string.IsNullOrEmpty(p.ParameterName) == false)
						suggestions.Add(new VariableNameSuggestion(FirstCharToLower(p.ParameterName), VariableSuggestionType.Argument));
				} else if(IsMemberAssignment(reference)) {
					Assignment assignment = reference.Parent as Assignment;
					// Uses the name of the right-hand member access: "x = obj.Count" suggests
					// "count".
					suggestions.Add(new VariableNameSuggestion(GetMemberAssignmentSuggestion(assignment.Expression.Name), VariableSuggestionType.MemberAssignment));
				} else if(IsReturnTarget(reference))
					suggestions.Add(new VariableNameSuggestion("result", VariableSuggestionType.UsageContext));
			}
			return suggestions;
		}
		bool IsReturnTarget(Expression reference) {
			return reference != null && reference.Parent is Return;
		}
		bool IsMemberAssignment(Expression reference) {
			Assignment parentAssignment = reference.Parent as Assignment;
			if(parentAssignment == null) return false;
			// The variable must be the assignment target, not a value inside it.
			if(parentAssignment.LeftSide != reference) return false;
			if(parentAssignment.Expression == null) return false;
			return (parentAssignment.Expression.ElementType == LanguageElementType.MemberAccess ||
				parentAssignment.Expression is QualifiedElementReference);
		}
		/// <summary>
		/// A reference counts as an iterator only when it sits inside one of the incrementors of
		/// its nearest enclosing For.
		/// </summary>
		bool IsLoopIterator(Expression reference) {
			For forLoop = reference.GetParent(LanguageElementType.For) as For;
			if(forLoop == null || forLoop.Incrementors == null)
				return false;
			for(int i = 0; i < forLoop.Incrementors.Count; i++) {
				LanguageElement element = forLoop.Incrementors[i];
				if(reference.IsParentedBy(element))
					return true;
			}
			return false;
		}
		bool IsCatchVariable(Variable variable) {
			Catch catchBlock = variable.Parent as Catch;
			return catchBlock != null && catchBlock.ExceptionVariable == variable;
		}
		bool IsMethodCallArgument(Expression reference) {
			return reference is ParameterReferenceExpression;
		}
		/// <summary>
		/// A null cache adds nothing. Otherwise each entry is copied into _Cache.
		/// </summary>
		void AddCacheInfo(Dictionary<LanguageElement, IMetaDataInfo> cache) {
			if(cache == null)
				return;
			foreach(KeyValuePair<LanguageElement, IMetaDataInfo> kvp in cache)
				_Cache.Add(kvp.Key, kvp.Value);
		}
		/// <summary>
		/// The accessor body is built by processing the accessor method's instructions and then
		/// optimizing the tree. A null result leaves the accessor empty.
		/// </summary>
		void AddPropertyAccessor(IMethodInfo accessorInfo, ParserLanguageID languageID, PropertyAccessor accessor) {
			if(accessorInfo == null || accessor == null)
				return;
			LanguageElementCollection elements = ProcessInstructions(accessorInfo, languageID);
			elements = OptimizeSyntaxTree(elements);
			if(elements == null)
				return;
			foreach(LanguageElement el in elements)
				accessor.AddNode(el);
		}
		/// <summary>
		/// Follows the same steps as AddPropertyAccessor, for event accessor methods.
		/// </summary>
		void AddEventMethod(IMethodInfo methodInfo, ParserLanguageID languageID, EventAccessor acessor) {
			if(methodInfo == null || acessor == null)
				return;
			LanguageElementCollection elements = ProcessInstructions(methodInfo, languageID);
			elements = OptimizeSyntaxTree(elements);
			if(elements == null)
				return;
			foreach(LanguageElement el in elements)
				acessor.AddNode(el);
		}
		/// <summary>
		/// Resolves the call's qualifier through _Cache and passes the method info to
		/// IsThreadingMonitorEnterMethod. An unresolved or non-method qualifier gives false.
		/// </summary>
		internal bool IsThreadingMonitorEnterMethodCall(MethodCall enterCall) {
			if(enterCall == null)
				return false;
			MethodReferenceExpression m = enterCall.Qualifier as MethodReferenceExpression;
			if(m == null)
				return false;
			object mtd = _Cache.GetDeclaration(m);
			if(mtd == null)
				return false;
			return IsThreadingMonitorEnterMethod(mtd as IMethodInfo);
		}
		/// <summary>
		/// Moves backward past consecutive Label nodes. It returns -1 when nothing but labels
		/// precede the index, or the index unchanged when it is out of range.
		/// </summary>
		int SkipLabels(NodeList nodes, int index) {
			while(index >= 0 && index < nodes.Count && nodes[index] is Label)
				index--;
			return index;
		}
		/// <summary>
		/// Looks at the statement before index, skipping labels, for a pattern like "if
		/// (!d.TryGetValue(key, out switchVariable))" and returns the key expression. index is left
		/// at that If's position. The out argument is matched to switchVariable by name only.
		/// </summary>
		Expression RetrieveKeyReference(LanguageElement parent, ElementReferenceExpression switchVariable, ref int index) {
			index = SkipLabels(parent.Nodes, index - 1);
			If ifStatement = index >= 0 && index < parent.Nodes.Count ? parent.Nodes[index] as If : null;
			if(ifStatement == null)
				return null;
			LogicalInversion inversion = ifStatement.Condition as LogicalInversion;
			if(inversion == null)
				return null;
			MethodCallExpression methodCall = inversion.Expression as MethodCallExpression;
			if(methodCall == null || methodCall.Name != "TryGetValue")
				return null;
			ArgumentDirectionExpression argumentDirection = methodCall.Arguments[1] as ArgumentDirectionExpression;
			if(argumentDirection == null || argumentDirection.Expression == null || argumentDirection.Expression.Name != switchVariable.Name)
				return null;
			return methodCall.Arguments[0];
		}
	}
}
