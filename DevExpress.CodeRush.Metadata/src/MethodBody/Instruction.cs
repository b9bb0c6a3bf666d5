namespace DevExpress.CodeRush.Metadata.MethodBody {
	/// <summary>
	/// An IL instruction of a method body: its offset (Address), its size with its operand, and the
	/// operand as read: a branch's relative target (sbyte for short forms, int otherwise), a local or
	/// argument index (sbyte for short forms, ushort otherwise), a constant, the targets of a switch
	/// (int[]), or the metadata handle of a token (a UserStringHandle for ldstr).
	/// </summary>
	public class Instruction {
		public Instruction(int address, InstructionTypeCode typeCode, int size, object argument) {
			Address = address;
			TypeCode = typeCode;
			Size = size;
			Argument = argument;
		}
		public int Address { get; }
		public InstructionTypeCode TypeCode { get; }
		public int Size { get; }
		public object Argument { get; }
		public bool IsBranch {
			get {
				switch (TypeCode) {
					case InstructionTypeCode.Br: case InstructionTypeCode.Br_S:
					case InstructionTypeCode.Brfalse: case InstructionTypeCode.Brfalse_S:
					case InstructionTypeCode.Brtrue: case InstructionTypeCode.Brtrue_S:
					case InstructionTypeCode.Beq: case InstructionTypeCode.Beq_S:
					case InstructionTypeCode.Bne_Un: case InstructionTypeCode.Bne_Un_S:
					case InstructionTypeCode.Bge: case InstructionTypeCode.Bge_S:
					case InstructionTypeCode.Bge_Un: case InstructionTypeCode.Bge_Un_S:
					case InstructionTypeCode.Bgt: case InstructionTypeCode.Bgt_S:
					case InstructionTypeCode.Bgt_Un: case InstructionTypeCode.Bgt_Un_S:
					case InstructionTypeCode.Ble: case InstructionTypeCode.Ble_S:
					case InstructionTypeCode.Ble_Un: case InstructionTypeCode.Ble_Un_S:
					case InstructionTypeCode.Blt: case InstructionTypeCode.Blt_S:
					case InstructionTypeCode.Blt_Un: case InstructionTypeCode.Blt_Un_S:
					case InstructionTypeCode.Switch:
						return true;
				}
				return false;
			}
		}
		public bool IsLeave => TypeCode == InstructionTypeCode.Leave || TypeCode == InstructionTypeCode.Leave_S;
		public override string ToString() {
			return string.Format("IL_{0:x4}: {1} {2}", Address, TypeCode, Argument);
		}
	}
}
