using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraraVel.Tests
{
    /// <summary>
    /// Answers the program's own modal dialogs: a WinForms timer finds the open dialog that
    /// holds the named button, records the dialog's texts and clicks the button.
    /// </summary>
    public static class Dialogs
    {
        public static List<string> Answer(string button, Action show)
        {
            var seen = new List<string>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Button target = All(form).OfType<Button>().FirstOrDefault(b => b.Text == button && b.Visible);
                    if (target == null)
                        continue;
                    timer.Stop();
                    seen.Add(form.Text);
                    seen.AddRange(All(form).OfType<Label>().Select(l => l.Text));
                    target.PerformClick();
                    return;
                }
            };
            timer.Start();
            try { show(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        public static IEnumerable<Control> All(Control root)
        {
            foreach (Control c in root.Controls)
            {
                yield return c;
                foreach (Control child in All(c))
                    yield return child;
            }
        }
    }
}
