using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using System.Collections.Generic;

namespace DevExpress.XtraTreeList
{
    public static class TreeListMultiSelectionExtension
    {
        /// <summary>
        /// returns the selected TreeListNodes in the order they are shown in the TreeList AFTER applying a sort order e.g by AfterSort
        /// </summary>
        public static SortedSet<TreeListNode> Sort(this TreeListMultiSelection selection)
        {
            // Order is fixed when each node is added, so re-sorting the tree afterwards does not
            // reorder this set.
            SortedSet<TreeListNode> sortedNodes = new SortedSet<TreeListNode>(new TreeListByIndex());

            // A null selection gives an empty set, not null.
            if (selection != null)
            {
                foreach (TreeListNode node in selection)
                {
                    sortedNodes.Add(node);
                }
            }

            return sortedNodes;
        }
    }

    class TreeListByIndex : IComparer<TreeListNode>
    {
        /// <summary>
        /// Orders nodes as shown: a parent before its children, and nodes under different parents
        /// by their parents' order; siblings by the index their TreeList reports for each.
        /// </summary>
        public int Compare(TreeListNode x, TreeListNode y)
        {
            int order;
            if (x == y) return 0;
            if (x.Level > y.Level) return (order = Compare(x.ParentNode, y)) != 0 ? order : 1;
            if (x.Level < y.Level) return (order = Compare(x, y.ParentNode)) != 0 ? order : -1;
            if (x.ParentNode != y.ParentNode) return Compare(x.ParentNode, y.ParentNode);
            return x.TreeList.GetNodeIndex(x).CompareTo(y.TreeList.GetNodeIndex(y));
        }
    }
}
