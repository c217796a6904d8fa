/*
 * Loads the paragon value from the setup section into a static field that every instance shares.
 */
namespace FenbeNia
{
    class PARAGON
    {
        private static string INI_paragon = null;

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            INI_paragon = main_data.load_inistring("setup", "paragon");
        }
    }
}
