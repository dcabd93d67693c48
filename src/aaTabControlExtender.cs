using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Security.Permissions;
using System.Windows.Forms;
using System.ComponentModel;
using ElleLix.CommonUI.ThemeColor;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// signal the designer that this component has properties to be sited and edited at design time,
    /// this will cause the designer to look for Get/Set methods in this component in the Designer-generated InitializeComponent method
    /// </summary>
    [ProvideProperty("UserPainted", typeof(TabPage))]
    [ProvideProperty("UserDrawnTabs", typeof(TabControl))]
    public class aaTabControlExtender : Component, IExtenderProvider
    {
        /// <summary>
        /// private members
        /// </summary>
        // The values are kept per control, since one extender serves several tab controls and pages.
        private readonly Dictionary<Component, bool> m_userDrawnTabs = new Dictionary<Component, bool>();
        private readonly Dictionary<Component, bool> m_userPaintedTab = new Dictionary<Component, bool>();
        private readonly DrawItemEventHandler m_drawItemEventhandler;
        private readonly PaintEventHandler m_paintEventHandler;

        public aaTabControlExtender()
        {
            m_drawItemEventhandler = tabControl_DrawItem;
            m_paintEventHandler = tabPage_Paint;
        }

        /// <summary>
        /// implement Set and Get methods for the property "UserPainted" on the TabPage object
        /// </summary>
        /// <param name="component">TabPage object</param>
        /// <param name="bUserDrawn">flag to see if it is user drawn</param>
        public void SetUserPainted(Component component, bool bUserDrawn)
        {
            // cache the value so that we can return it
            m_userPaintedTab[component] = bUserDrawn;
            TabPage tabPage = component as TabPage;

            // Handlers are attached only while theming is enabled; with theming off, the value is
            // stored but has no effect.
            if ((tabPage != null) && (aaThemeUtilities.ThemeEnabled))
            {
                // subscribe or unsubscribe OnPaint handler
                if (bUserDrawn)
                    tabPage.Paint += m_paintEventHandler;
                else
                    tabPage.Paint -= m_paintEventHandler;

                // invalidate the entire TabPage so that our paint method gets called
                tabPage.Invalidate();
            }
        }
        /// <summary>
        /// Getter for UserPainted property
        /// </summary>
        /// <param name="component">TabPage object</param>
        /// <returns>returns true if it is user drawn</returns>
        public bool GetUserPainted(Component component)
        {
            bool userPainted;
            return m_userPaintedTab.TryGetValue(component, out userPainted) && userPainted;
        }

        /// <summary>
        /// implement Set and Get methods for the property "UserDrawnTabs" on the TabControl object
        /// </summary>
        /// <param name="component">TabControl object</param>
        /// <param name="userDrawnTabs">flag to see if it is user drawn</param>
        public void SetUserDrawnTabs(Component component, bool userDrawnTabs)
        {
            // cache the value so that we can return it
            m_userDrawnTabs[component] = userDrawnTabs;
            TabControl tabControl = component as TabControl;
            
            if ((tabControl != null) && (aaThemeUtilities.ThemeEnabled))
            {
                // subscribe or unsubscribe OnDrawItem handler  
                // we need two event handler in order to override the way the tab texts are drawn
                if (userDrawnTabs)
                {
                    // Owner drawing must be on, or DrawItem is never raised; turning the flag off
                    // detaches the handler but leaves DrawMode as it is.
                    tabControl.DrawMode = TabDrawMode.OwnerDrawFixed;
                    tabControl.DrawItem += m_drawItemEventhandler;
                }
                else
                {
                    tabControl.DrawItem -= m_drawItemEventhandler;
                }

                // invalidate the entire TabControl so that our paint method gets called
                tabControl.Invalidate();
            }
        }
        
        /// <summary>
        /// Getter for UserDrawnTabs property
        /// </summary>
        /// <param name="component">TabControl object</param>
        /// <returns>returns true if it is user drawn</returns>
        public bool GetUserDrawnTabs(Component component)
        {
            bool userDrawnTabs;
            return m_userDrawnTabs.TryGetValue(component, out userDrawnTabs) && userDrawnTabs;
        }

        /// <summary>
        /// implement IExtenderProvider interface so that the designer knows to show the new property
        /// </summary>
        /// <param name="component">component being asking for extendibility</param>
        /// <returns>true if the component can be extended, false otherwise</returns>
        public bool CanExtend(object component)
        {
            // Only TabControl and TabPage get the extended properties in the designer.
            return (component is TabControl) || (component is TabPage);
        }

        /// <summary>
        /// Paint method for drawing the tab and tab text manually
        /// </summary>
        /// <param name="sender">The TabControl object</param>
        /// <param name="e">DrawItemEventArgs for TabControl</param>
        private void tabControl_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Assumes the sender is a TabControl; any other sender causes a NullReferenceException
            // on the next line.
            TabControl tabControl = sender as TabControl;
            TabPage tabPage = tabControl.TabPages[e.Index];
            Rectangle rect = e.Bounds;
            // fill the background of this tab
            using (Brush tabBackgroundBrush = new SolidBrush(aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_TAB_BACKGROUND)))
            {
                e.Graphics.FillRectangle(tabBackgroundBrush, rect);
            }
            
            // draw the icon
            if ((tabControl.ImageList != null) && (tabPage.ImageIndex != -1))
            {
                try
                {
                    // A bad ImageIndex throws here; the empty catch then skips the icon and keeps
                    // the text rectangle unchanged.
                    Image icon = tabControl.ImageList.Images[tabPage.ImageIndex]; // This can throws an Array index out of bounds exception

                    // tab is not selected, move it up by 2, otherwise draw it in the correct location
                    int y = (rect.Top + rect.Bottom - icon.Height) / 2;
                    int x = rect.X + 1;
                    if (e.State != DrawItemState.Selected)
                    {
                        y -= 2;
                    }
                    else
                    {
                        x += 2;
                    }
                    e.Graphics.DrawImageUnscaled(icon, x, y);
                    // The text starts after the icon plus 4 px; for example, a 16 px icon at x =
                    // X+3 moves the text 23 px in.
                    int width = icon.Width + 1 + 3 + x - rect.X; // + 1 the rectangle and 4 extra pixels
                    rect = new Rectangle(rect.X + width, y, rect.Width - width, rect.Height);
                }
                catch
                {
                }
            }
            else // draw the text if there is no icon as well
            {
                // Without an icon, the text is centred by offsetting the whole bounds by half the
                // free width and height.
                Font font = tabControl.Font;
                int fontWidth = (int)e.Graphics.MeasureString(tabPage.Text, font).Width;
                int fontHeight = (int)font.GetHeight();
                rect.Offset((e.Bounds.Width - fontWidth) / 2, (e.Bounds.Height - fontHeight) / 2);
            }
            
            // draw the foreground text using the tab foreground colour
            using (Brush foregroundBrush = new SolidBrush(tabPage.ForeColor))
            {
                // The text uses the page's ForeColor and the control font, clipped to the
                // rectangle worked out above.
                e.Graphics.DrawString(tabPage.Text, tabControl.Font, foregroundBrush, rect);
            }
        }

        /// <summary>
        /// paint method for painting the tabpage with a gradient and control border
        /// </summary>
        /// <param name="sender">TabPage object</param>
        /// <param name="e">PaintEventArgs</param>
        [UIPermissionAttribute(SecurityAction.Assert, Unrestricted = true)]
        private void tabPage_Paint(object sender, PaintEventArgs e)
        {
            TabPage tabPage = sender as TabPage;
            // The parent is assumed to be a TabControl; a page outside one makes the Alignment
            // read throw.
            TabControl tabControl = (tabPage.Parent as TabControl);

            // invert the gradient colors if we're looking from a different angle
            Color gradientStart = aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_TAB_BACKGROUND);
            Color gradientEnd = aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_CONTROL_BACKGROUND);
            LinearGradientMode mode = LinearGradientMode.Vertical;
            // Top alignment fades from tab colour to control colour downwards; Bottom and Right
            // reverse the colours so the tab side stays tab-coloured, and Left and Right run
            // horizontally.
            switch (tabControl.Alignment)
            {
                case TabAlignment.Bottom:
                    gradientEnd = aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_TAB_BACKGROUND);
                    gradientStart = aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_CONTROL_BACKGROUND);
                    break;
                case TabAlignment.Left:
                    mode = LinearGradientMode.Horizontal;
                    break;
                case TabAlignment.Right:
                    gradientEnd = aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_TAB_BACKGROUND);
                    gradientStart = aaThemeUtilities.GetColor(EUserInterfacePart.UIPART_CONTROL_BACKGROUND);
                    mode = LinearGradientMode.Horizontal;
                    break;
            }

            aaThemeUtilities.FillRectangle(e.Graphics, new Rectangle(0, 0, tabPage.Width, tabPage.Height), gradientStart, gradientEnd, mode);
        }
    }
}
