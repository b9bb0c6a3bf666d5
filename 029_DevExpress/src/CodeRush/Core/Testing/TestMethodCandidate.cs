/*
 * Builds test-method records from a NativeTestMethod, filling the base TestMethod through its
 * setters instead of from a parsed source member. TestMethodDynamic strips bracketed segments from
 * the method and type names, drops any argument list, and splits the type name into namespace and
 * fixture name. It finds the source type by full name in the named project of the active solution,
 * and from that type takes the file and the fixture name range. TestMethodWithParametrizedFixture
 * also looks up the member by name to set its name range. TestMethodCandidate passes source
 * members straight to the base, turning one category into an array.
 */
using System;
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Testing {
    public class TestMethodDynamic : TestMethod {
        /// <summary>
        /// The base gets only nulls and an empty category array, so a null nativeMethod, an empty
        /// projectName or a null provider returns early and leaves the object with those defaults.
        /// </summary>
        public TestMethodDynamic(ITypeElement type, NativeTestMethod nativeMethod, string projectName, UnitTestProvider provider) : base(null, null, null, null, new string[0], null) {
            if(nativeMethod == null || string.IsNullOrEmpty(projectName) || provider == null) {
                return;
            }
            
            this.SetProjectName(projectName);
            this.SetProvider(provider);

            this.SetNativeName(nativeMethod.Name);

            this.NativeTypeName = nativeMethod.TypeFullName;
            this.NativeKey = nativeMethod.NativeKey;
            this.Description = nativeMethod.Description;
            this.Categories = nativeMethod.Categories;

            // For example, "Ns.Fixture" and "Test" give "Ns.Fixture.Test". With no type name the
            // method name alone is used, and a type name with no method name is kept as it is.
            string fullName = nativeMethod.TypeFullName;

            if (!string.IsNullOrEmpty(fullName)) {
                if (!string.IsNullOrEmpty(nativeMethod.Name)) {
                    fullName = fullName + "." + nativeMethod.Name;
                }
            }
            else {
                fullName = nativeMethod.Name;
            }

            this.SetFullName(fullName);

            string formatedName = RemoveGenericSymbols(nativeMethod.Name) ?? string.Empty;

            // The check is > 0 rather than >= 0, so "Add(1,2)" becomes "Add", but a name starting
            // with '(' or having no '(' is kept whole.
            int indexOfArgument = formatedName.IndexOf('(');

            string name = indexOfArgument > 0 ? formatedName.Substring(0, indexOfArgument) : formatedName;

            string nativeTypeName = string.Empty;
            nativeTypeName = RemoveGenericSymbols(nativeMethod.TypeFullName) ?? string.Empty;

            this.SetFormatedName(name);

            string typeName = nativeTypeName;

            // "Ns.Sub.Fixture" gives fixture "Fixture" and namespace "Ns.Sub". A name with no dot
            // is all fixture name with an empty namespace, and "Ns." leaves both the fixture name
            // and the namespace empty.
            int indexOfPoint = nativeTypeName.LastIndexOf('.');

            if (indexOfPoint > -1) {
                typeName = nativeTypeName.Substring(indexOfPoint + 1, nativeTypeName.Length - indexOfPoint - 1);
            }

            string nameSpace = string.Empty;

            if(indexOfPoint > -1 && !string.IsNullOrEmpty(typeName)) {
                nameSpace = nativeTypeName.Remove(indexOfPoint);
            }

            ProjectElement project = CodeRush.Source.ActiveSolution.GetProjectByFullName(projectName);

            // The lookup runs only when the caller passed no type element, so a type that was
            // passed in is always used as given.
            if(type == null && project != null && !string.IsNullOrEmpty(nativeTypeName)) {
                type = (project.FindElementByFullName(nativeTypeName) as ITypeElement);
            }

            if(type != null) {
                this.SetFixtureNameRange(type.FirstNameRange);
                this.SetMethodFile(type.FirstFile.Name);
                this.SetFile(type.FirstFile.Name);
            }

            this.SetFixtureFullName(typeName);
            this.SetNamespaceFullName(nameSpace);
            this.ParamValues = nativeMethod.Parameters;
            this.SetParametersTypes(nativeMethod.ParametersTypes);
        }

        /// <summary>
        /// Drops each character inside square brackets, nested ones included, along with the
        /// brackets themselves. For example, "List[[Int32]]" becomes "List". Null or empty input is
        /// returned as it is.
        /// </summary>
        private string RemoveGenericSymbols(string text) {
            if(string.IsNullOrEmpty(text)) {
                return text;
            }
            int bracketCounter = 0;
            string result = string.Empty;
            foreach(char ch in text) {
                if(ch == '[') {
                    bracketCounter++;
                    continue;
                }
                if (ch == ']') {
                    bracketCounter--;
                    continue;
                }
                if(bracketCounter == 0) {
                    result+= ch;
                }
            }
            return result;
        }

        public override bool IsDynamic {
            get {
                return true;
            }
        }
    }

    public class TestMethodWithParametrizedFixture : TestMethodDynamic {
        public TestMethodWithParametrizedFixture(ITypeElement type, NativeTestMethod nativeMethod, string projectName, UnitTestProvider provider) : base(type, nativeMethod, projectName, provider) {
            // The raw Name is used here, not the bracket-stripped one, so for "Run[T](x)" the
            // lookup is for "Run[T]".
            if(type == null || nativeMethod == null || nativeMethod.Name == null) {
                return;
            }
            int indexOfArgument = nativeMethod.Name.IndexOf('(');

            string name = indexOfArgument > 0 ? nativeMethod.Name.Substring(0, indexOfArgument) : nativeMethod.Name;

            IMemberElement member = type.FindMember(name);

            if(member != null) {
                this.SetNameRange(member);
            }
        }

        public override bool IsDynamic {
            get {
                return false;
            }
        }
    }

    public class TestMethodCandidate : TestMethod {
        /// <summary>
        /// A null or empty category gives null categories rather than an array that holds one empty
        /// string.
        /// </summary>
        public TestMethodCandidate(IMemberElement member, UnitTestProvider provider, ITypeElement fixture, String file, String category, String description) : base(member, provider, fixture, file, string.IsNullOrEmpty(category) ? null : new string[] { category }, description) {
        }
        public TestMethodCandidate(IMemberElement member, UnitTestProvider provider, ITypeElement fixture, String file, IEnumerable<string> categories, String description) : base(member, provider, fixture, file, categories, description) {
        }
    }
}
