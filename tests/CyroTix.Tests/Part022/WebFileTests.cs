using System.IO;
using System.Linq;
using CyroTix.Server.VfmApi.Lib.Client;
using CyroTix.Server.VfmApi.Lib.Web;
using CyroTix.Toolkit.Enums;
using Xunit;

namespace CyroTix.Tests.Part022
{
	public class WebFileTests
	{
		private static string AspPath(params string[] rest)
		{
			// All files sit under <temp>/w/asp, and the segments after asp form the relative
			// ServerFileName.
			return Path.Combine(new[] { Path.GetTempPath(), "w", "asp" }.Concat(rest).ToArray());
		}

		[Fact]
		public void UserFileCarriesMarkerInPathButNotInFileName()
		{
			// A user file gets the user_ marker only in its path on disk. FileName and the server
			// paths keep .css, and ServerFilePath contains package id 7.
			var file = new WebFile(7, AspPath("pages", "index.css"), FileExtensions.css, true);

			Assert.EndsWith("index.user_css", file.FilePath);
			Assert.Equal("index.css", file.FileName);
			Assert.Equal("pages/index.css", file.ServerFileName);
			Assert.Equal("/Wave/WebPages/7/pages/index.css", file.ServerFilePath);
			Assert.Equal("web_css_user", file.ImageName);
		}

		[Fact]
		public void RenameKeepsDirectoryAndRaisesNameChanged()
		{
			var file = new WebFile(1, AspPath("a.js"), FileExtensions.js);
			string changed = null;
			file.NameChanged += (s, e) => changed = e.PropertyName;

			// The new name carries no extension. The file keeps its own extension and its
			// directory.
			file.Name = "b";

			Assert.Equal(AspPath("b.js"), file.FilePath);
			Assert.Equal("Name", changed);
			Assert.Equal("web_js_system", file.ImageName);
		}

		[Fact]
		public void ImagesUseTheImageIcon()
		{
			var file = new WebFile(1, AspPath("logo.png"), FileExtensions.Png);
			Assert.True(file.IsImage);
			Assert.Equal("document_image", file.ImageName);
			Assert.False(new WebFile(1, AspPath("x.css"), FileExtensions.css).IsImage);
		}

		[Fact]
		public void EachTextTypeGivesItsTemplate_AnImageNone()
		{
			Assert.StartsWith("body {", new WebFile(1, AspPath("site.css"), FileExtensions.css).Template);
			Assert.StartsWith("<!DOCTYPE html>", new WebFile(1, AspPath("index.erb"), FileExtensions.erb).Template);
			Assert.StartsWith("\"use strict\";", new WebFile(1, AspPath("app.js"), FileExtensions.js).Template);
			// An image has no template, only an empty string.
			Assert.Equal("", new WebFile(1, AspPath("logo.png"), FileExtensions.Png).Template);
		}

		[Fact]
		public void CloneAsUserFileMarksTheCopy()
		{
			var system = new WebFile(3, AspPath("site.css"), FileExtensions.css);
			var user = (WebFile)system.CloneAsUserFile();

			Assert.True(user.IsUserFile);
			Assert.False(system.IsUserFile);
			Assert.Equal(system.FileName, user.FileName);
			// A user copy compares unequal to its system original, while a plain Clone compares
			// equal.
			Assert.NotEqual(0, system.CompareTo(user));
			Assert.Equal(0, system.CompareTo(system.Clone()));
		}

		[Fact]
		public void ClientContextsAreEqualByIdOnly()
		{
			// Equality uses only the numeric id and ignores the name, and a string never equals a
			// context.
			Assert.Equal(new ClientContext(4, "A"), new ClientContext(4, "B"));
			Assert.NotEqual(new ClientContext(4, "A"), new ClientContext(5, "A"));
			Assert.False(new ClientContext(4, "A").Equals("4"));
		}
	}
}
