/*
 * Derives names and CodeRush NativeTestMethod descriptors from xUnit test cases and test methods,
 * which the filters, the discoverer and the executor use. Every lookup goes through the reflected
 * MethodInfo, so non-reflection test methods give null names or a null descriptor. Parameter type
 * names are normalized so that descriptors of the same method match.
 */
using DevExpress.CodeRush.Core.Testing;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Xunit.Abstractions;

namespace CR_xUnitTesting
{
    public sealed class Helper
    {
        const string STR_Dot = ".";

        /// <summary>
        /// A generic type yields its namespace plus its metadata name with no type arguments:
        /// List&lt;int&gt; gives "System.Collections.Generic" + "." + "List`1". A type with no
        /// FullName, such as a generic parameter T, yields just its Name.
        /// </summary>
        private static string GetParameterTypeFullName(Type paramType)
        {
            if (paramType == null)
                return string.Empty;

            if (!paramType.IsGenericType)
            {
                if (!string.IsNullOrEmpty(paramType.FullName))
                    return paramType.FullName;
                else
                    return paramType.Name;
            }

            return paramType.Namespace + STR_Dot + paramType.Name;
        }

        private static string[] GetParamTypes(ITestCase xunitTest) => GetParamTypes(GetTestCaseMethodInfo(xunitTest));
        private static string[] GetParamTypes(MethodInfo methodInfo)
        {
            var parameters = methodInfo?.GetParameters();
            if (parameters == null)
                return default;

            var methodParams = new List<string>();
            foreach (var item in parameters)
            {
                // Nested types show "+" in reflection names, so Outer+Inner becomes Outer.Inner
                // here.
                var typeName = GetParameterTypeFullName(item.ParameterType).Replace("+", STR_Dot);
                methodParams.Add(typeName);
            }
            return methodParams.ToArray();
        }

        /// <summary>
        /// Returns null unless the test method is backed by reflection, as with
        /// ReflectionAssemblyInfo.
        /// </summary>
        internal static MethodInfo GetTestCaseMethodInfo(ITestCase xunitTest)
        {
            if (xunitTest == null || xunitTest.TestMethod == null)
                return null;

            if (!(xunitTest.TestMethod.Method is IReflectionMethodInfo reflectionMethodInfo))
                return null;

            return reflectionMethodInfo.MethodInfo;
        }

        internal static string GetNamespaceName(ITestCase xunitTest)
        {
            var methodInfo = GetTestCaseMethodInfo(xunitTest);
            if (methodInfo == null || methodInfo.DeclaringType == null)
                return null;

            return methodInfo.DeclaringType.Namespace;
        }

        internal static string GetTypeName(ITestCase xunitTest)
        {
            var methodInfo = GetTestCaseMethodInfo(xunitTest);
            if (methodInfo == null || methodInfo.DeclaringType == null)
                return null;

            return methodInfo.DeclaringType.Name;
        }

        internal static string GetTypeFullName(ITestCase xunitTest)
        {
            var methodInfo = GetTestCaseMethodInfo(xunitTest);
            if (methodInfo == null || methodInfo.DeclaringType == null)
                return null;

            return methodInfo.DeclaringType.FullName;
        }

        internal static string GetMethodName(ITestCase xunitTest)
        {
            if (xunitTest == null || xunitTest.TestMethod == null)
                return null;

            return xunitTest.TestMethod.Method.Name;
        }

        /// <summary>
        /// Type Ns.Outer+Inner with method Run gives "Ns.Outer+Inner.Run"; unlike parameter types,
        /// the "+" is kept.
        /// </summary>
        internal static string GetTestFullName(ITestCase xunitTest)
        {
            var type = GetTypeFullName(xunitTest);
            var methodName = GetMethodName(xunitTest);
            if (string.IsNullOrEmpty(type) || string.IsNullOrEmpty(methodName))
                return null;

            return string.Concat(type, STR_Dot, methodName);
        }

        /// <summary>
        /// Always returns a new descriptor, even when the type or method name is null.
        /// </summary>
        internal static NativeTestMethod GetNativeTestMethod(ITestCase xunitTest)
        {
            string typeFullName = GetTypeFullName(xunitTest);
            string methodName = GetMethodName(xunitTest);
            NativeTestMethod nativeTestMethod = new NativeTestMethod(typeFullName, methodName);

            var paramTypes = GetParamTypes(xunitTest);
            // A parameterless method leaves ParametersTypes unset rather than setting an empty
            // array.
            if (paramTypes != null && paramTypes.Length > 0)
                nativeTestMethod.ParametersTypes = paramTypes;

            return nativeTestMethod;
        }

        /// <summary>
        /// Returns null when the method isn't reflection-backed; the type name comes from the
        /// reflected method's declaring type.
        /// </summary>
        internal static NativeTestMethod GetNativeTestMethod(Xunit.Abstractions.ITestMethod method)
        {
            if (method == null)
                return default;

            if (!(method.Method is IReflectionMethodInfo methodInfo) || methodInfo.MethodInfo == null)
                return default;

            string typeFullName = methodInfo.MethodInfo.DeclaringType.FullName;
            string methodName = methodInfo.Name;

            NativeTestMethod nativeTestMethod = new NativeTestMethod(typeFullName, methodName);

            var paramTypes = GetParamTypes(methodInfo.MethodInfo);
            if (paramTypes != null && paramTypes.Length > 0)
                nativeTestMethod.ParametersTypes = paramTypes;

            return nativeTestMethod;
        }
    }
}
