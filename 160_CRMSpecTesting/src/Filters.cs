/*
 * Turns the runner's ITestFilter list into wrappers and applies them to collected contexts. Type
 * filters keep whole contexts, and member filters keep single specifications. Filter appends the
 * survivors to the caller's list and returns how many specifications that list holds.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Machine.Specifications.Model;
using Machine.Specifications.Factories;
using DevExpress.CodeRush.Core.Testing;

namespace CR_MSpecTesting {
	internal sealed class Filters {
		List<IFilter> _Filters;
		public Filters(IEnumerable<ITestFilter> filters) {
			_Filters = WrapFilters(filters);
		}
		public static List<IFilter> WrapFilters(IEnumerable<ITestFilter> testFilters) {
			List<IFilter> filters = new List<IFilter>();
			if(testFilters == null)
				return filters;
			foreach(ITestFilter testFilter in testFilters) {
				IFilter filter = WrapFilter(testFilter);
				if(filter != null)
					filters.Add(filter);
			}
			return filters;
		}
		/// <summary>
		/// Picks the wrapper by FilterType and casts to match. An unknown type gives null, which
		/// WrapFilters leaves out.
		/// </summary>
		static IFilter WrapFilter(ITestFilter filter) {
			switch(filter.FilterType) {
				case TestFilterType.Namespace:
					return new NamespaceFilter((NamespaceTestFilter)filter);
				case TestFilterType.Tests:
					return new TestsFilter((TestsTestFilter)filter);
				case TestFilterType.Type:
					return new TypeFilter((TypeTestFilter)filter);
				case TestFilterType.Method:
					return new MethodFilter((MethodTestFilter)filter);
				case TestFilterType.Category:
					return new CategoryFilter((CategoryTestFilter)filter);
				default:
					return null;
			}
		}
		public int Filter(List<Context> contexts, List<Context> result) {
			if(contexts == null)
				return 0;
			// With no filters, every context passes unchanged.
			if(_Filters == null || _Filters.Count == 0) {
				result.AddRange(contexts);
				return result.Sum(x => x.Specifications.Count());
			}
			Dictionary<Context, Context> filteredContexts = new Dictionary<Context, Context>();
			ContextFactory factory = new ContextFactory();
			foreach(Context context in contexts) {
				Context crContext;
				if(!filteredContexts.TryGetValue(context, out crContext))
					crContext = null;
				foreach(IFilter filter in _Filters) {
					ITypeFilter typeFilter = filter as ITypeFilter;
					// A type match adds the whole context once, removes any partial context a
					// member filter built for it earlier in this loop, and skips the remaining
					// filters. For example, a method filter on A.should_x followed by a type
					// filter on A leaves all of A.
					if(typeFilter != null && typeFilter.Match(context) && !result.Contains(context)) {
						if(crContext != null)
							result.Remove(crContext);
						result.Add(context);
						break;
					}
					IMemberFilter memberFilter = filter as IMemberFilter;
					if(memberFilter != null) {
						foreach(Specification specification in context.Specifications) {
							if(memberFilter.Match(context, specification)) {
								// The first matching specification creates a new context from the
								// instance and that specification's field. Later matches join it
								// unless a specification with the same FieldInfo is already there,
								// so two filters naming one test add it only once.
								if(crContext == null) {
									crContext = factory.CreateContextFrom(context.Instance, specification.FieldInfo);
									filteredContexts[context] = crContext;
									result.Add(crContext);
								}
								else if(!crContext.Specifications.Any(x => x.FieldInfo == specification.FieldInfo))
									crContext.AddSpecification(specification);
							}
						}
					}
				}
			}
			// Counts specifications across every context in result, including any the caller put
			// there earlier.
			return result.Sum(x => x.Specifications.Count());
		}
	}
}
