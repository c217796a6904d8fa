using System;

namespace FenbeNia
{
    class WINDOWS_DATA
    {
        /// <summary>
        /// Nazwa i wersja systemu operacyjnego.
        /// </summary>
        public string platform()
        {
            return Environment.OSVersion.ToString();
        }
    }
}
