using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using ElleLix.CommonUI.ThemeColor;
using System.Text;


namespace ElleLix.HistClient.Util
{
   /// <summary>
   /// Provide utility functions & helpers
   /// </summary>
   public class aaThemeUtilities
   {
      public static readonly int WM_THEMECHANGED = 794;
      private static IThemeColor s_themeColorProvider = null;

      static aaThemeUtilities()
      {
         // If the theme colour provider cannot be created, errors are swallowed and the provider
         // stays null, so GetColor returns black.
         try
         {
             s_themeColorProvider = new aaThemeColor();
         }
         catch
         {
         }
      }

      private aaThemeUtilities()
      {
      }

      private static bool m_bThemeEnabled = false;
      public static bool ThemeEnabled
      {
         get
         {
            return m_bThemeEnabled;
         }
         set
         {
            m_bThemeEnabled = value;
         }
      }

      public static IThemeColor ThemeColorProvider
      {
         get
         {
            return s_themeColorProvider;
         }
      }

      ///<summary>
      /// Returns Color from the ThemeColor DLL.
      ///</summary>
      ///<param name="part"> Eg. EUserInterfacePart.MenuStripGradientBegin </param>
      ///<returns>  </returns>
      public static Color GetColor(EUserInterfacePart part)
      {
         // The toolbar button highlight color may be overridden by the profile setting
         // "ToolbarButtonHighlightColor" in the "HistClient" section

         bool bFound = false;
         // Black is returned when neither the profile override nor the provider yields a colour.
         Color color = Color.FromArgb(0, 0, 0);

         // Only ButtonCheckedGradientBegin can be overridden from the profile; every other part
         // comes from the theme provider.
         if (part == EUserInterfacePart.ButtonCheckedGradientBegin)
         {
            bFound = true;

            StringBuilder colorString = new StringBuilder(50);
            // Fewer than 5 characters cannot hold three numbers separated by spaces, as in "1 2
            // 3", so the override is ignored.
            if (NativeMethods.GetProfileString("HistClient", "ToolbarButtonHighlightColor",
               "", colorString, (uint)colorString.Capacity) < 5)
            {
               bFound = false;
            }
            else
            {
               // Split color tuple, format: "255 255 255", resulting 3 variables
               try
               {
                  // Exactly three tokens split on single spaces are required; extra spaces,
                  // numbers that do not parse, or values outside 0 to 255 (which FromArgb rejects)
                  // fall back to the theme colour.
                  string[] tokens = colorString.ToString().Split(' ');
                  if (tokens.Length == 3)
                  {
                     int red = Convert.ToInt32(tokens[0], System.Globalization.CultureInfo.InvariantCulture);
                     int green = Convert.ToInt32(tokens[1], System.Globalization.CultureInfo.InvariantCulture);
                     int blue = Convert.ToInt32(tokens[2], System.Globalization.CultureInfo.InvariantCulture);
                     color = Color.FromArgb(red, green, blue);
                  }
                  else
                  {
                     bFound = false;
                  }
               }
               catch (Exception)
               {
                  bFound = false;
               }
            }
         }

         if (!bFound && ThemeColorProvider != null)
         {
            try
            {
               // Provider errors are swallowed, and the colour stays black.
               color = ThemeColorProvider.GetColor(part);
            }
            catch
            {
            }
         }

         return color;
      }

      public static void OnThemeChanged()
      {
         if (ThemeColorProvider != null)
         {
            ThemeColorProvider.OnThemeChanged();
         }
      }

      /// <summary>
      /// Common utility method for a filling rectangle with a gradient
      /// </summary>
      /// <param name="g">The graphics object</param>
      /// <param name="r">The rectangle object representing our area.</param>
      /// <param name="start">start color</param>
      /// <param name="end">end.</param>
      /// <param name="mode"></param>
      public static void FillRectangle(Graphics g, Rectangle r, Color start, Color end, LinearGradientMode mode)
      {
         // Empty or negative rectangles are skipped, because LinearGradientBrush throws on a
         // zero-sized rectangle.
         if (g == null || r.Width <= 0 || r.Height <= 0)
         {
            return;
         }

         using (Brush brush = new LinearGradientBrush(r, start, end, mode))
         {
            g.FillRectangle(brush, r);
         }
      }

      /// <summary>
      /// Common utility method for a rectangle with a border at the edge
      /// </summary>
      /// <param name="g">Graphics</param>
      /// <param name="r">Rectangle Dimension</param>
      /// <param name="border">Color of border</param>
      public static void DrawRectangle(Graphics g, Rectangle r, Color border)
      {
         if (g == null || r.Width <= 1 || r.Height <= 1)
         {
            return;
         }
         using (Pen pen = new Pen(border))
         {
            // Width and height are reduced by one so the outline stays inside r, since
            // DrawRectangle draws one pixel beyond its extent.
            g.DrawRectangle(pen, r.X, r.Y, r.Width - 1, r.Height - 1);
         }
      }
   }
}
