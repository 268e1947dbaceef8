using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Model.Media;
using CyroTix.Mobile.UI.Controls.Document;
using CyroTix.Mobile.UI.Pages;
using CyroTix.Mobile.UI.Pages.Card;
using Unity;
using Xamarin.Forms;
using Xunit;

namespace CyroTix.Tests.App
{
    /// <summary>
    /// A card's transactions and steps, and its documents, walked from the home page through the app's pages against the
    /// demo server, behind the licence check.
    /// </summary>
    [Collection(CyroTix.Tests.Part008.UnityCollection.Name)]
    public sealed class TransAndDocumentsTests
    {
        /// <summary>Job 7: the device's maintenance records, the steps performed in one, and a step's card.</summary>
        [Fact]
        public void DeviceCard_ListsItsMaintenanceRecords_AndTheStepsOfOne_AStepOpens()
        {
            using (var app = new DemoApp())
            {
                OpenCard(app, "G-001");
                PressFooter(app, "Wartungen");
                app.WaitFor(l => l == "=== CardTransPage");
                app.Do("set SearchEntry W-");
                var records = app.WaitFor(l => l.EndsWith("label: W-001"));
                Assert.Contains(records, l => l.EndsWith("label: W-002"));

                app.Do("tap " + Row(records, "W-001"));
                app.WaitFor(l => l.EndsWith("entry entry: \"W-001\""));
                PressFooter(app, "Schritte");
                app.WaitFor(l => l == "=== CardUTransPage");
                app.Do("set SearchEntry S-");
                var steps = app.WaitFor(l => l.EndsWith("label: S-02"));
                Assert.Contains(steps, l => l.EndsWith("label: S-01"));

                app.Do("tap " + Row(steps, "S-02"));
                var step = app.WaitFor(l => l.EndsWith("entry entry: \"S-02\""));
                Assert.IsType<CardUTransPage>(app.Page);
                Assert.Contains(step, l => l.EndsWith("entry entry: \"Dichtung prüfen\""));
            }
        }

        /// <summary>Job 8: the card's documents; a file the user picks is added and read back.</summary>
        [Fact]
        public void CardDocuments_AreListed_APickedFileIsAddedAndReadBack()
        {
            using (var app = new DemoApp())
            {
                var content = Encoding.UTF8.GetBytes("Prüfbericht Antriebsmotor Band 3");
                var phone = new PickedFile { Picked = new FileInformation { FileName = "pruefbericht.txt", FilePath = "/sdcard/Download", FileExtension = "txt", FileSize = content.Length, Content = content } };
                Bootstrapper.Container.RegisterInstance<IDocumentViewer>(phone);
                Bootstrapper.Container.RegisterInstance<ICameraProvider>(phone);
                OpenCard(app, "G-002");
                app.Do("tap Documents-icon.png");
                app.WaitFor(l => l.EndsWith("tap DocumentImage"));
                Assert.Equal(new[] { "datenblatt.txt" }, Documents(app).Select(d => d.DocumentName));

                app.Do("tap add.png");
                app.WaitFor(l => Documents(app).Count == 2);
                var added = Documents(app).Single(d => d.DocumentName == "pruefbericht.txt");
                Touch(added.FindByName<View>("DocumentImage"));
                for (var i = 0; i < 100 && phone.Viewed == null; i++)
                    app.Do("print");

                Assert.Equal("pruefbericht.txt", phone.Viewed);
                Assert.Equal(content, phone.Saved);
            }
        }

        /// <summary>Home, the devices' tile, the search for "G-", the row of <paramref name="number"/>: its card.</summary>
        private static void OpenCard(DemoApp app, string number)
        {
            app.SignIn();
            app.Do("tap 2");
            app.Do("set SearchEntry G-");
            app.Do("tap " + Row(app.WaitFor(l => l.EndsWith("label: " + number)), number));
            app.WaitFor(l => l.EndsWith("entry entry: \"" + number + "\""));
        }

        /// <summary>The number of the screen line of the row that shows the label <paramref name="text"/>: its cell or tap.</summary>
        private static string Row(string[] lines, string text) =>
            lines[Array.FindLastIndex(lines, Array.FindIndex(lines, l => l.EndsWith("label: " + text)), l => l.EndsWith(" cell:") || l.EndsWith(" tap"))]
                .Trim().Split(' ')[0];

        /// <summary>
        /// A footer button of the page's rules, as a finger presses it: the footer's "more" (its last button), then the
        /// button labelled <paramref name="label"/>. The screen's tap sends a tap from the outermost of a footer button's
        /// nested layouts, while the footer's "more" needs it from the layout a finger hits.
        /// </summary>
        private static void PressFooter(DemoApp app, string label)
        {
            Touch(Descendants(((NavPage)app.Page).FooterView).OfType<Image>().Last());
            app.Do("print");
            Touch(Descendants(app.Page).OfType<Label>().Single(l => l.Text == label));
            app.Do("print");
        }

        /// <summary>A finger on <paramref name="element"/>: the nearest view with a tap recognizer takes the tap.</summary>
        private static void Touch(Element element)
        {
            for (var e = element; e != null; e = e.Parent)
                if (e is View view && view.GestureRecognizers.OfType<TapGestureRecognizer>().ToList() is var taps && taps.Count > 0)
                {
                    taps.ForEach(t => t.SendTapped(view));
                    return;
                }
        }

        private static List<DocumentView> Documents(DemoApp app) => Descendants(app.Page).OfType<DocumentView>().ToList();

        private static IEnumerable<Element> Descendants(Element element) =>
            new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Descendants));

        /// <summary>
        /// The phone's file picker, where the user picks <see cref="Picked"/>, and its download folder, which keeps what
        /// the app saves there and opens; no camera. MobileHost has no stand-ins for these device services.
        /// </summary>
        private sealed class PickedFile : IDocumentViewer, ICameraProvider
        {
            public FileInformation Picked { get; set; }
            public byte[] Saved { get; private set; }
            public string Viewed { get; private set; }

            public Task<FileInformation> TakeFileFromFiles(Action<FileInformation> fileSelectedEventHandeler)
            {
                fileSelectedEventHandeler(Picked);
                return Task.FromResult(Picked);
            }

            public Task<string> GetDownloadDirectoryPath(bool viaPicker = false) => Task.FromResult("/sdcard/Download");

            public Task<bool> SaveFileAsync(byte[] content, string path, string documentName, bool isLocal = false)
            {
                Saved = content;
                return Task.FromResult(true);
            }

            public void ViewDocumentFromLocal(string docName) => Viewed = docName;

            public Task<FileInformation> TakePictureAsync() => Task.FromResult<FileInformation>(null);
            public Task<FileInformation> TakeVideoAsync() => Task.FromResult<FileInformation>(null);
            public Task<FileInformation> TakeFileFromGallery() => throw new NotSupportedException();
            public Task<FileInformation> DownloadDocumentFile(byte[] content, string name, bool overwrite = false, bool withoutContent = false, bool viaPicker = false) => throw new NotSupportedException();
            public void ShowDocumentFile() => throw new NotSupportedException();
            public Task<byte[]> GetFileContent(string path) => throw new NotSupportedException();
            public void DeleteFile(string path) => throw new NotSupportedException();
            public bool IsPathExists(string path) => throw new NotSupportedException();
            public Task<string> GetPickedFolderPath() => throw new NotSupportedException();
            public bool IsFileExists(string path, string documentName) => throw new NotSupportedException();
        }
    }
}
