/*
 * An abstract base type that declares no members; subclasses define all behaviour.
 */
using System.Windows.Forms;

namespace DevExpress.CodeRush.Core
{
    public abstract class PickerPainter
    {
    }
}
