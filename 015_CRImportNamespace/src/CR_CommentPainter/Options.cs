/*
 * Holds the painter's Enabled flag and persists it as a boolean under section "General", key
 * "Enabled", reading false when no value is stored.
 */
using DevExpress.CodeRush.Core;

namespace CR_CommentPainter
{
    public class Options
    {
        bool _Enabled;

        internal void Load(DecoupledStorage storage)
        {
            _Enabled = storage.ReadBoolean("General", "Enabled", false);
        }

        internal void Save(DecoupledStorage storage)
        {
            storage.WriteBoolean("General", "Enabled", _Enabled);
            storage.UpdateStorage();
        }

        public bool Enabled { get { return _Enabled; } set { _Enabled = value; } }
    }
}
