/*
 * Lets a testing-framework integration make test-discovery decisions through events: whether a
 * project is supported, whether a type is a fixture, whether a member is a test, whether tests can
 * run, and where the framework is. The provider itself holds only filter flags and the assembly
 * that created it. With no handlers attached, the queries return the event arguments' defaults,
 * false or null. AddTestMethodIfPossible turns a handler's verdict into TestMethod entries, and
 * QualifiesAsTestMethod applies the flags to a member's shape.
 */
using System.ComponentModel;
using System.Reflection;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core.Testing {
	public class UnitTestProvider : ProviderBase {
		#region Private fields...
		private bool _SupportsInstanceMethodsOnly = true;
		private bool _SupportsVisibleMethodsOnly = true;		
		private bool _SupportsTestsFromBaseTypes = true;
		private bool _SupportsTestsFromReferencedBaseTypes = true;
		private bool _Need4FW;
		private LanguageElementType[] _MemberTypes = new LanguageElementType[] { LanguageElementType.Method };
		private Assembly _CallingAssembly;

		public UnitTestProvider() {
			// Records the assembly of the code that called this constructor, for example a derived
			// provider's assembly; AssemlyLocation and AssemblyFullName read it.
			_CallingAssembly = System.Reflection.Assembly.GetCallingAssembly();
		}
		#endregion

		#region Events and delegates
		public delegate void CheckTestMethodEventHandler(object sender, AddTestMethodEventArgs ea);
		public delegate void IsProjectSupportedEventHandler(object sender, IsProjectSupportedEventArgs ea);
		public delegate void IsTestFixtureEventHandler(object sender, IsTestFixtureEventArgs ea);
		public delegate bool CanExecuteHandler(CanExecuteEventArgs args);
		public delegate string FindFrameworkPathHandler();
		public delegate void SolutionDataFormedEventHandler(object sender, SolutionDataFormedEventArgs ea);

		public event IsProjectSupportedEventHandler IsProjectSupported;
		public event IsTestFixtureEventHandler IsTestFixture;
		public event CheckTestMethodEventHandler CheckTestMethod;
		public event CanExecuteHandler CanExecute;
		public event FindFrameworkPathHandler FindFrameworkPath;
		public event SolutionDataFormedEventHandler SolutionDataFormed;
		/// <summary>
		/// This is a plain delegate field, not an event, and CheckCanExecute requires it to be set.
		/// </summary>
		public ExecuteHandler ExecuteTestsHandler;
		#endregion

		private void OnIsProjectSupported(IsProjectSupportedEventArgs ea) {
			if (this.IsProjectSupported != null)
				this.IsProjectSupported(this, ea);
		}

		private void OnIsTestFixture(IsTestFixtureEventArgs ea) {
			if (this.IsTestFixture != null)
				this.IsTestFixture(this, ea);
		}

		/// <summary>
		/// Raises CheckTestMethod, and only acts if a handler sets IsTestMethod. Row tests, when
		/// given, are added as they are. Otherwise one TestMethod is built from args.Method, or a
		/// TestMethodCandidate when IsCandidateTestMethod is set.
		/// </summary>
		public bool AddTestMethodIfPossible(IMemberElement method, ITypeElement fixture, ISourceFile file, TestMethodCollection result, SourceTreeResolver resolver) {
			string fileName = file != null ? file.Name : null;
			var args = new AddTestMethodEventArgs(method, fixture, fileName, resolver);
			OnAddTestMethod(args);
			if (args.IsTestMethod) {
				if (args.RowTests != null)
					result.AddRange(args.RowTests);
				else {
					TestMethod m = args.IsCandidateTestMethod ? new TestMethodCandidate(args.Method, this, fixture, fileName, args.Categories, args.Description): new TestMethod(args.Method, this, fixture, fileName, args.Categories, args.Description);
					if (args.IsIgnored) m.SetResult(new TestResult(TestStatus.Ignored));
					// If a handler sets both IsIgnored and IsFailed, this later Failure result is
					// the one applied last.
					if (args.IsFailed) m.SetResult(new TestResult(TestStatus.Failure));
					result.Add(m);
				}
			}
			return args.IsTestMethod;
		}

		public bool SupportsProject(IProjectElement project) {
			var args = new IsProjectSupportedEventArgs(project);
			OnIsProjectSupported(args);
			return args.Supported;
		}

		public bool TypeIsTestFixture(ITypeElement type, SourceTreeResolver resolver) {
			// Returns false without raising the event when the type or the resolver is missing.
			if (type == null || resolver == null) return false;
			var args = new IsTestFixtureEventArgs(type, resolver);
			OnIsTestFixture(args);
			return args.TypeIsTestFixture;
		}

		/// <summary>
		/// Returns false unless both CanExecute and ExecuteTestsHandler are set. A handler may
		/// change the framework path, which is copied back to the caller through ref.
		/// </summary>
		public bool CheckCanExecute(ref string frameworkPath, ProjectElement projectElement) {
			if (CanExecute == null || ExecuteTestsHandler == null) return false;
			CanExecuteEventArgs ea = new CanExecuteEventArgs(frameworkPath, projectElement);
			// With several subscribers, the result is the return value of the last one called.
			bool res = CanExecute(ea);
			frameworkPath = ea.FrameworkPath;
			return res;
		}

		public bool CheckCanExecute(string frameworkPath){
			return this.CheckCanExecute(ref frameworkPath, null);
		}

		/// <summary>
		/// Checks, in order: null; not public or published while SupportsVisibleMethodsOnly is set;
		/// abstract; constructor, destructor or main procedure; static while
		/// SupportsInstanceMethodsOnly is set. For example, a public static method qualifies only
		/// when SupportsInstanceMethodsOnly is false.
		/// </summary>
		public bool QualifiesAsTestMethod(IMemberElement method) {
			if (method == null) return false;

			if (this.SupportsVisibleMethodsOnly && method.Visibility != MemberVisibility.Public && method.Visibility != MemberVisibility.Published)
				return false;

			if (method.IsAbstract) return false;

			IMethodElement methodElement = method as IMethodElement;
			if (methodElement != null) {
				if (methodElement.IsConstructor || methodElement.IsDestructor || methodElement.IsMainProcedure())
					return false;
			}

			if (this.SupportsInstanceMethodsOnly && method.IsStatic)
				return false;

			return true;
		}

		public string GetFrameworkPath() {
			// Returns null when no handler is attached; with several handlers, the last one's
			// result wins.
			if (FindFrameworkPath == null) return null;
			return FindFrameworkPath();
		}

		/// <summary>
		/// It is public so callers outside the class can raise CheckTestMethod, but hidden from
		/// IntelliSense.
		/// </summary>
		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnAddTestMethod(AddTestMethodEventArgs ea) {
			if (CheckTestMethod != null)
				CheckTestMethod(this, ea);
		}

		[EditorBrowsable(EditorBrowsableState.Never)]
		public void OnSolutionDataFormed(SolutionData data) {
			// Does nothing for null data or when there are no subscribers.
			if (data == null || SolutionDataFormed == null) return;

			SolutionDataFormedEventArgs args = new SolutionDataFormedEventArgs(data);
			SolutionDataFormed(this, args);
		}

		[Browsable(false)]
		public string AssemlyLocation {
			get {
				return _CallingAssembly == null ? null : _CallingAssembly.Location;
			}
		}

		public string AssemblyFullName {
			get { return _CallingAssembly == null ? string.Empty : _CallingAssembly.FullName; }
		}

		protected internal override string ExtensionCategory {
			get { return "UnitTestProvider"; }
		}

		/// <summary>
		/// Every language is accepted; narrowing happens through SupportsProject and the handlers.
		/// </summary>
		public override bool IsLanguageSupported(string languageID) {
			return true;
		}

		[DefaultValue(true)]
		[Description("Set to true if the testing framework you're supporting only recognizes public test methods.")]
		[Category("Behavior")]
		public bool SupportsVisibleMethodsOnly {
			get {
				return _SupportsVisibleMethodsOnly;
			}
			set {
				_SupportsVisibleMethodsOnly = value;
			}
		}

		[DefaultValue(true)]
		[Description("Set to true if the testing framework you're supporting only recognizes instance test methods (in other words not static, not shared).")]
		[Category("Behavior")]
		public bool SupportsInstanceMethodsOnly {
			get {
				return _SupportsInstanceMethodsOnly;
			}
			set {
				_SupportsInstanceMethodsOnly = value;
			}
		}

		[DefaultValue(true)]
		[Description("Set to true if the testing framework you're supporting searching test methods in base types.")]
		[Category("Behavior")]
		public bool SupportsTestsFromBaseTypes {
			get {
				return _SupportsTestsFromBaseTypes;
			}
			set {
				_SupportsTestsFromBaseTypes = value;
			}
		}

		[DefaultValue(false)]
		[Description("Set to true if the test provider needed 4 .Net Framework")]
		[Category("Behavior")]
		public bool Need4Framework {
			get {
				return _Need4FW;
			}
			set {
				_Need4FW = value;
			}
		}

		[DefaultValue(true)]
		[Description("Set to true if the testing framework you're supporting searching test methods in base types from referenced assemblies.")]
		[Category("Behavior")]
		public bool SupportsTestsFromReferencedBaseTypes {
			get {
				return _SupportsTestsFromReferencedBaseTypes;
			}
			set {
				_SupportsTestsFromReferencedBaseTypes = value;
			}
		}

		[Description("Set types of Language Elements used to filter class members")]
		[Category("Behavior")]
		public LanguageElementType[] MemberTypes {
			get { return _MemberTypes; }
			set { _MemberTypes = value; }
		}
	}
}
