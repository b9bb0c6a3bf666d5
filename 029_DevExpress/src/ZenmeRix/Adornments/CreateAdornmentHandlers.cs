/*
 * Factory callbacks that, given a DocumentAdornmentsHost, build its adornments holder or its
 * adornment decorator.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Platform;
using DevExpress.ZenmeRix.Platform.Drawing;
using Document = DevExpress.CodeRush.Core.Document;

namespace DevExpress.ZenmeRix.Adornments {
  public delegate DocumentAdornmentsHolder CreateDocumentAdornmentHolderHandler(DocumentAdornmentsHost host);
  public delegate AdornmentDecorator CreateAdornmentDecoratorHandler(DocumentAdornmentsHost host);
}
