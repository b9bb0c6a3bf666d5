/*
 * Names the WPF keys used as shortcuts: the main-row digit keys 0 to 9, and one letter key for
 * each kind of item, from all kinds through namespaces, types and members to variables, snippets
 * and the hierarchy.
 */
using System.Windows.Input;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class KnownKeys {
        /// <summary>
        /// Key.D0 to Key.D9 are the main keyboard row digits, not the numeric keypad.
        /// </summary>
        public const Key Key_0 = Key.D0;
        public const Key Key_1 = Key.D1;
        public const Key Key_2 = Key.D2;
        public const Key Key_3 = Key.D3;
        public const Key Key_4 = Key.D4;
        public const Key Key_5 = Key.D5;
        public const Key Key_6 = Key.D6;
        public const Key Key_7 = Key.D7;
        public const Key Key_8 = Key.D8;
        public const Key Key_9 = Key.D9;
        /// <summary>
        /// Not every letter is the kind's initial: Enum uses U, Extension Method X, Variable L, and
        /// Snippet V, while Delegate takes D, Event E and Struct S.
        /// </summary>
        public const Key Key_AllKinds = Key.A;
        public const Key Key_Namespace = Key.N;
        public const Key Key_Class = Key.C;
        public const Key Key_Struct = Key.S;
        public const Key Key_Interface = Key.I;
        public const Key Key_Enum = Key.U;
        public const Key Key_Delegate = Key.D;
        public const Key Key_Method = Key.M;
        public const Key Key_ExtensionMethod = Key.X;
        public const Key Key_Event = Key.E;
        public const Key Key_Property = Key.P;
        public const Key Key_Field = Key.F;
        public const Key Key_Variable = Key.L;
        public const Key Key_Snippet = Key.V;
        public const Key Key_Hierarchy = Key.H;
    }
}
