using CyroTix.Dms.Lib;
using Xunit;

namespace CyroTix.Tests.Part007
{
	public class DmsFileTests
	{
		[Fact]
		public void DocumentPathMovesIntoTheDataPath()
		{
			// Only the part from the upper-case DOCU folder on is kept, and it is placed under the
			// data path given as the second argument.
			Assert.Equal(@"w:\C1219\DOCU\Documents\abc.doc", DmsFile.GetAbsolutePath(@"x:\old\DOCU\Documents\abc.doc", @"w:\C1219"));
		}

		/// <summary>
		/// Lower-case docu, no DOCU folder, or DOCU at the very start all leave the path unchanged.
		/// </summary>
		[Theory]
		[InlineData(@"x:\old\docs\abc.doc")]
		[InlineData(@"x:\old\docu\abc.doc")]
		[InlineData(@"\DOCU\abc.doc")]
		public void PathsWithoutAnUpperCaseMarkerAfterTheStartStayAsGiven(string path)
		{
			Assert.Equal(path, DmsFile.GetAbsolutePath(path, @"w:\C1219"));
		}
	}
}
