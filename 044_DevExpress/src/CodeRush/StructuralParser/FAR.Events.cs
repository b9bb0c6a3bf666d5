/*
 * Declares three handler delegates that receive a declaration, a single reference and a reference
 * collection.
 */
#pragma warning disable IDE1006 
namespace DevExpress.CodeRush.StructuralParser {
	public delegate void FarStartHandler(object sender, IElement declaration);
	public delegate void FarStopHandler(object sender, IElementCollection references);
	public delegate void FarReferenceFoundHandler(object sender, IElement reference);
}
#pragma warning restore IDE1006 
