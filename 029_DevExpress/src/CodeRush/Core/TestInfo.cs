/*
 * Describes one test method found by a TestProviderBase. The constructor reads the method's test
 * attributes once through reflection and keeps them; CanBeRun, IsAsync, Ignored and UsesTestFile
 * answer from that cached set. The static helpers reflect again on each call and work for any
 * MethodInfo, which is how IsTestMethod, IsSetUpMethod and IsTearDownMethod classify methods.
 * State starts as Pending, is reset by Initialize and is otherwise set from outside. The test's
 * log text lives in the provider's TestLogs under the test's Name.
 */
using System;
using System.ComponentModel;
using System.Reflection;

namespace DevExpress.CodeRush.Core {
	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TestInfo {
		TestProviderBase _Provider;
		TestState _State;
		MethodInfo _Method;
		TestAttribute _TestAttribute;
		TestAsyncAttribute _TestAsyncAttribute;
		VersionSpecificAttribute _VersionSpecificAttribute;
		IgnoreAttribute _IgnoreAttribute;
		string _Description;
		string _TestFilePath;
		/// <summary>
		/// Both arguments are required because Target, Log and every cached attribute depend on
		/// them.
		/// </summary>
		public TestInfo(TestProviderBase provider, MethodInfo method) {
			if (provider == null)
				throw new ArgumentNullException("provider");
			if (method == null)
				throw new ArgumentNullException("method");
			_Provider = provider;
			_State = TestState.Pending;
			_Method = method;
			_TestAttribute = GetTestAttribute(_Method);
			_TestAsyncAttribute = GetTestAsyncAttribute(_Method);
			_Description = GetDescription(_Method);
			_VersionSpecificAttribute = GetVersionSpecificAttribute(_Method);
			_IgnoreAttribute = GetIgnoreAttribute(_Method);
		}
		/// <summary>
		/// Prepares the test for another run: state returns to Pending and its log entry is removed
		/// from the provider's TestLogs. Nothing is recorded under this name until ActiveLogName is
		/// set to it again.
		/// </summary>
		public void Initialize() {
			_State = TestState.Pending;
			_Provider.TestLogs.Clear(Name);
		}
		/// <summary>
		/// Uses only a DescriptionAttribute declared on the method itself and returns an empty
		/// string when there is none.
		/// </summary>
		static string GetDescription(MethodInfo method) {
			if (method == null)
				return string.Empty;
			object[] attrs = method.GetCustomAttributes(typeof(DescriptionAttribute), false);
			if (attrs.Length == 0)
				return string.Empty;
			return ((DescriptionAttribute)attrs[0]).Description;
		}
		/// <summary>
		/// Like the other single-attribute readers, this returns the attribute only when exactly
		/// one instance is found, inherited ones included, and null otherwise.
		/// </summary>
		static IgnoreAttribute GetIgnoreAttribute(MethodInfo method) {
			if (method == null)
				return null;
			object[] attrs = method.GetCustomAttributes(typeof(IgnoreAttribute), true);
			if (attrs.Length == 1)
				return (IgnoreAttribute) attrs[0];
			return null;
		}
		static VersionSpecificAttribute GetVersionSpecificAttribute(MethodInfo method) {
			if (method == null)
				return null;
			object[] attrs = method.GetCustomAttributes(typeof(VersionSpecificAttribute), true);
			if (attrs.Length == 1)
				return (VersionSpecificAttribute) attrs[0];
			return null;
		}

		/// <summary>
		/// Collects the full type names of every ExpectedAttribute declared directly on the method,
		/// in the order reflection returns them. A null method or no attributes give an empty
		/// array.
		/// </summary>
		public static string[] GetExpectedExceptions(MethodInfo method) {
			if (method == null)
				return new string[0];
			object[] attrs = method.GetCustomAttributes(typeof(ExpectedAttribute), false);
			string[] result = new string[attrs.Length];
			for (int i = 0; i < attrs.Length; i++)
				result[i] = ((ExpectedAttribute)attrs[i]).ExceptionTypeName;
			return result;
		}
		public static TestAsyncAttribute GetTestAsyncAttribute(MethodInfo method) {
			if (method == null)
				return null;
			object[] attrs = method.GetCustomAttributes(typeof(TestAsyncAttribute), true);
			if (attrs.Length == 1)
				return (TestAsyncAttribute) attrs[0];
			return null;
		}
		public static TestAttribute GetTestAttribute(MethodInfo method) {
			if (method == null)
				return null;
			object[] attrs = method.GetCustomAttributes(typeof(TestAttribute), true);
			if (attrs.Length == 1)
				return (TestAttribute) attrs[0];
			return null;
		}
		public static SetUpAttribute GetSetUpAttribute(MethodInfo method) {
			if (method == null)
				return null;
			object[] attrs = method.GetCustomAttributes(typeof(SetUpAttribute), true);
			if (attrs.Length == 1)
				return (SetUpAttribute) attrs[0];
			return null;
		}
		public static TearDownAttribute GetTearDownAttribute(MethodInfo method) {
			if (method == null)
				return null;
			object[] attrs = method.GetCustomAttributes(typeof(TearDownAttribute), true);
			if (attrs.Length == 1)
				return (TearDownAttribute) attrs[0];
			return null;
		}
		/// <summary>
		/// Prefers the Name from the test attribute; only an empty string falls back to the
		/// method's own name, so a method Foo with no attribute name is reported as "Foo".
		/// </summary>
		public static string GetTestName(MethodInfo method) {
			if (method == null)
				return string.Empty;
			string result = string.Empty;
			if (IsTestMethod(method)) {
				TestAttribute attr = GetTestAttribute(method);
				result = attr.Name;
			}
			if (result == string.Empty)
				result = method.Name;
			return result;
		}
		/// <summary>
		/// Returns the attribute's TestFile as it is, or an empty string for a method that is not a
		/// test.
		/// </summary>
		public static string GetTestFileName(MethodInfo method) {
			if (method == null)
				return string.Empty;
			string result = string.Empty;
			if (IsTestMethod(method)) {
				TestAttribute attr = GetTestAttribute(method);
				result = attr.TestFile;
			}
			return result;
		}
		/// <summary>
		/// Uses the attribute's TempPath when it is non-empty and the system temp folder otherwise,
		/// so methods that are not tests always get the system temp folder.
		/// </summary>
		public static string GetTempPath(MethodInfo method) {
			if (method == null)
				return string.Empty;
			string result = string.Empty;
			if (IsTestMethod(method)) {
				TestAttribute attr = GetTestAttribute(method);
				result = attr.TempPath;
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(result))
				result = System.IO.Path.GetTempPath();
			return result;
		}
		public static string GetManifestPath(MethodInfo method) {
			if (method == null)
				return string.Empty;
			string result = string.Empty;
			if (IsTestMethod(method)) {
				TestAttribute attr = GetTestAttribute(method);
				result = attr.ManifestPath;
			}
			return result;
		}
		/// <summary>
		/// A method counts as a test only when exactly one TestAttribute is found on it.
		/// </summary>
		public static bool IsTestMethod(MethodInfo method) {
			if (method == null)
				return false;
			return GetTestAttribute(method) != null;
		}
		public static bool IsSetUpMethod(MethodInfo method) {
			if (method == null)
				return false;
			return GetSetUpAttribute(method) != null;
		}
		public static bool IsTearDownMethod(MethodInfo method) {
			if (method == null)
				return false;
			return GetTearDownAttribute(method) != null;
		}
		public string[] GetExpectedExceptions() {
			return GetExpectedExceptions(Method);
		}
		/// <summary>
		/// The instance forms read the attribute cached by the constructor instead of reflecting
		/// again.
		/// </summary>
		public string GetTestFileName() {
			string result = "";
			if (_TestAttribute != null) 
				result = _TestAttribute.TestFile;
			return result;
		}
		/// <summary>
		/// Same fallback as the static GetTempPath, with the null and empty checks written out.
		/// </summary>
		public string GetTempPath() {
			string result = "";
			if (_TestAttribute != null) 
				result = _TestAttribute.TempPath;
			if (result == null || result == "") 
				result = System.IO.Path.GetTempPath();
			return result;
		}
		public string GetManifestPath() {
			string result = "";
			if (_TestAttribute != null) 
				result = _TestAttribute.ManifestPath;
			return result;
		}
		/// <summary>
		/// A test can run unless it is ignored or carries a version-specific attribute whose
		/// IsValid returns false; having no such attribute means no version limit.
		/// </summary>
		public bool CanBeRun { 
			get {
				if (Ignored)
					return false;
				if (_VersionSpecificAttribute != null && !_VersionSpecificAttribute.IsValid())
					return false;
				return true;
			}
		}
		public string Description { get { return _Description; } }
		public MethodInfo Method { get { return _Method; } }
		/// <summary>
		/// Recomputed from the method through reflection on every read.
		/// </summary>
		public string Name { get { return GetTestName(_Method); } }
		public TestProviderBase Provider { get { return _Provider; } }
		
		public object Target { get { return _Provider.Target; } }
		public bool Ignored { get { return _IgnoreAttribute != null; } }
		public string IgnoreReason { get { return _IgnoreAttribute != null ?  _IgnoreAttribute.Reason : string.Empty; } }
		public string TestFilePath { 
			get { 
				return _TestFilePath; 
			} 
			set {
				if (_TestFilePath == value)
					return;
				_TestFilePath = value;
			}
		}
		/// <summary>
		/// True when the cached test attribute names a test file.
		/// </summary>
		public bool UsesTestFile { get { return !CodeRush.StrUtil.IsNullOrEmpty(GetTestFileName()); } }
		public bool IsAsync { get { return _TestAsyncAttribute != null; } }
		/// <summary>
		/// The log is looked up by Name; a test without an entry reads as an empty string.
		/// </summary>
		public string Log { get { return _Provider.TestLogs[Name]; } }
		public TestState State { get { return _State; } set { _State = value;} }
		#region Obsolete members
		/// <summary>
		/// Obsolete aliases that forward to the current members.
		/// </summary>
		[Obsolete("Use Name instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public string TestName { get { return Name; } }
		[Obsolete("Use Method instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public MethodInfo TestMethod { get { return Method; } }
		[Obsolete("Use Target instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public object TestTarget { get { return Target; } }
		[Obsolete("Use Provider instead."), EditorBrowsable(EditorBrowsableState.Never)]
		public TestProviderBase TestProvider { get { return Provider; } }
		#endregion
	}
}
