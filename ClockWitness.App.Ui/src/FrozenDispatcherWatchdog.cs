/*
 * Polls the dispatcher's last beat time on a timer. When that beat is at least the silence
 * threshold old, it starts the rescue pump without awaiting it, and an interlocked flag keeps at
 * most one pump running. The factory builds a watchdog with the default timing and starts it.
 */
using Serilog;

namespace ClockWitness.App.Ui;

public sealed class FrozenDispatcherWatchdog : IDisposable
{
    private readonly Func<DateTimeOffset> _lastDispatcherBeat;
    private readonly Func<Task> _pumpAsync;
    private readonly TimeSpan? _period;
    private readonly TimeSpan _silenceThreshold;
    private Timer _timer;
    /// <summary>
    /// 0 when idle and 1 while a pump runs; Tick sets it and RunPumpAsync clears it.
    /// </summary>
    private int _pumping;

    public FrozenDispatcherWatchdog(Func<DateTimeOffset> lastDispatcherBeat,
        Func<Task> pumpAsync, TimeSpan? period = null, TimeSpan? silenceThreshold = null)
    {
        _lastDispatcherBeat = lastDispatcherBeat;
        _pumpAsync = pumpAsync;
        _period = period;
        _silenceThreshold = silenceThreshold ?? TimeSpan.FromSeconds(90);
    }

    public void Start()
    {
        // A second call keeps the existing timer.
        if (_timer is not null) return;
        _timer = new Timer(_ => Tick(), null,
            _period ?? TimeSpan.FromSeconds(60), _period ?? TimeSpan.FromSeconds(60));
    }

    internal void Tick()
    {
        // With the 90-second default, a beat 30 seconds old returns here, and a beat 90 or more
        // seconds old goes on to pump.
        if (DateTimeOffset.UtcNow - _lastDispatcherBeat() < _silenceThreshold) return;
        // Só uma bomba de cada vez.
        if (Interlocked.CompareExchange(ref _pumping, 1, 0) != 0) return;
        _ = RunPumpAsync();
    }

    private async Task RunPumpAsync()
    {
        try
        {
            Log.Information("Dispatcher calado além do limiar; a bomba de socorro vai trabalhar.");
            // The finally clears the flag even when this throws, so the next tick can try again.
            await _pumpAsync();
        }
        catch (Exception ex) { Log.Warning(ex, "A bomba de socorro falhou; volta a tentar no próximo tique."); }
        finally { Interlocked.Exchange(ref _pumping, 0); }
    }

    public void Dispose() => _timer?.Dispose();
}

public interface IFrozenDispatcherWatchdogFactory
{
    FrozenDispatcherWatchdog Create(Func<DateTimeOffset> lastDispatcherBeat, Func<Task> pumpAsync);
}

internal sealed class RealFrozenDispatcherWatchdogFactory : IFrozenDispatcherWatchdogFactory
{
    public static readonly RealFrozenDispatcherWatchdogFactory Instance = new();

    public FrozenDispatcherWatchdog Create(Func<DateTimeOffset> lastDispatcherBeat,
        Func<Task> pumpAsync)
    {
        var watchdog = new FrozenDispatcherWatchdog(lastDispatcherBeat, pumpAsync);
        watchdog.Start();
        return watchdog;
    }
}
