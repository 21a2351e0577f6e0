/*
 * Fills the public dbConnector from the IsCodeVerified and CompanyName children of the root
 * element when constructed. WriteVerifyCodeToXML reloads the file and overwrites only those two
 * elements with dbConnector's current values, so any other content in the file is kept.
 */
using System.Xml;

namespace eAttendance.Core
{
    /// <summary>
    /// Reads DataImportSetup.xml into dbConnector and writes the licence verification back.
    /// </summary>
    public class ReadWriteSetup
    {
        public DbConnector dbConnector = new DbConnector();

        public ReadWriteSetup(string path)
        {
            XmlDocument doc = new XmlDocument();
            // A missing child element makes the indexer return null, so the InnerText read throws.
            doc.Load(path);
            dbConnector.IsCodeVerified = doc.DocumentElement["IsCodeVerified"].InnerText;
            dbConnector.CompanyName = doc.DocumentElement["CompanyName"].InnerText;
        }

        public void WriteVerifyCodeToXML(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            doc.DocumentElement["IsCodeVerified"].InnerText = dbConnector.IsCodeVerified;
            doc.DocumentElement["CompanyName"].InnerText = dbConnector.CompanyName;
            doc.Save(path);
        }
    }
}
