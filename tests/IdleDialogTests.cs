/*
 * Runs the idle dialog on Avalonia's headless platform. It checks the away-time summary and that
 * each button closes the dialog with its result string.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Headless;
using Avalonia.Headless.XUnit;
using Avalonia.Interactivity;
using ClockWitness.App.Views;
using Xunit;

[assembly: AvaloniaTestApplication(typeof(ClockWitness.Tests.IdleDialogTests))]

namespace ClockWitness.Tests;

public class IdleDialogTests
{
    /// <summary>
    /// The assembly attribute names this class, so the headless runner builds its app here.
    /// </summary>
    public static AppBuilder BuildAvaloniaApp() =>
        AppBuilder.Configure<Application>().UseHeadless(new AvaloniaHeadlessPlatformOptions());

    /// <summary>
    /// Thirty seconds still reads as 1 minutos, and 26h05 stays in hours.
    /// </summary>
    [AvaloniaTheory]
    [InlineData(65 * 60, "durante 1h05.")]
    [InlineData(26 * 3600 + 5 * 60, "durante 26h05.")]
    [InlineData(30, "durante 1 minutos.")]
    public void SummaryTellsHowLongTheUserWasAway(int seconds, string expected)
    {
        var dialog = new IdleDialog(TimeSpan.FromSeconds(seconds));
        Assert.Contains(expected, dialog.FindControl<TextBlock>("Summary").Text);
    }

    [AvaloniaTheory]
    [InlineData("KeepButton", "kept")]
    [InlineData("DiscardButton", "discarded")]
    public async Task ButtonClosesTheDialogWithItsResult(string button, string expected)
    {
        var owner = new Window();
        owner.Show();
        var dialog = new IdleDialog(TimeSpan.FromMinutes(65));
        // The dialog is opened before the click and awaited after, so the click's close completes
        // this task.
        var result = dialog.ShowDialog<string>(owner);

        dialog.FindControl<Button>(button).RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
        Assert.Equal(expected, await result);
    }
}
