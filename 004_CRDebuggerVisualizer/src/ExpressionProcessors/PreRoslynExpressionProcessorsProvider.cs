/*
 * Fills the type-to-processor map for the structural-parser expression types. Some processors are
 * shared by several keys. Because the lookup matches exact types, each related type must be
 * registered separately. Types not listed here get the logging UnsupportedExpressionProcessor.
 * Every key below is registered once, so the order of the calls does not change the outcome.
 */
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    internal class PreRoslynExpressionProcessorsProvider : ExpressionProcessorsProvider
    {
        /// <summary>
        /// Each call stores one key, and a processor instance registered under several keys is
        /// shared by all of them.
        /// </summary>
        public PreRoslynExpressionProcessorsProvider()
        {
            RegisterExpressionProcessor<ArgumentDirectionExpression>(new ArgumentDirectionProcessor());
            RegisterExpressionProcessor<ArrayCreateExpression>(new ArrayCreateProcessor());
            RegisterExpressionProcessor<AssignmentExpression>(new AssignmentProcessor());
            RegisterExpressionProcessor<AttributeVariableInitializer>(new AttributeVariableInitializerProcessor());
            // A single BinaryOperatorProcessor instance serves BinaryOperatorExpression, Is,
            // TypeCheck and NullCoalescingExpression. Any state it keeps is therefore shared
            // across all four kinds.
            BinaryOperatorProcessor binaryProcessor = new BinaryOperatorProcessor();
            RegisterExpressionProcessor<BinaryOperatorExpression>(binaryProcessor);
            RegisterExpressionProcessor<Is>(binaryProcessor);
            RegisterExpressionProcessor<TypeCheck>(binaryProcessor);
            RegisterExpressionProcessor<NullCoalescingExpression>(binaryProcessor);
            RegisterExpressionProcessor<CheckedExpression>(new CheckedProcessor());
            RegisterExpressionProcessor<ConditionalExpression>(new ConditionalProcessor());
            RegisterExpressionProcessor<ConditionalTypeCast>(new ConditionalTypeCastProcessor());
            RegisterExpressionProcessor<DefaultValueExpression>(new DefaultValueProcessor());
            // ElementReferenceExpression and QualifiedElementReference need separate entries
            // despite sharing a processor, because the lookup matches exact types.
            ElementReferenceProcessor elementProcessor = new ElementReferenceProcessor();
            RegisterExpressionProcessor<ElementReferenceExpression>(elementProcessor);
            RegisterExpressionProcessor<QualifiedElementReference>(elementProcessor);
            RegisterExpressionProcessor<IndexerExpression>(new IndexerProcessor());
            RegisterExpressionProcessor<LogicalInversion>(new LogicalInversionProcessor());
            RegisterExpressionProcessor<LogicalOperation>(new LogicalOperationProcessor());
            RegisterExpressionProcessor<MemberAccessExpression>(new MemberAccessProcessor());
            RegisterExpressionProcessor<MethodCallExpression>(new MethodCallProcessor());
            RegisterExpressionProcessor<MethodReferenceExpression>(new MethodReferenceProcessor());
            RegisterExpressionProcessor<ObjectCreationExpression>(new ObjectCreationProcessor());
            RegisterExpressionProcessor<ParenthesizedExpression>(new ParenthesizedProcessor());
            // Both primitive expression types share one PrimitiveProcessor, so both are marked as
            // primitive literals when their info is filled.
            PrimitiveProcessor primitiveProcessor = new PrimitiveProcessor();
            RegisterExpressionProcessor<PrimitiveExpression>(primitiveProcessor);
            RegisterExpressionProcessor<CPrimitiveExpression>(primitiveProcessor);
            RegisterExpressionProcessor<RelationalOperation>(new RelationalOperationProcessor());
            RegisterExpressionProcessor<SizeOfExpression>(new SizeOfProcessor());
            RegisterExpressionProcessor<TypeCastExpression>(new TypeCastProcessor());
            RegisterExpressionProcessor<TypeOfExpression>(new TypeOfProcessor());
            RegisterExpressionProcessor<TypeReferenceExpression>(new TypeReferenceProcessor());
            RegisterExpressionProcessor<UnaryDecrement>(new UnaryDecrementProcessor());
            RegisterExpressionProcessor<UnaryIncrement>(new UnaryIncrementProcessor());
            RegisterExpressionProcessor<UnaryOperatorExpression>(new UnaryOperatorProcessor());

            // The types registered to this shared processor are reported as not visualizable and
            // not valid top expressions, and they are expanded to nothing. Unlike unregistered
            // types, they produce no error log entry on each lookup.
            DoNothingProcessor doNothingProcessor = new DoNothingProcessor();
            RegisterExpressionProcessor<ThisReferenceExpression>(doNothingProcessor);
            RegisterExpressionProcessor<BaseReferenceExpression>(doNothingProcessor);
            RegisterExpressionProcessor<EmptyArgumentExpression>(doNothingProcessor);
            RegisterExpressionProcessor<ArrayInitializerExpression>(doNothingProcessor);
            RegisterExpressionProcessor<ObjectInitializerExpression>(doNothingProcessor);
            RegisterExpressionProcessor<AwaitExpression>(doNothingProcessor);
            RegisterExpressionProcessor<AddressOfExpression>(doNothingProcessor);
            RegisterExpressionProcessor<FromExpression>(doNothingProcessor);
            RegisterExpressionProcessor<InExpression>(doNothingProcessor);
            RegisterExpressionProcessor<WhereExpression>(doNothingProcessor);
            RegisterExpressionProcessor<SelectExpression>(doNothingProcessor);
            RegisterExpressionProcessor<GroupByExpression>(doNothingProcessor);
            RegisterExpressionProcessor<QueryExpression>(doNothingProcessor);
            // Registering a new expression type here with doNothingProcessor quiets the logging,
            // but the type is still never visualized.
            RegisterExpressionProcessor<LambdaExpression>(doNothingProcessor);
        }
    }
}
