/*
 * Covers a whole screen with a dark, borderless window that stays off the taskbar and does not
 * take focus, then fades it in to a fixed translucent level once StartFade runs.
 */
using System.Drawing;
using System.Windows.Forms;

namespace BraraVel.View.Forms
{
    internal sealed class DialogBackdrop : Form
    {
        private const double TargetOpacity = 0.28;

        private readonly Timer _timer;

        public DialogBackdrop(Screen screen)
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            ControlBox = false;
            MaximizeBox = false;
            MinimizeBox = false;
            BackColor = Color.FromArgb(15, 23, 42);
            Opacity = 0d;

            // A null screen falls back to the primary screen.
            Bounds = (screen ?? Screen.PrimaryScreen).Bounds;

            _timer = new Timer { Interval = 15 };
            _timer.Tick += (_, __) =>
            {
                // Steps of 0.05 give 0.05 through 0.25; the sixth tick would reach 0.30, so
                // opacity is clamped to 0.28 and the timer stops.
                double next = Opacity + 0.05;
                if (next >= TargetOpacity)
                {
                    Opacity = TargetOpacity;
                    _timer.Stop();
                }
                else
                {
                    Opacity = next;
                }
            };
        }

        protected override bool ShowWithoutActivation => true;

        public void StartFade()
        {
            _timer.Start();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                _timer?.Dispose();
            base.Dispose(disposing);
        }
    }
}
