/*
 * Forms one node of a filterable tree that is shown as a flat list. A node's visibility comes from
 * its own inclusion flags and its parent's expansion, and nodes listen to their parent's and
 * children's PropertyChanged to keep those derived flags current. Clicks, user expansions and
 * expansion changes climb Parent links to the root, which raises DescendantClicked,
 * UserExpansionChanged or ExpandedStateChanged. PerformSearch, called on the root, sets every
 * node's inclusion from its title and then expands or collapses branches to match.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Common.Annotations;
using Common.Utilities;
using Xamarin.Forms;

namespace Common.Controls.Tree
{
    using System;

    public class TreeNode : INotifyPropertyChanged
    {
        public bool IsSelectable { get; set; }
        public bool ShowArrowDown => DescendantIncluded && IsExpanded;
        public bool ShowArrowRight => DescendantIncluded && !IsExpanded;
        /// <summary>
        /// A node shows when it matches fully or partly or has a matching descendant, and when its
        /// parent is expanded. Top-level children count the root as expanded.
        /// </summary>
        public bool IsVisible => IsIncluded || DescendantIncluded || IsIncludedPartially ? (Parent == null || Parent.IsTreeRoot || Parent.IsExpanded) : false;
        /// <summary>
        /// The root has depth −1, so its children get depth 0 and no indent, and grandchildren are
        /// indented by 30.
        /// </summary>
        public int Depth => Parent == null ? -1 : Parent.Depth + 1;
        public double IndentWidth => Depth * 30;
        public bool IsTreeRoot => Parent == null;
        public bool IsExpandable => DescendantIncluded || DescendantIncludedPartially;
        public List<TreeNode> Children = new List<TreeNode>();
        public bool AutoExpandSingleChild { get; set; }
        public string CurrentSearchString { get; private set; }
        public ICommand ClickedCommand { get; private set; }
        public ICommand ExpandCommand { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;
        public event EventHandler<TreeNode> DescendantClicked;
        public event EventHandler<TreeNode> ExpandedStateChanged;
        public event EventHandler UserExpansionChanged;
        public event EventHandler SearchUpdated;
        public event EventHandler ResetExpandedStatus;

        private bool _IsExpanded;
        public bool IsExpanded
        {
            get { return _IsExpanded; }
            set
            {
                if (value == _IsExpanded)
                {
                    return;
                }
                _IsExpanded = value;
                OnPropertyChanged();
                OnPropertyChanged(nameof(ShowArrowDown));
                OnPropertyChanged(nameof(ShowArrowRight));
            }
        }

        private bool _IsIncluded = true;
        public bool IsIncluded
        {
            get { return _IsIncluded; }
            set { _IsIncluded = value; OnPropertyChanged(nameof(IsIncluded)); OnPropertyChanged(nameof(IsVisible)); }
        }

        private bool _IsIncludedPartially;
        public bool IsIncludedPartially
        {
            get { return _IsIncludedPartially; }
            set { _IsIncludedPartially = value; OnPropertyChanged(nameof(IsIncludedPartially)); OnPropertyChanged(nameof(IsVisible)); }
        }

        private bool _DescendantIncluded;
        public bool DescendantIncluded
        {
            get { return _DescendantIncluded; }
            set { _DescendantIncluded = value; OnPropertyChanged(nameof(DescendantIncluded)); OnPropertyChanged(nameof(IsVisible)); OnPropertyChanged(nameof(ShowArrowDown)); OnPropertyChanged(nameof(ShowArrowRight)); }
        }

        private bool _DescendantIncludedPartially;
        public bool DescendantIncludedPartially
        {
            get { return _DescendantIncludedPartially; }
            set { _DescendantIncludedPartially = value; OnPropertyChanged(nameof(DescendantIncludedPartially)); OnPropertyChanged(nameof(IsVisible)); OnPropertyChanged(nameof(ShowArrowDown)); OnPropertyChanged(nameof(ShowArrowRight)); }
        }

        private string _Title;
        public string Title
        {
            get { return _Title; }
            set
            {
                if (value == _Title)
                {
                    return;
                }
                _Title = value;
                OnPropertyChanged();
            }
        }

        private int _Id;
        public int ID
        {
            get { return _Id; }
            set
            {
                if (value == _Id)
                {
                    return;
                }
                _Id = value;
                OnPropertyChanged();
            }
        }

        private TreeNode _Parent;
        public TreeNode Parent
        {
            get { return _Parent; }
            set
            {
                _Parent = value;
                // The value must be non-null, because the handler is attached to the new parent
                // right after assignment.
                Parent.PropertyChanged += ParentOnPropertyChanged;
            }
        }

        public TreeNode()
        {
            ClickedCommand = new Command(() => OnClicked());
            ExpandCommand = new Command(OnUserExpand);
        }

        private void ParentOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IsExpanded))
            {
                OnPropertyChanged(nameof(IsVisible));
            }
        }

        public void AddChild(TreeNode child)
        {
            // Parent is set before the child is added so that the child's IsVisible can already
            // read its parent. The recompute makes the arrow flags reflect the new child.
            child.Parent = this;
            child.PropertyChanged += ChildOnPropertyChanged;
            Children.Add(child);
            UpdateDescendantIncluded();
        }

        private void ChildOnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a child's own inclusion flags trigger this, not its descendant flags. For that
            // reason FilterItems recomputes each child after it finishes that child's subtree.
            if (e.PropertyName == nameof(IsIncluded) || e.PropertyName == nameof(IsIncludedPartially))
            {
                UpdateDescendantIncluded();
                OnPropertyChanged(nameof(ShowArrowDown));
                OnPropertyChanged(nameof(ShowArrowRight));
            }
        }

        private void UpdateDescendantIncluded()
        {
            DescendantIncluded =
                Children.Any(x => x.IsIncluded || x.DescendantIncluded);
            DescendantIncludedPartially =
                Children.Any(
                    x => x.IsIncludedPartially || x.DescendantIncludedPartially);
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Every node's own ClickedCommand passes itself as input. A non-selectable node with
        /// matching descendants toggles its own expansion instead of reporting a click. A
        /// selectable node's click climbs to the root, which raises DescendantClicked with the
        /// clicked node.
        /// </summary>
        public void OnClicked(TreeNode input = null)
        {
            input = input ?? this;
            if (!input.IsSelectable)
            {
                if (input.DescendantIncluded)
                {
                    OnUserExpand();
                }

                return;
            }

            if (Parent != null)
            {
                Parent.OnClicked(input);
            }
            else
            {
                DescendantClicked?.Invoke(this, input);
            }
        }

        public void OnExpand()
        {
            OnUserExpand();
        }

        private void OnUserExpand()
        {
            // The toggle is passed on to a sole child when AutoExpandSingleChild is set, so one
            // tap opens or closes both levels. The root then raises UserExpansionChanged.
            var expand = !IsExpanded;
            SetExpanded(expand);
            if (AutoExpandSingleChild && Children.Count == 1)
            {
                Children.First().SetExpanded(expand);
            }

            NotifyUserExpanded();
        }

        private void NotifyUserExpanded()
        {
            if (Parent != null)
            {
                Parent.NotifyUserExpanded();
            }
            else
            {
                UserExpansionChanged?.Invoke(this, null);
            }
        }

        public void SetExpanded(bool value)
        {
            // The root's expansion never changes here, and an unchanged value raises no
            // ExpandedStateChanged.
            if (Parent == null || IsExpanded == value)
            {
                return;
            }

            IsExpanded = value;
            NotifyExpandChanged(this);
        }

        private void NotifyExpandChanged(TreeNode input)
        {
            if (Parent != null)
            {
                Parent.NotifyExpandChanged(input);
            }
            else
            {
                ExpandedStateChanged?.Invoke(this, input);
            }
        }

        public override bool Equals(object obj)
        {
            // Nodes compare by ID only, matching GetHashCode. A null argument gives false, and a
            // non-TreeNode argument throws InvalidCastException from the cast.
            return ((TreeNode) obj)?.ID == ID;
        }

        public override int GetHashCode()
        {
            return ID;
        }

        /// <summary>
        /// A blank or whitespace search collapses every branch and raises ResetExpandedStatus. Any
        /// other text expands exactly the branches that hold a matching descendant. Either way
        /// SearchUpdated fires last, after all flags are set.
        /// </summary>
        public void PerformSearch(string searchText)
        {
            if (Parent != null)
            {
                throw new ArgumentException("Can only be called from root");
            }

            FilterItems(this, searchText);
            if (string.IsNullOrWhiteSpace(searchText))
            {
                ExpandAll(this, false);
                ResetExpandedStatus?.Invoke(this, null);
            }
            else
            {
                ExpandAll(this, true);
            }

            SearchUpdated?.Invoke(this, null);
        }

        private void ExpandAll(TreeNode input, bool expand)
        {
            foreach (var child in input.Children)
            {
                // A child whose subtree has no full match is collapsed, even during a search.
                var effectiveExpand = expand && child.DescendantIncluded;
                child.SetExpanded(effectiveExpand);
                ExpandAll(child, expand);
            }
        }

        private void FilterItems(TreeNode input, string searchString)
        {
            // Each child's flags are set before recursing, because its children read them.
            // UpdateDescendantIncluded runs after the recursion so that it sees the finished
            // subtree.
            input.CurrentSearchString = searchString;
            foreach (var child in input.Children)
            {
                child.IsIncluded = CalbedexUtil.ContainsWords(searchString, child.Title);
                // Nodes below a match are partly included all the way down. For example, if A
                // matches, its non-matching child B is partial, and so is B's child C through B.
                // Top-level nodes are never partial.
                child.IsIncludedPartially = !child.IsIncluded &&
                                            (!child.Parent.IsTreeRoot &&
                                             ((child.Parent?.IsIncluded ?? false) || child.Parent?.IsIncludedPartially == true));

                FilterItems(child, searchString);
                child.UpdateDescendantIncluded();
            }
        }

        /// <summary>
        /// Arrow notifications are raised on the node this is called on, and IsVisible on input.
        /// Because each recursive call passes the child as both, every descendant raises all three.
        /// </summary>
        public void UpdateDisplayAfterChange(TreeNode input = null)
        {
            input = input ?? this;
            OnPropertyChanged(nameof(ShowArrowDown));
            OnPropertyChanged(nameof(ShowArrowRight));
            input.OnPropertyChanged(nameof(IsVisible));
            foreach (TreeNode child in input.Children)
            {
                child.UpdateDisplayAfterChange(child);
            }
        }
    }
}
