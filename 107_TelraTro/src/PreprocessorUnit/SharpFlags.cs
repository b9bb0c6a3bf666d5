/*
 * Holds three independent boolean flags, all false after construction, for callers to set.
 */
namespace TelraTro.PreprocessorUnit {
	public class SharpFlags {
		public bool IsPreviousSharp;
		public bool IsPreviousSharpAT;
		public bool IsBeforeDoubleSharp;
		public SharpFlags()
		{
			IsPreviousSharp = false;
			IsPreviousSharpAT = false;
			IsBeforeDoubleSharp = false;
		}
	}
}
