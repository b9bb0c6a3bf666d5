/*
 * Argument entry of a signature image that decides reordering from wrapped parameter symbols: a
 * params parameter pairs only with another params parameter, a part with HasStrongPosition never
 * reorders, and other pairs defer to the symbols' CanReorderWith check. ParameterSymbol is null
 * when Data is not an IParameterSymbol.
 */
using Microsoft.CodeAnalysis;
using DevExpress.CodeAnalysis;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public class ArgumentImagePart : SignatureImagePart {
        public override bool CanReorderWith(SignatureImagePart part) {
            var p = part as ArgumentImagePart;
            if (p == null) return false;
            if (ParameterSymbol != null && ParameterSymbol.IsParams) {
                return p.ParameterSymbol != null && p.ParameterSymbol.IsParams;
            }
            if (HasStrongPosition || p.HasStrongPosition)
                return false;
            return ParameterSymbol != null && ParameterSymbol.CanReorderWith(p.ParameterSymbol);
        }
        public override SignatureImagePartType PartType => SignatureImagePartType.Parameter;
        public bool HasStrongPosition { get; set; }
        public IParameterSymbol ParameterSymbol => Data as IParameterSymbol;
    }
}
