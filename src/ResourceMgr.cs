using System;
using Microsoft.Win32;
using System.IO;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;

namespace ElleLix.HistClient.Util
{
    /// <summary>
    /// Finds an embedded .jpg resource whose name has a dot-separated part equal to the given name,
    /// compared without case.
    /// </summary>
    public class ResourceMgr
    {
        // name of the image
        private string m_resourceObjectName;

        // extension of the image file.
        private const string imageFileExt = ".jpg";

        public ResourceMgr(string resourceObjName)
        {
            m_resourceObjectName = resourceObjName;
        }

        public Image RetrieveResourceImage()
        {
            Image imgGenerated = null;
            Stream imgStream = null;
            char[] delimit = { '.' };
            bool bImageFound = false;

            //Fetch our executing assembly
            Assembly assembly = Assembly.GetExecutingAssembly();

            //Our jpeg image resource names will end in *.jpg
            string[] images = assembly.GetManifestResourceNames();

            try
            {
                //Check each file that exists in the manifest for jpg extension
                foreach (string name in images)
                {
                    // Only resources ending in .jpg are checked; for example,
                    // "Ns.Images.QueryDemo.jpg" matches the name "QueryDemo".
                    if (name.ToLower().EndsWith(imageFileExt.ToLower()))
                    {
                        //Compare each dot separated part of the name with the resource object name
                        string[] parts = name.Split(delimit);

                        foreach (string part in parts)
                        {
                            if (part.ToLower().CompareTo(m_resourceObjectName.ToLower()) == 0)
                            {
                                bImageFound = true;
                                break;
                            }
                        }

                        // Once a part matches, the flag stays set, so a later .jpg is also taken
                        // if this stream is null.
                        if (bImageFound)
                        {
                            imgStream = assembly.GetManifestResourceStream(name);
                            if (imgStream != null)
                            {
                                // The image is loaded before the stream is closed, and the loop
                                // stops at the first match.
                                imgGenerated = Image.FromStream(imgStream);
                                imgStream.Close();
                                imgStream = null;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message and inner exception are carried over, so the stack trace of the
                // original exception is lost.
                throw new Exception("GetResouceManager: " + ex.Message, ex.InnerException);
            }

            // Returns null when no resource matches.
            return imgGenerated;
        }
    }
}
