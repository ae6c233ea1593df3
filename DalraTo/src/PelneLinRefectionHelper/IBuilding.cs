/*
 * Exposes a building record's description, address, build year and its NK_AZvon, NK_AZbis and
 * HK_AZbis values, read after Load for the Id that was set.
 */
namespace DalraTo.PelneLinRefectionHelper
{
    internal interface IBuilding
    {
        string Id { get; set; }

        void Load();
        string Description { get; }
        string Street { get; }
        string Zip { get; }
        string City { get; }
        int BuildYear { get; }
        object NK_AZvon { get; }
        object HK_AZbis { get; }
        object NK_AZbis { get; }
    }
}
