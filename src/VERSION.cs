namespace FenbeNia
{
    class VERSION
    {
    }
}
