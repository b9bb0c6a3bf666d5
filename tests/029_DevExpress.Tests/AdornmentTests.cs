using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore.Adornments;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio.TextManager.Interop;
using Xunit;
using Assert = Xunit.Assert;
using Color = DevExpress.ZenmeRix.Platform.Drawing.Color;
using PlatformImage = DevExpress.ZenmeRix.Platform.Drawing.Image;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;
using Property = DevExpress.ZenmeRix.Platform.Drawing.Property;

namespace CoreTests {
	/// <summary>
	/// An element frame over a range, as the adornments engine's range binding places it.
	/// </summary>
	class RangeFrame : IElementFrame, IElementFrameWithRange {
		readonly SourceRange _Range;
		readonly Rect _Start, _End;
		public RangeFrame(SourceRange range, Rect start, Rect end) { _Range = range; _Start = start; _End = end; }
		public ElementFrameGeometry CalculateGeometry() { return new ElementFrameGeometry(_Start.TopLeft, _Start, _End.TopLeft, _End); }
		public IElementFrame GetBaseFrame() { return null; }
		public void CleanUp() { }
		public SourceRange Range { get { return _Range; } }
		public bool NeedChecksInView { get; set; }
	}

	/// <summary>
	/// An editor view over the IDE's view; the platform's drawing side is not needed here.
	/// </summary>
	class PlainTextView : TextView {
		public PlainTextView(IVsTextView view) : base(view) { }
		public override void LockView() { }
		public override void UnlockView(bool invalidate) { }
		public override void Invalidate() { }
		public override void ShowCaret() { }
		public override void HideCaret() { }
		public override PlatformImage GetTextViewImage() { throw new NotSupportedException(); }
		public override PlatformImage GetTextViewImage(Rect rectangle) { throw new NotSupportedException(); }
		public override SizeF MeasureString(string text, Font font, bool useDisplayFormat) { throw new NotSupportedException(); }
		public override Size MeasureString(string text, string fontName, double fontSize, DevExpress.ZenmeRix.Platform.Drawing.FontStyle fontStyle, bool useDisplayFormat) { throw new NotSupportedException(); }
		public override ElementFrameGeometry CalculateGeometry(SourceRange range, Point startFraction, Point endFraction) { throw new NotSupportedException(); }
	}

	/// <summary>
	/// The platform side of a bound property, as a drawing surface creates it: it keeps every
	/// value the property hands on.
	/// </summary>
	class RecordingProvider : IPropertyValueProvider {
		public readonly List<object> Values = new List<object>();
		public object GetValue() { return Values.LastOrDefault(); }
		public void SetValue(object value) { Values.Add(value); }
		public void SetInitialValue(object value) { Values.Add(value); }
		public object Object { get { return null; } }
	}

	public class AdornmentTests {
		static readonly Rect StartChar = new Rect(100, 40, 8, 16), EndChar = new Rect(140, 40, 8, 16);

		/// <summary>
		/// A view whose vertical scroll bar shows display lines 19 to 28, so buffer lines 20 to 29.
		/// </summary>
		static TextView CreateView() {
			InterfaceDouble ide = new InterfaceDouble(typeof(IVsTextView));
			ide.Handler = (name, args) => {
				if (name != "GetScrollInfo")
					return null;
				args[1] = 0; args[2] = 100; args[3] = 10; args[4] = 19;
				return 0;
			};
			return new PlainTextView(ide.Get<IVsTextView>());
		}

		static VisualObjectAdornment CreateBeacon(TextView view, SourceRange range) {
			IElementFrame frame = new ViewElementFrame(view, new TileElementFrame(new RangeFrame(range, StartChar, EndChar)));
			return new CornerBeaconAdornment("Locator", frame, 26, Colors.Blue);
		}

		[Fact]
		public void BeaconAnimatesItsBoundPropertiesFrameByFrame() {
			CornerBeaconAdornment beacon = (CornerBeaconAdornment)CreateBeacon(CreateView(), new SourceRange(25, 1, 25, 6));
			InterfaceDouble surface = new InterfaceDouble(typeof(IDrawingSurface));
			beacon.Render(surface.Get<IDrawingSurface>());
			// The surface binds each corner's side length and point; the first corner drawn is the
			// trailing upper left one.
			object[] corner = surface.CallArgs.First(args => (CornerDirection)args[0] == CornerDirection.TopLeft);
			RecordingProvider side = new RecordingProvider(), point = new RecordingProvider();
			((Property)corner[4]).RegisterValueProvider(side);
			((Property)corner[5]).RegisterValueProvider(point);
			Assert.Equal(23d, side.Values.Single());

			int frames = 0;
			while (beacon.RedrawFrame())
				frames++;

			Assert.Equal(16, frames);
			Assert.Equal(frames + 1, point.Values.Count);
			Point start = (Point)point.Values.First(), end = (Point)point.Values.Last();
			// The corner closes in on the element along the diagonal.
			Assert.True(end.X.Value > start.X.Value);
			Assert.Equal(end.X.Value - start.X.Value, end.Y.Value - start.Y.Value, 6);
			// The arms shrink with the distance left, then stay at half their length.
			Assert.True((double)side.Values[1] < 23d);
			Assert.Equal(11.5d, (double)side.Values.Last());
			Assert.Equal(11d, beacon.SideLength);
		}

		[Fact]
		public void AdornmentKnowsItsRangeAndViewAndWhetherTheViewShowsIt() {
			TextView view = CreateView();
			SourceRange range = new SourceRange(25, 1, 26, 4);
			VisualObjectAdornment shown = CreateBeacon(view, range);
			IViewElementFrame binding = (IViewElementFrame)shown.Binding;
			Assert.Same(view, binding.TextView);
			Assert.Equal(range, binding.Range);
			Assert.Equal(StartChar.Combine(EndChar).Size, shown.GetSize());
			Assert.False(shown.IsOutsideViewBounds());

			Assert.True(CreateBeacon(view, new SourceRange(5, 1, 6, 1)).IsOutsideViewBounds());
			Assert.True(CreateBeacon(view, new SourceRange(40, 1, 41, 1)).IsOutsideViewBounds());
			// Partly shown counts as inside.
			Assert.False(CreateBeacon(view, new SourceRange(28, 1, 35, 1)).IsOutsideViewBounds());

			binding.CleanUp();
			Assert.Null(binding.TextView);
			Assert.False(shown.IsOutsideViewBounds());
		}
	}
}
