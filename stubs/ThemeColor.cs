// Stand-in for the maker's theme colour library (ElleLix.CommonUI.ThemeColor), which is not
// available here. The colours of each user interface part are worked out from the system colours
// and worked out again when the theme changes.
using System.Collections.Generic;
using System.Drawing;

namespace ElleLix.CommonUI.ThemeColor
{
    public enum EUserInterfacePart
    {
        ButtonCheckedGradientBegin,
        ButtonCheckedGradientEnd,
        ButtonPressedGradientBegin,
        ButtonPressedGradientEnd,
        ButtonSelectedGradientBegin,
        ButtonSelectedGradientEnd,
        ButtonSelectedBorder,
        MenuStripGradientBegin,
        MenuStripGradientEnd,
        OpaqueMenuStripGradientBegin,
        OpaqueMenuStripGradientEnd,
        ToolStripSeparator,
        UIPART_TAB_BACKGROUND,
        UIPART_CONTROL_BACKGROUND,
        Ui_Panel_Background_UserChoice,
        Ui_Panel_Background_UserChoice_BackEnd,
        Ui_Panel_Framing_SideBar,
        Ui_Panel_Framing_SideBar_BackEnd
    }

    public interface IThemeColor
    {
        Color GetColor(EUserInterfacePart part);
        void OnThemeChanged();
    }

    public class aaThemeColor : IThemeColor
    {
        private Dictionary<EUserInterfacePart, Color> m_colors;

        public aaThemeColor()
        {
            OnThemeChanged();
        }

        public Color GetColor(EUserInterfacePart part)
        {
            return m_colors[part];
        }

        public void OnThemeChanged()
        {
            Color highlight = SystemColors.Highlight;
            Color control = SystemColors.Control;
            Color window = SystemColors.Window;
            Color dark = SystemColors.ControlDark;

            Dictionary<EUserInterfacePart, Color> colors = new Dictionary<EUserInterfacePart, Color>();
            colors[EUserInterfacePart.ButtonCheckedGradientBegin] = Blend(highlight, control, 0.25);
            colors[EUserInterfacePart.ButtonCheckedGradientEnd] = Blend(highlight, control, 0.4);
            colors[EUserInterfacePart.ButtonPressedGradientBegin] = Blend(highlight, window, 0.5);
            colors[EUserInterfacePart.ButtonPressedGradientEnd] = Blend(highlight, window, 0.65);
            colors[EUserInterfacePart.ButtonSelectedGradientBegin] = Blend(highlight, dark, 0.6);
            colors[EUserInterfacePart.ButtonSelectedGradientEnd] = Blend(highlight, dark, 0.75);
            colors[EUserInterfacePart.ButtonSelectedBorder] = highlight;
            colors[EUserInterfacePart.MenuStripGradientBegin] = Blend(control, window, 0.5);
            colors[EUserInterfacePart.MenuStripGradientEnd] = control;
            colors[EUserInterfacePart.OpaqueMenuStripGradientBegin] = control;
            colors[EUserInterfacePart.OpaqueMenuStripGradientEnd] = Blend(control, dark, 0.5);
            colors[EUserInterfacePart.ToolStripSeparator] = dark;
            colors[EUserInterfacePart.UIPART_TAB_BACKGROUND] = Blend(highlight, window, 0.2);
            colors[EUserInterfacePart.UIPART_CONTROL_BACKGROUND] = control;
            colors[EUserInterfacePart.Ui_Panel_Background_UserChoice] = window;
            colors[EUserInterfacePart.Ui_Panel_Background_UserChoice_BackEnd] = control;
            colors[EUserInterfacePart.Ui_Panel_Framing_SideBar] = Blend(highlight, dark, 0.5);
            colors[EUserInterfacePart.Ui_Panel_Framing_SideBar_BackEnd] = dark;
            m_colors = colors;
        }

        // Mixes the share of the first colour given by weight with the rest of the second.
        private static Color Blend(Color first, Color second, double weight)
        {
            return Color.FromArgb(
                (int)(first.R * weight + second.R * (1 - weight)),
                (int)(first.G * weight + second.G * (1 - weight)),
                (int)(first.B * weight + second.B * (1 - weight)));
        }
    }
}
