using System;
using System.Drawing;
using System.Windows.Forms;

namespace BraraVel.Logic
{
    /// <summary>
    /// The application's light and dark palettes. Colours are properties so that a theme switch is
    /// picked up at the next paint; windows that stay open repaint on ThemeChanged.
    /// </summary>
    static class AppTheme
    {
        private sealed class Palette
        {
            public Color PageBg, CardBg, Border, TextPrimary, TextMuted, Accent, SectionTitle, Save, Danger;
        }

        private static readonly Palette Light = new Palette
        {
            PageBg = Color.FromArgb(0xF4, 0xF6, 0xFA),
            CardBg = Color.White,
            Border = Color.FromArgb(0xE0, 0xE4, 0xEE),
            TextPrimary = Color.FromArgb(0x1F, 0x29, 0x37),
            TextMuted = Color.FromArgb(0x6B, 0x72, 0x80),
            Accent = Color.FromArgb(0x0F, 0x8B, 0x8D),
            SectionTitle = Color.FromArgb(0x11, 0x18, 0x27),
            Save = Color.FromArgb(0x16, 0xA3, 0x4A),
            Danger = Color.FromArgb(0xDC, 0x26, 0x26)
        };

        private static readonly Palette Dark = new Palette
        {
            PageBg = Color.FromArgb(0x11, 0x18, 0x27),
            CardBg = Color.FromArgb(0x1F, 0x29, 0x37),
            Border = Color.FromArgb(0x37, 0x41, 0x51),
            TextPrimary = Color.FromArgb(0xF3, 0xF4, 0xF6),
            TextMuted = Color.FromArgb(0x9C, 0xA3, 0xAF),
            Accent = Color.FromArgb(0x2D, 0xD4, 0xBF),
            SectionTitle = Color.FromArgb(0xE5, 0xE7, 0xEB),
            Save = Color.FromArgb(0x4A, 0xDE, 0x80),
            Danger = Color.FromArgb(0xF8, 0x71, 0x71)
        };

        private static Palette _current = Light;

        public static event EventHandler ThemeChanged;

        /// <summary>
        /// true = light, false = dark. Raises ThemeChanged only when the palette actually changes.
        /// </summary>
        public static void SetMode(bool light)
        {
            Palette next = light ? Light : Dark;
            if (next == _current)
                return;
            _current = next;
            ThemeChanged?.Invoke(null, EventArgs.Empty);
        }

        public static Color PageBg { get { return _current.PageBg; } }
        public static Color CardBg { get { return _current.CardBg; } }
        public static Color Border { get { return _current.Border; } }
        public static Color TextPrimary { get { return _current.TextPrimary; } }
        public static Color TextMuted { get { return _current.TextMuted; } }
        public static Color Accent { get { return _current.Accent; } }
        public static Color SectionTitle { get { return _current.SectionTitle; } }
        public static Color Save { get { return _current.Save; } }
        public static Color Danger { get { return _current.Danger; } }

        /// <summary>
        /// A new glyph font on every call; callers own and dispose it.
        /// </summary>
        public static Font IconFont(float size)
        {
            return new Font("Segoe MDL2 Assets", size);
        }

        /// <summary>
        /// Colours a page header: the card background with the title and the muted subtitle.
        /// </summary>
        public static void ApplyPageHeader(Panel header, Label title, Label subtitle)
        {
            header.BackColor = CardBg;
            title.BackColor = CardBg;
            title.ForeColor = SectionTitle;
            subtitle.BackColor = CardBg;
            subtitle.ForeColor = TextMuted;
        }
    }
}
