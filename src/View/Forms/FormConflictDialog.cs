using System.Drawing;
using System.Windows.Forms;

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

            AppMessageBox.AddDialogText(this, conflictCount + " work(s) already exist. Update them, skip them, or cancel?", 20);

            int right = ClientSize.Width - 16;
            foreach (var answer in new[] { ("Cancel", ConflictResult.Cancel), ("Skip Existing", ConflictResult.SkipExisting), ("Update Existing", ConflictResult.UpdateExisting) })
            {
                Button button = AppMessageBox.AddDialogButton(this, answer.Item1,
                    answer.Item2 == ConflictResult.Cancel ? DialogResult.Cancel : DialogResult.OK, 120,
                    answer.Item2 == ConflictResult.UpdateExisting, ref right);
                button.Click += (s, e) => Result = answer.Item2;
                if (answer.Item2 == ConflictResult.Cancel)
                    CancelButton = button;
            }
        }
    }
}
