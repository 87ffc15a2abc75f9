/*
 * Draws a scrollable list of item names with double buffering and turns taps into selection and
 * activation. HandleMouseDown records where the press happened. HandleMouseMove clears the press
 * flag once the finger moves far enough. HandleMouseUp maps the release to a row and selects it,
 * then raises ItemActivate only if the press flag survived. OnPaint renders the visible rows into
 * the base class Buffer and copies that to the screen in one DrawImage call.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TitaniumAlloy
{
    /// <summary>
    /// Owner drawn list showing the item names
    /// </summary>
    internal class ListView : OwnerDrawnList
    {
        private const int IMG_OFFSETX = 5;
        /// <summary>
        /// TEXT_OFFSETX, scaled by DPIScaleY, is the distance a move must reach on either axis to
        /// cancel a tap.
        /// </summary>
        private const int TEXT_OFFSETX = 10;
        private const int TEXT_SIZE = 12;

        /// <summary>
        /// These brushes are static, so every instance shares them. When no theme selector exists,
        /// the selected row gets HIGHLIGHT_BRUSH behind it, and its text uses SELECTED_BRUSH.
        /// </summary>
        private static readonly SolidBrush HIGHLIGHT_BRUSH = new SolidBrush(SystemColors.Highlight);
        private static readonly SolidBrush NORMAL_BRUSH = new SolidBrush(SystemColors.WindowText);
        private static readonly SolidBrush SELECTED_BRUSH = new SolidBrush(SystemColors.HighlightText);

        /// <summary>
        /// The constructor replaces this with a brush of the control's BackColor. OnPaint clears
        /// the whole client area with it before drawing any row.
        /// </summary>
        private SolidBrush BACK_BRUSH = new SolidBrush(SystemColors.Control);
        private FontStyle fontStyle;
        private bool ignoreMouseUp;
        private Rectangle imageRect;
        private Font textFont;
        private int textHeight;
        /// <summary>
        /// The press position; each move is compared with it to decide whether the gesture is still
        /// a tap.
        /// </summary>
        private int mouseDownX;
        private int mouseDownY;
        /// <summary>
        /// True from a press until a move passes the threshold. HandleMouseUp raises ItemActivate
        /// only while it is true.
        /// </summary>
        private bool mouseDown;

        private readonly int IMG_H = OwnerDrawnList.DPIScaleY(16);
        /// <summary>
        /// Only IMG_W is used when painting. Text starts 2 * IMG_W from the left, and its box is 4
        /// * IMG_W narrower than the client area.
        /// </summary>
        private readonly int IMG_W = OwnerDrawnList.DPIScaleY(16);

        public event EventHandler ItemActivate;

        public ListView()
        {
            fontStyle = FontStyle.Regular;
            textFont = new Font("Tahoma", TEXT_SIZE, fontStyle);
            // A fixed band height used to centre the text vertically within each row.
            textHeight = OwnerDrawnList.DPIScaleY(25);
            BACK_BRUSH = new SolidBrush(base.BackColor);
            imageRect = new Rectangle(0, 0, Images.ImageSize.Width, Images.ImageSize.Height);
            ItemHeight = OwnerDrawnList.DPIScaleY(42);
        }

        public void HandleMouseUp(int x, int y)
        {
            // Rows are a fixed ItemHeight tall, so dividing y by it gives the visible row, and
            // adding TopItem gives the list index. With ItemHeight 42 and TopItem 3, y = 100 gives
            // 2 + 3 = 5.
            int index = y / ItemHeight;
            index += TopItem;

            // A tap to be ignored, one during a scroll animation or one below the last item
            // clears the flag and changes nothing else.
            if (ignoreMouseUp || Animating || index >= Items.Count)
            {
                ignoreMouseUp = false;
                return;
            }

            // The selection changes even when the press turned into a drag; only activation
            // depends on mouseDown.
            SelectedIndex = index;

            if (mouseDown && index > -1)
            {
                OnItemActivate(EventArgs.Empty);
            }
        }

        public void HandleMouseDown(int x, int y)
        {
            mouseDown = true;
            mouseDownX = x;
            mouseDownY = y;
        }

        public void HandleMouseMove(int x, int y)
        {
            // a move beyond the threshold cancels the tap
            if (Math.Abs(mouseDownX - x) >= OwnerDrawnList.DPIScaleY(TEXT_OFFSETX) || Math.Abs(mouseDownY - y) >= OwnerDrawnList.DPIScaleY(TEXT_OFFSETX))
            {
                mouseDown = false;
            }
        }

        protected virtual void OnItemActivate(EventArgs e)
        {
            EventHandler handler = ItemActivate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            SolidBrush textBrush = NORMAL_BRUSH;

            // All drawing goes to the off-screen Buffer first, so the rows appear at once when it
            // is copied at the end.
            using (Graphics g = Graphics.FromImage(Buffer))
            {
                Rectangle clientRect = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);
                g.FillRectangle(BACK_BRUSH, clientRect);

                // DrawingPos is a pixel scroll offset. With DrawingPos 100 and ItemHeight 42, the
                // first row is item 2 and starts at -16, partly above the top edge.
                int itemTop = -(DrawingPos % ItemHeight);
                int firstItem = DrawingPos / ItemHeight;
                // A partly hidden first row means one extra row shows at the bottom, hence the + 1
                // when itemTop is not 0.
                int lastItem = firstItem + DrawCount + (itemTop == 0 ? 0 : 1);

                for (int index = firstItem; index <= lastItem; index++)
                {
                    // Rows before the start of the list still move itemTop down, so later rows
                    // land in the right place.
                    if (index < 0)
                    {
                        itemTop += ItemHeight;
                        continue;
                    }

                    if (index >= Items.Count)
                        break;

                    ListItem item = Items[index];

                    if (index == SelectedIndex)
                    {
                        if (OwnerDrawnList.ThemePrimitiveExists(OwnerDrawnList.THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector))
                        {
                            OwnerDrawnList.RECT rect = new OwnerDrawnList.RECT();
                            rect.left = 0;
                            rect.top = itemTop;
                            rect.right = clientRect.Right;
                            rect.bottom = rect.top + ItemHeight;

                            // The theme call draws through a raw device context, which must be
                            // released before the Graphics is used again for the text.
                            IntPtr hdc = g.GetHdc();
                            OwnerDrawnList.DrawThemePrimitive(OwnerDrawnList.THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector, hdc, ref rect);
                            g.ReleaseHdc(hdc);
                        }
                        else
                        {
                            g.FillRectangle(HIGHLIGHT_BRUSH, 0, itemTop, clientRect.Width, ItemHeight);
                        }
                        textBrush = SELECTED_BRUSH;
                    }
                    else
                    {
                        textBrush = NORMAL_BRUSH;
                    }

                    int textWidth = clientRect.Width - 4 * IMG_W;
                    // Centres a textHeight band in the row. With ItemHeight 42 and textHeight 25,
                    // textTop is itemTop + 21 - 12 = itemTop + 9, and the text box is 33 high,
                    // reaching the row's bottom.
                    int textTop = itemTop + ItemHeight / 2 - textHeight / 2;
                    int textBoxHeight = ItemHeight - (textTop - itemTop);

                    // shorten the name until it fits
                    string text = item.Name;
                    // Each pass drops the last two characters and appends one ellipsis, so after
                    // the first pass each step removes the old ellipsis plus one letter: Weather
                    // becomes Weath…, then Weat….
                    while (textWidth <= g.MeasureString(text, textFont).Width)
                    {
                        text = text.Substring(0, text.Length - 2) + "\u2026";
                    }

                    g.DrawString(text, textFont, textBrush, new RectangleF(2 * IMG_W, textTop, textWidth, textBoxHeight));
                    itemTop += ItemHeight;
                }
            }

            e.Graphics.DrawImage(Buffer, 0, 0);
        }
    }
}
