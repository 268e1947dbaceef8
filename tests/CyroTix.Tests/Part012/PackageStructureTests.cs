using System.Collections.Generic;
using System.Linq;
using CyroTix.MultiLang;
using CyroTix.Package.Package;
using CyroTix.Package.Structure;
using CyroTix.Toolkit.Lists;
using Xunit;
using PackageLeaf = CyroTix.Package.Structure.Package;

namespace CyroTix.Tests.Part012
{
	public class PackageStructureTests
	{
		private static MultiLangString Ml(string text) => new MultiLangString(text, true);

		private static PackageFolder Folder(string name, params PackageItem[] items) =>
			new PackageFolder { Name = Ml(name), Items = items.ToList() };

		private static PackageLeaf Leaf(int id) => new PackageLeaf { PackageId = id, Name = Ml("P" + id) };

		[Fact]
		public void Merge_KeepsFirstPlacementOfAPackage_AndJoinsFoldersByName()
		{
			// Package 1 is placed in left's Base, so its second placement in right's Extra is
			// dropped.
			var left = new PackageStructure { Items = new List<PackageItem> { Folder("Base", Leaf(1), Leaf(2)) } };
			var right = new PackageStructure { Items = new List<PackageItem> { Folder("Base", Leaf(3)), Folder("Extra", Leaf(1)), Folder("Empty") } };

			// Both Base folders are joined into one holding packages 1, 2 and 3. Extra loses its
			// only package and is not kept, while Empty, which never had items, is kept.
			var merged = PackageStructure.Merge(left, right);

			Assert.Equal(new[] { 1, 2, 3 }, merged.AllStructurePackages.Select(p => p.PackageId));
			var basis = Assert.IsType<PackageFolder>(merged.Items[0]);
			Assert.Equal(3, basis.Items.Count);
			Assert.Contains(merged.AllFolders, f => (string)f.Name == "Empty");
			Assert.DoesNotContain(merged.AllFolders, f => (string)f.Name == "Extra");
		}

		[Fact]
		public void AllFolders_ListsSubfoldersBeforeTheirParent()
		{
			// A holds B (with 5) and then 4, and 6 sits at the top level.
			var structure = new PackageStructure { Items = new List<PackageItem> { Folder("A", Folder("B", Leaf(5)), Leaf(4)), Leaf(6) } };

			// Folders come out after their contents, so B comes before A. Packages come out
			// depth-first in item order, giving 5, 4, 6.
			Assert.Equal(new[] { "B", "A" }, structure.AllFolders.Select(f => (string)f.Name));
			Assert.Equal(new[] { 5, 4, 6 }, structure.AllStructurePackages.Select(p => p.PackageId));
		}

		[Fact]
		public void Structure_SurvivesXmlRoundTrip()
		{
			var structure = new PackageStructure { Items = new List<PackageItem> { Folder("A", Leaf(7)) } };

			var back = PackageStructure.FromXmlString(structure.ToXmlString());

			Assert.Equal(7, Assert.Single(back.AllStructurePackages).PackageId);
			Assert.Equal("A", (string)Assert.Single(back.AllFolders).Name);
		}

		[Fact]
		public void DeltaDefViewDraft_AnyIsTrueOnlyWithEntries()
		{
			// Null SearchFields and an empty list both count as no entries.
			var draft = new DeltaDefViewDraft();
			Assert.False(draft.Any());
			draft.SearchFields = new SerializableSortedList<int, string>();
			Assert.False(draft.Any());
			draft.SearchFields.Add(3, "x");
			Assert.True(draft.Any());
		}
	}
}
