/*
 * Backs an admin password dialog: the OK command validates the model, passes Password to the
 * accounts table to create the account, records an OK result and asks the view to close.
 */
using FluentValidation;
using Octa.Silver;
using System;

namespace MelviVex.Server
{
  public class AdminPasswordModel : InputModel, IHaveTitle, IClose
  {
    public string Password { get; set; }

    public string ConfirmPassword { get; set; }

    public string Title => "Admin Password (Server)";

    public bool IsCreating { get; set; } = true;

    public Command OK { get; }

    public Action TryClose { get; set; }

    public System.Windows.MessageBoxResult Result { get; private set; }

    public AdminPasswordModel()
    {
      OK = new Command(x => OnOK());
    }

    /// <summary>
    /// Result is set only after Create returns, so if Create throws, Result keeps its default and
    /// the dialog stays open.
    /// </summary>
    private void OnOK()
    {
      if (!Validator.Default.Validate(this).IsValid)
        return;

      MelviVex.Application.Tables.Accounts.Create(Password);
      Result = System.Windows.MessageBoxResult.OK;
      TryClose?.Invoke();
    }

    public class Validator : AbstractValidator<AdminPasswordModel>
    {
        public static Validator Default { get; private set; } = new Validator();

        public Validator()
        {
        RuleFor(x => x.Password).Must(x => true);
        }
    }
  }
}
