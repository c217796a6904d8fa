/*
 * Loads the tytul_zamowienia_bool value from the setup section into a static field, kept as text
 * rather than parsed.
 */
namespace FenbeNia
{
    class ZAMOWIENIE
    {
        private static string INI_tytul_zamowienia_bool = null;

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            INI_tytul_zamowienia_bool = main_data.load_inistring("setup", "tytul_zamowienia_bool");
        }
    }
}
