/*
 * Flags are powers of two, so MethodDef combined with StandAlone gives 5.
 */
using System;

namespace DevExpress.ZenmeRix.MetaData.Internal.Signatures {
	[Flags]
	internal enum MethodSigKinds
	{
		MethodDef = 1,
		MethodRef = 2,
		StandAlone = 4,
	}
}
