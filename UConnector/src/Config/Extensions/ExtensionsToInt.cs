/*
 * Inclusive range test: 5.IsBetween(1, 5) is true and 6.IsBetween(1, 5) is false.
 */
namespace UConnector.Config.Extensions
{
    public static class ExtensionsToInt
    {
        public static bool IsBetween(this int input, int min, int max)
        {
            if (input < min) { return false; }
            if (input > max) { return false; }
            return true;
        }
    }
}
