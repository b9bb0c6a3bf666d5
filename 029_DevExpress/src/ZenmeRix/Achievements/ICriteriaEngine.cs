/*
 * Stores and reads criteria values keyed by a name plus string parameters.
 */
namespace DevExpress.ZenmeRix.Achievements {
    public interface ICriteriaEngine {
        void SetCriteriaValue(string criteriaName, string[] parameters, object value);
        object GetCriteriaValue(string criteriaName, string[] parameters);
    }
}
