/*
 * Writes text to a file as UTF-8 without a byte order mark, first creating the folder named in the
 * path.
 */
using System.IO;
using System.Text;

namespace FenbeNia
{
    class FILES
    {
        /// <summary>
        /// Zapisuje plik opisu HTML, tworząc jego katalog.
        /// </summary>
        public void create_opis(string path, string text)
        {
            string folder = Path.GetDirectoryName(path);
            // A bare file name gives an empty folder name, meaning the current folder, so no
            // folder is created.
            if (folder != "")
            {
                Directory.CreateDirectory(folder);
            }
            File.WriteAllText(path, text, new UTF8Encoding(false));
        }
    }
}
