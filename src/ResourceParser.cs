/*
 * Reads typed values from string resources: an integer, or a size written as "width,height". A
 * lookup that fails or does not parse is logged as a warning and yields 0 or Size.Empty instead of
 * throwing.
 */
using System;
using System.Drawing;
using System.Resources;
using ElleLix.Diagnostics;

namespace ElleLix.HistClient.Util
{
    public class ResourceParser
    {
        private ResourceManager m_resourceManager;

        public ResourceParser(ResourceManager resourceManager)
        {
            m_resourceManager = resourceManager;
        }

        public int GetInt32(string stringName)
        {
            try
            {
                // This catches both a missing resource (GetString throws) and a value that is not
                // a number.
                return int.Parse(GetString(stringName));
            }
            catch (Exception e)
            {
                Logger.LogWarning(e.Message);
            }

            return 0;
        }

        public Size GetSize(string stringName)
        {
            try
            {
                // For example, "120,40" gives Size(120, 40), while "120" or "1,2,3" fails the
                // length check below.
                string[] splitString = GetString(stringName).Split(',');

                if (splitString.Length != 2)
                {
                    throw new ArgumentException("Invalid size resource: " + stringName);
                }

                int width = int.Parse(splitString[0]);
                int height = int.Parse(splitString[1]);

                return new Size(width, height);
            }
            catch (Exception e)
            {
                Logger.LogWarning(e.Message);
            }

            return Size.Empty;
        }

        /// <summary>
        /// A missing resource is turned into an exception so that both callers fall back to their
        /// defaults through their catch blocks.
        /// </summary>
        private string GetString(string stringName)
        {
            string resourceString = m_resourceManager.GetString(stringName);

            if (resourceString == null)
            {
                throw new ArgumentException("Invalid string resource: " + stringName);
            }

            return resourceString;
        }
	}
}
