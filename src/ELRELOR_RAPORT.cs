/*
 * Reports a status to a remote endpoint: it reads the url and wersja_navireo settings and the
 * platform string, then passes one query string holding them, the caller's stat and the app
 * version to SEND.Navireo_status.
 */
using System.Drawing.Imaging;
using System.Windows.Forms;
using FenbeNia;



namespace FenbeNia
{
    class ELRELOR_RAPORT
    {
        public void send(string stat){
            // Every failure is swallowed, including a null setting, on which ToString throws, so a
            // status report never stops the caller.
            try{
            SEND SEND = new SEND();
            MAIN_DATA MAIN_DATA=new MAIN_DATA();
            WINDOWS_DATA WINDOWS_DATA=new WINDOWS_DATA();
            string host=MAIN_DATA.load_inistring("setup", "url");
            string navireo=MAIN_DATA.load_inistring("setup", "wersja_navireo"); 
            string platform=WINDOWS_DATA.platform();   
            
            SEND.Navireo_status("host=" + host.ToString() + "&navireo=" + navireo.ToString() + "&platform=" + platform.ToString() + "&stat=" + stat.ToString() + "&app_version=" + MainForm.NAVIREO_VERSION);            
                
            }catch{}
        }
    }
}
