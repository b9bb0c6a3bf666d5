/*
 * Object exposed to the page's script that starts a test run. Execute deserializes an
 * SLTestExecuteInfo, loads the test assembly from the application package, registers test
 * providers found in the listed assemblies, and replaces the root visual with the framework's test
 * page. A one-shot 300 ms timer then finds the CancelButton in the page's overlayGrid when its
 * first child is a TagEditor, and presses it through UI automation. Initialize calls the host's
 * Initialize and shows any failure in a message box.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Browser;
using System.Reflection;
using System.Windows.Threading;
using System.Windows.Resources;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using Microsoft.Silverlight.Testing;
using Microsoft.Silverlight.Testing.Client;

namespace CR_SlUnitTesting
{
	[ScriptableType]
	public class TestRunner
	{
		private Assembly GetAssembly(string fileName)
		{
			// The file name is a relative URI resolved against the application package.
			StreamResourceInfo stream = Application.GetResourceStream(new Uri(fileName, UriKind.Relative));
			AssemblyPart part = new AssemblyPart();
			return part.Load(stream.Stream);
		}

		void AddProvidersFromAssemblies(string[] assemblyNames)
		{
			foreach (string assemblyName in assemblyNames)
			{
				AddProvidersFromAssembly(GetAssembly(assemblyName));
			}
		}

		private void AddProvidersFromAssembly(Assembly assembly)
		{
			// Assemblies whose full name starts with "Microsoft." are not scanned.
			if (assembly == null || assembly.FullName.StartsWith("Microsoft."))
			{
				return;
			}

			AddProvidersFromTypes(assembly.GetExportedTypes());
		}

		private void AddProvidersFromTypes(Type[] types)
		{
			if (types == null)
			{
				return;
			}

			foreach (Type type in types)
			{
				AddProvidersFromType(type);
			}
		}

		private void AddProvidersFromType(Type type)
		{
            if (type == null)
            {
                return;
            }

			// Interfaces are matched by full name rather than by Type identity.
			Type providerInterface = typeof(Microsoft.Silverlight.Testing.UnitTesting.Metadata.IUnitTestProvider);
			Type[] interfaces = type.GetInterfaces();
			foreach (Type _interface in interfaces)
			{
				if (_interface.FullName == providerInterface.FullName)
				{
					try
					{
                        Microsoft.Silverlight.Testing.UnitTesting.Metadata.IUnitTestProvider provider = Activator.CreateInstance(type) as Microsoft.Silverlight.Testing.UnitTesting.Metadata.IUnitTestProvider;
						Microsoft.Silverlight.Testing.UnitTesting.Metadata.UnitTestProviders.Providers.Add(provider);
					}
					catch { }
					// The search stops at the first matching interface, so a type is registered at
					// most once; instantiation failures, such as a missing parameterless
					// constructor, are silently skipped.
					return;
				}
			}

			// Recurses through base types until a provider interface is found or BaseType is null.
			AddProvidersFromType(type.BaseType);
		}

		/// <summary>
		/// Depth-first search through nested Panels and Panels held directly by a Border, returning
		/// the first Button with the given name, or null.
		/// </summary>
		private Button GetButton(Panel panel, string name)
		{
			if (panel == null)
			{
				return null;
			}

			foreach (UIElement elem in panel.Children)
			{
				Button button = elem as Button;
				if (button != null && button.Name == name)
				{
					return button;
				}

				button = GetButton(elem as Panel, name);
				if (button != null && button.Name == name)
				{
					return button;
				}

				Border border = elem as Border;

				if (border != null)
				{
					button = GetButton(border.Child as Panel, name);
					if (button != null && button.Name == name)
					{
						return button;
					}
				}
			}

			return null;
		}

		[ScriptableMember]
		public void Execute(string xmlData)
		{
			SLTestExecuteInfo info = new SLTestExecuteInfo();
			info.Deserialize(xmlData);

			UnitTestSettings settings = new UnitTestSettings();
			Assembly assembly = GetAssembly(info.TestingAssembly);
			settings.TestHarness = new CodeRushHarness(info);
			settings.LogProviders.Add(new CodeRushLogProvider());
			settings.TestAssemblies.Add(assembly);

			AddProvidersFromAssemblies(info.Assemblies);

			// The test page must be the root visual before the timer fires, because Timer_Tick
			// looks it up there.
			Application.Current.RootVisual = Microsoft.Silverlight.Testing.UnitTestSystem.CreateTestPage(settings);

			DispatcherTimer timer = new DispatcherTimer { Interval = new TimeSpan(0, 0, 0, 0, 300) };
			timer.Tick += Timer_Tick;
			timer.Start();
		}

		public void Initialize()
		{
			try
			{
				((ScriptObject)((ScriptObject)HtmlPage.Window).GetProperty("external")).Invoke("Initialize");
			}
			catch (Exception ex)
			{
				// Parts are separated by carriage returns; inner exception details are appended
				// only one level deep.
				string s = string.Format("Exception:{0}\rMessage:{1}\rStack:{2}", ex.GetType().FullName, ex.Message, ex.StackTrace);
				if (ex.InnerException != null)
				{
					var inn = ex.InnerException;
					s += string.Format("\r\rInner exception:{0}\rMessage:{1}\rStack:{2}", inn.GetType().FullName, inn.Message, inn.StackTrace);
				}
				MessageBox.Show(s);
			}
		}

		void Timer_Tick(object sender, EventArgs e)
		{
			DispatcherTimer timer = sender as DispatcherTimer;
			if (timer != null)
			{
				timer.Stop();
				timer.Tick -= Timer_Tick;
			}

			TestPage page = Application.Current.RootVisual as TestPage;
			if (page == null)
			{
				return;
			}

			Grid grid = page.FindName("overlayGrid") as Grid;
			if (grid == null || grid.Children.Count == 0)
			{
				return;
			}

			TagEditor editor = grid.Children[0] as TagEditor;
			if (editor == null)
			{
				return;
			}

			Button cancelButton = GetButton(editor.Content as Panel, "CancelButton");

			if (cancelButton == null)
			{
				return;
			}

			// Invoking through the automation peer raises the button's Click as a user press
			// would.
			IInvokeProvider provider = (IInvokeProvider)new ButtonAutomationPeer(cancelButton).GetPattern(PatternInterface.Invoke);
			provider.Invoke();
		}
	}
}
