/*
 * Describes one unit test, built either from a parsed test method and its fixture or, through
 * FromNativeTestMethod, from a NativeTestMethod that a test runner reports. The constructor
 * resolves the source file, namespace, fixture name, project and parameter types from the source
 * model. FromNativeTestMethod falls back to TestMethodWithParametrizedFixture or TestMethodDynamic
 * when it cannot find a plain, non-generic member. Run results build up in a history list through
 * SetResult and Reset, and Status, Duration and the step counts for reports are all derived from
 * that list. Identity is decided by Equals against other instances and by EqualsTo against runner
 * tests, and a successful EqualsTo also refreshes description, categories and key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	/// <summary>
	/// NameRange and FixtureNameRange are marked NonSerialized, so a deserialized instance does not
	/// carry them.
	/// </summary>
	[Serializable]
	public class TestMethod {
		string _FullName;
		string _NativeName;
		string _NativeTypeName;
		/// <summary>
		/// Starts as the member name; the ParamValues setter rewrites it to include the argument
		/// list, and Name returns it.
		/// </summary>
		string _FormatedName;
		string _File;
		string _MethodFile;
		List<string> _Categories;
		string _Description;
		string _ProjectName;
		string _ProjectLocation;
		/// <summary>
		/// Fixture name without its namespace, with nested types joined by '+' and generic types
		/// suffixed with `count; FixtureFullName puts the namespace back in front.
		/// </summary>
		string _FixtureReflectionFullName;
		string _FixtureDXFullName;
		string _NamespaceFullName;
		string[] _ParamTypes;
		string[] _ParamValues;
		/// <summary>
		/// Optional runner key; when both sides have one, it decides whether two tests match.
		/// </summary>
		string _NativeKey;
		UnitTestProvider _Provider;
		/// <summary>
		/// Null until the first SetResult and set back to null by Reset; Status, Duration and step
		/// counts read it.
		/// </summary>
		List<TestResult> _TestResults;
		[NonSerialized]
		SourceRange _NameRange;
		[NonSerialized]
		SourceRange _FixtureNameRange;

		public TestMethod(IMemberElement member, UnitTestProvider provider, ITypeElement fixture, string file, IEnumerable<string> categories, string description) {
			// With a null member, provider or fixture the object is still created, but every field
			// keeps its default.
			if (member == null || provider == null || fixture == null) return;
			_FixtureNameRange = fixture.FirstNameRange;
			if (member.FirstFile != null)
				_MethodFile = member.FirstFile.Name;
			// An explicit file wins. Otherwise the method's own file is used if it is one of the
			// fixture's files, else the fixture's first file. If neither applies, _File stays
			// null.
			if (!String.IsNullOrEmpty(file)) _File = file;
			else if (fixture.FirstFile != null) {
				if (!String.IsNullOrEmpty(_MethodFile)) {
					for (int i = 0; i < fixture.Files.Count; i++) {
						if (fixture.Files[i].Name == _MethodFile) {
							_File = _MethodFile;
							break;
						}
					}
				}
				if (String.IsNullOrEmpty(_File))
					_File = fixture.FirstFile.Name;
			}
			// Must run before GetFullNameExcludeNamespace, which strips _NamespaceFullName from
			// the front, and before FixtureFullName is read on the next lines.
			SetNamespace(fixture);
			_FormatedName = member.Name;
			_FixtureReflectionFullName = GetFullNameExcludeNamespace(fixture);
			_FixtureDXFullName = fixture.FullName;
			// For example, namespace "A.B", fixture "Outer+Inner" and member "Test" give
			// "A.B.Outer+Inner.Test".
			_FullName = String.Format("{0}.{1}", FixtureFullName, _FormatedName);
			_ProjectName = string.Empty;
			IProjectElement project = fixture.Project;
			if (project == null)
				project = member.Project;
			if (project != null) {
				_ProjectName = project.FullName;
				// Location starts equal to the project full name; SetProjectLocation can replace
				// it later.
				_ProjectLocation = project.FullName;
			}
			SetNameRange(member);
			SetParametersTypes(member);
			_Provider = provider;
			Categories = categories;
			_Description = description;
		}
		protected void SetParametersTypes(string[] paramTypes) {
			_ParamTypes = paramTypes;
		}
		void SetNamespace(ITypeElement type) {
			// Takes the nearest enclosing namespace; with none, _NamespaceFullName keeps its
			// current value.
			INamespaceElement namespaceElement = type.GetParent(LanguageElementType.Namespace, new LanguageElementType[0]) as INamespaceElement;
			if (namespaceElement == null)
				return;
			_NamespaceFullName = namespaceElement.FullName;
		}
		bool HasNamespace() {
			return !String.IsNullOrEmpty(_NamespaceFullName);
		}
		/// <summary>
		/// Removes the namespace and the dot after it from the full name: "A.B.Fixture" with
		/// namespace "A.B" drops 4 characters and leaves "Fixture". Throws if the name does not
		/// start with the namespace.
		/// </summary>
		string GetFullNameExcludeNamespace(IElement element) {
			string typeWithoutNS = GetFullName(element);
			if (String.IsNullOrEmpty(typeWithoutNS))
				return string.Empty;
			if (!HasNamespace())
				return typeWithoutNS;
			if (!typeWithoutNS.StartsWith(_NamespaceFullName))
				throw new Exception(string.Format("{0} doesn't contains {1}", typeWithoutNS, _NamespaceFullName));
			typeWithoutNS = typeWithoutNS.Remove(0, _NamespaceFullName.Length + 1);
			return typeWithoutNS;
		}
		/// <summary>
		/// Only methods add types. A parameter whose type yields an empty name is skipped. A method
		/// without parameters leaves _ParamTypes null, and EqualsTo then does no type check.
		/// </summary>
		void SetParametersTypes(IMemberElement member) {
			if (member == null)
				return;
			IMethodElement method = member as IMethodElement;
			if (method == null || method.Parameters == null || method.Parameters.Count == 0)
				return;
			List<string> typesList = new List<string>();
			foreach (IParameterElement parameter in method.Parameters) {
				if (parameter.Type != null) {
					string typeName = GetTypeName(parameter.Type);
					if (!String.IsNullOrEmpty(typeName))
						typesList.Add(typeName);
				}
			}
			_ParamTypes = typesList.ToArray();
		}
		/// <summary>
		/// Peels array layers into a suffix ("[]" for rank 1, "[,]" for rank 2) and then adds the
		/// element type's full name. Generic type parameters use their bare name, such as "T". An
		/// unresolved dynamic becomes "System.Object".
		/// </summary>
		string GetTypeName(ITypeReferenceExpression type) {
			string typeName = string.Empty;
			while (type != null && type.IsArrayType) {
				typeName = string.Format("[{0}]{1}", new string(',', type.Rank - 1), typeName);
				type = type.BaseType;
			}
			if (type != null) {
				IElement declaration = type.GetDeclaration();
				if (declaration != null) {
					if (declaration.Parent is GenericModifier)
						typeName = declaration.Name + typeName;
					else
						typeName = declaration.FullName + typeName;
				}
				else if (type.IsDynamic)
					return "System.Object";
			}
			return typeName;
		}
		/// <summary>
		/// Walks up through the parents while they are types or members, and also namespaces unless
		/// excludeNamespace is set. Each name is prefixed with '+' for a type nested in a type and
		/// '.' otherwise. Example: N, Outer, Inner&lt;T&gt; gives ".N.Outer+Inner`1", and the
		/// leading dot is then removed.
		/// </summary>
		static string GetFullName(IElement element, bool excludeNamespace) {
			IElement elementInitial = element;
			String fullName = String.Empty;
			while (element != null
					&& (element is ITypeElement || element is IMemberElement ||
						(!excludeNamespace && element is INamespaceElement))) {
				string pointerString = element is ITypeElement && element.Parent is ITypeElement ? "+" : ".";
				ITypeElement typeElement = element as ITypeElement;
				if (typeElement != null && typeElement.IsGeneric && typeElement.TypeParameters != null)
					fullName = String.Format("{0}{1}`{2}{3}", pointerString, SourceModelUtils.CleanUpName(element.Name), typeElement.TypeParameters.Count, fullName);
				else
					fullName = pointerString + SourceModelUtils.CleanUpName(element.Name) + fullName;
				element = element.Parent;
			}
			// True when the element is NOT a LanguageElement, so the Visual Basic root namespace
			// is put in front only for LanguageElement instances, and the leading dot then joins
			// it to the name.
			bool initialIsLanguageElement = !(elementInitial is LanguageElement);
			if (!String.IsNullOrEmpty(fullName)) {
				if (ParserServices.IsInVisualBasic(elementInitial) && !excludeNamespace && !initialIsLanguageElement && elementInitial.Project != null &&
					!String.IsNullOrEmpty(elementInitial.Project.RootNamespace))
					fullName = elementInitial.Project.RootNamespace + fullName;
				else
					fullName = fullName.Remove(0, 1);
			}
			return fullName;
		}

		/// <summary>
		/// True when the history is exactly one Ignored result with no children. That entry is
		/// treated as a placeholder: SetResult replaces it and Reset keeps it.
		/// </summary>
		bool IsDefaultIgnored() {
			if (_TestResults == null)
				return false;
			if (_TestResults.Count != 1)
				return false;
			TestResult result = _TestResults[0];
			if (result.Status != TestStatus.Ignored)
				return false;
			return (result.Children == null || result.Children.Length == 0);
		}
		#region Protected
		protected internal void SetProvider(UnitTestProvider provider) { _Provider = provider; }
		protected internal void SetFixtureFullName(string fullName) { _FixtureReflectionFullName = fullName; }
		protected internal void SetNativeName(string fullName) { _NativeName = fullName; }
		protected internal void SetNativeKey(string key) { _NativeKey = key; }
		protected internal void SetNamespaceFullName(string fullName) { _NamespaceFullName = fullName; }
		protected internal void SetFullName(string fullName) { _FullName = fullName; }
		protected internal void SetFormatedName(string formatedName) { _FormatedName = formatedName; }
		protected internal void SetFixtureNameRange(SourceRange nameRange) { _FixtureNameRange = nameRange; }
		/// <summary>
		/// Only the first name range is kept; with no ranges the previous value stays.
		/// </summary>
		protected internal void SetNameRange(IMemberElement member) {
			if (member != null && member.NameRanges != null && member.NameRanges.Count > 0)
				_NameRange = member.NameRanges[0];
		}
		#endregion // Protected
		/// <summary>
		/// Description falls back to Name, so a display text is present whenever Name is.
		/// </summary>
		public override string ToString() {
			return Description;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetProjectName(string name) {
			// A null or empty name is ignored and the previous value kept.
			if (String.IsNullOrEmpty(name)) return;
			_ProjectName = name;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetProjectLocation(string location) {
			if (String.IsNullOrEmpty(location)) return;
			_ProjectLocation = location;
		}
		/// <summary>
		/// Returns full name element's.
		/// </summary>
		/// <param name="element">Using element.</param>
		/// <returns>Full name of element. </returns>
		public static string GetFullName(IElement element) {
			return GetFullName(element, false);
		}
		/// <summary>
		/// Adds result at test results history.
		/// </summary>
		/// <param name="result">Using result.</param>
		public void SetResult(TestResult result) {
			if (result == null) return;
			if (_TestResults == null)
				_TestResults = new List<TestResult>();
			// A lone ignored placeholder is dropped so that the first real result replaces it
			// rather than joining it.
			if (IsDefaultIgnored())
				_TestResults.Clear();
			// Stores result.Clone() rather than the instance passed in.
			_TestResults.Add(result.Clone());
		}
		/// <summary>
		/// Adds results at test results history.
		/// </summary>
		/// <param name="results">Using results.</param>
		public void SetResults(TestResult[] results) {
			if (results == null || results.Length == 0) return;
			// Each result goes through SetResult, so placeholder clearing can only happen before
			// the first one is added.
			foreach (TestResult result in results)
				SetResult(result);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetFile(string file) {
			_File = file;
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public void SetMethodFile(string file) {
			_MethodFile = file;
		}
		public static bool operator==(TestMethod left, TestMethod right) {
			// Two null references compare equal; a null against an instance does not.
			if (ReferenceEquals(left, null))
				return ReferenceEquals(right, null);
			return left.Equals(right);
		}
		public static bool operator!=(TestMethod left, TestMethod right) {
			return !(left == right);
		}
		public override bool Equals(object obj) {
			// Objects that are not TestMethod fall back to object reference equality.
			if (obj is TestMethod) return Equals((TestMethod)obj);
			return base.Equals(obj);
		}
		/// <summary>
		/// Returns true if object equals.
		/// </summary>
		/// <param name="obj">Compare to.</param>
		public bool Equals(TestMethod obj) {
			if (ReferenceEquals(obj, null)) return false;
			if (String.Compare(Name, obj.Name) != 0) return false;
			if (String.Compare(FixtureFullName, obj.FixtureFullName) != 0) return false;
			if (String.Compare(File, obj.File) != 0) return false;
			if (NameRange != obj.NameRange) return false;
			// Keys are compared only when both are non-empty, so a missing key on either side
			// never makes two tests differ.
			if (!String.IsNullOrEmpty(NativeKey)
				&& !String.IsNullOrEmpty(obj.NativeKey) && String.Compare(NativeKey, obj.NativeKey) != 0) return false;
			return true;
		}
		public override int GetHashCode() {
			unchecked {
				// Hashes only Name, FixtureFullName and File, all of which Equals also compares.
				// It uses the current-culture comparer, matching the culture-sensitive
				// String.Compare in Equals.
				return (GetStringHashCode(Name) * 397 ^ GetStringHashCode(FixtureFullName)) * 397 ^ GetStringHashCode(File);
			}
		}
		static int GetStringHashCode(string value) {
			return value == null ? 0 : StringComparer.CurrentCulture.GetHashCode(value);
		}
		/// <summary>
		/// Returns TestMethod by NativeTestMethod.
		/// </summary>
		/// <param name="test">Native test method.</param>
		/// <param name="provider">UnitTestProvider</param>
		/// <param name="projectName">Name of founded project.</param>
		/// <returns></returns>
		public static TestMethod FromNativeTestMethod(NativeTestMethod test, UnitTestProvider provider, string projectName) {
			// Returns null when there is no provider or no project with that full name in the
			// active solution.
			if (provider == null) return null;
			ProjectElement project = CodeRush.Source.ActiveSolution.GetProjectByFullName(projectName);
			if (project == null) return null;
			if (test.ForceDinamic)
				return new TestMethodDynamic(null, test, projectName, provider);
			// Cuts the argument list off the runner name, so "Add(1,2)" becomes "Add". An index of
			// 0 or -1 keeps the whole name.
			int length = test.Name.IndexOf('(');
			string methodShortName = length <= 0 ? test.Name : test.Name.Substring(0, length);
			// Runners join nested types with '+', but the source lookup expects '.'.
			string typeName = test.TypeFullName.Replace("+", ".");
			IMemberElement member = null;
			ITypeElement type = project.FindElementByFullName(typeName) as ITypeElement;
			if (type != null) {
				// Generic fixtures are not matched directly; they go on to the
				// parametrized-fixture path below.
				if (type.IsGeneric)
					type = null;
				else
					member = type.FindMember(methodShortName);
			}
			if (member != null) {
				if (type == null)
					type = member.Parent as ITypeElement;
				if (type != null && !type.IsGeneric) {
					TestMethod result = new TestMethod(member, provider, type, String.Empty, test.Categories, test.Description);
					// The ParamValues setter also rewrites the name, so "Add" with {"1","2"}
					// becomes "Add(1, 2)".
					result.ParamValues = test.Parameters;
					result.NativeName = test.Name;
					result.NativeTypeName = test.TypeFullName;
					result.NativeKey = test.NativeKey;
					return result;
				}
			}
			// Handles fixtures with constructor or generic arguments: "NS.Fixture<int,string>(5)"
			// is cut to "NS.Fixture<int,string>" and then becomes "NS.Fixture`2" before the
			// lookup.
			if (typeName.Contains("(") || typeName.Contains("<")) {
				length = typeName.IndexOf('(');
				if (length > 0)
					typeName = typeName.Substring(0, length);
				typeName = ReplaceGenericToCount(typeName);
				type = project.FindElementByFullName(typeName) as ITypeElement;
				if (type != null) {
					return new TestMethodWithParametrizedFixture(type, test, projectName, provider);
				}
			}
			// Anything that could not be tied to a source type becomes a dynamic test.
			return new TestMethodDynamic(null, test, projectName, provider);
		}
		/// <summary>
		/// Return name with generic types replaced by count of types.
		/// </summary>
		/// <remarks>Warning!: This method doesn't doing for method.</remarks>
		/// <param name="name">Name with generic.</param>
		/// <returns>Name with count generic types.</returns>
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public static string ReplaceGenericToCount(string name) {
			if (string.IsNullOrEmpty(name)) return name;
			// Counts commas at depth zero inside the first '<' and stops at its matching '>'.
			// "F<Dictionary<int,string>,bool>" gives 2 and returns "F`2", and anything after the
			// '>' is dropped. Names without '<', or starting with it, come back unchanged.
			int length = name.IndexOf('<');
			if (length <= 0)
				return name;
			int count = 1;
			int indentCount = 0;
			for (int i = length + 1; i < name.Length; i++) {
				char c = name[i];
				if (c == '<') {
					indentCount++;
					continue;
				}
				if (c == '>') {
					indentCount--;
					if (indentCount < 0) break;
					continue;
				}
				if (indentCount == 0 && c == ',')
					count++;
			}
			return name.Substring(0, length) + "`" + count;
		}

		/// <summary>
		/// Convert test method to native test method.
		/// </summary>
		/// <returns>Native test method.</returns>
		public NativeTestMethod ToNativeTestMethod() {
			// NativeTypeName and NativeName fall back to FixtureFullName and Name when the runner
			// never set them.
			NativeTestMethod result = new NativeTestMethod(NativeTypeName, NativeName, ParamValues, ParamTypes);
			result.Description = Description;
			result.Categories = Categories;
			result.NativeKey = _NativeKey;
			return result;
		}
		/// <summary>
		/// Reset test result history. But saves ignored methods.
		/// </summary>
		public void Reset() {
			if (_TestResults != null)
			{
				// A placeholder ignored history survives Reset; any other history is cleared and
				// dropped.
				if (IsDefaultIgnored()) return;
				_TestResults.Clear();
			}
			_TestResults = null;
		}
		/// <summary>
		/// Returns count step with key. Need for report.
		/// </summary>
		/// <param name="key">Using key.</param>
		/// <returns>Count steps.</returns>
		public int GetStepsCount(TestStatus key) {
			if (TestResults == null || TestResults.Length == 0)
				return ((key & Status) == 0) ? 0 : 1;
			int count = 0;
			foreach (TestResult result in TestResults)
				count += result.GetStepsCount(key);
			return count;
		}
		/// <summary>
		/// Returns counts step with keys. Need for report.
		/// </summary>
		/// <param name="keys">Using keys.</param>
		/// <param name="counts">Using counts.</param>
		public void GetStepsCounts(TestStatus[] keys, int[] counts) {
			// Returns without counting unless counts is exactly as long as keys. Counts are added
			// to the existing values, so a caller can gather totals across many tests.
			if (keys == null || keys.Length == 0 || counts == null || counts.Length != keys.Length)
				return;
			if (TestResults == null || TestResults.Length == 0) {
				TestStatus status = Status;
				for (int i = 0; i < keys.Length; i++)
					if ((keys[i] & status) != 0)
						counts[i] = counts[i] + 1;
				return;
			}
			foreach (TestResult result in TestResults)
				result.GetStepsCounts(keys, counts);
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public bool EqualsTo(NativeTestMethod test, string project) {
			// Matches on native name, native type name and project. When both sides have keys, the
			// key alone decides and a match refreshes description and categories. Otherwise
			// parameter types and values are compared element by element wherever this side has
			// them.
			if (ReferenceEquals(test, null)) return false;
			if (String.Compare(NativeName, test.Name) != 0) return false;
			if (String.Compare(NativeTypeName, test.TypeFullName) != 0) return false;
			if (ProjectName != project) return false;
			if (!String.IsNullOrEmpty(_NativeKey) && !String.IsNullOrEmpty(test.NativeKey)) {
				if (String.Compare(_NativeKey, test.NativeKey) != 0) return false;
				if (!String.IsNullOrEmpty(test.Description))
					_Description = test.Description;
				Categories = test.Categories;
				return true;
			}
			// A null ParamTypes or ParamValues puts no constraint on the runner test.
			if (ParamTypes != null) {
				if (test.ParametersTypes == null || ParamTypes.Length != test.ParametersTypes.Length)
					return false;
				for (int i = 0; i < ParamTypes.Length; i++) {
					if (ParamTypes[i] != test.ParametersTypes[i])
						return false;
				}
			}
			if (ParamValues != null) {
				if (test.Parameters == null || ParamValues.Length != test.Parameters.Length)
					return false;
				for (int i = 0; i < ParamValues.Length; i++) {
					if (String.Compare(ParamValues[i], test.Parameters[i]) != 0)
						return false;
				}
			}
			// A match also copies the runner's description (when not empty), its categories and
			// its key, including an empty key.
			if (!String.IsNullOrEmpty(test.Description))
				_Description = test.Description;
			Categories = test.Categories;
			_NativeKey = test.NativeKey;
			return true;
		}
		/// <summary>
		/// Set "Changed" properties for all test history.
		/// </summary>
		public void SetChanged() {
			if (_TestResults == null || _TestResults.Count == 0)
				return;
			foreach (TestResult result in _TestResults)
				result.SetChanged();
		}
		/// <summary>
		/// Returns default formated name by parameters.
		/// </summary>
		/// <returns>Calculating formated name.</returns>
		public static string CalculateFormatedName(string formatedName, string[] @params) {
			// Drops any existing "(...)" and appends the trimmed values: "Add(1, 2)" with {" 3","4
			// "} becomes "Add(3, 4)". Null or empty params return the name unchanged, so an old
			// suffix stays.
			if (@params == null || @params.Length == 0) return formatedName;
			int index = formatedName.IndexOf('(');
			if (index > 0)
				formatedName = formatedName.Substring(0, index);
			string sParams = string.Empty;
			for (int i = 0; i < @params.Length; i++)
			{
				sParams += @params[i].Trim();
				if (i < @params.Length - 1)
					sParams += ", ";
			}
			return String.Format("{0}({1})", formatedName, sParams);
		}

		public bool ContainsCategory(string category) {
			if (_Categories == null) return false;
			return _Categories.Contains(category);
		}

		public UnitTestProvider Provider {
			get { return _Provider; }
			set { _Provider = value; }
		}
		/// <summary>
		/// An empty description falls back to Name.
		/// </summary>
		public string Description {
			get {
				if (String.IsNullOrEmpty(_Description))
					return Name;
				return _Description;
			}
			set { _Description = value; }
		}
		[Obsolete("Use Cetegories property.")]
		public string Category {
			get {
				if (_Categories == null || _Categories.Count == 0)
					return null;
				return _Categories[0];
			}
			set {
				if (value == null) {
					_Categories = null;
					return;
				}
				if (_Categories == null)
					_Categories = new List<string>();
				else if (_Categories.Contains(value))
					return;
				_Categories.Add(value);
			}
		}
		public IEnumerable<string> Categories {
			// Returns the internal list itself; the setter stores a copy of what it is given.
			get { return _Categories; }
			set {
				if (value == null) {
					_Categories = null;
					return;
				}
				_Categories = new List<string>(value);
			}
		}
		public TestStatus Status {
			// Worked out from the history on each read, not stored.
			get { return TestResult.GetStatus(_TestResults); }
		}
		[DisplayName("Project")]
		public string ProjectName {
			get { return _ProjectName; }
		}
		[DisplayName("Project location")]
		public string ProjectLocation {
			get { return _ProjectLocation; }
		}
		public string ProviderName {
			get {
				if (Provider == null)
					return string.Empty;
				return Provider.DisplayName;
			}
		}
		public string FullName {
			get { return _FullName; }
		}
		public string NativeName {
			get {
				// Falls back to the formatted name when the runner gave no name.
				if (String.IsNullOrEmpty(_NativeName))
					return _FormatedName;
				return _NativeName;
			}
			set { _NativeName = value; }
		}
		public string NativeTypeName {
			get {
				if (String.IsNullOrEmpty(_NativeTypeName))
					return FixtureFullName;
				return _NativeTypeName;
			}
			set { _NativeTypeName = value; }
		}
		public string NativeKey {
			get { return _NativeKey; }
			set { _NativeKey = value; }
		}
		public SourceRange NameRange {
			get { return _NameRange; }
		}
		public SourceRange FixtureNameRange {
			get { return _FixtureNameRange; }
		}
		public string File {
			get { return _File; }
		}
		public string MethodFile {
			get { return _MethodFile; }
		}
		public string Name {
			get { return _FormatedName; }
		}
		public string FixtureFullName {
			get {
				// Puts the namespace back in front of the fixture name that the constructor
				// stripped.
				if (HasNamespace())
					return String.Format("{0}.{1}", _NamespaceFullName, _FixtureReflectionFullName);
				return _FixtureReflectionFullName;
			}
		}
		[EditorBrowsableAttribute(EditorBrowsableState.Never)]
		public string FixtureDXFullName {
			get { return _FixtureDXFullName; }
		}
		public TestResult[] TestResults {
			get {
				// Null when there is no history; otherwise a new array on each read.
				if (_TestResults == null)
					return null;
				return _TestResults.ToArray();
			}
		}
		public string ProjectAssembly {
			// Looked up by project name on every access.
			get { return AssemblySearcher.FindByProjectName(ProjectName); }
		}
		public string[] ParamTypes {
			get { return _ParamTypes; }
		}
		public string[] ParamValues {
			get { return _ParamValues; }
			set {
				_ParamValues = value;
				_FormatedName = CalculateFormatedName(_FormatedName, value);
			}
		}
		public string NamespaceFullName {
			get {
				if (HasNamespace())
					return _NamespaceFullName;
				return string.Empty;
			}
		}
		/// <summary>
		/// Virtual; this class always returns false.
		/// </summary>
		public virtual bool IsDynamic {
			get { return false; }
		}
		public double Duration {
			get {
				// NaN means the test has no history, which keeps it apart from a measured duration
				// of zero. Otherwise the durations of all results are added up.
				if (TestResults == null)
					return double.NaN;
				double duration = 0d;
				foreach (TestResult result in TestResults)
					duration += result.Duration;
				return duration;
			}
		}
	}

}
