using System.Drawing;
using System.Windows.Forms;
using BraraVel.Logic;

namespace BraraVel.View.Forms
{
    /// <summary>
    /// The user's answer to works that already exist.
    /// </summary>
    enum ConflictResult
    {
        Cancel,
        SkipExisting,
        UpdateExisting
    }

    /// <summary>
    /// Says how many works already exist and asks whether to update them, skip them or cancel.
    /// Result holds the answer; closing the dialog leaves it at Cancel.
    /// </summary>
    class FormConflictDialog : Form
    {
        public ConflictResult Result { get; private set; } = ConflictResult.Cancel;

        public FormConflictDialog(int conflictCount)
        {
            AppMessageBox.ApplyDialogLook(this, "Conflict");
            ClientSize = new Size(460, 150);

            Controls.Add(new Label
            {
                Text = conflictCount + " work(s) already exist. Update them, skip them, or cancel?",
                Location = new Point(20, 22),
                Size = new Size(ClientSize.Width - 40, 70),
                ForeColor = AppTheme.TextPrimary,
                UseMnemonic = false
            });

            int right = ClientSize.Width - 16;
            foreach (var answer in new[] { ("Cancel", ConflictResult.Cancel), ("Skip Existing", ConflictResult.SkipExisting), ("Update Existing", ConflictResult.UpdateExisting) })
            {
                Button button = new Button
                {
                    Text = answer.Item1,
                    DialogResult = answer.Item2 == ConflictResult.Cancel ? DialogResult.Cancel : DialogResult.OK,
                    Size = new Size(120, 30),
                    FlatStyle = FlatStyle.Flat,
                    BackColor = answer.Item2 == ConflictResult.UpdateExisting ? AppTheme.Accent : AppTheme.CardBg,
                    ForeColor = answer.Item2 == ConflictResult.UpdateExisting ? Color.White : AppTheme.TextPrimary
                };
                button.FlatAppearance.BorderColor = AppTheme.Border;
                button.Click += (s, e) => Result = answer.Item2;
                right -= button.Width;
                button.Location = new Point(right, ClientSize.Height - 46);
                right -= 8;
                Controls.Add(button);
                if (answer.Item2 == ConflictResult.Cancel)
                    CancelButton = button;
            }
        }
    }
}
