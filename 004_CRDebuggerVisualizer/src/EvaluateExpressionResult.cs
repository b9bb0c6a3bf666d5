/*
 * Holds one debugger evaluation result and acts as its own runtime value, so one object serves
 * both the result interface and the value interface. The constructor copies the evaluation flags
 * and splits a type string of the form "declared {actual}" into a runtime type and a declared
 * type. CLR type names are filled in later by CalculateClrTypeName or SetClrType, and
 * DeclaredClrType and the boolean checks depend on that having happened. Child values are fetched
 * on request through the wrapped DebugProperty.
 */
using System;

using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    internal class EvaluateExpressionResult : IEvaluationResult, IRuntimeValue
    {
        private string _Name;
        private string _FullName;
        private string _Value;
        private string _Type;
        private string _ClrType;
        private string _DeclaredType;
        private string _DeclaredClrType;

        private readonly bool _IsBooleanTrueValue;
        private readonly bool _IsNullValue;
        private readonly bool _IsError;
        private readonly bool _HasSideEffects;
        private readonly bool _EvaluationThrewException;
        private readonly bool _IsOutOfScope;
        private readonly DebugProperty _DebugProperty;

        public EvaluateExpressionResult(DebugProperty debugProperty, string fullName, string name, string type, string value, bool isBooleanTrueValue, bool isNullValue, bool isError, bool hasSideEffects, bool evaluationThrewException, bool isOutOfScope)
        {
            _DebugProperty = debugProperty;
            _FullName = fullName;
            _Name = name;
            _IsOutOfScope = isOutOfScope;
            _HasSideEffects = hasSideEffects;
            _EvaluationThrewException = evaluationThrewException;
            _IsError = isError;
            _IsBooleanTrueValue = isBooleanTrueValue;
            _IsNullValue = isNullValue;

            // A type string such as "object {string}" holds the declared type before the brace and
            // the actual type inside it. Here "{" is at index 7, so _Type becomes the 6 characters
            // from index 8, "string", and _DeclaredType becomes the first 6 characters trimmed,
            // "object". A null type is treated as empty, takes the else branch, and leaves _Type
            // null.
            var declarationTypeSeparatorIndex = (type ?? string.Empty).IndexOf("{");
            if (declarationTypeSeparatorIndex != -1 && type.EndsWith("}"))
            {
                _Type = type.Substring(declarationTypeSeparatorIndex + 1, type.Length - declarationTypeSeparatorIndex - 2);
                _DeclaredType = type.Substring(0, declarationTypeSeparatorIndex - 1).Trim();
            }
            else
                _Type = type;


            _Value = value;
        }

        internal void SetValue(string newValue)
        {
            _Value = newValue;
        }

        internal void SetType(string newType)
        {
            _Type = newType;
        }

        internal void SetClrType(string clrType)
        {
            _ClrType = clrType;
        }

        #region IEvaluationResult Members

        /// <summary>
        /// Returns the object itself because it also implements IRuntimeValue; the value text is
        /// reached through the explicit IRuntimeValue.Value below.
        /// </summary>
        public IRuntimeValue Value
        {
            get
            {
                return this;
            }
        }
        public string FullName
        {
            get
            {
                return _FullName;
            }
        }

        public string Name
        {
            get
            {
                return _Name;
            }
        }

        public string Type
        {
            get
            {
                return _Type;
            }
        }

        public string ClrType
        {
            get
            {
                return _ClrType;
            }
        }

        /// <summary>
        /// Falls back to Type when the constructor found no "declared {actual}" form, so the
        /// declared name is null only when Type is null.
        /// </summary>
        public string DeclaredType
        {
            get
            {
                return _DeclaredType ?? this.Type;
            }
        }

        /// <summary>
        /// Falls back to ClrType when CalculateClrTypeName computed no separate declared CLR name.
        /// </summary>
        public string DeclaredClrType
        {
            get
            {
                return _DeclaredClrType ?? this.ClrType;
            }
        }

        #endregion

        #region IRuntimeValue Members

        string IRuntimeValue.Value
        {
            get
            {
                return _Value;
            }
        }

        public bool HasValue
        {
            get
            {
                // Errors and thrown exceptions count as having no value, and so does a result
                // without value text.
                return !IsError && !EvaluationThrewException && _Value != null;
            }
        }

        public bool IsError
        {
            get
            {
                return _IsError;
            }
        }

        public bool HasSideEffects
        {
            get
            {
                return _HasSideEffects;
            }
        }

        public bool EvaluationThrewException
        {
            get
            {
                return _EvaluationThrewException;
            }
        }

        public bool IsOutOfScope
        {
            get
            {
                return _IsOutOfScope;
            }
        }

        public bool IsNull
        {
            get
            {
                return _IsNullValue;
            }
        }

        /// <summary>
        /// Both boolean checks stay false until a CLR type of System.Boolean has been set, so a
        /// result whose ClrType was never calculated reports neither true nor false.
        /// </summary>
        public bool IsBooleanTrue
        {
            get
            {
                return _IsBooleanTrueValue && ClrType == "System.Boolean";
            }
        }

        public bool IsBooleanFalse
        {
            get
            {
                return !_IsBooleanTrueValue && ClrType == "System.Boolean";
            }
        }

        /// <summary>
        /// Errors, side effects and thrown exceptions always count as meaningful; any other result
        /// is judged from its value text by EvaluationResultExtensions.IsMeaningful.
        /// </summary>
        public bool IsMeaningful
        {
            get
            {
                if (IsError || HasSideEffects || EvaluationThrewException)
                    return true;

                return EvaluationResultExtensions.IsMeaningful(this, _Value);
            }
        }

        /// <summary>
        /// Looks the child up on the wrapped debug property with the FilterThis filter and returns
        /// its evaluation result, or null when no such sub-property exists.
        /// </summary>
        public IRuntimeValue GetChildValue(string name)
        {
            DebugProperty childProperty = _DebugProperty.GetSubProperty(name, DebuggerFilterGuids.FilterThis);

            if (childProperty == null)
                return null;

            return childProperty.EvaluationResult;
        }

        /// <summary>
        /// Does nothing for an empty type or for an evaluation that failed or had side effects,
        /// which leaves ClrType null. The declared name is translated only when it differs from
        /// Type; otherwise DeclaredClrType falls back to the ClrType set here.
        /// </summary>
        public void CalculateClrTypeName(string language)
        {
            if (string.IsNullOrEmpty(Type))
                return;

            if (IsError || HasSideEffects || EvaluationThrewException)
                return;

            string clrTypeName = TypeNameUtils.TranslateToClrTypeName(language, Type);
            this.SetClrType(clrTypeName);

            if (Type != DeclaredType)
                _DeclaredClrType = TypeNameUtils.TranslateToClrTypeName(language, DeclaredType);
        }

        #endregion
    }
}
