using System.ComponentModel;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// What kind of change a content provider makes: to a member's signature, a simplification of
    /// code, or moving code. The achievements' criteria count features by these.
    /// </summary>
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class FeatureApplicationSphere
    {
        [DefaultValue(false)]
        public bool MemberSignature { get; set; }
        [DefaultValue(false)]
        public bool CodeSimplification { get; set; }
        [DefaultValue(false)]
        public bool CodeMoving { get; set; }

        public override string ToString()
        {
            return string.Empty;
        }
    }
}
