/*
 * Defines an empty internal attribute that has no fields or methods.
 */
namespace UConnector.Attributes
{
    internal class OutAttribute : System.Attribute
    {
    }
}
