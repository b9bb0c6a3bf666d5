/*
 * Wraps one boolean fixed at construction and exposed read-only as UseSeparateMembersStorage.
 */
namespace DevExpress.CodeRush.StructuralParser
{
    public class ElementStorageOptions
    {
        private bool _UseSeparateMembersStorage;

        public ElementStorageOptions(bool useSeparateMembersStorage)
        {
            _UseSeparateMembersStorage = useSeparateMembersStorage;
        }

        public bool UseSeparateMembersStorage
        {
            get { return _UseSeparateMembersStorage; }
        }
    }
}
