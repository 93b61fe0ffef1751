/*
 * Connects the lockout screen's password box to the shared password Field. Every change is copied
 * into the field's Bindable value, which triggers validation, and pressing Enter hands the current
 * text to the field's Submit action.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MelviVex.Sheets
{
  /// <summary>
  /// The lockout screen; its DataContext is the window's MainModel.
  /// </summary>
  public partial class LockoutView : UserControl
  {
    public LockoutView()
    {
      InitializeComponent();
    }

    /// <summary>
    /// Looked up on each event, so DataContext must be a MainModel by the time the user types.
    /// </summary>
    Field Password => ((MainModel)DataContext).View.Fields.Password;

    void PasswordChanged(object sender, RoutedEventArgs e)
    {
      Password.Value.Value = PasswordInput.Password;
    }

    void PasswordKeyDown(object sender, KeyEventArgs e)
    {
      // Submit must already have been set by CreatePasswordControl.
      if (e.Key == Key.Enter)
        Password.Submit(PasswordInput.Password);
    }
  }
}
