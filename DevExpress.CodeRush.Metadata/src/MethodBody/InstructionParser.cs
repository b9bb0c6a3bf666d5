using System;
using System.Collections.Generic;
using System.Reflection.Metadata;
using System.Reflection.Metadata.Ecma335;
using System.Reflection.PortableExecutable;

namespace DevExpress.CodeRush.Metadata.MethodBody {
	/// <summary>Reads the IL of method bodies into instructions.</summary>
	public static class InstructionParser {
		/// <summary>The body of a method of the reader's assembly; null for a method without one (abstract, extern).</summary>
		public static MethodBodyBlock GetMethodBodyBlock(MethodDefinition definition, PEReader peReader) {
			int rva = definition.RelativeVirtualAddress;
			if (rva == 0 || peReader == null)
				return null;
			return peReader.GetMethodBody(rva);
		}
		public static IEnumerable<Instruction> Parse(MethodBodyBlock body) {
			if (body == null)
				yield break;
			BlobReader reader = body.GetILReader();
			while (reader.RemainingBytes > 0) {
				int address = reader.Offset;
				ushort code = reader.ReadByte();
				if (code == 0xFE)
					code = (ushort)(0xFE00 | reader.ReadByte());
				InstructionTypeCode typeCode = (InstructionTypeCode)code;
				object argument = ReadArgument(ref reader, typeCode);
				yield return new Instruction(address, typeCode, reader.Offset - address, argument);
			}
		}
		static object ReadArgument(ref BlobReader reader, InstructionTypeCode typeCode) {
			switch (typeCode) {
				case InstructionTypeCode.Br_S:
				case InstructionTypeCode.Brfalse_S:
				case InstructionTypeCode.Brtrue_S:
				case InstructionTypeCode.Beq_S:
				case InstructionTypeCode.Bge_S:
				case InstructionTypeCode.Bgt_S:
				case InstructionTypeCode.Ble_S:
				case InstructionTypeCode.Blt_S:
				case InstructionTypeCode.Bne_Un_S:
				case InstructionTypeCode.Bge_Un_S:
				case InstructionTypeCode.Bgt_Un_S:
				case InstructionTypeCode.Ble_Un_S:
				case InstructionTypeCode.Blt_Un_S:
				case InstructionTypeCode.Leave_S:
				case InstructionTypeCode.Ldc_I4_S:
				case InstructionTypeCode.Unaligned:
				case InstructionTypeCode.Ldarg_S:
				case InstructionTypeCode.Ldarga_S:
				case InstructionTypeCode.Starg_S:
				case InstructionTypeCode.Ldloc_S:
				case InstructionTypeCode.Ldloca_S:
				case InstructionTypeCode.Stloc_S:
					return reader.ReadSByte();
				case InstructionTypeCode.Ldarg:
				case InstructionTypeCode.Ldarga:
				case InstructionTypeCode.Starg:
				case InstructionTypeCode.Ldloc:
				case InstructionTypeCode.Ldloca:
				case InstructionTypeCode.Stloc:
					return reader.ReadUInt16();
				case InstructionTypeCode.Br:
				case InstructionTypeCode.Brfalse:
				case InstructionTypeCode.Brtrue:
				case InstructionTypeCode.Beq:
				case InstructionTypeCode.Bge:
				case InstructionTypeCode.Bgt:
				case InstructionTypeCode.Ble:
				case InstructionTypeCode.Blt:
				case InstructionTypeCode.Bne_Un:
				case InstructionTypeCode.Bge_Un:
				case InstructionTypeCode.Bgt_Un:
				case InstructionTypeCode.Ble_Un:
				case InstructionTypeCode.Blt_Un:
				case InstructionTypeCode.Leave:
				case InstructionTypeCode.Ldc_I4:
					return reader.ReadInt32();
				case InstructionTypeCode.Ldc_I8:
					return reader.ReadInt64();
				case InstructionTypeCode.Ldc_R4:
					return reader.ReadSingle();
				case InstructionTypeCode.Ldc_R8:
					return reader.ReadDouble();
				case InstructionTypeCode.Switch:
					int count = reader.ReadInt32();
					int[] targets = new int[Math.Max(0, count)];
					for (int i = 0; i < targets.Length; i++)
						targets[i] = reader.ReadInt32();
					return targets;
				case InstructionTypeCode.Ldstr:
					return MetadataTokens.UserStringHandle(reader.ReadInt32() & 0xFFFFFF);
				case InstructionTypeCode.Ldfld:
				case InstructionTypeCode.Ldflda:
				case InstructionTypeCode.Stfld:
				case InstructionTypeCode.Ldsfld:
				case InstructionTypeCode.Ldsflda:
				case InstructionTypeCode.Stsfld:
				case InstructionTypeCode.Jmp:
				case InstructionTypeCode.Call:
				case InstructionTypeCode.Callvirt:
				case InstructionTypeCode.Newobj:
				case InstructionTypeCode.Ldftn:
				case InstructionTypeCode.Ldvirtftn:
				case InstructionTypeCode.Cpobj:
				case InstructionTypeCode.Ldobj:
				case InstructionTypeCode.Castclass:
				case InstructionTypeCode.Isinst:
				case InstructionTypeCode.Unbox:
				case InstructionTypeCode.Stobj:
				case InstructionTypeCode.Box:
				case InstructionTypeCode.Newarr:
				case InstructionTypeCode.Ldelema:
				case InstructionTypeCode.Ldelem:
				case InstructionTypeCode.Stelem:
				case InstructionTypeCode.Unbox_Any:
				case InstructionTypeCode.Refanyval:
				case InstructionTypeCode.Mkrefany:
				case InstructionTypeCode.Initobj:
				case InstructionTypeCode.Constrained:
				case InstructionTypeCode.Sizeof:
				case InstructionTypeCode.Ldtoken:
				case InstructionTypeCode.Calli:
					return MetadataTokens.Handle(reader.ReadInt32());
			}
			return null;
		}
	}
}
