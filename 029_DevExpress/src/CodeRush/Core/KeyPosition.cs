/*
 * Whether a key is down or up; Down is zero, so it is the default.
 */
namespace DevExpress.CodeRush.Core{
  public enum KeyPosition{
    Down,
    Up
  }
}
