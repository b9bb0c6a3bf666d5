/*
 * Gives access to the smart tag options object and a call that saves them.
 */
namespace DevExpress.CodeRush.Intellisense.SmartTag.Options {
    public interface IOptionsContainer {
        SmartTagOptions Options { get; }
        void SaveOptions();
    }
}
