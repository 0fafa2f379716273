/*
 * A table view that can rebuild its root from the same sections and keeps a per-column width map
 * keyed by column index.
 */
using System;
using System.Collections.Generic;
using Xamarin.Forms;

namespace StudioMobile {
    #region Variables
    public class SwTableView : TableView {
        public BindableProperty ShowSeparatorProperty = BindableProperty.Create(nameof(ShowSeparator), typeof(Boolean), typeof(SwTableView), false);
        public bool ShowSeparator { get { return (bool)GetValue(ShowSeparatorProperty); } set { SetValue(ShowSeparatorProperty, value); } }
        /// <summary>
        /// Copies the existing sections in their original order into a new TableRoot, so Root is
        /// replaced even though its content is unchanged.
        /// </summary>
        public void refreshAll() {
            TableRoot tableroot = new TableRoot();
            foreach (TableSection s in Root) {
                tableroot.Add(s);
            }
            Root = tableroot;
        }
        public Dictionary<int, double> dictColumnWidth = new Dictionary<int, double>();
        /// <summary>
        /// Inserts a new entry or overwrites an existing width; the latest call for an index wins.
        /// </summary>
        public void SetColumnWidth(int columnIndex, double width) {
            if (dictColumnWidth.ContainsKey(columnIndex)) {
                dictColumnWidth[columnIndex] = width;
            } else {
                dictColumnWidth.Add(columnIndex, width);
            }
        }
    }
    #endregion
}
