/*
 * Shows themed modal messages over a dimmed backdrop, and supplies the layout helpers that other
 * dialogs build on. Every Show overload ends in the five-argument one. That overload picks the
 * owner's screen, opens a DialogBackdrop there, and shows a MessageForm modally with the backdrop
 * as its owner. MessageForm is built from ApplyDialogLook, AddDialogText and AddDialogButton.
 * FormConflictDialog and FormLicenseInfoControl call the same helpers, so these dialogs share one
 * look and a bottom button row laid out from right to left.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using BraraVel.Logic;

namespace BraraVel.View.Forms
{
    /// <summary>
    /// The application's themed message box. The owner's screen is dimmed by a DialogBackdrop while
    /// the message is open; the backdrop closes with it.
    /// </summary>
    static class AppMessageBox
    {
        /// <summary>
        /// No owner is passed, so the backdrop covers the primary screen, with a single OK button
        /// and no icon.
        /// </summary>
        public static DialogResult Show(string text, string caption)
        {
            return Show(null, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Show(null, text, caption, buttons, icon);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption)
        {
            return Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.None);
        }

        /// <summary>
        /// Blocks until a button is pressed and returns that button's answer.
        /// </summary>
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            // Any owner that is not a Form, null included, gives no control to locate, so the
            // primary screen is used.
            Form ownerForm = owner as Form;
            Screen screen = ownerForm != null ? Screen.FromControl(ownerForm) : Screen.PrimaryScreen;
            using (DialogBackdrop backdrop = new DialogBackdrop(screen))
            using (MessageForm dialog = new MessageForm(text, caption, buttons, icon))
            {
                // The dialog follows a topmost owner so it cannot open beneath it; with no owner
                // form it is not topmost.
                dialog.TopMost = ownerForm != null && ownerForm.TopMost;
                backdrop.Show();
                backdrop.StartFade();
                // The backdrop is the modal owner, which keeps the message above the dimmed layer;
                // closing by the title bar returns Cancel, as ShowDialog does.
                DialogResult answer = dialog.ShowDialog(backdrop);
                // Closed at once so the dimming ends with the answer, before the using blocks
                // dispose both forms.
                backdrop.Close();
                return answer;
            }
        }

        /// <summary>
        /// The look of the application's dialogs: a fixed, centred, themed window with no taskbar
        /// entry.
        /// </summary>
        internal static void ApplyDialogLook(Form dialog, string caption)
        {
            dialog.Text = caption;
            dialog.FormBorderStyle = FormBorderStyle.FixedDialog;
            dialog.StartPosition = FormStartPosition.CenterScreen;
            dialog.MaximizeBox = false;
            dialog.MinimizeBox = false;
            dialog.ShowInTaskbar = false;
            dialog.BackColor = AppTheme.CardBg;
            dialog.ForeColor = AppTheme.TextPrimary;
            dialog.Font = new Font("Segoe UI", 9.5f);
        }

        /// <summary>
        /// The dialog's message, from left to 20 px short of the right edge.
        /// </summary>
        internal static void AddDialogText(Form dialog, string text, int left)
        {
            // The fixed 70 px height from y 22 keeps the text above the button row; with
            // UseMnemonic off, an & shows as itself and is not taken as an access key.
            dialog.Controls.Add(new Label
            {
                Text = text,
                Location = new Point(left, 22),
                Size = new Size(dialog.ClientSize.Width - left - 20, 70),
                ForeColor = AppTheme.TextPrimary,
                UseMnemonic = false
            });
        }

        /// <summary>
        /// A themed button on the dialog's bottom row, placed with its right edge at right; right
        /// then moves left past it and an 8 px gap. The primary button is filled with the accent.
        /// </summary>
        internal static Button AddDialogButton(Form dialog, string text, DialogResult result, int width, bool primary, ref int right)
        {
            Button button = new Button
            {
                Text = text,
                DialogResult = result,
                Size = new Size(width, 30),
                FlatStyle = FlatStyle.Flat,
                BackColor = primary ? AppTheme.Accent : AppTheme.CardBg,
                ForeColor = primary ? Color.White : AppTheme.TextPrimary
            };
            button.FlatAppearance.BorderColor = AppTheme.Border;
            // Example: right 404 and width 90 put this button at x 314, then right becomes 306, so
            // the next one lands at 216.
            right -= width;
            // 46 px up from the bottom: in a 150 px client area the button spans y 104 to 134,
            // leaving 16 px below it.
            button.Location = new Point(right, dialog.ClientSize.Height - 46);
            right -= 8;
            dialog.Controls.Add(button);
            return button;
        }

        private sealed class MessageForm : Form
        {
            public MessageForm(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            {
                ApplyDialogLook(this, caption);
                // Set before the helpers run, since the text width and the button row are computed
                // from ClientSize.
                ClientSize = new Size(420, 150);

                Image glyph = IconFor(icon);
                int textLeft = 20;
                if (glyph != null)
                {
                    Controls.Add(new PictureBox { Image = glyph, SizeMode = PictureBoxSizeMode.AutoSize, Location = new Point(20, 22) });
                    // The icon sits at x 20, so the text starts further right to clear it.
                    textLeft = 68;
                }
                AddDialogText(this, text, textLeft);

                int right = ClientSize.Width - 16;
                List<KeyValuePair<string, DialogResult>> answers = AnswersFor(buttons);
                // Buttons are placed right to left, so the list is walked backwards: for Yes/No,
                // No goes at x 314 and Yes at 216, which leaves the first answer leftmost,
                // accent-filled and on Enter.
                for (int i = answers.Count - 1; i >= 0; i--)
                {
                    Button button = AddDialogButton(this, answers[i].Key, answers[i].Value, 90, i == 0, ref right);
                    if (i == 0)
                        AcceptButton = button;
                    // Esc answers No when it is offered; with a lone OK, Esc gives OK.
                    if (answers[i].Value == DialogResult.Cancel || answers[i].Value == DialogResult.No || answers.Count == 1)
                        CancelButton = button;
                }
            }

            /// <summary>
            /// Hand and Stop share Error's value, Exclamation shares Warning's and Asterisk shares
            /// Information's, so each gets the same glyph; None gives no picture.
            /// </summary>
            private static Image IconFor(MessageBoxIcon icon)
            {
                switch (icon)
                {
                    case MessageBoxIcon.Warning: return SystemIcons.Warning.ToBitmap();
                    case MessageBoxIcon.Error: return SystemIcons.Error.ToBitmap();
                    case MessageBoxIcon.Question: return SystemIcons.Question.ToBitmap();
                    case MessageBoxIcon.Information: return SystemIcons.Information.ToBitmap();
                    default: return null;
                }
            }

            /// <summary>
            /// Every value other than YesNo, OKCancel included, yields the single OK answer.
            /// </summary>
            private static List<KeyValuePair<string, DialogResult>> AnswersFor(MessageBoxButtons buttons)
            {
                var list = new List<KeyValuePair<string, DialogResult>>();
                // The program asks OK and Yes/No questions only.
                if (buttons == MessageBoxButtons.YesNo)
                {
                    list.Add(new KeyValuePair<string, DialogResult>("Yes", DialogResult.Yes));
                    list.Add(new KeyValuePair<string, DialogResult>("No", DialogResult.No));
                }
                else
                {
                    list.Add(new KeyValuePair<string, DialogResult>("OK", DialogResult.OK));
                }
                return list;
            }
        }
    }
}
