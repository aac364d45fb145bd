/*
 * Defines an empty internal attribute with no members or constructor logic.
 */
namespace UConnector.Attributes
{
    internal class InOutAttribute : System.Attribute
    {
    }
}
