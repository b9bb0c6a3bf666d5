/*
 * Flag bits for line transformation; UseAnimation (1) and ApplyImmediately (2) combine to 3.
 */
using System;

namespace DevExpress.CodeRush.DebugVisualizer.UI
{
	[Flags]
	enum LineTransformOptions
	{
		None = 0,
		UseAnimation = 1 << 0,
		ApplyImmediately = 1 << 1
	}
}
