using System;
using System.Globalization;
using CyroTix.DefLib.Access.Db;
using CyroTix.DefLib.Access.View.Mobile;
using CyroTix.MultiLang;
using CyroTix.Mobile.Helper.UI;
using CyroTix.Mobile.Interface.UI;
using CyroTix.Mobile.Model.Environment;
using CyroTix.Mobile.UI.Controls.InputGroup;
using CyroTix.Mobile.UI.Controls.Primitive;
using CyroTix.Mobile.UI.Pages.Card;
using CyroTix.Mobile.UI.Pages.Card.Model;
using CyroTix.Mobile.UI.Settings;
using Xamarin.Forms;

namespace CyroTix.Mobile.UI.Controls.DateTime
{
  using DateTime = System.DateTime;

  /// <summary>
  /// Date field for a record form: a read-only entry shows the text, a hidden DatePicker supplies
  /// the value, and a delete button clears it to null.
  /// </summary>
  public class DatePickerEntry : ContentView, IFieldControl, IEditabilityChangedEventDispatcher
  {
    #region Constructors

    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="model"></param>
    /// <param name="mobileField"></param>
    /// <param name="isReadOnlyMode">это режим "Только чтение" в КК на сервере, в котором мы проверяем корректность считывания дефлиба, при этом поля ВСЕГДА будут не редактируемы</param>
    public DatePickerEntry(CardModelAdapter model, MobileField mobileField, bool isReadOnlyMode)
    {
      _isReadOnlyMode = isReadOnlyMode;
      _field = mobileField.Field;
      _model = model;

      IsRequired = mobileField.IsMandatory;

      // The picker has zero height and stays hidden; it is only used for its dialog, which opens
      // when the entry gets focus.
      _datePicker = new DatePicker
      {
        HeightRequest = 0,
        IsVisible = false
      };

      // Создаем поля ввода
      _entry = new CustomEntry
      {
        Text = null,
        // Клавиатура не интерактивна (нельзя вводить вручную)
        Keyboard = null,
        IsEditable = false,
        PlaceholderColor = Color.FromHex("B3B3B3"),
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.FillAndExpand,
        FontSize = UiConst.FieldTextFontSize,
        FontFamily = UiConst.FieldsFontFamily
      };

      // Создаем кнопку удаления даты из контрола
      _deleteButton = new InputGroupButton("×", DeleteOnTapped, _isReadOnlyMode);

      // Значение по умолчанию "Выберите дату"
      DisplayFormat = "yyyy.MM.dd";
      // Sets the placeholder text both as DefaultText and on the entry, so an empty date shows
      // this text.
      DefaultText = _entry.Text = LangHelper.T("8740#Datum auswählen");

      // Инициализируем layout
      var grid = new Grid { HorizontalOptions = LayoutOptions.FillAndExpand, VerticalOptions = LayoutOptions.FillAndExpand };
      grid.RowDefinitions.Add(new RowDefinition { Height = UiConst.RecordFieldControlHeight }); // Строка
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });  // Поле ввода
      grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(40) });  // Кнопка удаления
      grid.Children.Add(_entry, 0, 0);
      grid.Children.Add(_deleteButton, 1, 0);

      var mainStackLayout = new StackLayout
      {
        Orientation = StackOrientation.Vertical,
        HorizontalOptions = LayoutOptions.FillAndExpand,
        VerticalOptions = LayoutOptions.Start,
        Padding = new Thickness(0, 2, 0, 0),
        BackgroundColor = Color.Transparent
      };
      mainStackLayout.Children.Add(_datePicker);
      mainStackLayout.Children.Add(grid);

      // Помещаем все элементы в content
      Content = mainStackLayout;

      // Подписываем обработчики
      _entry.Focused += _entry_Focused;
      // Every text change, including the ones Date makes itself, goes through OnCompleted, and
      // that is how a picked date reaches the model.
      _entry.TextChanged += _entry_TextChanged;

      // Настраиваем контрол под модель
      IsEditable = mobileField.IsEditable;
      // Replaces the yyyy.MM.dd set above with the culture's short date pattern; Date formats with
      // whatever DisplayFormat holds.
      DisplayFormat = RuntimeEnvironment.GetCurrentCultureInfo().DateTimeFormat.ShortDatePattern;

      // Вставляем значение из модели в контрол
      SetValueFromModel(_model);
    }

    #endregion

    #region Fields

    /// <summary>
    /// Static, so it is read once per process; Date formats with this culture even if the current
    /// culture changes later.
    /// </summary>
    private static readonly CultureInfo Culture = RuntimeEnvironment.Platform.GetCurrentCultureInfo();
    /// <summary>
    /// Поле ввода для вывода данных
    /// </summary>
    private readonly DatePicker _datePicker;
    /// <summary>
    /// Поле ввода для вывода данных
    /// </summary>
    private readonly CustomEntry _entry;
    /// <summary>
    /// Дефолтное значение в контроле
    /// </summary>
    private string _defaultText;
    /// <summary>
    /// Модель карточки для получения данных
    /// </summary>
    private readonly CardModelAdapter _model;
    /// <summary>
    /// Поле
    /// </summary>
    private readonly Field _field;
    /// <summary>
    /// Дата для кострола. Не выводится на форму, только хранится тут
    /// </summary>
    private DateTime? _date;
    /// <summary>
    /// Флаг, разрешено ли редактирование поля
    /// </summary>
    private bool _isEditable;
    /// <summary>
    /// Это режим "Только чтение" в КК на сервере, в котором мы проверяем корректность считывания дефлиба, при этом поля ВСЕГДА будут не редактируемы
    /// </summary>
    private readonly bool _isReadOnlyMode;

    private readonly InputGroupButton _deleteButton;

    #endregion

    #region Events
    /// <summary>
    /// Событие активации контрола
    /// </summary>
    public event EventHandler<FocusEventArgs> Active;

    public event EventHandler<bool> EditablityStateChanged;

    #endregion

    private bool _isEnabled = true;
    public new bool IsEnabled
    {
      get { return _isEnabled; }
      set
      {
        _entry.IsEnabled = value;
        _isEnabled = value;
      }
    }


    public void SetValueFromModel(CardModelAdapter model)
    {
      // The cast throws if the model holds a non-date value for this field.
      var val = (DateTime?)model.Value<object>(_field);
      // The missing-required-field message is only refreshed here, when the value is loaded, not
      // when the user changes it.
      if (IsRequired && !val.HasValue)
        _model.AddMandatoryFieldNotFilledMessage(Field);
      else
        _model.RemoveMandatoryFieldNotFilledMessage(Field);

      // Вставляем
      Date = val;
    }

    #region Properties

    /// <summary>
    /// Формат отображения даты
    /// </summary>
    string DisplayFormat
    {
      get
      {
        return _datePicker.Format;
      }
      set
      {
        _datePicker.Format = value;
      }
    }

    /// <summary>
    /// Значение в контроле по умолчанию. Отображается, когда дата не выбрана
    /// </summary>
    string DefaultText
    {
      get { return _defaultText; }
      set
      {
        _defaultText = value;
        _entry.Text = value;
      }
    }
    /// <summary>
    /// Флаг, является ли данное поле обязательным для заполнения (аткже должен отображаться в "звездочку")
    /// </summary>
    public bool IsRequired { get; set; }

    /// <summary>
    /// Флаг, возможно ли редактирование контрола
    /// </summary>
    public bool IsEditable
    {
      get { return _isEditable; }
      set
      {
        _isEditable = value;

        // Read-only mode always uses its own text color, whatever IsEditable says.
        if (_isReadOnlyMode)
          _entry.TextColor = UiConst.FieldReadOnlyModeTextColor;
        else
          _entry.TextColor = IsEditable ? UiConst.FieldTextColor : UiConst.FieldReadonlyTextColor;
        _datePicker.IsEnabled = IsEditable;

        // Unsubscribe first so that setting IsEditable to true more than once does not attach the
        // handler twice.
        _datePicker.DateSelected -= _datePicker_DateSelected;
        if (IsEditable)
          _datePicker.DateSelected += _datePicker_DateSelected;

        _deleteButton.IsButtonEnabled = _isEditable;

        if (EditablityStateChanged != null)
          EditablityStateChanged(this, _isEditable);
      }
    }
    private bool HasValidValue { get; set; }

    /// <summary>
    /// Дефолтное поле ввода в контроле
    /// </summary>
    public Entry Entry
    {
      get { return _entry; }
    }

    /// <summary>
    /// Значение даты
    /// </summary>
    public DateTime? Date
    {
      get { return _date; }
      set
      {
        _date = value;
        // For example, 2024-03-05 with pattern dd.MM.yyyy shows 05.03.2024; null shows the default
        // text.
        _entry.Text = value.HasValue
                        ? String.Format(Culture, "{0:" + DisplayFormat + "}", value.Value)
                        : _defaultText;
      }
    }

    public View ParentControl { get; set; }

    public CardViewAdapter Card { get; set; }

    public Field Field
    {
      get { return _field; }
    }

    #endregion

    #region Private Methods
    void _entry_TextChanged(object sender, TextChangedEventArgs e)
    {
      string newVal = e.NewTextValue;

      OnCompleted();
    }

    private void DeleteOnTapped(object sender, EventArgs e)
    {
      Active?.Invoke(this, new FocusEventArgs(this, true));

      // Setting Date to null resets the text, which triggers OnCompleted; UpdateValueInModel is
      // then called again here, so the same value may be written twice.
      this.Date = null;
      UpdateValueInModel();
    }

    private void _entry_Focused(object sender, FocusEventArgs e)
    {
      Active?.Invoke(this, new FocusEventArgs(this, true));

      // Preloads the picker with the current date; when the date is empty the picker keeps its
      // previous value.
      if (Date.HasValue)
        _datePicker.Date = Date.Value;

      if (!_datePicker.IsFocused)
        Device.BeginInvokeOnMainThread(() => { _datePicker.Focus(); });
    }

    private void _datePicker_DateSelected(object sender, DateChangedEventArgs e)
    {
      Active?.Invoke(this, new FocusEventArgs(this, true));

      // Does not write to the model directly; the text change this causes leads there through
      // OnCompleted.
      Date = e.NewDate;
    }

    private void OnCompleted()
    {
      // Если контрол не редактируется, то для него не может быть события "Изменения"
      if (!IsEditable)
        return;

      // Не обновляем, если дата не изменилась
      var fieldVal = (DateTime?)_model.Value<object>(_field);
      // Skips the write when the model already holds the same value, including both being null.
      if (fieldVal == Date)
        return;

      UpdateValueInModel();
    }

    private void UpdateValueInModel()
    {
      // The write runs through the page's background loader; if Card or its ContainerPage is null,
      // nothing is saved.
      Card?.ContainerPage?.LoadInBackground(() =>
      {
        // Обновляем модель
        _model.SetValue(_field, Date);
      });
    }

    private DateTime? DecimalToDateTime(decimal? val)
    {
      DateTime? val2;

      if (!val.HasValue)
        return null;
      try
      {
        val2 = Convert.ToDateTime(val);
      }
      catch (Exception)
      {
        return (null);
      }
      return (val2);
    }
    #endregion

    #region Methods

    public bool SetFocusedFieldValue()
    {
      return false;
    }
    #endregion

    bool IFieldControl.IsVisible
    {
      get
      {
        return IsVisible;
      }
      set
      {
        IsVisible = value;
      }
    }

    double IFieldControl.WidthRequest
    {
      get { return WidthRequest; }
      set { WidthRequest = value; }
    }

    double IFieldControl.HeightRequest
    {
      get { return HeightRequest; }
      set { HeightRequest = value; }
    }
  }
}
