using System;

namespace DevExpress.CodeRush.Core.Testing {
	/// <summary>
	/// These are flag bits stored in a ushort; for example, Passed | PassedWithChanges = 0x6.
	/// </summary>
	[Flags()]
	public enum TestStatus : ushort {
		Pending = 0x1,
		Passed = 0x2,
		PassedWithChanges = 0x4,
		Ignored = 0x8,
		FailedWithChanges = 0x10,
		Failure = 0x20,
		// The names the framework runners report under (a failed and a skipped test).
		Failed = Failure,
		Skipped = Ignored,
		// A test whose run ended before it finished has no result and stays pending.
		Cancelled = Pending,
		// The vstest runner's names: a test that threw fails, one not implemented is ignored, and one
		// the platform did not run has no result.
		Error = Failure,
		NotImplemented = Ignored,
		NotExecuted = Pending,
	}
}
