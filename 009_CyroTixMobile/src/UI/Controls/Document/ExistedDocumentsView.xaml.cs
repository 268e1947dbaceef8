/*
 * Backs a full-size overlay that starts hidden and lets the user handle documents with the same
 * content: link an existing one, create a new one, or cancel. Each of three tappable images first
 * plays a press animation, then either raises SelectClicked or NewDocumentClicked for the owner to
 * handle, or hides the view. Show and Hide queue their work on the main thread.
 */
using System;
using System.Collections.Generic;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Model.ViewModel;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Settings;
using CyroTix.MultiLang;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.Document
{
  public partial class ExistedDocumentsView : ContentView
  {
    /// <summary>
    ///   Событие-триггер для нажатия кнопки выбора
    /// </summary>
    public event EventHandler SelectClicked;
    public event EventHandler NewDocumentClicked;

    /// <summary>
    /// Set by DocumentsList_OnItemSelected; it becomes null when the selected item is not an
    /// ExistedDocumentsListCell.
    /// </summary>
    public ExistedDocumentsListCell SelectedItem { get; set; }
    /// <summary>
    /// Gives callers the list declared in the XAML, for example to set its items.
    /// </summary>
    public ListView ListView
    {
      get { return DocumentsList; }
    }
    public List<ExistedDocumentsViewModel> DocumentsSource { get; set; }

    public ExistedDocumentsView()
    {
      this.InitializeComponent();

      // Свойства ListView
      DocumentsList.ActivatedItemHighlightColor = UiConst.SelectedListItemColor;

      // Локализация
      TitleLabel.Text = LangHelper.T("4916#Dokument bereits vorhanden");
      DetailsLabel.Text = LangHelper.T("8331#Ein oder mehrere Dokumente mit gleichem Inhalt sind bereits vorhanden. Um eine Verknüpfung mit einem vorhandenen Dokument zu erstellen, wählen Sie dieses aus. Um ein neues Dokument anzulegen, klicken Sie auf die Schaltfläche Neu.");
      DocumentIdHeader.Text = LangHelper.T("394#ID");
      FilenameHeader.Text = LangHelper.T("339#Dateiname");
      FileathHeader.Text = LangHelper.T("390#Pfad");
      // Images take tap recognizers because they have no click event of their own.
      var cancelTapGestureRecognizer = new TapGestureRecognizer();
      cancelTapGestureRecognizer.Tapped += CancelTapOnTapped;
      CancelImage.GestureRecognizers.Add(cancelTapGestureRecognizer);

      var selectTapGestureRecognizer = new TapGestureRecognizer();
      selectTapGestureRecognizer.Tapped += SelectTapOnTapped;
      SelectImage.GestureRecognizers.Add(selectTapGestureRecognizer);

      var newDocumentTapGestureRecognizer = new TapGestureRecognizer();
      newDocumentTapGestureRecognizer.Tapped += NewDocumentTapOnTapped;
      NewDocumentImage.GestureRecognizers.Add(newDocumentTapGestureRecognizer);

      // Инициализируем все представление
      this.IsVisible = false;
      this.HorizontalOptions = LayoutOptions.FillAndExpand;
      this.VerticalOptions = LayoutOptions.FillAndExpand;
      this.BackgroundColor = Color.FromHex("#E3EDF0");
      this.BindingContext = DocumentsSource;
    }

    /// <summary>
    /// The event is raised only after the press animation finishes, so subscribers run after the
    /// visual feedback; the tapped image is passed as sender.
    /// </summary>
    private async void NewDocumentTapOnTapped(object sender, EventArgs eventArgs)
    {
      await AnimationHelper.AnimatePress(sender);

      if (NewDocumentClicked != null)
        NewDocumentClicked(sender, eventArgs);
    }
    private async void SelectTapOnTapped(object sender, EventArgs eventArgs)
    {
      await AnimationHelper.AnimatePress(sender as View);

      // Вызываем событие некоторого внешнего обработчика
      if (SelectClicked != null)
        SelectClicked(sender, eventArgs);
    }
    /// <summary>
    /// Cancel only hides the view and raises no event, so the owner is not told that the user
    /// cancelled.
    /// </summary>
    private async void CancelTapOnTapped(object sender, EventArgs eventArgs)
    {
      await AnimationHelper.AnimatePress(sender);

      Hide();
    }

    private void DocumentsList_OnItemSelected(object sender, SelectedItemChangedEventArgs e)
    {
      SelectedItem = e.SelectedItem as ExistedDocumentsListCell;
    }

    /// <summary>
    /// The call returns before the view is visible. Later, on the UI thread, actionBefore runs,
    /// then the view is shown, then actionAfter runs, all in one queued callback.
    /// </summary>
    public void Show(Action actionBefore = null, Action actionAfter = null)
    {
      Device.BeginInvokeOnMainThread(
        () =>
        {
          // Выполняем действия перед показом
          if (actionBefore != null)
            actionBefore();

          // Показываем
          this.IsVisible = true;

          // Выполняем действия после показа
          if (actionAfter != null)
            actionAfter();
        }
      );
    }
    /// <summary>
    /// Mirrors Show: the before action, hiding and the after action run in order in one queued
    /// main-thread callback.
    /// </summary>
    public void Hide(Action actionBefore = null, Action actionAfter = null)
    {
      Device.BeginInvokeOnMainThread(
        () =>
        {
          // Выполняем действия перед скрытием
          if (actionBefore != null)
            actionBefore();

          // Скрываем View
          this.IsVisible = false;

          // Выполняем действия после скрытия
          if (actionAfter != null)
            actionAfter();
        }
      );
    }
  }
}
