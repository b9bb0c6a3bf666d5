/*
 * Base class for wrapping options: it requires a To() conversion to a core
 * FormattingOptionWithInfo and passes id, name and enabled to FormattingOptionBase.
 */
using DevExpress.CodeRush.Platform.Options;

namespace DevExpress.CodeRush.Formatting.UI.Options.Conversion {
    public abstract class WrappingOptionBase : FormattingOptionBase {
        public abstract Core.FormattingOptionWithInfo To();

        public WrappingOptionBase() {
        }

        protected WrappingOptionBase(string id, string name, bool enabled)
            : base(id, name, enabled) {

        }
    }
}
