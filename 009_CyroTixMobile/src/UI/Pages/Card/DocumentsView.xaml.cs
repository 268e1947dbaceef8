/*
 * Shows the documents attached to one record and lets the user add, open, download, detach,
 * revert, check out, check in, publish and re-version them. Loading runs through
 * ContainerPage.LoadInBackground, which takes a work action, a message and a finish action; the
 * work assigns DocumentsSource, whose setter fetches each document's revision history and a
 * preview image, and the finish calls RenderDocuments to rebuild the rows. Adding a file goes from
 * a capture button into DocumentInformation, then a hash lookup, then either the
 * ExistedDocumentsView overlay or the category step, and ends in HandleNewDocument. Checkout,
 * checkin, publish, version change and category selection share one DocumentActionsPage: each
 * caller sets View.Action before showing the page, and DocumentActionsViewOnCheckClicked branches
 * on that value. DocumentInformation carries the file being added across these steps, so later
 * handlers read it.
 */
using CyroTix.Dms.Lib.Api;
using CyroTix.Dms.Lib.Documents;
using CyroTix.Framework.Logging;
using CyroTix.Mobile.Dependency;
using CyroTix.Mobile.Helper;
using CyroTix.Mobile.Helper.Managers;
using CyroTix.Mobile.Helper.Permission;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.Media;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model;
using CyroTix.Mobile.Model.Media;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.Scripting;
using CyroTix.Mobile.UI.Controls.Alert;
using CyroTix.Mobile.UI.Controls.Document;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Pages.DMS;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables;
using CyroTix.Server.DbLayer.Api.Lib.AppCommunication.Serializables.FromServerOnly;
using CyroTix.Server.Network.Lib.Callable;
using CyroTix.Server.Network.Lib.Dispatcher;
using CyroTix.Toolkit.Exceptions;
using CyroTix.Toolkit.Session;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Unity;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyroTix.Mobile.UI.Pages.Card
{
    public partial class DocumentsView : ContentView, IContentView
    {
        /// <summary>
        /// Nullable change range passed to revision building, document download and
        /// attached-document lookup, so every server read in this view is scoped to it.
        /// </summary>
        private readonly Guid? _changeRangeGuid;
        /// <summary>
        /// Record the documents belong to; its DefDbTableNo drives the Insert and View rights
        /// checks, and the key itself is passed when attaching, detaching and listing documents.
        /// </summary>
        private readonly StateTableKey _stateTableKey;
        /// <summary>
        /// Host inside the scroll view; RenderDocuments replaces its Content with a fresh stack
        /// each time, so nothing else should add children to it.
        /// </summary>
        private readonly ContentView _content;
        private readonly ScrollView _scrollView;

        /// <summary>
        /// View models built by the DocumentsSource setter; the "Delete" message handler also
        /// removes entries from it directly before re-rendering.
        /// </summary>
        private List<DocumentViewModel> _documentsSource;
        private readonly ICameraProvider _cameraProvider;
        private readonly IDocumentViewer _documentViewerProvider;

        /// <summary>
        /// Page that runs background loads, shows alerts and hosts navigation; the constructor sets
        /// it before CreateDocumentActionsView, which passes it on.
        /// </summary>
        private NavPage _containerPage;

        public NavPage ContainerPage
        {
            get => _containerPage;
            set => _containerPage = value;
        }

        /// <summary>
        /// Built anew on every read. With the Insert right on the record's table it returns four
        /// buttons (file, photo, video, gallery) wired to the tap handlers below; without it the
        /// list is empty, so no add buttons are offered.
        /// </summary>
        public List<CustomButtonModel> StaticButtons => RightsSettings.GetRightSettings().CheckTableRight(TableRights.Insert, _stateTableKey.DefDbTableNo)
            ? new List<CustomButtonModel>
            {
                new CustomButtonModel(
                    "28#Datei".T(),
                    "CyroTix.Mobile.Resources.Navigation.add.png",
                    FileTapped),
                new CustomButtonModel(
                    "8996#Foto".T(),
                    "CyroTix.Mobile.Resources.Camera.png",
                    PhotoTapped),
                new CustomButtonModel(
                    "9309#Video".T(),
                    "CyroTix.Mobile.Resources.Video.png",
                    VideoTapped),
                new CustomButtonModel(
                    "8997#Galerie".T(),
                    "CyroTix.Mobile.Resources.Gallery.png",
                    GalleryTapped)
            }
            : new List<CustomButtonModel>();

        /// <summary>
        /// Overlay listing documents whose content hash matches the file being added; created once
        /// in CreateExistingDocumentView and shown by SelectFromExistedDocumentList.
        /// </summary>
        public ExistedDocumentsView ExistedDocumentsView { get; set; }

        /// <summary>
        /// Single dialog page reused for checkout, checkin, publish, version change and category
        /// selection; its View.Action decides what the check button does.
        /// </summary>
        public DocumentActionsPage DocumentActionsPage { get; set; }

        /// <summary>
        /// Reading returns the List&lt;DocumentViewModel&gt;; writing expects a
        /// List&lt;Document&gt; (or null) and converts it, so assigning any other type fails the
        /// cast.
        /// </summary>
        public IEnumerable DocumentsSource
        {
            get => _documentsSource;
            private set
            {
                // The list is replaced before the null check, so assigning null leaves an empty
                // list rather than the previous documents.
                _documentsSource = new List<DocumentViewModel>();
                var documents = (List<Document>) value;
                if (documents == null)
                {
                    return;
                }

                // Each document costs several synchronous server calls (history, and for images
                // and PDFs a download), which is why UpdateDocumentList assigns this inside a
                // background work action.
                foreach (var document in documents)
                {
                    // Turns each revision into a history row; Time is zero-padded, so a StartTime
                    // of 9 h 5 min becomes "09:05".
                    var historyList = CallableFactory.Call<IDmsVersionControlApi>().BuildRevisions(document.ReaderDocument.Key, null, _changeRangeGuid).Select(item => new DocumentHistoryViewModel
                    {
                        Version = item.Revision,
                        Action = item.AllDesc,
                        User = item.User,
                        Date = item.StartAt,
                        Time = $"{item.StartTime.Hours:D2}:{item.StartTime.Minutes:D2}",
                        Comments = item.Description,
                    }).ToList();

                    var viewModel = new DocumentViewModel
                    {
                        DocumentGuId = document.DocumentGuid,
                        DocumentId = document.DocumentId,
                        FileName = document.FileName,
                        OriginalFileName = document.OriginalFileName,
                        FilePath = document.FilePath,
                        ReaderDocument = document.ReaderDocument,
                        DocumentHistory = historyList,
                    };

                    // Lower-casing makes the extension checks case-insensitive, e.g. "Scan.JPG"
                    // matches ".jpg". A document with no OriginalFileName skips the whole block
                    // and is not added to the list at all.
                    var fileExt = document.OriginalFileName?.ToLower();
                    if (fileExt != null)
                    {
                        // For bitmap images the full file is downloaded and shown as its own
                        // preview.
                        if (fileExt.EndsWith(".jpg") ||
                            fileExt.EndsWith(".jpeg") ||
                            fileExt.EndsWith(".png") ||
                            fileExt.EndsWith(".bmp"))
                        {
                            // A null result means nothing to download, and the branch falls back
                            // to the generic thumbnail.
                            var downloadDocument = CallableFactory.Call<IDmsVersionControlApi>().View(null, _changeRangeGuid, document.DocumentGuid, null);

                            if (downloadDocument != null)
                            {
                                using (var ms = new MemoryStream())
                                {
                                    // Chunks are fetched one by one through GetRequestedFileChunk
                                    // and written into the memory stream.
                                    DocumentHelper.DownloadDocumentChunks(downloadDocument, ms, chunkDownloadInfo =>
                                        CallableFactory.Call<IDmsVersionControlApi>().GetRequestedFileChunk(chunkDownloadInfo));
                                    // The factory builds a new stream over the downloaded bytes
                                    // each time it runs, so the image can be loaded again without
                                    // sharing one consumed stream.
                                    viewModel.DocumentImageSource = ImageSource.FromStream(() => new MemoryStream(ms.ToArray()));
                                }
                            }
                            else
                            {
                                viewModel.DocumentImageSource = DmsUtils.GetDocumentThumbnailSource(document.OriginalFileName);
                            }
                        }
                        else if (fileExt.EndsWith(".pdf"))
                        {
                            // PDFs are requested with a "png" argument and no change range, and
                            // the returned bytes are used as the preview image.
                            var downloadDocument = CallableFactory.Call<IDmsVersionControlApi>().View(null, null, document.DocumentGuid, null, null, "png");

                            if (downloadDocument != null)
                            {
                                var bytes = DocumentHelper.DownloadDocumentChunks(downloadDocument, chunkDownloadInfo =>
                                    CallableFactory.Call<IDmsVersionControlApi>().GetRequestedFileChunk(chunkDownloadInfo));

                                // The downloaded bytes are captured once; each run of the factory
                                // wraps them in a fresh stream.
                                viewModel.DocumentImageSource = ImageSource.FromStream(() => new MemoryStream(bytes));
                            }
                            else
                            {
                                viewModel.DocumentImageSource = DmsUtils.GetDocumentThumbnailSource(document.OriginalFileName);
                            }
                        }
                        else
                        {
                            // Any other extension gets a thumbnail chosen from the file name
                            // without contacting the server.
                            viewModel.DocumentImageSource = DmsUtils.GetDocumentThumbnailSource(document.OriginalFileName);
                        }

                        // Only reached when OriginalFileName is non-null, so the rendered list can
                        // be shorter than the server's document list.
                        _documentsSource.Add(viewModel);
                    }
                }
            }
        }

        public AlertView BottomNotification { get; set; }

        public View AlertView { get; set; }

        public FileInformation DocumentInformation { get; set; }

        /// <summary>
        /// Builds the layout, starts the first load and subscribes to deletions. ContainerPage must
        /// be non-null, since its header height sizes the header here and later code calls it
        /// without a null check.
        /// </summary>
        public DocumentsView(Guid? changeRangeGuid, StateTableKey stateTableKey, NavPage containerPage)
        {
            // Providers are resolved from the container before anything else, because the tap and
            // action handlers use them.
            _cameraProvider = Bootstrapper.Container.Resolve<ICameraProvider>();
            _documentViewerProvider = Bootstrapper.Container.Resolve<IDocumentViewer>();
            _changeRangeGuid = changeRangeGuid;
            _stateTableKey = stateTableKey;
            InitializeComponent();
            ContainerPage = containerPage;
            // Rule hook run once the fields and ContainerPage are set but before any layout
            // exists; DmsOpened at the end runs after everything is wired.
            MobileRules.DmsOpening(this);
            // RelativeLayout positions every child by constraints relative to the parent, which
            // lets the notifications start just off the bottom edge.
            var mainLayout = new RelativeLayout
            {
                BackgroundColor = Color.FromHex("#e3edf0"),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };
            Content = mainLayout;

            _content = new ContentView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand
            };


            // Header height follows the container page's header, so the scroll view below is
            // offset by the same amount.
            var header = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.FromHex("#e3edf0"),
                Orientation = StackOrientation.Horizontal,
                HeightRequest = containerPage.Header.Height,
                Children =
                {
                    new Image
                    {
                        HeightRequest = 30,
                        WidthRequest = 30,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        Margin = new Thickness(10, 0, 0, 0),
                        Source = UiConst.LoadMobileResourceImage("CyroTix.Mobile.Resources.Documents-icon-blue.png")
                    },
                    new Label()
                    {
                        Text = "803#Dokumente".T(),
                        Margin = new Thickness(20, 0, 0, 0),
                        FontSize = 18,
                        VerticalOptions = LayoutOptions.CenterAndExpand,
                        TextColor = Color.Gray
                    }
                }
            };
            // Header pinned to the top-left, full width, fixed height.
            mainLayout.Children.Add(header, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(header.HeightRequest));

            _scrollView = new ScrollView()
            {
                BackgroundColor = Color.FromHex("#3a9cce"),
                Orientation = ScrollOrientation.Vertical,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalOptions = LayoutOptions.FillAndExpand,
                Content = _content
            };
            // Scroll view fills the rest: top at the header height, height equal to parent height
            // minus that header height.
            mainLayout.Children.Add(_scrollView, Constraint.Constant(0), Constraint.Constant(header.HeightRequest), Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height - header.HeightRequest));

            var footerBgContainer = new BoxView
            {
                BackgroundColor = UiConst.ContentContainerColor
            };
            // Two-unit strip placed at y = parent height, i.e. just below the visible area.
            mainLayout.Children.Add(footerBgContainer, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(2));

            // The notification must exist before it is added, because its HeightRequest sizes the
            // constraint.
            CreateBottomNotification();
            // Starts at the bottom edge, out of view; ShowBottomNotification slides it up by its
            // own height.
            mainLayout.Children.Add(BottomNotification, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(BottomNotification.HeightRequest));

            CreateAlertNotification();
            // Placed one full alert height below the bottom edge so it stays hidden until
            // ShowAlert moves it.
            mainLayout.Children.Add(AlertView, Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Height + AlertView.HeightRequest),
                Constraint.RelativeToParent(parent => parent.Width), Constraint.Constant(AlertView.HeightRequest));

            CreateExistingDocumentView();
            // Added last and sized to the whole layout, so when shown it sits over the header and
            // list.
            mainLayout.Children.Add(ExistedDocumentsView, Constraint.Constant(0), Constraint.Constant(0), Constraint.RelativeToParent(parent => parent.Width),
                Constraint.RelativeToParent(parent => parent.Height));

            // Created after ContainerPage is set, since the page is built with it.
            CreateDocumentActionsView();

            // Initial load; isLoad picks the "loading" message instead of the history-update one.
            UpdateDocumentList(false, true);

            // Reacts to card deletions sent through MessagingCenter: the view model whose guid
            // matches the deleted key is dropped; if none matches, Remove gets null and the list
            // is unchanged.
            MessagingCenter.Subscribe<CardModelAdapter>(this, "Delete", deletedModelAdapter =>
            {
                var guid = deletedModelAdapter.Key.UniqueId;
                try
                {
                    _documentsSource.Remove(_documentsSource.FirstOrDefault(x => x.DocumentGuId == guid));
                    // Saving happens only when the adapter's change range holds pending deletions.
                    if (deletedModelAdapter.ChangeRange.Deletions.Any())
                    {
                        deletedModelAdapter.Save();
                    }

                    ContainerPage.ShowAlert("3423#Datensatz wurde gelöscht".T());
                }
                catch (Exception e)
                {
                    // The failure text combines the card name (empty if missing) with the
                    // exception's display message, falling back to its raw message.
                    var warningMessage = string.Format(
                        UiResource.DisplayMessage.CommonDeleteFailed,
                        deletedModelAdapter?.CardName ?? "",
                        "\n" + (e.GetDisplayMessage() ?? e.Message));

                    ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, warningMessage, null,
                        UiResource.DisplayMessage.AlertCancelText, null);
                }

                // Re-rendering runs after both success and failure, so the list reflects whatever
                // was removed locally.
                RenderDocuments();
            });
            MobileRules.DmsOpened(this);
        }

        #region events
        /// <summary>
        /// Photos permission on iOS, storage elsewhere; a refusal ends the tap silently. The picked
        /// file goes into DocumentInformation first, because the later upload steps read that
        /// field.
        /// </summary>
        private async void GalleryTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);
                if (!await PermissionManager.CheckPermission(Device.RuntimePlatform == Device.iOS ? PermissionType.iOSPhotos : PermissionType.Storage))
                {
                    return;
                }
                DocumentInformation = await _documentViewerProvider.TakeFileFromGallery();

                UploadDocument(DocumentInformation);
            }
            catch (Exception ex)
            {
                // Any failure in the animation, permission check, picker or upload start ends here
                // with a log entry and a warning alert.
                LogWrapper.LogException(ex, "unable to take a file from gallery, " + "Method: galleryTap.Tapped");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsTakeGalleryFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// Camera, microphone and storage permissions are checked in that order, and the first
        /// refusal stops the tap with no message.
        /// </summary>
        private async void VideoTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);
                if (!await PermissionManager.CheckPermission(PermissionType.Camera))
                {
                    return;
                }

                if (!await PermissionManager.CheckPermission(PermissionType.Microphone))
                {
                    return;
                }

                if (!await PermissionManager.CheckPermission(PermissionType.Storage))
                {
                    return;
                }
                var file = await _cameraProvider.TakeVideoAsync();
                if (file != null)
                {
                    DocumentInformation = file;
                    // Marks the recorded file as temporary, so HandleNewDocument deletes it once
                    // it is attached.
                    DocumentInformation.DeleteDocumentAfterUpload = true;
                    // A file with null Content is dropped without any message; only a null file
                    // triggers the warning below.
                    if (DocumentInformation.Content != null)
                    {
                        UploadDocument(DocumentInformation);
                    }
                }
                else
                {
                    // ContainerPage may be null here, so the alert task is awaited only when one
                    // was created.
                    var alertTask = ContainerPage?.DisplayAlert("4802#Warnung".T(), "9455#Videoinhalt ist leer. Versuchen Sie es erneut.".T(), "OK");
                    if (alertTask != null)
                    {
                        await alertTask;
                    }
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to take a video, " + "Method: videoTap.Tapped");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsTakeVideoFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// Same flow as the video tap, but without the microphone check and with the iOS photos
        /// permission in place of storage on iOS.
        /// </summary>
        private async void PhotoTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);

                if (!await PermissionManager.CheckPermission(PermissionType.Camera))
                {
                    return;
                }

                if (!await PermissionManager.CheckPermission(Device.RuntimePlatform == Device.iOS ? PermissionType.iOSPhotos : PermissionType.Storage))
                {
                    return;
                }

                var fileInformation = await _cameraProvider.TakePictureAsync();

                if (fileInformation != null)
                {
                    DocumentInformation = fileInformation;
                    DocumentInformation.DeleteDocumentAfterUpload = true;
                    if (DocumentInformation.Content != null)
                    {
                        UploadDocument(DocumentInformation);
                    }
                }
                else
                {
                    var alertTask = ContainerPage?.DisplayAlert("4802#Warnung".T(), "9454#Fotoinhalt ist leer! Versuchen Sie es erneut.".T(), "OK");
                    if (alertTask != null)
                    {
                        await alertTask;
                    }
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to take a photo, " + "Method: cameraTap.Tapped");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsTakePictureFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// The picker delivers the chosen file through FileSelectedEventHandeler, which starts the
        /// upload; the returned value is only stored in DocumentInformation.
        /// </summary>
        private async void FileTapped(object s, EventArgs e)
        {
            try
            {
                await AnimationHelper.AnimatePress(s);

                if (!await PermissionManager.CheckPermission(PermissionType.Storage))
                {
                    return;
                }

                DocumentInformation = await _documentViewerProvider.TakeFileFromFiles(FileSelectedEventHandeler);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to upload a file, " + "Method: fileTap.Tapped");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsUploadFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// Callback from the file picker; files without content are ignored.
        /// </summary>
        private void FileSelectedEventHandeler(FileInformation file)
        {
            if (file.Content != null)
            {
                UploadDocument(file);
            }
        }
        #endregion


        /// <summary>
        /// Hashes the content in the background and looks for documents with the same hash. Matches
        /// are offered in the overlay so an existing document can be attached instead; no match
        /// goes straight to new-document creation. A null argument does nothing.
        /// </summary>
        private void UploadDocument(FileInformation documentInformation)
        {
            var documentExistedList = new ExistedDocumentsViewModel();
            var documentList = new List<ExistedDocumentsListCell>();

            if (documentInformation != null!)
            {
                var content = documentInformation.Content;
                List<Document> documents = null;

                Action doAction = () =>
                {
                    // Runs as the background work; doFinish reads the documents it assigns, so it
                    // relies on LoadInBackground running the finish action after this one.
                    documents = DmsManager.GetExistedDocumentsByHash(Utils.GetFileHash(content));
                };

                Action doFinish = () =>
                {
                    if (documents.Count > 0)
                    {
                        foreach (var doc in documents)
                        {
                            // Each match becomes a cell keyed by its guid; the cell's FilePath is
                            // taken from the original file path.
                            documentList.Add(new ExistedDocumentsListCell
                            {
                                DocumentGuId = doc.DocumentGuid,
                                DocumentId = doc.DocumentId,
                                FileName = doc.FileName,
                                FilePath = doc.OriginalFilePath
                            });
                        }

                        documentExistedList.ExistedDocumentsList = documentList;

                        SelectFromExistedDocumentList(documentExistedList);
                    }
                    else
                    {
                        UploadNewDocumentWithCategory(documentInformation);
                    }
                };

                // Both paths continue from the finish action, so the overlay or category dialog
                // appears only after the lookup ends.
                ContainerPage.LoadInBackground(doAction, "9205#Dokument wird\u00A0hinzugefügt".T(), doFinish);
            }
        }

        /// <summary>
        /// When categories are enabled, the category dialog is shown first and its confirm button
        /// later calls HandleNewDocument; otherwise the document is created right away.
        /// </summary>
        private void UploadNewDocumentWithCategory(FileInformation documentInformation)
        {
            if (DmsManager.ShowCategory())
            {
                SelectCategoryAsync(documentInformation);
            }
            else
            {
                HandleNewDocument(documentInformation);
            }
        }

        /// <summary>
        /// Creates the document record, uploads the content and attaches it to the record in one
        /// background step, then refreshes. AttachExistedDocument uploads
        /// DocumentInformation.Content, not this parameter's, so callers keep both pointing at the
        /// same file.
        /// </summary>
        private void HandleNewDocument(FileInformation documentInformation)
        {
            StateTableTransReader result = null;

            ContainerPage.LoadInBackground(() =>
            {
                var reader = AddExistedDocument(documentInformation);
                result = AttachExistedDocument(reader);
            }, "9205#Dokument wird\u00A0hinzugefügt".T(), () =>
            {
                if (result != null)
                {
                    // Refresh happens only when the attach returned a result; a null result leaves
                    // the list and the local file untouched.
                    UpdateDocumentList(false, false);

                    if (documentInformation.DeleteDocumentAfterUpload)
                    {
                        // Temporary camera files are removed after a successful attach; the path
                        // is joined with "/" between folder and name.
                        File.Delete(documentInformation.FilePath + "/" + documentInformation.FileName);
                    }
                }
            });
        }

        /// <summary>
        /// Binds the matches and shows the overlay; the choice continues in
        /// ExistedDocumentsViewOnSelectClicked or ExistedDocumentsViewOnNewDocumentClicked.
        /// </summary>
        private void SelectFromExistedDocumentList(ExistedDocumentsViewModel documentsList)
        {
            ExistedDocumentsView.BindingContext = documentsList;

            ExistedDocumentsView.Show();
        }

        /// <summary>
        /// Without the View right the method returns at once and the rendered list stays as it is.
        /// Otherwise DocumentsSource is reassigned in the background work (running all per-document
        /// downloads) and RenderDocuments runs in the finish action.
        /// </summary>
        private void UpdateDocumentList(bool showBottomNotificationAfterUpdate = false, bool isLoad = false)
        {
            try
            {
                if (!RightsSettings.GetRightSettings().CheckTableRight(TableRights.View, _stateTableKey.DefDbTableNo))
                {
                    return;
                }

                var loadMessage = isLoad ? "9310#Dokumente werden geladen...".T() : "9209#Dokumentgeschichte wird aktualisiert".T();

                ContainerPage.LoadInBackground(() => { DocumentsSource = DmsManager.GetAttachedDocuments(_changeRangeGuid, _stateTableKey); }, loadMessage, () =>
                {
                    RenderDocuments();
                    // Checkout passes true so the "downloaded" bar appears after the refreshed
                    // list is drawn.
                    if (showBottomNotificationAfterUpdate)
                    {
                        ShowBottomNotification();
                    }
                });
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: UpdateDocumentList");
            }
        }

        /// <summary>
        /// Rebuilds every row from DocumentsSource and swaps it into _content; failures are logged
        /// and the previous content stays.
        /// </summary>
        private void RenderDocuments()
        {
            try
            {
                var list = new CustomStackLayout
                {
                    BackgroundColor = Color.FromHex("#3A9CCE"),
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    VerticalOptions = LayoutOptions.FillAndExpand,
                    Orientation = StackOrientation.Vertical
                };

                foreach (DocumentViewModel elem in DocumentsSource)
                {
                    // Each row gets its own handlers; the sender is cast back to DocumentView so
                    // each handler knows which document it acts on.
                    list.Children.Add(new DocumentView(elem, _stateTableKey)
                    {
                        DeAttachClicked = (sender, args) => { DeAttachDocument((DocumentView) sender); },
                        ViewClicked = (sender, args) => { ViewDocument((DocumentView) sender); },
                        DownloadClicked = (sender, args) => { DownloadDocument((DocumentView) sender); },
                        CheckoutClicked = (sender, args) => { CheckoutDocument((DocumentView) sender); },
                        RevertClicked = (sender, args) => { RevertDocument((DocumentView) sender); },
                        ChangeVersionClicked = (sender, args) => { ChangeDocumentVersionAsync((DocumentView) sender); },
                        ContextMenuItemClicked = (sender, args) => { ContextMenuItemClicked((DocumentView) sender, args); },
                        ContainerPage = ContainerPage
                    });
                }

                _content.Content = list;
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: RenderDocuments");
            }
        }

        /// <summary>
        /// Matches the tapped item's title against the resource strings; open and reset use the
        /// version of the history row last selected in that document view, and any other title is
        /// ignored.
        /// </summary>
        private void ContextMenuItemClicked(DocumentView sender, ItemTappedEventArgs args)
        {
            if (sender == null)
            {
                return;
            }

            if (args.Item is not ContextMenuItem item)
            {
                return;
            }

            if (item.Title == UiResource.OpenItem)
            {
                ViewDocument(sender, sender.PrevSelectedRow.Version);
            }
            else if (item.Title == UiResource.ResetItem)
            {
                RevertDocument(sender, sender.PrevSelectedRow.Version);
            }
            else if (item.Title == UiResource.PublishItem)
            {
                PublishDocument(sender);
            }
        }

        /// <summary>
        /// Asks for confirmation first; the detach only runs when the user picks yes.
        /// </summary>
        private void DeAttachDocument(DocumentView sender)
        {
            if (sender == null)
            {
                return;
            }

            Action deleteAction = () =>
            {
                try
                {
                    IList<SysError> errors = null;

                    Action doAction = () => { errors = DmsManager.DeAttachDocument(sender.DocumentKey, _stateTableKey); };

                    Action doFinish = () =>
                    {
                        // A null error list means no result and nothing happens; an empty list
                        // means success and triggers a refresh.
                        if (errors != null)
                        {
                            if (errors.Count == 0)
                            {
                                UpdateDocumentList();
                            }
                            else
                            {
                                // Errors are joined with trailing separators, e.g. two errors A
                                // and B give "A | B | ", which ShowAlert then slides in.
                                var msg = errors.Aggregate(string.Empty, (current, error) => current + (error + " | "));
                                ShowAlert(AlertView, msg);
                            }
                        }
                    };

                    ContainerPage.LoadInBackground(doAction, "Removing document...", doFinish);
                }
                catch (Exception)
                {
                    ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertErrorTitle, UiResource.DisplayMessage.DocumentsDeleteFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
                }
            };

            ContainerPage.DisplayAlert("4802#Warnung".T(), "9382#Sind sie sicher, dass Sie das Dokument aus dem Objekt entfernen möchten?".T(), "636#Ja".T(), "638#Nein".T(), deleteAction);
        }

        /// <summary>
        /// Fetches the current content in the background, then hands it to the viewer provider to
        /// save under the document name.
        /// </summary>
        private void DownloadDocument(DocumentView sender)
        {
            if (sender == null)
            {
                return;
            }

            try
            {
                byte[] data = null;

                Action doAction = () => { data = DmsManager.GetDocumentAsArray(sender.DocumentKey.UniqueId, _changeRangeGuid); };

                Action doFinish = async () =>
                {
                    DocumentInformation = await _documentViewerProvider.DownloadDocumentFile(data, sender.DocumentName);
                    // The "downloaded, open?" bar is shown only when the provider returned file
                    // information and the platform is not iOS.
                    if (DocumentInformation != null && Device.RuntimePlatform != Device.iOS)
                    {
                        ShowBottomNotification();
                    }
                };

                ContainerPage.LoadInBackground(doAction, "9216#Dokument wird heruntergeladen".T(), doFinish);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "unable to download a file, " + "DocumentName: " + sender?.DocumentName);
                Device.BeginInvokeOnMainThread(() =>
                {
                    ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsDownloadFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
                });
            }
        }

        /// <summary>
        /// Revision null opens the current content; the context menu passes a history version. The
        /// bytes are saved to the download directory under the document name and opened from there
        /// by that name.
        /// </summary>
        private void ViewDocument(DocumentView sender, string revision = null)
        {
            if (sender == null)
            {
                return;
            }

            try
            {
                byte[] data = null;

                Action doAction = () => { data = DmsManager.GetDocumentAsArray(sender.DocumentKey.UniqueId, _changeRangeGuid, revision); };

                Action doFinish = async () =>
                {
                    await _documentViewerProvider.SaveFileAsync(data, await _documentViewerProvider.GetDownloadDirectoryPath(), sender.DocumentName);

                    _documentViewerProvider.ViewDocumentFromLocal(sender.DocumentName);
                };

                ContainerPage.LoadInBackground(doAction, "9222#Dokument wird geöffnet".T(), doFinish);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: ViewDocument");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsShowFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// Uploads DocumentInformation's content under the reader's key and then attaches that
        /// document to the record. For a document picked from the existing-hash list, the new
        /// content is also uploaded to that chosen document before it is attached.
        /// </summary>
        private StateTableTransReader AttachExistedDocument(StateTableReader reader)
        {
            DmsManager.UploadDocument(DocumentInformation.Content, reader.Key.UniqueId, DocumentInformation.FilePath);

            return DmsManager.AttachExistedDocument(_stateTableKey, reader.Key);
        }

        /// <summary>
        /// Creates a new document record from the file information; its key is what
        /// AttachExistedDocument uploads to.
        /// </summary>
        private StateTableReader AddExistedDocument(FileInformation fileInfo)
        {
            return DmsManager.AddNewDocument(fileInfo);
        }

        /// <summary>
        /// One button serves both directions: a checked-out document gets a checkin dialog pointing
        /// at its file in the download directory, any other state gets a checkout dialog pointing
        /// at the directory itself.
        /// </summary>
        private async void CheckoutDocument(DocumentView sender)
        {
            if (sender == null)
            {
                return;
            }

            try
            {
                DocumentChPubVchViewModel documentViewModel;
                if (sender.DocumentState == VersionControlState.CheckedOut)
                {
                    documentViewModel = new DocumentChPubVchViewModel
                    {
                        Path = Path.Combine(await _documentViewerProvider.GetDownloadDirectoryPath(), sender.DocumentName),
                        ViewTitle = "4913#Einchecken".T(),
                        ViewDetails = "837#Das bearbeitete Dokument wird an die Dokumentenverwaltung übergeben.".T(),
                        PathLabel = "838#Datei auswählen".T(),
                        CommentLabel = "835#Bemerkung".T(),
                        BrowseVisible = true
                    };
                    // The action is set on the shared view before showing it, because
                    // DocumentActionsViewOnCheckClicked branches on this value.
                    DocumentActionsPage.View.Action = DocumentAction.Checkin;
                }
                else
                {
                    documentViewModel = new DocumentChPubVchViewModel
                    {
                        Path = await _documentViewerProvider.GetDownloadDirectoryPath(),
                        ViewTitle = "4914#Auschecken".T(),
                        ViewDetails = "836#Das Dokument wird zum Bearbeiten in ein lokales Verzeichnis kopiert.".T(),
                        PathLabel = "833#Lokaler Bearbeitungsordner:".T(),
                        CommentLabel = "835#Bemerkung".T(),
                        BrowseVisible = Device.RuntimePlatform == Device.UWP
                    };
                    DocumentActionsPage.View.Action = DocumentAction.Checkout;
                }

                DocumentActionsPage.View.BindingContext = documentViewModel;
                DocumentActionsPage.View.DocumentGuId = sender.DocumentKey.UniqueId;
                DocumentActionsPage.View.DocumentName = sender.DocumentName;
                NavigationHelper.ShowPage(ContainerPage, DocumentActionsPage);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: CheckoutDocument");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsCheckoutFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// Prepares the publish dialog with the download directory as target; the real publish runs
        /// in the Publish case of DocumentActionsViewOnCheckClicked.
        /// </summary>
        private async void PublishDocument(DocumentView sender)
        {
            try
            {
                var documentViewModel = new DocumentChPubVchViewModel
                {
                    Path = await _documentViewerProvider.GetDownloadDirectoryPath(),
                    ViewTitle = "878#Veröffentlichen".T(),
                    ViewDetails = "844#Das Dokument wird im angegebenen Verzeichnis veröffentlicht.".T(),
                    PathLabel = "843#Zielordner:".T(),
                    CommentLabel = "835#Bemerkung".T(),
                    BrowseVisible = Device.RuntimePlatform == Device.UWP
                };

                DocumentActionsPage.View.BindingContext = documentViewModel;
                DocumentActionsPage.View.DocumentGuId = sender.DocumentKey.UniqueId;
                DocumentActionsPage.View.DocumentName = sender.DocumentName;
                DocumentActionsPage.View.Action = DocumentAction.Publish;
                NavigationHelper.ShowPage(ContainerPage, DocumentActionsPage);
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: PublishDocument");
                ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsPublishFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
            }
        }

        /// <summary>
        /// Without a revision the document is reverted as a whole; with one it is reverted to that
        /// revision. Either way the list is refreshed after the background step.
        /// </summary>
        private void RevertDocument(DocumentView sender, string revision = null)
        {
            if (sender == null)
            {
                return;
            }

            Action doAction = () =>
            {
                if (revision == null)
                {
                    DmsManager.RevertDocument(sender.DocumentKey.UniqueId);
                }
                else
                {
                    DmsManager.RevertDocumentToRevision(sender.DocumentKey.UniqueId, revision);
                }
            };

            Action doFinish = () => { UpdateDocumentList(); };

            ContainerPage.LoadInBackground(doAction, "9215#Dokument zurücksetzen".T(), doFinish);
        }

        /// <summary>
        /// Takes the first history row as the current version, so the history must have at least
        /// one row; the new number is applied in the ChangeVersion case of
        /// DocumentActionsViewOnCheckClicked.
        /// </summary>
        private void ChangeDocumentVersionAsync(DocumentView sender)
        {
            if (sender == null)
            {
                return;
            }

            var version = sender.ListView.ItemsSource.OfType<DocumentHistoryViewModel>().ElementAt(0).Version;
            var documentViewModel = new DocumentChPubVchViewModel
            {
                ViewTitle = "852#Versionsnummeränderung".T(),
                ViewDetails = "832#Hier kann die Versionsnummer des Dokuments geändert werden.".T(),
                OldValueLabel = "829#Aktuelle Versionsnummer:".T(),
                OldValue = version,
                NewValueLabel = "830#Neue Versionsnummer:".T(),
                CommentLabel = "831#Änderungsgrund".T()
            };

            DocumentActionsPage.View.BindingContext = documentViewModel;
            DocumentActionsPage.View.DocumentGuId = sender.DocumentKey.UniqueId;
            DocumentActionsPage.View.Action = DocumentAction.ChangeVersion;
            NavigationHelper.ShowPage(ContainerPage, DocumentActionsPage);
        }

        #region ViewElements
        /// <summary>
        /// Starts hidden at 50 units high; status and action texts differ on iOS, and its action
        /// button opens the downloaded file through BottomNotificationOnActionClicked.
        /// </summary>
        private void CreateBottomNotification()
        {
            BottomNotification = new AlertView
            {
                IsVisible = false,
                StatusText = Device.RuntimePlatform != Device.iOS ? "9214#Dokument wurde heruntergeladen".T() : "9925#Um die Datei zu bearbeiten, öffnen Sie sie im \"lanrono\"-Ordner bei iCloud".T(),
                ActionText = Device.RuntimePlatform != Device.iOS ? "1185#Öffnen".T() : "7038#Vorschau".T(),
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                BackgroundColor = Color.Gray,
                Opacity = 0.9,
                HeightRequest = 50,
                StatusMargin = new Thickness(10, 0, 0, 0),
                ActionMargin = new Thickness(0, 0, 10, 0)
            };
            BottomNotification.ActionClicked += BottomNotificationOnActionClicked;
        }

        /// <summary>
        /// ShowAlert relies on this layout: it casts the view to StackLayout and writes the message
        /// into its first child, which must stay the Label.
        /// </summary>
        public void CreateAlertNotification()
        {
            var alert = new StackLayout
            {
                IsVisible = false,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill,
                BackgroundColor = Color.Gray,
                Opacity = 0.9,
                HeightRequest = 50,
                Children =
                {
                    new Label
                    {
                        Text = string.Empty,
                        TextColor = Color.White,
                        HorizontalOptions = LayoutOptions.FillAndExpand,
                        VerticalOptions = LayoutOptions.FillAndExpand,
                        HorizontalTextAlignment = TextAlignment.Center,
                        VerticalTextAlignment = TextAlignment.Center,
                        Margin = new Thickness(5, 0, 5, 0)
                    }
                }
            };

            AlertView = alert;
        }

        /// <summary>
        /// Shows the bar and slides it up by its own height over 500 ms, then after 5000 ms hides
        /// it and slides it back down over 2000 ms.
        /// </summary>
        private async void ShowBottomNotification()
        {
            BottomNotification.Show(null, null, async () => { await BottomNotification.TranslateTo(BottomNotification.X, -BottomNotification.Height, 500, Easing.Linear); });

            await Task.Run(async () =>
            {
                await Task.Delay(5000);
                BottomNotification.Hide(async () => { await BottomNotification.TranslateTo(BottomNotification.X, BottomNotification.Height, 2000, Easing.Linear); });
            });
        }

        /// <summary>
        /// The horizontal position is kept; with a footer 60 high and an alert 50 high the alert
        /// moves to Y = -110, waits UiConst.MessageDelay, slides down over 4000 ms and is hidden
        /// again.
        /// </summary>
        private async void ShowAlert(View alert, string alertMessage)
        {
            var x = alert.X;
            if (((StackLayout) alert).Children[0] is Label label)
            {
                label.Text = alertMessage;
                label.TextColor = Color.Red;
            }

            alert.IsVisible = true;
            await alert.TranslateTo(x, -ContainerPage.FooterView.Height - alert.Height, 500, Easing.Linear);
            await Task.Delay(UiConst.MessageDelay);
            await alert.TranslateTo(x, ContainerPage.FooterView.Y + alert.Height, 4000, Easing.Linear);
            alert.IsVisible = false;
        }

        /// <summary>
        /// Hides the bar, then asks the viewer provider to open the last downloaded file; a failure
        /// is logged and shown as an alert.
        /// </summary>
        private void BottomNotificationOnActionClicked(object sender, EventArgs eventArgs)
        {
            BottomNotification.Hide(async () => { await BottomNotification.TranslateTo(BottomNotification.X, BottomNotification.Height, 2000, Easing.Linear); }, () =>
            {
                try
                {
                    _documentViewerProvider.ShowDocumentFile();
                }
                catch (Exception ex)
                {
                    LogWrapper.LogException(ex, "Method: BottomNotificationOnActionClicked");
                    ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertWarningTitle, UiResource.DisplayMessage.DocumentsShowFileFailed, null, UiResource.DisplayMessage.AlertCancelText, null);
                }
            });
        }

        /// <summary>
        /// The overlay is created once and reused; its two buttons lead to attaching a selected
        /// match or uploading the file as new.
        /// </summary>
        private void CreateExistingDocumentView()
        {
            ExistedDocumentsView = new ExistedDocumentsView();

            ExistedDocumentsView.SelectClicked += ExistedDocumentsViewOnSelectClicked;
            ExistedDocumentsView.NewDocumentClicked += ExistedDocumentsViewOnNewDocumentClicked;
        }

        /// <summary>
        /// Created once with the container page; every dialog shown through it confirms into
        /// DocumentActionsViewOnCheckClicked.
        /// </summary>
        private void CreateDocumentActionsView()
        {
            DocumentActionsPage = new DocumentActionsPage(ContainerPage);

            DocumentActionsPage.View.CheckClicked += DocumentActionsViewOnCheckClicked;
        }

        /// <summary>
        /// Runs the action stored on the dialog view. displayErrorMessage is narrowed per case so
        /// the outer catch can show a specific message, although an exception's own display message
        /// takes priority.
        /// </summary>
        private async void DocumentActionsViewOnCheckClicked(object sender, EventArgs eventArgs)
        {
            if (sender is not DocumentActionsView document)
            {
                return;
            }

            // Category and unknown actions get "..." as their progress text.
            string DisplayMessage(DocumentAction action)
            {
                switch (action)
                {
                    case DocumentAction.Checkout:
                        return "9210#Dokument wird ausgecheckt".T();
                    case DocumentAction.Checkin:
                        return "9211#Dokument wird eingecheckt".T();
                    case DocumentAction.Publish:
                        return "9212#Dokument wird veröffentlicht".T();
                    case DocumentAction.ChangeVersion:
                        return "9213#Dokumentversion wird geändert".T();
                    case DocumentAction.Category:
                        return "...";
                    default:
                        return "...";
                }
            }
            string displayErrorMessage = UiResource.DisplayMessage.SomethingWentWrong;

            try
            {
                switch (document.Action)
                {
                    // Downloads the content, then requires the chosen folder to exist, asks before
                    // overwriting a same-named file, saves, and only after a successful save
                    // records the checkout with the comment and path on the server.
                    case DocumentAction.Checkout:
                    {
                        displayErrorMessage = UiResource.DisplayMessage.DocumentsCheckoutFileFailed;
                        byte[] dataCheckout = null;

                        Action doAction = () =>
                        {
                            dataCheckout = DmsManager.GetDocumentAsArray(document.DocumentGuId, _changeRangeGuid);
                        };
                        Action doFinish = () =>
                        {
                            if (_documentViewerProvider.IsPathExists(DocumentActionsPage.View.Path))
                            {
                                Action targetCheckout = async () =>
                                {
                                    try
                                    {
                                        if (await _documentViewerProvider.SaveFileAsync(dataCheckout, DocumentActionsPage.View.Path, DocumentActionsPage.View.DocumentName, false))
                                        {
                                            DmsManager.DocumentCheckout(DocumentActionsPage.View.DocumentGuId, DocumentActionsPage.View.Comment, DocumentActionsPage.View.Path);
                                            // Passing true shows the bottom notification once the
                                            // refreshed list is drawn.
                                            UpdateDocumentList(true);
                                        }
                                        else
                                        {
                                            await ContainerPage.DisplayAlert("4802#Warnung".T(), "9388#Checkout fehlgeschlagen!".T(), "OK");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        LogWrapper.LogException(ex, "unable to checkout document, " + "Case: Checkout");
                                        ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertErrorTitle, displayErrorMessage ?? "", null, UiResource.DisplayMessage.AlertCancelText, null);
                                    }
                                };

                                if (_documentViewerProvider.IsFileExists(DocumentActionsPage.View.Path, DocumentActionsPage.View.DocumentName))
                                {
                                    ContainerPage.DisplayAlert("4802#Warnung".T(), "9387#Eine Datei mit demselben Dateinamen ist schon vorhanden. Überschreiben?".T(), "636#Ja".T(), "638#Nein".T(), () => { targetCheckout.Invoke(); });
                                }
                                else
                                {
                                    targetCheckout.Invoke();
                                }
                            }
                            else
                            {
                                ContainerPage?.DisplayAlert("4802#Warnung".T(), "579#Der Pfad existiert nicht".T(), null, "OK", null);
                            }
                        };

                        ContainerPage.LoadInBackground(doAction, DisplayMessage(document.Action), doFinish);
                    }
                        break;
                    // Reads the local file at the dialog's path (the full file path set by
                    // CheckoutDocument) before scheduling the upload, so a missing file is
                    // reported before any server call.
                    case DocumentAction.Checkin:
                    {
                        displayErrorMessage = UiResource.DisplayMessage.DocumentsCheckoutFileFailed;
                        Action doAction;
                        Action doFinish;

                        try
                        {
                            var data = _documentViewerProvider.GetFileContent(DocumentActionsPage.View.Path);
                            var dataCheckin = await data;
                            doAction = () => { DmsManager.UploadDocument(dataCheckin, DocumentActionsPage.View.DocumentGuId, DocumentActionsPage.View.Path, DocumentActionsPage.View.Comment); };
                            doFinish = () =>
                            {
                                // The local copy is deleted only when the dialog's DeleteSource
                                // option is set.
                                if (DocumentActionsPage.View.DeleteSource)
                                {
                                    _documentViewerProvider.DeleteFile(DocumentActionsPage.View.Path);
                                }
                            };

                            ContainerPage.LoadInBackground(doAction, DisplayMessage(document.Action), doFinish);
                        }
                        catch (FileNotFoundException ex)
                        {
                            LogWrapper.LogException(ex, "Method: DocumentActionsViewOnCheckClicked");
                            ContainerPage?.DisplayAlert("4802#Warnung".T(), "9385#Die angegebene Datei existiert nicht.".T(), null, "OK", null);
                        }
                        catch (Exception ex)
                        {
                            LogWrapper.LogException(ex, "Method: DocumentActionsViewOnCheckClicked");
                        }

                        // The refresh is scheduled right after the checkin block, whether or not
                        // the local file could be read.
                        UpdateDocumentList();
                    }
                    break;
                    // Same save-then-record pattern as checkout, but without the folder-existence
                    // check; targetExists is computed before the save so the overwrite prompt is
                    // decided first.
                    case DocumentAction.Publish:
                    {
                        displayErrorMessage = UiResource.DisplayMessage.DocumentsPublishFileFailed;
                        byte[] dataPublish = null;

                        Action doAction = () => { dataPublish = DmsManager.GetDocumentAsArray(document.DocumentGuId, _changeRangeGuid); };
                        Action doFinish = () =>
                        {
                            var targetExists = _documentViewerProvider.IsFileExists(DocumentActionsPage.View.Path, DocumentActionsPage.View.DocumentName);
                            Action targetPublish = async () =>
                            {
                                try
                                {
                                    if (await _documentViewerProvider.SaveFileAsync(dataPublish, DocumentActionsPage.View.Path, DocumentActionsPage.View.DocumentName, false))
                                    {
                                        DmsManager.PublishDocument(DocumentActionsPage.View.DocumentGuId, DocumentActionsPage.View.Comment, DocumentActionsPage.View.Path);
                                        UpdateDocumentList();
                                    }
                                    else
                                    {
                                        await ContainerPage.DisplayAlert("4802#Warnung".T(), "9388#Checkout fehlgeschlagen!".T(), "OK");
                                    }
                                }
                                catch (Exception ex)
                                {
                                    LogWrapper.LogException(ex, "unable to publish document, " + "Case: Publish");
                                    ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertErrorTitle, displayErrorMessage, null, UiResource.DisplayMessage.AlertCancelText, null);
                                }
                            };

                            if (targetExists)
                            {
                                ContainerPage.DisplayAlert("4802#Warnung".T(), "9387#Eine Datei mit demselben Dateinamen ist schon vorhanden. Überschreiben?".T(), "636#Ja".T(), "638#Nein".T(), () => { targetPublish.Invoke(); });
                            }
                            else
                            {
                                targetPublish.Invoke();
                            }
                        };

                        ContainerPage.LoadInBackground(doAction, DisplayMessage(document.Action), doFinish);
                    }
                        break;
                    // Sends the new version number and reason from the dialog and refreshes
                    // afterwards.
                    case DocumentAction.ChangeVersion:
                    {
                        Action doAction = () => { DmsManager.ChangeDocumentVersion(DocumentActionsPage.View.DocumentGuId, DocumentActionsPage.View.NewValue, DocumentActionsPage.View.Comment); };
                        ContainerPage.LoadInBackground(doAction, DisplayMessage(document.Action), () => UpdateDocumentList());
                        break;
                    }
                    // Confirm of the category dialog: the chosen category is stored on the pending
                    // file and creation continues through HandleNewDocument on the main thread;
                    // with no pending file nothing happens.
                    case DocumentAction.Category:
                        Device.BeginInvokeOnMainThread(() =>
                        {
                            if (DocumentInformation != null)
                            {
                                DocumentInformation.Category = DocumentActionsPage.View.DocumentCategory;
                                HandleNewDocument(DocumentInformation);
                            }
                        });
                        break;
                }
            }
            catch (Exception ex)
            {
                LogWrapper.LogException(ex, "Method: DocumentActionsViewOnCheckClicked");
                Device.BeginInvokeOnMainThread(() =>
                {
                    ContainerPage?.DisplayAlert(UiResource.DisplayMessage.AlertErrorTitle, ex.GetDisplayMessage() ?? displayErrorMessage ?? "", null, UiResource.DisplayMessage.AlertCancelText, null);
                });
            }
        }

        /// <summary>
        /// The user rejected the matches, so the pending file continues as a new document, through
        /// the category dialog if enabled.
        /// </summary>
        private void ExistedDocumentsViewOnNewDocumentClicked(object sender, EventArgs eventArgs)
        {
            ExistedDocumentsView.Hide();
            UploadNewDocumentWithCategory(DocumentInformation);
        }

        /// <summary>
        /// With a selection, the overlay closes and the pending content is uploaded to the chosen
        /// document, which is then attached to the record. Without one a warning appears and the
        /// overlay stays open.
        /// </summary>
        private void ExistedDocumentsViewOnSelectClicked(object sender, EventArgs eventArgs)
        {
            if (ExistedDocumentsView.SelectedItem != null)
            {
                ExistedDocumentsView.Hide();

                StateTableTransReader result = null;

                Action doAction = () =>
                {
                    var reader = DmsManager.GetDocument(ExistedDocumentsView.SelectedItem.DocumentGuId);
                    result = AttachExistedDocument(reader);
                };

                Action doFinish = () =>
                {
                    if (result != null)
                    {
                        UpdateDocumentList();
                    }
                };

                ContainerPage.LoadInBackground(doAction, "9205#Dokument wird\u00A0hinzugefügt".T(), doFinish);
            }
            else
            {
                ContainerPage?.DisplayAlert("4802#Warnung".T(), "9383#Bitte ein vorhandenes Dokument auswählen.".T(), "OK");
            }
        }

        /// <summary>
        /// Without an argument the pending DocumentInformation is used. The dialog shows the file's
        /// full path, and Action is set to Category so its confirm continues in the Category case.
        /// </summary>
        private void SelectCategoryAsync(FileInformation file = null)
        {
            file ??= DocumentInformation;

            var documentViewModel = new DocumentChPubVchViewModel
            {
                Path = Path.Combine(file.FilePath, file.FileName),
                ViewTitle = UiResource.CategorySelectTitle,
                ViewDetails = UiResource.CategorySelectDetails,
                PathLabel = UiResource.CategorySelectPathLabel,
                CategoryLabel = UiResource.CategoryLabel
            };

            DocumentActionsPage.View.Action = DocumentAction.Category;
            DocumentActionsPage.View.DocumentName = file.FileName;
            DocumentActionsPage.View.BindingContext = documentViewModel;
            NavigationHelper.ShowPage(ContainerPage, DocumentActionsPage);
        }

        #endregion
    }
}
