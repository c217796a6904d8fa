using System;
using System.Windows.Forms;

namespace FenbeNia
{
    /// <summary>
    /// Static access to the same fenbenia.ini in the Windows system folder that MAIN_DATA uses.
    /// SaveIni writes only to the setup section.
    /// </summary>
    public static class SYSTEM
    {
        private static string filename = "fenbenia.ini";
        private static string folderini = System.Environment.GetFolderPath(System.Environment.SpecialFolder.System);

        public static string LoadIni(string section, string what)
        {
            Ini.IniFile MyIni = new Ini.IniFile(folderini + "\\" + filename);
            return MyIni.IniReadValue(section, what);
        }

        public static void SaveIni(string what, string val)
        {
            Ini.IniFile MyIni = new Ini.IniFile(folderini + "\\" + filename);
            MyIni.IniWriteValue("setup", what, val);
        }
    }
}
