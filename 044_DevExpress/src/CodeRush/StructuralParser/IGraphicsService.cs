/*
 * Declares one operation that returns an image with a given float opacity applied.
 */
using System.Drawing;
namespace DevExpress.CodeRush.StructuralParser {
	public interface IGraphicsService {
		Image SetImageOpacity(Image image, float opacity);
	}	
}
