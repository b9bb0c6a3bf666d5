/*
 * A parameterless predicate that decides whether to populate an array with initial values.
 */
namespace DevExpress.CodeRush.Core{
  public delegate bool NeedPopulateArrayWithInitialValuesHandler();
}
