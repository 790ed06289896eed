namespace CommonLibrary.EventCalls
{
    /// <summary>
    /// UcPropData imports this namespace but uses nothing of it; this type only gives the
    /// namespace a member so the import resolves.
    /// </summary>
    internal static class EventCalls
    {
    }
}
