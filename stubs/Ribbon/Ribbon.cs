// Stand-in for the open-source WinForms Ribbon library that the import programs' forms are built
// on; no package registry here serves it. Only what the programs touch is here, and the ribbon is
// shown with ordinary WinForms controls: each tab is a tab page, each panel a group box, and each
// item a button, label, text box, combo box or check box that a user can see and click.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms
{
    public enum RibbonOrbStyle { Office_2007, Office_2010, Office_2013 }

    public enum RibbonTheme { Normal, Blue, Black, Green, Purple }

    /// <summary>
    /// Colours the ribbon paints with.
    /// </summary>
    public class RibbonProfesionalRendererColorTable
    {
        public Color RibbonBackground { get; set; } = SystemColors.Control;
        public Color PanelBackground { get; set; } = SystemColors.Control;
        public Color Text { get; set; } = SystemColors.ControlText;
    }

    /// <summary>
    /// The colour table used by every ribbon; setting it repaints them.
    /// </summary>
    public static class Theme
    {
        private static RibbonProfesionalRendererColorTable _colorTable = new RibbonProfesionalRendererColorTable();

        internal static event EventHandler ColorTableChanged;

        public static RibbonProfesionalRendererColorTable ColorTable
        {
            get => _colorTable;
            set
            {
                _colorTable = value;
                ColorTableChanged?.Invoke(null, EventArgs.Empty);
            }
        }
    }

    public class RibbonForm : Form
    {
    }

    public class RibbonOrbDropDown
    {
        /// <summary>
        /// OrbDropDown's values are only stored; nothing is shown for them here, whereas the
        /// library draws an orb menu from them.
        /// </summary>
        public int BorderRoundness { get; set; }
        public Point Location { get; set; }
        public string Name { get; set; }
        public Size Size { get; set; }
        public int TabIndex { get; set; }
    }

    public class RibbonQuickAccessToolbar
    {
        /// <summary>
        /// Only stored; no toolbar is shown here, whereas the library shows or hides its quick
        /// access toolbar by this flag.
        /// </summary>
        public bool Visible { get; set; }
    }

    /// <summary>
    /// Docked on top of its form; minimized it shows only the tab headers.
    /// </summary>
    public class Ribbon : Control
    {
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private bool _minimized;

        public Ribbon()
        {
            Dock = DockStyle.Top;
            Height = 120;
            Controls.Add(_tabs);
            Tabs = new RibbonCollection<RibbonTab>(tab => _tabs.TabPages.Add(tab.Page), tab => _tabs.TabPages.Remove(tab.Page));
            Theme.ColorTableChanged += (s, e) => ApplyTheme();
        }

        public bool Minimized
        {
            get => _minimized;
            set
            {
                _minimized = value;
                Height = value ? _tabs.ItemSize.Height + 4 : 120;
            }
        }

        public RibbonOrbDropDown OrbDropDown { get; } = new RibbonOrbDropDown();
        /// <summary>
        /// OrbImage, OrbStyle and OrbVisible are only stored, and no orb is drawn here; the library
        /// paints the orb button from them.
        /// </summary>
        public Image OrbImage { get; set; }
        public RibbonOrbStyle OrbStyle { get; set; }
        public bool OrbVisible { get; set; }
        public RibbonQuickAccessToolbar QuickAcessToolbar { get; } = new RibbonQuickAccessToolbar();

        public Font RibbonTabFont
        {
            get => _tabs.Font;
            set => _tabs.Font = value;
        }

        public RibbonCollection<RibbonTab> Tabs { get; }
        public Padding TabsMargin { get; set; }
        public RibbonTheme ThemeColor { get; set; }

        private void ApplyTheme()
        {
            BackColor = Theme.ColorTable.RibbonBackground;
            foreach (var tab in Tabs)
            {
                tab.Page.BackColor = Theme.ColorTable.RibbonBackground;
                foreach (var panel in tab.Panels)
                {
                    panel.Box.BackColor = Theme.ColorTable.PanelBackground;
                    panel.Box.ForeColor = Theme.ColorTable.Text;
                }
            }
        }
    }

    /// <summary>
    /// A collection that tells its owner of each item added or removed.
    /// </summary>
    public class RibbonCollection<T> : Collection<T>
    {
        private readonly Action<T> _added;
        private readonly Action<T> _removed;

        public RibbonCollection(Action<T> added, Action<T> removed)
        {
            _added = added;
            _removed = removed;
        }

        protected override void InsertItem(int index, T item)
        {
            base.InsertItem(index, item);
            _added(item);
        }

        protected override void RemoveItem(int index)
        {
            var item = this[index];
            base.RemoveItem(index);
            _removed(item);
        }

        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveItem(Count - 1);
        }
    }

    public class RibbonItemCollection : RibbonCollection<RibbonItem>
    {
        public RibbonItemCollection(Action<RibbonItem> added, Action<RibbonItem> removed) : base(added, removed)
        {
        }
    }

    public class RibbonTab
    {
        internal readonly TabPage Page = new TabPage();
        private readonly FlowLayoutPanel _flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };

        public RibbonTab()
        {
            Page.Controls.Add(_flow);
            Panels = new RibbonCollection<RibbonPanel>(panel => _flow.Controls.Add(panel.Box), panel => _flow.Controls.Remove(panel.Box));
        }

        public string Text
        {
            get => Page.Text;
            set => Page.Text = value;
        }

        public RibbonCollection<RibbonPanel> Panels { get; }
    }

    public class RibbonPanel
    {
        internal readonly GroupBox Box = new GroupBox();
        private readonly ItemFlow _flow = new ItemFlow { FlowDirection = FlowDirection.TopDown, Location = new Point(3, 16), Height = 66 };

        public RibbonPanel()
        {
            Box.Controls.Add(_flow);
            _flow.SizeChanged += (s, e) => Box.Size = new Size(_flow.Right + 3, 84);
            Items = new RibbonItemCollection(item => _flow.Controls.Add(item.Control), item => _flow.Controls.Remove(item.Control));
        }

        public string Text
        {
            get => Box.Text;
            set => Box.Text = value;
        }

        public RibbonItemCollection Items { get; }

        /// <summary>
        /// Items run down in columns of two; the panel is as wide as its columns.
        /// </summary>
        private class ItemFlow : FlowLayoutPanel
        {
            protected override void OnLayout(LayoutEventArgs e)
            {
                base.OnLayout(e);
                var width = 0;
                foreach (Control item in Controls)
                    width = Math.Max(width, item.Right + item.Margin.Right);
                if (width != Width)
                    Width = width;
            }
        }

        /// <summary>
        /// Both flags are only stored, and no corner button appears on the group box; the library
        /// shows the panel's small "more" button by them.
        /// </summary>
        public bool ButtonMoreEnabled { get; set; }
        public bool ButtonMoreVisible { get; set; }

        public bool Enabled
        {
            get => Box.Enabled;
            set => Box.Enabled = value;
        }
    }

    /// <summary>
    /// An item shown by one WinForms control; Text and Enabled are the control's.
    /// </summary>
    public abstract class RibbonItem
    {
        public enum RibbonItemTextAlignment { Left, Center, Right }

        private readonly ToolTip _toolTip = new ToolTip();
        private string _toolTipTitle;

        internal Control Control { get; }

        protected RibbonItem(Control control)
        {
            Control = control;
            Control.Click += (s, e) => OnClick(e);
        }

        public virtual string Text
        {
            get => Control.Text;
            set => Control.Text = value;
        }

        public object Tag { get; set; }

        public bool Enabled
        {
            get => Control.Enabled;
            set => Control.Enabled = value;
        }

        /// <summary>
        /// Only stored and drawn by no control here, unlike the library, which paints an item's
        /// image; on a button only SmallImage reaches the screen.
        /// </summary>
        public Image Image { get; set; }

        public string ToolTipTitle
        {
            get => _toolTipTitle;
            set
            {
                _toolTipTitle = value;
                // The title becomes the whole tooltip text here; the library shows it as the
                // tooltip's heading above a separate text.
                _toolTip.SetToolTip(Control, value);
            }
        }

        public RibbonItemTextAlignment TextAlignment { get; set; }

        public event EventHandler Click;

        protected virtual void OnClick(EventArgs e)
        {
            Click?.Invoke(this, e);
        }

        public override string ToString() => Text;
    }

    public class RibbonButton : RibbonItem
    {
        public RibbonButton() : base(new Button { AutoSize = true, TextImageRelation = TextImageRelation.ImageAboveText })
        {
        }

        public Image SmallImage
        {
            get => ((Button) Control).Image;
            set => ((Button) Control).Image = value;
        }
    }

    public class RibbonLabel : RibbonItem
    {
        public RibbonLabel() : base(new Label { AutoSize = true })
        {
        }
    }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem item)
        {
            Item = item;
        }

        public RibbonItem Item { get; }
    }

    /// <summary>
    /// A caption and a text box; each change of TextBoxText raises TextBoxTextChanged.
    /// </summary>
    public class RibbonTextBox : RibbonItem
    {
        private readonly Label _caption = new Label { AutoSize = true, Anchor = AnchorStyles.Left };
        protected readonly Control Box;

        public RibbonTextBox() : this(new TextBox { Width = 120 })
        {
        }

        protected RibbonTextBox(Control box) : base(new FlowLayoutPanel { AutoSize = true, WrapContents = false })
        {
            Box = box;
            Control.Controls.Add(_caption);
            Control.Controls.Add(Box);
            Box.TextChanged += (s, e) => OnBoxTextChanged();
        }

        protected virtual void OnBoxTextChanged()
        {
            TextBoxTextChanged?.Invoke(this, EventArgs.Empty);
        }

        public override string Text
        {
            get => _caption.Text;
            set => _caption.Text = value;
        }

        public string TextBoxText
        {
            get => Box.Text;
            set => Box.Text = value;
        }

        public event EventHandler TextBoxTextChanged;
    }

    /// <summary>
    /// A combo box over DropDownItems. Choosing an item sets SelectedItem, which sets TextBoxText,
    /// and then raises DropDownItemClicked.
    /// </summary>
    public class RibbonComboBox : RibbonTextBox
    {
        public delegate void RibbonItemEventHandler(object sender, RibbonItemEventArgs e);

        private RibbonItem _selectedItem;

        public RibbonComboBox() : base(new ComboBox { Width = 120 })
        {
            var combo = (ComboBox) Box;
            DropDownItems = new RibbonItemCollection(item => combo.Items.Add(item), item => combo.Items.Remove(item));
            combo.DropDown += (s, e) => RefreshItems();
            combo.KeyPress += (s, e) => e.Handled = !AllowTextEdit;
            combo.SelectionChangeCommitted += (s, e) =>
            {
                if (!(combo.SelectedItem is RibbonItem item))
                    return;
                SelectedItem = item;
                DropDownItemClicked?.Invoke(this, new RibbonItemEventArgs(item));
            };
        }

        /// <summary>
        /// A chosen item is SelectedItem before TextBoxTextChanged is raised for its text.
        /// </summary>
        protected override void OnBoxTextChanged()
        {
            if (((ComboBox) Box).SelectedItem is RibbonItem item && item.Text == Box.Text)
                _selectedItem = item;
            base.OnBoxTextChanged();
        }

        public bool AllowTextEdit { get; set; } = true;
        /// <summary>
        /// Only stored; no icon bar is drawn beside the list.
        /// </summary>
        public bool DrawIconsBar { get; set; }
        public RibbonItemCollection DropDownItems { get; }

        public RibbonItem SelectedItem
        {
            get => _selectedItem;
            set
            {
                RefreshItems();
                _selectedItem = value;
                TextBoxText = value?.Text ?? "";
            }
        }

        /// <summary>
        /// Item texts may be set after the items are added, so the list is refreshed before use.
        /// </summary>
        private void RefreshItems()
        {
            var combo = (ComboBox) Box;
            for (var i = 0; i < combo.Items.Count; i++)
                combo.Items[i] = DropDownItems[i];
        }

        public event RibbonItemEventHandler DropDownItemClicked;
    }

    public class RibbonCheckBox : RibbonItem
    {
        public RibbonCheckBox() : base(new CheckBox { AutoSize = true })
        {
            ((CheckBox) Control).CheckedChanged += (s, e) => CheckBoxCheckChanged?.Invoke(this, e);
        }

        public bool Checked
        {
            get => ((CheckBox) Control).Checked;
            set => ((CheckBox) Control).Checked = value;
        }

        public event EventHandler CheckBoxCheckChanged;
    }
}
