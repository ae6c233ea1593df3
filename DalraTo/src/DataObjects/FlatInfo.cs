/*
 * Holds one flat's area, floor class and yearly cost sums as GetFlatInformation fills them.
 */
namespace DalraTo.DataObjects
{
    /// <summary>
    /// Others covers every floor label without a case of its own, and a floor not found.
    /// </summary>
    public enum Floor
    {
        EG,
        OG1,
        OG2,
        Others
    }

    public class FlatInfo
    {
        public string Id { get; set; }
        public double RentCost { get; set; }
        public double AdditionalCost { get; set; }
        public double ParkingCost { get; set; }
        public double HeatingCost { get; set; }
        public Floor Floor { get; set; }
        public double Area { get; set; }
        public double Rent { get; set; }
    }
}
