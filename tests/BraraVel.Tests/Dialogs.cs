using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraraVel.Tests
{
    /// <summary>
    /// Answers the program's own modal dialogs while show runs: a WinForms timer finds each open
    /// dialog that holds the named button, records the dialog's texts, pastes paste into its
    /// editable boxes when given, and clicks the button.
    /// </summary>
    public static class Dialogs
    {
        public static List<string> Answer(string button, Action show, string paste = null)
        {
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                {
                    Button target = All(form).OfType<Button>().FirstOrDefault(b => b.Text == button && b.Visible);
                    if (target == null || !answered.Add(form))
                        continue;
                    seen.Add(form.Text);
                    seen.AddRange(All(form).Where(c => c is Label || c is TextBox).Select(c => c.Text));
                    foreach (TextBox box in All(form).OfType<TextBox>().Where(b => paste != null && !b.ReadOnly))
                        box.Text = paste;
                    form.BeginInvoke((Action)target.PerformClick);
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
