using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security;
using System.Security.Permissions;

namespace SeldaZa.Windows.Forms
{
  /// <summary>
  /// A folder browser with new functionality.
  /// </summary>
  /// <design-time />
  [DefaultProperty("SelectedPath")]
  public sealed class SelectFolderDialog : Component
  {
    #region Variables
    private static readonly object folderOkKey = new object();

    private OpenFileDialog ofd;
    private FolderBrowserDialog fbd;
    private CommonDialog baseDialog;
    private bool useVistaDialog;

    private string _initialDir;
    private bool _autoUpgrade = true,
             _multiselect,
             _checkIfPathExists = true,
                        _showNewFolderButton = true;
    private object _userData;
    private DialogResult _dialogResult;
    #endregion

    #region Ctor
    /// <summary>
    /// New instance.
    /// </summary>
    public SelectFolderDialog()
    {
      CreateBaseDialog(UseVistaDialogInternal);
    }
    #endregion

    #region Properties
    //--- Design Time Properties ---//

    /// <summary>
    /// Gets or sets if the dialog should automatically update to a Vista style when on Vista.
    /// </summary>
    /// <returns>true if the dialog is enabled to update; false if the dialog will not update.</returns>
    [DefaultValue(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public bool AutoUpgrateEnabled
    {
      get { return _autoUpgrade; }
      // Rebuilds the inner dialog and replays the cached settings onto it, because the new dialog
      // starts with its own defaults.
      set
      {
        if (value == _autoUpgrade)
          return;

        _autoUpgrade = value;
        // Captured before the rebuild, since SelectedPath reads from whichever dialog currently
        // exists.
        string currentlySelected = SelectedPath;
        if (value)
          CreateBaseDialog(UseVistaDialogInternal);
        else
          CreateBaseDialog(false);

        // Set the proper values back again.
        InitialDirectory = _initialDir;
        Multiselect = _multiselect;
        ShowNewFolderButton = _showNewFolderButton;
        CheckPathExists = _checkIfPathExists;
        // On the classic browser the selected path is only restored when no initial directory is
        // set.
        if (ofd != null || string.IsNullOrEmpty(_initialDir))
          SelectedPath = currentlySelected;
      }
    }

    /// <summary>
    ///  Gets or sets the initial directory the browser dialog box displays to the user.
    /// </summary>
    /// <returns>
    /// A <see cref="string"/> that represents the directory the folder browser dialog box will display. The default is an empty string ("").
    /// </returns>
    [DefaultValue("")]
    [Category("Data")]
    public string InitialDirectory
    {
      get { return _initialDir ?? ""; }
      set
      {
        // Blank or whitespace-only input is stored as null, so the getter returns "" for it.
        _initialDir = string.IsNullOrWhiteSpace(value) ? null : value;
        if (ofd != null)
          ofd.InitialDirectory = _initialDir;
        else
          fbd.SelectedPath = _initialDir;
      }
    }

    /// <summary>
    /// Gets or sets the descriptive text displayed above the tree view control in the dialog box.
    /// </summary>
    /// <returns>
    /// The description to display. The default is an empty string ("").
    /// </returns>
    [DefaultValue("")]
    [Category("Appearance")]
    [Localizable(true)]
    public string Title
    {
      get { return ofd != null ? ofd.Title : fbd.Description; }
      set
      {
        if (ofd != null)
          ofd.Title = value;
        else
          fbd.Description = value;
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the dialog box restores the current directory before closing.
    /// </summary>
    /// <returns>
    /// true if the dialog box restores the current directory before closing; otherwise, false.
    /// The default is false. Because this dialog box lets users create new folders, it is usually better to leave this property set to false to enable users to keep
    /// browsing beyond their original folder. If the dialog is being used to customize special folders (e.g., My Documents or Program Files), you may need to restore the
    /// current directory.
    /// </returns>
    [DefaultValue(false)]
    public bool RestoreDirectory
    {
      // With the classic browser this always reports true and the setter does nothing.
      get { return ofd == null || ofd.RestoreDirectory; }
      set { if (ofd != null) ofd.RestoreDirectory = value; }
    }

    /// <summary>
    /// Gets or sets the path selected by the user.
    /// </summary>
    /// <returns>
    /// The path of the folder first selected in the dialog box or the last folder selected by the user. The default is an empty string ("").
    /// </returns>
    [DefaultValue("")]
    [Category("Data")]
    public string SelectedPath
    {
      get { return ofd != null ? ofd.FileName : fbd.SelectedPath; }
      set
      {
        if (ofd != null)
          ofd.FileName = value;
        else
        {
          // The classic browser uses SelectedPath for the initial directory too, so a separate
          // selected path can only be set when no initial directory is set.
          if (string.IsNullOrEmpty(_initialDir))
            fbd.SelectedPath = value;
          else
            throw new NotSupportedException();
        }
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the New Folder button appears in the folder browser dialog box.
    /// </summary>
    /// <returns>
    /// true if the New Folder button is shown in the dialog box; otherwise, false. The default value is true.
    /// </returns>
    [DefaultValue(true)]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Category("Behavior")]
    public bool ShowNewFolderButton
    {
      get
      {
        return _showNewFolderButton;
      }
      set
      {
        _showNewFolderButton = value;
        // The modern dialog has no New Folder option, so the value is only cached for it.
        if (!UseVistaDialogInternal)
          fbd.ShowNewFolderButton = value;
      }
    }

    /// <summary>
    /// Gets or sets the user data associated with this component.
    /// </summary>
    /// <returns>
    /// An <see cref="object"/> that contains the user's data associated with this component. The default is null.
    /// </returns>
    [DefaultValue(null)]
    [Category("Data")]
    [Bindable(true)]
    [Localizable(false)]
    [TypeConverter(typeof(StringConverter))]
    public object Tag
    {
      get { return _userData; }
      set { _userData = value; }
    }
    #endregion

    #region Private Properties
    private static bool IsModernOS
    {
      get
      {
        var ov = Environment.OSVersion;
        return ov != null && ov.Platform == PlatformID.Win32NT && ov.Version.Major >= 6;
      }
    }

    /// <summary>
    /// True only on Windows NT 6 or later with client-area visual styles in a normal boot; safe
    /// mode and similar boot modes fall back to the classic browser.
    /// </summary>
    private bool UseVistaDialogInternal
    {
      get
      {
        if (IsModernOS && SettingsSupportVistaDialog)
        {
          // The boot mode check needs environment permission; the assert is always reverted in the
          // finally, even if the read throws.
          new EnvironmentPermission(PermissionState.Unrestricted).Assert();
          bool normalMode;
          try
          {
            normalMode = SystemInformation.BootMode == BootMode.Normal;
          }
          finally
          {
            CodeAccessPermission.RevertAssert();
          }
          return normalMode;
        }
        return false;
      }
    }

    private static bool SettingsSupportVistaDialog
    {
      get { return ((Application.VisualStyleState & System.Windows.Forms.VisualStyles.VisualStyleState.ClientAreaEnabled) ==
                System.Windows.Forms.VisualStyles.VisualStyleState.ClientAreaEnabled); }
    }
    #endregion

    #region FB Properties
    //--- FolderBrowserDialog Properties ----//

    /// <summary>
    /// Gets the path selected by the user.
    /// </summary>
    /// <returns>
    /// The path selected by the user.
    /// </returns>
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    [Browsable(false)]
    [Category("Data")]
    public string[] SelectedPaths
    {
      get
      {
        if (ofd != null)
          return ofd.FileNames;
        return new string[] { fbd.SelectedPath };
      }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the user can select multiple selection files or folders in one selection.
    /// </summary>
    /// <returns>
    /// true if multiple selection is allowed.
    /// </returns>
    [DefaultValue(false)]
    [Category("Behavior")]
    public bool Multiselect
    {
      get { return _multiselect; }
      // Applied to the file dialog only when the dialog is shown, and only when true.
      set { _multiselect = value; }
    }

    /// <summary>
    /// Gets or sets a value indicating whether the dialog box displays a warning if the user specifies a path that does not
    /// exist.
    /// </summary>
    /// <returns>
    /// true if the dialog box displays a warning when the user specifies a path that does not exist; otherwise, false. The
    /// default value is true.
    /// </returns>
    [DefaultValue(true)]
    [Category("Behavior")]
    public bool CheckPathExists
    {
      get { return _checkIfPathExists; }
      set
      {
        _checkIfPathExists = value;
        if (ofd != null)
          ofd.CheckPathExists = value;
      }
    }
    #endregion

    #region Instance Properties
    /// <summary>
    /// Gets if this instance of the dialog will support the modern dialog.
    /// </summary>
    [Browsable(false)]
    public bool SupportModernDialog
    {
      get { return _autoUpgrade && IsModernOS && SettingsSupportVistaDialog; }
    }

    /// <summary>
    /// Gets the dialog box result. The default value is <see cref="DialogResult.None"/>.
    /// </summary>
    [DefaultValue(DialogResult.None)]
    [Category("Data")]
    [Browsable(false)]
    [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
    public DialogResult DialogResult
    {
      get { return _dialogResult; }
      set { _dialogResult = value; }
    }
    #endregion

    #region Events
    /// <summary>
    /// Occurs when the user clicks the OK button.
    /// </summary>
    public event CancelEventHandler FolderOk
    {
      // Handlers go on ofd only if the modern dialog is in use at the time of subscription; a
      // later switch of the inner dialog does not move them.
      add
      {
        if (ofd != null)
          ofd.FileOk += value;
        Events.AddHandler(folderOkKey, value);
      }

      remove
      {
        if (ofd != null)
          ofd.FileOk -= value;
        Events.RemoveHandler(folderOkKey, value);
      }
    }

    private void OnFolderOk(CancelEventArgs e)
    {
      (Events[folderOkKey] as CancelEventHandler)?.Invoke(this, e);
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Runs a common dialog box with a default owner.
    /// </summary>
    /// <returns>
    /// A <see cref="DialogResult"/> value.
    /// </returns>
    public DialogResult ShowDialog()
    {
      return ShowDialog(null);
    }

    /// <summary>
    /// Specifies the owner of modal dialogs that are shown using the ShowDialog() method.
    /// </summary>
    /// <param name="owner">An <see cref="IWin32Window"/> that represents the owner of the dialog.</param>
    /// <returns>
    /// A <see cref="DialogResult"/> value, one of the values.
    /// </returns>
    public DialogResult ShowDialog(IWin32Window owner)
    {
      var result = DialogResult.Cancel;
      // The dialog is rebuilt here if the system state or the auto-upgrade setting no longer
      // matches the current inner dialog.
      var shouldBeVista = UseVistaDialogInternal && _autoUpgrade;
      if (useVistaDialog != shouldBeVista) SwitchBaseDialog();

      if (shouldBeVista)
      {
        if (_multiselect) ofd.Multiselect = _multiselect;
        if (RunVistaDialog(owner != null ? owner.Handle : IntPtr.Zero))
          result = DialogResult.OK;
      }
      else
      {
        // The classic browser is reset to the initial directory on every show, replacing the
        // previous selection.
        fbd.SelectedPath = _initialDir;
        result = fbd.ShowDialog(owner);
        // A non-OK result from the classic browser is returned without being stored in
        // DialogResult.
        if (result != DialogResult.OK)
          return result;
      }
      _dialogResult = result;
      return result;
    }

    /// <summary>
    /// Raw window handles only work with the modern dialog; the classic browser needs an
    /// IWin32Window, hence the exception.
    /// </summary>
    private DialogResult ShowDialog(IntPtr owner)
    {
      var result = DialogResult.Cancel;
      var shouldBeVista = UseVistaDialogInternal;
      if (useVistaDialog != shouldBeVista) SwitchBaseDialog();

      if (shouldBeVista)
      {
        if (_multiselect) ofd.Multiselect = _multiselect;
        if (RunVistaDialog(owner))
          result = DialogResult.OK;
      }
      else
      {
        throw new NotSupportedException();
      }
      _dialogResult = result;
      return result;
    }

    /// <summary>
    /// Like ShowDialog, but returns a bool? depending on the results.
    /// </summary>
    /// <returns>A <see cref="System.Nullable&lt;T&gt;"/> value of type <see cref="bool"/>, that represents if the dialog was successful.</returns>
    public bool? ShowDialogEx()
    {
      _dialogResult = ShowDialog();
      return _dialogResult == DialogResult.OK;
    }

    /// <summary>
    /// Like ShowDialog, but returns a bool? depending on the results.
    /// </summary>
    /// <param name="owner">The parent window of the dialog.</param>
    /// <returns>A <see cref="System.Nullable&lt;T&gt;"/> value of type <see cref="bool"/>, that represents if the dialog was successful.</returns>
    public bool? ShowDialogEx(IWin32Window owner)
    {
      _dialogResult = ShowDialog(owner);
      return _dialogResult == DialogResult.OK;
    }

    /// <summary>
    /// Like ShowDialog, but returns a bool? depending on the results.
    /// </summary>
    /// <param name="owner">The parent window of the dialog.</param>
    /// <returns>A <see cref="System.Nullable&lt;T&gt;"/> value of type <see cref="bool"/>, that represents if the dialog was successful.</returns>
    public bool? ShowDialogEx(IntPtr owner)
    {
      _dialogResult = ShowDialog(owner);
      return _dialogResult == DialogResult.OK;
    }

    /// <summary>
    /// Same as <see cref="ShowDialogEx(IntPtr)"/>.
    /// </summary>
    /// <param name="owner">Pointer (HWND) representing the owner window to which the dialog box is to be modal.</param>
    /// <returns>A <see cref="System.Nullable&lt;T&gt;"/> value of type <see cref="bool"/>, that represents if the dialog was successful.</returns>
    public bool? ShowDialogExInterop(IntPtr owner)
    {
      return ShowDialogEx(owner);
    }

    /// <summary>
    /// Resets the properties to their default values.
    /// </summary>
    public void Reset()
    {
      // Other cached settings, such as Multiselect, keep their values.
      _initialDir = null;
      baseDialog.Reset();
    }
    #endregion

    #region Protected Methods
    /// <summary>
    /// Releases the unmanaged resources used by the <see cref="T:System.ComponentModel.Component"/> and optionally releases the managed resources.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        if (baseDialog != null)
        {
          baseDialog.Dispose();
          baseDialog = null;
          ofd = null;
          fbd = null;
        }
        _initialDir = null;
        _userData = null;
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Private Methods

    //--- Vista Dialog ---//
    private bool RunVistaDialog(IntPtr hWndOwner)
    {
      // The modern dialog is driven through non-public members of System.Windows.Forms, so
      // renaming on that side makes these calls fail at run time.
      var reflector = new Reflector("System.Windows.Forms");
      uint cookie = 0;
      var type = reflector.GetType("FileDialogNative.IFileDialog");
      var frm = reflector.Call(ofd, "CreateVistaDialog");
      reflector.Call(ofd, "OnBeforeVistaDialog", frm);
      var options = (uint)reflector.CallAs(typeof(FileDialog), ofd, "GetOptions");
      // Adds the folder-picker flag to the options the file dialog would use, so the modern dialog
      // picks folders instead of files.
      options |= (uint)32; // folder picker mode.
      reflector.CallAs(type, frm, "SetOptions", options);

      // The event sink lets the OpenFileDialog raise FileOk, which is how FolderOk handlers wired
      // to ofd get called.
      var vistaDialogEvent = reflector.New("FileDialog.VistaDialogEvents", ofd);
      var parameters = new object[] { vistaDialogEvent, cookie };
      // Advise writes the cookie back into the array, so it is read from parameters after the call
      // rather than from the local.
      reflector.CallAs2(type, frm, "Advise", parameters);
      cookie = (uint)parameters[1];
      try
      {
        // Show returns an HRESULT; zero means the user confirmed, anything else, including cancel,
        // counts as not OK.
        int hresult = (int)reflector.CallAs(type, frm, "Show", hWndOwner);
        return hresult == 0;
      }
      finally
      {
        reflector.CallAs(type, frm, "Unadvise", cookie);
        // Keeps the event sink reachable until Unadvise has run, so it is not collected while the
        // native dialog still holds it.
        GC.KeepAlive(vistaDialogEvent);
      }
    }

    #region Misc
    private void CreateBaseDialog(bool vistaDialog)
    {
      if (vistaDialog)
      {
        useVistaDialog = true;
        ofd = new OpenFileDialog
        {
          Filter = "Folders|\n",
          AddExtension = false,
          CheckFileExists = false,
          DereferenceLinks = true,
          Multiselect = false
        };
        fbd = null;
        baseDialog = ofd;
      }
      else
      {
        useVistaDialog = false;
        fbd = new FolderBrowserDialog { ShowNewFolderButton = false };
        ofd = null;
        baseDialog = fbd;
      }
    }

    /// <summary>
    /// Carries the initial directory and title across to the new dialog, then disposes the old one.
    /// </summary>
    private void SwitchBaseDialog()
    {
      if (ofd != null)
      {
        var oldOfd = ofd;
        CreateBaseDialog(false);
        fbd.SelectedPath = _initialDir;
        fbd.Description = oldOfd.Title;
        oldOfd.Dispose();
        ofd = null;
      }
      else
      {
        var oldFbd = fbd;
        CreateBaseDialog(true);
        ofd.InitialDirectory = _initialDir;
        ofd.Title = oldFbd.Description;
        oldFbd.Dispose();
        fbd = null;
      }
    }
    #endregion
    #endregion
  }
}
