/*
 * Declares callbacks for accepting checked fields and for building an assignment from a field,
 * with optional paste marker.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_SmartConstructor
{
    public delegate void AcceptedEventHandler(object sender, CheckFieldsArgs args);
    public delegate Assignment AssignmentGenerationEventHandler(Member field, bool pasteMarker);
}
