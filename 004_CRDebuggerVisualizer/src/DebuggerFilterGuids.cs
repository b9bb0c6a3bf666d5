/*
 * Holds eight fixed Guid values as static readonly fields, so each value is created once and
 * shared, and exposes all of them together through the AllGuids sequence.
 */
using System;
using System.Collections.Generic;

namespace CR_DebuggerVisualizer {
    internal class DebuggerFilterGuids {
        public static readonly Guid FilterRegisters = new Guid("223ae797-bd09-4f28-8241-2763bdc5f713");
        public static readonly Guid FilterLocals = new Guid("b200f725-e725-4c53-b36a-1ec27aef12ef");
        public static readonly Guid FilterAllLocals = new Guid("196db21f-5f22-45a9-b5a3-32cddb30db06");
        public static readonly Guid FilterArgs = new Guid("804bccea-0475-4ae7-8a46-1862688ab863");
        public static readonly Guid FilterLocalsPlusArgs = new Guid("e74721bb-10c0-40f5-807f-920d37f95419");
        public static readonly Guid FilterAllLocalsPlusArgs = new Guid("939729a8-4cb0-4647-9831-7ff465240d5f");
        public static readonly Guid FilterAutoRegisters = new Guid("38fc3258-d4d8-401e-a638-779a0145e906");
        public static readonly Guid FilterThis = new Guid("add901fd-bfc9-48b2-b0c7-68b459539d7a");

        /// <summary>
        /// Yields the eight fields lazily in declaration order; each new enumeration yields them
        /// again from the start, and no value is repeated.
        /// </summary>
        public static IEnumerable<Guid> AllGuids {
            get {
                yield return FilterRegisters;
                yield return FilterLocals;
                yield return FilterAllLocals;
                yield return FilterArgs;
                yield return FilterLocalsPlusArgs;
                yield return FilterAllLocalsPlusArgs;
                yield return FilterAutoRegisters;
                yield return FilterThis;
            }
        }
    }
}
