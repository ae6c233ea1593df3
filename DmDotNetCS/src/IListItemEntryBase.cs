/*
 * Declares the read-only ID and display text that a list entry exposes.
 */
namespace DmDotNetCS
{
    public interface IListItemEntryBase
    {
            string DisplayValue { get;}
            string ID { get;}
    }
}
