using System;
using System.IO;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using CR_OpenFilePicker;
using DevExpress.CodeRush.Core;
using Xunit;
using Assert = Xunit.Assert;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace System.Runtime.CompilerServices
{
	[AttributeUsage(AttributeTargets.Method)]
	sealed class ModuleInitializerAttribute : Attribute { }
}

namespace CR_Navigation.Tests
{
	/// <summary>The open files window of CR_OpenFilePicker, with C# open in the editor.</summary>
	public class OpenFilePickerTests
	{
		/// <summary>
		/// The IDE's automation object is also its service provider (the window asks it for the
		/// theme): the core's IDE double, which offers no service.
		/// </summary>
		class ServiceProviderIde : RealProxy, IRemotingTypeInfo
		{
			public ServiceProviderIde() : base(typeof(EnvDTE.DTE)) { }
			public string TypeName { get; set; }
			public bool CanCastTo(Type type, object o) { return type == typeof(IOleServiceProvider) || type.IsAssignableFrom(typeof(EnvDTE.DTE)); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				object[] args = call.Args;
				object result;
				if (call.MethodBase.DeclaringType == typeof(IOleServiceProvider))
				{
					args[2] = IntPtr.Zero;
					result = Microsoft.VisualStudio.VSConstants.E_NOINTERFACE;
				}
				else
					result = call.MethodBase.Invoke(CoreTests.Core.Dte, args);
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
		}

		/// <summary>
		/// The SDK's thread check loads WPF, which Mono lacks: its stand-in is handed in from WpfStandIn/
		/// before any test runs, as the IDE stand-in does.
		/// </summary>
		[System.Runtime.CompilerServices.ModuleInitializer]
		internal static void HandInWpfStandIn()
		{
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new AssemblyName(args.Name).Name != "PresentationFramework")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationFramework.dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}

		static void Raise(OpenFilePickerWindow window, string handler, params object[] args)
		{
			typeof(OpenFilePickerWindow).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(window, args);
		}

		[Fact]
		public void CommittedChanges_AreCountedOnTheActiveDocumentUntilItIsSaved()
		{
			NavigationEditor.Document.SetCaret(1, 1);
			Document active = CodeRush.Documents.Active;
			Assert.NotNull(active);
			// the test's thread is the IDE's UI thread, as the IDE stand-in makes its shell's thread
			typeof(Microsoft.VisualStudio.Shell.ThreadHelper).GetMethod("SetUIThread", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
			FieldInfo ide = typeof(CodeRush).GetField("_ApplicationObject", BindingFlags.NonPublic | BindingFlags.Static);
			object dte = ide.GetValue(null);
			ide.SetValue(null, new ServiceProviderIde().GetTransparentProxy());
			OpenFilePickerWindow window = null;
			try
			{
				window = new OpenFilePickerWindow();
				DateTime before = DateTime.Now;
				Raise(window, "CodeRushEvents_LineChangesCommitted", null, null, LineChangedHints.vsTextChangedMultiLine);
				Raise(window, "CodeRushEvents_LineChangesCommitted", null, null, LineChangedHints.vsTextChangedMultiLine);
				DocumentData data = (DocumentData)active.Storage["OpenFiles"];
				Assert.Equal(2, data.NumModifiedLines);
				Assert.True(data.LastModify >= before);

				Raise(window, "CodeRushEvents_DocumentSaved", Activator.CreateInstance(typeof(DocumentEventArgs), BindingFlags.NonPublic | BindingFlags.Instance, null, new object[] { active }, null));
				Assert.Equal(0, data.NumModifiedLines);
			}
			finally
			{
				ide.SetValue(null, dte);
				if (window != null)
					window.Dispose();
			}
		}
	}
}
