// Stand-in for the IDE SDK's evaluation flags of version 11.0 (that interop assembly is not served): the flags of
// version 10.0 under their 11.0 names, with the same values, and the flag 11.0 adds after them.
namespace Microsoft.VisualStudio.Debugger.Interop
{
	[System.Flags]
	public enum enum_EVALFLAGS110
	{
		EVAL110_RETURNVALUE = 0x2,
		EVAL110_NOSIDEEFFECTS = 0x4,
		EVAL110_ALLOWBPS = 0x8,
		EVAL110_ALLOWERRORREPORT = 0x10,
		EVAL110_FUNCTION_AS_ADDRESS = 0x40,
		EVAL110_NOFUNCEVAL = 0x80,
		EVAL110_NOEVENTS = 0x1000,
		EVAL110_DESIGN_TIME_EXPR_EVAL = 0x2000,
		EVAL110_ALLOW_IMPLICIT_VARS = 0x4000,
		EVAL110_FORCE_EVALUATION_NOW = 0x8000,
		EVAL110_NO_IL_INTERPRETER = 0x10000,
		EVAL110_ALLOW_FUNC_EVALS_EVEN_IF_NO_SIDE_EFFECTS = 0x20000,
		EVAL110_ALLOW_THREADSLIPPING = 0x40000,
		EVAL110_FORCE_REAL_FUNCEVAL = 0x80000,
	}
}
