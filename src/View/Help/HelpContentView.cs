/*
 * Renders a help topic as a scrolling page in two phases. Layout walks the topic's blocks, and
 * each Lay* helper advances the shared cursor _y and appends drawing closures to _draw; clickable
 * "See also" rectangles go into _links. Layout runs lazily inside OnPaint whenever _laidOutWidth
 * is -1 or differs from the client width, so SetTopic, RefreshTheme and resizes only reset that
 * width and invalidate. Each paint sets _ox/_oy from padding and scroll position and then replays
 * the closures, which read those fields through Off. Mouse handlers undo the same offsets to match
 * points against _links and raise TopicLinkClicked.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BraraVel.Logic;
using BraraVel.Logic.Help;

namespace BraraVel.View.Help
{
    /// <summary>
    /// Draws a <see cref="HelpTopic"/> as a wrapping, scrollable documentation page.
    ///
    /// The whole page is hand-drawn: text is word-wrapped to the control width
    /// with TextRenderer.MeasureText + DrawText, and the "See also" entries
    /// register hit regions so they act as hyperlinks. The page height is
    /// computed during layout and scrolled through <see cref="Panel.AutoScroll"/>.
    /// </summary>
    public class HelpContentView : Panel
    {
        /// <summary>
        /// NoPrefix keeps '&amp;' literal instead of turning it into a mnemonic underline, and
        /// NoPadding drops TextRenderer's side margins, so separately measured tokens can be placed
        /// edge to edge.
        /// </summary>
        private const TextFormatFlags FlatText = TextFormatFlags.NoPrefix | TextFormatFlags.NoPadding;

        private const string MonoFamily = "Consolas";

        /// <summary>
        /// These fixed colours back the code chips, table header and alternate rows; they are not
        /// theme-derived, so they look the same in every theme.
        /// </summary>
        private static readonly Color ClrCodeBg = Color.FromArgb(240, 243, 248);
        private static readonly Color ClrTblHeadBg = Color.FromArgb(246, 248, 252);
        private static readonly Color ClrAltRow = Color.FromArgb(250, 251, 253);

        /// <summary>
        /// The fonts belong to this control; BuildFonts creates them and DisposeFonts releases
        /// them.
        /// </summary>
        private Font _fBody;
        private Font _fBold;
        private Font _fCode;
        private Font _fH2;
        private Font _fH3;
        private Font _fTblHead;
        private Font _fSmall;
        private Font _fIcon;

        /// <summary>
        /// Holds bold variants keyed by base font, created on demand by BoldOf and disposed
        /// together with the fixed fonts.
        /// </summary>
        private readonly Dictionary<Font, Font> _boldCache = new Dictionary<Font, Font>();

        /// <summary>
        /// Deferred paint actions, replayed in list order, so later entries paint over earlier
        /// ones; backgrounds are inserted at a saved index so they sit beneath text that was added
        /// before them.
        /// </summary>
        private readonly List<Action<Graphics>> _draw = new List<Action<Graphics>>();

        /// <summary>
        /// Link hit rectangles in content coordinates (before padding and scroll), each paired with
        /// the target topic id.
        /// </summary>
        private readonly List<KeyValuePair<Rectangle, string>> _links = new List<KeyValuePair<Rectangle, string>>();

        /// <summary>
        /// Height of the laid-out content in pixels; OnPaint adds the vertical padding to it for
        /// AutoScrollMinSize.
        /// </summary>
        private int _contentHeight;

        /// <summary>
        /// -1 means the layout is stale; otherwise it holds the ClientSize.Width the current layout
        /// was built for.
        /// </summary>
        private int _laidOutWidth = -1;

        private HelpTopic _topic;

        // layout cursor (content coordinates, before scroll/padding offsets)
        private int _ox;
        /// <summary>
        /// _oy includes AutoScrollPosition.Y, which is zero or negative, so scrolling down moves
        /// every drawn item up.
        /// </summary>
        private int _oy;
        private int _y;
        /// <summary>
        /// Content width passed to LayoutTopic; OnPaint never lets it drop below 220.
        /// </summary>
        private int _w;

        /// <summary>
        /// Raised when the reader clicks a cross-link; the argument is the target topic id.
        /// </summary>
        public event EventHandler<string> TopicLinkClicked;

        public HelpContentView()
        {
            // All drawing happens in OnPaint through a back buffer; ResizeRedraw repaints on
            // resize, and Selectable lets the control take focus so it can receive the wheel (see
            // OnMouseDown).
            SetStyle(ControlStyles.UserPaint
                   | ControlStyles.ResizeRedraw
                   | ControlStyles.Selectable
                   | ControlStyles.AllPaintingInWmPaint
                   | ControlStyles.OptimizedDoubleBuffer, true);
            // Keeps the page out of the tab order while clicks can still focus it.
            TabStop = false;
            AutoScroll = true;
            // Padding is not applied by child layout; it is added in OnPaint via _ox/_oy and
            // subtracted again in HitLink.
            Padding = new Padding(28, 22, 28, 28);
            BuildFonts();
        }

        /// <summary>
        /// Disposes any previous fonts first, so calling it again does not leak handles.
        /// </summary>
        private void BuildFonts()
        {
            DisposeFonts();
            _fBody = new Font("Segoe UI", 9.75f);
            _fBold = new Font("Segoe UI", 9.75f, FontStyle.Bold);
            _fH2 = new Font("Segoe UI", 12.0f, FontStyle.Bold);
            _fH3 = new Font("Segoe UI", 10.0f, FontStyle.Bold);
            _fTblHead = new Font("Segoe UI", 8.75f, FontStyle.Bold);
            _fSmall = new Font("Segoe UI", 8.0f, FontStyle.Bold);
            // If constructing the Consolas font throws, Courier New at the same size is used
            // instead.
            try { _fCode = new Font(MonoFamily, 9.25f); }
            catch { _fCode = new Font("Courier New", 9.25f); }
            _fIcon = AppTheme.IconFont(9f);
        }

        private void DisposeFonts()
        {
            // Null checks cover the first call from the constructor, when no fonts have been
            // assigned yet.
            foreach (Font f in new[] { _fBody, _fBold, _fCode, _fH2, _fH3, _fTblHead, _fSmall, _fIcon })
            {
                if (f != null) f.Dispose();
            }
            foreach (Font f in _boldCache.Values)
            {
                if (f != null) f.Dispose();
            }
            _boldCache.Clear();
        }

        /// <summary>
        /// Returns a cached bold copy of the given font, so the repeated ParseRuns calls made
        /// during layout do not each allocate a new Font.
        /// </summary>
        private Font BoldOf(Font baseFont)
        {
            Font f;
            if (!_boldCache.TryGetValue(baseFont, out f))
            {
                f = new Font(baseFont, baseFont.Style | FontStyle.Bold);
                _boldCache[baseFont] = f;
            }
            return f;
        }

        /// <summary>
        /// Fonts are released only on explicit disposal, not when called from a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                DisposeFonts();
            }
            base.Dispose(disposing);
        }

        // theme-derived colours (resolved per paint, so a theme switch just repaints)

        private Color CText { get { return AppTheme.TextPrimary; } }
        private Color CMuted { get { return AppTheme.TextMuted; } }
        private Color CTitle { get { return AppTheme.SectionTitle; } }
        private Color CBorder { get { return AppTheme.Border; } }
        private Color CCard { get { return AppTheme.CardBg; } }
        /// <summary>
        /// These three return static constants, so unlike the properties above they do not change
        /// with the theme.
        /// </summary>
        private Color CCodeBg { get { return ClrCodeBg; } }
        private Color CTblHeadBg { get { return ClrTblHeadBg; } }
        private Color CAltRow { get { return ClrAltRow; } }

        /// <summary>
        /// Maps content coordinates to client coordinates using the offsets of the current paint.
        /// For example, with Padding.Left 28, Padding.Top 22 and scroll Y -50, content (6, 100)
        /// becomes (34, 72).
        /// </summary>
        private Rectangle Off(Rectangle r)
        {
            return new Rectangle(r.X + _ox, r.Y + _oy, r.Width, r.Height);
        }

        private Rectangle Off(int x, int y, int w, int h)
        {
            return new Rectangle(x + _ox, y + _oy, w, h);
        }

        private Point Off(int x, int y)
        {
            return new Point(x + _ox, y + _oy);
        }

        // ─────────────────────────────────────────────── public API ───

        public void SetTopic(HelpTopic topic)
        {
            // Stores the topic and invalidates; the actual layout waits for the next paint, where
            // a Graphics is available for measuring.
            _topic = topic;
            _laidOutWidth = -1;          // force relayout
            // A new topic always opens at the top.
            AutoScrollPosition = new Point(0, 0);   // back to the top of the new topic
            Invalidate();
        }

        /// <summary>
        /// Re-derives colours after a theme switch, then repaints.
        /// </summary>
        public void RefreshTheme()
        {
            // Layout is forced because the Lay* methods copy colours into their closures at layout
            // time, so a plain repaint would keep the old theme's text and border colours.
            BackColor = CCard;
            _laidOutWidth = -1;
            Invalidate();
        }

        /// <summary>
        /// Only marks the layout stale; measuring needs a Graphics, so the relayout itself happens
        /// in OnPaint.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            if (ClientSize.Width != _laidOutWidth)
            {
                _laidOutWidth = -1;      // width changed → relayout on next paint
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            // The background is cleared on every paint because the control paints everything
            // itself.
            g.Clear(CCard);
            if (_topic == null)
            {
                return;
            }

            // The scroll bar width is always subtracted, whether or not the bar is showing, so the
            // wrap width stays the same when the bar appears. For example, a 500-pixel client with
            // 56 horizontal padding and a 17-pixel bar gives 427.
            int inner = ClientSize.Width - Padding.Horizontal - SystemInformation.VerticalScrollBarWidth;
            if (inner < 220) inner = 220;

            // Staleness is judged by ClientSize.Width, not by the clamped inner width.
            if (_laidOutWidth != ClientSize.Width)
            {
                LayoutTopic(g, inner);
                _laidOutWidth = ClientSize.Width;
                // Width 0 means only vertical scrolling; the height adds the 50 pixels of top and
                // bottom padding to the content height.
                AutoScrollMinSize = new Size(0, _contentHeight + Padding.Vertical);
            }

            g.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
            _ox = Padding.Left;
            // The offsets must be set before the replay, because every closure reads them through
            // Off or directly.
            _oy = Padding.Top + AutoScrollPosition.Y;

            foreach (Action<Graphics> draw in _draw)
            {
                draw(g);
            }
        }

        // ───────────────────────────────────────────────── layout ─────

        private void LayoutTopic(Graphics g, int width)
        {
            // Both lists are rebuilt from scratch on each layout, so stale closures and links from
            // the previous width or topic are dropped.
            _draw.Clear();
            _links.Clear();

            _y = 0;
            _w = width;

            // ---- page title & intro
            EmitRich(g, "**" + _topic.Title + "**", _fH2, CTitle, 0, _w);
            _y += 4;
            if (!string.IsNullOrEmpty(_topic.Summary))
            {
                EmitRich(g, _topic.Summary, _fBody, CMuted, 0, _w);
                _y += 6;
            }
            // The hairline under the intro advances _y by one pixel, as every hairline does.
            EmitHairline(0, _w);
            _y += 14;

            // ---- blocks
            foreach (HelpBlock block in _topic.Blocks)
            {
                // Kinds without a case add nothing to the page.
                switch (block.Kind)
                {
                    case HelpBlockKind.Section: LaySection(g, block); break;
                    case HelpBlockKind.SubSection: LaySubSection(g, block); break;
                    case HelpBlockKind.Paragraph: LayParagraph(g, block); break;
                    case HelpBlockKind.Bullets: LayBullets(g, block); break;
                    case HelpBlockKind.Steps: LaySteps(g, block); break;
                    case HelpBlockKind.Table: LayTable(g, block); break;
                    case HelpBlockKind.Fields: LayFields(g, block); break;
                    // Each callout kind chooses its label text and accent colour here; Rule uses a
                    // fixed colour, not a theme colour.
                    case HelpBlockKind.Tip: LayCallout(g, block, "TIP", AppTheme.Save); break;
                    case HelpBlockKind.Note: LayCallout(g, block, "NOTE", AppTheme.Accent); break;
                    case HelpBlockKind.Warning: LayCallout(g, block, "CAUTION", AppTheme.Danger); break;
                    case HelpBlockKind.Rule: LayCallout(g, block, "RULE", Color.FromArgb(217, 119, 6)); break;
                    case HelpBlockKind.Divider:
                        _y += 6;
                        EmitHairline(0, _w);
                        _y += 14;
                        break;
                    case HelpBlockKind.Related: LayRelated(g, block); break;
                }
            }

            // The cursor's final position is the total content height.
            _contentHeight = _y;
        }

        /// <summary>
        /// Adds 14 pixels above the heading, then draws an underline capped at 520 pixels wide,
        /// then adds 12 pixels of spacing.
        /// </summary>
        private void LaySection(Graphics g, HelpBlock b)
        {
            _y += 14;
            EmitRich(g, "**" + b.Text + "**", _fH3, CTitle, 0, _w);
            _y += 4;
            EmitHairline(0, Math.Min(_w, 520));
            _y += 12;
        }

        private void LaySubSection(Graphics g, HelpBlock b)
        {
            _y += 10;
            EmitRich(g, "**" + b.Text + "**", _fBold, CText, 0, _w);
            _y += 5;
        }

        private void LayParagraph(Graphics g, HelpBlock b)
        {
            EmitRich(g, b.Text, _fBody, CText, 0, _w);
            _y += 10;
        }

        /// <summary>
        /// Wraps each item 20 pixels in and draws a 5-pixel accent dot at x 6. rowTop is saved
        /// before EmitRich, so the dot lines up with the item's first line rather than its last.
        /// </summary>
        private void LayBullets(Graphics g, HelpBlock b)
        {
            foreach (string item in b.Items)
            {
                int rowTop = _y;
                // text indented past a small accent dot
                EmitRich(g, item, _fBody, CText, 20, _w - 20);
                // The dot sits around the middle of the first text line: half the body font height
                // below the row top, minus 2.
                int dotY = rowTop + _fBody.Height / 2 - 2;
                Color dot = AppTheme.Accent;
                _draw.Add(gg =>
                {
                    // The smoothing mode is saved and restored so that later actions are not drawn
                    // anti-aliased.
                    SmoothingMode sm = gg.SmoothingMode;
                    gg.SmoothingMode = SmoothingMode.AntiAlias;
                    using (var brush = new SolidBrush(dot))
                    {
                        gg.FillEllipse(brush, Off(6, dotY, 5, 5));
                    }
                    gg.SmoothingMode = sm;
                });
                _y += 5;
            }
            _y += 7;
        }

        /// <summary>
        /// Indents the text 32 pixels and draws a 19-pixel numbered accent circle at x 2. For
        /// example, if the body font height were 22, badgeY would be rowTop + 2.
        /// </summary>
        private void LaySteps(Graphics g, HelpBlock b)
        {
            for (int i = 0; i < b.Items.Count; i++)
            {
                int rowTop = _y;
                EmitRich(g, b.Items[i], _fBody, CText, 32, _w - 32);
                // Step numbers are 1-based.
                string num = (i + 1).ToString();
                Color accent = AppTheme.Accent;
                Font fSmall = _fSmall;
                int badgeY = rowTop + (_fBody.Height - 18) / 2;
                _draw.Add(gg =>
                {
                    Rectangle badge = Off(2, badgeY, 19, 19);
                    SmoothingMode sm = gg.SmoothingMode;
                    gg.SmoothingMode = SmoothingMode.AntiAlias;
                    using (var br = new SolidBrush(accent))
                    {
                        gg.FillEllipse(br, badge);
                    }
                    gg.SmoothingMode = sm;
                    TextRenderer.DrawText(gg, num, fSmall, badge, Color.White,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix
                        | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                });
                _y += 8;
            }
            _y += 6;
        }

        /// <summary>
        /// Lays out label/value rows side by side: a bold label column and a wrapped value column
        /// that starts 16 pixels after it, with alternate rows shaded.
        /// </summary>
        private void LayFields(Graphics g, HelpBlock b)
        {
            // The label width is 32% of the content width, clamped to 120..230. For example, _w
            // 600 gives 192, _w 300 gives 96, raised to 120, and _w 900 gives 288, capped at 230.
            int labelW = Math.Max(120, Math.Min(230, (int)(_w * 0.32)));
            int gap = 16;
            int valueX = labelW + gap;
            bool shade = false;

            foreach (string[] row in b.Rows)
            {
                int rowTop = _y;
                // Remembers the draw index, so a stripe can later be slipped in beneath this row's
                // text.
                int drawCheckpoint = _draw.Count;

                int labelBottom = LayoutRich(g, row[0], _fBold, CText, 0, labelW, rowTop);
                // A missing second cell lays out as empty; cells after the second are ignored.
                int valueBottom = LayoutRich(g, row.Length > 1 ? row[1] : string.Empty, _fBody, CText,
                    valueX, _w - valueX, rowTop);
                // The row is as tall as its taller column.
                int rowH = Math.Max(labelBottom, valueBottom) - rowTop;

                if (shade)
                {
                    Color soft = CAltRow;
                    int h = rowH + 10;
                    int w = _w;
                    // Inserting at the checkpoint paints the stripe beneath the text; it reaches 6
                    // pixels past each side and starts 5 pixels above the row.
                    _draw.Insert(drawCheckpoint, gg =>
                    {
                        using (var brush = new SolidBrush(soft))
                        {
                            gg.FillRectangle(brush, Off(-6, rowTop - 5, w + 12, h));
                        }
                    });
                }
                // Shading starts off, so the second, fourth and later even rows get the stripe.
                shade = !shade;
                _y = rowTop + rowH + 10;
            }
            _y += 6;
        }

        private void LayTable(Graphics g, HelpBlock b)
        {
            // The column count is the larger of the header count and the longest row; shorter rows
            // and headers are padded with empty cells. An empty table adds nothing and does not
            // move _y.
            int cols = Math.Max(b.Headers.Count,
                b.Rows.Count > 0 ? b.Rows.Max(r => r.Length) : 0);
            if (cols == 0)
            {
                return;
            }

            // natural column widths (longest cell, rich-markup stripped), capped
            var natural = new int[cols];
            for (int c = 0; c < cols; c++)
            {
                int best = c < b.Headers.Count ? MeasureRich(g, b.Headers[c], _fTblHead) : 0;
                foreach (string[] r in b.Rows)
                {
                    if (c < r.Length)
                    {
                        best = Math.Max(best, MeasureRich(g, r[c], _fBody));
                    }
                }
                // Natural width is the widest cell on one line plus 22 for the 9-pixel insets on
                // each side, capped at 460.
                natural[c] = Math.Min(best + 22, 460);
            }

            int naturalTotal = natural.Sum();
            int avail = _w;
            var widths = new int[cols];
            // Fitting example: natural [100, 200, 80] with avail 500 gives the widest column the
            // 120 spare pixels, making [100, 320, 80]. On a tie, IndexOf picks the first widest
            // column.
            if (naturalTotal <= avail)
            {
                // fits: keep the natural widths and spread the slack into the
                // widest column so the right edge lands on the box border
                int fat = Array.IndexOf(natural, natural.Max());
                for (int c = 0; c < cols; c++) widths[c] = natural[c];
                widths[fat] += avail - naturalTotal;
            }
            else
            {
                // too wide: shrink every column toward an even share, by the
                // same fraction, so narrow columns keep breathing room
                int floor = Math.Min(72, avail / Math.Max(1, cols));
                int slack = 0;
                // Each excess counts as at least 1, which keeps slack above zero so the division
                // below never divides by zero.
                for (int c = 0; c < cols; c++) slack += Math.Max(1, natural[c] - floor);
                int pool = avail - floor * cols;
                if (pool < 0) pool = 0;
                int used = 0;
                for (int c = 0; c < cols; c++)
                {
                    int share = (int)((double)Math.Max(1, natural[c] - floor) / slack * pool);
                    widths[c] = floor + share;
                    used += widths[c];
                }
                // Both branches make the widths sum exactly to _w, so tblW below always equals the
                // content width.
                widths[cols - 1] += avail - used;     // settle rounding on the last column
            }

            // column left edges
            var xs = new int[cols + 1];
            for (int c = 0; c < cols; c++) xs[c + 1] = xs[c] + widths[c];
            int tblW = xs[cols];

            int tableTop = _y;

            // ---- header row
            if (b.Headers.Count > 0)
            {
                int headTop = _y;
                // Header text starts 7 pixels below the row top and is inset 9 pixels on each side
                // of its column.
                int cellTop = _y + 7;
                int after = cellTop;
                int drawAt = _draw.Count;
                for (int c = 0; c < cols; c++)
                {
                    string cell = c < b.Headers.Count ? b.Headers[c] : string.Empty;
                    int cellBottom = LayoutRich(g, cell, _fTblHead, CTitle, xs[c] + 9, widths[c] - 18, cellTop);
                    after = Math.Max(after, cellBottom);
                }
                int headBottom = after + 7;
                Color headBg = CTblHeadBg;
                // The header background goes in at drawAt, beneath the header text already queued,
                // and spans from the row top to 7 pixels below the tallest cell.
                _draw.Insert(drawAt, gg =>
                {
                    using (var brush = new SolidBrush(headBg))
                    {
                        gg.FillRectangle(brush, Off(0, headTop, tblW, headBottom - headTop));
                    }
                });
                _y = headBottom;
                EmitHairline(0, tblW);
            }

            // ---- body rows
            bool shade = false;
            foreach (string[] row in b.Rows)
            {
                int rowTop = _y;
                // Body cells start 6 pixels below the row top; the first column is bold.
                int cellTop = rowTop + 6;
                int rowBottom = cellTop;
                int drawAt = _draw.Count;

                for (int c = 0; c < cols; c++)
                {
                    string val = c < row.Length ? row[c] : string.Empty;
                    int cellBottom = LayoutRich(g, val, c == 0 ? _fBold : _fBody, CText,
                        xs[c] + 9, widths[c] - 18, cellTop);
                    rowBottom = Math.Max(rowBottom, cellBottom);
                }

                if (shade)
                {
                    Color soft = CAltRow;
                    int stripeH = rowBottom - rowTop + 6;
                    // The stripe is inserted beneath the row's text and covers the row down to 6
                    // pixels below its tallest cell.
                    _draw.Insert(drawAt, gg =>
                    {
                        using (var brush = new SolidBrush(soft))
                        {
                            gg.FillRectangle(brush, Off(0, rowTop, tblW, stripeH));
                        }
                    });
                }
                shade = !shade;

                int rowH = rowBottom - rowTop + 6;
                _y = rowTop + rowH;
                EmitHairline(0, tblW);
            }

            int tableBottom = _y;

            // table frame + vertical column separators
            Color border = CBorder;
            int[] xsCopy = (int[])xs.Clone();
            // The frame is queued after every row, so it paints over the header background and the
            // stripes.
            _draw.Add(gg =>
            {
                using (var pen = new Pen(border))
                {
                    // Width and height are reduced by one because DrawRectangle's one-pixel
                    // outline covers the far edge pixel, so this keeps the frame inside tblW.
                    Rectangle box = Off(0, tableTop, tblW - 1, tableBottom - tableTop - 1);
                    gg.DrawRectangle(pen, box);
                    // Only interior edges get separators; the outer edges are covered by the
                    // frame.
                    for (int c = 1; c < xsCopy.Length - 1; c++)
                    {
                        gg.DrawLine(pen, xsCopy[c] + _ox, tableTop + _oy,
                            xsCopy[c] + _ox, tableBottom - 1 + _oy);
                    }
                }
            });
            _y += 16;
        }

        /// <summary>
        /// Draws a tinted box with a 4-pixel accent bar on the left, a small coloured label and the
        /// wrapped body text to the label's right.
        /// </summary>
        private void LayCallout(Graphics g, HelpBlock b, string label, Color accent)
        {
            int padL = 14;
            int padR = 14;
            int padV = 11;
            int gapBelow = 12;
            int barW = 4;
            int top = _y;

            int textX = barW + padL;
            int textW = _w - textX - padR;

            int labelW = TextRenderer.MeasureText(g, label, _fTblHead, new Size(int.MaxValue, int.MaxValue), FlatText).Width;

            int drawCheckpoint = _draw.Count;
            int textTop = top + padV;
            // The label box is one body line high (font height plus 3, the same as LayoutRich's
            // line height), so the vertically centred label lines up with the first body line.
            Rectangle labelRect = new Rectangle(textX, textTop, labelW, _fBody.Height + 3);
            Font labelFont = _fTblHead;
            _draw.Add(gg =>
            {
                TextRenderer.DrawText(gg, label, labelFont, Off(labelRect),
                    accent, TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            });

            // The body starts 8 pixels past the label, and its wrap width shrinks by the same
            // amount.
            int bodyBottom = LayoutRich(g, b.Text, _fBody, CText, textX + labelW + 8, textW - labelW - 8,
                textTop);
            // The box runs from the top to 12 pixels below the last body line, against 11 pixels
            // of padding above.
            int boxH = bodyBottom + gapBelow - top;

            // 9% accent over the card colour gives the fill and 28% gives the border.
            Color soft = Blend(accent, CCard, 0.09f);
            Color edge = Blend(accent, CCard, 0.28f);
            int coreLeft = 0;
            int coreTop = top;
            int coreW = _w;
            int coreH = boxH;

            // Inserted at the checkpoint, so the box, its border and its bar paint beneath the
            // label and body queued after that index.
            _draw.Insert(drawCheckpoint, gg =>
            {
                Rectangle shellRect = Off(coreLeft, coreTop, coreW - 1, coreH - 1);
                using (var brush = new SolidBrush(soft))
                {
                    gg.FillRectangle(brush, shellRect);
                }
                using (var edgePen = new Pen(edge))
                {
                    gg.DrawRectangle(edgePen, shellRect);
                }
                using (var acc = new SolidBrush(accent))
                {
                    gg.FillRectangle(acc, Off(0, top, barW, boxH));
                }
            });

            // Leaves a 12-pixel gap below the box.
            _y = top + boxH + 12;
        }

        private void LayRelated(Graphics g, HelpBlock b)
        {
            // Ids that csHelpContent.ById cannot resolve are dropped. If none resolve, the whole
            // "See also" block, heading included, is omitted.
            var targets = b.Items.Select(id => csHelpContent.ById(id)).Where(t => t != null).ToList();
            if (targets.Count == 0)
            {
                return;
            }

            _y += 10;
            EmitRich(g, "**See also**", _fBold, CText, 0, _w);
            _y += 7;

            foreach (HelpTopic t in targets)
            {
                string text = t.Title;
                // Measured with word wrap at _w - 26, so a long title can take several lines; the
                // hit rectangle then covers all of them.
                Size sz = TextRenderer.MeasureText(g, text, _fBody, new Size(_w - 26, int.MaxValue),
                    TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
                // The rectangle is stored in content coordinates, which HitLink later recovers by
                // removing padding and scroll.
                Rectangle hit = new Rectangle(22, _y, sz.Width, sz.Height);

                Color accent = AppTheme.Accent;
                Font fBody = _fBody;
                string glyph = "\uE76C";     // navigation arrow
                Font fIcon = _fIcon;
                int glyphY = _y - 1;
                _draw.Add(gg =>
                {
                    TextRenderer.DrawText(gg, glyph, fIcon, Off(4, glyphY), accent, FlatText);
                    Rectangle r2 = Off(hit);
                    TextRenderer.DrawText(gg, text, fBody, r2, accent,
                        TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak | TextFormatFlags.NoPadding);
                    using (var pen = new Pen(accent))
                    {
                        // The underline runs along the bottom of the text box, as wide as the
                        // measured text.
                        gg.DrawLine(pen, r2.Left, r2.Bottom - 1, r2.Left + sz.Width, r2.Bottom - 1);
                    }
                });
                // Registration order is also hit-test order, and the first match wins.
                _links.Add(new KeyValuePair<Rectangle, string>(hit, t.Id));
                _y += sz.Height + 7;
            }
            _y += 6;
        }

        // ─────────────────────────────────────────── primitives ─────

        private void EmitHairline(int x, int w)
        {
            Color border = CBorder;
            int lineY = _y;
            _draw.Add(gg =>
            {
                using (var pen = new Pen(border))
                {
                    gg.DrawLine(pen, x + _ox, lineY + _oy, x + w + _ox, lineY + _oy);
                }
            });
            _y += 1;
        }

        /// <summary>
        /// Moves _y to just below the last wrapped line.
        /// </summary>
        private void EmitRich(Graphics g, string markup, Font font, Color color, int x, int w)
        {
            _y = LayoutRich(g, markup, font, color, x, w, _y);
        }

        // --- inline markup ( **bold** and `code` ) ---

        private class Run
        {
            /// <summary>
            /// Text has its markup markers removed; Code selects the chip background and the 8
            /// pixels of extra width.
            /// </summary>
            public string Text;
            public Font Font;
            public bool Code;
        }

        /// <summary>
        /// The match is non-greedy, so "**a** and **b**" yields two bold runs. A marker pair needs
        /// at least one character between the markers, and unpaired markers stay as literal text.
        /// Markup does not nest, and without Singleline a run cannot span a newline.
        /// </summary>
        private static readonly Regex InlineRx =
            new Regex(@"(\*\*.+?\*\*|`.+?`)", RegexOptions.Compiled);

        /// <summary>
        /// Splits markup into plain, bold and code runs. For example, "Press **Save** now" gives
        /// "Press ", "Save" (bold) and " now". Code runs always use _fCode whatever the base font;
        /// null or empty markup gives no runs.
        /// </summary>
        private List<Run> ParseRuns(string markup, Font baseFont)
        {
            var runs = new List<Run>();
            if (string.IsNullOrEmpty(markup))
            {
                return runs;
            }

            Font bold = BoldOf(baseFont);
            int pos = 0;
            foreach (Match m in InlineRx.Matches(markup))
            {
                if (m.Index > pos)
                {
                    runs.Add(new Run { Text = markup.Substring(pos, m.Index - pos), Font = baseFont });
                }
                string token = m.Value;
                if (token.StartsWith("**"))
                {
                    runs.Add(new Run { Text = token.Substring(2, token.Length - 4), Font = bold });
                }
                else
                {
                    runs.Add(new Run { Text = token.Substring(1, token.Length - 2), Font = _fCode, Code = true });
                }
                pos = m.Index + m.Length;
            }
            if (pos < markup.Length)
            {
                runs.Add(new Run { Text = markup.Substring(pos), Font = baseFont });
            }
            return runs;
        }

        /// <summary>
        /// Returns single-line width, with no wrapping, including the same 8-pixel chip allowance
        /// as LayoutRich; the table uses it for natural column widths.
        /// </summary>
        private int MeasureRich(Graphics g, string markup, Font font)
        {
            int w = 0;
            foreach (Run r in ParseRuns(markup, font))
            {
                w += TextRenderer.MeasureText(g, r.Text, r.Font, new Size(int.MaxValue, int.MaxValue), FlatText).Width
                     + (r.Code ? 8 : 0);
            }
            return w;
        }

        // --- the wrapping engine ---
        //
        // Text is split into whitespace-preserving tokens and laid out left to
        // right, wrapping when the next word would overflow the width. Each token
        // keeps its own font & colour and is measured separately.

        private static readonly Regex TokenRx =
            new Regex(@"(\s+|\S+)", RegexOptions.Compiled);

        /// <summary>
        /// Queues one draw action per word and returns the y just below the last line. A word wider
        /// than w is never split; it takes a line of its own and overflows.
        /// </summary>
        private int LayoutRich(Graphics g, string markup, Font font, Color color,
            int x, int w, int top)
        {
            // Wrap width is never below 40 pixels.
            if (w < 40)
            {
                w = 40;
            }

            List<Run> runs = ParseRuns(markup, font);
            if (runs.Count == 0)
            {
                // Empty markup still reserves one font height (not a full line height) so that
                // empty cells keep their rows.
                return top + font.Height;
            }

            int line = 0;
            int baseY = top;
            int lineH = font.Height + 3;

            foreach (Run r in runs)
            {
                foreach (Match m in TokenRx.Matches(r.Text))
                {
                    string word = m.Value;
                    bool space = string.IsNullOrWhiteSpace(word);
                    int tw = TextRenderer.MeasureText(g, word, r.Font, new Size(int.MaxValue, int.MaxValue), FlatText).Width;
                    if (r.Code)
                    {
                        tw += 8;
                    }

                    // Wrapping happens only before a word and never at the start of a line, so
                    // every line holds at least one word.
                    if (!space && line > 0 && line + tw > w)
                    {
                        line = 0;
                        baseY += lineH;
                    }
                    // Whitespace at the start of a wrapped line is dropped, while other whitespace
                    // still advances the line position.
                    if (space && line == 0)
                    {
                        continue;       // never open a line with whitespace
                    }

                    if (!space)
                    {
                        // These values are copied into locals so that each closure keeps its own
                        // position, font and colour.
                        int drawX = x + line;
                        int drawY = baseY;
                        Font runFont = r.Font;
                        bool code = r.Code;
                        // The chip spans the token's full width including the 8-pixel allowance,
                        // starting 1 pixel above the line; its text is inset 4 pixels.
                        Color runBg = CCodeBg;
                        Color runColor = color;
                        int runW = tw;
                        _draw.Add(gg =>
                        {
                            if (code)
                            {
                                using (var chip = new SolidBrush(runBg))
                                {
                                    gg.FillRectangle(chip, Off(drawX, drawY - 1, runW, runFont.Height + 2));
                                }
                                TextRenderer.DrawText(gg, word, runFont, Off(drawX + 4, drawY), runColor, FlatText);
                            }
                            else
                            {
                                TextRenderer.DrawText(gg, word, runFont, Off(drawX, drawY), runColor, FlatText);
                            }
                        });
                    }

                    line += tw;
                }
            }

            return baseY + lineH;
        }

        /// <summary>
        /// Mixes each channel linearly, with alpha as the foreground weight, and returns an opaque
        /// colour. For example, R 200 over R 255 at 0.09 gives 18 + 232.05, which truncates to 250.
        /// </summary>
        private static Color Blend(Color fg, Color bg, float alpha)
        {
            return Color.FromArgb(
                (int)(fg.R * alpha + bg.R * (1 - alpha)),
                (int)(fg.G * alpha + bg.G * (1 - alpha)),
                (int)(fg.B * alpha + bg.B * (1 - alpha)));
        }

        // ─────────────────────────────────────────── input ─────

        private string HitLink(Point pt)
        {
            int cx = pt.X - Padding.Left;
            int cy = pt.Y - (Padding.Top + AutoScrollPosition.Y);
            foreach (KeyValuePair<Rectangle, string> link in _links)
            {
                if (link.Key.Contains(cx, cy))
                {
                    return link.Value;
                }
            }
            return null;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            // Shows the hand cursor only over a registered link.
            Cursor = HitLink(e.Location) != null ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (!Focused)
            {
                Focus();    // so the mouse wheel scrolls this page
            }
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            string target = HitLink(e.Location);
            // The event is raised only when a link is hit and a handler is attached.
            if (target != null && TopicLinkClicked != null)
            {
                TopicLinkClicked(this, target);
            }
        }

        /// <summary>
        /// Forces a full repaint, so every queued action is drawn again with the new scroll offset
        /// in _oy.
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            Invalidate();
        }

        protected override void OnScroll(ScrollEventArgs se)
        {
            base.OnScroll(se);
            // Scroll-bar scrolling repaints too, for the same reason as the wheel.
            Invalidate();
        }
    }
}
