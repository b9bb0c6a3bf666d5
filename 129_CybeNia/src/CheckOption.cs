/*
 * Three-state check value where NotSelected shares Ignored's underlying value zero.
 */
namespace CybeNia {
    public enum CheckOption {
        Ignored,
        Mixed,
        Selected,
        NotSelected = Ignored
    }
}
