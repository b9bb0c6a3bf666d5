/*
 * Splits a method body's IL into a flat BlockList ordered by offset. Build cuts the linear
 * instruction run at every branch, leave and switch, and makes each of those instructions its own
 * block. It then splits linear blocks at every branch target, so each target begins a block.
 * Finally it inserts zero-width exception region markers at try and handler boundaries. The Split
 * overloads find the block that holds an offset and cut it in two, optionally placing a marker
 * between the halves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    static class BlockBuilder {
        private static void Split(BlockList blocks, int target) {
            Split(blocks, target, null);
        }

        /// <summary>
        /// If a block already starts at the target, only the marker is inserted in front of it. If
        /// a block spans the target, that block is split so the result reads first, marker, second.
        /// An offset covered by no block, such as one past the last block, changes nothing.
        /// </summary>
        private static void Split(BlockList blocks, int target, IBlock newBlock) {
            for(int i = 0; i < blocks.Count; i++) {
                IBlock block = blocks[i];
                if(block.Start == target) {
                    // A new marker never goes before an existing HandlerEnd at the same offset.
                    // The loop moves past it, so a closing handler stays ahead of anything else
                    // that begins there.
                    if(newBlock is IExceptionRegionMarker && block is IExceptionRegionMarker && ((IExceptionRegionMarker)block).Kind == ExceptionRegionMarkerKind.HandlerEnd) {
                        continue;
                    }
                    if(newBlock != null) blocks.Insert(i, newBlock);
                    break;
                } else if(block.Start <= target && block.End > target) {
                    LinearBlock first, second;
                    // The spanning block is cast to LinearBlock, so the target must fall inside a
                    // linear run and not inside a branch block.
                    Split((LinearBlock)block, target, out first, out second);
                    blocks[i] = second;
                    if(newBlock != null) blocks.Insert(i, newBlock);
                    blocks.Insert(i, first);
                    break;
                }
            }
        }

        /// <summary>
        /// Walks the instructions while adding up their sizes, and switches to a new block once the
        /// running offset equals the target. The target must be an instruction boundary. Example: a
        /// block at 10 with sizes 2, 5 and 1, split at 17, gives first covering 10 to 17 and second
        /// starting at 17 with the last instruction.
        /// </summary>
        private static void Split(LinearBlock block, int target, out LinearBlock first, out LinearBlock second) {
            int pos = block.Start;
            first = second = new LinearBlock(pos);
            LinearBlock current = first;
            foreach(Instruction instruction in block.Instructions) {
                if(pos == target) {
                    second = new LinearBlock(pos);
                    current = second;
                }
                current.AddInstruction(instruction);
                pos += instruction.Size;
            }
        }

        public static BlockList Build(MethodBodyBlock methodBodyBlock) {
            List<Instruction> instructions = new List<Instruction>(InstructionParser.Parse(methodBodyBlock));
            BlockList blocks = new BlockList();
            LinearBlock currentBlock = new LinearBlock(0);
            // The set removes duplicates, so several branches to the same offset cause only one
            // split.
            HashSet<int> branchTargets = new HashSet<int>();

            foreach(Instruction instruction in instructions) {
                if(instruction.IsBranch || instruction.IsLeave) {
                    // Empty runs are not added, so back-to-back branches do not leave empty linear
                    // blocks.
                    if(currentBlock.Instructions.Count > 0) {
                        blocks.Add(currentBlock);
                    }
                    // currentBlock.End is the offset of this branch instruction, because the
                    // current block holds everything since the previous cut.
                    IBlockWithTarget blockWithTarget = instruction.IsBranch ? new Branch(currentBlock.End, instruction) : (IBlockWithTarget)new LeaveBlock(currentBlock.End, instruction);
                    blocks.Add(blockWithTarget);
                    branchTargets.Add(blockWithTarget.Target);
                    currentBlock = new LinearBlock(blockWithTarget.End);

                } else if(instruction.TypeCode == InstructionTypeCode.Switch) {
                    if(currentBlock.Instructions.Count > 0) {
                        blocks.Add(currentBlock);
                    }                    
                    SwitchBranch switchBranch = new SwitchBranch(currentBlock.End, instruction);
                    blocks.Add(switchBranch);
                    foreach(int target in switchBranch.Targets) {
                        branchTargets.Add(target);
                    }
                    currentBlock = new LinearBlock(switchBranch.End);
                } else {
                    currentBlock.AddInstruction(instruction);
                }
            }
            
            if(currentBlock.Instructions.Count > 0) {
                blocks.Add(currentBlock);
            }

            // Splitting waits until every block exists, because a target can point backward into a
            // block that was already added, or forward to one not yet seen.
            foreach(int target in branchTargets) {
                Split(blocks, target);
            }

            // TryInfo is a struct with field-wise equality, so clauses with the same try offset
            // and length share one entry and one list of handlers.
            var exceptionSections = new Dictionary<TryInfo, List<HandlerInfo>>();
            foreach(ExceptionRegion region in methodBodyBlock.ExceptionRegions) {
                TryInfo tryInfo = new TryInfo(region.TryOffset, region.TryLength);
                List<HandlerInfo> handlerList = new List<HandlerInfo>();
                if(exceptionSections.ContainsKey(tryInfo)) {
                    handlerList = exceptionSections[tryInfo];
                } else {
                    handlerList = new List<HandlerInfo>();
                    exceptionSections.Add(tryInfo, handlerList);
                }

                HandlerInfo handlerInfo = new HandlerInfo(region.HandlerOffset, region.HandlerLength, region.Kind, region.CatchType);
                handlerList.Add(handlerInfo);
            }

            foreach(var tryInfo in exceptionSections.Keys) {
                var handlers = exceptionSections[tryInfo];
                // Each marker goes in front of whatever already starts at its offset, so markers
                // are placed from last to first. Example: try [10,20) with handlers [20,30) and
                // [30,40). The steps place H2End at 40, H2Start at 30, H1End before H2Start,
                // H1Start at 20, and TryEnd before H1Start. The result is TryStart, TryEnd,
                // H1Start, H1End, H2Start, H2End.
                handlers.Reverse();
                foreach(var handlerInfo in handlers) {
                    Split(blocks, handlerInfo.End, new ExceptionRegionMarker(handlerInfo.End, ExceptionRegionMarkerKind.HandlerEnd, tryInfo, handlerInfo));
                    Split(blocks, handlerInfo.Start, new ExceptionRegionMarker(handlerInfo.Start, ExceptionRegionMarkerKind.HandlerStart, tryInfo, handlerInfo));
                }
                Split(blocks, tryInfo.End, new ExceptionRegionMarker(tryInfo.End, ExceptionRegionMarkerKind.TryEnd, tryInfo));
                Split(blocks, tryInfo.Start, new ExceptionRegionMarker(tryInfo.Start, ExceptionRegionMarkerKind.TryStart, tryInfo));
            }                

            return blocks;
        }
    }
}
