using System;

namespace Octa.Silver
{
  /// <summary>
  /// The base of the dialog models.
  /// </summary>
  public abstract class InputModel
  {
  }

  public interface IHaveTitle
  {
    string Title { get; }
  }

  public interface IClose
  {
    Action TryClose { get; set; }
  }

  /// <summary>
  /// A value that raises Changed each time it is set.
  /// </summary>
  public class Bindable<T>
  {
    private T mValue;

    public event Action<T> Changed;

    public T Value
    {
      get => mValue;
      set
      {
        mValue = value;
        Changed?.Invoke(value);
      }
    }
  }

  public class Failable<T>
  {
    public T Value { get; set; }
  }
}
