/*
 * Owner-draws a WinForms ToolBar. OnPaintBackground fills a themed gradient, or a flat custom
 * color. OnPaint draws each button's separator, highlight, image and drop-down arrow, using colors
 * from aaThemeUtilities. The mouse handlers keep m_currentButton pointing at the hovered button
 * and invalidate only the affected rectangles, and OnPaint reads that field to pick the highlight.
 * All painting and hit-testing go through DrawingRectangle, so both use the same one-pixel-lower
 * button area. The drop-down arrow images are held in a static list shared by every instance and
 * loaded on first use.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Security.Permissions;


namespace ElleLix.HistClient.Util
{
   /// <summary>
   /// Summary description for aaThemedToolBar.
   /// </summary>
   public class aaThemedToolBar : ToolBar
   {
      #region Theming Custom Colors
      /// <summary>
      /// When true, the background uses m_BackColor instead of the themed MenuStrip gradient.
      /// </summary>
      private bool m_EnableCustomBackColor = false;
      public bool EnableCustomBackgroundColor
      {
         get
         {
            return m_EnableCustomBackColor;
         }
         set
         {
            m_EnableCustomBackColor = value;
         }
      }

      /// <summary>
      /// Read only while painting, and only when EnableCustomBackgroundColor is true.
      /// </summary>
      private Color m_BackColor;
      public Color ToolBarCustomBackgroundColor
      {
         get
         {
            return m_BackColor;
         }
         set
         {
            m_BackColor = value;
         }
      }
      #endregion

      /// <summary>
      /// Required designer variable.
      /// </summary>
      private System.ComponentModel.Container components = null;
      /// <summary>
      /// The button under the pointer, set by the MouseMove handler and cleared by MouseLeave;
      /// OnPaint highlights only this button.
      /// </summary>
      private ToolBarButton m_currentButton = null;
      /// <summary>
      /// Images for disabled buttons; when null, the DisabledImageList getter falls back to
      /// ImageList.
      /// </summary>
      private ImageList m_disabledImageList = null;
      /// <summary>
      /// When true, the themed strip and bottom border stop just past the rightmost button instead
      /// of spanning the full width.
      /// </summary>
      private bool m_bSizeToButtons = false;
      /// <summary>
      /// Static, so all toolbars share one arrow list; OnPaint loads it on the first drop-down
      /// button it paints.
      /// </summary>
      private static ImageList s_downArrowImageList = null;

      /// <summary>
      /// User painting routes all drawing through OnPaint and OnPaintBackground, and double
      /// buffering composes each frame off-screen. The mouse handlers registered here drive the
      /// hover highlight.
      /// </summary>
      public aaThemedToolBar()
      {
         // This call is required by the Windows.Forms Designer.
         InitializeComponent();

         this.SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
         this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.aaThemedToolBar_MouseMove);
         this.MouseLeave += new System.EventHandler(this.aaThemedToolBar_MouseLeave);

         this.SizeToButtons = false;
      }

      /// <summary>
      /// Unhooks the handlers added in the constructor and InitializeComponent, then disposes each
      /// image list's images from last to first before the list itself.
      /// </summary>
      protected override void Dispose(bool disposing)
      {
         if (disposing)
         {
            this.MouseMove -= new System.Windows.Forms.MouseEventHandler(this.aaThemedToolBar_MouseMove);
            this.MouseLeave -= new System.EventHandler(this.aaThemedToolBar_MouseLeave);

            this.SystemColorsChanged -= new EventHandler(aaThemedToolBar_SystemColorsChanged);

            // The list is static, so disposing any one toolbar clears it for all; OnPaint reloads
            // it when a drop-down button is next drawn.
            if (s_downArrowImageList != null)
            {
               if (s_downArrowImageList.Images != null)
               {
                  for (int index = s_downArrowImageList.Images.Count - 1; index >= 0; index--)
                  {
                     s_downArrowImageList.Images[index].Dispose();
                  }
               }
               s_downArrowImageList.Dispose();
               s_downArrowImageList = null;
            }

            if (m_disabledImageList != null)
            {
               if (m_disabledImageList.Images != null)
               {
                  for (int index = m_disabledImageList.Images.Count - 1; index >= 0; index--)
                  {
                     m_disabledImageList.Images[index].Dispose();
                  }
               }
               m_disabledImageList.Dispose();
               m_disabledImageList = null;
            }

            if (components != null)
            {
               components.Dispose();
            }
         }
         base.Dispose(disposing);
      }

      #region Component Designer generated code
      /// <summary>
      /// Required method for Designer support - do not modify
      /// the contents of this method with the code editor.
      /// </summary>
      private void InitializeComponent()
      {
         this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
         this.SystemColorsChanged += new EventHandler(aaThemedToolBar_SystemColorsChanged);
      }
      #endregion
      #region Public Functions/Properties

      /// <summary>
      /// Setting this recreates the window handle so the control is rebuilt with the new list.
      /// </summary>
      public ImageList DisabledImageList
      {
         get
         {
            // Without a dedicated list, disabled buttons are drawn from the normal ImageList at
            // the same index.
            if (m_disabledImageList == null)
            {
               return ImageList;
            }
            return m_disabledImageList;
         }
         set
         {
            m_disabledImageList = value;
            RecreateHandle();
         }
      }

      public bool SizeToButtons
      {
         get
         {
            return m_bSizeToButtons;
         }
         set
         {
            m_bSizeToButtons = value;
         }
      }
      #endregion
      #region Overridden Methods

      [UIPermissionAttribute(SecurityAction.Assert, Unrestricted=true)]
      [PermissionSetAttribute(SecurityAction.Demand, Name = "Execution")]
      protected override void OnParentChanged(EventArgs e)
      {
         // Only a non-null parent triggers the handle recreation; when the toolbar is detached,
         // only the base handler runs.
         if (this.Parent != null)
         {
            CreateParams.Parent = this.Parent.Handle;
            this.RecreateHandle();
         }

         //When parent changes call the base
         base.OnParentChanged(e);
      }

      protected override void OnPaintBackground(PaintEventArgs e)
      {
         if (e == null)
         {
            return;
         }

         // maxWidth is how far the themed strip and border line reach. Take buttons whose
         // rectangles end at x = 23 and x = 46: with SizeToButtons it becomes 46 + 6 = 52.
         int maxWidth = this.Width;
         if (SizeToButtons)
         {
            maxWidth = 0;
            // In size-to-buttons mode the whole control first gets a horizontal opaque gradient,
            // and the vertical strip is then drawn over only the first maxWidth pixels.
            aaThemeUtilities.FillRectangle(e.Graphics, new Rectangle(0, 0, this.Width, this.Height),
               aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.OpaqueMenuStripGradientBegin),
               aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.OpaqueMenuStripGradientEnd),
               LinearGradientMode.Horizontal);
            foreach (ToolBarButton button in this.Buttons)
            {
               maxWidth = Math.Max(maxWidth, DrawingRectangle(button.Rectangle).Right + 6);
            }
         }

         if (!m_EnableCustomBackColor)
         {
            aaThemeUtilities.FillRectangle(e.Graphics, new Rectangle(0, 0, maxWidth, this.Height),
               aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.MenuStripGradientBegin),
               aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.MenuStripGradientEnd),
               LinearGradientMode.Vertical);
         }
         else
         {
            // Passing the same color as both ends makes the gradient a flat fill.
            aaThemeUtilities.FillRectangle(e.Graphics, new Rectangle(0, 0, maxWidth, this.Height),
               m_BackColor, m_BackColor, LinearGradientMode.Vertical);            
         }

         // Drawn after the fill, so the line at the bottom edge stays visible.
         using (Pen borderPen = new Pen(aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonSelectedBorder)))
         {
            // The border line is drawn on the last row of the client area.
            e.Graphics.DrawLine(borderPen, 0, this.Height - 1, maxWidth, this.Height - 1);
         }            

      }

      protected override void OnPaint(PaintEventArgs e)
      {
         if (e == null)
         {
            return;
         }

         // Each button gets at most one highlight: hovered-and-enabled beats pushed, and otherwise
         // only the background shows.
         foreach(ToolBarButton button in this.Buttons)
         {
            if (!button.Visible)
            {
               continue;
            }

            Rectangle rectangle = DrawingRectangle(button.Rectangle);
            // A separator is a dark themed line starting 2 pixels in from its left edge, inset 4
            // pixels top and bottom. A light line is then drawn 1 pixel right and down from it to
            // give an etched look. No image is drawn.
            if (button.Style == ToolBarButtonStyle.Separator)
            {
               int x = rectangle.Left + 2;

               Point topPoint = new Point(x, rectangle.Top + 4);
               Point bottomPoint = new Point(x, rectangle.Bottom - 4);

               using (Pen darkPen = new Pen(aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ToolStripSeparator)))
               {
                  e.Graphics.DrawLine(darkPen, topPoint, bottomPoint);
               }
               topPoint.Offset(1, 1);
               bottomPoint.Offset(1, 1);

               using (Pen lightPen = new Pen(Color.FromArgb(241, 249, 255)))
               {
                  e.Graphics.DrawLine(lightPen, topPoint, bottomPoint);
               }
               continue;
            }
            else if (object.ReferenceEquals(button, m_currentButton) &&
               button.Enabled)
            {
               // A held mouse button or a pushed state shows the pressed gradient; otherwise the
               // hover gradient is used.
               if ((Control.MouseButtons != MouseButtons.None) ||
                  button.Pushed)
               {
                  aaThemeUtilities.FillRectangle(e.Graphics, rectangle,
                     aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonPressedGradientBegin),
                     aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonPressedGradientEnd),
                     LinearGradientMode.Vertical);
               }
               else
               {
                  aaThemeUtilities.FillRectangle(e.Graphics, rectangle,
                     aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonSelectedGradientBegin),
                     aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonSelectedGradientEnd),
                     LinearGradientMode.Vertical);
               }
               aaThemeUtilities.DrawRectangle(e.Graphics, rectangle,
                  aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonSelectedBorder));
            }
            else if (button.Pushed)
            {
               // A pushed button the pointer is not on gets the checked gradient. GetColor may
               // take that gradient's start color from the ToolbarButtonHighlightColor profile
               // setting.
               aaThemeUtilities.FillRectangle(e.Graphics, rectangle,
                  aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonCheckedGradientBegin),
                  aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonCheckedGradientEnd),
                  LinearGradientMode.Vertical);
               aaThemeUtilities.DrawRectangle(e.Graphics, rectangle,
                  aaThemeUtilities.GetColor(ElleLix.CommonUI.ThemeColor.EUserInterfacePart.ButtonSelectedBorder));
            }

            // The image is drawn only when ImageIndex is a valid index; otherwise the hatch branch
            // below marks the button.
            if (ImageList != null &&
               button.ImageIndex >= 0 &&
               button.ImageIndex < ImageList.Images.Count)
            {
               Point origin;
               if (ToolBarButtonStyle.DropDownButton == button.Style)
               {
                  // A drop-down button splits its width: the image is centered at one quarter and
                  // the arrow at three quarters. For Left 0, Width 40, Top 1, Bottom 23, the
                  // centers are (10, 12) and (30, 12).
                  origin = new Point((rectangle.Left + rectangle.Width / 4), (rectangle.Top + rectangle.Bottom)/2);
                  Rectangle arrowOrigin = new Rectangle(
                     new Point((rectangle.Left + rectangle.Width * 3 / 4), (rectangle.Top + rectangle.Bottom)/2),
                     new Size(0, 0));
                  // With a 16x16 ImageSize, inflating the empty rectangle at (30, 12) by (8, 8)
                  // gives a top-left of (22, 4).
                  arrowOrigin.Inflate(ImageSize.Width / 2, ImageSize.Height / 2);

                  if (s_downArrowImageList == null)
                  {
                     s_downArrowImageList = aaUtilities.GetImageList(
                        "ElleLix.HistClient.Util.LookAndFeel.arrow_dn.png", 
                        "ElleLix.HistClient.Util.LookAndFeel.arrow_dn.bmp");
                  }
                  // Arrow image 0 is drawn for enabled buttons and image 1 for disabled ones.
                  s_downArrowImageList.Draw(e.Graphics, arrowOrigin.X, arrowOrigin.Y, button.Enabled ? 0 : 1);
               }
               else
               {
                  origin = new Point((rectangle.Left + rectangle.Right)/2,
                                     (rectangle.Top + rectangle.Bottom)/2);
               }

               // A zero-size rectangle at the center, inflated by half the image size, yields the
               // top-left corner that centers the image.
               Rectangle imageOrigin = new Rectangle(origin, new Size(0, 0));
               imageOrigin.Inflate(ImageSize.Width / 2, ImageSize.Height / 2);

               if (button.Enabled)
               {
                  if (ImageList != null)
                  {
                     ImageList.Draw(e.Graphics, imageOrigin.X, imageOrigin.Y, button.ImageIndex);
                  }
               }
               else if (DisabledImageList != null)
               {
                  // Disabled buttons are drawn from DisabledImageList, which falls back to
                  // ImageList when none is set.
                  DisabledImageList.Draw(e.Graphics, imageOrigin.X, imageOrigin.Y, button.ImageIndex);
               }
            }
            else
            {
               // A fuchsia hatch, inset 2 pixels, stands in for a missing image: dark downward
               // diagonals when enabled, light upward diagonals when disabled.
               using (Brush hatchBrush = new HatchBrush(
                         button.Enabled ? HatchStyle.DarkDownwardDiagonal : HatchStyle.LightUpwardDiagonal,
                         Color.Fuchsia))
               {
                  Rectangle rect = rectangle;
                  rect.Inflate(-2, -2);
                  e.Graphics.FillRectangle(hatchBrush, rect);
               }
            }
         }
      }
      #endregion
      #region aaThemedToolBar private members
      private void aaThemedToolBar_SystemColorsChanged(object sender, EventArgs e)
      {
         // GetColor is called during each paint, so repainting picks up the new theme colors.
         this.Refresh();
      }

      /// <summary>
      /// Hit-testing uses the current cursor position converted to client coordinates, not the
      /// event's location.
      /// </summary>
      private void aaThemedToolBar_MouseMove(object sender, MouseEventArgs e)
      {
         foreach (ToolBarButton button in this.Buttons)
         {
            Rectangle rectangle = DrawingRectangle(button.Rectangle);
            if (rectangle.Contains(this.PointToClient(Control.MousePosition)))
            {
               // Nothing changes if the pointer is still on the same button or any mouse button is
               // held, so the highlight stays where a press began. A pointer over a gap between
               // buttons also leaves m_currentButton unchanged; only MouseLeave clears it.
               if (object.ReferenceEquals(button, m_currentButton) || 
                   (Control.MouseButtons != MouseButtons.None))
               {
                  break;
               }
               if (m_currentButton != null)
               {
                  // Invalidating the old and new rectangles repaints just those two buttons.
                  this.Invalidate(DrawingRectangle(m_currentButton.Rectangle));
               }
               this.Invalidate(rectangle);
               m_currentButton = button;
               return;
            }
         }
      }

      private void aaThemedToolBar_MouseLeave(object sender, EventArgs e)
      {
         if (m_currentButton != null)
         {
            this.Invalidate(DrawingRectangle(m_currentButton.Rectangle));
            m_currentButton = null;
         }
      }

      /// <summary>
      /// Returns a copy moved down one pixel: (10, 0, 23, 22) becomes (10, 1, 23, 22). Painting and
      /// hit-testing both use it, so they agree on each button's area.
      /// </summary>
      private Rectangle DrawingRectangle(Rectangle buttonRectangle)
      {
         Rectangle rectangle = new Rectangle(buttonRectangle.Location, buttonRectangle.Size);
         rectangle.Offset(0, 1);
         return rectangle;
      }

      #endregion
   }
}
