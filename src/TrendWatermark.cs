/*
 * Builds grace and demo watermark images for a trend view from a remaining count that the caller
 * passes in, rather than from the base class's minute counters. The count is formatted with the
 * base class's localized strings, and GenWatermarkImage draws it over the named resource image.
 */
using System.Drawing;
using System.Resources;

namespace ElleLix.HistClient.Util
{
    public class TrendWatermark : WatermarkBase
    {
        // Watermark's Images Hardcoded path
        private const string TrendGraceImage = "TrendGrace";
        private const string TrendDemoImage = "TrendDemo";

        private int m_gracePeriodLeft = 1;
        public int gracePeriodLeft
        {
            get { return m_gracePeriodLeft; }
            set { m_gracePeriodLeft = value; }
        }

        public TrendWatermark(int maxDemoModeTime, string[] localizedStrings) : base(maxDemoModeTime, localizedStrings)
        {
        }

        public Image ShowGraceImage(string orgBackgroundImgPath, int gracePeriodLeft)
        {
            string strText = string.Empty;

            // Only the first background path is kept; later calls leave it alone while the field
            // is non-empty.
            if (m_imageBeforeGracePeriod == string.Empty)
                m_imageBeforeGracePeriod = orgBackgroundImgPath;

            // Counts of 1 or less, including 0 and negatives, use the singular format with the
            // number 1. For example, 0 shows as 1, and 5 uses the plural format with 5.
            if (gracePeriodLeft <= 1)
            {
                strText = string.Format(m_gracePeriodStringOne, 1);
            }
            else
            {
                strText = string.Format(m_gracePeriodStringPlural, gracePeriodLeft);
            }

            GenWatermarkImage genWatermarkImage = new GenWatermarkImage(strText, TrendGraceImage, false);
            return genWatermarkImage.GenerateWatermarkImage(genWatermarkImage.GetTrendConstant);
        }

        /// <summary>
        /// Applies the same clamping as the grace method, using the demo format strings.
        /// </summary>
        public Image ShowDemoImage(int demoPeriodLeft)
        {
            string strText = string.Empty;

            if (demoPeriodLeft <= 1)
            {
                strText = string.Format(m_demoPeriodStringOne, 1);
            }
            else
            {
                strText = string.Format(m_demoPeriodStringPlural, demoPeriodLeft);
            }

            GenWatermarkImage genWatermarkImage = new GenWatermarkImage(strText, TrendDemoImage, true);
            return genWatermarkImage.GenerateWatermarkImage(genWatermarkImage.GetTrendConstant);
        }
    }
}
