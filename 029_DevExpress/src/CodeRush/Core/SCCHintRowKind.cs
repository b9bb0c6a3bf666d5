/*
 * Byte-sized hint row kinds: checked, unchecked or disabled; Checked is zero.
 */
namespace DevExpress.CodeRush.Core {
  public enum SCCHintRowKind : byte {
    Checked,
    UnChecked,
    Disabled
  }
}
