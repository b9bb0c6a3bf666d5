/*
 * Flags for how a range meets adornments: Inclusive is Start and End together (value 3), and
 * Unknown (4) is a separate bit.
 */
using System;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	[Flags]
	enum Intersection
	{
		None = 0,
		Start = 1,
		End = 2,
		Inclusive = Start | End,
		Unknown = 4,
	}
}
