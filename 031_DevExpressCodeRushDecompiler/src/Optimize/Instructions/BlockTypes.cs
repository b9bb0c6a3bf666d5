/*
 * Block shapes used by the method body optimizer. Every block spans a Start to End range and turns
 * itself into Roslyn syntax nodes given an OptimizeContext. More specific interfaces add a jump
 * target and an instruction (leave and exit blocks), a raw instruction list (linear blocks),
 * separate condition and body block lists (while loops), try and handler info on exception region
 * markers, and an array of targets for switch branches. Leave and linear blocks carry inlining
 * state that can be set through MarkAsInlined.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using DevExpress.CodeRush.Decompiler.Optimize.Rules;
using DevExpress.CodeRush.Metadata.MethodBody;

namespace DevExpress.CodeRush.Decompiler.Optimize.Instructions {
    internal interface IBlock {
        int Start { get; }
        int End { get; }
        IEnumerable<SyntaxNode> BuildSyntaxNodes(OptimizeContext context);
    }

    internal interface IBlockWithTarget: IBlock {
        int Target { get; }
        bool IsConditional { get; }
        bool IsEmpty { get; }
        Instruction Instruction { get; }
    }

    internal interface ILeaveBlock : IBlockWithTarget, IBlock {
        IBlock InlinedBlock { get; }
        void SetInlinedBlock(IBlock block);
        void MarkAsInlined();
    }

    internal interface IExitBlock : IBlockWithTarget, IBlock {
        ExitKind Kind { get; }
    }

    /// <summary>
    /// None is the first member, so an unset ExitKind reads as None.
    /// </summary>
    internal enum ExitKind {
        None,
        While,
        Do,
        For,
        Switch,
        Method
    }

    internal interface IContinueBlock : IBlock {
        ExitKind Kind { get; }
    }

    internal interface ILinearBlock : IBlock {
        IList<Instruction> Instructions { get; }
        bool IsInlined { get; }
        void MarkAsInlined();
    }

    internal enum ConditionType {
        Simple,
        Not,
        And,
        Or
    }

    internal interface IWhileLoopBlock : IBlock {
        BlockList ConditionBlocks { get; }
        BlockList BodyBlocks { get; }
    }

    internal interface ILabelBlock : IBlock {
        /// <summary>
        /// Unlike the base overload, this one also takes a block to build syntax against.
        /// </summary>
        IEnumerable<SyntaxNode> BuildSyntaxNodes(IBlock block, OptimizeContext context);
    }

    internal interface IExceptionRegionMarker : IBlock {
        ExceptionRegionMarkerKind Kind { get; }
        TryInfo TryInfo { get; }
        HandlerInfo HandlerInfo { get; }
    }

    /// <summary>
    /// These four kinds form start and end pairs, one pair for try regions and one for handler
    /// regions.
    /// </summary>
    internal enum ExceptionRegionMarkerKind {
        TryStart,
        TryEnd,
        HandlerStart,
        HandlerEnd
    }

    internal interface ISwitchBranch : IBlock {
        int[] Targets { get; }
        Instruction Instruction { get; }
    }
}
