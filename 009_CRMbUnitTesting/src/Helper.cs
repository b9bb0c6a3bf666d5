/*
 * Turns MbUnit run pipes into the names, keys and NativeTestMethod records that the CodeRush
 * runner uses to identify tests. Most members start from RunPipe.ShortName: they split off a
 * parenthesized parameter list and choose the segment that names the test method.
 * GetNativeTestMethod combines that name with fixture and method attributes found by reflection to
 * set the description, parameter types and dynamic flag. The executor and its filters call these
 * helpers both when listing tests and when matching pipes, so they depend on these name formats
 * agreeing.
 */
using System;
using System.Reflection;

using DevExpress.CodeRush.Core.Testing;

using MbUnit.Core;
using MbUnit.Framework;

namespace CR_MbUnitTesting {
    public static class Helper {
        const string STR_Dot = ".";

        static bool HasTypeFixtureAttr(Type type) {
            return HasAttr(type, typeof(TypeFixtureAttribute));
        }
        /// <summary>
        /// Only attributes declared directly on the type count, not inherited ones; any reflection
        /// error is treated as absent.
        /// </summary>
        static bool HasAttr(Type type, Type attrType) {
            try {
                if (type == null || attrType == null)
                    return false;

                object[] attributes = type.GetCustomAttributes(attrType, false);
                return attributes != null && attributes.Length > 0;
            }
            catch {
                return false;
            }
        }

        public static string GetShortNameWithParameters(RunPipe pipe, out string shortName, out string paramString) {
            shortName = null;
            paramString = null;
            if (pipe == null || string.IsNullOrEmpty(pipe.ShortName))
                return null;

            string name = pipe.ShortName;

            // Splits at the first "(" found at index 1 or later; for example, "Calc.Add(1, 2)"
            // gives shortName "Calc.Add" and paramString "(1, 2)".
            int paramIndex = name.IndexOf('(');
            paramString = paramIndex > 0 ? name.Substring(paramIndex, name.Length - paramIndex) : null;
            shortName = paramIndex > 0 ? name.Substring(0, paramIndex) : name;

            if (shortName.Contains(STR_Dot)) {
                string[] names = shortName.Split(
                    new string[] { STR_Dot },
                    StringSplitOptions.RemoveEmptyEntries);

                // Segments are scanned from last to first, skipping one that names a parameterless
                // SetUp or TearDown method without Test. For example, "Calc.TearDown" with a
                // TearDown-marked method yields "Calc", while "Calc.Add" yields "Add".
                for (int i = names.Length - 1; i >= 0; i--) {
                    string iname = names[i];
                    if (!string.IsNullOrEmpty(iname))
                        if (!(HasAttr(pipe.FixtureType, iname, null, "MbUnit.Framework.TearDownAttribute", "MbUnit.Framework.SetUpAttribute") &&
                            !HasAttr(pipe.FixtureType, iname, null, "MbUnit.Framework.TestAttribute"))) {
                            shortName = iname;
                            break;
                        }
                }
            }

            if (string.IsNullOrEmpty(paramString))
                return shortName;
            else
                return shortName + paramString;
        }

        private static void SetTestDescription(NativeTestMethod test, string description) {
            if (test == null || string.IsNullOrEmpty(description))
                return;
            test.Description = description;
        }

        public static string GetPipeFullName(RunPipe pipe) {
            string shortName, paramString;
            return GetPipeFullName(pipe, out shortName, out paramString);
        }

        /// <summary>
        /// Returns null unless the pipe, its short name, fixture and fixture type are all present;
        /// otherwise the result is the fixture type's full name, a dot and the short name with
        /// parameters.
        /// </summary>
        public static string GetPipeFullName(RunPipe pipe, out string shortName, out string paramString) {
            shortName = null; paramString = null;
            if (pipe == null || string.IsNullOrEmpty(pipe.ShortName)
                || pipe.Fixture == null || pipe.FixtureType == null)
                return null;
            string name = GetShortNameWithParameters(pipe, out shortName, out paramString);
            return pipe.FixtureType.FullName + STR_Dot + name;
        }

        public static string[] GetTestParameters(string paramString) {
            if (string.IsNullOrEmpty(paramString))
                return null;

            int paramIndex = paramString.IndexOf('(');
            if (paramIndex < 0)
                return null;
            // Drops the first "(" and the last character, then splits on commas and trims. For
            // example, "(1, abc)" gives "1" and "abc", and "()" gives one empty string; input
            // without "(" gives null.
            string paramPart = paramString.Substring(paramIndex + 1, paramString.Length - paramIndex - 2);

            string[] resultParameters = paramPart.Split(new string[] { "," }, StringSplitOptions.None);
            for (int i = 0; i < resultParameters.Length; i++)
                resultParameters[i] = resultParameters[i].Trim();
            return resultParameters;
        }

        public static string GetNamespaceName(RunPipe pipe) {
            if (pipe == null || pipe.FixtureType == null)
                return null;
            return pipe.FixtureType.Namespace;
        }

        public static string GetFixtureName(RunPipe pipe) {
            if (pipe == null || pipe.FixtureType == null)
                return null;
            return pipe.FixtureType.FullName;
        }

        public static NativeTestMethod GetNativeTestMethod(Assembly assembly, RunPipe pipe) {
            string shortName, paramString;
            string fullName = Helper.GetShortNameWithParameters(pipe, out shortName, out paramString);

            // A pipe with no usable short name yields no test method.
            if (string.IsNullOrEmpty(fullName))
                return null;

            NativeTestMethod ntm = new NativeTestMethod(pipe.FixtureType.FullName, fullName);
            ntm.NativeKey = GetNativeKey(pipe);

            string[] parameters = GetTestParameters(paramString);
            int parametersCount = 0;
            if (parameters != null && parameters.Length > 0) {
                parametersCount = parameters.Length;
                ntm.Parameters = parameters;
            }

            // Type fixtures get a parameter count of one for type lookup; they and the data-driven
            // fixtures below use the full ShortName as the description.
            if (HasTypeFixtureAttr(pipe.FixtureType)) {
                parametersCount = 1;
                SetTestDescription(ntm, pipe.ShortName);
            }

            if (HasAttr(pipe.FixtureType, typeof(ProcessTestFixtureAttribute)) ||
                HasAttr(pipe.FixtureType, typeof(EnumerationFixtureAttribute)) ||
                HasAttr(pipe.FixtureType, typeof(CollectionIndexingFixtureAttribute)) ||
                HasAttr(pipe.FixtureType, typeof(DataFixtureAttribute)))
                SetTestDescription(ntm, pipe.ShortName);

            Type[] parameterTypeObjects = null;
            // Parameter types are looked up by the chosen method name and parameter count. The
            // type objects also select the exact overload for the CombinatorialTest check, which
            // otherwise looks for a parameterless method.
            if (parametersCount > 0 && pipe.FixtureType != null && !string.IsNullOrEmpty(shortName)) {
                ntm.ParametersTypes = NativeTestMethod.GetParamTypes(
                    assembly, pipe.FixtureType.FullName, shortName, parametersCount);
                parameterTypeObjects = NativeTestMethod.GetParamTypeObjects(
                    assembly, pipe.FixtureType.FullName, shortName, parametersCount);
            }

            if (HasAttr(pipe.FixtureType, shortName, parameterTypeObjects, "MbUnit.Framework.CombinatorialTestAttribute"))
                ntm.ForceDinamic = true;

            return ntm;
        }
        /// <summary>
        /// Finds a public method with exactly these parameter types and matches its attribute type
        /// full names exactly and case-sensitively; a missing method or no attributes gives false.
        /// </summary>
        private static bool HasAttr(Type fixtureType, string methodName, Type[] paramTypes, params string[] attrFullNames) {
            if (fixtureType == null || string.IsNullOrEmpty(methodName) || attrFullNames == null || attrFullNames.Length == 0)
                return false;

            if (paramTypes == null)
                paramTypes = Type.EmptyTypes;

            MethodInfo methodInfo = fixtureType.GetMethod(methodName, paramTypes);
            if (methodInfo == null)
                return false;

            object[] atrributes = methodInfo.GetCustomAttributes(false);
            if (atrributes == null || atrributes.Length == 0)
                return false;

            for (int i = 0; i < atrributes.Length; i++) {
                string sAttrFullName = atrributes[i].GetType().FullName;
                foreach (string sFullName in attrFullNames)
                    if (string.Compare(sFullName, sAttrFullName) == 0)
                        return true;
            }
            return false;
        }

        public static string GetNativeKey(RunPipe pipe) {
            if (pipe == null)
                return null;
            // The key is the fixture type's full name plus the raw ShortName with any parameter
            // list; for example, "NS.Calc" and "Add(1)" give "NS.Calc.Add(1)".
            return pipe.FixtureType.FullName + "." + pipe.ShortName;
        }
    }
}
