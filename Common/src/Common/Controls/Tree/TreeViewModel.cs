/*
 * Flattens a TreeNode tree into Nodes, the visible nodes in depth-first order, for a list to show.
 * The list is rebuilt whenever the root reports a user expansion or a finished search. If the
 * rebuilt list holds one expandable, collapsed node, that node is expanded, which triggers another
 * rebuild.
 */
using System.Collections.ObjectModel;
using System.Linq;
using Common.ViewModels;
using Xamarin.Forms;

namespace Common.Controls.Tree
{
    using System;

    public class TreeViewModel : ViewModelBase
    {
        private TreeNode _Root;
        private ObservableCollection<TreeNode> _Nodes;

        public TreeNode Root
        {
            get { return _Root; }
            set
            {
                // Handlers are taken off the old root before the swap so that it no longer
                // rebuilds this list. The new root must be non-null, because CreateNodeList reads
                // its Children.
                RemoveRootEventListeners();
                _Root = value;
                AddRootEventListeners();
                CreateNodeList();
            }
        }

        public ObservableCollection<TreeNode> Nodes
        {
            get { return _Nodes; }
            set
            {
                // Only a different collection raises PropertyChanged. UpdateNodeList always passes
                // a new one, so every rebuild notifies the list once.
                if (Equals(value, _Nodes))
                {
                    return;
                }
                _Nodes = value;
                OnPropertyChanged();
            }
        }


        private void AddRootEventListeners()
        {
            if (_Root == null)
            {
                return;
            }

            _Root.UserExpansionChanged += ExpandedStateChanged;
            _Root.SearchUpdated += SearchUpdated;
        }

        private void RemoveRootEventListeners()
        {
            if (_Root == null)
            {
                return;
            }

            _Root.UserExpansionChanged -= ExpandedStateChanged;
            _Root.SearchUpdated -= SearchUpdated;
        }

        private void SearchUpdated(object sender, EventArgs eventArgs)
        {
            UpdateNodeList();
        }

        private void ExpandedStateChanged(object sender, EventArgs eventArgs)
        {
            UpdateNodeList();
        }

        private void UpdateNodeList()
        {
            var newNodeList = new ObservableCollection<TreeNode>();
            CreateNodes(newNodeList, Root.Children);
            Nodes = newNodeList;
            AutoExpandLonelyNode();
        }

        private void CreateNodeList()
        {
            Nodes = new ObservableCollection<TreeNode>();
            CreateNodes(Nodes, Root.Children);
        }

        private void CreateNodes(ObservableCollection<TreeNode> result, System.Collections.Generic.List<TreeNode> input)
        {
            foreach (var child in input)
            {
                // An invisible node's whole subtree is skipped, since its descendants sit under a
                // collapsed or excluded branch.
                if (child.IsVisible)
                {
                    result.Add(child);
                    CreateNodes(result, child.Children);
                }
            }
        }

        private void AutoExpandLonelyNode()
        {
            TreeNode firstNode = Nodes.FirstOrDefault();
            // Acts only when exactly one node is listed and it can be expanded but is not.
            // OnExpand raises UserExpansionChanged, which rebuilds the list with the node's
            // children. The next pass then finds it expanded or sees more than one node, so the
            // chain ends.
            if (Nodes.Count != 1 || firstNode?.IsExpandable != true || firstNode.IsExpanded)
            {
                return;
            }

            firstNode.OnExpand();
        }
    }
}
