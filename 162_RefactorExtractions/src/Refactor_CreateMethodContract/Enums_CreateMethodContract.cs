namespace Refactor_CreateMethodContract {
    /// <summary>
    /// Типы параметров метода.
    /// </summary>
    public enum CheckType {
        /// <summary>
        /// Exit and ThrowException emit ordinary code; the Contract values emit the matching
        /// contract call.
        /// </summary>
        Exit,
        ThrowException,
        Assertion,
        ContractAssert,
        ContractAssume,
        ContractEnsures,
        ContractInvariant,
        ContractRequires
    }

    /// <summary>
    /// Типы параметров метода.
    /// </summary>
    public enum ParamsType {
        /// <summary>
        /// Parameter passing modes that get separate handling in contracts.
        /// </summary>
        Out,
        Ref
    }
} 
