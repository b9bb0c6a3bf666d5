using System;

namespace Refactor_Renaming {
    /// <summary>
    /// Целевые места переименования.
    /// </summary>
    [Flags]
    public enum RenameTargets {
        /// <summary>
        /// Flag values can be combined; 0x3 renames both declarations and references.
        /// </summary>
        Declarations = 0x1,
        References = 0x2
    }
} 
