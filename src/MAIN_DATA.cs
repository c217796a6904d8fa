/*
 * Reads and writes settings in fenbenia.ini in the Windows system folder, building a new
 * Ini.IniFile on every call, so nothing is cached and each read sees the latest write. check_ini
 * reports whether a setup url is stored, and create_ini seeds a default value. Other classes call
 * load_inistring and load_ini from their READ_SETUP methods.
 */
using System;
using System.Windows.Forms;

namespace FenbeNia
{
    class MAIN_DATA
    {
        private string ini_name = "fenbenia";

        public int check_ini()
        {
            // Returns 0 when the setup url reads as empty and 1 otherwise.
            if (load_inistring("setup", "url") == "")
            {
                return 0;
            }
            else
            {
                return 1;
            }
        }

        public string load_inistring(string section, string what)
        {
            // Reads fenbenia.ini from the Windows system folder, the same file SYSTEM uses. Every
            // call opens the file again.
            Ini.IniFile MyIni = new Ini.IniFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\" + ini_name + ".ini");
            return MyIni.IniReadValue(section, what);
        }

        public int load_ini(string section, string what)
        {
            Ini.IniFile MyIni = new Ini.IniFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\" + ini_name + ".ini");
            string odczyt_ini = MyIni.IniReadValue(section, what);
            // Int32.Parse throws FormatException when the stored text is not a whole number, so
            // the exception reaches the caller.
            return Int32.Parse(odczyt_ini);
        }

        public void save(string what, string val)
        {
            Ini.IniFile MyIni = new Ini.IniFile(System.Environment.GetFolderPath(System.Environment.SpecialFolder.System) + "\\" + ini_name + ".ini");
            MyIni.IniWriteValue("setup", what, val);
        }

        public void create_ini()
        {
            // Writes the default only when the value reads as empty, so an existing setting is
            // kept.
            if (load_inistring("setup", "tytul_zamowienia_bool") == "")
            {
                save("tytul_zamowienia_bool", "True");
            }
        }
    }
}
