// Stand-in for DevExpress WinForms (not the real library): the TreeList's shown rows as printable text.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.XtraPrinting;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList
{
    public partial class TreeList : IPrintable
    {
        /// <summary>The visible columns' captions, then one line per node, children indented under expanded
        /// parents; cells padded to their column's widest text; columns that show images are left out.</summary>
        IEnumerable<string> IPrintable.GetPrintLines()
        {
            var columns = Columns.Where(c => c.Visible).OrderBy(c => c.VisibleIndex).ToList();
            var rows = new List<string[]> { columns.Select(c => c.Caption ?? string.Empty).ToArray() };
            var images = new HashSet<int>();
            void Add(TreeListNodes nodes)
            {
                foreach (var node in nodes)
                {
                    var values = columns.Select(node.GetValue).ToArray();
                    for (int i = 0; i < values.Length; i++) if (values[i] is Image) images.Add(i);
                    var cells = values.Select(v => v is Image ? string.Empty : Convert.ToString(v).Replace('\n', ' ').Replace('\r', ' ')).ToArray();
                    if (cells.Length > 0) cells[0] = new string(' ', 2 * node.Level) + cells[0];
                    rows.Add(cells);
                    if (node.Expanded) Add(node.Nodes);
                }
            }
            Add(Nodes);
            var shown = Enumerable.Range(0, columns.Count).Where(i => !images.Contains(i)).ToList();
            var widths = shown.Select(i => rows.Max(r => r[i].Length)).ToList();
            return rows.Select(r => string.Join("  ", shown.Select((i, k) => r[i].PadRight(widths[k]))).TrimEnd());
        }
    }
}
