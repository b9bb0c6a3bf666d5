/*
 * Holds what is known about one candidate test member and its fixture while handlers decide
 * whether it is a test, collecting flags, a description, row tests and a list of categories.
 * Categories arrive as plain strings, from attribute arguments on an element, or from
 * assembly-level attributes of a project. The attribute routes rely on the inherited name
 * building, matching, text extraction and caching in UnitTestEventArgs. The row-test and category
 * lists are created on first add, so RowTests and Categories stay null until something is added.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	public class AddTestMethodEventArgs : UnitTestEventArgs {
		/// <summary>
		/// The member being examined; set only by the constructor.
		/// </summary>
		IMemberElement _Method = null;
		ITypeElement _Fixture = null;
		bool _IsTestMethod = false;
		bool _IsIgnored = false;
		bool _IsFailed = false;
		bool _IsCandidateTestMethod = false;
		string _Description = null;
		/// <summary>
		/// Created lazily by AddRowTest, so it is null when no row test was added.
		/// </summary>
		List<TestMethod> _RowTests = null;
		private string _File;
		/// <summary>
		/// Created lazily and kept free of duplicates by AddCategory and the Category setter, but
		/// not by the Categories setter, which copies its input as is.
		/// </summary>
		List<string> _Categories = null;
		public AddTestMethodEventArgs(IMemberElement method, ITypeElement fixture, string file, SourceTreeResolver resolver)
			: base(resolver) {
			this._Method = method;
			this._Fixture = fixture;
			this._File = file;
		}
		/// <summary>
		/// Null tests are dropped; otherwise they are appended in call order, with no duplicate
		/// check.
		/// </summary>
		public void AddRowTest(TestMethod test) {
			if(test == null)
				return;
			if(_RowTests == null)
				_RowTests = new List<TestMethod>();
			_RowTests.Add(test);
		}
		/// <summary>
		/// Null or empty names are ignored and a name already present is not added again; matching
		/// is case-sensitive, so "Fast" and "fast" are both kept.
		/// </summary>
		public void AddCategory(string category) {
			if(string.IsNullOrEmpty(category))
				return;
			if(_Categories == null) _Categories = new List<string>();
			else if(_Categories.Contains(category)) return;
			_Categories.Add(category);
		}
		public void AddCategories(IEnumerable<string> categories) {
			if(categories == null) return;
			foreach(string category in categories)
				AddCategory(category);
		}
		/// <summary>
		/// Matches assembly attributes by exact short name, either "Name" or "NameAttribute", and
		/// then by resolved full name without walking base types. For each match, the text of its
		/// first argument becomes a category.
		/// </summary>
		public void AddCategoriesFromAssemblyAttributes(string attributeNamespace, string attributeName, IProjectElement project) {
			if(string.IsNullOrEmpty(attributeNamespace) || string.IsNullOrEmpty(attributeName)) return;
			if(project == null) return;
			string fullName = GetFullName(attributeName, attributeNamespace);
			foreach(IAttributeElement attribute in GetAssemblyAttributes(project)) {
				bool isMatch = IsAttributeMatch(attribute, attributeName, fullName, false);
				if(isMatch) AddCategory(GetAttributeText(attribute));
			}
		}
		/// <summary>
		/// Uses the cached, non-derived attribute lookup of the base class and turns the first
		/// argument of each match into a category; an attribute without arguments adds nothing,
		/// because its text is empty.
		/// </summary>
		public void AddCategoriesFromAttributes(string attributeNamespace, string attributeName, IElement element) {
			if(string.IsNullOrEmpty(attributeNamespace) || string.IsNullOrEmpty(attributeName) || element == null)
				return;
			IEnumerable<IAttributeElement> attributes = GetAttributes(attributeNamespace, attributeName, element);
			if(attributes == null) return;
			foreach(IAttributeElement attribute in attributes)
				AddCategory(GetAttributeText(attribute));
		}
		/// <summary>
		/// The project's own attribute list is read only on a cache miss, and each attribute it
		/// returns is then stored in AttributeCache for the project.
		/// </summary>
		public IEnumerable<IAttributeElement> GetAssemblyAttributes(IProjectElement project) {
			if(project == null) return new IAttributeElement[] { };
			IEnumerable<IAttributeElement> attributes = AttributeCache.GetCachedAttributes(project, string.Empty);
			if(attributes != null) return attributes;
			attributes = project.GetAssemblyAttributes();
			if(attributes != null)
				foreach(IAttributeElement attribute in attributes)
					AttributeCache.AddCachedAttribute(project, string.Empty, attribute);
			return attributes;
		}

		/// <summary>
		/// The getter gives only the first category. Setting null clears every category, and
		/// setting a value appends it unless it is present, so earlier categories are kept.
		/// </summary>
		[Obsolete("Use Categories property.")]
		public string Category {
			get { return _Categories == null || _Categories.Count == 0 ? null : _Categories[0]; }
			set {
				if(value == null) _Categories = null;
				else {
					if(_Categories == null) _Categories = new List<string>();
					else if(_Categories.Contains(value)) return;
					_Categories.Add(value);
				}
			}
		}
		/// <summary>
		/// The getter returns the live list, which may be null. The setter replaces it with a copy
		/// of the sequence without removing duplicates.
		/// </summary>
		public IEnumerable<string> Categories {
			get { return _Categories; }
			set {
				if(value == null) _Categories = null;
				else _Categories = new List<string>(value);
			}
		}
		public string Description {
			get { return _Description; }
			set { this._Description = value; }
		}
		public bool IsTestMethod {
			get { return _IsTestMethod; }
			set { this._IsTestMethod = value; }
		}
		public IMemberElement Method {
			get { return _Method; }
		}
		public string File {
			get { return _File; }
		}
		public IEnumerable<TestMethod> RowTests {
			get { return _RowTests; }
		}
		public ITypeElement Fixture {
			get { return _Fixture; }
		}
		public bool IsIgnored {
			get { return _IsIgnored; }
			set { _IsIgnored = value; }
		}
		public bool IsFailed {
			get { return _IsFailed; }
			set { _IsFailed = value; }
		}
		public bool IsCandidateTestMethod {
			get { return _IsCandidateTestMethod; }
			set { _IsCandidateTestMethod = value; }
		}
	}
}
