// A stand-in for the shops' web sites, which these machines can't reach: it answers every http
// and https request from files on this machine. The folder named by the environment variable
// LOCALWEB_DIR holds index.txt, one "address file" pair a line, the file relative to the folder;
// an address that is not listed fails as a server's 404 does. A host's app.config chooses it:
// <system.net><webRequestModules> removes the prefixes http and https and adds them again with
// the type "LocalWeb.LocalWebRequestCreator, LocalWeb".
using System;
using System.IO;
using System.Net;

namespace LocalWeb
{
    public class LocalWebRequestCreator : IWebRequestCreate
    {
        public WebRequest Create(Uri uri)
        {
            return new LocalWebRequest(uri);
        }
    }

    public class LocalWebRequest : WebRequest
    {
        private Uri m_uri;
        private string m_method = "GET";
        private WebHeaderCollection m_headers = new WebHeaderCollection();

        public LocalWebRequest(Uri uri)
        {
            m_uri = uri;
        }

        public override Uri RequestUri
        {
            get { return m_uri; }
        }

        public override string Method
        {
            get { return m_method; }
            set { m_method = value; }
        }

        public override WebHeaderCollection Headers
        {
            get { return m_headers; }
            set { m_headers = value; }
        }

        public override WebResponse GetResponse()
        {
            string folder = Environment.GetEnvironmentVariable("LOCALWEB_DIR");
            foreach (string line in File.ReadAllLines(Path.Combine(folder, "index.txt")))
            {
                string entry = line.Trim();
                int space = entry.LastIndexOf(' ');
                if (space > 0 && new Uri(entry.Substring(0, space)) == m_uri)
                {
                    return new LocalWebResponse(m_uri, File.ReadAllBytes(Path.Combine(folder, entry.Substring(space + 1))));
                }
            }
            throw new WebException("The remote server returned an error: (404) Not Found.", null, WebExceptionStatus.ProtocolError, null);
        }
    }

    public class LocalWebResponse : WebResponse
    {
        private Uri m_uri;
        private byte[] m_data;

        public LocalWebResponse(Uri uri, byte[] data)
        {
            m_uri = uri;
            m_data = data;
        }

        public override Uri ResponseUri
        {
            get { return m_uri; }
        }

        public override long ContentLength
        {
            get { return m_data.Length; }
        }

        public override WebHeaderCollection Headers
        {
            get { return new WebHeaderCollection(); }
        }

        public override Stream GetResponseStream()
        {
            return new MemoryStream(m_data);
        }
    }
}
