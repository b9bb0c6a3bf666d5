using System;
using DevExpress.CodeRush.StructuralParser;
using Xunit;

namespace DevExpress.CodeRush.StructuralParser.Tests.AssemblyModelSample {
	public class SampleBase {
		public virtual void Run() { }
	}
	[Obsolete("sample")]
	public class SampleDerived : SampleBase {
		public int Count;
		public string Title { get { return ""; } }
		public override void Run() { }
		public void Stop(int code) { }
	}
	public interface IMarkedChild : IMarked { }
	public interface IMarked { }
	public interface IClosable {
		void Close();
	}
	public interface IMarkedClosable : IMarkedChild, IMarked, IClosable { }
}

namespace DevExpress.CodeRush.StructuralParser.Tests {
	public class AssemblyModelTests {
		[Fact]
		public void LoadsBuiltAssemblyTypeWithMembersBaseTypeAndAttribute() {
			Type sample = typeof(AssemblyModelSample.SampleDerived);
			MetaDataAssemblyModel model = new MetaDataAssemblyModel(new AssemblyReference(sample.Assembly.Location));
			model.Load();

			ITypeElement type = model.FindElementByFullName(sample.FullName, true) as ITypeElement;
			Assert.NotNull(type);
			Assert.Equal("SampleDerived", type.Name);
			Assert.NotNull(type.FindMember("Count"));
			Assert.NotNull(type.FindMember("Title"));
			Assert.NotNull(type.FindMember("Stop"));
			Assert.Null(type.FindMember("Missing"));

			ITypeElement baseType = type.GetBaseType();
			Assert.NotNull(baseType);
			Assert.Equal(typeof(AssemblyModelSample.SampleBase).FullName, baseType.FullName);

			Assert.Single(type.Attributes);
			IAttributeElement attribute = type.Attributes[0];
			Assert.Equal("ObsoleteAttribute", attribute.Name);
			Assert.Single(attribute.Arguments);
			IPrimitiveExpression message = attribute.Arguments[0] as IPrimitiveExpression;
			Assert.NotNull(message);
			Assert.Equal("sample", message.Value);
		}

		[Fact]
		public void FindMemberSearchesEveryBaseInterface() {
			Type sample = typeof(AssemblyModelSample.IMarkedClosable);
			MetaDataAssemblyModel model = new MetaDataAssemblyModel(new AssemblyReference(sample.Assembly.Location));
			model.Load();

			ITypeElement type = model.FindElementByFullName(sample.FullName, true) as ITypeElement;
			Assert.NotNull(type);
			IMemberElement close = LiteModelUtils.FindMember(type, "Close", new ElementTypeFilter(LanguageElementType.Method), true);
			Assert.NotNull(close);
			Assert.Equal(typeof(AssemblyModelSample.IClosable).FullName, close.ParentType.FullName);
		}
	}
}
