/*
 * Helpers for a duplicate-code consolidation refactoring. They find projects and types in the
 * active CodeRush solution, strip text-command tags from generated names, make type and method
 * names unique, and configure a consolidation declaration from a ConsolidationPosition. The usual
 * flow is that SetupConsolidationPropertiesAccordingPosition fills in the declaration's kind,
 * namespace wrapping, type name and method name. ConsolidateCodeDifferences then runs the
 * code-difference passes and removes base qualifiers that would be wrong once the code lives in
 * the base class. Project lookup from a position goes through GetTargetProjectFromPos, which
 * prefers the project path over the project name.
 */
using System;
using System.Collections.Generic;
using System.Linq;


using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using DevExpress.ZenmeRix.Constants;
using SourceFileChangeResult = DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.ConsolidationResult;

namespace Refactor_Consolidation
{
    /// <summary>
    /// Stateless static helpers; the only shared data are the constants below, which the
    /// name-cleaning and lookup methods use to recognise and strip tags.
    /// </summary>
    class Helper
    {
        #region Constants

        /// <summary>
        /// Opening and closing markers of a MultiLink tag pair; RemoveMultiLink strips them from
        /// type and method names before those names are used for lookups.
        /// </summary>
        public const string MultiLinkStart =@"«MultiLink(";
        public const string MultiLinkEnd = @")»";
        public const string FieldStart = @"«FieldStart»";
        public const string FieldEnd = @"«FieldEnd»";


        /// <summary>
        /// Suffix that SetupConsolidationPropertiesAccordingPosition adds to a method name that
        /// doesn't already end with it, unless the declaration replaces an existing method.
        /// </summary>
        const string STR_Extracted = "Extracted";

        #endregion

        #region Internals

        /// <summary>
        /// Resolves the position's project, strips MultiLink tags from its type name, and returns
        /// the matching declaration. It returns null if the project or type is missing, or if the
        /// element isn't a TypeDeclaration.
        /// </summary>
        static TypeDeclaration GetTargetTypeDeclaration(ConsolidationPosition pos)
        {
            ProjectElement project = Helper.GetTargetProjectFromPos(pos);
            if (project == null)
                return null;
            ITypeElement targetType = Helper.FindTypeElementInProject(project, RemoveMultiLink(pos.TypeName));
            if (targetType == null)
                return null;

            return targetType.ToLanguageElement() as TypeDeclaration;            
        }

        /// <summary>
        /// Always returns a collection, empty when the declaration is null, so callers can test
        /// Count without a null check.
        /// </summary>
        static LanguageElementCollection GetBaseKeywordsFromDeclaration(LanguageElement consolidationDeclarationElement)
        {
            LanguageElementCollection LEC1 = new LanguageElementCollection();

            LanguageElement declaration = consolidationDeclarationElement;
            if (declaration == null)
                return LEC1;
            // The enumerator is filtered to BaseReferenceExpression, and the type test keeps only
            // elements that really are that class.
            foreach (LanguageElement LE in new ElementEnumerable(declaration, LanguageElementType.BaseReferenceExpression, true))
            {
                if (LE is BaseReferenceExpression)
                    LEC1.Add(LE);
            }
            return LEC1;
        }


        /// <summary>
        /// Cleans up the name from bounded text commands.Use restricted to clean names when the name is about to be used outside the consolidated declaration (effects methodname and type name)
        /// </summary>
        /// <param name="methodName">The method name, possibly containing text command tags</param>
        /// <returns>Method name without caret, anchor and field tags</returns>
        public static string CleanUpNameFromTextCommands(string methodName)
        {
            // Null or empty input comes back unchanged; otherwise every caret, block anchor,
            // FieldStart and FieldEnd tag is removed, wherever it appears.
            if (String.IsNullOrEmpty(methodName))
                return methodName;

            methodName = methodName.Replace(TextCommands.Caret, String.Empty);
            methodName = methodName.Replace(TextCommands.BlockAnchor, String.Empty);
            methodName = methodName.Replace(Helper.FieldStart, String.Empty);
            methodName = methodName.Replace(Helper.FieldEnd, String.Empty);

            return methodName;
        }

        /// <summary>
        /// Returns the name unchanged when the project or type can't be found, so a missing target
        /// never blocks naming.
        /// </summary>
        static string GetUniqueMethodName(ConsolidationPosition pos, string typeName, string methodName)
        {
            ProjectElement project = Helper.GetTargetProjectFromPos(pos);
            if (project == null)
                return methodName;
            ITypeElement targetType = Helper.FindTypeElementInProject(project, typeName);
            if (targetType == null)
                return methodName;

            string tmpMethodName = methodName;
            // The first pass tests the bare name; each taken candidate is replaced by the base
            // name plus the counter. For example, with Foo and Foo1 taken and Foo2 free, it tries
            // Foo, then Foo1, then returns Foo2.
            for (int i = 1; i < 100; i++)
            {
                if (targetType.FindMember(tmpMethodName, true) == null)
                {
                    return tmpMethodName;
                }
                  else
                    tmpMethodName = methodName + i.ToString();
            }
            // Reached only when Foo through Foo98 are all taken; Foo99 is then returned without
            // being tested.
            return tmpMethodName;
        }

        /// <summary>
        /// The three positions checked here put the consolidated code into a method of an existing
        /// class; every other position, including a null one, yields false.
        /// </summary>
        static bool IsMethodDeclarationExpected(ConsolidationPosition pos)
        {
            if (pos == null)
                return false;
            ConsolidatedDeclarationPosition dp = pos.DeclarationPos;

            return ( (dp == ConsolidatedDeclarationPosition.ReplacingMethod) || 
                        (dp == ConsolidatedDeclarationPosition.InCurrentClass) || 
                        (dp == ConsolidatedDeclarationPosition.InBaseClass));
        }

        /// <summary>
        /// Only a declaration placed in the base class needs its base qualifiers revisited; the
        /// other positions return at once.
        /// </summary>
        static void ConsolidateBaseKeywords(ConsolidationPosition pos, LanguageElement consolidationDeclarationElement, TypeDeclaration currentType)
        {
            if (pos.DeclarationPos != ConsolidatedDeclarationPosition.InBaseClass)
                return;
            LanguageElementCollection baseKWFromDeclaration = GetBaseKeywordsFromDeclaration(consolidationDeclarationElement);
            if (baseKWFromDeclaration == null || baseKWFromDeclaration.Count == 0)
                return;
            TypeDeclaration targetType = Helper.GetTargetTypeDeclaration(pos);
            if (targetType == null)
                return;
            foreach (LanguageElement LE in baseKWFromDeclaration)
            {
                BaseReferenceExpression baseRef = LE as BaseReferenceExpression;
                if (baseRef != null)
                    RemoveBaseKeywordIfRequired(targetType, baseRef, currentType);
            }
        }

        /// <summary>
        /// Resolves what each base-qualified member refers to, seen from the current type. If that
        /// member is declared in the target type, the base qualifier is dropped. Once the code
        /// moves into that type, a base prefix would point past it to its own base class.
        /// </summary>
        static void RemoveBaseKeywordIfRequired(TypeDeclaration targetType, BaseReferenceExpression baseReference, TypeDeclaration currentType)
        {
            if (targetType == null)
                return;
            if (baseReference == null)
                return;
            // The parent of the base keyword is the member access that it qualifies, such as
            // base.Foo; that whole expression is what gets resolved.
            LanguageElement unitExp = (LanguageElement)baseReference.Parent;
            if (unitExp == null)
                return;
            IMemberElement memDec = GetBaseMemberDeclaration(unitExp, currentType);
            if (memDec == null)
                return;
            ITypeElement baseType = memDec.ParentType;
            if (baseType == null)
                return;
            // Types are matched by full name, so a same-named type in another namespace doesn't
            // count.
            if (baseType.FullName == targetType.FullName)
                unitExp.RemoveNode(baseReference);
        }

        static IMemberElement GetBaseMemberDeclaration(LanguageElement memberReference, TypeDeclaration currentType)
        {
            if (memberReference == null)
                return null;
            // The lookup works on a clone so the real tree is never changed by resolution. Giving
            // the clone the original parent keeps the surrounding context available for
            // resolution.
            LanguageElement clonedETest = memberReference.Clone() as LanguageElement;
            clonedETest.SetParent(memberReference.Parent);
            // The enclosing method of the clone is re-parented to the current type during the lookup
            // and restored afterwards. The reference then resolves as if it were written inside that
            // type, not at its original location.
            LanguageElement memberRefMethodDec = clonedETest.GetParentMethodOrAccessor();
            LanguageElement originalMethodParent = memberRefMethodDec == null ? null : memberRefMethodDec.Parent;
            
            if (memberRefMethodDec != null)
                memberRefMethodDec.SetParent((LanguageElement)currentType);
            try
            {
                // GetDeclaration(false) is asked for the member; anything that isn't an
                // IMemberElement, such as an unresolved reference, comes back as null.
                return clonedETest.GetDeclaration(false) as IMemberElement;
            }
            finally
            {
                // Runs even if resolution throws, so the borrowed method is always put back under
                // its original parent.
                if (memberRefMethodDec != null)
                    memberRefMethodDec.SetParent(originalMethodParent);
            }
        }


        #endregion

        #region Project

        /// <summary>
        /// Matches the DTE project's full path against the solution's project file paths.
        /// </summary>
        public static ProjectElement GetProjectElement(EnvDTE.Project dteProject)
        {
            if (dteProject == null)
                return null;

            return GetTargetProjectByPath(dteProject.FullName);
        }


        /// <summary>
        /// Same path-based lookup, using the project's file name.
        /// </summary>
        public static ProjectElement GetProjectElement(VSProject vsProject)
        {
            if (vsProject == null)
                return null;
            return GetTargetProjectByPath(vsProject.FileName);

        }

        #endregion

        #region Consolidation Methods

        /// <summary>
        /// Scans every project of the active solution and returns the first one whose FilePath
        /// equals the given path exactly; it returns null when no solution is open or nothing
        /// matches.
        /// </summary>
        public static ProjectElement GetTargetProjectByPath(string projectPath)
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null) return null;
            foreach (ProjectElement project in solution.AllProjects)
            {
                if (project.FilePath == projectPath)
                    return project;
            }

            return null;
        }

        /// <summary>
        /// Search for  type element in project
        /// </summary>
        /// <returns>Type element in the project</returns>
        public static ITypeElement FindTypeElementInProject(string projectName, string typeFullName)
        {
            ProjectElement projectElement = Helper.GetProjectElementByName(projectName);
            return FindTypeElementInProject(projectElement, typeFullName);
        }


        /// <summary>
        /// A linear scan of the project's symbol table. Non-type symbols are skipped, and the first
        /// type whose FullName matches exactly wins, so callers must pass a fully qualified name.
        /// </summary>
        public static ITypeElement FindTypeElementInProject(ProjectElement projectElement, string typeFullName)
        {
            if (projectElement == null)
                return null;

            foreach (object ob in projectElement.ProjectSymbols.Values)
            {
                ITypeElement symbolTypeElement = ob as ITypeElement;
                if (symbolTypeElement != null)
                {
                    if (symbolTypeElement.FullName == typeFullName)
                        return symbolTypeElement;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns a declaration only if it is tied to a source file; a type without a FileNode
        /// yields null.
        /// </summary>
        public static TypeDeclaration FindTypeDeclarationInProject(string projectName, string typeFullName)
        {
            ITypeElement targetTypeElement = Helper.FindClassDeclarationInProject(projectName, typeFullName);
            if (targetTypeElement == null)
                return null;

            TypeDeclaration result = targetTypeElement.ToLanguageElement() as TypeDeclaration;
            if (result == null || result.FileNode == null)
                return null;
            return result;
        }



        /// <summary>
        /// search for  class in project
        /// </summary>
        /// <returns>TypeElement instance in the project</returns>
        public static ITypeElement FindClassDeclarationInProject(string projectName, string typeFullName)
        {
            ProjectElement projectElement = Helper.GetProjectElementByName(projectName);
            return FindTypeElementInProject(projectElement, typeFullName);
        }


        #endregion

        #region Misc utilities

        /// <summary>
        /// Null or empty text is returned as is; otherwise the MultiLink start and end markers are
        /// stripped by the CodeRush string utility.
        /// </summary>
        public static string RemoveMultiLink(string text)
        {
            if (String.IsNullOrEmpty(text))
                return text;
            CodeRush.StrUtil.RemoveTextTags(ref text, Helper.MultiLinkStart, Helper.MultiLinkEnd);
            return text;
        }

        /// <summary>
        /// Keeps the text after the last type access operator of the current language. With a dot
        /// operator, A.B.C gives C. A match at index 0 is ignored, so a name that starts with the
        /// operator is returned whole.
        /// </summary>
        public static string GetShortTypeName(string typeName)
        {
            if (String.IsNullOrEmpty(typeName))
                return String.Empty;
            string accessOP = CodeRush.Language.TypeAccessOperator;
            int lastPosOfAccessOprator = typeName.LastIndexOf(accessOP);
            if (lastPosOfAccessOprator > 0)
            {
                return typeName.Substring(lastPosOfAccessOprator + accessOP.Length);
            }
            return typeName;
        }

        /// <summary>
        /// Compares project names exactly and returns the first match, or null when no solution is
        /// open.
        /// </summary>
        public static ProjectElement GetProjectElementByName(string projectName)
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            if (solution == null)
                return null;
            foreach (ProjectElement project in solution.AllProjects)
            {
                if (project.Name == projectName)
                    return project;
            }
            return null;
        }

        /// <summary>
        /// The lookup order is: the special testing name, then the project path, then the project
        /// name; a position with none of these yields null.
        /// </summary>
        public static ProjectElement GetTargetProjectFromPos(ConsolidationPosition pos)
        {
            if (pos == null)
                return null;
            // This literal project name uses the active project instead of a solution lookup.
            if (pos.ProjectName == "$CONS%TESTING$")
                return CodeRush.Source.ActiveProject;

            if (!String.IsNullOrEmpty(pos.ProjectPath))
                return Helper.GetTargetProjectByPath(pos.ProjectPath);

            if (!String.IsNullOrEmpty(pos.ProjectName))
                return Helper.GetProjectElementByName(pos.ProjectName);

            return null;
        }



        /// <summary>
        /// The passes run in order: field references, recursive calls, type parameter references,
        /// then base keywords. The two ref flags are passed through to the first and third passes.
        /// </summary>
        public static void ConsolidateCodeDifferences(ConsolidationPosition pos, TypeDeclaration currentType, ConsolidationFileChangeResult consolidationResult, List<DuplicateCodeBlock> duplicateBlocks, int selectedBlockIndex, ref bool fieldParametersWereConsolidated, ref bool typeParametersWereConsolidated)
        {
            SourceFileChangeResult sourceFCR = consolidationResult.SourceResult;

            sourceFCR.CodeDifferences.ConsolidateFieldReferences(pos, ref fieldParametersWereConsolidated);
            sourceFCR.CodeDifferences.ConsolidateRecursiveCalls();
            sourceFCR.CodeDifferences.ConsolidateTypeParameterReferences(pos, ref typeParametersWereConsolidated);
            // The base keyword pass works on the declaration's element tree and only has an effect
            // for the base-class position.
            ConsolidateBaseKeywords(pos, consolidationResult.Declaration.Declaration, currentType);
        }


        /// <summary>
        /// The name is stripped of MultiLink tags and shortened, then checked against the project
        /// under the given namespace. On a clash, numbered variants are tried.
        /// </summary>
        public static string GetUniqueTypeName(string projectName, string typeName, string namespaceName)
        {
            ProjectElement project = Helper.GetProjectElementByName(projectName);
            string cleanTypeName = SourceFileExt.GetShortTypeName(project, RemoveMultiLink(typeName));
            string currTypeName = cleanTypeName;
            string fullTypeName = SourceFileExt.GetTypeFullName(project, namespaceName, currTypeName);

            ITypeElement foundType = Helper.FindTypeElementInProject(project, fullTypeName);
            // For example, if N.Foo exists but N.Foo1 does not, the loop stops at Foo1. After
            // Foo100 the loop ends and that name is used without another check.
            for (int i = 1; i < 101; i++)
            {
                if (foundType == null)
                    break;
                currTypeName = cleanTypeName + i.ToString();
                fullTypeName = SourceFileExt.GetTypeFullName(project, namespaceName, currTypeName);
                foundType = Helper.FindTypeElementInProject(project, fullTypeName);
            }
            // The result is wrapped back into a MultiLink so the name stays linked in the
            // generated text.
            return TextCommands.MultiLink(currTypeName);
        }


        /// <summary>
        /// Must run before the consolidation is applied. It writes the declaration's position,
        /// namespace, kind, type name and method name from pos.
        /// </summary>
        public static void SetupConsolidationPropertiesAccordingPosition(ConsolidationPosition pos, ConsolidationFileChangeResult consolidationResult)
        {
            ConsolidationDeclaration decalartionInfo = consolidationResult.Declaration;
            decalartionInfo.Position = pos.DeclarationPos;

            // The namespace is replaced only when both the position and the declaration already
            // have one; otherwise the declaration keeps its own value.
            if (!String.IsNullOrEmpty(pos.NamespaceName) && !String.IsNullOrEmpty(decalartionInfo.NamespaceName))
                decalartionInfo.NamespaceName = pos.NamespaceName;

            // Positions inside an existing class produce a method that needs no namespace wrapper;
            // the other positions wrap the declaration in a namespace.
            if (IsMethodDeclarationExpected(pos))
            {
                decalartionInfo.Type = ConsolidatedDeclarationType.Method;
                decalartionInfo.WrapNamespace = false;

            }
            else
            {
                decalartionInfo.WrapNamespace = true;
                if (pos.DeclarationPos == ConsolidatedDeclarationPosition.InNewMethod)
                    decalartionInfo.SetMethodPropertiesAccordingPosition(pos.DeclarationPos);
            }

            // The tag-free full name is kept here for the member lookup in GetUniqueMethodName,
            // while the declaration gets only the short name.
            string typeName = Helper.RemoveMultiLink(pos.TypeName);
          
            decalartionInfo.TypeName = Helper.GetShortTypeName(typeName);


            // A new class needs no method name, so setup ends here.
            if (pos.DeclarationPos == ConsolidatedDeclarationPosition.InNewClass)
            {
                decalartionInfo.Type = ConsolidatedDeclarationType.Class;
                return;
            }

            string methodName = Helper.CleanUpNameFromTextCommands(Helper.RemoveMultiLink(decalartionInfo.MethodName));

            // For example, Calculate becomes CalculateExtracted, and CalculateExtracted stays as
            // it is; a replacing method keeps its name.
            if (!methodName.EndsWith(STR_Extracted) && pos.DeclarationPos != ConsolidatedDeclarationPosition.ReplacingMethod)
                methodName += STR_Extracted;

            // Uniqueness is checked against the members of the target type, so the final name may
            // end with a number.
            decalartionInfo.MethodName = GetUniqueMethodName(pos, typeName, methodName);

        }

        /// <summary>
        /// Builds the generic full name with the library's own Helper (fully qualified to avoid
        /// this class), then shortens it; a null element gives an empty string.
        /// </summary>
        public static string GetGenericShortTypeName(ITypeElement typeElement)
        {
            if (typeElement == null)
                return String.Empty;

            return GetShortTypeName(DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Helper.GetGenericTypeFullName(typeElement));
        }
        #endregion
    }

    /// <summary>
    /// Option storage section and key names, each paired with the default value used for that
    /// consolidation engine option.
    /// </summary>
    class Defaults
    {
        #region Constants

        public const string SECTION_ConsolidationOptions = "ConsolidationEngineOptions";

        public const string KEY_MaximumNumberOfIntroducedParameters = "MaximumNumberOfIntroducedParameters";
        public const string KEY_MaximumNumberOfIntroducedTypeParameters = "MaximumNumberOfIntroducedTypeParameters";

        public const string KEY_LimitMaximumNumberOfIntroducedParameters = "LimitMaximumNumberOfIntroducedParameters";
        public const string KEY_LimitMaximumNumberOfIntroducedTypeParameters = "LimitMaximumNumberOfIntroducedTypeParameters";

        public const string KEY_IntroduceParameterObjectForIntroducedParameters = "IntroduceParameterObjectForIntroducedParameters";

        public const string KEY_MoveIntroducedTypeParametersInto = "MoveIntroducedTypeParametersInto";
        public const string KEY_DependencyMembersConsolidation = "DependencyMembersConsolidation";
        public const string KEY_MemberReferencesConsolidation = "MemberReferencesConsolidation";

        public const int MaximumNumberOfIntroducedParameters = 6;
        public const int MaximumNumberOfIntroducedTypeParameters = 3;

        public const bool LimitMaximumNumberOfIntroducedParameters = false;
        public const bool LimitMaximumNumberOfIntroducedTypeParameters = false;

        public const bool IntroduceParameterObjectForIntroducedParameters = false;


        public const MoveIntroducedTypeParametersInto MoveIntroducedTypeParametersIntoValue = MoveIntroducedTypeParametersInto.Methods;
        public const DependencyMembersConsolidation DependencyMembersConsolidationValue = DependencyMembersConsolidation.Parameterize;
        public const MemberReferencesConsolidation MemberReferencesConsolidationValue = MemberReferencesConsolidation.PassReferences;


        #endregion

    }

    /// <summary>
    /// Same short-name logic as Helper.GetShortTypeName, but the type access operator comes from an
    /// explicit language service and language ID instead of the current language.
    /// </summary>
    public static class LanguageServiceExt
    {
        public static string GetShortTypeName(this ILanguageService languageService, string languageID, string typeName)
        {
            // A null service returns the name untouched, even null, while an empty name gives
            // String.Empty.
            if (languageService == null) return typeName;
            if (String.IsNullOrEmpty(typeName))
                return String.Empty;
            string accessOP = languageService.GetTypeAccessOperator(languageID);
            int lastPosOfAccessOprator = typeName.LastIndexOf(accessOP);
            if (lastPosOfAccessOprator > 0)
            {
                return typeName.Substring(lastPosOfAccessOprator + accessOP.Length);
            }
            return typeName;
        }


        /// <summary>
        /// Joins namespace and type name with the language's access operator; with a dot, N and T
        /// give N.T. An empty namespace returns the type name alone.
        /// </summary>
        public static string GetTypeFullName(this ILanguageService languageService, string languageID, string namespaceName, string typeName)
        {
            string accessOP = languageService.GetTypeAccessOperator(languageID);
            if (!String.IsNullOrEmpty(namespaceName))
                return namespaceName + accessOP + typeName;
            return typeName;
        }
    }
}
