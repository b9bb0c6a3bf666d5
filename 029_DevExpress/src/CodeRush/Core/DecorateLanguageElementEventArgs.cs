/*
 * Passes the language element being decorated to handlers, along with the text document, adornment
 * factory and binding manager that go to the base decorate arguments. The element is fixed at
 * construction and is read-only afterwards.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.Core
{
    public class DecorateLanguageElementEventArgs : BaseDecorateEventArgs
    {
        private LanguageElement _LanguageElement;

        public DecorateLanguageElementEventArgs(TextDocument document, AdornmentFactory factory, BindingManager bindingManager, LanguageElement element)
            : base(document, factory, bindingManager)
        {
            _LanguageElement = element;
        }

        public LanguageElement LanguageElement { get { return _LanguageElement; } }
    }
}
