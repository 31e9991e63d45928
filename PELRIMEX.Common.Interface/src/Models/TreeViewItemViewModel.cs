/*
 * Base node of a lazily filled tree. A node created with lazy loading gets one shared placeholder
 * child; the first time IsExpanded is set, the placeholder is removed and LoadChildren, which
 * subclasses override, adds the real children. Expanding a node also expands each ancestor up to
 * the root. Refresh clears the children and loads them again, without the placeholder.
 */
using System.Collections.ObjectModel;

namespace PELRIMEX.Common.Interface.Models
{
    /// <summary>
    /// A node of the catalogue tree. Children load on first expansion; until then a placeholder
    /// child lets the tree show the expander.
    /// </summary>
    public class TreeViewItemViewModel : AModelAncestor
    {
        /// <summary>
        /// One static instance shared by every node, which HasDummyChild finds by reference. The
        /// private constructor builds it, so it has no parent and no placeholder of its own.
        /// </summary>
        private static readonly TreeViewItemViewModel DummyChild = new TreeViewItemViewModel();
        private bool _bIsExpanded;
        private bool _bIsSelected;

        private TreeViewItemViewModel()
        {
            Children = new ObservableCollection<TreeViewItemViewModel>();
        }

        protected TreeViewItemViewModel(TreeViewItemViewModel objParent, bool bLazyLoadChildren)
        {
            Parent = objParent;
            Children = new ObservableCollection<TreeViewItemViewModel>();
            if (bLazyLoadChildren)
            {
                Children.Add(DummyChild);
            }
        }

        public ObservableCollection<TreeViewItemViewModel> Children { get; private set; }
        public TreeViewItemViewModel Parent { get; private set; }

        public bool HasDummyChild
        {
            get { return Children.Count == 1 && Children[0] == DummyChild; }
        }

        public bool IsExpanded
        {
            get { return _bIsExpanded; }
            set
            {
                if (value != _bIsExpanded)
                {
                    _bIsExpanded = value;
                    FirePropertyChanged("IsExpanded");
                }
                // Runs on every set, even when the value did not change, so setting true again
                // still walks up and expands the ancestors.
                if (_bIsExpanded && Parent != null)
                {
                    Parent.IsExpanded = true;
                }
                // Loading runs on any set while the placeholder is present, setting false
                // included. It runs only once, because the placeholder is removed first.
                if (HasDummyChild)
                {
                    Children.Remove(DummyChild);
                    LoadChildren();
                }
            }
        }

        public bool IsSelected
        {
            get { return _bIsSelected; }
            set
            {
                if (value != _bIsSelected)
                {
                    _bIsSelected = value;
                    FirePropertyChanged("IsSelected");
                }
            }
        }

        protected virtual void LoadChildren()
        {
        }

        /// <summary>
        /// Reads the children again from the location.
        /// </summary>
        public virtual void Refresh()
        {
            Children.Clear();
            LoadChildren();
        }
    }
}
