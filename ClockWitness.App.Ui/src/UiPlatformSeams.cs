/*
 * Interfaces that let UI code post work to the UI thread, run interval timers and show capture
 * state in the tray.
 */
using ClockWitness.Core.Notice;

namespace ClockWitness.App.Ui;
public interface IUiThread
{
    void Post(Action action);
}

public interface IUiTimer
{
    TimeSpan Interval { get; set; }
    event Action Tick;
    void Start();
    void Stop();
}

public interface IUiTimerFactory
{
    IUiTimer Create();
}

public interface ITrayIndicator
{
    void ShowState(CaptureState state);
}
