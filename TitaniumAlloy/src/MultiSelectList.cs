/*
 * Draws a scrollable list whose rows show a name on one centred line or, if too wide, starting
 * higher so it can wrap to two lines. The selected row is painted with the theme's list-view
 * selector when it exists, otherwise with the highlight colour. OnPaint renders the rows visible
 * at DrawingPos into the off-screen Buffer and copies that to the screen. HandleMouseUp maps a
 * tap's y to a row and selects it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.WindowsCE.Forms;

namespace TitaniumAlloy
{
    class MultiSelectList : OwnerDrawnList
    {
        /// <summary>
        /// IMG_W sets the text layout: names start at 2 * IMG_W and are 4 * IMG_W narrower than the
        /// list, so at 16 pixels text begins at x = 32 with 64 pixels taken off.
        /// </summary>
        readonly int IMG_H = DPIScaleY(16);
        readonly int IMG_W = DPIScaleY(16);
        const int IMG_OFFSETX = 5;
        const int TEXT_OFFSETX = 10;
        FontStyle fontStyle;
        Font textFont;
        int textHeight;
        const int TEXT_SIZE = 12;
        readonly static SolidBrush HIGHLIGHT_BRUSH = new SolidBrush(SystemColors.Highlight);
        readonly static SolidBrush NORMAL_BRUSH = new SolidBrush(SystemColors.WindowText);
        readonly static SolidBrush SELECTED_BRUSH = new SolidBrush(SystemColors.HighlightText);
        /// <summary>
        /// The constructor replaces this with a brush of the control's BackColor; a later BackColor
        /// change does not update it.
        /// </summary>
        readonly SolidBrush BACK_BRUSH = new SolidBrush(SystemColors.Control);
        Rectangle imageRect;
        /// <summary>
        /// When set, the next HandleMouseUp only clears it and selects nothing.
        /// </summary>
        bool ignoreMouseUp;

        public MultiSelectList()
        {
            fontStyle = FontStyle.Regular;
            textFont = new Font("Tahoma", TEXT_SIZE, fontStyle);
            textHeight = DPIScaleY(25);
            BACK_BRUSH = new SolidBrush(this.BackColor);
            imageRect = new Rectangle(0, 0, Images.ImageSize.Width, Images.ImageSize.Height);
            ItemHeight = DPIScaleY(42);
        }

        internal void HandleMouseUp(int x, int y)
        {
            // Rows have a fixed height, so y / ItemHeight is the row within the view and TopItem
            // shifts it to the item: y = 90, ItemHeight = 42 and TopItem = 5 give index 7.
            int index = y / ItemHeight;
            index += TopItem;
            // A tap to be ignored, one during a scroll animation or one below the last row
            // clears the flag and leaves the selection as it is.
            if (ignoreMouseUp || this.Animating || index >= this.Items.Count)
            {
                ignoreMouseUp = false;
                return;
            }
            SelectedIndex = index;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            System.Drawing.Imaging.ImageAttributes imgAttr = new System.Drawing.Imaging.ImageAttributes();
            imgAttr.SetColorKey(Color.White, Color.White);

            SolidBrush textBrush = NORMAL_BRUSH;

            // Rows are composed in the off-screen Buffer first and copied in one step at the end.
            using (Graphics g = Graphics.FromImage(this.Buffer))
            {
                Rectangle rc = new Rectangle(0, 0, this.ClientSize.Width, this.ClientSize.Height);
                g.FillRectangle(BACK_BRUSH, rc);

                // DrawingPos is the scroll offset in pixels. With 100 and ItemHeight 42, y = -16,
                // so row 2 starts partly above the top, and one extra row is drawn for the part
                // cut off at the bottom.
                int y = -(this.DrawingPos % ItemHeight);
                int startIndex = this.DrawingPos / ItemHeight;
                int end = startIndex + DrawCount + (y == 0 ? 0 : 1);

                for (int i = startIndex; i <= end; i++)
                {
                    // A negative index, reached only when DrawingPos is negative, leaves its row
                    // blank and just moves y down.
                    if (i < 0)
                        y += ItemHeight;
                    else
                    {

                        if (i >= this.Items.Count)
                            break;

                        ListItem item = this.Items[i];

                        if (i == this.SelectedIndex)
                        {
                            // Draw highlight
                            if (ThemePrimitiveExists(THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector))
                            {
                                RECT rc2 = new RECT();
                                rc2.left = 0;
                                rc2.top = y;
                                rc2.right = rc.Right;
                                rc2.bottom = rc2.top + ItemHeight;
                                // The native theme call sits between GetHdc and ReleaseHdc,
                                // because g must not draw again until the HDC is released.
                                IntPtr dc = g.GetHdc();
                                DrawThemePrimitive(THEMEPRIMITIVETYPE.ThemePrimitive_ListView_Selector, dc, ref rc2);
                                g.ReleaseHdc(dc);
                            }
                            else
                                g.FillRectangle(HIGHLIGHT_BRUSH, 0, y, rc.Width, ItemHeight);
                            textBrush = SELECTED_BRUSH;
                        }
                        else
                            textBrush = NORMAL_BRUSH;

                        int textWidth = rc.Width - 4 * IMG_W;
                        int textY = 0;
                        int textH = y + ItemHeight / 2 - textHeight;
                        int ytext2 = y + ItemHeight / 2 - textHeight / 2;
                        int textH2 = 0;
                        // Names at least textWidth wide start a full text line above the row's
                        // middle so they can wrap; narrower ones are centred. With 42 and 25
                        // unscaled and y = 0, a wide name gets textY = -4 and height 46, a narrow
                        // one textY = 9 and height 33.
                        if (textWidth <= g.MeasureString(item.Name, textFont).Width)
                        {
                            textY = textH;
                            textH2 = ItemHeight - (textH - y);
                        }
                        else
                        {
                            textY = ytext2;
                            textH2 = ItemHeight - (ytext2 - y);
                        }

                        g.DrawString(item.Name, textFont, textBrush, new RectangleF(2 * IMG_W, textY, textWidth, textH2));

                        y += ItemHeight;
                    }
                }
            }
            // The paint graphics is in client coordinates, so the buffer goes at its origin.
            e.Graphics.DrawImage(this.Buffer, 0, 0);
        }
    }
}
