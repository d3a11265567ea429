/*
 * Enum with three modes, valued 0, 1 and 2.
 */
namespace MetadataPlugIn
{
    public enum CoverDownloaderFlag
    {
        /// <summary>
        /// Being zero, this is the enum's default value.
        /// </summary>
        ocd_never = 0,
        ocd_ask,
        ocd_always
    }
}
