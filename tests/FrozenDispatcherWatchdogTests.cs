/*
 * Tests the watchdog through its factory with a fake heartbeat and a fake UI pump, and collects
 * warnings by acting as the Serilog sink itself. A heartbeat 100 seconds old makes Tick pump, and
 * one 80 seconds old does not.
 */
using ClockWitness.App.Ui;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Xunit;

namespace ClockWitness.Tests;

public class FrozenDispatcherWatchdogTests : ILogEventSink
{
    private readonly List<LogEvent> _warnings = new();

    void ILogEventSink.Emit(LogEvent logEvent)
    {
        if (logEvent.Level == LogEventLevel.Warning) _warnings.Add(logEvent);
    }

    [Fact]
    public void PumpsOneAtATimeAndAgainAfterAFailedPump()
    {
        Log.Logger = new LoggerConfiguration().WriteTo.Sink(this).CreateLogger();
        var pumps = new List<TaskCompletionSource>();
        // Each pump call records a fresh task that has not finished, so the list length equals the
        // number of pumps started.
        using var watchdog = RealFrozenDispatcherWatchdogFactory.Instance.Create(
            () => DateTimeOffset.UtcNow.AddSeconds(-100),
            () => { pumps.Add(new TaskCompletionSource()); return pumps[^1].Task; });

        watchdog.Tick();
        Assert.Single(pumps);
        // A second Tick while the first pump is still pending must not start another.
        watchdog.Tick();
        Assert.Single(pumps);

        pumps[0].SetException(new InvalidOperationException("frozen"));
        // Keeps ticking for up to five seconds, so the test does not depend on when the failure is
        // noticed. Exactly one warning carrying that exception must then be logged.
        Assert.True(SpinWait.SpinUntil(() => { watchdog.Tick(); return pumps.Count == 2; },
            TimeSpan.FromSeconds(5)));
        Assert.IsType<InvalidOperationException>(Assert.Single(_warnings).Exception);
    }

    [Fact]
    public void DoesNotPumpBeforeTheThreshold()
    {
        var pumped = false;
        using var watchdog = RealFrozenDispatcherWatchdogFactory.Instance.Create(
            () => DateTimeOffset.UtcNow.AddSeconds(-80), () => { pumped = true; return Task.CompletedTask; });

        watchdog.Tick();
        Assert.False(pumped);
    }
}
