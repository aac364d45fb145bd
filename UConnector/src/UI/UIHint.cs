/*
 * Empty class that declares no members or behaviour.
 */
namespace UConnector.UI
{
    public class UIHint
    {
    }
}
