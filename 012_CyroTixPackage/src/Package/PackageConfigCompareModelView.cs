/*
 * Wraps a PackageConfigCompareModel for binding and exposes its state, versions, name and folder
 * as pass-through properties. Apart from swapping the wrapped model itself, only IsChecked and
 * DemoDataImport can be set. They write straight into the wrapped model and then raise
 * PropertyChanged, so bound controls refresh. Every getter reads the model afresh, so a change
 * made directly on the model shows on the next read but raises no notification here.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using CyroTix.Package.Helper;

namespace CyroTix.Package.Package
{
  /// <summary>
  /// Shows the wrapped model's Id and Name in the debugger's variable views.
  /// </summary>
  [DebuggerDisplay("Package: {Id}/{Name}")]
  public class PackageConfigCompareModelView : INotifyPropertyChanged
  {
    #region Conctructor
    /// <summary>
    /// The model is stored as given, without a check.
    /// </summary>
    public PackageConfigCompareModelView(PackageConfigCompareModel packageConfigCompareModel)
    {
      PackageConfigCompareModel = packageConfigCompareModel;
    }
    #endregion Conctructor

    #region Properties
    public bool HasCriticalChange => PackageConfigCompareModel.HasCriticalChange;
    public bool HasChangeLog => PackageConfigCompareModel.HasChangeLog;

    public int Id => PackageConfigCompareModel.Id;
    public string IdString => Id.ToString();

    /// <summary>
    /// Setting this changes what every pass-through property returns at once, but it raises no
    /// PropertyChanged itself.
    /// </summary>
    public PackageConfigCompareModel PackageConfigCompareModel { get; set; }
    public bool IsReadOnly => PackageConfigCompareModel.IsReadOnly;

    /// <summary>
    /// Either repository version is null when the model or its RepoPackageConfig is null.
    /// </summary>
    public string RepoVersion => PackageConfigCompareModel?.RepoPackageConfig?.Version;
    public string RepoServerVersion => PackageConfigCompareModel?.RepoPackageConfig?.ServerVersion;

    public PackageState State => PackageConfigCompareModel.State;
    public bool IsChecked
    {
      get => PackageConfigCompareModel.IsChecked;
      set
      {
        PackageConfigCompareModel.IsChecked = value;
        OnPropertyChanged(nameof(IsChecked));
      }
    }
    public bool DemoDataImport
    {
      get => PackageConfigCompareModel.DemoDataImport;
      set
      {
        PackageConfigCompareModel.DemoDataImport = value;
        OnPropertyChanged(nameof(DemoDataImport));
      }
    }
    public PackageStates? PackageState => PackageConfigCompareModel.PackageState;

    public PackageStates? RepoPackageState => PackageConfigCompareModel.RepoPackageState;

    public bool UserChanges => PackageConfigCompareModel.UserChanges;

    public MultiLang.MultiLangString Name => PackageConfigCompareModel?.Name;
    public string NameAsString => Name.ToString();

    public string ActualVersion => PackageConfigCompareModel?.PackageConfig?.Version;

    public string FolderName => (string)PackageConfigCompareModel?.DefaultFolder;

    /// <summary>
    /// True only for UpdateAvailable and UpdateRequiresPackages; a null State or any other state
    /// gives false.
    /// </summary>
    public bool IsUpdate => State?.State == PackageStateEnum.UpdateAvailable || State?.State == PackageStateEnum.UpdateRequiresPackages;
    #endregion Properties

    #region INotifyPropertyChanged
    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The setters pass the name explicitly; a call without one gets the calling member's name
    /// through CallerMemberName.
    /// </summary>
    protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
    #endregion INotifyPropertyChanged
  }
}
