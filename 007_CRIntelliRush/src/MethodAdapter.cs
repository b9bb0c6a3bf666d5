/*
 * Wraps a parsed member element as the engine's IMethod, taking the parent type name, the declared
 * parameter types and a list of parameter adapters at construction. For an extension method the
 * first declared parameter is left out of Parameters but still kept among the parameter types.
 * Reading Element may swap the wrapped member for an overload found through the engine by name
 * whose parameter types match one for one, so Name follows that element afterwards.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.IntelliRush.Core;

namespace CR_IntelliRush
{
    public class MethodAdapter : IMethod
    {
        bool _IsExtensionMethod;
        IMemberElement _MemberElement;
        List<ITypeReferenceExpression> _ParameterTypes;
        List<IParameter> _Parameters;
        IEngineService _Engine;
        private string _ParentTypeName;

        #region Private Properties
        private IWithParameters WithParams
        {
            get { return _MemberElement as IWithParameters; }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Both arguments must be non-null or an Exception is thrown; _MemberElement has to be
        /// assigned before GetParameterTypes runs, because that method reads it through WithParams.
        /// </summary>
        public MethodAdapter(IEngineService engine, IMemberElement memberElement, bool isExtensionMethod)
        {
            if (engine == null)
                throw new Exception("engine == null");
            if (memberElement == null)
                throw new Exception("methodElement == null");
            _Engine = engine;
            _MemberElement = memberElement;
            _ParentTypeName = _MemberElement.ParentType != null ? _MemberElement.ParentType.Name : null;
            _ParameterTypes = GetParameterTypes();
            _IsExtensionMethod = isExtensionMethod;
            _Parameters = new List<IParameter>();
            // A member that does not take parameters yields an empty Parameters list.
            if (WithParams != null)
            {
                bool first = true;
                foreach (IParameterElement parameterElement in WithParams.Parameters)
                {
                    // The flag skips exactly one parameter, the receiver, and only for extension
                    // methods; for example a declaration with (this string s, int n) exposes just
                    // n.
                    if (first && isExtensionMethod)
                        first = false;
                    else
                        _Parameters.Add(new ParameterAdapter(parameterElement));
                }
            }
        }
        #endregion

        #region GetParameterTypes
        /// <summary>
        /// Collects the type of every declared parameter, receiver included, so the count compared
        /// in GetActualMethodElement is that of the full declaration.
        /// </summary>
        private List<ITypeReferenceExpression> GetParameterTypes()
        {
            List<ITypeReferenceExpression> parameterTypes = new List<ITypeReferenceExpression>();
            if (WithParams != null)
            {
                foreach (IParameterElement parameterElement in WithParams.Parameters)
                    parameterTypes.Add(parameterElement.Type);
            }
            return parameterTypes;
        }
        #endregion
        #region GetActualMethodElement
        /// <summary>
        /// Walks the engine's methods with the same name and returns the first one whose parameter
        /// count equals ours and whose types are pairwise identical by
        /// EngineService.TypesAreIdentical; for a wrapped Foo(int, string), a candidate Foo(int) is
        /// rejected on count and Foo(int, string) is returned. Null means no candidate matched.
        /// </summary>
        private IMemberElement GetActualMethodElement()
        {
            if (_Engine == null || _MemberElement == null || _ParameterTypes == null)
                return null;
            foreach (IMethod method in _Engine.FindMethods(_MemberElement.Name))
            {
                IMemberElement memberElement = method.Element as IMemberElement;
                if (memberElement != null)
                {
                    IWithParameters withParameters = memberElement as IWithParameters;
                    if (withParameters != null)
                    {
                        int argumentCount = _ParameterTypes.Count;
                        int parameterCount = withParameters.Parameters.Count;
                        if (argumentCount == parameterCount)
                        {
                            bool allParamsMatch = true;
                            for (int i = 0; i < argumentCount; i++)
                            {
                                var arg = _ParameterTypes[i];
                                var param = (withParameters.Parameters[i]).Type;

                                if (!EngineService.TypesAreIdentical(arg, param))
                                {
                                    allParamsMatch = false;
                                    break;
                                }
                            }
                            if (allParamsMatch)
                                return memberElement;
                        }
                    }
                }
            }
            return null;
        }
        #endregion
        #region IMethod Members

        public object Element
        {
            get
            {
                if (_MemberElement == null) return null;
                // A member without a parent type is replaced by the matching overload; if none
                // matches, the original member is kept.
                IMemberElement actual = _MemberElement.ParentType == null ? GetActualMethodElement() : null;
                // The replacement is stored in the field, so later reads of Element and Name use
                // the found overload, while ParentTypeName and Parameters keep the values taken
                // from the first member.
                if (actual != null)
                    _MemberElement = actual;
                return _MemberElement;
            }
        }

        public bool IsExtensionMethod
        {
            get { return _IsExtensionMethod; }
        }
        public string Name
        {
            get { return _MemberElement.Name; }
        }
        /// <summary>
        /// Null when the wrapped member had no parent type at construction.
        /// </summary>
        public string ParentTypeName
        {
            get { return _ParentTypeName; }
        }

        public IEnumerable<IParameter> Parameters
        {
            get { return _Parameters; }
        }

        #endregion
    }
}
