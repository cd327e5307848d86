using Avalonia;
using Avalonia.Controls;
using Avalonia.Markup.Xaml;
using System;

namespace ClockWitness.App.Views
{
    /// <summary>
    /// Dialog that appears when the tracker detects uninterrupted idle time
    /// (no keyboard / mouse events). User picks:
    ///   - KEEP:    they were in a meeting / on the phone / reading
    ///              offline. The dialog closes with "kept".
    ///   - DISCARD: they really stepped away. The dialog closes with
    ///              "discarded".
    /// </summary>
    public partial class IdleDialog : Window
    {
        public IdleDialog() : this(TimeSpan.Zero) { }

        public IdleDialog(TimeSpan away)
        {
            InitializeComponent();

            Summary.Text = "Não foi registada actividade de teclado nem de rato durante " +
                           Describe(away) + ". O que queres fazer com esse tempo?";

            // These strings are the only results this code sets when closing.
            KeepButton.Click    += (_, _) => Close("kept");
            DiscardButton.Click += (_, _) => Close("discarded");
        }

        private static string Describe(TimeSpan away)
        {
            // Uses TotalHours so long gaps don't wrap at a day: 26h05m reads "26h05", and 65
            // minutes reads "1h05".
            if (away.TotalHours >= 1)
                return $"{(int)away.TotalHours}h{away.Minutes:D2}";
            // Floors at 1, so under a minute reads "1 minutos", never "0 minutos". TimeSpan.Zero
            // from the parameterless constructor also reads "1 minutos".
            return $"{Math.Max(1, (int)away.TotalMinutes)} minutos";
        }
    }
}
