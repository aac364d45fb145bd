/*
 * Enumerates the flow kinds: normal, batching and debatching.
 */
namespace UConnector.Validatation
{
    public enum FlowType
    {
        Normal,
        Batching,
        Debatching
    }
}
