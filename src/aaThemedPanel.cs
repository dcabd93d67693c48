/*
 * Panel that paints its own background as a gradient from BackColor to BackEndColor in
 * LinearGradientMode, using theme colours read once in the constructor. With SizeToChildren set,
 * OnPaintBackground paints a horizontal side-bar gradient across the whole panel and then covers
 * it, from the left edge to just past the rightmost visible child, with the back gradient. A
 * change of system colours triggers an immediate repaint.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.ComponentModel;
using System.Windows.Forms;
using System.Security.Permissions;
using ThemeColor = ElleLix.CommonUI.ThemeColor;

namespace ElleLix.HistClient.Util
{
	/// <summary>
	/// Themed Panel.
	/// </summary>
    public class aaThemedPanel : Panel
    {
        private System.ComponentModel.Container components = null;
        private Color m_backEndColor;
        private LinearGradientMode m_linearGradientMode;
        private bool m_bSizeToChildren;

        public aaThemedPanel()
        {
            InitializeComponent();

            // With UserPaint and AllPaintingInWmPaint the whole background comes from
            // OnPaintBackground, double-buffered; SupportsTransparentBackColor lets BackColor
            // carry an alpha value.
            this.SetStyle(ControlStyles.UserPaint | ControlStyles.SupportsTransparentBackColor |
                ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

            m_linearGradientMode = LinearGradientMode.Vertical;
            this.BackColor       = aaThemeUtilities.GetColor(ThemeColor.EUserInterfacePart.Ui_Panel_Background_UserChoice);
            this.BackEndColor    = aaThemeUtilities.GetColor(ThemeColor.EUserInterfacePart.Ui_Panel_Background_UserChoice_BackEnd);
            this.SizeToChildren  = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));

            this.SystemColorsChanged += new EventHandler(aaThemedPanel_SystemColorsChanged);
        }

        /// <summary>
        /// These properties are plain fields: setting them does not invalidate the panel, so a new
        /// value shows on the next paint.
        /// </summary>
        public Color BackEndColor
        {
            get  { return m_backEndColor; }
            set  { m_backEndColor = value; }
        }

        public LinearGradientMode LinearGradientMode
        {
            get { return m_linearGradientMode; }
            set { m_linearGradientMode = value; }
        }

        public bool SizeToChildren
        {
            get { return m_bSizeToChildren; }
            set { m_bSizeToChildren = value; }
        }

        [PermissionSet(SecurityAction.Demand, Name="Execution"), 
        UIPermission(SecurityAction.Assert, Unrestricted=true)]
        protected override void OnParentChanged(EventArgs e)
        {
            // Runs only when attached to a parent; reading Parent.Handle creates the parent's
            // window handle if needed, then this panel's handle is recreated.
            if(this.Parent != null)
            {
                this.CreateParams.Parent = this.Parent.Handle;
                this.RecreateHandle();            
            }
            base.OnParentChanged (e);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            if (e != null)
            {
                int rightWidth = this.Width;
                // Example: visible children with Right of 120 and 80 give rightWidth 126; with no
                // visible child it stays 0 and the side bar covers the whole panel.
                if (this.SizeToChildren)
                {
                    rightWidth = 0;
                    foreach (Control control in this.Controls)
                    {
                        if ((control.Visible) && ((control.Right + 6) > rightWidth))
                            rightWidth = control.Right + 6;
                    }

                    // Ok we calculated the right width, draw the SideBarBackground
                    aaThemeUtilities.FillRectangle(e.Graphics, new Rectangle(0, 0, this.Width, this.Height),
                        aaThemeUtilities.GetColor(ThemeColor.EUserInterfacePart.Ui_Panel_Framing_SideBar),
                        aaThemeUtilities.GetColor(ThemeColor.EUserInterfacePart.Ui_Panel_Framing_SideBar_BackEnd),
                        LinearGradientMode.Horizontal);
                }

                // Fill Rectangle with back color; equal colours give a plain fill of that colour.
                // Drawn after the side bar, so it covers the left part up to rightWidth and
                // leaves the side bar visible to the right.
                aaThemeUtilities.FillRectangle(e.Graphics,
                    new Rectangle(0, 0, rightWidth, this.Height),
                    this.BackColor,
                    this.BackEndColor,
                    this.LinearGradientMode);
            }
        }

        /// <summary>
        /// Refresh repaints at once; BackColor and BackEndColor keep their stored values, while the
        /// side-bar colours are fetched again on every paint.
        /// </summary>
        private void aaThemedPanel_SystemColorsChanged(object sender, System.EventArgs e)
        {
            this.Refresh();
        }
    }
}
