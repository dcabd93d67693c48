/*
 * Produces a watermark image for one of two object names. It loads an image through ResourceMgr,
 * copies it onto a 24-bit drawing bitmap, writes the configured text over it at the largest listed
 * font size that fits the width, and returns a separate copy of the result. GenerateWatermarkImage
 * filters the name and calls DoGenerateWatermarkImage, which runs DrawTextOnImage and then
 * DrawResultImage on the Graphics held in a field. That order matters because DrawResultImage
 * disposes that Graphics, and the final Dispose(true) frees the drawing bitmap only after the copy
 * has been taken. Any failure is logged and yields null instead of an image.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;

using ElleLix.Diagnostics;

namespace ElleLix.HistClient.Util
{
    public class GenWatermarkImage
    {
        private int m_alphaShadow;
        private int m_baseImageWidth;
        private int m_baseImageHeight;
        private string m_textForImage;
        private string m_workingObjName;

        private ResourceMgr m_resourceMgr;
        /// <summary>
        /// Drawing surface without an alpha channel, so the translucent text is blended into opaque
        /// pixels; freed by Dispose(true) once DrawResultImage has copied it.
        /// </summary>
        private Bitmap m_baseImageBitmap;
        /// <summary>
        /// Graphics over m_baseImageBitmap shared by both drawing steps; DrawResultImage disposes
        /// it, so text must be drawn first.
        /// </summary>
        private Graphics m_graphicsObject;
        private bool m_bDemo;

        private const string fontName = "Arial";
        private const string QueryObjectName = "Query";
        private const string TrendObjectName = "Trend";
        private const int AlphaMain = 153;
        private const int AlphaWhiteQuery = 255;
        private const int AlphaWhiteTrend = 70;

        /// <summary>
        /// The resource name goes to ResourceMgr, whose image is fetched anew on each generation;
        /// Trend text uses the non-demo colours.
        /// </summary>
        public GenWatermarkImage(string textForImage, string resourceObjName)
        {
            m_textForImage = textForImage;
            m_resourceMgr = new ResourceMgr(resourceObjName);
            m_bDemo = false;
        }

        // Pass through for Demos
        public GenWatermarkImage(string textForImage, string resourceObjName, bool bDemo)
        {
            m_textForImage = textForImage;
            m_resourceMgr = new ResourceMgr(resourceObjName);
            m_bDemo = bDemo;
        }

        /// <summary>
        /// Expose the two object names that GenerateWatermarkImage accepts, so callers can pass
        /// them without repeating the strings.
        /// </summary>
        public string GetQueryConstant
        {
            get 
            { 
                return QueryObjectName; 
            }
        }

        public string GetTrendConstant
        {
            get 
            { 
                return TrendObjectName; 
            }
        }

        /// <summary>
        /// Returns a new image only for the exact, case-sensitive names Query or Trend; any other
        /// name, including null, returns null without touching the resource. The caller owns the
        /// returned image.
        /// </summary>
        public Image GenerateWatermarkImage(string objectName)
        {
            m_workingObjName = objectName;
            Image waterMarkImage = null;

            switch (m_workingObjName)
            {
                case QueryObjectName:
                case TrendObjectName:
                    waterMarkImage = DoGenerateWatermarkImage();
                    break;
            }
            return waterMarkImage;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        private Image DoGenerateWatermarkImage()
        {
            // A fresh resource image is fetched per call; if it is null, reading Width below
            // throws and the call returns null through the catch.
            Image waterMarkImage  = m_resourceMgr.RetrieveResourceImage();

            try
            {
                m_baseImageWidth = waterMarkImage.Width;
                m_baseImageHeight = waterMarkImage.Height;

                m_baseImageBitmap = new Bitmap(m_baseImageWidth, 
                                               m_baseImageHeight, 
                               PixelFormat.Format24bppRgb);
                m_baseImageBitmap.SetResolution(waterMarkImage.HorizontalResolution,
                                                waterMarkImage.VerticalResolution);

                m_graphicsObject = Graphics.FromImage(m_baseImageBitmap);
                // Improves background transparency quality
                m_graphicsObject.SmoothingMode = SmoothingMode.AntiAlias;

                m_graphicsObject.DrawImage(waterMarkImage, 
                    new Rectangle(0, 0, m_baseImageWidth, m_baseImageHeight), 
                    0, 0, m_baseImageWidth, m_baseImageHeight, GraphicsUnit.Pixel);

                // Text first, then the result copy: DrawResultImage disposes m_graphicsObject and
                // replaces waterMarkImage with the copy through the ref argument.
                DrawTextOnImage(ref m_graphicsObject);

                DrawResultImage(ref m_graphicsObject, ref waterMarkImage);

            }
            catch (Exception ex)
            {
                // Both drawing methods throw a new Exception that carries the original's
                // InnerException, not the original itself, so a plain failure arrives with no
                // inner exception and the whole wrapper is logged; only a non-empty inner message
                // makes the inner exception the one logged.
                if ((ex.InnerException == null) || (ex.InnerException.Message == string.Empty))
                {
                    Logger.LogError("GenerateWatermarkImage: " + ex.ToString());
                }
                else if (ex.InnerException != null)
                {
                    Logger.LogError("Inner Exception: " + ex.InnerException.ToString());
                }

                // After DrawResultImage has run, this is the copy rather than the resource image;
                // either way it is released and the method returns null.
                if (waterMarkImage != null)
                {
                    waterMarkImage.Dispose();
                    waterMarkImage = null;
                }
            }
            finally
            {
                // Clean-up all locals
                Dispose(true);
            }
            return waterMarkImage;
        }

        private void Dispose(bool disposeResource)
        {
            if (disposeResource)
            {
                if (m_baseImageBitmap != null)
                {
                    m_baseImageBitmap.Dispose();
                }
                if (m_graphicsObject != null)
                {
                    m_graphicsObject.Dispose();
                }
            }
        }

        /// <summary>
        /// Takes a copy of the drawn base bitmap as the image to return and swaps it into the
        /// caller's reference through ref. It also disposes the Graphics passed in, which is the
        /// shared m_graphicsObject, so no drawing is possible after it.
        /// </summary>
        private void DrawResultImage(ref Graphics graphicsObject, ref Image waterMarkImageBase)
        {
            // With watermark image
            Bitmap watermarkImage = null;

            Graphics imageGraphics = null;
            ColorMap colorMap = null;

            try
            {
                // new Bitmap(Image) makes a separate bitmap from the drawn pixels, so it stays
                // valid after m_baseImageBitmap is disposed.
                watermarkImage = new Bitmap(m_baseImageBitmap);
                watermarkImage.SetResolution(waterMarkImageBase.HorizontalResolution, waterMarkImageBase.VerticalResolution);

                imageGraphics = Graphics.FromImage(watermarkImage);

                using (ImageAttributes imageAttributes = new ImageAttributes())
                {
                    // The remap has one entry: exactly opaque pure green is replaced with fully
                    // transparent black, and every other colour is left alone by it.
                    colorMap = new ColorMap();
                    colorMap.OldColor = Color.FromArgb(AlphaWhiteQuery, 0, AlphaWhiteQuery, 0); // green
                    colorMap.NewColor = Color.FromArgb(0, 0, 0, 0); // fully transparent

                    ColorMap[] remapTable = { colorMap };

                    // Sets the color remap table for either default or bitmap
                    imageAttributes.SetRemapTable(remapTable, ColorAdjustType.Bitmap);

                    // Sets transparency = 0.7 when creating the image's new Graphics
                    ColorMatrix colorMatrix = new ColorMatrix(new float[][]{
                                            new float[] {1.0F, 0.0F, 0.0F, 0.0F, 0.0F},
                                            new float[] {0.0F, 1.0F, 0.0F, 0.0F, 0.0F},
                                            new float[] {0.0F, 0.0F, 1.0F, 0.0F, 0.0F},
                                            new float[] {0.0F, 0.0F, 0.0F, 0.3F, 0.0F},
                                            new float[] {0.0F, 0.0F, 0.0F, 0.0F, 1.0F}});

                    // Set the color matrix attribute.
                    imageAttributes.SetColorMatrix(colorMatrix, ColorMatrixFlag.Default, ColorAdjustType.Bitmap);
                }
            }
            catch (Exception ex)
            {
                // The method name is prefixed to the message; the original exception itself is not
                // kept, only its inner exception.
                throw new Exception("DrawResultImage: " + ex.Message, ex.InnerException);
            }
            finally
            {
                // Clean-up
                if (graphicsObject != null)
                {
                    graphicsObject.Dispose();
                }
                if (imageGraphics != null)
                {
                    imageGraphics.Dispose();
                }

                // Assigned in finally, so the caller's reference is set even if the copy throws.
                // It is null if the copy was never made. The resource image it replaces is
                // released.
                waterMarkImageBase.Dispose();
                waterMarkImageBase = watermarkImage;
            }
        }

        /// <summary>
        /// Writes m_textForImage centred on the drawing bitmap through the Graphics passed in,
        /// choosing the largest font from a per-object size list whose measured width fits the
        /// image. Colour, alpha and vertical position depend on the object name and, for Trend, on
        /// the demo flag.
        /// </summary>
        private void DrawTextOnImage(ref Graphics graphicsObject)
        {
            // Font sizes greater than waterMarkImage size make no sense
            int[] queryFontSize = {16, 14, 12, 10, 8, 6, 4};
            // Sizes are tried from first to last, so each list must run from largest to smallest
            // for the first fit to be the largest.
            int[] trendFontSize = {28, 26, 22, 20, 18, 16, 14, 12, 10, 8, 6, 4 };
            int[] fontSize = null;

            Font mainFont = null;
            SolidBrush brush = null;
            SolidBrush brushShadow = null;
            PointF pointShadow = PointF.Empty;
            PointF pointMain = PointF.Empty;
            SizeF stringSize = new SizeF();

            bool bDrawShadowText = false;
            int rgbRed = 0;
            int rgbGreen = 0;
            int rgbBlue = 0;

            try
            {
                switch (m_workingObjName)
                {
                    case QueryObjectName:
                        fontSize = queryFontSize;
                        break;
                    case TrendObjectName:
                    default:
                        fontSize = trendFontSize;
                        break;
                }
                // If no size fits, the loop ends with the last and smallest size, 4, still in
                // mainFont.
                for (int i = 0; i < fontSize.Length; i++)
                {
                    if (mainFont != null)
                    {
                        mainFont.Dispose();
                    }
                    mainFont = new Font(fontName, 
                                        fontSize[i], 
                                        System.Drawing.FontStyle.Regular);
                    stringSize = graphicsObject.MeasureString(m_textForImage, mainFont);
                    // Both widths are truncated to whole numbers and the text must be strictly
                    // narrower. Example: for a 200-pixel image, text measuring 231.4 at 28 points
                    // fails, while 199.8 at 26 points becomes 199 < 200 and stops the loop.
                    if ((UInt16)stringSize.Width < (UInt16)m_baseImageWidth)
                    {
                        break;
                    }
                }

                float textTop = float.MinValue;
                switch(m_workingObjName)
                {
                    case QueryObjectName:
                        // Query text sits 2 pixels above the top edge, in black, and is the only
                        // case that draws a white shadow.
                        textTop = -2;
                        rgbRed = 0;
                        rgbGreen = 0;
                        rgbBlue = 0;
                        m_alphaShadow = AlphaWhiteQuery;
                        bDrawShadowText = true;
                        break;
                    case TrendObjectName:
                        // Trend text is centred vertically by treating 17 percent of the height as
                        // the text block; for a height of 100, totalTextHeight is 17 and textTop
                        // is (100 - 17) / 2 = 41 after integer division.
                        int totalTextHeight = (int)(m_baseImageHeight * .17);
                        textTop = ((m_baseImageHeight - totalTextHeight) / 2);
                        if (m_bDemo == false)
                        {
                            rgbRed = 0xB3;
                            rgbGreen = 0xF8;
                            rgbBlue = 0x81;
                        }
                        else
                        {
                            rgbRed = 0xFF;
                            rgbGreen = 0xCD;
                            rgbBlue = 0xda;
                        }
                        m_alphaShadow = AlphaWhiteTrend;
                        break;
                }

                // Integer division: a width of 201 gives a centre of 100; with centre alignment
                // DrawString centres the text on this x.
                float textCenterX = m_baseImageWidth / 2;
                using (StringFormat stringFormat = new StringFormat())
                {
                    stringFormat.Alignment = StringAlignment.Center;

                    brush = new SolidBrush(Color.FromArgb(AlphaMain, rgbRed, rgbGreen, rgbBlue));
                    pointMain = new PointF(textCenterX, textTop);
                    graphicsObject.DrawString(m_textForImage, mainFont, brush, pointMain, stringFormat);

                    // The shadow is drawn after the main text, 2 pixels right and down, so it lies
                    // on top of the main text where they overlap.
                    if (bDrawShadowText)
                    {
                        brushShadow = new SolidBrush(Color.FromArgb(m_alphaShadow, 
                                                                    AlphaWhiteQuery, 
                                                                    AlphaWhiteQuery, 
                                                                    AlphaWhiteQuery));
                        pointShadow = new PointF(textCenterX + 2, textTop + 2);
                        graphicsObject.DrawString(m_textForImage, mainFont, brushShadow, pointShadow, stringFormat);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Exception = " + ex.ToString());
                if (ex.InnerException != null)
                {
                    Logger.LogWarning("Exception = " + ex.InnerException.ToString());
                }

                // Logs the exception and its inner exception, then throws a new one that
                // DoGenerateWatermarkImage catches and logs again.
                throw new Exception("DrawTextOnImage: " + ex.Message, ex.InnerException);
            }
            finally
            {
                // Clean-up
                if (brushShadow != null)
                {
                    brushShadow.Dispose();    
                }
                if (brush != null)
                {
                    brush.Dispose();
                }
                if (mainFont != null)
                {
                    mainFont.Dispose();
                }
            }
        }
    }
}
