                        
/*
 * The names follow the operand-type names of IL opcodes, as in System.Reflection.Emit.OperandType.
 */
namespace DevExpress.ZenmeRix.MetaData {
    #region InlineArgumentType
    /// <summary>
    /// Members take the implicit values 0 to 16 in declaration order, so reordering them changes
    /// any stored number.
    /// </summary>
    public enum InlineArgumentType {
        InlineBrTarget,
        InlineField,
        InlineI,
        InlineI8,
        InlineMethod,
        InlineNone,
        InlineR,
        InlineSig,
        InlineString,
        InlineSwitch,
        InlineTok,
        InlineType,
        InlineVar,
        ShortInlineBrTarget,
        ShortInlineI,
        ShortInlineR,
        ShortInlineVar,
    }
    #endregion
}
