/*
 * Defines an empty internal attribute; it carries no properties or behavior.
 */
namespace UConnector.Attributes
{
    internal class InternalStepAttribute : System.Attribute
    {
    }
}
