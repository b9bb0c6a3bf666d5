using System.Collections.Generic;
using CR_CodeIssueUI;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Xunit;
using Assert = Xunit.Assert;

namespace CodeIssueUITests
{
	public class SolutionPainterTests
	{
		static SourceFile AddFile(ProjectElement project, string path, int lines, SourceFileBuildAction buildAction) {
			SourceFile file = project.AddDiskFile(path);
			file.LoadBuildAction = buildAction;
			file.SetRange(new SourceRange(1, 1, lines, 1));
			return file;
		}

		// The project painter of the solution strip: the project's compiled files only, in name order from its starting
		// index, each coloured by its size until its issues are counted (over 2000 lines an error, over 1000 a warning,
		// over 500 a hint, else unknown); a strip index or x position outside its range finds no file.
		[Fact]
		public void ProjectPainter_OrdersCompiledFilesAndSizesThem() {
			// the editor's core serves the language service a project's files are kept by
			ViewOutlineTests.StartEditor();
			try {
				ProjectPainterOrdersCompiledFiles();
			}
			finally {
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}

		static void ProjectPainterOrdersCompiledFiles() {
			ProjectElement project = new ProjectElement("App", "/src/App/App.csproj");
			SourceFile huge = AddFile(project, "/src/App/Huge.cs", 2500, SourceFileBuildAction.Compile);
			SourceFile big = AddFile(project, "/src/App/Big.cs", 1500, SourceFileBuildAction.Compile);
			AddFile(project, "/src/App/Readme.txt", 3000, SourceFileBuildAction.Content);
			SourceFile small = AddFile(project, "/src/App/A.cs", 20, SourceFileBuildAction.Compile);
			SourceFile mid = AddFile(project, "/src/App/Mid.cs", 700, SourceFileBuildAction.Compile);

			ProjectPainter painter = new ProjectPainter(3, project);

			Assert.Equal(4, painter.NumFiles);
			Assert.Equal(6, painter.EndingIndex);
			Assert.Equal(new[] { small, big, huge, mid }, painter.Files.ConvertAll(f => f.SourceFile));
			Assert.Equal(new[] { CodeIssueType.Unknown, CodeIssueType.Warning, CodeIssueType.Error, CodeIssueType.Hint },
				painter.Files.ConvertAll(f => f.IssueType).ToArray());
			Assert.Same(huge, painter.GetFile(5));
			Assert.Null(painter.GetFile(2));
			Assert.Null(painter.GetFile(7));
			// 10 pixels a file: x 45 is the strip's file 4, the project's second
			Assert.Same(big, painter.GetFile(45, 0, 10.0));
		}

		// The solution strip maps a point to what it shows: the projects own running ranges of file indexes, a point in
		// the files' row finds the file at its column and one below it (the project's band) the project.
		[Fact]
		public void SolutionPainter_FindsTheFileOrProjectAtAPoint() {
			ViewOutlineTests.StartEditor();
			ProjectElement first = new ProjectElement("First", "/src/First/First.csproj");
			AddFile(first, "/src/First/One.cs", 10, SourceFileBuildAction.Compile);
			AddFile(first, "/src/First/Two.cs", 10, SourceFileBuildAction.Compile);
			ProjectElement second = new ProjectElement("Second", "/src/Second/Second.csproj");
			SourceFile alpha = AddFile(second, "/src/Second/Alpha.cs", 10, SourceFileBuildAction.Compile);
			SourceFile beta = AddFile(second, "/src/Second/Beta.cs", 10, SourceFileBuildAction.Compile);

			ProjectPainter firstPainter = new ProjectPainter(0, first);
			ProjectPainter secondPainter = new ProjectPainter(firstPainter.NumFiles, second);
			SolutionPainter.ProjectPainters = new List<ProjectPainter> { firstPainter, secondPainter };
			SolutionPainter.TotalFiles = 4;
			SolutionPainter.FileWidth = 4.0;
			try {
				Assert.Same(alpha, SolutionPainter.GetElement(9, 2));
				Assert.Same(beta, SolutionPainter.GetElement(15, 2));
				Assert.Same(second, SolutionPainter.GetElement(15, 8));
				Assert.Null(SolutionPainter.GetElement(17, 2));
			}
			finally {
				SolutionPainter.ProjectPainters = null;
				CoreTests.Core.Stop(Extensibility.ext_DisconnectMode.ext_dm_UserClosed);
			}
		}
	}
}
