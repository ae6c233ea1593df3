/*
 * Holds a building's ID, address and build year as GetBuildingInformation copies them.
 */
namespace DalraTo.DataObjects
{
    public class BuildingInfo
    {
        public string Id { get; set; }
        public string StreetName { get; set; }
        public string ZipCode { get; set; }
        public string City { get; set; }
        public int BuildYear { get; set; }
    }
}
