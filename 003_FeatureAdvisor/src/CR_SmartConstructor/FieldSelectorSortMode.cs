/*
 * Lists three orderings for a field list: declaration, name or type.
 */
namespace CR_SmartConstructor
{
    public enum FieldSelectorSortMode
    {
        ByDeclaration,
        ByName,
        ByType
    }
}
