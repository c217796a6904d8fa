/*
 * Keeps the application's text logs under _log and _error_log in the working directory, reads them
 * back, and uploads the error log by FTP. The append methods read a whole log and rewrite the file
 * with the new line first, so the newest entries sit at the top. save_error_log and
 * save_lastupdate_log overwrite their file instead. report uploads a timestamped copy of
 * _errorlog.log and empties the original only after the upload. Most methods catch every
 * exception, so most failures never reach the caller.
 */
using System;
using System.IO;
using System.Text;
using System.Data;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Threading;
using FenbeNia;
using ftp_Client;


namespace FenbeNia
{
    class LOG
    {

        /// <summary>
        /// dni holds today's date as month, day and two-digit year joined by underscores, so each
        /// day gets its own FTP log file.
        /// </summary>
        string dni = null;
        string dni_format = "MM_dd_yy";

        /// <summary>
        /// Refreshes dni and makes sure _log exists; a failed create is ignored, so the later write
        /// to the FTP log can still throw.
        /// </summary>
        void ftp_log_prepare()
        {
            dni = System.DateTime.Now.ToString(dni_format);
            if (!Directory.Exists("_log"))
            {
                try
                {
                    Directory.CreateDirectory("_log");
                }
                catch { }
            }
        }
        /// <summary>
        /// Writes the entry to today's FTP log, then shows a balloon naming that file; the write in
        /// save_ftp_log is not guarded, so an I/O failure there reaches the caller and no balloon
        /// appears.
        /// </summary>
        public void ftp_log(string data)
        {
            ftp_log_prepare();
            dni = System.DateTime.Now.ToString(dni_format);

            save_ftp_log(data);
            MainForm.TheMainForm.show_baloon("", "Wystąpił problem z serwerem FTP, sprawdź ustawienia FTP w opcjach\nlogi dostępne w katalogu _log/_ftp_" + dni + ".log");

        }

        /// <summary>
        /// Prepends one line to the daily FTP log. The old content is read first; a missing file
        /// leaves it null, which concatenates as empty text. The file is then recreated with the
        /// new line followed by the old text. The dashed separator gets no timestamp and stands
        /// alone as a divider; other lines start with HH/mm/ss.
        /// </summary>
        public void save_ftp_log(string logtext)
        {
            dni = System.DateTime.Now.ToString(dni_format);
            string data_logu_old = null;
            string dat = null;
            if (logtext == "------------------------------------------------------ ")
            {
                dat = "";
            }
            else
            {
                dat = System.DateTime.Now.ToString("HH/mm/ss");
            }

            UTF8Encoding encoding = new UTF8Encoding();
            try
            {
                FileStream inStream = File.Open("_log/_ftp_" + dni + ".log", FileMode.Open);
                StreamReader reader = new StreamReader(inStream);
                data_logu_old = reader.ReadToEnd();
                reader.Close();
            }
            catch { }

            string message = dat + " " + logtext;

            byte[] data = encoding.GetBytes(message + "\n" + data_logu_old);
            // FileMode.Create truncates, so the file ends up as exactly the new line plus the
            // previous content.
            FileStream outStream = new FileStream("_log/_ftp_" + dni + ".log", FileMode.Create, FileAccess.Write);
            outStream.Write(data, 0, data.Length);
            outStream.Flush();
            outStream.Close();
        }

        /// <summary>
        /// Returns the whole error log and then empties it, so each entry is handed out only once.
        /// A missing or unreadable file returns null and clears nothing.
        /// </summary>
        public string GET_ERROR_CODE()
        {
            string data_logu_old = null;
            try
            {
                FileStream inStream = new FileStream("_error_log/_errorlog.log", FileMode.Open, FileAccess.Read);
                StreamReader reader = new StreamReader(inStream);
                data_logu_old = reader.ReadToEnd();
                reader.Close();
                inStream.Close();
                clear_log();
            }
            catch { }

            return data_logu_old;

        }

        /// <summary>
        /// Copies the error log under a name with the current time, logs in to the FTP server, and
        /// makes a folder named by the host setting. Any MakeDir error is ignored, for instance
        /// when the folder already exists. It then enters that folder, uploads the copy and deletes
        /// the local copy.
        /// </summary>
        public void report()
        {
            // Set only once the report has been uploaded.
            bool wyslano = false;
            try
            {
                MAIN_DATA MAIN_DATA = new MAIN_DATA();
                // Colons are not allowed in Windows file names and a date separator such as a
                // slash would name a folder, so the copy's time stamp has a fixed form with dots.
                string dat = System.DateTime.Now.ToString("dd.MM.yyyy HH.mm.ss");
                System.IO.File.Copy("_error_log/_errorlog.log", "_error_log/_error_log[" + dat + "].log");
                var ftp = new ftp_Client.FtpClient("errors.vendor.example", MAIN_DATA.load_inistring("setup", "raport_user"), MAIN_DATA.load_inistring("setup", "raport_pass"), "httpdocs");
                ftp.Login();
                try
                {
                    ftp.MakeDir(MAIN_DATA.load_inistring("setup", "host"));
                }
                catch { }
                ftp.ChangeDir(MAIN_DATA.load_inistring("setup", "host"));
                ftp.Upload("_error_log/_error_log[" + dat + "].log", true);
                ftp.Close();
                wyslano = true;
                // The copy is deleted after wyslano is set, so a failed delete still counts as
                // sent and the original log is still cleared.
                System.IO.File.Delete("_error_log/_error_log[" + dat + "].log");
            }
            catch { }
            if (!wyslano)
            {
                // A failed copy or upload keeps the error log for the next report.
                MainForm.TheMainForm.baloon_flag = "error";
                MainForm.TheMainForm.show_baloon("", "Nie udało się wysłać raportu o błędzie do producenta aplikacji.\nLog błędów pozostaje w katalogu _error_log");
                return;
            }
            MainForm.TheMainForm.show_baloon("", "Raport o powstałym błędzie został wysłany do producenta aplikacji.\nSkontaktuj się z producentem aplikacji odnośnie dalszych wskazówek");
            // The calling thread blocks for ten seconds before the log is emptied; on the UI
            // thread the window freezes for that time.
            Thread.Sleep(10000);
            clear_log();
        }

        /// <summary>
        /// Truncates _log/_last.log by recreating it. CreateText also creates a missing file, but a
        /// missing _log folder makes it fail silently.
        /// </summary>
        public void clear_last_update()
        {
            try
            {
                var file = new FileInfo("_log/_last.log");
                var writer = file.CreateText();
                writer.Close();
            }
            catch { }

        }

        /// <summary>
        /// Empties the error log the same way; it is called after the log has been read or
        /// successfully reported.
        /// </summary>
        void clear_log()
        { 
         try
            {
                var file = new FileInfo("_error_log/_errorlog.log");
                var writer = file.CreateText();
                writer.Close();
            }
            catch { }
        
        }

     
        /// <summary>
        /// Creates _error_log with an empty _errorlog.log only when the folder is missing. It
        /// returns 1 if that fails and 0 otherwise, including when the folder already exists; the
        /// callers shown ignore the result.
        /// </summary>
        int create_folder()
        {
            int status = 0; //0 ok; 1 error

            if (!Directory.Exists("_error_log"))
            {
                try
                {
                    Directory.CreateDirectory("_error_log");
                    System.IO.File.CreateText("_error_log/_errorlog.log").Close();
                }
                catch { status = 1; }
            }

            return status;
        }

        /// <summary>
        /// Uses the same prepend scheme as save_ftp_log for _log/_trace_log.log, except that the
        /// read sits inside the try. When the file does not exist nothing is written, so tracing
        /// only works once the file is there.
        /// </summary>
        public void saveTraceLog(string logtext)
        { 
            try
            {
                string data_logu_old = null;
                string dat = null;
                if (logtext == "------------------------------------------------------ ")
                {
                    dat = "";
                }
                else
                {
                    dat = System.DateTime.Now.ToString("HH/mm/ss");
                }

                UTF8Encoding encoding = new UTF8Encoding();
                FileStream inStream = File.Open("_log/_trace_log.log", FileMode.Open);
                StreamReader reader = new StreamReader(inStream);
                data_logu_old = reader.ReadToEnd();
                reader.Close();

                string message = dat + " " + logtext;

                byte[] data = encoding.GetBytes(message + "\n" + data_logu_old);
                FileStream outStream = new FileStream("_log/_trace_log.log", FileMode.Create, FileAccess.Write);
                outStream.Write(data, 0, data.Length);
                outStream.Flush();
                outStream.Close();
            }
            catch { }
        }

        /// <summary>
        /// Logs to _log/_log.log only while tryb_LOGUJ_ZDARZENIA is set on the main form; like
        /// saveTraceLog, it writes nothing when the file is missing.
        /// </summary>
        public void save_log(string logtext)
        {
            if (MainForm.TheMainForm.tryb_LOGUJ_ZDARZENIA == true) 
            {
                try
                {
                    string data_logu_old = null;
                    string dat = null;
                    if (logtext == "------------------------------------------------------ ")
                    {
                        dat = "";
                    }
                    else
                    {
                        dat = System.DateTime.Now.ToString("HH/mm/ss");
                    }

                    UTF8Encoding encoding = new UTF8Encoding();
                    FileStream inStream = File.Open("_log/_log.log", FileMode.Open);
                    StreamReader reader = new StreamReader(inStream);
                    data_logu_old = reader.ReadToEnd();
                    reader.Close();

                    string message = dat + " " + logtext;

                    byte[] data = encoding.GetBytes(message + "\n" + data_logu_old);
                    FileStream outStream = new FileStream("_log/_log.log", FileMode.Create, FileAccess.Write);
                    outStream.Write(data, 0, data.Length);
                    outStream.Flush();
                    outStream.Close();
                }
                catch { }
            }
        
        }

        /// <summary>
        /// Reads a whole file as text. Unlike the other readers, it lets a missing or locked file
        /// throw to the caller.
        /// </summary>
        public string read(string file)
        {
            FileStream inStream = File.Open(file, FileMode.Open);
            StreamReader reader = new StreamReader(inStream);
            string data_logu_old = reader.ReadToEnd();
            reader.Close();

            return data_logu_old;
        }

        /// <summary>
        /// Returns the last-update log text, or null when it cannot be read.
        /// </summary>
        public string read_pos_log()
        {
            string data_logu_old = null;
            try
            {
                data_logu_old = read("_log/_last.log");

            }
            catch { }
            return data_logu_old;
        }

        /// <summary>
        /// Writes data as UTF-8; failures such as a missing folder are swallowed.
        /// </summary>
        public void save_file(string file, string data)
        {
            try
            {
                // A missing file is created first; the data replaces the whole content.
                if (!File.Exists(file))
                {
                    File.Create(file).Close();
                }
                UTF8Encoding encoding = new UTF8Encoding();

                byte[] bytes = encoding.GetBytes(data);
                FileStream outStream = new FileStream(file, FileMode.Create, FileAccess.Write);
                outStream.Write(bytes, 0, bytes.Length);
                outStream.Flush();
                outStream.Close();
            }
            catch { }
        }

        /// <summary>
        /// Ensures _error_log exists, then replaces the content of _log/_last.log with log.
        /// </summary>
        public void save_lastupdate_log(string log)
        {
            try
            {
                create_folder();
                save_file("_log/_last.log", log);

                
            }
            catch { }

        }

        /// <summary>
        /// Replaces the error log's content with log rather than appending to it, after making sure
        /// _error_log exists.
        /// </summary>
        public void save_error_log(string log)
        {
            try
            {
                create_folder();
                save_file("_error_log/_errorlog.log", log);


            }
            catch { }

        }

    }   
    

}
