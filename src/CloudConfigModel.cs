/*
 * Backs two server settings dialogs, one for the data store location and one for the listen port.
 * Each OK command checks the model with its class's shared validator, writes the value into the
 * application settings, saves them, sets Result to OK and calls TryClose so the view can close; an
 * invalid model leaves the settings, Result and the dialog unchanged.
 */
using FluentValidation;
using MelviVex.Server.Properties;
using Octa.Silver;
using System;
using System.Diagnostics;

namespace MelviVex.Server
{
  public class DataStoreConfigModel : InputModel, IHaveTitle, IClose
  {
    public string Location { get; set; }

    public Command ShowLocation { get; private set; }

    public Command OK { get; private set; }

    public string Title => "Data Store (Server)";

    public Action TryClose { get; set; }

    /// <summary>
    /// Stays at its default, None, until OK succeeds.
    /// </summary>
    public System.Windows.MessageBoxResult Result { get; private set; }

    public DataStoreConfigModel()
    {
      ShowLocation = new Command(x => OnShowLocation());
      OK = new Command(x => OnOK());
    }

    private void OnShowLocation()
    {
      // UseShellExecute makes the shell open Location with its default handler, such as a folder
      // window, rather than starting it as an executable.
      Process.Start(new ProcessStartInfo(Location) { UseShellExecute = true });
    }

    private void OnOK()
    {
      if (!Validator.Default.Validate(this).IsValid)
        return;

      Settings.Default.DataStore = Location;
      // Save persists the assigned value; without it the change would last only for this process.
      Settings.Default.Save();
      Result = System.Windows.MessageBoxResult.OK;
      TryClose?.Invoke();
    }

    public class Validator : AbstractValidator<DataStoreConfigModel>
    {
        public static Validator Default { get; private set; } = new Validator();

        public Validator()
        {
        RuleFor(x => x.Location).Must(x => true);
        }
    }
  }

  public class PortConfigModel : InputModel, IHaveTitle, IClose
  {
    public Failable<int> Port { get; set; }

    public Command OK { get; private set; }

    public string Title => "Port (Server)";

    public Action TryClose { get; set; }

    public System.Windows.MessageBoxResult Result { get; private set; }

    public PortConfigModel()
    {
      OK = new Command(x => OnOK());
    }

    private void OnOK()
    {
      if (!Validator.Default.Validate(this).IsValid)
        return;

      Settings.Default.ListenPort = Port.Value;
      Settings.Default.Save();
      Result = System.Windows.MessageBoxResult.OK;
      TryClose?.Invoke();
    }

    public class Validator : AbstractValidator<PortConfigModel>
    {
        public static Validator Default { get; private set; } = new Validator();

        public Validator()
        {
        RuleFor(x => x.Port).Must(x => true);
        }
    }
  }
}
