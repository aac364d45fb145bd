/*
 * Three-valued flag for whether something is required, including an unset state.
 */
namespace UConnector.Config
{
    public enum Required
    {
        Yes,
        No,
        Notset
    }
}
