/*
 * Parameter entry of a signature image: two parts reorder only when both are ParameterImageParts,
 * neither has HasStrongPosition, and this part's parameter symbol accepts the other through
 * CanReorderWith. Unlike ArgumentImagePart, there is no params special case.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class ParameterImagePart : SignatureImagePart {
        public override bool CanReorderWith(SignatureImagePart part) {
            var p = part as ParameterImagePart;
            if (p == null || HasStrongPosition || p.HasStrongPosition)
                return false;
            return ParameterSymbol != null && ParameterSymbol.CanReorderWith(p.ParameterSymbol);
        }
        public override SignatureImagePartType PartType => SignatureImagePartType.Parameter;
        public bool HasStrongPosition { get; set; }
        public IParameterSymbol ParameterSymbol => Data as IParameterSymbol;
    }
}
