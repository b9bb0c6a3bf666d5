/*
 * String constants naming the context processors; each equals its own identifier through nameof,
 * so Locals holds the text "Locals".
 */
namespace DevExpress.CodeRush.DebugVisualizer.ContextProcessors
{
	static class KnownProcessors
	{
		public const string Locals = nameof(Locals);
		public const string Arguments = nameof(Arguments);
		public const string Expressions = nameof(Expressions);
		public const string DeadCode = nameof(DeadCode);
		public const string BooleanCondition = nameof(BooleanCondition);
	}
}
