/*
 * Helpers for a TreeList: they find a screen point from which to open a popup menu for the focused
 * cell, and they read two non-public members through reflection. The reflection readers return
 * false or 0 when the tree is null or disposed, or when the member cannot be read, so those values
 * also stand for "unknown".
 */
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace VelriFen {
    public class TreeListHelper {
        /// <summary>
        /// Chooses the first visible point in this order: bottom-left of the focused cell,
        /// bottom-left of the focused row, top-left of the rows area, then the tree's client
        /// origin. Throws only on a null tree.
        /// </summary>
        public static Point CalcPopupMenuPosition(TreeList tree) {
            if (tree == null) {
                throw new ArgumentNullException("tree");
            }

            var viewInfo = tree.ViewInfo;
            if (viewInfo != null) {
                var focusedNode = tree.FocusedNode;
                if (focusedNode != null) {
                    var rowInfo = viewInfo.RowsInfo[focusedNode];
                    if (rowInfo != null) {
                        // IntersectsWith lets a row that is only partly scrolled into view still
                        // count as visible.
                        if (rowInfo.Bounds.IntersectsWith(viewInfo.ViewRects.Rows)) {
                            var focusedColumn = tree.FocusedColumn;
                            if (focusedColumn != null) {
                                var cellInfo = rowInfo[focusedColumn];
                                if (cellInfo != null) {
                                    if (cellInfo.Bounds.IntersectsWith(viewInfo.ViewRects.Rows)) {
                                        return tree.PointToScreen(new Point(cellInfo.Bounds.Left, cellInfo.Bounds.Bottom));
                                    }
                                }
                            }

                            return tree.PointToScreen(new Point(rowInfo.Bounds.Left, rowInfo.Bounds.Bottom));
                        }
                    }
                }

                return tree.PointToScreen(new Point(viewInfo.ViewRects.Rows.Left, viewInfo.ViewRects.Rows.Top));
            }

            return tree.PointToScreen(Point.Empty);
        }

        /// <summary>
        /// If the property is absent, GetProperty returns null, and the NullReferenceException that
        /// follows is caught and turned into false.
        /// </summary>
        public static bool IsUnboundLoad(TreeList tree) {
            if (tree == null || tree.IsDisposed) return false;
            try {
                return (bool)tree.GetType().GetProperty("IsUnboundLoad", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tree, null);
            }
            catch { }
            return false;
        }

        /// <summary>
        /// Returns 0 both when the field reads 0 and when it cannot be read, so callers cannot tell
        /// these cases apart.
        /// </summary>
        public static int UnboundLoadCounter(TreeList tree) {
            if (tree == null || tree.IsDisposed) return 0;
            try {
                return (int)tree.GetType().GetField("lockUnbound", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(tree);
            }
            catch { }
            return 0;
        }
    }
}
