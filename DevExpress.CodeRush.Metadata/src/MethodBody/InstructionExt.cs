namespace DevExpress.CodeRush.Metadata.MethodBody {
	public static class InstructionExt {
		/// <summary>A br or br.s to the next instruction (a debug build's jump that goes nowhere).</summary>
		public static bool IsEmptyBr(this Instruction instruction) {
			return (instruction.TypeCode == InstructionTypeCode.Br || instruction.TypeCode == InstructionTypeCode.Br_S) && System.Convert.ToInt32(instruction.Argument) == 0;
		}
	}
}
