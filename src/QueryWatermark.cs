/*
 * Builds watermark images for a query view in the grace, demo or no-license state. The grace and
 * demo methods ask the base class how many minutes are left, which also advances its per-minute
 * counter. They build a new image only when that count differs from MinuteAlreadyShow, and
 * otherwise return null so the caller keeps the image it already has. The text comes from the
 * localized format strings held by the base class, and GenWatermarkImage draws it over a named
 * resource image.
 */
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

namespace ElleLix.HistClient.Util
{
    public class QueryWatermark : WatermarkBase
    {
        // Watermark's Images Hardcoded path
        private const string QueryGraceImage = "QueryGrace";
        private const string QueryDemoImage = "QueryDemo";
        private const string QueryDisableImage = "QueryDisable";
        
        public QueryWatermark(int maxDemoModeTime, string[] localizedvalue ) : base(maxDemoModeTime, localizedvalue)
        { 
        }

        public Image GetNoLicenseImage(string noLicenseInfo)
        {
            GenWatermarkImage genWatermarkImage = new GenWatermarkImage(noLicenseInfo, QueryDisableImage);
            return genWatermarkImage.GenerateWatermarkImage(genWatermarkImage.GetQueryConstant);
        }

        public Image CheckGetGraceModeImage()
        {
            Image imgWaterMark = null;
            string strText = string.Empty;

            int currMinutesLeft = CheckGracePeriodLeft();
            // Null is returned when the count has not changed since the last image.
            if (currMinutesLeft != MinuteAlreadyShow)
            {
                // A count of 0 (elapsed equals total) is shown as 1 with the singular format. A
                // negative count matches neither branch below and leaves the text empty.
                if (currMinutesLeft == 0) // grace period starts
                    currMinutesLeft = currMinutesLeft + 1;

                if (currMinutesLeft > 1)
                {
                    strText = string.Format(m_gracePeriodStringPlural, currMinutesLeft);
                }
                else if (currMinutesLeft == 1)
                {
                    strText = string.Format(m_gracePeriodStringOne, currMinutesLeft);
      
                }

                GenWatermarkImage genWatermarkImage = new GenWatermarkImage(strText, QueryGraceImage);
                imgWaterMark = genWatermarkImage.GenerateWatermarkImage(genWatermarkImage.GetQueryConstant);

                // The stored value is the count after the adjustment. At 0 left, 1 is stored, so
                // the next call still sees 0 as different and builds a new image each time.
                MinuteAlreadyShow = currMinutesLeft;
            }

            return imgWaterMark;
        }

        /// <summary>
        /// Same flow as the grace method, but it uses the demo counter, the demo format strings and
        /// the demo background image.
        /// </summary>
        public Image CheckGetDemoModeImage()
        {
            Image imgWaterMark = null;
            string strText = string.Empty;

            int currMinutesLeft = CheckDemoModeMinutesLeft();
            if (currMinutesLeft != MinuteAlreadyShow)
            {
                // demo mode starts
                if (currMinutesLeft == 0)
                    currMinutesLeft = currMinutesLeft + 1;

                if (currMinutesLeft > 1)
                {
                    strText = string.Format(m_demoPeriodStringPlural, currMinutesLeft);
                }
                else if (currMinutesLeft == 1)
                {
                    strText = string.Format(m_demoPeriodStringOne, currMinutesLeft);

                }

                GenWatermarkImage genWatermarkImage = new GenWatermarkImage(strText, QueryDemoImage);
                imgWaterMark = genWatermarkImage.GenerateWatermarkImage(genWatermarkImage.GetQueryConstant);

                MinuteAlreadyShow = currMinutesLeft;
            }

            return imgWaterMark;
        }
    }
}
