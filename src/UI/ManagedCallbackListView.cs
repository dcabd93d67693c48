using System;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Drawing.Printing;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

namespace ElleLix.HistClient.Util.UI
{
    #region Delegates

    /// <summary>
    /// Event hanlder to query client for ListViewItem at index.
    /// </summary>
    /// <param name="index">Index of ListViewItem (starting at 0).</param>
    /// <param name="item">ListViewItem at index.</param>
    public delegate void QueryItemHandler(int index, out ListViewItem item);

    /// <summary>
    /// Event handler to query for item icon.
    /// </summary>
    /// <param name="item">The item.</param>
    /// <param name="subitem">The subitem.</param>
    /// <param name="imageIndex">Index of the image.</param>
    public delegate void QueryItemImageHandler(int item, int subitem, out Int32 imageIndex);

    /// <summary>
    /// Event handler to query client for item indent
    /// </summary>
    /// <param name="item">Item Index</param>
    /// <param name="itemIndent">Indent</param>
    public delegate void QueryItemIndentHandler(int item, out Int32 itemIndent);

    /// <summary>
    /// Event handler to query for Item text.
    /// </summary>
    /// <param name="item">Item index.</param>
    /// <param name="subitem">Subitem index.</param>
    /// <param name="text">Text value to be retrieved.</param>
    public delegate void QueryItemTextHandler(int item, int subitem, out String text);

    /// <summary>
    /// Event handler to query for object to use for drag/drop.
    /// </summary>
    /// <param name="index">Index of item.</param>
    /// <param name="draggedItems">Object given to DoDragDrop method when performing the drag drop behavior. Be sure to update the DataTransfer property with the proper value.</param>
    public delegate void QueryDragItemsHandler(int index, out object draggedItems);

    /// <summary>
    /// Event handler to query for item matching supplied criteria.
    /// </summary>
    public delegate Int32 QueryFindItemDelegate(int startIndex, String startsWith);
    /// <summary>
    /// Event handler announcing new called caches.
    /// </summary>
    public delegate void QueryCacheHintHandler(int from, int to);

    #endregion

}
