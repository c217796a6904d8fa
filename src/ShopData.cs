/*
 * Loads the url value from the setup section into a static field.
 */
namespace FenbeNia
{
    class ShopData
    {
        private static string INI_url = null;

        public void READ_SETUP()
        {
            MAIN_DATA main_data = new MAIN_DATA();
            INI_url = main_data.load_inistring("setup", "url");
        }
    }
}
