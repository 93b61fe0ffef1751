/*
 * Supplies WPF helpers that swap two views with a short animation. ViewSet keeps a pair of
 * elements and the index of the shown one. Each Show flips that index, fills the element now in
 * front, makes it visible on top, collapses the other and plays every registered SpringAnimator.
 * SpringAnimator ticks a 15 ms DispatcherTimer over 400 ms and calls Apply with a sine-shaped
 * amount. Its subclasses put back the resting value they saved in Begin once the amount returns to
 * 0.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Fenbenix.Silver
{
  /// <summary>
  /// Two elements that take turns: Show fills the hidden one, brings it forward and hides the other.
  /// </summary>
  public class ViewSet<T> : IEnumerable<T> where T : FrameworkElement
  {
    private readonly List<T> mElements = new List<T>();
    private readonly List<SpringAnimator> mAnimators = new List<SpringAnimator>();
    /// <summary>
    /// Starts at 1 so that the first Show flips to index 0. Show needs at least two elements added,
    /// or the index lookups throw.
    /// </summary>
    private int mShown = 1;

    public void Add(T element) => mElements.Add(element);

    public void Add(SpringAnimator animator) => mAnimators.Add(animator);

    public void Show(Action<T> fill)
    {
      // XOR with 1 toggles the index: 1 gives 0, and 0 gives 1.
      mShown ^= 1;
      var next = mElements[mShown];
      var other = mElements[mShown ^ 1];

      // The element is filled before it is made visible and raised above the other.
      fill(next);
      next.Visibility = Visibility.Visible;
      Panel.SetZIndex(next, 1);
      other.Visibility = Visibility.Collapsed;
      Panel.SetZIndex(other, 0);

      foreach (var animator in mAnimators)
        animator.Play();
    }

    public IEnumerator<T> GetEnumerator() => mElements.GetEnumerator();

    IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
  }

  /// <summary>
  /// A short spring out and back: Apply is called with an amount that rises from 0 to 1 and falls to 0.
  /// </summary>
  public abstract class SpringAnimator
  {
    private static readonly TimeSpan Duration = TimeSpan.FromMilliseconds(400);
    private DispatcherTimer mTimer;

    public void Play()
    {
      // A Play while the timer is still running is ignored. A second Show during the animation
      // therefore neither restarts it nor overwrites the resting values saved in Begin.
      if (mTimer != null && mTimer.IsEnabled)
        return;

      Begin();
      var start = DateTime.Now;
      mTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(15) };
      mTimer.Tick += (s, e) =>
      {
        // t is the elapsed share of 400 ms, capped at 1. sin(pi*t) starts at 0, peaks at 1 at 200
        // ms and returns to 0; for example, t=0.25 gives about 0.71.
        var t = Math.Min(1, (DateTime.Now - start) / Duration);
        // The last tick passes exactly 0, so subclasses restore their resting value instead of a
        // near-zero blend.
        Apply(t < 1 ? Math.Sin(Math.PI * t) : 0);
        if (t >= 1)
          mTimer.Stop();
      };
      mTimer.Start();
    }

    protected abstract void Begin();

    protected abstract void Apply(double amount);
  }

  public class GridLengthSpringAnimator : SpringAnimator
  {
    private readonly RowDefinition mRow;
    private readonly GridLength mLength;
    private GridLength mRest;
    private double mFrom;

    public GridLengthSpringAnimator(RowDefinition row, GridLength length)
    {
      mRow = row;
      mLength = length;
    }

    protected override void Begin()
    {
      // The declared height is kept for the restore. The measured pixel height is the starting
      // point, because a star or auto height has no pixel value to blend from.
      mRest = mRow.Height;
      mFrom = mRow.ActualHeight;
    }

    protected override void Apply(double amount)
    {
      // Blends in pixels toward mLength.Value; going from 100 toward 40, an amount of 0.5 gives
      // 70.
      mRow.Height = amount == 0 ? mRest : new GridLength(mFrom + (mLength.Value - mFrom) * amount);
    }
  }

  public class ColorSpringAnimator : SpringAnimator
  {
    private static readonly Color Accent = Colors.SteelBlue;
    private readonly Border mBorder;
    private Brush mRest;
    private Color mFrom;

    public ColorSpringAnimator(Border border)
    {
      mBorder = border;
    }

    protected override void Begin()
    {
      mRest = mBorder.BorderBrush;
      // A null or non-solid brush blends from transparent, while the original brush object is
      // still kept for the restore.
      mFrom = (mRest as SolidColorBrush)?.Color ?? Colors.Transparent;
    }

    protected override void Apply(double amount)
    {
      // Mixes the colors channel by channel: amount 1 gives pure SteelBlue, and 0.5 gives half of
      // each color.
      mBorder.BorderBrush = amount == 0 ? mRest
        : new SolidColorBrush(Color.Add(Color.Multiply(mFrom, (float)(1 - amount)), Color.Multiply(Accent, (float)amount)));
    }
  }
}
