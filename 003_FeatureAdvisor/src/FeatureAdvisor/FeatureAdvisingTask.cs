/*
 * Declares a callback that receives a FeatureAdvisorComparingTask as its only argument.
 */
namespace FeatureAdvisor
{
    public delegate void FeatureAdvisorComparingTaskFinishedEventHandler(FeatureAdvisorComparingTask task);
}
