using System;
using CoreTests;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Xunit;
using Assert = Xunit.Assert;

namespace CR_DebuggerVisualizer.Tests {
	/// <summary>The adornments engine's bindings: a range's frame lies over its first and last characters, 16 high.</summary>
	class CharacterBindings : BindingManager {
		public override IElementFrame CreateRangeBinding(TextView view, SourceRange range) {
			InterfaceDouble frame = new InterfaceDouble(typeof(IElementFrame));
			frame.Answers["CalculateGeometry"] = new ElementFrameGeometry(new Point(100, 40), new Rect(100, 40, 8, 16), new Point(140, 40), new Rect(140, 40, 8, 16));
			return frame.Get<IElementFrame>();
		}
		public override IElementFrame CreateDocPointBinding(TextView view, DocPoint start, DocPoint end) { throw new NotSupportedException(); }
		public override IElementFrame CreateEditPointBinding(TextView view, EditPoint start, EditPoint end) { throw new NotSupportedException(); }
		public override IElementFrame CreatePointBinding(TextView view, Point point, bool isScreenPoint) { throw new NotSupportedException(); }
		public override IElementFrame CreateBlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint) { throw new NotSupportedException(); }
	}

	public partial class ValueDisplayTests {
		[Fact]
		public void ARectUnderTheCodeGivenNoHeight_ReservesTheHeightOfTheCodeLine() {
			Open();
			InterfaceDouble engine = new InterfaceDouble(typeof(IAdornmentsEngine));
			engine.Answers["get_BindingManager"] = new CharacterBindings();
			IAdornmentsEngine running = CodeRush.Adornments.Engine;
			CodeRush.Adornments.Engine = engine.Get<IAdornmentsEngine>();
			try {
				AdornmentRect rect = new AdornmentRect(new ElementLocation(new SourceRange(6, 5, 6, 10)), 1, 0);

				// the line's 16 and the bottom border of a level below the code
				Assert.Equal(16 + 3, rect.GetLineTransformation(null).BottomSpace);
			}
			finally {
				CodeRush.Adornments.Engine = running;
			}
		}
	}
}
