/*
 * Implements the in-app help window as a single reusable form: a static entry point creates it or
 * brings it forward, then always opens a topic through Navigate. Topics come from csHelpContent
 * and feed two views: BuildTree groups them by category into an owner-drawn TreeView, and Navigate
 * shows one in the HelpContentView and records it in a browser-style history list. The tree and
 * the navigation logic call each other: selecting a leaf navigates, and navigating selects the
 * matching leaf, so _suppressTreeEvent marks the spans where selection changes come from code.
 * Colors are read from AppTheme whenever ApplyTheme or a paint handler runs, and a theme change
 * repaints the open window.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using BraraVel.Logic;
using BraraVel.Logic.Help;
using BraraVel.View.Help;

namespace BraraVel
{
    /// <summary>
    /// In-app help and user guide. Single-instance modeless window: left a searchable table of
    /// contents, right a read-only document viewer with Back/Forward history, breadcrumb,
    /// in-document topic links, copy-topic and ESC-to-close. Colors resolve through
    /// AppTheme so the Light/Dark toggle restyles every panel live.
    /// </summary>
    public partial class FormHelp : Form
    {
        // ------------------------------------------------------------- singleton
        private static FormHelp _instance;

        /// <summary>Shows the help window, opened on <paramref name="topicId"/> (or
        /// the welcome page). Safe to call repeatedly - it never spawns a second copy.</summary>
        public static void ShowHelp(string topicId = null)
        {
            // A form that was closed but is still referenced reports IsDisposed, so it counts as
            // absent here just like a null field.
            if (_instance == null || _instance.IsDisposed)
            {
                _instance = new FormHelp();
                // Clearing the field on close makes the next call build a new window instead of
                // reusing a disposed one.
                _instance.FormClosed += (s, e) => _instance = null;
                csFormHelper.ShowCentered(_instance);
            }
            else
            {
                // Show and BringToFront do not restore a minimized window, so its state is reset
                // first.
                if (_instance.WindowState == FormWindowState.Minimized)
                    _instance.WindowState = FormWindowState.Normal;
                _instance.Show();
                _instance.BringToFront();
                _instance.Activate();
            }
            // This runs for both new and reused windows. A null or empty id opens "welcome".
            // Re-opening the topic already on screen adds no duplicate history entry, because
            // Navigate checks the current history slot.
            _instance.Navigate(string.IsNullOrEmpty(topicId) ? "welcome" : topicId, pushHistory: true);
        }

        // ------------------------------------------------------------ theme colors
        private static Color ClrPageBg   => AppTheme.PageBg;
        /// <summary>
        /// These properties read AppTheme on every access, so paint code that runs after a theme
        /// switch picks up the new palette without caching.
        /// </summary>
        private static Color ClrCard     => AppTheme.CardBg;
        private static Color ClrBorder   => AppTheme.Border;
        private static Color ClrText     => AppTheme.TextPrimary;
        private static Color ClrMuted    => AppTheme.TextMuted;
        private static Color ClrAccent   => AppTheme.Accent;
        // The TOC is one continuous list - no boxes or stripes between rows, just a hairline
        // divider; that clean list is the whole feel of the left pane. The fills follow the
        // theme, as the text drawn on them does; the selection is a faint accent over the card.
        private static Color ClrRowHover  => AppTheme.PageBg;
        /// <summary>
        /// An alpha of 30 lets the card color show through, so the selection reads as a light tint
        /// of the accent rather than a solid block.
        /// </summary>
        private static Color ClrRowSelect => Color.FromArgb(30, AppTheme.Accent);
        // --- custom tree renderer state ---
        private static Color ClrSearchBg   => AppTheme.PageBg;
        /// <summary>
        /// Fonts are created once per form and reused by every DrawNode call, so owner drawing does
        /// not allocate a font per row.
        /// </summary>
        private readonly Font _fCatNode        = new Font("Segoe UI", 8f, FontStyle.Bold);
        private readonly Font _fTopicNode      = new Font("Segoe UI", 9f, FontStyle.Regular);
        private readonly Font _fTopicNodeSel   = new Font("Segoe UI", 9f, FontStyle.Bold);
        private readonly Font _fChevron        = AppTheme.IconFont(7f);
        // ------------------------------------------------------------- controls
        private Panel pnlHeader, pnlToolbar, pnlBody, pnlLeftCard, pnlGap, pnlRightCard,
                      pnlLeftHead, pnlSearchBox, pnlTreeHost;
        /// <summary>
        /// lblResultInfo also serves as the status line: CopyCurrentTopic writes into it, and the
        /// next BuildTree overwrites it.
        /// </summary>
        private Label lblTitle, lblSubtitle, lblBreadcrumb, lblSearchIcon, lblResultInfo;
        private TextBox txtSearch;
        private TreeView tvTopics;
        private Button btnBack, btnForward, btnCopy, btnExpand, btnClose;
        /// <summary>
        /// HelpContentView renders the topic body and raises TopicLinkClicked with a topic id when
        /// an in-document link is followed.
        /// </summary>
        private HelpContentView viewer;

        // ----------------------------------------------------------------- state
        private readonly List<string> _history = new List<string>();
        /// <summary>
        /// A value of -1 means nothing has been shown yet. Otherwise it indexes _history, and
        /// entries after it form the Forward trail.
        /// </summary>
        private int _historyIndex = -1;          // index of the page currently shown
        /// <summary>
        /// Set while code changes the tree's selection or expansion, so Tree_AfterSelect does not
        /// treat that change as a user choice and navigate again.
        /// </summary>
        private bool _suppressTreeEvent;
        /// <summary>
        /// The id of the topic on screen. BuildTree and ToggleExpand use it to put the highlight
        /// back on the right row.
        /// </summary>
        private string _currentId;
        /// <summary>
        /// Owner drawing replaces the native hot-tracking, so the hovered row is tracked here and
        /// painted by Tree_DrawNode.
        /// </summary>
        private TreeNode _hoverNode;             // row under the mouse (custom hover)

        /// <summary>
        /// Order matters: the controls must exist before BuildTree fills them and before ApplyTheme
        /// colors them. BuildTree(null) shows the full list; _currentId is still null, so no row is
        /// selected yet.
        /// </summary>
        public FormHelp()
        {
            InitializeComponent();
            // An empty catch drops any failure to load the icon resource, and the form keeps its
            // default icon.
            try { Icon = Properties.Resources.Valvivel_Software_Scheduler_ICO_2; } catch { }

            BuildUI();
            BuildTree(null);
            ApplyTheme();

            // ThemeChanged is subscribed through the type name, so the handler is attached to a
            // static event. The matching unsubscribe on close stops that event from holding this
            // form and calling into its disposed controls.
            AppTheme.ThemeChanged += OnThemeChanged;
            FormClosed += (s, e) => AppTheme.ThemeChanged -= OnThemeChanged;
        }

        /// <summary>
        /// The viewer keeps its own colors, so it is refreshed separately after the form's panels
        /// are recolored.
        /// </summary>
        private void OnThemeChanged(object sender, EventArgs e)
        {
            ApplyTheme();
            viewer.RefreshTheme();
        }

        /// <summary>
        /// Builds every control in code. Docking is applied starting from the control added last,
        /// so each Controls.Add sequence below adds the fill region first and the edge panels after
        /// it.
        /// </summary>
        private void BuildUI()
        {
            // ---- header band ---------------------------------------------------
            pnlHeader = new Panel { Dock = DockStyle.Top, Height = 54, Padding = new Padding(18, 0, 18, 0) };
            lblTitle = new Label
            {
                AutoSize = true, UseMnemonic = false,
                Font = new Font("Segoe UI", 11f, FontStyle.Bold),
                Text = "Help & User Guide",
                Location = new Point(18, 9)
            };
            lblSubtitle = new Label
            {
                AutoSize = true, UseMnemonic = false, Font = new Font("Segoe UI", 8.25f),
                Text = "Every screen explained - what it does, how to use it, and the rules behind the numbers.",
                Location = new Point(20, 31)
            };
            pnlHeader.Controls.Add(lblTitle);
            pnlHeader.Controls.Add(lblSubtitle);

            // ---- toolbar: history + breadcrumb on the left, actions on the right
            pnlToolbar = new Panel { Dock = DockStyle.Top, Height = 46 };
            pnlToolbar.Paint += Toolbar_Paint;

            // WinForms' Dock=Left fills full-width panels before the Right ones, so the
            // history controls would claim the whole toolbar and squeeze the actions off.
            // Two explicitly sized panels side by side is the robust layout.
            FlowLayoutPanel pnlNav = new FlowLayoutPanel
            {
                Dock = DockStyle.Left, Size = new Size(560, 46),
                FlowDirection = FlowDirection.LeftToRight, WrapContents = false,
                Padding = new Padding(14, 9, 0, 0), BackColor = Color.Transparent
            };
            // The arrow characters are plain text in the button caption, not icon-font glyphs.
            btnBack    = MakeToolButton("←  Back", 84);
            btnForward = MakeToolButton("Forward  →", 94);
            lblBreadcrumb = new Label
            {
                AutoSize = false, UseMnemonic = false, Size = new Size(330, 28),
                TextAlign = ContentAlignment.MiddleLeft,
                Font = new Font("Segoe UI", 8.5f, FontStyle.Bold),
                Margin = new Padding(12, 0, 0, 0),
                Text = string.Empty
            };
            btnBack.Click    += (s, e) => GoBack();
            btnForward.Click += (s, e) => GoForward();
            pnlNav.Controls.Add(btnBack);
            pnlNav.Controls.Add(btnForward);
            pnlNav.Controls.Add(lblBreadcrumb);

            FlowLayoutPanel pnlActions = new FlowLayoutPanel
            {
                Dock = DockStyle.Right, Size = new Size(320, 46),
                FlowDirection = FlowDirection.RightToLeft, WrapContents = false,
                Padding = new Padding(0, 9, 14, 0), BackColor = Color.Transparent
            };
            btnClose = MakeToolButton("Close", 68);
            btnClose.Click += (s, e) => Close();
            btnCopy = MakeToolButton("Copy topic", 96);
            btnCopy.Click += (s, e) => CopyCurrentTopic();
            btnExpand = MakeToolButton("Expand all", 96);
            btnExpand.Click += (s, e) => ToggleExpand();
            pnlActions.Controls.Add(btnClose);
            pnlActions.Controls.Add(btnCopy);
            pnlActions.Controls.Add(btnExpand);

            pnlToolbar.Controls.Add(pnlNav);
            pnlToolbar.Controls.Add(pnlActions);

            // ---- body: TOC card on the left, viewer card on the right ---------
            pnlBody = new Panel { Dock = DockStyle.Fill, Padding = new Padding(10) };

            pnlRightCard = new Panel { Dock = DockStyle.Fill, Padding = new Padding(1) };
            pnlRightCard.Paint += Card_Paint;
            viewer = new HelpContentView { Dock = DockStyle.Fill };
            // Links inside a topic push history like a normal navigation, so Back returns to the
            // topic that held the link.
            viewer.TopicLinkClicked += (s, id) => Navigate(id, true);
            pnlRightCard.Controls.Add(viewer);

            pnlGap = new Panel { Dock = DockStyle.Left, Width = 10 };

            pnlLeftCard = new Panel { Dock = DockStyle.Left, Size = new Size(288, 400) };
            pnlLeftCard.Paint += Card_Paint;
            // Layout inside the left card: search box (top), then the filter result count,
            // then the tree (it is the "list" the user browses).
            pnlTreeHost = new Panel { Dock = DockStyle.Fill, Padding = new Padding(7, 2, 7, 8) };
            // With the system expanders, lines and plus/minus boxes turned off,
            // Tree_NodeMouseClick and Tree_DrawNode provide the section toggling and the chevrons
            // instead.
            tvTopics = new TreeView
            {
                Dock = DockStyle.Fill, BorderStyle = BorderStyle.None,
                HideSelection = false, ShowLines = false, ShowPlusMinus = false, ShowRootLines = false,
                FullRowSelect = true, ItemHeight = 28, Indent = 12, ShowNodeToolTips = true,
                DrawMode = TreeViewDrawMode.OwnerDrawAll,   // custom chevrons / hover / selection
                Font = new Font("Segoe UI", 9f)
            };
            tvTopics.DrawNode += Tree_DrawNode;
            tvTopics.AfterSelect += Tree_AfterSelect;
            tvTopics.NodeMouseClick += Tree_NodeMouseClick;
            tvTopics.MouseMove += Tree_MouseMove;
            tvTopics.MouseLeave += (s, e) => SetHoverNode(null);
            // Expanding or collapsing changes the chevron of the category row, so the whole tree
            // is repainted.
            tvTopics.AfterExpand += (s, e) => tvTopics.Invalidate();
            tvTopics.AfterCollapse += (s, e) => tvTopics.Invalidate();
            // The Expand all / Collapse all label follows the sections' state, whether a rebuild,
            // a click on a section or the button itself opened or closed them.
            TreeViewEventHandler relabel = (s, e) => btnExpand.Text =
                tvTopics.Nodes.Cast<TreeNode>().Any(n => !n.IsExpanded) ? "Expand all" : "Collapse all";
            // Each category expand or collapse, including those done inside BuildTree and
            // SelectNodeFor, recomputes the label: it shows "Expand all" while any top-level
            // category is still collapsed.
            tvTopics.AfterExpand += relabel;
            tvTopics.AfterCollapse += relabel;
            pnlTreeHost.Controls.Add(tvTopics);

            // Inside this panel the search box is added after the result label, so it docks at the
            // top first and the label sits directly below it.
            pnlLeftHead = new Panel { Dock = DockStyle.Top, Height = 74, Padding = new Padding(12, 12, 12, 0) };
            // Filter hint below the box ("4 topics found" / "30 topics · 6 sections")
            lblResultInfo = new Label
            {
                Dock = DockStyle.Top, Height = 22, UseMnemonic = false,
                Font = new Font("Segoe UI", 7.75f, FontStyle.Bold),
                TextAlign = ContentAlignment.MiddleLeft,
                Text = string.Empty
            };

            // Search box: icon + borderless textbox inside a panel-drawn border
            pnlSearchBox = new Panel { Dock = DockStyle.Top, Height = 28, Padding = new Padding(0, 5, 6, 0) };
            pnlSearchBox.Paint += SearchBox_Paint;
            lblSearchIcon = new Label
            {
                AutoSize = false, Size = new Size(24, 21), Dock = DockStyle.Left,
                TextAlign = ContentAlignment.MiddleCenter,
                Font = AppTheme.IconFont(8.5f),
                Text = "\uE721"   // Segoe MDL2: Search
            };
            txtSearch = new TextBox
            {
                Dock = DockStyle.Fill, BorderStyle = BorderStyle.None,
                Font = new Font("Segoe UI", 9f),
                Margin = new Padding(0)
            };
            // Every keystroke rebuilds the tree from scratch. Clearing the box rebuilds the full,
            // unfiltered list.
            txtSearch.TextChanged += (s, e) => BuildTree(txtSearch.Text);
            txtSearch.KeyDown += TxtSearch_KeyDown;
            // The textbox is added before the icon, so the icon docks left first and the textbox
            // fills the remaining width.
            pnlSearchBox.Controls.Add(txtSearch);
            pnlSearchBox.Controls.Add(lblSearchIcon);

            pnlLeftHead.Controls.Add(lblResultInfo);
            pnlLeftHead.Controls.Add(pnlSearchBox);

            // The header is added after the tree host, so it takes the top of the card and the
            // tree fills what is left.
            pnlLeftCard.Controls.Add(pnlTreeHost);
            pnlLeftCard.Controls.Add(pnlLeftHead);

            // The left card is added last, so it docks first. The gap panel then docks beside it,
            // and the right card fills the remaining space.
            pnlBody.Controls.Add(pnlRightCard);
            pnlBody.Controls.Add(pnlGap);
            pnlBody.Controls.Add(pnlLeftCard);

            // The header is added last, so it docks at the very top, the toolbar sits below it,
            // and the body fills the rest.
            Controls.Add(pnlBody);
            Controls.Add(pnlToolbar);
            Controls.Add(pnlHeader);
        }

        /// <summary>
        /// The toolbar is mouse-only (TabStop is off), and UseMnemonic is off so an ampersand in a
        /// caption prints as-is. The buttons get their colors from ApplyTheme, not here.
        /// </summary>
        private Button MakeToolButton(string text, int width)
        {
            return new Button
            {
                Text = text,
                Size = new Size(width, 27),
                FlatStyle = FlatStyle.Flat,
                Font = new Font("Segoe UI", 8.5f),
                Cursor = Cursors.Hand,
                UseVisualStyleBackColor = false,
                UseMnemonic = false,
                Margin = new Padding(0, 0, 8, 0),
                TabStop = false,
                FlatAppearance = { BorderSize = 1 }
            };
        }

        // ---------------------------------------------------------------- theme
        private void ApplyTheme()
        {
            // Colors are pushed onto every panel and control explicitly, because each one was
            // given its own BackColor and does not inherit from its parent.
            BackColor = ClrPageBg;
            AppTheme.ApplyPageHeader(pnlHeader, lblTitle, lblSubtitle);

            pnlToolbar.BackColor = ClrCard;
            lblBreadcrumb.BackColor = ClrCard;
            lblBreadcrumb.ForeColor = ClrMuted;

            // Covers all five toolbar buttons. Their fore colors are set again by
            // UpdateHistoryButtons whenever the history state changes.
            foreach (Button b in new[] { btnBack, btnForward, btnCopy, btnExpand, btnClose })
            {
                b.BackColor = ClrCard;
                b.ForeColor = ClrText;
                b.FlatAppearance.BorderColor = Color.FromArgb(0xE0, 0xE4, 0xEE);
                b.FlatAppearance.MouseOverBackColor = ClrRowHover;
            }

            pnlBody.BackColor = ClrPageBg;
            pnlGap.BackColor = ClrPageBg;

            pnlLeftCard.BackColor = ClrCard;
            pnlLeftHead.BackColor = ClrCard;
            pnlTreeHost.BackColor = ClrCard;
            pnlSearchBox.BackColor = ClrSearchBg;
            txtSearch.BackColor = ClrSearchBg;
            txtSearch.ForeColor = ClrText;
            lblSearchIcon.BackColor = ClrSearchBg;
            lblSearchIcon.ForeColor = ClrMuted;
            lblResultInfo.BackColor = ClrCard;
            lblResultInfo.ForeColor = ClrAccent;
            tvTopics.BackColor = ClrCard;          // ShowLines is off - no connector strips
            tvTopics.ForeColor = ClrText;

            pnlRightCard.BackColor = ClrCard;
            viewer.BackColor = ClrCard;

            // The borders and the tree are drawn by custom paint code that reads colors at paint
            // time, so those surfaces are invalidated to repaint with the new palette.
            pnlToolbar.Invalidate();
            pnlLeftCard.Invalidate();
            pnlRightCard.Invalidate();
            pnlSearchBox.Invalidate();
            tvTopics.Invalidate();
        }

        /// <summary>
        /// Draws only a bottom hairline. Drawing at Height - 1 keeps the line inside the client
        /// area.
        /// </summary>
        private void Toolbar_Paint(object sender, PaintEventArgs e)
        {
            Panel p = (Panel)sender;
            using (Pen bd = new Pen(ClrBorder))
                e.Graphics.DrawLine(bd, 0, p.Height - 1, p.Width, p.Height - 1);
        }

        /// <summary>
        /// Width - 1 and Height - 1 are needed because DrawRectangle draws one pixel past the given
        /// size, which would clip the right and bottom edges. The card's Padding(1) keeps child
        /// controls off the border.
        /// </summary>
        private void Card_Paint(object sender, PaintEventArgs e)
        {
            Panel p = (Panel)sender;
            using (Pen bd = new Pen(ClrBorder))
                e.Graphics.DrawRectangle(bd, 0, 0, p.Width - 1, p.Height - 1);
        }

        private void SearchBox_Paint(object sender, PaintEventArgs e)
        {
            Panel p = (Panel)sender;
            using (Pen bd = new Pen(Color.FromArgb(0xE0, 0xE4, 0xEE)))
                e.Graphics.DrawRectangle(bd, 0, 0, p.Width - 1, p.Height - 1);
        }

        // ------------------------------------------------------------- TOC tree
        private void BuildTree(string filter)
        {
            // Clearing and re-adding nodes changes the selection, which would otherwise raise
            // AfterSelect and navigate. The finally block resets the flag even if building the
            // tree throws.
            _suppressTreeEvent = true;
            tvTopics.BeginUpdate();
            try
            {
                tvTopics.Nodes.Clear();
                // The cleared nodes are gone, so a stale hover reference would never match again.
                _hoverNode = null;

                bool filtering = !string.IsNullOrWhiteSpace(filter);
                // csHelpContent.Search supplies the match order for filtered results. The
                // unfiltered list keeps the order of All().
                List<HelpTopic> topics = filtering ? csHelpContent.Search(filter)
                                                   : csHelpContent.All().ToList();

                // The unfiltered hint counts the whole catalog and its categories. Example: 30
                // topics in 6 categories gives "30 topics  ·  6 sections". A filtered search with
                // one hit gives "1 topic found".
                if (filtering)
                    lblResultInfo.Text = topics.Count == 0
                        ? "No topic matches - try another word."
                        : topics.Count + (topics.Count == 1 ? " topic found" : " topics found");
                else
                    lblResultInfo.Text = csHelpContent.All().Count() + " topics  ·  "
                                         + csHelpContent.Categories().Count() + " sections";

                // Distinct keeps first-appearance order, so sections appear in the order their
                // first topic comes in the list. A category that has no matching topic gets no row
                // at all.
                foreach (string cat in topics.Select(t => t.Category).Distinct())
                {
                    TreeNode parent = new TreeNode(cat) { Tag = null };   // category rows carry no topic id
                    foreach (HelpTopic t in topics.Where(x => x.Category == cat))
                    {
                        // The topic id in Tag is how the rest of the form tells a leaf from a
                        // category row and which topic it opens.
                        TreeNode node = new TreeNode(t.Title) { Tag = t.Id, ToolTipText = t.Summary };
                        parent.Nodes.Add(node);
                    }
                    tvTopics.Nodes.Add(parent);
                }

                // Search results are fully expanded so every hit is visible. The plain list opens
                // only its first section.
                if (filtering) tvTopics.ExpandAll();
                else if (tvTopics.Nodes.Count > 0) tvTopics.Nodes[0].Expand(); // open on the first category

                // If the current topic is filtered out, nothing is found and the tree is left
                // without a selection.
                SelectNodeFor(_currentId);   // keep the current page highlighted after a rebuild
            }
            finally
            {
                tvTopics.EndUpdate();
                _suppressTreeEvent = false;
            }
        }

        /// <summary>
        /// The same test as the relabel handler decides the direction: any collapsed category means
        /// expand all, otherwise collapse all.
        /// </summary>
        private void ToggleExpand()
        {
            bool expandAll = tvTopics.Nodes.Cast<TreeNode>().Any(n => !n.IsExpanded);
            _suppressTreeEvent = true;
            if (expandAll) { tvTopics.ExpandAll(); btnExpand.Text = "Collapse all"; }
            else { tvTopics.CollapseAll(); btnExpand.Text = "Expand all"; }
            _suppressTreeEvent = false;
            // Collapsing hides the current leaf. SelectNodeFor re-expands that topic's section and
            // selects it again, so the open page stays visible in the list. This call runs after
            // the flag is cleared.
            SelectNodeFor(_currentId);
        }

        private void SetHoverNode(TreeNode n)
        {
            // Only a real change of hovered row triggers a repaint, so moving within one row does
            // not redraw the tree.
            if (ReferenceEquals(_hoverNode, n)) return;
            _hoverNode = n;
            tvTopics.Invalidate();
        }

        private void Tree_MouseMove(object sender, MouseEventArgs e)
        {
            // GetNodeAt returns null over the empty area below the last row, which clears the
            // hover and resets the cursor.
            TreeNode n = tvTopics.GetNodeAt(e.Location);
            SetHoverNode(n);
            tvTopics.Cursor = n != null ? Cursors.Hand : Cursors.Default;
        }

        /// <summary>Owner-draw: card-colored rows, barely-there category divider, hover/selection
        /// fills, and our own chevrons (the system ones are what made the panel look OS-default).</summary>
        private void Tree_DrawNode(object sender, DrawTreeNodeEventArgs e)
        {
            // With OwnerDrawAll, every pixel of each row is painted here.
            e.DrawDefault = false;
            Graphics g = e.Graphics;

            bool isCat  = e.Node.Tag == null;   // category rows carry no topic id
            // Only topic rows can show as selected. A category that holds the native selection is
            // drawn like any other category.
            bool isSel  = !isCat && ReferenceEquals(e.Node, tvTopics.SelectedNode);
            // Selection wins over hover, so a hovered selected row keeps the selection tint.
            bool isHover = ReferenceEquals(e.Node, _hoverNode) && !isSel;
            int w = tvTopics.ClientSize.Width;

            // 1) clean list surface - no boxes, no zebra stripes; every row is painted in the
            //    card color. Only hover/selection feedback differs.
            using (SolidBrush bgBrush = new SolidBrush(ClrCard))
                g.FillRectangle(bgBrush, new Rectangle(0, e.Bounds.Top, w, e.Bounds.Height));

            // 2) hover / selection fills
            int rowLeft = isCat ? 0 : 8;
            // Topic rows start 8px in, and 6px are left on the right. Math.Max stops the width
            // from going negative when the tree is narrower than that, for example a 10px width
            // with rowLeft 8.
            Rectangle rowR = new Rectangle(rowLeft, e.Bounds.Top,
                                           Math.Max(0, w - rowLeft - 6), e.Bounds.Height);
            if (isSel)
            {
                using (SolidBrush selB = new SolidBrush(ClrRowSelect))
                    g.FillRectangle(selB, rowR);
                using (SolidBrush bar = new SolidBrush(ClrAccent))
                    g.FillRectangle(bar, rowR.Left, rowR.Top + 3, 3, rowR.Height - 6);   // accent bar
            }
            else if (isHover)
            {
                using (SolidBrush hoB = new SolidBrush(ClrRowHover))
                    g.FillRectangle(hoB, rowR);
            }

            if (isCat)
            {
                // category-to-category divider, faint, inset from both edges
                if (e.Node.PrevNode != null)
                {
                    // PrevNode is null for the first category, so no divider is drawn above the
                    // top of the list.
                    using (Pen sep = new Pen(ClrBorder))
                        g.DrawLine(sep, 6, e.Bounds.Top, tvTopics.ClientSize.Width - 8, e.Bounds.Top);
                }

                // categories: tiny muted chevron + uppercase section label (own colors -
                // the selected-row teal must not bleed into the category label)
                string chev = e.Node.IsExpanded ? "\uE70D" : "\uE76C";
                // The glyph depends on IsExpanded, so the AfterExpand and AfterCollapse
                // invalidation is what updates it.
                TextRenderer.DrawText(g, chev, _fChevron,
                    new Rectangle(8, e.Bounds.Top, 14, e.Bounds.Height), ClrMuted,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
                // Topic text starts at x=26, past the chevron column that category labels use at 8
                // to 22, which gives the visual indent instead of the tree's Indent.
                TextRenderer.DrawText(g, e.Node.Text.ToUpperInvariant(), _fCatNode,
                    new Rectangle(24, e.Bounds.Top, tvTopics.ClientSize.Width - 30, e.Bounds.Height), ClrMuted,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
            else
            {
                // topics: title
                Font font = isSel ? _fTopicNodeSel : _fTopicNode;
                Color color = isSel ? ClrAccent : ClrText;
                TextRenderer.DrawText(g, e.Node.Text, font,
                    new Rectangle(26, e.Bounds.Top, tvTopics.ClientSize.Width - 32, e.Bounds.Height), color,
                    TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPadding);
            }
        }

        /// <summary>Categories toggle on click, exactly like the native expander they replace.</summary>
        private void Tree_NodeMouseClick(object sender, TreeNodeMouseClickEventArgs e)
        {
            // A null Tag marks a category. Toggle stands in for the hidden plus/minus box. Leaves
            // are left to the normal selection path.
            if (e.Node != null && e.Node.Tag == null)
                e.Node.Toggle();
        }

        private void Tree_AfterSelect(object sender, TreeViewEventArgs e)
        {
            // Selections made by BuildTree, Navigate or ToggleExpand return here. Only user
            // choices navigate.
            if (_suppressTreeEvent) return;
            // A category row has a null Tag, so selecting one just changes the highlight without
            // navigating.
            string id = e.Node != null ? e.Node.Tag as string : null;
            if (!string.IsNullOrEmpty(id))
                Navigate(id, true);
            // Navigate focuses the viewer; arrow-key browsing keeps the focus in the tree.
            if (e.Action == TreeViewAction.ByKeyboard)
                tvTopics.Focus();
        }

        /// <summary>
        /// Scans only two levels, categories and their leaves, and stops at the first leaf with
        /// that id.
        /// </summary>
        private void SelectNodeFor(string topicId)
        {
            if (string.IsNullOrEmpty(topicId)) return;
            foreach (TreeNode cat in tvTopics.Nodes)
                foreach (TreeNode leaf in cat.Nodes)
                    if ((leaf.Tag as string) == topicId)
                    {
                        // The category is expanded first so that EnsureVisible can scroll to the
                        // leaf, which would be hidden inside a collapsed section.
                        cat.Expand();
                        tvTopics.SelectedNode = leaf;
                        leaf.EnsureVisible();
                        return;
                    }
        }

        // ----------------------------------------------------------- navigation
        /// <summary>Opens a topic. pushHistory=false is used by Back/Forward so they
        /// replay the existing trail instead of growing it.</summary>
        public void Navigate(string topicId, bool pushHistory)
        {
            // Any unknown id, including null, falls back to the welcome topic. If that is also
            // missing, the method returns and leaves the page, breadcrumb and history as they
            // were.
            HelpTopic t = csHelpContent.ById(topicId) ?? csHelpContent.ById("welcome");
            if (t == null) return;

            _currentId = t.Id;
            viewer.SetTopic(t);
            // The breadcrumb is taken from the resolved topic, so it names the fallback page when
            // an unknown id was requested.
            lblBreadcrumb.Text = t.Category + "   ›   " + t.Title;

            if (pushHistory)
            {
                // going somewhere new after a Back discards the forward trail (browser behavior)
                bool alreadyHere = _historyIndex >= 0 && _historyIndex < _history.Count
                                   && _history[_historyIndex] == t.Id;
                // Example: history [a, b, c] at index 0 after two Backs, then opening d.
                // RemoveRange(1, 2) drops b and c, d is appended, and the result is [a, d] with
                // index 1.
                if (!alreadyHere)
                {
                    if (_historyIndex < _history.Count - 1)
                        _history.RemoveRange(_historyIndex + 1, _history.Count - _historyIndex - 1);
                    _history.Add(t.Id);
                    _historyIndex = _history.Count - 1;
                }
            }

            // Setting SelectedNode raises AfterSelect. Without the flag, that event would call
            // Navigate again while this call is still running.
            _suppressTreeEvent = true;
            SelectNodeFor(t.Id);
            _suppressTreeEvent = false;

            UpdateHistoryButtons();
            // Focus moves to the viewer so it can be scrolled from the keyboard right away.
            // Tree_AfterSelect moves it back for arrow-key browsing.
            viewer.Focus();
        }

        /// <summary>
        /// The index moves before the call, and pushHistory is false, so the trail is walked
        /// without being changed.
        /// </summary>
        private void GoBack()
        {
            if (_historyIndex <= 0) return;
            _historyIndex--;
            Navigate(_history[_historyIndex], false);
        }

        /// <summary>
        /// At the last entry there is nothing forward to go to. This covers the empty history too,
        /// since -1 is not less than -1.
        /// </summary>
        private void GoForward()
        {
            if (_historyIndex >= _history.Count - 1) return;
            _historyIndex++;
            Navigate(_history[_historyIndex], false);
        }

        private void UpdateHistoryButtons()
        {
            btnBack.Enabled = _historyIndex > 0;
            // The check for index >= 0 keeps Forward disabled before anything has been shown.
            btnForward.Enabled = _historyIndex >= 0 && _historyIndex < _history.Count - 1;
            // The muted fore color is set by hand to show the disabled state, since these flat
            // buttons use custom colors.
            btnBack.ForeColor = btnBack.Enabled ? ClrText : ClrMuted;
            btnForward.ForeColor = btnForward.Enabled ? ClrText : ClrMuted;
        }

        private void CopyCurrentTopic()
        {
            HelpTopic t = csHelpContent.ById(_currentId);
            if (t == null) return;
            try
            {
                // The clipboard holds the topic's plain-text rendering, not the formatted view. A
                // clipboard failure is swallowed and no confirmation is shown.
                Clipboard.SetText(t.ToPlainText());
                lblResultInfo.Text = "Topic copied to clipboard.";
            }
            catch { }
        }

        private void TxtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter opens the first leaf of the first non-empty category, which is the top row the
            // user sees in the filtered list. An empty result does nothing.
            if (e.KeyCode == Keys.Return)
            {
                // jump to the first matching topic
                foreach (TreeNode cat in tvTopics.Nodes)
                    if (cat.Nodes.Count > 0)
                    {
                        Navigate(cat.Nodes[0].Tag as string, true);
                        e.Handled = true;
                        return;
                    }
            }
            else if (e.KeyCode == Keys.Down)
            {
                // Down arrow moves focus into the tree so the results can be browsed with the
                // arrow keys.
                tvTopics.Focus();
                e.Handled = true;
            }
        }

        /// <summary>
        /// ProcessCmdKey runs before the focused control sees the key, so these shortcuts work
        /// whether focus is in the search box, the tree or the viewer.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (keyData == (Keys.Control | Keys.F))
            {
                txtSearch.Focus();
                txtSearch.SelectAll();
                return true;
            }
            // The first Escape in a non-empty search box only clears it, which also rebuilds the
            // full list. Another Escape, or one pressed anywhere else, closes the window.
            if (keyData == Keys.Escape)
            {
                if (txtSearch.Focused && txtSearch.Text.Length > 0) { txtSearch.Clear(); return true; }
                Close();
                return true;
            }
            if (keyData == (Keys.Alt | Keys.Left))  { GoBack(); return true; }
            if (keyData == (Keys.Alt | Keys.Right)) { GoForward(); return true; }
            // F1 is swallowed here so pressing it while the help window is active does nothing
            // further.
            if (keyData == Keys.F1) return true;   // already here
            return base.ProcessCmdKey(ref msg, keyData);
        }
    }
}
