/*
 * Models the lockout window. MainModel owns the view state, an error list and the lockout title.
 * Its constructor links the password field's value to the shared password Rules so that the rule
 * properties see each keystroke. Validation attaches rules to a Bindable value and, on every
 * change, rebuilds ErrorModel.Errors from the messages of the failing rules. Field.Ready later
 * supplies the submit action and whether the password is a new one.
 */
using Octa.Silver;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MelviVex.Sheets
{
  public class MainModel
  {
    public MainModel()
    {
      // This handler is subscribed in the constructor, before any Validation handler added later.
      // Handlers run in subscription order, so Rules.Password is updated before the rules read it.
      View.Fields.Password.Value.Changed += x => MelviVex.Application.Tables.Rules.Password = x;
    }

    public ViewModel View { get; } = new ViewModel();

    public ErrorModel ErrorModel { get; } = new ErrorModel();

    public LockoutModel Lockout { get; } = new LockoutModel();
  }

  public class ViewModel
  {
    public event Action<object> Transition;

    public Fields Fields { get; } = new Fields();

    public void SetActive<T>() where T : new()
    {
      // Builds a new T on each call and passes it to any listener; with no listener, nothing
      // happens.
      Transition?.Invoke(new T());
    }

    /// <summary>
    /// Readies the password field: its submit action, and whether a new password is being set.
    /// </summary>
    public Task CreatePasswordControl(bool accountExists, Action<string> submit)
    {
      // A missing account means a new password is being set, so IsNew is the inverse of
      // accountExists.
      Fields.Password.Ready(!accountExists, submit);
      return Task.CompletedTask;
    }
  }

  public class Fields
  {
    public Field Password { get; } = new Field();
  }

  public class Field : INotifyPropertyChanged
  {
    public event PropertyChangedEventHandler PropertyChanged;

    public Bindable<string> Value { get; } = new Bindable<string>();

    public Action<string> Submit { get; private set; }

    public bool IsNew { get; private set; }

    public bool IsReady => Submit != null;

    public void Ready(bool isNew, Action<string> submit)
    {
      IsNew = isNew;
      Submit = submit;
      // An empty property name tells bindings that every property changed, which covers IsNew,
      // Submit and IsReady at once.
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(string.Empty));
    }
  }

  public class ErrorModel
  {
    public ObservableCollection<string> Errors { get; } = new ObservableCollection<string>();
  }

  public class ViewModelRule
  {
    /// <summary>
    /// The message is the rule's own name, the last part of the lambda's text.
    /// </summary>
    public ViewModelRule(Func<object, bool> rule, [CallerArgumentExpression(nameof(rule))] string expression = "")
    {
      Rule = rule;
      // For x => rules.PassLength8 the text after the last dot is PassLength8. Text with no dot is
      // kept whole, because LastIndexOf returns -1.
      Message = expression.Substring(expression.LastIndexOf('.') + 1);
    }

    public Func<object, bool> Rule { get; }

    public string Message { get; }
  }

  /// <summary>
  /// Whenever a used value changes, the model's Errors become the messages of that value's failing rules.
  /// </summary>
  public class Validation<TModel, TRule> where TModel : ErrorModel where TRule : ViewModelRule
  {
    private readonly TModel mModel;
    /// <summary>
    /// Keyed by the Bindable instance itself, so each value gets only one Changed handler however
    /// many rules are added.
    /// </summary>
    private readonly Dictionary<object, List<TRule>> mRules = new Dictionary<object, List<TRule>>();

    private Validation(TModel model)
    {
      mModel = model;
    }

    public static Validation<TModel, TRule> For(TModel model) => new Validation<TModel, TRule>(model);

    public Validation<TModel, TRule> UseRule<T>(Bindable<T> value, TRule rule)
    {
      if (!mRules.TryGetValue(value, out var rules))
      {
        mRules[value] = rules = new List<TRule>();
        // The handler captures the list itself, so rules added after this point still take part.
        value.Changed += x =>
        {
          // Errors are cleared first, so they reflect only the latest value, listed in the order
          // the rules were added.
          mModel.Errors.Clear();
          foreach (var failed in rules.Where(r => !r.Rule(x)))
            mModel.Errors.Add(failed.Message);
        };
      }

      rules.Add(rule);
      return this;
    }
  }

  public enum LockoutState
  {
    Unlock = 0,
  }

  public enum CaseType
  {
    Lower = 0,
  }

  public class LockoutModel
  {
    public LockoutState State { get; set; }

    public CaseType TitleCase { get; set; }

    /// <summary>
    /// With the default lower case, the Unlock state gives the title unlock.
    /// </summary>
    public string Title => TitleCase == CaseType.Lower ? State.ToString().ToLowerInvariant() : State.ToString();
  }
}
