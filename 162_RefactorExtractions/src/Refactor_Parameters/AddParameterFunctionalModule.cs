/*
 * Holds an undo unit that saves the selection under the Add Parameter undo description, and part
 * of an analyzer that collects the indexes of parameters a member never references. The analyzer
 * keeps one list of unused parameter indexes, which MergeParameters narrows to its intersection
 * with each newly analyzed member's list. HasUnusedParameters reads that shared list, and
 * ProcessedTypes enumerates the keys of a type table. AnalyzeTarget screens each target, first
 * through its method reference and then as a member declaration.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using static DevExpress.Refactor.Core.UI;
namespace Refactor_Parameters
{
    /// <summary>
    /// Undo unit that restores the saved selection of the given document and shows the Add
    /// Parameter text in the undo list.
    /// </summary>
    class StartAddParameterUndoUnit : SaveSelectionUndoUnit
    {
        public StartAddParameterUndoUnit(TextDocument document)
            : base(document) { }
        protected override string Description
        {
            get { return AddParameter.UndoDescription; }
        }
    }
    public partial class RemoveParameterAnalyzeInstruction : ElementInstruction, IElementAnalyzeInstruction
    {
        /// <summary>
        /// Stays null until the first MergeParameters call, and after that holds the indexes unused
        /// in every member merged so far.
        /// </summary>
        private List<int> _UnusedParametersIndexes;
        /// <summary>
        /// Its keys are read back as ITypeElement values by ProcessedTypes.
        /// </summary>
        private Hashtable _ProcessedTypes = new Hashtable();
        /// <summary>
        /// Rejects null members, extern members and class operators. Every other member passes,
        /// including members that are not methods.
        /// </summary>
        private bool HasValidMemberAttributes(IMemberElement member)
        {
            if (member == null)
                return false;
            if (member.IsExtern)
                return false;
            IMethodElement method = member as IMethodElement;
            if (method != null)
            {
                if (method.IsClassOperator)
                    return false;
            }
                
            return true;
        }
        /// <summary>
        /// A null method passes. Any attribute at all rejects the method, as do DllImport, event
        /// handlers, serialization constructors and an extension method whose only parameter is its
        /// this parameter.
        /// </summary>
        private bool IsValidMethod(IMethodElement method)
        {
            if (method == null)
                return true;
            if (method.Attributes != null && method.Attributes.Count > 0)
                return false;
            if (HasDllImportAttribute(method))
                return false;
            if (IsEventHandler(method))
                return false;
            if (SourceModelUtils.IsSerializationConstructor(method))
                return false;
            if (method.Parameters != null && (method.Parameters.Count == 1 && method.IsExtensionMethod()))
                return false;
            return true;
        }
        private bool IsEventHandler(IMethodElement method)
        {
            return StructuralParserServicesHolder.IsEventHandler(method);
        }
        private bool HasDllImportAttribute(IMethodElement method)
        {
            return StructuralParserServicesHolder.HasDllImportAttribute(method);
        }
        /// <summary>
        /// The IMethodPrototypeElement branch marks every index without checking references, so a
        /// prototype with three parameters yields 0, 1 and 2.
        /// </summary>
        private List<int> GetUnusedParameters(IMemberElement member)
        {
            IParameterElementCollection allParameters = GetAllParameters(member);
           
            // lets make it simple, for delegate we have all unused parameters
            if (member is IMethodPrototypeElement)
            {
                List<int> result = new List<int>();
                for (int i = 0; i < allParameters.Count; i++)
                {
                    result.Add(i);
                }
                return result;
            }
            else
                return GetUnusedParameters(allParameters);
        }
        /// <summary>
        /// Falls back to an empty collection for null and for members that are neither methods nor
        /// properties, so callers can loop without null checks.
        /// </summary>
        private IParameterElementCollection GetAllParameters(IMemberElement member)
        {
            if (member == null)
                return new LiteParameterElementCollection();
            if (member is IMethodElement)
                return ((IMethodElement)member).Parameters;
            if (member is IPropertyElement)
                return ((IPropertyElement)member).Parameters;
            return new LiteParameterElementCollection();
        }
        /// <summary>
        /// Skips null, params-array, unnamed, extension-this and arglist parameters, as well as
        /// parameters without a parent member. The index added is the position in the full list, so
        /// skipped parameters do not shift later indexes.
        /// </summary>
        private List<int> GetUnusedParameters(IParameterElementCollection allParameters)
        {
            List<int> result = new List<int>();
            if (allParameters == null)
                return result;
            for (int i = 0; i < allParameters.Count; i++)
            {
                IParameterElement param = allParameters[i];
                if (param != null && !param.IsParamArray && !string.IsNullOrEmpty(param.Name) && !(param is IExtensionMethodParam) && !param.IsArgList)
                {
                    IMemberElement parentMember = param.ParentMember;
                    if (parentMember != null)
                    {
                        // A parameter counts as unused only when the search within its parent
                        // member returns null or no references.
                        IElementCollection references = param.FindAllReferences(parentMember);
                        if (references == null || references.Count == 0)
                        {
                            result.Add(i);
                        }
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Returns true for every input, so the reference check in AnalyzeTarget never rejects a
        /// target.
        /// </summary>
        private bool IsAvailableForReference(SourceTreeResolver resolver, IElement declaration, IElement target)
        {
            return true;
        }
        /// <summary>
        /// The first call copies the list. Later calls keep only the shared indexes, in the order
        /// of the new list. For example, stored 0, 2, 3 merged with 2, 3, 4 gives 2, 3, and an
        /// empty stored list stays empty.
        /// </summary>
        private void MergeParameters(List<int> unusedParameters)
        {
            if (_UnusedParametersIndexes == null)
            {
                _UnusedParametersIndexes = new List<int>(unusedParameters);
                return;
            }
            List<int> mergedList = new List<int>();
            foreach (int i in unusedParameters)
            {
                if (_UnusedParametersIndexes.Contains(i))
                    mergedList.Add(i);
            }
            _UnusedParametersIndexes = mergedList;
        }
        /// <summary>
        /// Produces one entry per parameter, each taken from IndexOf on that parameter.
        /// </summary>
        private List<int> GetParamIndexes(IParameterElementCollection parameters)
        {
            List<int> paramIndexes = new List<int>();
            if (parameters == null || parameters.Count == 0)
                return paramIndexes;
            for (int i = 0; i < parameters.Count; i++)
            {
                paramIndexes.Add(parameters.IndexOf(parameters[i]));
            }
            return paramIndexes;
        }
        /// <summary>
        /// The method-reference check runs before the declaration check. A target that has neither
        /// passes.
        /// </summary>
        public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target)
        {
            IElement methodForReference = CascadeReplacementManager.GetMethodReference(target);
            if (methodForReference != null)
            {
                if (!IsAvailableForReference(resolver, declaration, methodForReference))
                    return false;
            }
            IMemberElement member = target as IMemberElement;
            if (member != null)
            {
                if (!IsAvailableForDeclaration(resolver, declaration, member))
                    return false;
            }
            return true;
        }
        public bool HasUnusedParameters()
        {
            // Before any merge nothing has ruled parameters out yet, so this reports true.
            if (_UnusedParametersIndexes == null)
                return true;
            return _UnusedParametersIndexes.Count > 0;
        }
        public List<int> UnusedParametersIndexes
        {
            get { return _UnusedParametersIndexes; }
        }
        /// <summary>
        /// Lazy iterator that yields nothing when the table is null or empty.
        /// </summary>
        public IEnumerable<ITypeElement> ProcessedTypes
        {
            get
            {
                if (_ProcessedTypes == null || _ProcessedTypes.Count == 0)
                    yield break;
                foreach (ITypeElement type in _ProcessedTypes.Keys)
                    yield return type;
            }
        }
    }
}
