using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.Core;
using EnvDTE;
using Xunit;

// The core is one static object (CodeRush, EventNexus): the tests share it and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoreTests {
	/// <summary>
	/// Answers the calls made on an interface the IDE or the loader would hand in: every call is
	/// recorded; a call the test set an answer for returns it, any other returns its type's default.
	/// </summary>
	class InterfaceDouble : RealProxy, IRemotingTypeInfo {
		readonly Type _Type;
		public readonly List<string> Calls = new List<string>();
		public readonly List<object[]> CallArgs = new List<object[]>();
		public readonly Dictionary<string, object> Answers = new Dictionary<string, object>();
		/// <summary>Answers a call from its arguments (filling its out arguments); null leaves it to Answers.</summary>
		public Func<string, object[], object> Handler;
		/// <summary>Whether a call returning an interface nobody answered returns a double of it (the IDE's event sources).</summary>
		public bool AnswersInterfaces;

		public InterfaceDouble(Type type) : base(type) { _Type = type; }
		public string TypeName { get; set; }
		public bool CanCastTo(Type type, object o) { return type.IsAssignableFrom(_Type); }
		public T Get<T>() { return (T)GetTransparentProxy(); }

		public override IMessage Invoke(IMessage msg) {
			IMethodCallMessage call = (IMethodCallMessage)msg;
			MethodInfo method = (MethodInfo)call.MethodBase;
			Calls.Add(call.ArgCount > 0 ? method.Name + ":" + call.GetArg(0) : method.Name);
			object[] args = call.Args;
			CallArgs.Add(args);
			object result = Handler == null ? null : Handler(method.Name, args);
			if (result == null && !Answers.TryGetValue(method.Name, out result)) {
				if (method.ReturnType.IsValueType && method.ReturnType != typeof(void))
					result = Activator.CreateInstance(method.ReturnType);
				else if (AnswersInterfaces && method.ReturnType.IsInterface)
					Answers[method.Name] = result = new InterfaceDouble(method.ReturnType) { AnswersInterfaces = true }.GetTransparentProxy();
			}
			ParameterInfo[] parameters = method.GetParameters();
			for (int i = 0; i < parameters.Length; i++)
				if (parameters[i].ParameterType.IsByRef && args[i] == null && parameters[i].ParameterType.GetElementType().IsValueType)
					args[i] = Activator.CreateInstance(parameters[i].ParameterType.GetElementType());
			return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
		}
	}

	/// <summary>
	/// Starts the core as the loader does (event nexus, monitors, services, initialize, loader
	/// engine), over an IDE and a loader that only record what they are asked. Settings go to a
	/// folder of their own.
	/// </summary>
	static class Core {
		public static readonly string SettingsHome = Path.Combine(Path.GetTempPath(), "029tests-" + Guid.NewGuid().ToString("N"));
		public static readonly InterfaceDouble Host = new InterfaceDouble(typeof(DTE));
		public static readonly InterfaceDouble Loader = new InterfaceDouble(typeof(ILoaderEngine));

		static Core() {
			// The user's settings folder is under the application-data folder, which Mono takes from here.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", SettingsHome);
			AppDomain.CurrentDomain.DomainUnload += (sender, e) => {
				if (Directory.Exists(SettingsHome))
					Directory.Delete(SettingsHome, true);
			};
			Host.Answers["get_Version"] = "14.0";
			Host.Answers["get_Events"] = new InterfaceDouble(typeof(Events)) { AnswersInterfaces = true }.GetTransparentProxy();
		}

		public static DTE Dte { get { return Host.Get<DTE>(); } }

		/// <summary>The service manager of the running core.</summary>
		public static ServiceManager Services;

		/// <summary>
		/// Starts the core unless it runs; extra services are added after the core's own, as a
		/// plug-in's are.
		/// </summary>
		public static void Start(CodeRushStateCause cause, params DevExpress.CodeRush.Common.IService[] extraServices) {
			if (CodeRush.Initialized)
				return;
			if (!EventNexus.IsStarted)
				EventNexus.Start(Dte);
			EventNexus.Lock();
			try {
				ServiceManager services = new ServiceManager();
				CodeRush.SetupMonitorManager(new MonitorManager());
				CodeRush.SetupServiceManager(services);
				foreach (DevExpress.CodeRush.Common.IService service in extraServices)
					services.Add(service);
				CodeRush.InitializeZenmeRix(Dte, cause);
				CodeRush.RegisterLoaderEngine(Loader.Get<ILoaderEngine>());
				Services = services;
			}
			finally {
				EventNexus.Unlock();
			}
		}
		public static void Start() {
			Start(CodeRushStateCause.Host);
		}

		/// <summary>
		/// Stops the core as the loader unloads it: the event nexus, the core, then the loader engine.
		/// </summary>
		public static void Stop(Extensibility.ext_DisconnectMode mode) {
			if (EventNexus.IsStarted)
				EventNexus.Stop();
			CodeRush.FinalizeZenmeRix(mode);
			CodeRush.UnregisterLoaderEngine();
		}
	}
}
