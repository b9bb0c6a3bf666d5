/*
 * String constants for the Debug and Contract class names, their Assert, Assume, Ensures,
 * Invariant and Requires members, and lowercase native C++ assert.
 */
namespace Refactor_CreateMethodContract
{
    class ContractNames
    {
        public const string Debug = "Debug";
        public const string Contract = "Contract";
        public const string Assert = "Assert";
        public const string AssertNativeCPlusPlus = "assert";

        public const string Assume = "Assume";
        public const string Ensures = "Ensures";
        public const string Invariant = "Invariant";
        public const string Requires = "Requires";
    }
}
