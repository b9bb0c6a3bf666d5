using DevExpress.CodeRush.Core;

namespace Refactor_InlineRecentAssignment
{
    /// <summary>
    /// The settings of Inline Recent Assignment: whether the variable's declaration is removed
    /// when the inlined assignment was its only use.
    /// </summary>
    public class InlineRecentAssignmentOptions
    {
        const bool DefaultRemoveDeclaration = true;

        private bool _RemoveDeclaration;

        public InlineRecentAssignmentOptions()
        {
            _RemoveDeclaration = DefaultRemoveDeclaration;
        }

        public static InlineRecentAssignmentOptions Default { get { return new InlineRecentAssignmentOptions(); } }

        public bool RemoveDeclaration { get { return _RemoveDeclaration; } set { _RemoveDeclaration = value; } }

        public static InlineRecentAssignmentOptions LoadFrom(DecoupledStorage storage)
        {
            InlineRecentAssignmentOptions result = new InlineRecentAssignmentOptions();
            if (storage != null)
                result._RemoveDeclaration = storage.ReadBoolean("Options", "RemoveDeclaration", DefaultRemoveDeclaration);
            return result;
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;
            storage.WriteBoolean("Options", "RemoveDeclaration", RemoveDeclaration);
        }
    }
}
