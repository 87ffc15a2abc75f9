/*
 * Draws and drives a reorderable, owner-drawn list of panel items, along with a tutorial variant
 * of that list and a small form for editing a search provider. In PanelList, a press selects a row
 * and starts a 300 ms hold timer. When the timer fires, the list enters move mode: pointer moves
 * or the Up and Down keys swap the selected item with its neighbour, until release or Enter ends
 * the mode. OnPaint renders the visible rows into the inherited Buffer, leaves the dragged row's
 * slot empty, and draws a floating copy at the height GetMousePositionY gives. TutorialPanelList
 * swaps in its own hold timer so it can raise TapAndHold, and it can pin that height to the
 * selected row. The form writes the entered name and URL into the registry and reports through
 * Saved whether it did.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using TitaniumAlloyPlugin;


namespace TitaniumAlloy
{
    class PanelList : OwnerDrawnList
    {
        //Select the item and set the color we will highlight it with
        static readonly SolidBrush HIGHLIGHT_BRUSH = new SolidBrush(SystemColors.Highlight);

        //Color of line bar on every item
        static readonly Pen LINE_PEN = new Pen(Color.DarkGray);

        //Color of the text when you are dragging itme
        static readonly SolidBrush MOVE_BRUSH = new SolidBrush(SystemColors.InactiveCaptionText);

        //Defines how normal colors the text will be
        static readonly SolidBrush NORMAL_BRUSH = new SolidBrush(SystemColors.WindowText);

        //Defines how the selected text will appear
        static readonly SolidBrush SELECTED_BRUSH = new SolidBrush(SystemColors.HighlightText);

        /// <summary>
        /// The default font size for list items.
        /// </summary>
        private const int TEXT_SIZE = 12;

        //AUTO_GESTURE_INFO flags
        private const int WAGIF_IGNOREPAN = 0x00000010;     //ignore panning even when fComplex is set to FALSE
        private const int WAGIF_IGNORESCROLL = 0X00000020;     //ignore scrolling even when fComplex is set to FALSE
        /// <summary>
        /// ReinitScrollBar combines this with the two flags above, and only while move mode is on.
        /// </summary>
        private const int WAGIF_OWNERANIMATE = 0x00000001;

        /// <summary>
        /// Side length of the delete and home icons, scaled for DPI. It also sets their margins:
        /// the delete icon sits IMG_W/2 from the left, the home icon 1.5 IMG_W from the right edge,
        /// and row text starts at 2 IMG_W.
        /// </summary>
        private readonly int IMG_H = OwnerDrawnList.DPIScaleY(16);
        private readonly int IMG_W = OwnerDrawnList.DPIScaleY(16);

        /// <summary>
        /// Filled over the whole client area at the start of each paint. The constructor replaces
        /// this initial Control-coloured brush with one in the control's BackColor.
        /// </summary>
        private SolidBrush BACK_BRUSH = new SolidBrush(SystemColors.Control);

        //Defines the fonts styles of text
        private FontStyle fontStyle;

        //If user taps the screen while dragging this is set to true. The idea is that after user
        //taps the screen and releases after a move mode sequence we want to pretend like 
        //that finger is not pressed down. The reason is that some buttons are still down and
        //pressing them will trigger a mouse down event, which will turn the move mode on again.
        private bool ignoreMouseUp;

        private Rectangle imageRect;
        private Font textFont;
        /// <summary>
        /// DPI-scaled height of the box the row text is centred in; OnPaint puts its top at mid-row
        /// minus half this value.
        /// </summary>
        private int textHeight;

        /// <summary>
        /// Hold timer. HandleMouseDown enables it on request; mouse up, a vertical move of more
        /// than 10 scaled pixels, or its own first tick disables it, so only an unbroken hold of
        /// its interval enters move mode. It is protected so TutorialPanelList can replace it.
        /// </summary>
        protected Timer moveTimer;

        //Actually moves mode. Like if you started to hold the item
        //This boolean is set to true then.
        private bool moveMode;

        private int mouseDownX;

        /// <summary>
        /// Vertical start of the press; HandleMouseMove measures against it to decide when movement
        /// cancels the hold.
        /// </summary>
        private int mouseDownY;

        /// <summary>
        /// Last pointer position, written on each press and on each move during move mode.
        /// </summary>
        private int mouseX;

        private int mouseY;

        private Image deleteImage;
        private Image deleteHighlightImage;
        private Image homeImage;
        private Image homePanelImage;
        private Image homeHighlightImage;
        /// <summary>
        /// Guid of the home panel item. OnPaint gives that row no delete icon and, once SetFavorite
        /// has run, the home panel icon instead of the home icon.
        /// </summary>
        private Guid homeGuid;

        /// <summary>
        /// Off until SetFavorite is called; while off, no row gets a home icon.
        /// </summary>
        private bool showHomeImages;
    
        /// <summary>
        /// Sets the font, the DPI-scaled row and text box heights, and the background brush from
        /// BackColor, then creates the disabled 300 ms hold timer wired to moveTimer_Tick.
        /// </summary>
        public PanelList()
		{
            showHomeImages = false;
			this.fontStyle = FontStyle.Regular;
            this.textFont = new Font("Tahoma", TEXT_SIZE, this.fontStyle);
            this.textHeight = OwnerDrawnList.DPIScaleY(25);

			this.BACK_BRUSH = new SolidBrush(this.BackColor);

            this.imageRect = new Rectangle(0, 0, Images.ImageSize.Width, Images.ImageSize.Height);

            this.ItemHeight = OwnerDrawnList.DPIScaleY(42);

            this.moveTimer = new Timer();
            this.moveTimer.Enabled = false;
            this.moveTimer.Interval = 300;
            this.moveTimer.Tick += new EventHandler(this.moveTimer_Tick);
        }

        /// <summary>
        /// Runs once a press has been held for the timer's interval. It enters move mode unless
        /// already in it, queues a repaint so rows are redrawn in move style, and stops the timer
        /// so it does not fire again during the same hold.
        /// </summary>
        protected void moveTimer_Tick(Object sender, EventArgs e)
        {
            if(false == this.moveMode)
            {
                this.ToggleMoveMode();
                this.Invalidate();
            }

            this.moveTimer.Enabled = false;
        }

        /// <summary>
        /// Records the press point as both the start and the current position, selects the row
        /// under it and, if asked, starts the hold timer. A tap below the last row or during an
        /// animation does neither.
        /// </summary>
        internal void HandleMouseDown(int x, int y, bool startTimer)
        {
            this.mouseDownX = x;
            this.mouseDownY = y;
            this.mouseX = x;
            this.mouseY = y;

            // Converts the pixel offset to a row: with ItemHeight 42, y 100 gives 100 / 42 = 2,
            // and with TopItem 3 the row is 5.
            int y2 = y / this.ItemHeight;
            y2 += this.TopItem;

            // In any of these cases the flag is cleared and the method returns before selection or
            // timer change, so a set ignoreMouseUp swallows exactly one press.
            if (true == this.ignoreMouseUp || true == this.Animating || y2 >= this.Items.Count)
            {
                //Don't let the triple tap mess up the selection
                this.ignoreMouseUp = false;
                return;
            }

            // Selecting here, before the timer starts, means moveTimer_Tick and OnPaint act on
            // this row when the hold completes.
            this.SelectedIndex = y2;
            
            if (true == startTimer)
            {
                this.moveTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Method that is called when user lifts her finger from the screen.
        /// But we now emulate the mouse up event - we don't get real taps on peak.
        /// </summary>
        /// <param name="x"></param>
        /// <param name="y"></param>
        public void HandleMouseUp(int x, int y)
        {
            // Stopping the timer first means a tap shorter than its interval never enters move
            // mode.
            this.moveTimer.Enabled = false;

            if (true == this.moveMode)
            {
                // Invalidate only queues a repaint, so by the time the paint runs, ToggleMoveMode
                // has already left move mode and rows are drawn normally.
                this.Invalidate();
                this.ToggleMoveMode();
            }
        }

        public void HandleMouseMove(int x, int y)
        {
            if (true == this.moveMode)
            {
                this.mouseX = x;
                this.mouseY = y;

                // DrawingPos is the scroll offset in pixels; dividing by ItemHeight gives the
                // first visible row.
                int topItemIndex = this.DrawingPos / this.ItemHeight;

                // The selected row spans from (SelectedIndex - topItemIndex) * ItemHeight to one
                // ItemHeight lower. With SelectedIndex 4, topItemIndex 2 and ItemHeight 42 that is
                // 84 to 126: a pointer at 84 or above swaps the item up, one at 126 or below swaps
                // it down. At most one swap happens per move event.
                if (this.mouseY <= (this.SelectedIndex - topItemIndex) * this.ItemHeight)
                {
                    // Move item up
                    if (0 < this.SelectedIndex)
                    {
                        // Swaps the two items and rewrites both Index values so each Index matches
                        // its new position; the selection then follows the dragged item.
                        ListItem item = this.Items[this.SelectedIndex];
                        this.Items[this.SelectedIndex] = this.Items[this.SelectedIndex - 1];
                        this.Items[this.SelectedIndex - 1].Index = this.SelectedIndex;
                        this.Items[this.SelectedIndex - 1] = item;
                        item.Index = this.SelectedIndex - 1;

                        this.SelectedIndex--;
                    }
                }
                else if (this.mouseY >= (this.SelectedIndex - topItemIndex + 1) * this.ItemHeight)
                {
                    // Move item down
                    if (this.SelectedIndex < (this.Items.Count - 1))
                    {
                        // Mirror of the upward swap; the bounds check keeps the last item from
                        // moving past the end.
                        ListItem item = this.Items[this.SelectedIndex];
                        this.Items[this.SelectedIndex] = this.Items[this.SelectedIndex + 1];
                        this.Items[this.SelectedIndex + 1].Index = this.SelectedIndex;
                        this.Items[this.SelectedIndex + 1] = item;
                        item.Index = this.SelectedIndex + 1;

                        this.SelectedIndex++;
                    }
                }
              
                this.Invalidate();
            }
            else
            {
                // Outside move mode, a vertical move of more than 10 scaled pixels from the press
                // point cancels the pending hold, so that press can no longer start move mode.
                // Horizontal movement is not checked.
                if(Math.Abs(this.mouseDownY - y)> DPIScaleY(10))
                {
                    this.moveTimer.Enabled = false;
                }
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Pixels that are exactly red in the icons are drawn transparent.
            ImageAttributes imageAttributes = new ImageAttributes();
            imageAttributes.SetColorKey(Color.Red, Color.Red);

            SolidBrush brush = NORMAL_BRUSH;

            // All drawing goes to the inherited Buffer, which is copied to the screen in one
            // DrawImage at the end.
            using (Graphics graphics = Graphics.FromImage(this.Buffer))
            {
                Rectangle rect = new Rectangle(
                    0, 0, this.ClientSize.Width, this.ClientSize.Height);

                graphics.FillRectangle(this.BACK_BRUSH, rect);

                // With DrawingPos 100 and ItemHeight 42, the first visible row is 2 and starts 16
                // pixels above the top (position -16). A partly hidden top row adds one to
                // lastItemIndex so the bottom edge is filled.
                int topItemPosition = -(this.DrawingPos % this.ItemHeight);
                int topItemIndex = this.DrawingPos / this.ItemHeight;
                int drawCount = this.DrawCount;
                int lastItemIndex = topItemIndex + drawCount + ((0 == topItemPosition) ? 0 : 1);

				for (int i = topItemIndex; i <= lastItemIndex; i++)
				{
					// Negative indices draw nothing but still advance the position by one row.
					if (0 > i)
					{
						topItemPosition += this.ItemHeight;
					
						continue;
					}
					else if (i >= this.Items.Count)
					{
						break;
					}

					ListItem item = this.Items[i];
                    
					// The selected row gets the theme selector or the highlight fill, plus the
					// selected text brush, only outside move mode. In move mode its slot is left
					// for the floating copy drawn after the loop, and the other rows use the move
					// brush.
					if (i == this.SelectedIndex)
					{
                        if (false == this.moveMode)
                        {
                            if (OwnerDrawnList.ThemePrimitiveExists(THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector))
                            {
                                OwnerDrawnList.RECT hisRect = new RECT();
                                hisRect.left = 0;
                                hisRect.top = topItemPosition;
                                hisRect.right = rect.Right;
                                hisRect.bottom = hisRect.top + ItemHeight;

                                IntPtr dc = graphics.GetHdc();
                                OwnerDrawnList.DrawThemePrimitive(THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector, dc, ref hisRect);
                                graphics.ReleaseHdc(dc);
                            }
                            else
                            {
					            graphics.FillRectangle(HIGHLIGHT_BRUSH, 0, topItemPosition, rect.Width, this.ItemHeight);
                            }

                            brush = SELECTED_BRUSH;
                        }
					}
                    else if(true == moveMode)
                    {
                        brush = MOVE_BRUSH;
                    }
                    else
                    {
                        brush = NORMAL_BRUSH;
                    }
                  
                    // True for every row except the selected one during move mode, which leaves
                    // that row's slot blank.
                    if (false == moveMode && i == this.SelectedIndex ||
                        i != this.SelectedIndex)
                    {
                        // Every item must be a PanelItem; this cast throws InvalidCastException
                        // otherwise.
                        Guid guid = ((PanelItem)this.Items[i]).Guid;

                        // The delete icon, half an icon width from the left and centred
                        // vertically, appears on every drawn row but the home item, and not during
                        // move mode. The selected row uses the highlighted variant.
                        if (false == guid.Equals(homeGuid) && (false == this.moveMode))
                        {
                      	    if (this.SelectedIndex == i)
					        {
                                graphics.DrawImage(
                                    this.deleteHighlightImage,
                                    new Rectangle(
                                        IMG_W / 2,
                                        topItemPosition + (this.ItemHeight - IMG_H) / 2,
                                        IMG_W,
                                        IMG_H),
                                    0, 0, IMG_W, IMG_H, GraphicsUnit.Pixel, imageAttributes);
                            }
                            else
                            {
                                graphics.DrawImage(
                                    this.deleteImage,
                                    new Rectangle(
                                        IMG_W / 2,
                                        topItemPosition + (this.ItemHeight - IMG_H) / 2,
                                        IMG_W,
                                        IMG_H),
                                    0, 0, IMG_W, IMG_H, GraphicsUnit.Pixel, imageAttributes);
                            }
                        }

                        // Home icons sit one and a half icon widths from the right edge. The home
                        // item shows the home panel icon in and out of move mode. Other items show
                        // the home icon only when Common.IsMicrosoftPlugin accepts them and move
                        // mode is off.
                        if (showHomeImages)
                        {
                            if (false == ((PanelItem)this.Items[i]).Guid.Equals(homeGuid))
                            {
                                if ((true == Common.IsMicrosoftPlugin((PanelItem)this.Items[i])) && (false == this.moveMode))
                                {
                                    if (this.SelectedIndex == i)
                                    {
                                        graphics.DrawImage(
                                            this.homeHighlightImage,
                                            new Rectangle(
                                                rect.Width - (IMG_W * 3) / 2,
                                                topItemPosition + (this.ItemHeight - IMG_H) / 2,
                                                IMG_W,
                                                IMG_H),
                                            0, 0, IMG_W, IMG_H, GraphicsUnit.Pixel, imageAttributes);
                                    }
                                    else
                                    {
                                        graphics.DrawImage(this.homeImage,
                                            new Rectangle(
                                                rect.Width - (IMG_W * 3) / 2,
                                                topItemPosition + (this.ItemHeight - IMG_H) / 2,
                                                IMG_W,
                                                IMG_H),
                                            0, 0, IMG_W, IMG_H, GraphicsUnit.Pixel, imageAttributes);
                                    }
                                }
                            }
                            else
                            {
                                graphics.DrawImage(this.homePanelImage,
                                    new Rectangle(
                                        rect.Width - (IMG_W * 3) / 2,
                                        topItemPosition + (this.ItemHeight - IMG_H) / 2,
                                        IMG_W,
                                        IMG_H),
                                    0, 0, IMG_W, IMG_H, GraphicsUnit.Pixel, imageAttributes);
                            }
                        }

                        // Calculate the text rectangle.
                        int txtWidth = rect.Width - (4 * IMG_W);

                        // Text starts at 2 IMG_W and is 4 IMG_W narrower than the row, leaving
                        // room for icons at both ends. With ItemHeight 42 and textHeight 25, txtY
                        // is the row top plus 21 - 12 = 9, and txtHeight is 42 - 9 = 33.
                        int txtX = 0;
                        int txtY = topItemPosition + this.ItemHeight / 2 - this.textHeight / 2;
                        int txtHeight = 0;

                        string txt = item.Name;

                       // Each pass drops the last two characters and appends an ellipsis, a net
                       // loss of one: 'Abcdef' becomes 'Abcd…', then 'Abc…', until the measured
                       // width is below txtWidth.
                       while(txtWidth <= graphics.MeasureString(txt, this.textFont).Width)
                       {
                           txt = txt.Substring(0, txt.Length - 2) + char.ToString('\u2026');
                       }

                        txtX = 2 * IMG_W;
                        txtHeight = this.ItemHeight - (txtY - topItemPosition);

                        // Draw the text.
                        graphics.DrawString(txt, this.textFont, brush, new System.Drawing.RectangleF(txtX, txtY, txtWidth, txtHeight));
                    }

                    // Advances to the next row's top whether or not this row was drawn.
                    topItemPosition += this.ItemHeight;
				}

                // The dragged item is drawn after the loop so it lies over the other rows.
                if(true == moveMode)
                {
                    // GetMousePositionY's value minus the control's Top and one row height gives
                    // the floating row's top: with 300, Top 50 and ItemHeight 42, the row starts
                    // at 208.
                    int yPosition = this.GetMousePositionY() - this.ItemHeight - this.Top;

					ListItem item = this.Items[this.SelectedIndex];
                    
					if (OwnerDrawnList.ThemePrimitiveExists(THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector))
                    {
                        OwnerDrawnList.RECT hisRect = new RECT();
                        hisRect.left = 0;
                        hisRect.top = yPosition;
                        hisRect.right = rect.Right;
                        hisRect.bottom = hisRect.top + ItemHeight;

                        IntPtr dc = graphics.GetHdc();
                        OwnerDrawnList.DrawThemePrimitive(THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector, dc, ref hisRect);
                        graphics.ReleaseHdc(dc);
                    }
                    else
                    {
					    graphics.FillRectangle(HIGHLIGHT_BRUSH, 0, yPosition, rect.Width, this.ItemHeight);
                    }

                    brush = SELECTED_BRUSH;
                  
                    // Calculate the text rectangle.
                    int txtWidth = rect.Width - (2 * IMG_W);

                    // The floating row has no icons. Its text still starts at 2 IMG_W but is only
                    // 2 IMG_W narrower than the row, and it is centred the same way as in the
                    // loop.
                    int txtX = 0;
                    int txtY = yPosition + this.ItemHeight / 2 - this.textHeight / 2;
                    int txtHeight = 0;
                    
                    string txt = item.Name;

                   while(txtWidth <= graphics.MeasureString(txt, this.textFont).Width)
                   {
                       txt = txt.Substring(0, txt.Length - 2) + char.ToString('\u2026');
                   }

                    txtX = 2 * IMG_W;
                    txtHeight = this.ItemHeight - (txtY - yPosition);

                    // Draw the text.
                    graphics.DrawString(txt, this.textFont, brush, new System.Drawing.RectangleF(txtX, txtY, txtWidth, txtHeight));
                }
            }

            // Copies the finished frame to the screen in a single call.
            e.Graphics.DrawImage(this.Buffer, 0, 0);
        }


        /// <summary>
        /// Virtual so TutorialPanelList can supply a computed height; here it reads the pointer
        /// position in screen coordinates.
        /// </summary>
        virtual protected int GetMousePositionY()
        {
            return Control.MousePosition.Y;
        }

        /// <summary>
        /// Only stores the guid and enables home icons; the change shows at the next repaint.
        /// </summary>
        public void SetFavorite(Guid guid)
        {
            this.homeGuid = guid;
            this.showHomeImages = true;
        }

        /// <summary>
        /// This only flips the mode and reconfigures scrolling, so callers follow it with
        /// Invalidate.
        /// </summary>
        protected void ToggleMoveMode()
        {
            this.moveMode = !(this.moveMode);
            this.ReinitScrollBar();
        }

        /// <summary>
        /// In move mode this replaces the base scrolling setup: the page size is the number of
        /// whole rows that fit, capped at the item count, and the maximum scroll is the last index.
        /// With a 320-pixel client and ItemHeight 42, 7 rows fit, so 10 items give largeChange 7
        /// and 5 items give 5. Outside move mode the base setup is used.
        /// </summary>
        protected void ReinitScrollBar()
        {
            if (true == this.moveMode)
            {
                // Without an item collection, the gesture and scroll settings are left unchanged.
                if (null == this.Items)
                {
                    return;
                }

                int itemsCount = this.ClientSize.Height / this.ItemHeight;

                if (this.Items.Count > itemsCount)
                {
                    this.largeChange = itemsCount;
                }
                else
                {
                    this.largeChange = this.Items.Count;
                }

                this.maxScroll = this.Items.Count - 1;

                // cbSize must hold the struct's marshalled size before the struct is passed to
                // SetWindowAutoGesture.
                AutoGestureInfo autoGestureInfo = new AutoGestureInfo();
                autoGestureInfo.cbSize = Marshal.SizeOf(autoGestureInfo);
                if (true == this.moveMode)
                {
                    // Ignore all pan directions. This has no effect if the view
                    // is fully expanded already
                    autoGestureInfo.dwFlags = PanelList.WAGIF_IGNORESCROLL | PanelList.WAGIF_IGNOREPAN | PanelList.WAGIF_OWNERANIMATE;
                }

                autoGestureInfo.bVerticalExtent = 100;
                autoGestureInfo.nItemHeight = (uint)this.ItemHeight;
                // Set custom messages so we can provide our own animation
                autoGestureInfo.nOwnerAnimateMessage = MsgInterceptWindow.WM_OWNERANIMATE;
                // WM_OWNERANIMATE is WM_USER, the start of the message range a window may define
                // for itself. Both messages fall in it.
                autoGestureInfo.nAnimateStatusMessage = MsgInterceptWindow.WM_STATUSMSG;

                // Applies the gesture settings to this control's window handle; the scroll bar is
                // then updated with the new limits.
                OwnerDrawnList.SetWindowAutoGesture(this.Handle, ref autoGestureInfo);

                this.UpdateScrollBar();
            }
            else
            {
                base.ReinitScrollBar();
            }
        }

        /// <summary>
        /// Keyboard path for the same reordering. Outside move mode, Enter on a selected item
        /// starts it and other keys go to the base list. In move mode, Enter ends it; Up and Down
        /// swap the item with its neighbour and move the selection with it; every other key, Right
        /// included, is ignored.
        /// </summary>
        protected override void OnKeyDown(System.Windows.Forms.KeyEventArgs e)
        {
            if (false == this.moveMode)
            {
                switch (e.KeyCode)
                {
                    case Keys.Enter:
                        if (HasSelectedItem())
                        {
                            ToggleMoveMode();
                            Invalidate();
                        }
                        break;
                    default:
                        base.OnKeyDown(e);
                        break;
                }
            }
            else
            {
                switch (e.KeyCode)
                {
                    case Keys.Enter:
                        if (true == HasSelectedItem())
                        {
                            ToggleMoveMode();
                            Invalidate();
                        }
                        break;
                    case Keys.Up:
                        if (true == HasSelectedItem() && (0 < SelectedIndex))
                        {
                            ListItem item = Items[SelectedIndex];
                            Items[SelectedIndex] = Items[SelectedIndex - 1];
                            Items[SelectedIndex - 1] = item;

                            SelectedIndex--;
                            Invalidate();
                        }
                        break;
                    case Keys.Down:
                        if (true == HasSelectedItem() && (SelectedIndex < (Items.Count - 1)))
                        {
                            ListItem item = Items[SelectedIndex];
                            Items[SelectedIndex] = Items[SelectedIndex + 1];
                            Items[SelectedIndex + 1] = item;

                            SelectedIndex++;
                            Invalidate();
                        }
                        break;
                    case Keys.Right:
                        break;
                }
            }
        }

        /// <summary>
        /// These image properties are read by OnPaint as rows are drawn: the delete pair on rows
        /// other than the home item, and the three home icons once SetFavorite has run.
        /// </summary>
        public Image DeleteIcon
        {
            get
            {
                return this.deleteImage;
            }
            set
            {
                this.deleteImage = value;
            }
        }
        public Image DeleteHighlightIcon
        {
            get
            {
                return this.deleteHighlightImage;
            }
            set
            {
                this.deleteHighlightImage = value;
            }
        }

        public Image HomePanelIcon
        {
            get
            {
                return this.homePanelImage;
            }
            set
            {
                this.homePanelImage = value;
            }
        }

        public Image HomeIcon
        {
            get
            {
                return this.homeImage;
            }
            set
            {
                this.homeImage = value;
            }
        }

        public Image HomeHighlightIcon
        {
            get
            {
                return this.homeHighlightImage;
            }
            set
            {
                this.homeHighlightImage = value;
            }
        }
	}

    /// <summary>
    /// Tutorial variant. It replaces the hold timer so that, after entering move mode as usual, it
    /// raises TapAndHold. In static mode it pins the floating row to the selected slot instead of
    /// following the pointer.
    /// </summary>
    class TutorialPanelList : PanelList
    {
        private bool staticMode;

        public event EventHandler TapAndHold;

        public TutorialPanelList()
        {
            // Runs after the base constructor, so this timer replaces the base one in the shared
            // field. The base timer was created disabled, and HandleMouseDown now enables only
            // this one.
            base.moveTimer = new Timer();
            base.moveTimer.Enabled = false;
            base.moveTimer.Interval = 300;
            base.moveTimer.Tick += new EventHandler(this.timer_Tick);
        }

        /// <summary>
        /// Ends a hold or drag from code; HandleMouseUp does not read the coordinates.
        /// </summary>
        public void ClearMoveMode()
        {
            this.HandleMouseUp(0, 0);
        }

        /// <summary>
        /// When true, GetMousePositionY ignores the pointer.
        /// </summary>
        public bool StaticMode
        {
            get
            {
                return this.staticMode;
            }
            set
            {
                staticMode = value;
            }
        }

        protected override int GetMousePositionY()
        {
            // With SelectedIndex 2 and ItemHeight 42, static mode returns 5 * 21 = 105 plus Top
            // and the working area's top. OnPaint then subtracts ItemHeight and Top, leaving 63
            // plus the working area's top.
            if (false == this.staticMode)
            {
                return base.GetMousePositionY();
            }

            // We need to move the text more to the visible part of the screen then what it would normally be.
            // The control itself is resized so that Peak cannot obstruct the part of the screen where we want to put the
            // text.
            return ((2 * this.SelectedIndex + 1) * (this.ItemHeight / 2)) + this.Top + Screen.PrimaryScreen.WorkingArea.Top;
        }

        /// <summary>
        /// Calls the base tick first, so move mode is already on when TapAndHold handlers run.
        /// </summary>
        protected void timer_Tick(Object sender, EventArgs e)
        {
            this.moveTimer_Tick(sender, e);
            this.OnTapAndHold();
        }

        protected virtual void OnTapAndHold()
        {
            // Copying the delegate to a local before the null check stops a handler removed
            // between check and call from being invoked through a null reference.
            EventHandler handler = TapAndHold;
            if (null != handler)
            {
                handler(this, new EventArgs());
            }
        }
    }

    /// <summary>
    /// Dialog for entering a search provider's display name and URL. The caller passes the starting
    /// values, shows the form, and after it closes reads Saved, GetDisplayName and GetSearchURL.
    /// </summary>
    class TASearchEditProviderForm:Form
    {
        private System.ComponentModel.IContainer components;

        private System.Windows.Forms.MainMenu mainMenu1;
        private System.Windows.Forms.MenuItem saveMenuItem;
        private System.Windows.Forms.MenuItem menuItem2;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox textBox2;
        
        /// <summary>
        /// Set by the constructor; when true, saving refuses a name that already has a value under
        /// SearchProviders.
        /// </summary>
        private bool createNew;
        /// <summary>
        /// Becomes true only after the registry value has been written.
        /// </summary>
        private bool saved;

        protected override void Dispose(bool disposing) 
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Designer layout; InitializeText overwrites the placeholder texts set here.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainMenu1 = new System.Windows.Forms.MainMenu();
            this.saveMenuItem = new System.Windows.Forms.MenuItem();
            this.menuItem2 = new System.Windows.Forms.MenuItem();
            this.label1 = new System.Windows.Forms.Label();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.textBox2 = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // mainMenu1
            // 
            this.mainMenu1.MenuItems.Add(this.saveMenuItem);
            this.mainMenu1.MenuItems.Add(this.menuItem2);
            // 
            // saveMenuItem
            // 
            this.saveMenuItem.Text = "sk1text";
            this.saveMenuItem.Click += new System.EventHandler(this.saveMenuItem_Click);
            // 
            // menuItem2
            // 
            this.menuItem2.Text = "sk2text";
            this.menuItem2.Click += new System.EventHandler(this.menuItem2_Click);
            // 
            // label1
            // 
            this.label1.Location = new System.Drawing.Point(3, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(474, 40);
            this.label1.Text = "label1";
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(3, 43);
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(474, 41);
            this.textBox1.TabIndex = 2;
            // 
            // label2
            // 
            this.label2.Location = new System.Drawing.Point(3, 87);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(200, 40);
            this.label2.Text = "label2";
            // 
            // textBox2
            // 
            this.textBox2.Location = new System.Drawing.Point(3, 130);
            this.textBox2.Name = "textBox2";
            this.textBox2.Size = new System.Drawing.Size(474, 41);
            this.textBox2.TabIndex = 0;
            // 
            // TASearchEditProviderForm
            //

            this.AutoScaleDimensions = new System.Drawing.SizeF(192F,192F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ClientSize = new System.Drawing.Size(480, 536);
            this.Controls.Add(this.textBox2);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(0, 52);
            this.Menu = this.mainMenu1;
            this.MinimizeBox = false;
            this.Name = "TASearchEditProviderForm";
            this.Resize += new System.EventHandler(this.TASearchEditProviderForm_Resize);
            this.ResumeLayout(false);
        }
        #endregion

        public TASearchEditProviderForm(bool createNew, string displayName, string searchURL)
		{
            // InitializeComponent must run first, since it creates the controls the following
            // lines write to.
            this.InitializeComponent();
            this.InitializeText();
            this.textBox1.Text = displayName;
            this.textBox2.Text = searchURL;

            this.createNew = createNew;
            this.saved = false;
        }

        private void InitializeText()
        {
            this.label1.Text = (Resources.DisplayName);
            this.label2.Text = (Resources.SearchURL);

            this.saveMenuItem.Text = (Resources.SaveMenuItem);
            this.menuItem2.Text = (Resources.CancelMenuItem);
        }

        public string GetDisplayName()
        {
            return this.textBox1.Text;
        }

        public string GetSearchURL()
        {
            return this.textBox2.Text;
        }

        public bool Saved()
        {
            return this.saved;
        }

        /// <summary>
        /// Saves only when both fields are non-blank after trimming; otherwise the form just closes
        /// with nothing written.
        /// </summary>
        private void saveMenuItem_Click(object sender, EventArgs e)
        {
            if (!this.textBox1.Text.Trim().Equals(string.Empty) && !this.textBox2.Text.Trim().Equals(string.Empty))
            {
                Microsoft.Win32.RegistryKey pageKey = null;

                try
                {
                    // CreateSubKey opens the SearchProviders key, creating it if it is missing.
                    pageKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(Common.TitaniumKeyPath + "\\" + Common.TitaniumAlloyPluginNames[(int)PluginsIndex.Search] + "\\SearchProviders");

                    if (true == this.createNew)
                    {
                        try
                        {
                            string value = (string)pageKey.GetValue(this.textBox1.Text.Trim());

                            // A duplicate name on create returns before Close, so the form stays
                            // open with Saved still false; the finally block still closes the key.
                            // If reading the value throws, the check is skipped and the value is
                            // written.
                            if (null != value)
                            {
                                // We already have an command with this name.
                                return;
                            }
                        }
                        catch
                        {
                        }
                    }

                    // The value's name is the trimmed display name and its data the trimmed URL,
                    // so saving under an existing name overwrites that provider's URL.
                    pageKey.SetValue(this.textBox1.Text.Trim(), this.textBox2.Text.Trim(), Microsoft.Win32.RegistryValueKind.String);

                    this.saved = true;
                }
                catch // Registry could not be created.
                {
                }
                finally
                {
                    if (null != pageKey)
                    {
                        pageKey.Close();
                    }
                }
            }

            // Reached after a save, a failed save or blank input alike; only the duplicate case
            // above skips it.
            this.Close();
        }

        private void menuItem2_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Stretches each label and text box to the working area's width, keeping the right margin
        /// equal to the left: with a 480-pixel working area and Left 3, each becomes 474 wide.
        /// </summary>
        private void TASearchEditProviderForm_Resize(object sender, EventArgs e)
        {
            System.Drawing.Rectangle rect = Screen.PrimaryScreen.WorkingArea;

            this.label1.Width = rect.Width - 2 * this.label1.Left;
            this.textBox1.Width = rect.Width - 2 * this.textBox1.Left;
            this.label2.Width = rect.Width - 2 * this.label2.Left;
            this.textBox2.Width = rect.Width - 2 * this.textBox2.Left;
        }
    }

}
