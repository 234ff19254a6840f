// Stand-in for the Aga.Controls tree list that 003 and 004 show their tags in; no package registry
// here serves it. A ListView whose rows are the model's nodes; a RowExpander in a row opens and
// closes that node's children. A row binds to its TreeNode: "Tag.Name" and "Name" both reach the
// model object's Name.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Aga.Controls.Tree
{
    public interface ITreeModel
    {
        IEnumerable GetChildren(object parent);
        bool HasChildren(object parent);
    }

    /// <summary>
    /// One visible row: a model object at its depth in the tree. Besides Tag it shows the model
    /// object's own properties, and passes on their change notifications.
    /// </summary>
    public class TreeNode : CustomTypeDescriptor, INotifyPropertyChanged
    {
        internal TreeNode(object tag, int level)
        {
            Tag = tag;
            Level = level;
            if (tag is INotifyPropertyChanged source)
                source.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, e);
        }

        public object Tag { get; }
        public int Level { get; }
        public bool IsExpanded { get; internal set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public override PropertyDescriptorCollection GetProperties() => GetProperties(null);

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            var own = TypeDescriptor.GetProperties(this, attributes, true).Cast<PropertyDescriptor>();
            var tag = Tag == null ? Enumerable.Empty<PropertyDescriptor>() : TypeDescriptor.GetProperties(Tag, attributes).Cast<PropertyDescriptor>();
            return new PropertyDescriptorCollection(own.Concat(tag.Where(p => own.All(o => o.Name != p.Name))).ToArray());
        }

        public override object GetPropertyOwner(PropertyDescriptor pd) => pd.ComponentType.IsInstanceOfType(this) ? this : Tag;
    }

    public class TreeList : ListView
    {
        private readonly ObservableCollection<TreeNode> _rows = new ObservableCollection<TreeNode>();
        private ITreeModel _model;

        public TreeList()
        {
            ItemsSource = _rows;
        }

        /// <summary>
        /// Setting a model shows its top level, collapsed.
        /// </summary>
        public ITreeModel Model
        {
            get => _model;
            set
            {
                _model = value;
                _rows.Clear();
                if (value != null)
                    AddChildren(null, 0, 0);
            }
        }

        internal bool HasChildren(TreeNode node) => _model != null && _model.HasChildren(node.Tag);

        internal void SetExpanded(TreeNode node, bool expanded)
        {
            if (node.IsExpanded == expanded)
                return;
            node.IsExpanded = expanded;
            var index = _rows.IndexOf(node) + 1;
            if (expanded)
                AddChildren(node.Tag, node.Level + 1, index);
            else
                while (index < _rows.Count && _rows[index].Level > node.Level)
                    _rows.RemoveAt(index);
        }

        private void AddChildren(object parent, int level, int index)
        {
            foreach (var child in _model.GetChildren(parent))
                _rows.Insert(index++, new TreeNode(child, level));
        }
    }

    /// <summary>
    /// The open / close box of a row, indented by the row's depth and hidden for a leaf.
    /// </summary>
    public class RowExpander : ToggleButton
    {
        public RowExpander()
        {
            Width = 16;
            Loaded += (s, e) => Update();
        }

        private (TreeList, TreeNode) Row()
        {
            DependencyObject item = this;
            while (item != null && !(item is ListViewItem))
                item = VisualTreeHelper.GetParent(item);
            var tree = ItemsControl.ItemsControlFromItemContainer(item) as TreeList;
            return (tree, tree?.ItemContainerGenerator.ItemFromContainer(item) as TreeNode);
        }

        private void Update()
        {
            var (tree, node) = Row();
            if (node == null)
                return;
            Margin = new Thickness(node.Level * 16, 0, 0, 0);
            Visibility = tree.HasChildren(node) ? Visibility.Visible : Visibility.Hidden;
            IsChecked = node.IsExpanded;
            Content = node.IsExpanded ? "-" : "+";
        }

        protected override void OnClick()
        {
            base.OnClick();
            var (tree, node) = Row();
            if (node == null)
                return;
            tree.SetExpanded(node, IsChecked == true);
            Update();
        }
    }
}
