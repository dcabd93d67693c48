/*
 * Subclasses XmlDocument so that Load(string) and LoadXml both read through an XmlReader built
 * from GetXmlReaderSettings, instead of the base class's own readers. Both methods pass the reader
 * to SecureLoad, a virtual hook that calls the base reader-based Load, and dispose the reader once
 * it returns.
 */
namespace ElleLix.HistClient.Util
{
    using System.Net;
    using System.Xml;

    public class SecureXmlDocument : XmlDocument
    {
        #region Overriden Methods from XmlDocument

        public override void Load(string filename)
        {
            XmlReaderSettings settings = GetXmlReaderSettings();
            using (XmlReader reader = XmlReader.Create(filename, settings))
            {
                SecureLoad(reader);
            }
        }

        public override void LoadXml(string xml)
        {
            XmlReaderSettings settings = GetXmlReaderSettings();

            using (System.IO.StringReader stringReader = new System.IO.StringReader(xml))
            {
                using (XmlReader reader = XmlReader.Create(stringReader, settings))
                {
                    SecureLoad(reader);
                }
            }
        }

        #endregion

        #region Private/Internal Helper Methods

        private XmlReaderSettings GetXmlReaderSettings()
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // With Ignore, a DOCTYPE is skipped rather than processed, so entities declared in it
            // are never defined or expanded.
            settings.DtdProcessing = DtdProcessing.Ignore;

            // External references are resolved by a URL resolver that sends the process's default
            // credentials.
            XmlUrlResolver resolver = new XmlUrlResolver();
            resolver.Credentials = CredentialCache.DefaultCredentials;
            settings.XmlResolver = resolver;

            return settings;
        }

        /// <summary>
        /// Subclasses can override this to change how the prepared reader is consumed; the caller
        /// still owns and disposes the reader.
        /// </summary>
        protected virtual void SecureLoad(XmlReader xmlReader)
        {
            base.Load(xmlReader);
        }
        #endregion
    }
}
