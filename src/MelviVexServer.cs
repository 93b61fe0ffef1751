/*
 * Declares the server's shared enumerations; every member has an explicit value, so the numbers
 * stay fixed if members are reordered.
 */
namespace MelviVex.Server
{
  public enum Brand
  {
    MelviVex = 0,
    SolreniaMelviVex = 1,
  }

  public enum ChangeOverEffect
  {
    None = 0,
    Next = 1,
    Back = 2,
    Fade = 3,
    CurtainDown = 4,
    CurtainUp = 5,
  }

  public enum MessageType
  {
    Error = 0,
    Warning = 1,
    Stop = 2,
    Done = 3,
  }

  public enum RotateDirection
  {
    CW = 0,
    CCW = 1,
  }

  /// <summary>
  /// A ServerState field that is never assigned reads as Initializing, because that member's value
  /// is zero.
  /// </summary>
  public enum ServerState
  {
    Initializing = 0,
    Ready = 1,
    Starting = 2,
    Running = 3,
    Stopping = 4,
    NeedsSetup = 5,
    NeedsRestart = 6,
  }

  public enum SubValidity
  {
    OK = 0,
    Expiring = 1,
    Expired = 2,
  }
}
