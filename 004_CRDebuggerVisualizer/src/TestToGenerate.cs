/*
 * Captures one method seen under the debugger so a test can be built for it: its name, static
 * flag, resolved return type, containing type, file, project and each parameter's runtime value.
 * The constructor resolves the types once through the plug-in's shared resolver, and these
 * captured values are read-only afterwards. The test placement choices (project, provider, test
 * type, file, method name, remarks, generated flag) are settable and raise PropertyChanged only
 * when the value actually changes. Two instances are equal when they describe the same method on
 * the same type with matching argument values, and the hash uses only the method name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_DebuggerVisualizer
{
    class TestToGenerate : IEquatable<TestToGenerate>, INotifyPropertyChanged
    {
        /// <summary>
        /// Every parameter name must be a key in parameterValues, or the dictionary indexer throws
        /// KeyNotFoundException. A parameter whose type does not resolve to an ITypeElement is
        /// stored with a null Type.
        /// </summary>
        public TestToGenerate(Method method, IDictionary<string, IRuntimeValue> parameterValues)
        {
            _Parameters = new List<RuntimeArgument>();
            // Parameters are added in declaration order, and FormatRuntimeArguments relies on that
            // order.
            foreach (IParameterElement parameter in method.Parameters)
            {
                string parameterName = parameter.Name;
                ITypeElement parameterType = DebuggerVisualizerPlugIn.Resolver.FindFirstElementDeclaration(parameter.Type) as ITypeElement;
                IRuntimeValue parameterValue = parameterValues[parameterName];
                _Parameters.Add(new RuntimeArgument(parameterName, parameterType, parameterValue, parameter.Direction));
            }
            _MethodName = method.Name;
            _IsStatic = method.IsStatic;
            // If the return type does not resolve to an ITypeElement, both names become empty
            // strings, which makes GenerateResultVariable false.
            ITypeElement returnType = DebuggerVisualizerPlugIn.Resolver.FindFirstElementDeclaration(method.MemberTypeReference) as ITypeElement;
            if (returnType != null)
            {
                _ReturnTypeName = returnType.Name;
                _ReturnTypeFullName = returnType.FullName;
            }
            else
            {
                _ReturnTypeName = string.Empty;
                _ReturnTypeFullName = string.Empty;
            }
            // If the parent is missing or is not a TypeDeclaration, the tested-type names are
            // empty strings rather than null.
            TypeDeclaration typeDeclaration = method.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
            if (typeDeclaration != null)
            {
                _TestedTypeName = typeDeclaration.Name;
                _TestedTypeFullName = typeDeclaration.FullName;
            }
            else
            {
                _TestedTypeName = string.Empty;
                _TestedTypeFullName = string.Empty;
            }
            if (method.FileNode != null)
                _TestedTypeFileName = method.FileNode.Name;
            else
                _TestedTypeFileName = string.Empty;

            // This is null when the method's project is not a ProjectElement.
            _TestedTypeProject = method.Project as ProjectElement;
        }

        TestProject _TestProject;
        UnitTestProvider _Provider;
        TestType _TestType;
        TestFile _TestFile;
        string _TestMethodName;
        List<RuntimeArgument> _Parameters;
        string _MethodName;
        bool _IsStatic;
        string _ReturnTypeName;
        string _ReturnTypeFullName;
        string _TestedTypeName;
        string _TestedTypeFullName;
        string _TestedTypeFileName;
        ProjectElement _TestedTypeProject;
        bool _IsGenerated;
        string _Remarks;

        public ICollection<RuntimeArgument> MethodParameters
        {
            get { return _Parameters; }
        }

        public string MethodName
        {
            get { return _MethodName; }
        }

        public string ReturnTypeName
        {
            get { return _ReturnTypeName; }
        }

        public string ReturnTypeFullName
        {
            get { return _ReturnTypeFullName; }
        }

        public bool GenerateResultVariable
        {
            // A result variable is wanted only for a resolved, non-void return type. For example,
            // "System.Int32" gives true, while "System.Void" or an unresolved type gives false.
            get { return !string.IsNullOrEmpty(_ReturnTypeFullName) && _ReturnTypeFullName != "System.Void"; }
        }

        /// <summary>
        /// An instance method needs an object to call it on, so a system-under-test variable is
        /// generated only when the method is not static.
        /// </summary>
        public bool GenerateSutVariable
        {
            get { return !IsStatic; }
        }

        public string TestedTypeName
        {
            get { return _TestedTypeName; }
        }

        public string TestedTypeFullName
        {
            get { return _TestedTypeFullName; }
        }

        public string TestedTypeFileName
        {
            get { return _TestedTypeFileName; }
        }

        public bool IsStatic
        {
            get { return _IsStatic; }
        }

        public ProjectElement TestedTypeProject
        {
            get { return _TestedTypeProject; }
        }

        /// <summary>
        /// These two lists are plain auto-properties and raise no change notification, unlike the
        /// properties below.
        /// </summary>
        public List<TestProject> PossibleTestProjects { get; set; }
        public List<TestType> PossibleTestTypes { get; set; }

        public TestProject TestProject
        {
            get { return _TestProject; }
            set
            {
                // Returning early on an unchanged value keeps bound listeners from reacting to an
                // assignment that does nothing.
                if (_TestProject == value)
                    return;
                _TestProject = value;
                OnPropertyChanged("TestProject");
            }
        }

        public UnitTestProvider Provider
        {
            get { return _Provider; }
            set
            {
                if (_Provider == value)
                    return;
                _Provider = value;
                OnPropertyChanged("Provider");
            }
        }

        public TestFile TestFile
        {
            get { return _TestFile; }
            set
            {
                if (_TestFile == value)
                    return;
                _TestFile = value;
                OnPropertyChanged("TestFile");
            }
        }

        public TestType TestType
        {
            get { return _TestType; }
            set
            {
                if (_TestType == value)
                    return;
                _TestType = value;
                OnPropertyChanged("TestType");
            }
        }

        public string TestMethodName
        {
            get { return _TestMethodName; }
            set
            {
                if (_TestMethodName == value)
                    return;
                _TestMethodName = value;
                OnPropertyChanged("TestMethodName");
            }
        }

        public string Remarks
        {
            get { return _Remarks; }
            set
            {
                if (_Remarks == value)
                    return;
                _Remarks = value;
                OnPropertyChanged("Remarks");
            }
        }

        public bool IsGenerated
        {
            get { return _IsGenerated; }
            set
            {
                if (_IsGenerated == value)
                    return;
                _IsGenerated = value;
                OnPropertyChanged("IsGenerated");
            }
        }

        /// <summary>
        /// Joins the argument values in declaration order inside parentheses. A value longer than
        /// 30 characters is cut to its first 30 plus an ellipsis, and a null value prints as
        /// nothing. For example, values "1" and a 40-character string give "(1, " followed by the
        /// first 30 characters, "…)".
        /// </summary>
        public string FormatRuntimeArguments()
        {
            if (MethodParameters.Count == 0)
                return "()";
            StringBuilder sb = new StringBuilder();
            sb.Append("(");
            // Despite its name, this flag means "an item has already been written". It starts
            // false so no separator comes before the first argument.
            bool first = false;
            foreach (RuntimeArgument parameter in MethodParameters)
            {
                if (first)
                    sb.Append(", ");
                if (parameter.Value.Value != null && parameter.Value.Value.Length > 30)
                    sb.AppendFormat("{0}…", parameter.Value.Value.Substring(0, 30));
                else
                    sb.Append(parameter.Value.Value ?? string.Empty);
                first = true;
            }
            sb.Append(")");
            return sb.ToString();
        }

        /// <summary>
        /// Parameters are matched by name, not by position, so the same arguments in a different
        /// order still compare equal. Each matched pair must agree on the declared type full name
        /// (null when unresolved), the runtime value's Type and its value string.
        /// </summary>
        public bool Equals(TestToGenerate other)
        {
            if (other == null)
                return false;
            if (other.IsStatic != IsStatic)
                return false;
            if (other.MethodName != MethodName)
                return false;
            if (other.TestedTypeFullName != TestedTypeFullName)
                return false;
            // Equal counts plus a name match for every item stop a shorter list from passing as
            // equal to a longer one.
            if (other.MethodParameters.Count != MethodParameters.Count)
                return false;
            foreach (RuntimeArgument item in MethodParameters)
            {
                // If a name appears more than once, FirstOrDefault takes the first match in the
                // other list.
                RuntimeArgument otherItem = other.MethodParameters.FirstOrDefault(a => a.Name == item.Name);
                if (otherItem == null)
                    return false;
                if ((otherItem.Type != null ? otherItem.Type.FullName : null) != (item.Type != null ? item.Type.FullName : null))
                    return false;
                if (otherItem.Value.Type != item.Value.Type)
                    return false;
                if (otherItem.Value.Value != item.Value.Value)
                    return false;
            }
            return true;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as TestToGenerate);
        }

        /// <summary>
        /// Only the method name is hashed, so instances that are equal always share a hash.
        /// Overloads or repeated calls of the same method land in the same bucket, and Equals then
        /// tells them apart.
        /// </summary>
        public override int GetHashCode()
        {
            return MethodName.GetHashCode();
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local first, so a subscriber removed between the null
            // check and the call cannot cause a NullReferenceException.
            var eh = PropertyChanged;
            if (eh != null)
                eh(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
