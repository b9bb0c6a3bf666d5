/*
 * Achievement that is completed through a progress percentage: setting ProgressPercent to 100 or
 * more calls Achieve. Load either pins progress at 100 for an achieved item or recomputes it
 * through CodeRush.Criteria from Criteria, CriteriaParameters and Parameter, so these must be set
 * before Load.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Achievements
{
    public class CriteriaAchievement : Achievement, IHasProgress
    {
        private const string ExtensionName = "Criteria";
        
        private double _Progress;

        public CriteriaAchievement(string name, int points, object parameter) : base(name, points)
        {
            Parameter = parameter;
        }

        protected virtual void SetProgress(double value)
        {
            _Progress = value;
            if (_Progress >= 100)
                Achieve();
        }

        public override void Load(DecoupledStorage storage)
        {
            base.Load(storage);
            if (IsAchieved)
                _Progress = 100;
            else
            {
                // Assigned directly rather than through SetProgress, so a recalculated value of
                // 100 or more does not mark the achievement achieved here.
                _Progress = DevExpress.CodeRush.Core.CodeRush.Criteria.CalculateCriteriaProgress(Criteria, CriteriaParameters, Parameter);
            }
        }

        public string Criteria { get; set; }
        
        public string[] CriteriaParameters { get; set; }

        public object Parameter { get; private set; }

        public double ProgressPercent
        {
            get { return _Progress; }
            set
            {
                SetProgress(value);
            }
        }
    
    }
}
