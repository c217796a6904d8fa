/*
 * Reads and writes named log files under _log. open returns a file's whole text and lets errors
 * reach the caller, while SAVE replaces _log/_{asc}_log.log with outx followed by a line break.
 */
using System.IO;
using System.Drawing.Imaging;
using System.Windows.Forms;
using FenbeNia;


namespace FenbeNia
{
    class RAPORT
    {

        public string open(string file) 
        {

            FileStream stream = File.Open("_log/"+file, FileMode.Open);
            StreamReader reader = new StreamReader(stream);
            string text = reader.ReadToEnd();
            stream.Close();
            return text;
        
        }

        public void SAVE(string asc, string outx)
        {
            // The file is created outside the try, so a missing _log folder throws here to the
            // caller.
            if (!File.Exists("_log/_" + asc + "_log.log")) 
            {
                File.Create("_log/_" + asc + "_log.log").Close();
            }

            try
            {
                FileInfo file = new FileInfo("_log/_" + asc + "_log.log");
                StreamWriter writer = file.CreateText();
                writer.WriteLine(outx);
                writer.Close();
            }
            catch { }
        }

    }
}
