/*
 * Base for adornments that animate frame by frame. Step divides the subclass's Distance by the
 * frame count (24 when unset or zero) and scales it by StepFactor, falling back to 1 when the
 * quotient is not positive.
 */
using DevExpress.ZenmeRix.Adornments;

namespace DevExpress.CodeRush.PlugInCore.Adornments
{
	public abstract class AnimatedAdornment : VisualObjectAdornment, IAnimatedAdornment
	{
		public AnimatedAdornment(string feature, IElementFrame binding)
			: base(feature, binding)
		{
			StepFactor = 1;
		}

		public void SetFramesCount(int framesCount)
		{
			_FramesCount = framesCount;
		}
		protected virtual double Step
		{
			get
			{
				if(_FramesCount == 0)
				{
					_FramesCount = 24;
				}
				var step = Distance / _FramesCount;
				if(step <= 0)
				{
					return 1;
				}
				return step * StepFactor;
			}
		}

		public double StepFactor { get; set; }

		public abstract bool RedrawFrame();

		private int _FramesCount = 24;

		protected abstract double Distance { get; }
	}
}
