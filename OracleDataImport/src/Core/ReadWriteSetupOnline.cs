/*
 * Reads the UserName and Password elements of a login XML file once, when constructed. On request,
 * it stamps the current local time into the file's Session element, reloading and saving the file
 * so other elements are kept.
 */
using System;
using System.Xml;

namespace eAttendance.Core
{
    /// <summary>
    /// Reads the sign-in pair from Login.xml and records each session in it.
    /// </summary>
    public class ReadWriteSetupOnline
    {
        public string UserName;
        public string Password;

        public ReadWriteSetupOnline(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            UserName = doc.DocumentElement["UserName"].InnerText;
            Password = doc.DocumentElement["Password"].InnerText;
        }

        public void WriteSetupToXML_Session(string path)
        {
            XmlDocument doc = new XmlDocument();
            doc.Load(path);
            // Uses a 24-hour clock with whole seconds, so DateTime.Parse reads the text back.
            doc.DocumentElement["Session"].InnerText = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
            doc.Save(path);
        }
    }
}
