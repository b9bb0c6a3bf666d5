/*
 * Callbacks for lock-key and modifier-key state changes, each taking its own event args.
 */
namespace DevExpress.CodeRush.Core{
  public delegate void LockKeyStateChangedEventHandler(LockKeyStateChangedEventArgs ea);
  public delegate void ModifierKeyStateChangedEventHandler(ModifierKeyStateChangedEventArgs ea);
}
