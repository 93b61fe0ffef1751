/*
 * Holds the program's shared state and small helpers. Application keeps the single Tables instance
 * that commands and views reach statically. Tables is null until Initialize runs, so Initialize
 * must come before UnlockAccountExists or any other use of it. Command wraps an action as an
 * ICommand whose CanExecute always returns true.
 */
using MelviVex.DataLayer;
using MelviVex.Engine;
using System;
using System.Threading.Tasks;
using System.Windows.Input;

namespace MelviVex
{
  public static class Application
  {
    public static Tables Tables { get; private set; }

    public static bool UnlockAccountExists => Tables.Accounts.AccountExists;

    public static void Initialize(LWallet.ChainType chainType)
    {
      // Calling this again replaces the tables, and with them the Rules object that the views
      // write to.
      Tables = new Tables(chainType);
    }
  }

  public class Command : ICommand
  {
    private readonly Action<object> mAction;

    public Command(Action<object> action)
    {
      mAction = action;
    }

    /// <summary>
    /// CanExecute never changes, so the event keeps no handlers.
    /// </summary>
    public event EventHandler CanExecuteChanged { add { } remove { } }

    public bool CanExecute(object parameter) => true;

    public void Execute(object parameter) => mAction(parameter);

    public static void Execute(object parameter, ICommand command)
    {
      if (command.CanExecute(parameter))
        command.Execute(parameter);
    }
  }

  public static class Manager
  {
    /// <summary>
    /// Runs the action on the caller's synchronization context once the delay is over.
    /// </summary>
    public static Task DispatchAsync(Action<Task> action, TimeSpan after)
    {
      // The scheduler is taken from the calling thread, so the call needs a synchronization
      // context, such as the UI thread's. The action receives the completed delay task.
      return Task.Delay(after).ContinueWith(action, TaskScheduler.FromCurrentSynchronizationContext());
    }
  }

  public static class MemoryCache
  {
    /// <summary>
    /// Reads the managed heap size without forcing a collection first.
    /// </summary>
    public static long GetSize() => GC.GetTotalMemory(false);
  }
}

namespace MelviVex.DataLayer
{
  public class LWallet
  {
    public enum ChainType
    {
      Mainnet = 0,
    }
  }
}
