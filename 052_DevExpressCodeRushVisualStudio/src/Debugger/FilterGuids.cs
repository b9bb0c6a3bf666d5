/*
 * Holds fixed GUIDs used to pick which group of debug sub-properties an enumeration returns; the
 * shown code passes only This. AllGuids yields all eight in declaration order, and each new
 * enumeration reruns the iterator from the start.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.VisualStudio.Debugger {
	class FilterGuids {
		public static readonly Guid Registers = new Guid("223ae797-bd09-4f28-8241-2763bdc5f713");
		public static readonly Guid Locals = new Guid("b200f725-e725-4c53-b36a-1ec27aef12ef");
		public static readonly Guid AllLocals = new Guid("196db21f-5f22-45a9-b5a3-32cddb30db06");
		public static readonly Guid Args = new Guid("804bccea-0475-4ae7-8a46-1862688ab863");
		public static readonly Guid LocalsPlusArgs = new Guid("e74721bb-10c0-40f5-807f-920d37f95419");
		public static readonly Guid AllLocalsPlusArgs = new Guid("939729a8-4cb0-4647-9831-7ff465240d5f");
		public static readonly Guid AutoRegisters = new Guid("38fc3258-d4d8-401e-a638-779a0145e906");
		public static readonly Guid This = new Guid("add901fd-bfc9-48b2-b0c7-68b459539d7a");

		public static IEnumerable<Guid> AllGuids {
			get {
				yield return Registers;
				yield return Locals;
				yield return AllLocals;
				yield return Args;
				yield return LocalsPlusArgs;
				yield return AllLocalsPlusArgs;
				yield return AutoRegisters;
				yield return This;
			}
		}
	}
}
