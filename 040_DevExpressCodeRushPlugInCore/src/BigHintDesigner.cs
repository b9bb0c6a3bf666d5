/*
 * Adds a "Test" designer verb to a BigHint component. Invoking it shows a MessageHint built from
 * the hint's title, text and user guide page at the current mouse position, so the hint can be
 * previewed at design time.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Design;
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.PlugInCore
{
    internal class BigHintDesigner : ComponentDesigner
    {
        private void OnTest(object aSender, EventArgs ea)
        {
            BigHint bigHint = (BigHint)Component;

            System.Drawing.Point mousePos = System.Windows.Forms.Cursor.Position;
            MessageHint messageHint = MessageHint.Create(mousePos, bigHint.Title, bigHint.Text, bigHint.UserGuidePage);

            messageHint.BestLayout();
            messageHint.Show();
        }

        DesignerVerbCollection _Verbs;
        public override DesignerVerbCollection Verbs
        {
            get
            {
                // The verb collection is built on first access and then reused.
                if (_Verbs == null)
                {
                    _Verbs = new DesignerVerbCollection();
                    _Verbs.Add(new DesignerVerb("Test", new EventHandler(OnTest)));
                }
                return _Verbs;
            }
        }
    }
}
