/*
 * Base for a vertically scrolling list of fixed-height items, painted by derived code into an
 * off-screen Buffer. Touch gestures are sent through InitTouchRouting and SetWindowAutoGesture to
 * a MsgInterceptWindow, whose events feed scrolling back into the list. Scroll state lives in two
 * linked fields: scrollPos is the index of the top item and drawPos is the top pixel offset.
 * Gesture animation sets drawPos directly and derives scrollPos from it, while scroll-bar
 * messages, keys and EnsureVisible set scrollPos and snap drawPos to a whole item. ReinitScrollBar
 * recomputes the page size and range and must run again whenever the size, item height or item
 * count changes; Refresh(int) does this after list edits.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using Microsoft.WindowsCE.Forms;
using Microsoft.Win32;

namespace TitaniumAlloy
{
    internal class OwnerDrawnList : ScrollableControl
    {
        /// <summary>
        /// Flag bits for SCROLLINFO.fMask; only SIF_POS and SIF_RANGE | SIF_PAGE | SIF_POS are sent
        /// here.
        /// </summary>
        const int SIF_RANGE = 0x00000001;
        const int SIF_PAGE = 0x00000002;
        const int SIF_POS = 0x00000004;
        const int SIF_DISABLENOSCROLL = 0x00000008;
        const int SIF_TRACKPOS = 0x00000010;
        const int SIF_ALL = (SIF_RANGE | SIF_PAGE | SIF_POS | SIF_TRACKPOS);
        /// <summary>
        /// Values compared with the lParam of the animation status message in
        /// MsgWnd_StatusMsgEvent.
        /// </summary>
        const int WAG_STATUS_ANIMATION_START = 0;
        const int WAG_STATUS_ANIMATION_END = 1;
        const int WAG_STATUS_ANIMATION_CHANGE = 2;
        const int WAG_STATUS_EXTRAINFO_FINISHED = 0x00000000;
        const int WAG_STATUS_EXTRAINFO_CONTINUOUS = 0x00000001;
        const int WAG_STATUS_EXTRAINFO_DISCRETE = 0x00000002;
        const int WAG_STATUS_EXTRAINFO_INTERRUPTED = 0x00000003;
        const int AMI_ANIMATION_SCROLL = 0x00000000;
        const int WAGIF_OWNERANIMATE = 0x00000001;    // Register for owner-animate response
        const int WAGIF_VSCROLLABLE = 0x00000002;    // Support vertical scrolling
        const int WAGIF_HSCROLLABLE = 0x00000004;    // Support horizontal scrolling
        const int WAGIF_LOCKAXES = 0x00000008;    // Support constrained motion
        const int WAGIF_IGNOREPAN = 0x00000010;    // Ignore pan gestures
        const int WAGIF_IGNORESCROLL = 0x00000020;    // Ignore scroll gestures
        /// <summary>
        /// SB_VERT picks the vertical bar for SetScrollInfo; the SB_ request codes are matched
        /// against the low word of a WM_VSCROLL wParam.
        /// </summary>
        const int SB_HORZ = 0;
        const int SB_VERT = 1;
        const int SB_CTL = 2;
        const int SB_BOTH = 3;
        const int SB_LINEUP = 0;
        const int SB_LINELEFT = 0;
        const int SB_LINEDOWN = 1;
        const int SB_LINERIGHT = 1;
        const int SB_PAGEUP = 2;
        const int SB_PAGELEFT = 2;
        const int SB_PAGEDOWN = 3;
        const int SB_PAGERIGHT = 3;
        const int SB_THUMBPOSITION = 4;
        const int SB_THUMBTRACK = 5;
        const int SB_TOP = 6;
        const int SB_LEFT = 6;
        const int SB_BOTTOM = 7;
        const int SB_RIGHT = 7;
        const int SB_ENDSCROLL = 8;

        /// <summary>
        /// Field order and sizes must match the native SCROLLINFO layout, and cbSize is filled from
        /// Marshal.SizeOf before each call.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct SCROLLINFO
        {
            public uint cbSize;
            public uint fMask;
            public int nMin;
            public int nMax;
            public uint nPage;
            public int nPos;
            public int nTrackPos;
        }

        [StructLayout(LayoutKind.Sequential)]
        private struct AnimateMessageInfo
        {
            public int cbSize;
            public int dwAnimationID;
            public int nVPixelPosition;
            public int nHPixelPosition;
        }

        /// <summary>
        /// Passed by reference to SetWindowAutoGesture, so its sequential layout must match what
        /// the native call reads, field for field.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        protected struct AutoGestureInfo
        {
            public Int32 cbSize;
            public Int32 dwFlags;
            public UInt32 nOwnerAnimateMessage;       // Message to be received for owner animation 
            public UInt32 nAnimateStatusMessage;      // Message to be received for animation status
            public IntPtr hExtentBrush;                // For data region extent determination
            public UInt32 nItemHeight;
            public UInt32 nItemWidth;
            public byte bHorizontalExtent;
            public byte bVerticalExtent;
        }

        private class SelectionArgs : EventArgs
        {
            public int index;
            public SelectionArgs(int i)
            {
                index = i;
            }
        }

        #region P/Invoke calls

        /// <summary>
        /// Called with this list's handle, the intercept window's handle and the two message ids
        /// that MsgInterceptWindow turns into events.
        /// </summary>
        [DllImport("wagif_ta.dll")]
        static extern bool InitTouchRouting(IntPtr hWnd, IntPtr hWndMsg, uint nOwnerDrawMsg, uint nStateNotifyMsg);

        [DllImport("Coredll.dll")]
        static extern bool GetAnimateMessageInfo(IntPtr hWnd, IntPtr wParam, IntPtr lParam, ref AnimateMessageInfo ami);

        [DllImport("Coredll.dll")]
        protected static extern bool SetWindowAutoGesture(IntPtr hWnd, ref AutoGestureInfo agi);

        [DllImport("Coredll.dll")]
        private static extern int SetScrollInfo(IntPtr hwnd, int fnBar, ref SCROLLINFO lpsi, bool fRedraw);

        #endregion
        #region Theming, Themes, Customization

        public struct RECT
        {
            public int left;
            public int top;
            public int right;
            public int bottom;
        }

        public enum THEMEPRIMITIVETYPE
        {
            ThemePrimitive_Invalid = -1,
            ThemePrimitive_Bubble_Border = 0,
            ThemePrimitive_Bubble_Title,
            ThemePrimitive_ListView_Selector,
            ThemePrimitive_Menu_Border,
            ThemePrimitive_Menu_UpArrowBackground,
            ThemePrimitive_Menu_UpArrow,
            ThemePrimitive_Menu_UpArrowDisabled,
            ThemePrimitive_Menu_DownArrowBackground,
            ThemePrimitive_Menu_DownArrow,
            ThemePrimitive_Menu_DownArrowDisabled,
            ThemePrimitive_Menu_Selector,
            ThemePrimitive_MessageBox_Border,
            ThemePrimitive_MessageBox_Caption,
            ThemePrimitive_ScrollBar_Vertical_Track,
            ThemePrimitive_ScrollBar_Vertical_Thumb,
            ThemePrimitive_ScrollBar_Vertical_UpArrowButton,
            ThemePrimitive_ScrollBar_Vertical_UpArrowButtonSelected,
            ThemePrimitive_ScrollBar_Vertical_UpArrowButtonDisabled,
            ThemePrimitive_ScrollBar_Vertical_DownArrowButton,
            ThemePrimitive_ScrollBar_Vertical_DownArrowButtonSelected,
            ThemePrimitive_ScrollBar_Vertical_DownArrowButtonDisabled,
            ThemePrimitive_ScrollBar_Horizontal_Track,
            ThemePrimitive_ScrollBar_Horizontal_Thumb,
            ThemePrimitive_ScrollBar_Horizontal_LeftArrowButton,
            ThemePrimitive_ScrollBar_Horizontal_LeftArrowButtonSelected,
            ThemePrimitive_ScrollBar_Horizontal_LeftArrowButtonDisabled,
            ThemePrimitive_ScrollBar_Horizontal_RightArrowButton,
            ThemePrimitive_ScrollBar_Horizontal_RightArrowButtonSelected,
            ThemePrimitive_ScrollBar_Horizontal_RightArrowButtonDisabled,
            ThemePrimitive_SoftKeyBar_Background,
            ThemePrimitive_SoftKeyBar_SoftKeyHighlight,
            ThemePrimitive_SoftKeyBar_SipHighlight,
            ThemePrimitive_TabView_Edge,
            ThemePrimitive_TabView_Edge_Shadow,
            ThemePrimitive_TaskBar_Background,
            ThemePrimitive_TaskBar_Highlight,
            ThemePrimitive_Toast_Border,
            ThemePrimitive_Toast_Title,
            ThemePrimitive_Toast_LeftArrowSpinner,
            ThemePrimitive_Toast_RightArrowSpinner,
            ThemePrimitive_UpDownControl_LeftArrowButton,
            ThemePrimitive_UpDownControl_LeftArrowButtonSelected,
            ThemePrimitive_UpDownControl_RightArrowButton,
            ThemePrimitive_UpDownControl_RightArrowButtonSelected,
            ThemePrimitive_UpDownControl_UpArrowButton,
            ThemePrimitive_UpDownControl_UpArrowButtonSelected,
            ThemePrimitive_UpDownControl_DownArrowButton,
            ThemePrimitive_UpDownControl_DownArrowButtonSelected,
            ThemePrimitive_PushButton_Normal,
            ThemePrimitive_PushButton_Focus,
            ThemePrimitive_PushButton_Disabled,
            ThemePrimitive_PushButton_Pushed,
            ThemePrimitive_Count,
        }

        /// <summary>
        /// Read once when the type is first used, so a DPI change while running is not seen.
        /// </summary>
        private static int DPIY = Common.GetDeviceCaps(System.IntPtr.Zero, Common.LOGPIXELSY);

        /// <summary>
        /// Both theme functions are bound by export ordinal, not by name.
        /// </summary>
        [System.Runtime.InteropServices.DllImportAttribute("Coredll.dll", EntryPoint = "#2718")]
        public static extern int DrawThemePrimitive(THEMEPRIMITIVETYPE tpt, System.IntPtr hdc, ref RECT rc);
        [System.Runtime.InteropServices.DllImportAttribute("Coredll.dll", EntryPoint = "#2719")]
        public static extern bool ThemePrimitiveExists(THEMEPRIMITIVETYPE tpt);
        #endregion

        #region Members

        // The event!
        public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Off-screen bitmap the size of the control; OnResize replaces it, so derived code should
        /// fetch it through Buffer each time.
        /// </summary>
        private Bitmap buffer;
        /// <summary>
        /// Pixel offset of the list's top edge; during a gesture animation it can sit between item
        /// boundaries.
        /// </summary>
        private int drawPos;
        private ImageList imageList;
        /// <summary>
        /// True while a gesture animation runs; scroll-bar messages are ignored during that time so
        /// they don't fight the animation.
        /// </summary>
        private bool inAnimation;
        private List<ListItem> items;
        /// <summary>
        /// Created as a field initialiser so it exists before the constructor calls
        /// InitTouchRedirect.
        /// </summary>
        private MsgInterceptWindow MsgWnd = new MsgInterceptWindow();
        /// <summary>
        /// Number of items one page holds, capped at the item count.
        /// </summary>
        protected int largeChange;
        /// <summary>
        /// Last item index (Count - 1), so it is -1 for an empty list.
        /// </summary>
        protected int maxScroll;
        private int scrollPos;
        private int selectedIndex;
        /// <summary>
        /// Starts at 1 so that the divisions by itemHeight in TopItem, EnsureVisible and the
        /// animation handler are valid before a derived class sets a real height.
        /// </summary>
        private int itemHeight = 1;

        #endregion

        #region Constructors and Initializers

        /// <summary>
        /// Items is created before InitTouchRedirect because ReinitScrollBar reads it. Reading
        /// Handle in InitTouchRedirect creates the native window right away.
        /// </summary>
        public OwnerDrawnList()
            : base()
        {
            MsgWnd.OwnerAnimateMsgEvent += new EventHandler<MessageEventArgs>(MsgWnd_OwnerAnimateMsgEvent);
            MsgWnd.ScrollMsgEvent += new EventHandler<MessageEventArgs>(MsgWnd_ScrollMsgEvent);
            MsgWnd.StatusMsgEvent += new EventHandler<MessageEventArgs>(MsgWnd_StatusMsgEvent);

            SelectedIndexChanged += new EventHandler(HandleSelectedIndexChanged);

            items = new List<ListItem>();
            InitTouchRedirect();
        }

        #endregion

        #region Public Interface

        /// <summary>
        /// Common update method to be used when list is changed
        /// </summary>
        /// <param name="selectedIndex"></param>
        /// <returns></returns>
        public bool Refresh(int selectedIndex)
        {
            // The scroll bar is rebuilt first, so the page size and range used by EnsureVisible
            // match the current items. An out-of-range index leaves the old selection in place.
            // The method returns true in every case.
            ReinitScrollBar();
            this.SelectedIndex = selectedIndex;
            EnsureVisible(SelectedIndex);
            Invalidate();
            return true;
        }

        /// <summary>
        /// Linked to the list's own SelectedIndexChanged event in the constructor, so every
        /// accepted selection change scrolls the item into view.
        /// </summary>
        protected void HandleSelectedIndexChanged(object sender, EventArgs e)
        {
            EnsureVisible(SelectedIndex);
        }

        #endregion

        #region Language/OS Overrides

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // Do nothing so as to prevent flickering
        }

        protected static int DPIScaleY(int nSize)
        {
            // Multiplies before dividing to keep integer precision; for example, with DPIY 192 and
            // a standard value of 96, DPIScaleY(40) gives 80.
            return nSize * DPIY / Common.STANDARD_DPI;
        }

        private void CreateBuffer()
        {
            buffer = new Bitmap(Width, Height);
        }

        /// <summary>
        /// Method to refresh the position and draw of the list
        /// If the index is not currently visible, the list will scroll so that it becomes visible
        /// </summary>
        /// <param name="index"></param>
        /// <returns>Whether the list had to scroll to show this index</returns>
        public bool EnsureVisible(int index)
        {
            // Worked example with itemHeight 50, DrawCount 5 and drawPos 100 (TopItem 2): index 1
            // gives drawPos 50 and ScrollPos 1. Index 9 exceeds 2 + 4, so drawPos becomes (9 - 4)
            // * 50 = 250 and ScrollPos 5, subject to the clamp in SetNearestScrollPos. Indexes 2
            // to 6 leave the position alone.
            bool scrolled = false;
            if (index < TopItem)
            {
                drawPos = index * itemHeight;
                scrolled = true;
            }
            else if (index > (TopItem + (DrawCount - 1)))
            {
                drawPos = (index - (DrawCount - 1)) * itemHeight;
                scrolled = true;
            }

            if (scrolled)
            {
                ScrollPos = Math.Max(0, drawPos / itemHeight);
            }
            // Repaints even when no scrolling happened.
            Refresh();
            return scrolled;
        }

        /// <summary>
        /// Runs from the constructor and again from OnHandleCreated, so a recreated window gets
        /// touch routing and gesture settings registered again.
        /// </summary>
        private void InitTouchRedirect()
        {
            if (MsgWnd != null)
            {
                InitTouchRouting(Handle, MsgWnd.Hwnd, MsgInterceptWindow.WM_OWNERANIMATE, MsgInterceptWindow.WM_STATUSMSG);
                ReinitScrollBar();
            }
        }

        protected void MsgWnd_OwnerAnimateMsgEvent(object sender, MessageEventArgs e)
        {
            AnimateMessageInfo ami = new AnimateMessageInfo();

            ami.cbSize = Marshal.SizeOf(ami);
            // Only scroll animations are handled; any other animation id is ignored.
            if (GetAnimateMessageInfo(Handle, e.Msg.WParam, e.Msg.LParam, ref ami))
            {
                if (ami.dwAnimationID == AMI_ANIMATION_SCROLL)
                {
                    // drawPos takes the raw pixel offset for smooth motion, while the index is
                    // rounded down. For example, 130 pixels with itemHeight 50 gives scrollPos 2
                    // but keeps drawPos at 130; SetNearestScrollPos is used instead of the
                    // ScrollPos setter so that drawPos is not snapped back to 100.
                    drawPos = ami.nVPixelPosition;
                    SetNearestScrollPos(((drawPos)) / (itemHeight));
                    Refresh();
                }
            }
        }

        protected void MsgWnd_ScrollMsgEvent(object sender, MessageEventArgs e)
        {
            if (!inAnimation)
            {
                if (e.Msg.Msg == MsgInterceptWindow.WM_VSCROLL)
                {
                    int pos = scrollPos;

                    // The low word holds the scroll request code; for thumb requests the high word
                    // holds the new position.
                    switch ((int)e.Msg.WParam & 0xffff)
                    {
                        case SB_LINEUP:
                            {
                                pos--;
                                break;
                            }
                        case SB_LINEDOWN:
                            {
                                pos++;
                                break;
                            }
                        case SB_PAGEUP:
                            {
                                pos -= largeChange;
                                break;
                            }
                        case SB_PAGEDOWN:
                            {
                                pos += largeChange;
                                break;
                            }
                        case SB_THUMBPOSITION:
                        case SB_THUMBTRACK:
                            {
                                pos = ((int)e.Msg.WParam) >> 16;
                                break;
                            }
                        case SB_TOP:
                            {
                                pos = 0;
                                break;
                            }
                        case SB_BOTTOM:
                            {
                                // MaxPos is the last item index, and the ScrollPos setter then
                                // clamps it. For example, with 10 items and largeChange 4, the
                                // result is 9 - 3 = 6.
                                pos = MaxPos;
                                break;
                            }
                    }

                    // Codes not listed, such as SB_ENDSCROLL, leave pos unchanged and so do
                    // nothing.
                    if (pos != scrollPos)
                    {
                        ScrollPos = pos;
                    }
                }
            }
        }

        private void MsgWnd_StatusMsgEvent(object sender, MessageEventArgs e)
        {

            // Start and change both mark an animation as running; any status value not listed
            // leaves the flag as it was.
            switch ((int)e.Msg.LParam)
            {
                case WAG_STATUS_ANIMATION_START:
                case WAG_STATUS_ANIMATION_CHANGE:
                    inAnimation = true;
                    break;
                case WAG_STATUS_ANIMATION_END:
                    inAnimation = false;
                    break;
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            InitTouchRedirect();
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// On the phone every key reaches the focused control; desktop Windows Forms keeps Up, Down
        /// and Enter as dialog keys unless the list claims them.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            return keyData == Keys.Up || keyData == Keys.Down || keyData == Keys.Enter || base.IsInputKey(keyData);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Up and Down move the selection by one within 0..MaxPos. Scrolling into view also
            // happens through the SelectedIndexChanged handler, so EnsureVisible runs twice per
            // key press.
            switch (e.KeyCode)
            {
                case Keys.Up:
                    {
                        if (SelectedIndex > 0)
                        {
                            SelectedIndex = SelectedIndex - 1;
                            EnsureVisible(SelectedIndex);
                        }
                        break;
                    }
                case Keys.Down:
                    {
                        if (SelectedIndex < MaxPos)
                        {
                            SelectedIndex = SelectedIndex + 1;
                            EnsureVisible(SelectedIndex);
                        }
                        break;
                    }
            }

            base.OnKeyDown(e);
        }
        /// <summary>
        /// The constructor makes the handle before the list has a parent; under Mono that window
        /// stays on a hidden parking window, so it is made again under the new parent.
        /// </summary>
        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);
            // Recreating the handle runs OnHandleCreated, which sets up touch routing again for
            // the new window.
            if (Parent != null && IsHandleCreated && Parent.Handle != IntPtr.Zero)
            {
                RecreateHandle();
            }
        }


        /// <summary>
        /// The buffer, page size and scroll range all depend on the control's size, so all three
        /// are rebuilt here.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            if (buffer != null)
            {
                buffer.Dispose();
            }

            CreateBuffer();
            ReinitScrollBar();
            EnsureVisible(SelectedIndex);
        }

        protected virtual void OnSelectedIndexChanged(EventArgs e)
        {
            // The delegate is copied to a local before the null check, so a handler removed in
            // between cannot cause a null call.
            EventHandler eh = SelectedIndexChanged;
            if (eh != null)
            {
                eh(this, e);
            }
        }

        /// <summary>
        /// Recomputes the page size and range from the client height and the item count, then
        /// registers gesture scrolling and updates the native scroll bar. Example: height 283 and
        /// item height 50 give a drawCount of 5; 3 items give largeChange 3, and 8 items give
        /// largeChange 5.
        /// </summary>
        protected void ReinitScrollBar()
        {
            if (Items == null)
            {
                return;
            }

            int drawCount = (ClientSize.Height / ItemHeight);
            if (Items.Count > drawCount)
            {
                largeChange = drawCount;
            }
            else
            {
                largeChange = Items.Count;
            }

            maxScroll = Items.Count - 1;

            AutoGestureInfo agi = new AutoGestureInfo();
            agi.cbSize = Marshal.SizeOf(agi);
            // Owner-animate mode makes the gesture engine report positions through WM_OWNERANIMATE
            // instead of moving the window, and those reports go to the same messages given to
            // InitTouchRouting.
            agi.dwFlags = WAGIF_OWNERANIMATE | WAGIF_VSCROLLABLE;
            agi.bVerticalExtent = 100;
            agi.nItemHeight = (UInt32)ItemHeight;
            agi.nOwnerAnimateMessage = MsgInterceptWindow.WM_OWNERANIMATE;
            agi.nAnimateStatusMessage = MsgInterceptWindow.WM_STATUSMSG;

            SetWindowAutoGesture(Handle, ref agi);

            UpdateScrollBar();
        }

        /// <summary>
        /// Clamps to the range [0, maxScroll - (largeChange - 1)], so the last page is always full.
        /// For example, 8 items with largeChange 5 allow at most 3; 3 items with largeChange 3, or
        /// an empty list (-1 and 0), allow only 0. It updates the native bar only when the value
        /// changes and never touches drawPos.
        /// </summary>
        private void SetNearestScrollPos(int value)
        {
            int newPos = Math.Min(Math.Max(value, 0), maxScroll - (largeChange - 1));
            if (newPos != scrollPos)
            {
                scrollPos = newPos;
                SCROLLINFO structScrollInfo = default(SCROLLINFO);

                structScrollInfo.cbSize = (uint)Marshal.SizeOf(structScrollInfo);
                structScrollInfo.fMask = SIF_POS;
                structScrollInfo.nPos = scrollPos;
                SetScrollInfo(Handle, SB_VERT, ref structScrollInfo, true);
            }
        }

        /// <summary>
        /// Pushes the range 0..maxScroll, a page of DrawCount items and the current position, so
        /// the thumb's length reflects how many rows are visible.
        /// </summary>
        protected void UpdateScrollBar()
        {
            SCROLLINFO structScrollInfo = default(SCROLLINFO);

            structScrollInfo.cbSize = (uint)Marshal.SizeOf(structScrollInfo);
            structScrollInfo.fMask = (uint)(SIF_RANGE | SIF_PAGE | SIF_POS);
            structScrollInfo.nMax = maxScroll;
            structScrollInfo.nMin = 0;
            structScrollInfo.nPos = ScrollPos;
            structScrollInfo.nPage = (uint)DrawCount;
            SetScrollInfo(Handle, SB_VERT, ref structScrollInfo, true);
        }

        #endregion

        #region Class Methods

        public bool Animating
        {
            get
            {
                return this.inAnimation;
            }
        }

        /// <summary>
        /// Created on first use, so derived drawing code can rely on a bitmap being present.
        /// </summary>
        protected Bitmap Buffer
        {
            get
            {
                if (buffer == null)
                {
                    CreateBuffer();
                }

                return buffer;
            }
        }

        /// <summary>
        /// Normally a full page, but shrinks to the items left when a page would run past MaxPos.
        /// For example, ScrollPos 3, largeChange 5 and MaxPos 7 give 8 &gt; 7, so the result is 7 -
        /// 3 + 1 = 5.
        /// </summary>
        protected int DrawCount
        {
            get
            {
                if ((ScrollPos + largeChange) > MaxPos)
                {
                    return MaxPos - ScrollPos + 1;
                }
                return largeChange;
            }
        }

        public int DrawingPos
        {
            get
            {
                return this.drawPos;
            }
        }

        public ImageList Images
        {
            get
            {
                if (imageList == null)
                {
                    imageList = new ImageList();
                }

                return imageList;
            }
            set
            {
                this.imageList = value;
            }
        }

        protected int ItemHeight
        {
            get
            {
                return this.itemHeight;
            }
            // Negative heights are clamped to 0, and the page size and range are recomputed
            // straight away.
            set
            {
                this.itemHeight = Math.Max(value, 0);
                this.ReinitScrollBar();
            }
        }

        public List<ListItem> Items
        {
            get { return items; }
        }

        public int LargeChange
        {
            get
            {
                return largeChange;
            }
        }

        public int MaxPos
        {
            get
            {
                return maxScroll;
            }
            // The native scroll bar is updated only when the value actually changes.
            set
            {
                if (maxScroll != value)
                {
                    maxScroll = value;
                    UpdateScrollBar();
                }
            }
        }

        public int ScrollPos
        {
            get
            {
                return scrollPos;
            }
            // Clamps and stores the index first, then snaps drawPos to that item's pixel offset.
            // It repaints only if the offset moved, so setting the current position again costs
            // nothing.
            set
            {
                SetNearestScrollPos(value);
                if (drawPos != (scrollPos * itemHeight))
                {
                    drawPos = scrollPos * itemHeight;
                    Refresh();
                }
            }
        }

        public bool HasSelectedItem()
        {
            return (SelectedIndex != -1 && Items.Count != 0);
        }
        
        /// <summary>
        /// Out-of-range values are ignored silently, while an in-range value raises
        /// SelectedIndexChanged even if it equals the current index.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return selectedIndex;
            }
            set
            {
                if ((value > -1) && (value < Items.Count))
                {
                    this.selectedIndex = value;
                    OnSelectedIndexChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Reads the list with no range check, so on an empty list the List indexer throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public ListItem SelectedItem
        {
            get
            {
                return Items[selectedIndex];
            }
        }

        /// <summary>
        /// Index of the first visible row, found from the pixel offset and clamped to 0..maxScroll;
        /// for example, drawPos 130 with itemHeight 50 gives 2.
        /// </summary>
        public int TopItem
        {
            get
            {
                return Math.Min(Math.Max(drawPos / itemHeight, 0), maxScroll);
            }
        }

        /// <summary>
        /// Returns the first visible index and one past the last. For example, TopItem 2 and
        /// DrawCount 5 give {2, 7}, which covers items 2 to 6.
        /// </summary>
        public int[] VisibleItems
        {
            get
            {
                int[] interval = new int[2];
                interval[0] = TopItem;
                interval[1] = TopItem + DrawCount;

                return interval;
            }
        }
        #endregion
    }
}
