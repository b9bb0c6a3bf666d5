using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace StructuralParser.Tests
{
	public class LiteDeleteExpressionTests
	{
		// A resolver that answers each question with the element it is asked about.
		class EchoResolver : RealProxy
		{
			EchoResolver() : base(typeof(ISourceTreeResolver)) { }
			public static ISourceTreeResolver Make() { return (ISourceTreeResolver)new EchoResolver().GetTransparentProxy(); }
			public override IMessage Invoke(IMessage msg)
			{
				IMethodCallMessage call = (IMethodCallMessage)msg;
				object result = call.ArgCount > 0 ? call.GetArg(0) as IElement : null;
				return new ReturnMessage(result, null, 0, call.LogicalCallContext, call);
			}
		}

		[Fact]
		public void DeleteExpression_IsResolvedItself_NotThroughItsOperand()
		{
			// delete p
			IDeleteExpression lite = new LiteConverter().Convert(new DeleteExpression(new ElementReferenceExpression("p")));

			Assert.Same(lite, lite.Resolve(EchoResolver.Make()));
		}

		[Fact]
		public void DeleteExpression_KeepsItsOperand_InItsLiteFormAndBack()
		{
			// delete p
			IDeleteExpression lite = new LiteConverter().Convert(new DeleteExpression(new ElementReferenceExpression("p")));

			DeleteExpression back = Assert.IsType<DeleteExpression>(LanguageElementConverter.ConvertElement(lite));
			Assert.Equal("p", back.Expression.Name);
		}
	}
}
