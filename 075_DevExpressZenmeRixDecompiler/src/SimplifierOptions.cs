/*
 * Holds switches for the logical simplifier; Default builds a fresh instance on every call, so
 * changing one never affects another caller.
 */
namespace DevExpress.ZenmeRix.Decompiler {
    class SimplifierOptions {
        public bool OnlyParens = false;
        public bool EnableAbsorptionRule = true;
        public bool EnableDistributivityRule = false;
        public static SimplifierOptions Default { get { return new SimplifierOptions(); } }
    }
}
