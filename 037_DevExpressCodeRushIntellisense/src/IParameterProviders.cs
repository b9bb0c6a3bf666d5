/*
 * Two providers turn a parameter into text: one gives its modifier and description text, the other
 * gives a text field plus a closing end text.
 */
namespace DevExpress.CodeRush.Intellisense {
    public interface IParamModifiersProvider {
        string GetModifierText(IParameter param);
        string GetDescriptionText(IParameter param);
    }

    public interface IParamTextFieldsProvider {
        string GetTextFieldText(IParameter param);
        string GetEndText();
    }
}
