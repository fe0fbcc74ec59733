/*
 * Holds a tree root and an IsItemSelected flag for a selection screen and raises change
 * notifications for both; disposal runs an empty search on the tree.
 */
using Common.Controls.Tree;
using Common.Utilities;
using Common.ViewModels;

namespace FM.Common.ViewModels
{
    public class SelectTreeItemViewModel : ViewModelBase
    {
        public TreeNode Tree
        {
            get { return _Tree; }
            set
            {
                if (Equals(_Tree, value)) return;
                _Tree = value;
                OnPropertyChanged();
            }
        }

        public bool IsItemSelected
        {
            get => _IsItemSelected;
            set
            {
                if (_IsItemSelected == value) return;
                _IsItemSelected = value;
                OnPropertyChanged();
            }
        }

        public SelectTreeItemViewModel(TreeNode root)
        {
            Tree = root;
        }

        public SelectTreeItemViewModel()
        {
        }

        /// <summary>
        /// Requires Tree to be set: after the parameterless constructor with no later assignment,
        /// Tree is null and this throws NullReferenceException.
        /// </summary>
        public override void DisposeViewModel()
        {
            Tree.PerformSearch("");
        }

        private TreeNode _Tree;
        private bool _IsItemSelected;
    }
}
