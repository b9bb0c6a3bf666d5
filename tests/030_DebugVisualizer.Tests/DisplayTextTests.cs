using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Media;
using DevExpress.CodeRush.DebugVisualizer;
using DevExpress.CodeRush.Foundation.Debugger;
using DevExpress.CodeRush.Platform.CallStack;
using DevExpress.CodeRush.Platform.Debugger;
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.VisualStudio.Debugger;
using Xunit;
using FormattableString = DevExpress.CodeRush.Foundation.Debugger.FormattableString;

namespace DebugVisualizer.Tests {
	/// <summary>
	/// A value's display text as the debug visualizer builds it: the providers and formatters that 030 exports, composed
	/// as its service imports them, run in their order over the values the test gives as the IDE's debugger does (a stopped thread, its frame, the frame's expressions and
	/// their properties), read by the IDE integration.
	/// </summary>
	public class DisplayTextTests {
		/// <summary>WPF's PresentationCore, which Mono lacks (a formatted text holds its colours and font kinds), is its stand-in.</summary>
		static DisplayTextTests() {
			AppDomain.CurrentDomain.AssemblyResolve += (sender, args) => {
				if (new AssemblyName(args.Name).Name != "PresentationCore")
					return null;
				string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WpfStandIn", "PresentationCore.dll");
				return File.Exists(path) ? Assembly.LoadFrom(path) : null;
			};
		}

		[Fact]
		public async Task AnArrayShowsItsCountAndItsFirstItems_TheSeparatorsFaded() {
			var list = new DebuggerProperty("numbers", "int[]", "{int[3]}", new DebuggerProperty("[0]", "int", "1"), new DebuggerProperty("[1]", "int", "2"), new DebuggerProperty("[2]", "int", "3"));
			FormattableString text = await DisplayText(list);
			Assert.Equal("[3] { 1, 2, 3 }", text.Text);
			Assert.Equal(0.5, text.GetOpacityAt(0));   // [
			Assert.Equal(1.0, text.GetOpacityAt(1));   // the count
			Assert.Equal(0.5, text.GetOpacityAt(4));   // {
			Assert.Equal(1.0, text.GetOpacityAt(6));   // 1
			Assert.Equal(0.5, text.GetOpacityAt(7));   // ,
			Assert.Equal(0.5, text.GetOpacityAt(14));  // }

			var longList = new DebuggerProperty("numbers", "int[]", "{int[7]}",
				Enumerable.Range(0, 7).Select(i => new DebuggerProperty($"[{i}]", "int", i.ToString())).ToArray());
			Assert.Equal("[7] { 0, 1, 2, 3, 4… }", (await DisplayText(longList)).Text);
		}

		[Fact]
		public async Task AnObjectThatOnlyNamesItsTypeShowsTheTypeWithoutItsNamespace_TheBracesFaded() {
			var order = new DebuggerProperty("order", "Shop.Models.Order", "{Shop.Models.Order}");
			FormattableString text = await DisplayText(order);
			Assert.Equal("{Order}", text.Text);
			Assert.Equal(0.5, text.GetOpacityAt(0));
			Assert.Equal(1.0, text.GetOpacityAt(1));
			Assert.Equal(0.5, text.GetOpacityAt(6));

			var orders = new DebuggerProperty("orders", "System.Collections.Generic.List<Shop.Models.Order>", "{System.Collections.Generic.List<Shop.Models.Order>}");
			Assert.Equal("{List<Order>}", (await DisplayText(orders)).Text);
			// A value with text of its own is shown as the debugger gives it.
			var named = new DebuggerProperty("customer", "Shop.Models.Customer", "{Ann Lee}");
			Assert.Equal("{Ann Lee}", (await DisplayText(named)).Text);
		}

		[Fact]
		public void TheFrameTheDebuggerStoppedInNamesItsTypeMemberAndAnonymousMethod() {
			IStackFrame frame = StoppedFrame("Shop.Checkout<T>.Total.AnonymousMethod__2");
			Assert.Equal("C#", frame.Language);
			Assert.Equal("Shop.Checkout<T>", frame.StackLineInfo.Type.ToString());
			Assert.Equal("Total", frame.StackLineInfo.MemberName);
			Assert.Equal("2", frame.StackLineInfo.AnonymousMethodCounter);
			StackLineInfo generic = StoppedFrame("Shop.Checkout.Sum<int, decimal>").StackLineInfo;
			Assert.Equal(new[] { "int", "decimal" }, generic.MemberGenericArguments.Select(t => t.ToString()));
			// The same member at another statement can be unwound to; another overload's generic arguments can't.
			Assert.True(generic.CanUnwindTo(StoppedFrame("Shop.Checkout.Sum<int, decimal>").StackLineInfo));
			Assert.False(generic.CanUnwindTo(StoppedFrame("Shop.Checkout.Sum<int, int>").StackLineInfo));
		}

		/// <summary>
		/// The call stack's first frame as the IDE integration's listener hands it on when the debugger stops in a C#
		/// frame of that name, where the names of the given values evaluate to them.
		/// </summary>
		internal static IStackFrame StoppedFrame(string functionName, params DebuggerProperty[] values) {
			var listener = new DebuggerEventsListener();
			ICallStack callStack = null;
			listener.CurrentStatementChanged += (sender, e) => callStack = e.CallStack;
			var thread = new DebuggerThread(functionName, "C#", values);
			Guid processContinue = new Guid("C703EBEA-42E7-4768-85A9-692EECBA567B"), statementChanged = new Guid("ce6f92d3-4222-4b1e-830d-3ecff112bf22");
			((IDebugEventCallback2)listener).Event(null, null, null, thread, new DebuggerEvent(), ref processContinue, 0);
			((IDebugEventCallback2)listener).Event(null, null, null, thread, new DebuggerEvent(), ref statementChanged, 0);
			return callStack.FirstFrame;
		}

		/// <summary>
		/// The display text of the debug visualizer service: the debugger's text, one format part over all of it, given
		/// to each available provider in ascending order, then each available formatter in ascending order.
		/// </summary>
		static async Task<FormattableString> DisplayText(DebuggerProperty property) {
			// The value is evaluated by its name in the frame the debugger stopped in.
			IStackFrame frame = StoppedFrame("Shop.Checkout.Total", property);
			IEvaluationResult evaluation = await frame.EvaluateExpressionAsync(property.Name, property.Name, EvaluationOptions.PopulateClrTypeName);
			return await DisplayText(frame, null, evaluation.Value, evaluation.HasSideEffects, evaluation.EvaluationThrewException, evaluation.IsEvaluationEngineError);
		}

		/// <summary>The display text of a value of the frame, of what the value is of (an expression, a variable).</summary>
		internal static async Task<FormattableString> DisplayText(IExpressionEvaluator frame, object info, IRuntimeValue value, bool hasSideEffects, bool threwException, bool isEngineError) {
			var container = new CompositionContainer(new TypeCatalog(ValueFormatters(typeof(RuntimeContext).Assembly)));
			RuntimeContext context = RuntimeContext.Create(frame, info, value, false, false, hasSideEffects, threwException, isEngineError, false);
			var text = new DisplayText(value.Value, new[] { Tuple.Create(0, value.Value.Length) });
			foreach (var provider in container.GetExportedValues<IRuntimeValueDisplayTextProvider>().OrderBy(p => p.Order))
				if (provider.IsAvailable(context))
					text = await provider.GetDisplayText(context, text);
			var result = new FormattableString(text.Value, new FormattedStringFont("Consolas", 8), Colors.Black);
			foreach (var formatter in container.GetExportedValues<IRuntimeValueDisplayTextFormatter>().OrderBy(f => f.Order))
				if (formatter.IsAvailable(context, text))
					await formatter.FormatDisplayValue(context, result, text.FormatParts);
			return result;
		}

		/// <summary>
		/// The part's value providers and formatters (the rest of its types, such as its WPF options, don't load under Mono).
		/// </summary>
		static IEnumerable<Type> ValueFormatters(Assembly assembly) {
			IEnumerable<Type> types;
			try {
				types = assembly.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				types = e.Types.Where(t => t != null);
			}
			return types.Where(t => t.Namespace == "DevExpress.CodeRush.DebugVisualizer.RuntimeValueFormatters");
		}
	}
}
