using System;
using System.Collections.Generic;
using System.Linq;

namespace Fenbenix.Logging
{
  /// <summary>
  /// One log entry; Level runs from 0 (trace) to 6 as the window's slider has it.
  /// </summary>
  public class LogEntry
  {
    public DateTime Time { get; set; }

    public int Level { get; set; }

    public string Source { get; set; }

    public string Text { get; set; }

    public override string ToString() => $"{Time:HH:mm:ss} [{Source}] {Text}";
  }

  public class AppLog
  {
    public static AppLog Default { get; } = new AppLog();

    private readonly List<LogEntry> mEntries = new List<LogEntry>();
    private int mRead;

    public Logger SetSource(string name) => new Logger(this, name);

    public void Add(int level, string source, string text)
    {
      lock (mEntries)
        mEntries.Add(new LogEntry { Time = DateTime.Now, Level = level, Source = source, Text = text });
    }

    /// <summary>
    /// The entries added since the last read, at or above the level.
    /// </summary>
    public List<LogEntry> Read(int level)
    {
      lock (mEntries)
      {
        var entries = mEntries.Skip(mRead).Where(x => x.Level >= level).ToList();
        mRead = mEntries.Count;
        return entries;
      }
    }
  }

  public class Logger
  {
    private readonly AppLog mLog;
    private readonly string mSource;

    public Logger(AppLog log, string source)
    {
      mLog = log;
      mSource = source;
    }

    public void Info(string text) => mLog.Add(2, mSource, text);

    public void Warning(string text) => mLog.Add(3, mSource, text);
  }
}
