/*
 * Wraps one FreeDBResult in a class that exposes it as a public field.
 */
namespace MetadataPlugIn
{
    public class FreeDBResultValue
    {
        public FreeDBResult Value;

        public FreeDBResultValue( FreeDBResult v )
        {
            Value = v;
        }
    }
}
