/*
 * Talks to remote HTTP endpoints synchronously and leaves the reply text in getResponse, which
 * callers read through Response after the call returns. Most public methods only build a URL,
 * often from the shared host_link, and hand it to SENDX. PostData instead sends the command and
 * data in the POST body to the host's panel script. host_link is static, so READ_SETUP (from the
 * setup url) or SetHostLink on any instance sets it for all instances, and it must be set before
 * any call that uses it. Any failure leaves getResponse as the text ERROR.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Windows.Forms;

namespace FenbeNia
{
    // Wysyłanie i odbieranie danych
    public class SEND
    {
        /// <summary>
        /// Held per instance. It stays null until the first request, then holds the last reply or
        /// ERROR until the next request on this instance.
        /// </summary>
        public string getResponse = null;
        private static string host_link = null;

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            host_link = main_data.load_inistring("setup", "url");
        }

        public void GetNavireoVersion()
        {
            SENDX("https://vendor-services.example/_priv/_get_navireo_version.php");
        }

        public void GET_CODE(string code)
        {
            SENDX("https://vendor-services.example/_priv/_navireo.php?code=" + code);
        }

        public void RESET()
        {
        }

        public void CHECK_SAVE_ALLOW(string ver)
        {
            SENDX("https://vendor-services.example/_priv/_fenbenia_allow.php?host=" + host_link + "&ver=" + ver);
        }

        public void CHECK_STATE()
        {
            SENDX("https://vendor-services.example/_priv/_fenbenia.php?host=" + host_link);
        }

        public void Navireo_status(string param)
        {
            SENDX("https://vendor-services.example/_priv/_navireo_status.php?" + param);
        }

        public void ACT_NOW()
        {
            SENDX("https://vendor-services.example/_priv/_fenbenia_act_now_screen.php?host=" + host_link);
        }

        public void UPDATE_REPORT(string comm)
        {
            SENDX("https://vendor-services.example/_priv/_fenbenia_update_log.php?comm=" + comm + "&url=" + host_link);
        }

        public void CONNECT_TO_ELRELOR()
        {
        }

        public void SEND_AND_LOAD(string command, string data_in)
        {
            // Only ERROR_REPORT gets the application version appended to its data.
            if (command == "ERROR_REPORT")
            {
                data_in = data_in + "&navireo_version=" + MainForm.NAVIREO_VERSION;
            }

            // Example: host_link H, command LIST and data_in &id=5 give
            // H/navireo_panel.php?serialize_data=<base>LIST</base>&id=5. data_in follows </base>
            // unchanged.
            string data_to_send = host_link + "/navireo_panel.php?serialize_data=<base>" + command + "</base>" + data_in;
            SENDX(data_to_send);
        }

        void SENDX(string data_to_send)
        {
            UTF8Encoding encoding = new UTF8Encoding();
            // The body is only the current time as a short time string in the current culture,
            // such as 14:05. The data itself travels in the URL.
            string postData = DateTime.Now.ToShortTimeString();
            byte[] data = encoding.GetBytes(postData);
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(data_to_send);

                request.Proxy = null;
                request.KeepAlive = false;
                request.Timeout = 10000;
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                // ContentLength must equal the number of bytes written to the request stream
                // below.
                request.ContentLength = data.Length;
                request.UserAgent = "FenbeNia - https://vendor-services.example";

                Stream stream = request.GetRequestStream();
                stream.Write(data, 0, data.Length);
                stream.Flush();
                stream.Close();

                // POBRANIE ODPOWIEDZI:
                HttpWebResponse webresponse = (HttpWebResponse)request.GetResponse();
                // The reply is decoded as ISO-8859-2, whatever charset the server declares.
                var sr = new System.IO.StreamReader(webresponse.GetResponseStream(), Encoding.GetEncoding("ISO-8859-2"));
                var text = sr.ReadToEnd();
                sr.Close();
                getResponse = text; // odpowiedź w postaci znaków (text)
                webresponse.Close();
            }
            catch (WebException ex)
            {
                // WebException covers timeouts past the 10000 ms limit, connection errors and
                // non-success HTTP status codes, which GetResponse reports by throwing.
                if (MainForm.TheMainForm.tryb_LOGUJ_ZDARZENIA == true)
                {
                    LOG logger = new LOG();
                    logger.save_log("Data : " + data_to_send + ", ERROR:" + ex.ToString());
                }
                getResponse = "ERROR";
            }

            catch (Exception ex)
            {
                // Any other exception, such as an invalid URI from WebRequest.Create, is handled
                // the same way: it is logged only when event logging is on, and the reply becomes
                // ERROR.
                if (MainForm.TheMainForm.tryb_LOGUJ_ZDARZENIA == true)
                {
                    LOG logger = new LOG();
                    logger.save_log("Data : " + data_to_send + ", ERROR:" + ex.ToString());
                }
                getResponse = "ERROR";
            }
        }

        public void PostData(string command, string data_to_send)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(host_link + "/navireo_panel.php");
                request.Method = "POST";
                request.ContentType = "application/x-www-form-urlencoded";
                request.Timeout = 10000;

                // Create POST data and convert it to a byte array.
                string postData = "update_type=POST&serialize_data=<base>" + command + "</base>" + data_to_send;
                // Example: command LIST and data &id=5 give the body
                // update_type=POST&serialize_data=<base>LIST</base>&id=5, encoded as UTF-8.
                byte[] byteArray = Encoding.UTF8.GetBytes(postData);

                request.ContentLength = byteArray.Length;

                // Write dataBuffer.
                using (Stream stream = request.GetRequestStream())
                {
                    // The using block closes the request stream before GetResponse is called.
                    stream.Write(byteArray, 0, byteArray.Length);
                }

                // POBRANIE ODPOWIEDZI:
                HttpWebResponse webresponse = (HttpWebResponse)request.GetResponse();
                var sr = new System.IO.StreamReader(webresponse.GetResponseStream(), Encoding.GetEncoding("ISO-8859-2"));
                var text = sr.ReadToEnd();
                sr.Close();
                getResponse = text; // odpowiedź w postaci znaków (text)
                webresponse.Close();
            }
            catch (WebException ex)
            {
                // The log records the posted data, not the URL.
                if (MainForm.TheMainForm.tryb_LOGUJ_ZDARZENIA == true)
                {
                    LOG logger = new LOG();
                    logger.save_log("Data : " + data_to_send + ", ERROR:" + ex.ToString());
                }
                getResponse = "ERROR";
            }

            catch (Exception ex)
            {
                if (MainForm.TheMainForm.tryb_LOGUJ_ZDARZENIA == true)
                {
                    LOG logger = new LOG();
                    logger.save_log("Data : " + data_to_send + ", ERROR:" + ex.ToString());
                }
                getResponse = "ERROR";
            }
        }

        public void SetHostLink(string link)
        {
            // Changes the shared host_link for every SEND instance.
            host_link = link;
        }

        public string Response()
        {
            return getResponse;
        }
    }
}
