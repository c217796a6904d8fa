using System;
using System.IO;
using System.Net;

namespace ftp_Client
{
    /// <summary>
    /// Klient FTP: logowanie, tworzenie i zmiana katalogu, wysyłanie pliku do bieżącego katalogu.
    /// Host może zawierać port, np. "127.0.0.1:2121".
    /// </summary>
    public class FtpClient
    {
        private string host;
        private string user;
        private string pass;
        private string folder;
        public bool BinaryMode = true;

        public FtpClient(string host, string user, string pass, string remoteFolder)
        {
            this.host = host;
            this.user = user;
            this.pass = pass;
            // Trimming slashes keeps the folder relative, so Combine never builds a double slash.
            // For example, "/shop/img/" becomes "shop/img".
            this.folder = (remoteFolder ?? "").Trim('/');
        }

        FtpWebRequest Request(string path, string method)
        {
            FtpWebRequest request = (FtpWebRequest)WebRequest.Create("ftp://" + host + "/" + path);
            request.Method = method;
            request.Credentials = new NetworkCredential(user, pass);
            request.UseBinary = BinaryMode;
            request.UsePassive = true;
            request.KeepAlive = false;
            request.Proxy = null;
            request.Timeout = 10000;
            return request;
        }

        void Run(FtpWebRequest request)
        {
            // GetResponse throws a WebException when the server replies with an error, so that
            // failure reaches the caller. No response body is read, so the response is closed at
            // once.
            request.GetResponse().Close();
        }

        string Combine(string name)
        {
            return folder == "" ? name : folder + "/" + name;
        }

        /// <summary>
        /// Loguje się na serwer; nieudane logowanie rzuca wyjątek.
        /// </summary>
        public void Login()
        {
            Run(Request("", WebRequestMethods.Ftp.PrintWorkingDirectory));
        }

        public void MakeDir(string name)
        {
            Run(Request(Combine(name), WebRequestMethods.Ftp.MakeDirectory));
        }

        public void ChangeDir(string name)
        {
            // This only updates the local path and never contacts the server. For example, folder
            // "shop" and name "/img/" give "shop/img".
            folder = Combine(name.Trim('/'));
        }

        /// <summary>
        /// Zapisuje plik lokalny pod jego własną nazwą w bieżącym katalogu zdalnym.
        /// </summary>
        public void Upload(string localFile, bool resume)
        {
            // When resume is true the bytes are appended to the remote file instead of replacing
            // it. The whole local file is still read into memory and sent from its start.
            FtpWebRequest request = Request(Combine(Path.GetFileName(localFile)), resume ? WebRequestMethods.Ftp.AppendFile : WebRequestMethods.Ftp.UploadFile);
            byte[] data = File.ReadAllBytes(localFile);
            using (Stream stream = request.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
            }
            // The response is read only after the request stream has been closed, which is when
            // the upload completes.
            Run(request);
        }

        public void Close()
        {
        }
    }
}
