/*
 * Loads the wersja_navireo value from the setup section into a static field that every instance
 * shares.
 */
namespace FenbeNia
{
    class NAVIREO_WERSJA
    {
        private static string INI_wersja_navireo = null;

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            INI_wersja_navireo = main_data.load_inistring("setup", "wersja_navireo");
        }
    }
}
