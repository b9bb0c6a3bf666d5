/*
 * Turns a consolidation result into text edits, gathers them in a FileChangeCollection, and can
 * apply them to the solution. GetCallingSideChanges runs the steps in order. First, each calling
 * side's duplicate block is replaced by call code from the result. Where dependencies must move,
 * non-virtual members are rewritten as overrides. Then
 * ConsolidationOptions.UpdateLinesConsolidated sees those edits. Finally, when asked, inheritance
 * edits make the types listed in Structure derive from the consolidated type. Most properties
 * forward to the wrapped result, and ProjectPosition is the only value stored here.
 */
using System;
using System.IO;
using System.Collections.Specialized;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.ZenmeRix.Constants;
namespace Refactor_Consolidation
{
	public class ConsolidationFileChangeResult
	{
		/// <summary>
		/// The result every edit is built from. All forwarding properties read it, and
		/// TargetProjectLanguageId also writes into it.
		/// </summary>
		private ConsolidationResult _Result;
		public ConsolidationFileChangeResult(ConsolidationResult result)
		{
			_Result = result;
		}
		/// <summary>
		/// Adds an edit that inserts the declaration's code at its InsertionPoint. Nothing is added
		/// when there is no Declaration or its inner Declaration element is null. The trailing
		/// false is the addTextFields argument of the result's GetDeclarationCode.
		/// </summary>
		private void AddDeclarationChange(FileChangeCollection fileChangeCollection, TypeDeclaration currentType,
			ConsolidatedDeclarationPosition pos)
		{
			if (Declaration == null)
				return;
			if (Declaration.Declaration != null)
			{
				SourceFile sourceFile = CodeRush.Source.ActiveSolution.FindSourceFile(Declaration.FileName);
				string declarationCode = SourceResult.GetDeclarationCode(sourceFile, Declaration.InsertionPoint, currentType, pos, false);
				FileChange fileChange = new FileChange(Declaration.FileName, Declaration.InsertionPoint, declarationCode);
				fileChangeCollection.Add(fileChange);
			}
		}
		/// <summary>
		/// For each dependency of the calling side's duplicate block that the result says should
		/// move, this replaces the member's text with a regenerated copy marked override. Nothing
		/// happens when the declaration goes into a partial class or the target class. Members that
		/// are already virtual are left untouched.
		/// </summary>
		private void MakeDependenciesOverridden(FileChangeCollection fileChangeCollection, TypeDeclaration targetType,
			ConsolidationCallingSide callingSide, List<string> overriddenDependencies)
		{
			if (_Result.Declaration.Position == ConsolidatedDeclarationPosition.PartialClass || _Result.Declaration.Position == ConsolidatedDeclarationPosition.TargetClass)
				return;
			ITypeElement callingSideType = callingSide.ParentType;
			DuplicateCodeBlock originalBlock = callingSide.DuplicateBlock;
			IElementCollection dependencies = SourceResult.CodeDifferences.GetDependencies(originalBlock);
			if (dependencies == null)
				return;
			foreach (IElement element in dependencies)
			{
				Member languageElement = element.ToLanguageElement() as Member;
				if (ShouldMoveDependecy(callingSideType, languageElement))
				{
					// The key joins the full name and the signature, so overloads with the same
					// name stay distinct. The list is shared across all calling sides of one run,
					// so a member reached from two calling sides gets only one edit.
					string overridenDependencyKey = element.FullName + "/" + SignatureBuilder.GetSignature(element);
					if (overriddenDependencies.Contains(overridenDependencyKey))
						continue;
					if (!languageElement.IsVirtual)
					{
						string languageID = CodeRush.Language.GetLanguageID(element);
						CodeGen codeGen = CodeGenFactory.CreateCodeGen(languageID);
						// With no code generator for the language, the member is skipped and its
						// key is not recorded.
						if (codeGen == null)
							continue;
						// The range is taken from the original member, so the edit covers its
						// existing text. The clone is then changed, leaving the parsed tree as it
						// was.
						SourceRange range = languageElement.Range.Clone();
						languageElement = languageElement.Clone() as Member;
						languageElement.IsOverride = true;
						SetValidVisibility(languageElement);
						// While generating, the formatter keeps existing line breaks and white
						// space, so the rewritten member keeps its layout. These rules are set
						// only inside the using block.
						using (IRuleChanger ruleChanger = CodeRush.CodeStyle.Formatting.GetRuleChanger(ParserLanguage.FromString(languageID)))
						{
							ruleChanger.AddRuleValue("Keep existing line breaks", true);
							ruleChanger.AddRuleValue("Keep existing white space", true);
							codeGen.GenerateElement(languageElement);
						}
						string sourceCode = codeGen.Code.Code;
						// The trailing line terminator is dropped so the replacement does not add
						// a line break beyond the original range.
						if (CodeRush.StrUtil.EndsWithLineTerminator(sourceCode))
							sourceCode = CodeRush.StrUtil.RemoveLastLineTerminator(sourceCode);
						overriddenDependencies.Add(overridenDependencyKey);
						FileChange fileChange = new FileChange(callingSide.FileName, range, sourceCode);
						fileChangeCollection.Add(fileChange);
					}
				}
			}
		}
		/// <summary>
		/// Raises private to public on the member and, for properties, on each accessor. Other
		/// visibilities stay as they are. For example, a private property with a private setter
		/// becomes public with a public setter.
		/// </summary>
		private static void SetValidVisibility(Member memberElement)
		{
			if (memberElement.Visibility == MemberVisibility.Private)
				memberElement.Visibility = MemberVisibility.Public;
			Property property = memberElement as Property;
			if (property != null)
			{
				if (property.Getter != null && property.Getter.Visibility == MemberVisibility.Private)
					property.Getter.Visibility = MemberVisibility.Public;
				if (property.Setter != null && property.Setter.Visibility == MemberVisibility.Private)
					property.Setter.Visibility = MemberVisibility.Public;
			}
		}
		private bool ShouldMoveDependecy(ITypeElement callingSideType, Member memberElement)
		{
			return _Result.ShouldMoveDependecy(callingSideType, memberElement);
		}
		private void AddCallingSideChanges(TypeDeclaration targetType, FileChangeCollection fileChangeCollection)
		{
			AddCallingSideChanges(targetType, null, fileChangeCollection);
		}
		/// <summary>
		/// When an existing method is given, a calling side whose parent method is that very object
		/// (compared by reference) gets no edit.
		/// </summary>
		private void AddCallingSideChanges(TypeDeclaration targetType, Method existingMethodDeclaration, FileChangeCollection fileChangeCollection)
		{
			List<string> overriddenDependencies = new List<string>();
			if (CallingSides != null)
			{
				foreach (ConsolidationCallingSide callingSide in CallingSides)
				{
					IMethodElement callingSideMethod = callingSide.ParentMethod;
					if (existingMethodDeclaration != null && callingSideMethod != null && (object)callingSideMethod == (object)existingMethodDeclaration)
						continue;
					SourceFile sourceFile = FindSourceFile(callingSide.FileName);
					SourceRange range = callingSide.ReplaceRange;
					string targetProjectName = string.Empty;
					// For Basic with the InitialClass position, the declaration's project name
					// goes to qualifier simplification. Otherwise an empty string is passed.
					if (ProjectPosition == ConsolidatedDeclarationProjectPosition.InitialClass && ParserServices.LanguageService.IsBasic)
						targetProjectName = _Result.Declaration.ProjectName;
					// This runs before Reference is read, and the replacement text is built from
					// that reference.
					callingSide.SimplifyQualifiers(sourceFile, range.Start, Declaration, targetProjectName, existingMethodDeclaration != null);
					LanguageElement reference = callingSide.Reference;
					// A calling side without a reference gets neither a replacement nor dependency
					// overrides.
					if (reference != null)
					{
						string resultReference = _Result.GetCallingSideCode(callingSide, reference);
						FileChange fileChange = new FileChange(callingSide.FileName, range, resultReference);
						fileChangeCollection.Add(fileChange);
						MakeDependenciesOverridden(fileChangeCollection, targetType, callingSide, overriddenDependencies);
					}
				}
			}
		}
		public string GetDeclarationCode(SourceFile targetFile, SourcePoint targetPoint,
		                                 TypeDeclaration currentType, ConsolidatedDeclarationPosition pos,
		                                 bool addTextFields = true)
		{
			return _Result.GetDeclarationCode(targetFile, targetPoint, currentType, pos, addTextFields);
		}
		public FileChangeCollection GetCallingSideChanges(bool createAncestor)
		{
			return GetCallingSideChanges(null, createAncestor);
		}
		public FileChangeCollection GetCallingSideChanges(TypeDeclaration targetType, bool createAncestor)
		{
			return GetCallingSideChanges(targetType, null, createAncestor);
		}
		/// <summary>
		/// The collection is returned without being applied. UpdateLinesConsolidated sees only the
		/// calling-side edits, because ancestor edits are added after it.
		/// </summary>
		public FileChangeCollection GetCallingSideChanges(TypeDeclaration targetType, Method existingMethodDeclaration, bool createAncestor)
		{
			FileChangeCollection fileChangeCollection = new FileChangeCollection();
			AddCallingSideChanges(targetType, existingMethodDeclaration, fileChangeCollection);
			ConsolidationOptions.UpdateLinesConsolidated(fileChangeCollection);
			if (createAncestor)
				AddAncestorChanges(fileChangeCollection);
			return fileChangeCollection;
		}
		public void ChangeCallingSides(TypeDeclaration targetType, Method existingMethodDeclaration, bool createAncestor)
		{
			FileChangeCollection fileChangeCollection = GetCallingSideChanges(targetType, existingMethodDeclaration, createAncestor);
			CodeRush.File.ApplyChanges(fileChangeCollection, true, true);
		}
		public void ChangeCallingSides(TypeDeclaration targetType, bool createAncestor)
		{
			ChangeCallingSides(targetType, null, createAncestor);
		}
		/// <summary>
		/// For each Structure entry, each ancestor key is looked up as a type declaration. An edit
		/// is added when the type's primary ancestor cannot be resolved, or when it resolves to the
		/// declaration's ancestor name once RemoveMultiLink has been applied. The list of handled
		/// ancestors is reset for every entry.
		/// </summary>
		private void AddAncestorChanges(FileChangeCollection fileChangeCollection)
		{
			foreach (KeyValuePair<string, NameValueCollection> kvp in _Result.Structure)
			{
				string typeFullName = kvp.Key;
				NameValueCollection nvc = kvp.Value;
				List<string> addedTypesForChangeAncestor = new List<string>();
				foreach (string ancestor in nvc.Keys)
				{
					if (addedTypesForChangeAncestor.Contains(ancestor))
						continue;
					TypeDeclaration typeDeclaration = Helper.FindTypeDeclarationInProject(typeFullName, ancestor);
					if (typeDeclaration != null)
					{
						ITypeElement type = ParserServices.SourceTreeResolver.ResolveExpression(typeDeclaration.PrimaryAncestorType) as ITypeElement;
						if (type == null || DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Helper.GetGenericTypeFullName(type) == Helper.RemoveMultiLink(_Result.Declaration.AncestorName))
						{
							addedTypesForChangeAncestor.Add(ancestor);
							AddAppropriateAncestorChange(fileChangeCollection, ancestor, typeDeclaration);
						}
					}
				}
			}
		}
		private void AddAppropriateAncestorChange(FileChangeCollection fileChangeCollection, string typeFullName, TypeDeclaration typeDeclaration)
		{
			if (typeDeclaration == null)
				return;
			FileChange fileChange = null;
			string fileName;
			SourceRange ancestorNameRange;
			// A recorded AncestorChange means an existing ancestor name range is replaced, keeping
			// type arguments. Otherwise a new inheritance clause is built at the type name without
			// type arguments. The language service places it on a clone carrying the calling
			// side's type parameters.
			if (HasAncestorChange(typeFullName, out fileName, out ancestorNameRange))
			{
				string resultAncestorName = GetAncestorNameForInheritance(FindSourceFile(fileName), typeDeclaration, SourcePoint.Empty, false);
				fileChange = new FileChange(fileName, ancestorNameRange, resultAncestorName);
			}
			else
			{
				string resultAncestorName = GetAncestorNameForInheritance(typeDeclaration.FileNode, typeDeclaration,
				                                                              typeDeclaration.NameRange.Start, true);
				TypeDeclaration type = GetTypeForAncestor(typeDeclaration);
				SourcePoint start;
				string typeText;
				CodeRush.Language.GetTypeInheritanceArgs(type, resultAncestorName, out start, out typeText);
				// No edit is made when the language service returns empty text or an empty start
				// point.
				if (!string.IsNullOrEmpty(typeText) && !start.IsEmpty)
					fileChange = new FileChange(typeDeclaration.FileNode.Name, start, typeText);
			}
			if (fileChange != null)
				fileChangeCollection.Add(fileChange);
		}
		/// <summary>
		/// Returns a clone whose generic modifier has one type parameter named after each
		/// calling-side type argument. The clone keeps the original modifier's range, or
		/// SourceRange.Empty when there is none.
		/// </summary>
		private TypeDeclaration GetTypeForAncestor(TypeDeclaration typeDeclaration)
		{
			TypeDeclaration clone = typeDeclaration.Clone() as TypeDeclaration;
			TypeReferenceExpressionCollection typeArguments = GetÑallingSideTypeDeclarationTypeArguments(typeDeclaration);
			TypeParameterCollection typeParameters = new TypeParameterCollection();
			foreach (TypeReferenceExpression typeArgument in typeArguments)
				typeParameters.Add(new TypeParameter(typeArgument.Name));
			GenericModifier genericModifier = null;
			SourceRange range = typeDeclaration.GenericModifier != null ? typeDeclaration.GenericModifier.Range : SourceRange.Empty;
			genericModifier = new GenericModifier(typeParameters, range);
			clone.SetGenericModifier(genericModifier);
			return clone;
		}
		/// <summary>
		/// The first AncestorChange with a matching TypeFullName wins. With no match, the outputs
		/// are an empty file name and SourceRange.Empty.
		/// </summary>
		private bool HasAncestorChange(string typeFullName, out string fileName, out SourceRange ancestorNameRange)
		{
			fileName = string.Empty;
			ancestorNameRange = SourceRange.Empty;
			foreach (AncestorChange ancestorChange in _Result.AncestorChanges)
			{
				if (ancestorChange.TypeFullName == typeFullName)
				{
					fileName = ancestorChange.FileName;
					ancestorNameRange = ancestorChange.AncestorNameRange;
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Returns null when no solution is active. Callers pass that null on, and
		/// GetAncestorNameForInheritance then skips namespace stripping.
		/// </summary>
		private SourceFile FindSourceFile(string fileName)
		{
			SolutionElement solution = CodeRush.Source.ActiveSolution;
			if (solution == null)
				return null;
			return solution.FindSourceFile(fileName);
		}
		/// <summary>
		/// Joins with the language's type access operator. For example, "N" and "T" give "N.T" in
		/// C#, and an empty namespace gives "T" alone.
		/// </summary>
		private string GetTypeFullName(string namespaceName, string typeName)
		{
			if (!string.IsNullOrEmpty(namespaceName))
				return namespaceName + CodeRush.Language.TypeAccessOperator + typeName;
			return typeName;
		}
		/// <summary>
		/// Starts from the declaration's full type name and appends the calling side's type
		/// arguments unless building a fresh clause. It strips namespaces as seen from the target
		/// file, at the point if one is given. It then drops the remaining qualifier when it equals
		/// the type's own namespace or a using entry. For example, "A.B.Base" for a type inside
		/// namespace "A.B" becomes "Base", and the simple name is wrapped as a multi-link.
		/// </summary>
		private string GetAncestorNameForInheritance(SourceFile targetFile, TypeDeclaration sourceTypeToInherit, SourcePoint targetPoint, bool isClearInheritanceNoBaseTypes)
		{
			string resultAncestorName = _Result.Declaration.TypeFullName;
			string genericModifierCode = string.Empty;
			if (!isClearInheritanceNoBaseTypes)
			{
				TypeReferenceExpressionCollection typeArguments = GetÑallingSideTypeDeclarationTypeArguments(sourceTypeToInherit);
				if (typeArguments != null && typeArguments.Count > 0)
				{
					TypeReferenceExpression typeReferenceExpression = new TypeReferenceExpression(resultAncestorName, typeArguments, SourceRange.Empty);
					resultAncestorName = CodeRush.Language.GenerateExpressionCode(typeReferenceExpression);
				}
			}
			string strippedName = string.Empty;
			if (targetFile != null)
			{
				if (targetPoint.IsEmpty)
					strippedName = CodeRush.Source.StripNamespace(targetFile, resultAncestorName);
				else
					strippedName = CodeRush.Source.StripNamespace(targetFile, targetPoint, resultAncestorName);
			}
			else
				strippedName = resultAncestorName;
			string resultNamespace = string.Empty;
			Namespace parentNamespace = sourceTypeToInherit.GetParentNamespace();
			if (parentNamespace != null)
				resultNamespace = parentNamespace.FullName;
			string accessOperator = CodeRush.Language.TypeAccessOperator;
			int lastNamespaceNamePartIndex = strippedName.LastIndexOf(accessOperator);
			// Only a separator after the first character counts as a qualifier. A name without one
			// goes straight to the multi-link branch.
			if (lastNamespaceNamePartIndex > 0)
			{
				string namespaceNamePart = strippedName.Substring(0, lastNamespaceNamePartIndex);
				if (resultNamespace == namespaceNamePart || HasUsing(targetFile, namespaceNamePart))
					namespaceNamePart = string.Empty;
				string usedPart = strippedName.Substring(lastNamespaceNamePartIndex + accessOperator.Length);
				if (isClearInheritanceNoBaseTypes)
					strippedName = RemoveGenericModifierFromName(genericModifierCode, strippedName);
				if (!string.IsNullOrEmpty(namespaceNamePart))
					strippedName = namespaceNamePart + accessOperator + TextCommands.MultiLink(usedPart);
				else
					strippedName = TextCommands.MultiLink(usedPart);
			}
			else
			{
				if (isClearInheritanceNoBaseTypes)
					strippedName = RemoveGenericModifierFromName(genericModifierCode, strippedName);
				strippedName = TextCommands.MultiLink(strippedName);
			}
			return strippedName;
		}
		private bool HasUsing(SourceFile targetFile, string namespaceNamePart)
		{
			if (targetFile == null)
				return false;
			// A match needs exact string equality with a using entry. A null file never matches.
			foreach (object item in targetFile.UsingList)
				if ((string)item == namespaceNamePart)
					return true;
			return false;
		}
		/// <summary>
		/// Returns the type arguments of the first calling side whose parent type has the same full
		/// name. It returns an empty collection when the declaration is null or nothing matches.
		/// </summary>
		private TypeReferenceExpressionCollection GetÑallingSideTypeDeclarationTypeArguments(TypeDeclaration typeDeclaration)
		{
			TypeReferenceExpressionCollection result = new TypeReferenceExpressionCollection();
			if (typeDeclaration == null)
				return result;
			foreach (ConsolidationCallingSide callingSide in CallingSides)
			{
				ITypeElement parentType = callingSide.ParentType;
				if (parentType != null && ((IElement)parentType).FullName == typeDeclaration.FullName)
				{
					return callingSide.TypeDeclarationTypeArguments;
				}
			}
			return result;
		}
		/// <summary>
		/// Removes the suffix only when it is non-empty and present. For example, "Base&lt;T&gt;"
		/// with "&lt;T&gt;" gives "Base".
		/// </summary>
		private static string RemoveGenericModifierFromName(string genericModifierCode, string resultAncestorName)
		{
			if (!string.IsNullOrEmpty(genericModifierCode) && resultAncestorName.EndsWith(genericModifierCode))
				return resultAncestorName.Substring(0, resultAncestorName.Length - genericModifierCode.Length);
			return resultAncestorName;
		}
		public bool CanApply
		{
			get { return _Result.CanApply; }
		}
		public ConsolidationDeclaration Declaration
		{
			get { return _Result.Declaration; }
		}
		public List<ConsolidationCallingSide> CallingSides
		{
			get { return _Result.CallingSides; }
		}
		public List<ConsolidationPosition> AvailablePositions
		{
			get { return _Result.AvailablePositions; }
		}
		public List<string> SourceProjects
		{
			get { return _Result.SourceProjects; }
		}
		public int BlocksCount
		{
			get { return _Result.BlocksCount; }
		}
		public List<string> BlockTypeFullNames
		{
			get { return _Result.BlockTypeFullNames; }
		}
		public Dictionary<string, NameValueCollection> Structure
		{
			get { return _Result.Structure; }
		}
		public ConsolidationUnavailableReason UnavailableReason
		{
			get { return _Result.UnavailableReason; }
		}
		public bool HasAncestorDependencies
		{
			get { return _Result.HasAncestorDependencies; }
		}
		/// <summary>
		/// Exposes the wrapped result itself, which the private methods use for code differences
		/// and declaration code.
		/// </summary>
		public ConsolidationResult SourceResult
		{
			get { return _Result; }
		}
		public IElement OriginalBlockMethod
		{
			get { return _Result.OriginalBlockMethod; }
		}
		/// <summary>
		/// Read by AddCallingSideChanges to decide whether Basic calling sides receive the target
		/// project name.
		/// </summary>
		public ConsolidatedDeclarationProjectPosition ProjectPosition { get; set; }
		/// <summary>
		/// The setter writes through to the wrapped result, so anyone holding the same result sees
		/// the change.
		/// </summary>
		public string TargetProjectLanguageId
		{
			get { return _Result.TargetProjectLanguageID; }
			set { _Result.TargetProjectLanguageID = value; }
		}
	}
}
