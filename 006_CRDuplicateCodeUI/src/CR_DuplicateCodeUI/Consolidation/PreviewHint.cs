/*
 * Turns a chosen consolidation position and its result into a preview diagram.
 * PreparePreviewDocument fills a ConsolidationDocument with project and class shapes taken from
 * the result's Structure map, which maps each project name to class full names; the number of
 * values under a class key becomes that class's code sample count. PreparePreviewHint then wraps
 * the document in a hint sized to its measured drawing. The target class is marked and may be
 * flagged new, and for ancestor positions the other classes are attached to it as descendants. A
 * small extension method gathers an element's child nodes.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using Refactor_Consolidation.ConsolidationHint;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication;
using Refactor_Consolidation;
using Helper = Refactor_Consolidation.Helper;
namespace CR_DuplicateCodeUI.Consolidation {
    /// <summary>
    /// Caption and description strings for the wizard choice.
    /// </summary>
    public class UIConstants {
        public const string STR_WizardCaption = "to another position...";
        public const string STR_WizardDescription = "Shows code consolidation wizard with other available positions.";
    }
    public static class LanguageElementCollectionExtensions {
        /// <summary>
        /// Adds each child node of element whose type is not in skipTypes; a null skipTypes skips
        /// nothing. On the first Block child it recurses into that block's nodes and returns, so
        /// siblings after the block are never added.
        /// </summary>
        public static void AddNodesOfElement(this LanguageElementCollection resultCollection, LanguageElement element, params LanguageElementType[] skipTypes) {
            foreach(LanguageElement node in element.Nodes) {
                bool skip = false;
                if(skipTypes != null) {
                    foreach(LanguageElementType item in skipTypes) {
                        if(node.ElementType == item) {
                            skip = true;
                            break;
                        }
                    }
                }
                if(skip)
                    continue;
                if(node is Block) {
                    AddNodesOfElement(resultCollection, node, skipTypes);
                    return;
                }
                resultCollection.Add(node);
            }
        }
    }
    public static class PreviewHelper {
        /// <summary>
        /// Classes shown per project before the rest collapse into a single "(+ N more)" shape.
        /// </summary>
        const int _MaxPreviewDescendents = 4;
        #region PreviewDocument Helpers
        /// <summary>
        /// Adds every project other than the target to the document's second row, each with its
        /// classes in its own first row. When isDescendant is set, every shape added, the summary
        /// included, also hangs under targetClass.
        /// </summary>
        static void AddChildProjects(ConsolidationDocument document, Dictionary<string, NameValueCollection> structure, string targetProjectName, ClassShape targetClass, bool isDescendant) {
            foreach(KeyValuePair<string, NameValueCollection> collection in structure) {
                string projName = collection.Key;
                if(targetProjectName == projName)
                    continue;
                ProjectShape language = new ProjectShape();
                language.Name = projName;
                NameValueCollection nvc = collection.Value;
                // Example: 6 classes give count 2, so indexes 0 to 3 appear by name and index 4
                // appears as "(+ 2 more)" before the loop breaks. With 4 or fewer classes the
                // summary never appears and count is unused.
                int count = nvc.Keys.Count - _MaxPreviewDescendents;
                for(int i = 0; i < nvc.Keys.Count; i++) {
                    string classFullName = nvc.Keys[i];
                    string[] classes = nvc.GetValues(classFullName);
                    string shortName = Helper.GetShortTypeName(classFullName);
                    bool displayed = i < _MaxPreviewDescendents;
                    ClassShape shape;
                    if(i < _MaxPreviewDescendents)
                        shape = new ClassShape() { Name = shortName, CodeSampleCount = classes.Length };
                    else
                        shape = new ClassShape() { Name = string.Format("(+ {0} more)", count) };
                    if(targetClass != null & isDescendant)
                        targetClass.AddDecendant(shape);
                    language.AddRow1(shape);
                    // The summary shape is added before breaking, so it is always the last shape
                    // of the project.
                    if(!displayed)
                        break;
                }
                document.AddRow2(language);
            }
        }
        /// <summary>
        /// Adds every project to the document's first row. The target project gets the new target
        /// shape in its first row with its own classes in its second row, while other projects list
        /// their classes in their first row. If no project name matches targetProjectName,
        /// AddTargetNewProject builds a separate target project and that shape is returned.
        /// </summary>
        static ClassShape AddExistingTargetProjects(ConsolidationDocument document, string targetProjectName, string typeName, Dictionary<string, NameValueCollection> structure,
            bool isDescendant, bool isNewClass, bool isNewProject) {
            bool targetProjectFound = false;
            bool targetClassAdded = false;
            ClassShape targetClass = null;
            foreach(KeyValuePair<string, NameValueCollection> collection in structure) {
                string projName = collection.Key;
                ProjectShape language = new ProjectShape();
                language.Name = projName;
                bool positionIsTarget = false;
                if(!targetClassAdded && targetProjectName == projName) {
                    // The target shape starts with one code sample, unlike AddTargetNewProject,
                    // which counts same-named classes.
                    targetClass = new ClassShape() { Name = typeName, IsTarget = true, CodeSampleCount = 1, IsNew = isNewClass };
                    language.AddRow1(targetClass);
                    positionIsTarget = true;
                }
                if(targetProjectName == projName)
                    targetProjectFound = true;
                NameValueCollection nvc = collection.Value;
                int count = nvc.Keys.Count - _MaxPreviewDescendents;
                for(int i = 0; i < nvc.Keys.Count; i++) {
                    string classFullName = nvc.Keys[i];
                    string[] classes = nvc.GetValues(classFullName);
                    bool displayed = i < _MaxPreviewDescendents;
                    ClassShape shape;
                    if(i < _MaxPreviewDescendents)
                        shape = new ClassShape() { Name = Helper.GetShortTypeName(classFullName), CodeSampleCount = classes.Length };
                    else
                        shape = new ClassShape() { Name = string.Format("(+ {0} more)", count) };
                    // targetClass persists across iterations, so classes of projects enumerated
                    // after the target project also become descendants; those enumerated before it
                    // do not.
                    if(targetClass != null & isDescendant)
                        targetClass.AddDecendant(shape);
                    if(positionIsTarget)
                        language.AddRow2(shape);
                    else
                        language.AddRow1(shape);
                    if(!displayed)
                        break;
                }
                targetClassAdded = targetClass != null;
                document.AddRow1(language);
            }
            if(!targetProjectFound)
                targetClass = AddTargetNewProject(document, structure, targetProjectName, typeName, isDescendant, isNewClass, isNewProject);
            return targetClass;
        }
        /// <summary>
        /// Builds a project shape with the target class in its first row, and, from the project
        /// named projectName, every other class in its second row with no four-class cap. The
        /// project is flagged new from isNewProject and added to the document's first row. Classes
        /// whose short name equals typeName are left out because they are counted into the target's
        /// sample count instead.
        /// </summary>
        static ClassShape AddTargetNewProject(ConsolidationDocument document, Dictionary<string, NameValueCollection> structure, string projectName, 
            string typeName, bool isDescendant, bool isNewClass, bool isNewProject) {
            int count = GetTargetClassCodeBlocksCount(structure, projectName, typeName);
            ClassShape targetShape = new ClassShape() { Name = typeName, IsTarget = true, CodeSampleCount = count, IsNew = isNewClass };
            ProjectShape language = new ProjectShape();
            language.IsNew = isNewProject;
            language.Name = projectName;
            language.AddRow1(targetShape);
            foreach(KeyValuePair<string, NameValueCollection> collection in structure) {
                if(collection.Key == projectName) {
                    NameValueCollection nvc = collection.Value;
                    foreach(string classFullName in nvc.Keys) {
                        string name = Helper.GetShortTypeName(classFullName);
                        if(typeName == name)
                            continue;
                        string[] classes = nvc.GetValues(classFullName);
                        ClassShape shape = new ClassShape() { Name = name, CodeSampleCount = classes.Length };
                        if(targetShape != null & isDescendant)
                            targetShape.AddDecendant(shape);
                        language.AddRow2(shape);
                    }
                }
            }
            document.AddRow1(language);
            return targetShape;
        }
        /// <summary>
        /// Starts at 1 and adds one for each class in projectName whose short name equals typeName;
        /// for example, two matches give 3.
        /// </summary>
        static int GetTargetClassCodeBlocksCount(Dictionary<string, NameValueCollection> structure, string projectName, string typeName) {
            int count = 1;
            foreach(KeyValuePair<string, NameValueCollection> kvp in structure)
                if(kvp.Key == projectName)
                    foreach(string className in kvp.Value.Keys)
                        if(typeName == Helper.GetShortTypeName(className))
                            count++;
            return count;
        }
        #endregion
        /// <summary>
        /// These four project positions select the layout in which the target project is drawn on
        /// its own, followed by all other projects.
        /// </summary>
        static bool IsTargetExternalProject(ConsolidationPosition position) {
            return position.ProjectPos == ConsolidatedDeclarationProjectPosition.BuildSystem_BuildFile ||
                position.ProjectPos == ConsolidatedDeclarationProjectPosition.LanguageAssembly_BuildFile ||
                position.ProjectPos == ConsolidatedDeclarationProjectPosition.LanguageAssembly_Projects ||
                position.ProjectPos == ConsolidatedDeclarationProjectPosition.Assembly_BuildFile;
        }
        /// <summary>
        /// Type and ancestor names pass through RemoveMultiLink and are shortened before display.
        /// </summary>
        public static ConsolidationDocument PreparePreviewDocument(ConsolidationPosition pos, ConsolidationFileChangeResult consolidationResult) {
            ConsolidationDocument document = new ConsolidationDocument();
            string typeName = Helper.GetShortTypeName(Helper.RemoveMultiLink(pos.TypeName));
            string ancestorName = Helper.GetShortTypeName(Helper.RemoveMultiLink(consolidationResult.Declaration.AncestorName));
            int blocksCount = consolidationResult.BlocksCount;
            Dictionary<string, NameValueCollection> structure = consolidationResult.Structure;
            string projectName = pos.ProjectName;
            ConsolidatedDeclarationPosition declarPosition = pos.DeclarationPos;
            // Declaration positions not listed here leave the document empty.
            switch(declarPosition) {
                case ConsolidatedDeclarationPosition.DifferentClass:
                    // With 3 blocks the target class shows 4 code samples.
                    ClassShape pastePositionType = new ClassShape() { Name = typeName, IsTarget = true, CodeSampleCount = blocksCount + 1 };
                    document.AddRow1(pastePositionType);
                    break;
                case ConsolidatedDeclarationPosition.Ancestor:
                case ConsolidatedDeclarationPosition.HelperClass:
                case ConsolidatedDeclarationPosition.NewHelperClass:
                case ConsolidatedDeclarationPosition.NewAncestor:
                case ConsolidatedDeclarationPosition.MethodCandidate: {
                        // Only BuildSystem_BuildFile marks the project as new, although
                        // IsTargetExternalProject accepts three more positions.
                        bool createNewProject = pos.ProjectPos == ConsolidatedDeclarationProjectPosition.BuildSystem_BuildFile;
                        bool isClassNew = pos.DeclarationPos == ConsolidatedDeclarationPosition.NewHelperClass || pos.DeclarationPos == ConsolidatedDeclarationPosition.NewAncestor;
                        // Only ancestor positions attach the other classes to the target as
                        // descendants.
                        bool isDescendant = pos.DeclarationPos == ConsolidatedDeclarationPosition.Ancestor || pos.DeclarationPos == ConsolidatedDeclarationPosition.NewAncestor;
                        ClassShape targetClass = null;
                        if(IsTargetExternalProject(pos)) {
                            targetClass = AddTargetNewProject(document, structure, projectName, typeName, isDescendant, isClassNew, createNewProject);
                            AddChildProjects(document, structure, projectName, targetClass, isDescendant);
                        }
                        else
                            targetClass = AddExistingTargetProjects(document, projectName, typeName, structure, isDescendant, isClassNew, createNewProject);
                        // For a new ancestor whose existing base is a class found by FindType,
                        // that base is drawn as a referenced shape with the target as its
                        // descendant. A lookup that finds no class adds nothing.
                        if(pos.DeclarationPos == ConsolidatedDeclarationPosition.NewAncestor) {
                            ClassShape helper = targetClass;
                            if(consolidationResult.Declaration.IsAncestorInsideAssembly) {
                                ITypeElement type = CodeRush.Source.FindType(consolidationResult.Declaration.AncestorName);
                                if(type != null && type.ElementType == LanguageElementType.Class) {
                                    ClassShape ancestor = new ClassShape() { Name = ancestorName, IsReferenced = true };
                                    if(helper != null)
                                        ancestor.AddDecendant(helper);
                                    document.Ancestor = ancestor;
                                }
                            }
                        }
                        // Only the file-name part of the active solution's name is shown.
                        document.SolutionName = Path.GetFileName(CodeRush.Source.ActiveSolution.Name);
                    }
                    break;
            }
            return document;
        }
        /// <summary>
        /// Measures the document with a Graphics created from the hint itself, disposes it right
        /// away, and makes the hint two pixels larger than the measured size in each direction.
        /// </summary>
        public static ConsolidationPreviewHint PreparePreviewHint(ConsolidationDocument document) {
            ConsolidationPreviewHint hint = new ConsolidationPreviewHint(document);
            hint.SetHintDefaultProperties();
            Graphics g = hint.CreateGraphics();
            Size size = document.CalculateSize(g);
            g.Dispose();
            hint.Size = new Size(size.Width + 2, size.Height + 2);
            return hint;
        }
    }
}
