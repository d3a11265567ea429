namespace MetadataPlugIn
{
    /// <summary>
    /// A disc's result from the FreeDB lookup; FreeDBResultValue holds it by reference.
    /// </summary>
    public struct FreeDBResult
    {
    }
}
