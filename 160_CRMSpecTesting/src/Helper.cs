/*
 * Static helpers that map MSpec contexts and specifications to the runner's test names, categories
 * and statuses. A test name is the specification's field name, except that a behaviour
 * specification takes the name of the context's Behaves_like field. As a result, all
 * specifications from one behaviours class share one test name, which the filters and the run
 * listener rely on to match and group results.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;
using Machine.Specifications;
using Machine.Specifications.Model;
using Machine.Specifications.Runner;
using DevExpress.CodeRush.Core.Testing;
using MSpec = Machine.Specifications;

namespace CR_MSpecTesting {
	public class Helper {
		/// <summary>
		/// Returns null when no test name can be found. The category is attached only when it is
		/// non-empty.
		/// </summary>
		public static NativeTestMethod GetNativeTestMethod(Context context, Specification specification) {
			string testName = GetTestName(context, specification);
			if(String.IsNullOrEmpty(testName))
				return null;
			string category = GetCategory(context);
			NativeTestMethod test = new NativeTestMethod(context.Type.FullName, testName);
			if(!string.IsNullOrEmpty(category))
				test.Categories = new string[] { category };
			return test;
		}
		/// <summary>
		/// The subject's description is used first. When it is empty, the full concern is used
		/// instead, and a missing subject gives null.
		/// </summary>
		public static string GetCategory(Context context) {
			if(context == null || context.Subject == null)
				return null;
			if(!String.IsNullOrEmpty(context.Subject.Description))
				return context.Subject.Description;
			else
				return context.Subject.FullConcern;
		}
		/// <summary>
		/// Searches declared-only, non-public instance fields, so fields inherited from a base
		/// context are not included.
		/// </summary>
		static IEnumerable<FieldInfo> GetPrivateFields(Type type) {
			return type.GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
		}
		/// <summary>
		/// Generic types are compared by their definition, so Behaves_like&lt;SomeBehaviors&gt;
		/// counts as Behaves_like&lt;&gt;.
		/// </summary>
		static bool IsOfType(Type type, Type fieldType) {
			if(type.IsGenericType)
				return type.GetGenericTypeDefinition() == fieldType;
			else
				return type == fieldType;
		}
		/// <summary>
		/// Finds the context's Behaves_like&lt;T&gt; field whose T declared the behaviour
		/// specification. For example, a field it_behaves of type Behaves_like&lt;SomeBehaviors&gt;
		/// gives it_behaves for each specification declared in SomeBehaviors. Returns null when no
		/// such field exists or the context type has no full name.
		/// </summary>
		static string GetBehaviorSpecificationName(Context context, BehaviorSpecification specification) {
			if(specification == null)
				return null;
			FieldInfo fieldInfo = specification.FieldInfo;
			if(fieldInfo == null || String.IsNullOrEmpty(fieldInfo.Name))
				return null;
			Type specificationDeclaringType = specification.FieldInfo.DeclaringType;
			foreach(FieldInfo info in GetPrivateFields(context.Instance.GetType())) {
				if(IsOfType(info.FieldType, typeof(Behaves_like<>)) && info.FieldType.GetGenericArguments().First() == specificationDeclaringType) {
					if(String.IsNullOrEmpty(context.Type.FullName))
						return null;
					return info.Name;
				}
			}
			return null;
		}
		/// <summary>
		/// Behaviour specifications never fall back to their field name. If no Behaves_like field
		/// matches, they have no test name.
		/// </summary>
		public static string GetTestName(Context context, Specification specification) {
			FieldInfo fieldInfo = specification.FieldInfo;
			if(fieldInfo == null || String.IsNullOrEmpty(fieldInfo.Name))
				return null;
			if(specification is BehaviorSpecification)
				return GetBehaviorSpecificationName(context, (BehaviorSpecification)specification);
			return fieldInfo.Name;
		}
		/// <summary>
		/// Joins the type full name and the test name with a dot, as in Ns.When_x.should_y. Returns
		/// null when either part is missing.
		/// </summary>
		public static string GetTestFullName(Context context, Specification specification) {
			if(specification == null || context == null || context.Type == null)
				return null;
			string typeName = context.Type.FullName;
			if(String.IsNullOrEmpty(typeName))
				return null;
			string testName = GetTestName(context, specification);
			if(String.IsNullOrEmpty(testName))
				return null;
			return String.Format("{0}.{1}", typeName, testName);
		}
		public static Specification GetSpecification(Context context, string specificationName) {
			if(String.IsNullOrEmpty(specificationName) || context == null)
				return null;
			IEnumerable<Specification> specifications = context.Specifications;
			foreach(Specification specification in specifications) {
				if(String.Compare(specificationName, specification.Name) == 0)
					return specification;
			}
			return null;
		}
		/// <summary>
		/// A specification whose containing type differs from the context type came from a
		/// behaviours class, so only BehaviorSpecification instances are compared by name.
		/// Otherwise the first name match of any kind wins.
		/// </summary>
		public static Specification GetSpecification(Context context, SpecificationInfo specificationInfo) {
			if(specificationInfo == null || String.IsNullOrEmpty(specificationInfo.Name) || context == null)
				return null;
			bool isBehaviourSpecification = String.Compare(specificationInfo.ContainingType, context.Type.FullName) != 0;
			IEnumerable<Specification> specifications = context.Specifications;	
			foreach(Specification specification in specifications) {
				if(!isBehaviourSpecification || specification is BehaviorSpecification) {
                    if(String.Compare(specificationInfo.Name, specification.Name) == 0)
					    return specification;
                }
			}
			return null;
		}
		public static NativeTestMethod GetNativeTestMethod(Context context, string specificationName) {
			Specification spec = GetSpecification(context, specificationName);
			if(spec == null)
				return null;
			return GetNativeTestMethod(context, spec);
		}
		/// <summary>
		/// Failing, Ignored and Passing map one to one. NotImplemented, any other status and a null
		/// result all become NotTested.
		/// </summary>
		public static TestStatus TranslateTestStatus(MSpec.Result result) {
			if(result == null)
				return TestStatus.NotTested;
			switch(result.Status) {
				case MSpec.Status.Failing :
					return TestStatus.Failed;
				case MSpec.Status.Ignored :
					return TestStatus.Ignored;
				case MSpec.Status.NotImplemented :
					return TestStatus.NotTested;
				case MSpec.Status.Passing :
					return TestStatus.Passed;
				default :
					return TestStatus.NotTested;
			}
		}
        /// <summary>
        /// Counts by copying the enumerable into a list. A null context gives 0.
        /// </summary>
        public static int GetSpecificationsCount(Context context) {
            if(context == null)
                return 0;
			List<Specification> specifications = new List<Specification>(context.Specifications);
            return specifications.Count;
        }
    }
}
