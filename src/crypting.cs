namespace crypting
{
    /// <summary>
    /// Zapisany użytkownik i hasło FTP przekazywane są dalej bez zmian.
    /// </summary>
    public static class crypt_data
    {
        public static string decode(string data)
        {
            return data;
        }
    }
}
