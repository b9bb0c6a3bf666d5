namespace DevExpress.ZenmeRix.MetaData {
	using System;
	using System.Collections.Generic;
	using System.Reflection.Emit;
	using DevExpress.ZenmeRix.MetaData.Internal;
	using DevExpress.ZenmeRix.MetaData.Internal.Info;

	/// <summary>
	/// Decodes the IL bytes of a method body into instructions (ECMA-335 Partition III). The
	/// opcode table is the runtime's own, System.Reflection.Emit.OpCodes.
	/// </summary>
	internal class InstructionParser {
		const int UserStringTable = 0x70;
		static readonly Dictionary<short, OpCode> _OpCodes = LoadOpCodes();

		readonly MetaDataScope _Scope;
		readonly byte[] _Body;
		readonly MethodInfo _Method;
		int _Position;

		public InstructionParser(byte[] body) : this(null, body, null) {
		}
		public InstructionParser(MetaDataScope scope, byte[] body, MethodInfo method) {
			_Scope = scope;
			_Body = body;
			_Method = method;
			ParseArgument = true;
		}
		static Dictionary<short, OpCode> LoadOpCodes() {
			Dictionary<short, OpCode> result = new Dictionary<short, OpCode>();
			foreach(System.Reflection.FieldInfo field in typeof(OpCodes).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static)) {
				OpCode opCode = (OpCode)field.GetValue(null);
				result[opCode.Value] = opCode;
			}
			return result;
		}

		/// <summary>
		/// When false, Argument holds the raw operand and no metadata is looked up.
		/// </summary>
		public bool ParseArgument { get; set; }

		public List<Instruction> Parse() {
			List<Instruction> result = new List<Instruction>();
			if(_Body == null)
				return result;
			_Position = 0;
			while(_Position < _Body.Length) {
				int offset = _Position;
				OpCode opCode = ReadOpCode();
				int operandStart = _Position;
				object raw = ReadOperand(opCode.OperandType);
				object argument = ParseArgument ? ResolveOperand(opCode, raw) : raw;
				byte[] rawBytes = null;
				if(_Position > operandStart) {
					rawBytes = new byte[_Position - operandStart];
					Array.Copy(_Body, operandStart, rawBytes, 0, rawBytes.Length);
				}
				result.Add(new Instruction(offset, opCode, _Position - offset, rawBytes, argument));
			}
			return result;
		}
		OpCode ReadOpCode() {
			short value = _Body[_Position++];
			if(value == 0xFE) {
				if(_Position >= _Body.Length)
					throw new MetaDataException("Method body ends inside a two-byte opcode.");
				value = (short)(0xFE00 | _Body[_Position++]);
			}
			OpCode opCode;
			if(!_OpCodes.TryGetValue(value, out opCode))
				throw new MetaDataException(string.Format("Unknown IL opcode 0x{0:x2} at offset {1}.", (ushort)value, _Position - 1));
			return opCode;
		}
		void Require(int count) {
			if(_Position + count > _Body.Length)
				throw new MetaDataException("Method body ends inside an instruction operand.");
		}
		object ReadOperand(OperandType operandType) {
			switch(operandType) {
				case OperandType.InlineNone:
					return null;
				case OperandType.ShortInlineBrTarget:
				case OperandType.ShortInlineI:
					Require(1);
					return (int)(sbyte)_Body[_Position++];
				case OperandType.ShortInlineVar:
					Require(1);
					return (int)_Body[_Position++];
				case OperandType.InlineVar:
					Require(2);
					_Position += 2;
					return (int)BitConverter.ToUInt16(_Body, _Position - 2);
				case OperandType.ShortInlineR:
					Require(4);
					_Position += 4;
					return BitConverter.ToSingle(_Body, _Position - 4);
				case OperandType.InlineI8:
					Require(8);
					_Position += 8;
					return BitConverter.ToInt64(_Body, _Position - 8);
				case OperandType.InlineR:
					Require(8);
					_Position += 8;
					return BitConverter.ToDouble(_Body, _Position - 8);
				case OperandType.InlineSwitch:
					Require(4);
					int count = BitConverter.ToInt32(_Body, _Position);
					_Position += 4;
					if(count < 0 || (long)count * 4 > _Body.Length - _Position)
						throw new MetaDataException("Method body ends inside a switch table.");
					int[] targets = new int[count];
					for(int i = 0; i < count; i++, _Position += 4)
						targets[i] = BitConverter.ToInt32(_Body, _Position);
					return targets;
				case OperandType.InlineBrTarget:
				case OperandType.InlineI:
					Require(4);
					_Position += 4;
					return BitConverter.ToInt32(_Body, _Position - 4);
				default:
					// Tokens: InlineField, InlineMethod, InlineSig, InlineString, InlineTok, InlineType.
					Require(4);
					_Position += 4;
					return BitConverter.ToUInt32(_Body, _Position - 4);
			}
		}
		object ResolveOperand(OpCode opCode, object raw) {
			if(raw == null)
				return null;
			switch(opCode.OperandType) {
				case OperandType.InlineField:
				case OperandType.InlineMethod:
				case OperandType.InlineTok:
				case OperandType.InlineType:
				case OperandType.InlineString:
					return ResolveToken((uint)raw) ?? raw;
				case OperandType.InlineVar:
				case OperandType.ShortInlineVar:
					return ResolveLocal(opCode, (int)raw) ?? raw;
				default:
					return raw;
			}
		}
		object ResolveToken(uint token) {
			if(_Scope == null)
				return null;
			try {
				if(token >> 24 == UserStringTable)
					return _Scope.MetaData.GetUSHeapRow(token & 0x00FFFFFF);
				MetaDataTableRow row = _Scope.GetRowByTokenForced(token);
				return row == null ? null : row.ParentInfo;
			}
			catch(ArgumentException) {
				// A token outside the scope's tables stays raw.
				return null;
			}
		}
		object ResolveLocal(OpCode opCode, int index) {
			if(_Method == null)
				return null;
			string name = opCode.Name;
			if(!name.StartsWith("ldloc") && !name.StartsWith("stloc"))
				return null;
			List<Signatures.IMetaDataSignature> locals = _Method.LocalVariables;
			if(locals == null || index < 0 || index >= locals.Count)
				return null;
			return locals[index];
		}
	}
}
