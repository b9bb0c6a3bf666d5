using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using System.Xml;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Loader;
using EnvDTE;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Xunit;
using Assert = Xunit.Assert;

// The core and the loader are static: the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LoaderTests {
	/// <summary>
	/// The IDE as far as the core asks it before a solution opens: a version, and interfaces that
	/// answer with their types' defaults.
	/// </summary>
	class IdeDouble : RealProxy {
		readonly Type _Type;
		public IdeDouble(Type type) : base(type) { _Type = type; }
		public override IMessage Invoke(IMessage msg) {
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = (MethodInfo)call.MethodBase;
			object result = null;
			if (method.Name == "get_Version")
				result = "14.0";
			else if (method.ReturnType.IsInterface)
				result = new IdeDouble(method.ReturnType).GetTransparentProxy();
			else if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
				result = Activator.CreateInstance(method.ReturnType);
			return new ReturnMessage(result, call.Args, call.ArgCount, call.LogicalCallContext, call);
		}
	}

	/// <summary>
	/// A product whose plug-in file is Claimed.dll: that plug-in needs the product's licence.
	/// </summary>
	class ClaimingProduct : ProductModule {
		protected override void BuildDefenition() {
			DefinePlugIn("Claimed.dll");
		}
		public override Guid ID { get { return new Guid("6f1d7c52-0a43-4c6e-9f2a-1b3c5d7e9f01"); } }
		public override string Name { get { return "Claiming product"; } }
	}

	public class LoaderTests : IDisposable {
		static readonly string Home = Path.Combine(Path.GetTempPath(), "078tests-" + Guid.NewGuid().ToString("N"));
		static readonly DTE Dte = (DTE)new IdeDouble(typeof(DTE)).GetTransparentProxy();

		// A plug-in as the designer writes it, with no images: its InitializeComponent ends with
		// EndInit, which initializes it. It counts its
		// initializations and finalizations in the domain's data under its name.
		const string PlugInSource = @"
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Common;
[assembly: ZenmeRixAssembly(""{0}"", ZenmeRixAssemblyType.Universal)]
public class ProbePlugIn : Component, IPlugIn, ISupportInitialize {{
	public ProbePlugIn() {{
		((ISupportInitialize)this).BeginInit();
		((ISupportInitialize)this).EndInit();
	}}
	void ISupportInitialize.BeginInit() {{ }}
	void ISupportInitialize.EndInit() {{ InitializePlugIn(); }}
	static void Count(string key) {{
		AppDomain.CurrentDomain.SetData(key, (int)(AppDomain.CurrentDomain.GetData(key) ?? 0) + 1);
	}}
	public void InitializePlugIn() {{
		Count(""{0}"");
		DevExpress.CodeRush.Core.CodeRush.LoaderEngine.RegisterDemandableItem(DemandType.Service, ""{0}Service"");
	}}
	public void FinalizePlugIn() {{ Count(""{0}.final""); }}
}}";

		/// <summary>
		/// Compiles a plug-in assembly into the folder; its plug-in counts its initializations in
		/// the domain's data under its name. Without the attribute it is a plain library.
		/// </summary>
		static string BuildPlugIn(string folder, string name, bool attribute = true) {
			string source = string.Format(PlugInSource, name);
			if (!attribute)
				source = source.Replace("[assembly: ZenmeRixAssembly(\"" + name + "\", ZenmeRixAssemblyType.Universal)]", "");
			// The test run may copy the assemblies elsewhere: the plug-in is built against the build's.
			string dir = AppDomain.CurrentDomain.BaseDirectory;
			List<MetadataReference> refs = new List<MetadataReference> {
				MetadataReference.CreateFromFile(typeof(object).Assembly.Location),
				MetadataReference.CreateFromFile(typeof(System.ComponentModel.Component).Assembly.Location),
			};
			foreach (string file in new[] { "DevExpress.CodeRush.Core.dll", "DevExpressZenmeRix.dll" })
				refs.Add(MetadataReference.CreateFromFile(Path.Combine(dir, file)));
			CSharpCompilation compilation = CSharpCompilation.Create(name, new[] { CSharpSyntaxTree.ParseText(source) }, refs,
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
			Directory.CreateDirectory(folder);
			string path = Path.Combine(folder, name + ".dll");
			Microsoft.CodeAnalysis.Emit.EmitResult result = compilation.Emit(path);
			Assert.True(result.Success, string.Join(Environment.NewLine, result.Diagnostics));
			return path;
		}

		LoaderEngine _Engine;

		public LoaderTests() {
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(Home, "config"));
			ZenmeRixPaths.GetInstance().UpdateUserPath(Path.Combine(Home, "user"));
			Start();
		}

		/// <summary>
		/// Starts the core and the loader engine as ZenmeRixLoader does, over the IDE double.
		/// </summary>
		void Start() {
			if (!EventNexus.IsStarted)
				EventNexus.Start(Dte);
			EventNexus.Lock();
			try {
				CodeRush.SetupMonitorManager(new MonitorManager());
				CodeRush.SetupServiceManager(new ServiceManager());
				CodeRush.InitializeZenmeRix(Dte, CodeRushStateCause.AutoStart);
			}
			finally {
				EventNexus.Unlock();
			}
			_Engine = new LoaderEngine(new Feedback(IDEState.Loading));
			CodeRush.RegisterLoaderEngine(_Engine);
		}

		void Stop() {
			_Engine.UnloadAll();
			if (EventNexus.IsStarted)
				EventNexus.Stop();
			CodeRush.FinalizeZenmeRix(Extensibility.ext_DisconnectMode.ext_dm_HostShutdown);
			CodeRush.UnregisterLoaderEngine();
		}

		public void Dispose() {
			Stop();
			if (Directory.Exists(Home))
				Directory.Delete(Home, true);
		}

		static PlugInAssembly Find(IPlugInAssemblyCollection collection, string name) {
			return collection.Cast<PlugInAssembly>().FirstOrDefault(a => Path.GetFileNameWithoutExtension(a.FileName) == name);
		}

		[Fact]
		public void FindsThePlugInsOfItsFolderAndLoadsThem() {
			BuildPlugIn(ZenmeRixPaths.GetInstance().PlugInsPath, "Probe1");
			((ILoaderEngine)_Engine).RefreshPluginAssemblyCollections();
			_Engine.StartUp();

			PlugInAssembly plugIn = Find(((ILoaderEngine)_Engine).PlugIns, "Probe1");
			Assert.NotNull(plugIn);
			Assert.True(plugIn.Loaded);
			Assert.Single(plugIn.PlugIns);
			Assert.Equal(1, AppDomain.CurrentDomain.GetData("Probe1"));

			_Engine.UnloadAll();
			Assert.Equal(1, AppDomain.CurrentDomain.GetData("Probe1.final"));
		}

		[Fact]
		public void APlugInProfiledToLoadOnDemandLoadsWhenItsServiceIsDemanded() {
			BuildPlugIn(ZenmeRixPaths.GetInstance().PlugInsPath, "Lazy");
			((ILoaderEngine)_Engine).RefreshPluginAssemblyCollections();
			_Engine.StartUp();
			Find(((ILoaderEngine)_Engine).PlugIns, "Lazy").LoadType = PlugInLoadType.OnDemand;
			Stop();
			Start();
			_Engine.StartUp();

			PlugInAssembly lazy = Find(((ILoaderEngine)_Engine).PlugIns, "Lazy");
			Assert.False(lazy.Loaded);
			Assert.Equal(DemandResult.Missing, _Engine.DemandService("OtherService"));
			_Engine.DemandService("LazyService");
			Assert.True(lazy.Loaded);
			Assert.Equal(2, AppDomain.CurrentDomain.GetData("Lazy"));
		}

		[Fact]
		public void RefusesAPlugInThatAProductClaims() {
			BuildPlugIn(ZenmeRixPaths.GetInstance().PlugInsPath, "Claimed");
			((ILoaderEngine)_Engine).RefreshPluginAssemblyCollections();
			_Engine.StartUp();

			Assert.Null(Find(((ILoaderEngine)_Engine).PlugIns, "Claimed"));
			Assert.Null(AppDomain.CurrentDomain.GetData("Claimed"));
		}

		[Fact]
		public void LeavesOutAnAssemblyThatIsNoPlugIn() {
			BuildPlugIn(ZenmeRixPaths.GetInstance().PlugInsPath, "Library", attribute: false);
			((ILoaderEngine)_Engine).RefreshPluginAssemblyCollections();
			PlugInAssembly library = Find(((ILoaderEngine)_Engine).PlugIns, "Library");

			Assert.Equal(PlugInLoadResult.InvalidPlugIn, library.Load());
			Assert.False(library.Loaded);
			Assert.Null(Find(((ILoaderEngine)_Engine).PlugIns, "Library"));
			Assert.Null(AppDomain.CurrentDomain.GetData("Library"));
		}

		[Fact]
		public void ReadsBackAToolWindowProfiledWithoutAGlyph() {
			BuildPlugIn(ZenmeRixPaths.GetInstance().PlugInsPath, "Windows");
			((ILoaderEngine)_Engine).RefreshPluginAssemblyCollections();
			PlugInAssembly plugIn = Find(((ILoaderEngine)_Engine).PlugIns, "Windows");
			StringWriter profile = new StringWriter();
			using (XmlWriter writer = XmlWriter.Create(profile))
				DemandableItem.Create(plugIn, DemandType.ToolWindow, Guid.Empty.ToString("B")).StoreToXml(writer);

			using (XmlReader reader = XmlReader.Create(new StringReader(profile.ToString()))) {
				reader.MoveToContent();
				Assert.Equal(Guid.Empty.ToString("B"), DemandableItem.Create(plugIn, reader, "1.82").Name);
			}
		}
	}
}
