namespace TestLibrary.Types {
	public class ClassWithNestedType {
		public class NestedType {
		}
	}
	public class SimpleClass {
	}
}
