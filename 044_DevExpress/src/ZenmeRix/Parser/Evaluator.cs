using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.ZenmeRix.Parser
{
	/// <summary>Values of preprocessor expressions.</summary>
	public static class Evaluator
	{
		/// <summary>The number a condition stands for, as Visual Basic converts a Boolean: True is -1, False 0.</summary>
		public static Number GetNumberFromCondition(bool condition)
		{
			IntNum result = new IntNum();
			result.Item = condition ? -1 : 0;
			return result;
		}
	}
}
