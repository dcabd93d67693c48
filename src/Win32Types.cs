using System;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Text length request information
    /// </summary>
    internal struct GETTEXTLENGTHEX
    {
        public int uiFlags;
        public int uiCodePage;
    }

    /// <summary>
    /// List view display information
    /// </summary>
    internal struct LVDISPINFO
    {
        /// <summary>
        /// The header must stay first so a WM_NOTIFY lParam can be read as either NMHDR or this
        /// struct; field order follows the native layout.
        /// </summary>
        public NMHDR hdr;
        public LVITEM item;
    }

    /// <summary>
    /// List view item, in the native LVITEM layout
    /// </summary>
    internal struct LVITEM
    {
        public uint mask;
        public int iItem;
        public int iSubItem;
        public uint state;
        public uint stateMask;
        public IntPtr pszText;
        public int cchTextMax;
        public int iImage;
        public IntPtr lParam;
        public int iIndent;
        public int iGroupId;
        public uint cColumns;
        public IntPtr puColumns;
    }

    /// <summary>
    /// List view find information
    /// </summary>
    internal struct LVFINDINFO
    {
        public uint flags;
        public IntPtr psz;
        public uint lParam;
        private POINT pt;
        public uint vkDirection;
    }

    /// <summary>
    /// Notification message header
    /// </summary>
    internal struct NMHDR
    {
        public IntPtr hwndFrom;
        public int idFrom;
        public int code;
    }

    /// <summary>
    /// List view cache hint notification
    /// </summary>
    internal struct NMLVCACHEHINT
    {
        /// <summary>
        /// iFrom and iTo bound the run of item indexes the list view is about to request, which
        /// lets a cache be filled ahead of the per-item queries.
        /// </summary>
        public NMHDR hdr;
        public int iFrom;
        public int iTo;
    }

    /// <summary>
    /// List view find item notification
    /// </summary>
    internal struct NMLVFINDITEM
    {
        public NMHDR hdr;
        public int iStart;
        public LVFINDINFO lvfi;
    }

    /// <summary>
    /// Point
    /// </summary>
    internal struct POINT
    {
        private int x;
        private int y;
    }

    /// <summary>
    /// Rectangle
    /// </summary>
    internal struct RECT
    {
        internal int left;
        internal int top;
        internal int right;
        internal int bottom;
    }

    /// <summary>
    /// List view next item flags
    /// </summary>
    internal enum LVNI
    {
        /// <summary>
        /// ABOVE, BELOW, TOLEFT and TORIGHT are direction bits that can be ORed with the state bits
        /// below 256, for example SELECTED | BELOW = 514.
        /// </summary>
        ALL = 0,
        FOCUSED = 1,
        SELECTED = 2,
        CUT = 4,
        DROPHILITED = 8,
        ABOVE = 256,
        BELOW = 512,
        TOLEFT = 1024,
        TORIGHT = 2048
    }

    /// <summary>
    /// List view callback mask
    /// </summary>
    [Flags]
    internal enum ListViewCallBackMask : uint
    {
        LVIS_FOCUSED = 1u,
        LVIS_SELECTED = 2u,
        LVIS_CUT = 4u,
        LVIS_DROPHILITED = 8u,
        LVIS_GLOW = 16u,
        LVIS_ACTIVATING = 32u,
        /// <summary>
        /// The overlay mask 3840 is 0x0F00 (bits 8 to 11), and the state image mask 61440 is 0xF000
        /// (bits 12 to 15). They hold image indexes rather than single flags.
        /// </summary>
        LVIS_OVERLAYMASK = 3840u,
        LVIS_STATEIMAGEMASK = 61440u
    }

    /// <summary>
    /// List view item mask
    /// </summary>
    internal enum ListViewItemMask : short
    {
        LVIF_TEXT = 1,
        LVIF_IMAGE = 2,
        LVIF_PARAM = 4,
        LVIF_STATE = 8,
        LVIF_INDENT = 16,
        LVIF_NORECOMPUTE = 2048,
        LVIF_GROUPID = 256,
        LVIF_COLUMNS = 512
    }

    /// <summary>
    /// List view messages
    /// </summary>
    internal enum ListViewMessages
    {
        /// <summary>
        /// Each message id is LVM_FIRST plus an offset, for example LVM_GETITEMCOUNT = 4096 + 4.
        /// The entries are not in numeric order.
        /// </summary>
        LVM_FIRST = 4096,
        LVM_GETITEMCOUNT = 4100,
        LVM_SETCALLBACKMASK = 4107,
        LVM_ENSUREVISIBLE = 4115,
        LVM_GETNEXTITEM = 4108,
        LVM_GETCOUNTPERPAGE = 4136,
        LVM_SETITEMSTATE = 4139,
        LVM_GETITEMSTATE = 4140,
        LVM_SETITEMCOUNT = 4143,
        LVM_GETSUBITEMRECT = 4152,
        LVM_GETCOLUMNORDERARRAY = 4155,
        LVM_SETCOLUMNORDERARRAY = 4154
    }

    /// <summary>
    /// List view notifications
    /// </summary>
    internal enum ListViewNotices
    {
        /// <summary>
        /// Notification codes count down from LVN_FIRST toward LVN_LAST, for example
        /// LVN_GETDISPINFOW = -100 - 77. The A and W codes differ, so handlers must match the
        /// variant the control sends.
        /// </summary>
        LVN_FIRST = -100,
        LVN_LAST = -199,
        LVN_BEGINDRAG = -109,
        LVN_BEGINRDRAG = -111,
        LVN_GETDISPINFOA = -150,
        LVN_GETDISPINFOW = -177,
        LVN_SETDISPINFOA = -151,
        LVN_SETDISPINFOW = -178,
        LVN_ODCACHEHINT = -113,
        LVN_ODFINDITEM = -179,
        LVN_ENDSCROLL = -181
    }

    /// <summary>
    /// List view styles
    /// </summary>
    internal enum ListViewStyles : short
    {
        /// <summary>
        /// The short base type holds these values because the largest, 4096, is below 32767.
        /// </summary>
        LVS_OWNERDATA = 4096,
        LVS_SORTASCENDING = 16,
        LVS_SORTDESCENDING = 32,
        LVS_SHAREIMAGELISTS = 64,
        LVS_NOLABELWRAP = 128,
        LVS_AUTOARRANGE = 256
    }

    /// <summary>
    /// List view item count flags
    /// </summary>
    internal enum ListViewStylesICF : uint
    {
        /// <summary>
        /// These are flags for LVM_SETITEMCOUNT on an owner-data list. They leave out the full
        /// repaint and the scroll reset on a count change.
        /// </summary>
        LVSICF_NOINVALIDATEALL = 1u,
        LVSICF_NOSCROLL = 2u
    }

    /// <summary>
    /// Windows messages
    /// </summary>
    public enum WindowsMessage : uint
    {
        /// <summary>
        /// WM_SETFOCUS
        /// </summary>
        WM_SETFOCUS = 7u,
        /// <summary>
        /// WM_NOTIFY
        /// </summary>
        WM_NOTIFY = 78u,
        /// <summary>
        /// WM_USER
        /// </summary>
        WM_USER = 1024u,
        /// <summary>
        /// WM_REFLECT
        /// </summary>
        WM_REFLECT = 8192u,
        /// <summary>
        /// WM_SETREDRAW
        /// </summary>
        WM_SETREDRAW = 11u,
        /// <summary>
        /// EM_GETEVENTMASK
        /// </summary>
        EM_GETEVENTMASK = 1083u,
        /// <summary>
        /// EM_SETEVENTMASK
        /// </summary>
        EM_SETEVENTMASK = 1093u,
        /// <summary>
        /// WM_INITDIALOG
        /// </summary>
        WM_INITDIALOG = 272u,
        /// <summary>
        /// WM_UNKNOWINIT
        /// </summary>
        WM_UNKNOWINIT = 295u
    }
}
