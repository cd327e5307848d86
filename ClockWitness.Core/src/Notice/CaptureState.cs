namespace ClockWitness.Core.Notice;

/// <summary>
/// Capture states that a tray indicator shows.
/// </summary>
public enum CaptureState
{
    Stopped,
    Capturing,
    Paused
}
