/*
 * Comma separator part of a signature image; it keeps the base reorder behaviour and reports its
 * part type as Comma.
 */
using Microsoft.CodeAnalysis.CSharp.Syntax;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class CommaImagePart : SignatureImagePart {
        public override SignatureImagePartType PartType => SignatureImagePartType.Comma;
    }

}
