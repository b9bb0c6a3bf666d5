namespace TestLibrary.Types {
	public class ClassWithNestedType {
		public class NestedTypeRenamed {
		}
	}
	public class SimpleClass {
	}
}
