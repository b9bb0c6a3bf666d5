/*
 * Lets an item expose an extra descriptive string within this assembly.
 */
namespace DevExpress.CodeRush.Decompiler.DataModel {
    internal interface IHasAdditionalInfo {
        string AdditionalInfo { get; }
    }
}
