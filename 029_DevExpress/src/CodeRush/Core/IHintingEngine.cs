/*
 * Defines an engine that exposes its hint settings.
 */
namespace DevExpress.CodeRush.Core {
	public interface IHintingEngine {
		HintSettings Settings { get; }
	}
}
