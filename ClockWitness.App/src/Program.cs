/*
 * Starts the desktop app with a console logger, shows one idle dialog, prints its result and shuts
 * down. A one-second UI timer stamps a heartbeat that the watchdog reads. The watchdog's probe
 * posts an empty job to the UI thread.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Themes.Fluent;
using Avalonia.Threading;
using ClockWitness.App.Ui;
using ClockWitness.App.Views;
using Serilog;

namespace ClockWitness.App;

public static class Program
{
    [STAThread]
    public static int Main(string[] args)
    {
        Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
        return AppBuilder.Configure<ClockWitnessApplication>().UsePlatformDetect()
            .StartWithClassicDesktopLifetime(args);
    }
}

public sealed class ClockWitnessApplication : Application
{
    public override void Initialize() => Styles.Add(new FluentTheme());

    public override async void OnFrameworkInitializationCompleted()
    {
        var desktop = (IClassicDesktopStyleApplicationLifetime)ApplicationLifetime;
        var lastBeat = DateTimeOffset.UtcNow;
        // Returning true keeps the timer running, so lastBeat advances only while the UI thread is
        // still running timer callbacks.
        DispatcherTimer.Run(() => { lastBeat = DateTimeOffset.UtcNow; return true; }, TimeSpan.FromSeconds(1));
        var watchdog = RealFrozenDispatcherWatchdogFactory.Instance.Create(() => lastBeat,
            () => Dispatcher.UIThread.InvokeAsync(() => { }).GetTask());

        var owner = new Window { Title = "ClockWitness" };
        owner.Show();
        // The first argument is the idle length in minutes, and int.Parse throws if it is not a
        // number. With no arguments the length is 65.
        var minutes = desktop.Args is [var first, ..] ? int.Parse(first) : 65;
        Console.WriteLine(await new IdleDialog(TimeSpan.FromMinutes(minutes)).ShowDialog<string>(owner));
        watchdog.Dispose();
        desktop.Shutdown();
    }
}
