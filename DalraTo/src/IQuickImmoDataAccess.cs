/*
 * Declares the QuickImmo read operations. TaxYear is write-only here; Init sets it and reports
 * whether the database could be opened, and the later reads use that year.
 */
using System.Collections.ObjectModel;
using DalraTo.DataObjects;

namespace DalraTo
{
    public interface IQuickImmoDataAccess
    {
        string InstallationPath { get; set; }
        int TaxYear { set; }

        bool Init(int taxYear);

        ReadOnlyCollection<ListEntry> GetBuildingsNames();
        ReadOnlyCollection<ListEntry> GetFlatsNames(string buildingId);

        BuildingInfo GetBuildingInformation(string buildingId);
        FlatInfo GetFlatInformation(string buildingId, string flatId);

        ReadOnlyCollection<BuildingServiceInfo> GetBuildingServices(string buildingId);

        double GetRunningCost(string buildingId, string konto);
    }
}
