namespace DevExpress.CodeAnalysis.TargetPicker {
	/// <summary>A position code may be inserted at, and whether a line break goes before or after the inserted code there.</summary>
	public interface IInsertionPositionInfo {
		int Position { get; }
		bool LineBreakBefore { get; }
		bool LineBreakAfter { get; }
	}

	public interface IInsertionPositionInfoProvider {
		IInsertionPositionInfo CreateInsertionInfo(int position, bool lineBreakBefore, bool lineBreakAfter);
	}

	public class InsertionPositionInfoProvider : IInsertionPositionInfoProvider {
		public IInsertionPositionInfo CreateInsertionInfo(int position, bool lineBreakBefore, bool lineBreakAfter) {
			return new InsertionPositionInfo(position, lineBreakBefore, lineBreakAfter);
		}

		sealed class InsertionPositionInfo : IInsertionPositionInfo {
			public InsertionPositionInfo(int position, bool lineBreakBefore, bool lineBreakAfter) {
				Position = position;
				LineBreakBefore = lineBreakBefore;
				LineBreakAfter = lineBreakAfter;
			}
			public int Position { get; }
			public bool LineBreakBefore { get; }
			public bool LineBreakAfter { get; }
		}
	}
}
