/*
 * Gives access to the IntelliRush options object and a call that saves them.
 */
using System.ComponentModel.Composition;

namespace DevExpress.IntelliRush.Options {
    public interface IIntelliRushOptionsContainer {
        IntelliRushOptions Options { get; }
        void SaveOptions();
    }
}
