using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Reflection;
using System.Collections.ObjectModel;
using System.IO;
using DalraTo.DataObjects;
using DalraTo.Properties;
using DalraTo.PelneLinRefectionHelper;

namespace DalraTo.DalraToImpl
{
    /// <summary>
    /// Reads buildings, flats, income and costs of one tax year from the property-management
    /// database. Its assemblies are loaded at run time and reached only by reflection. Each public
    /// call opens the database and closes it again before returning.
    /// </summary>
    public class QuickImmoDataAccessV17 : IQuickImmoDataAccess
    {
        #region Private Members

        /// <summary>
        /// Indecates that the database connection is ready.
        /// </summary>
        private bool _databaseIsReady = false;

        /// <summary>
        /// Describes the Assembly BLGlobal
        /// </summary>
        private Assembly _assemblyBLGlobal = null;

        /// <summary>
        /// Describes the Assembly BO_Maindata
        /// </summary>
        private Assembly _assemblyBO_Maindata = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the class QuickImmoDataAccessV17.
        /// </summary>
        /// <param name="installationPath">The path for the installation.</param>
        public QuickImmoDataAccessV17(string installationPath)
        {
            InstallationPath = installationPath;
        }

        #endregion

        #region IQuickImmoDataAccess Members

        /// <summary>
        /// Gets or sets the tax year for Quick-Immo.
        /// </summary>
        /// <value>The tax year for Quick-Immo.</value>
        public int TaxYear
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the installation path for Quick-Immo.
        /// </summary>
        /// <value>The installation path for Quick-Immo.</value>
        public string InstallationPath
        {
            get;
            set;
        }

        /// <summary>
        /// Gets a value indecating that the database is ready to receive data.
        /// </summary>
        /// <value><c>true</c> if the database is ready to receive data;<br/>otherwise, <c>false</c>.</value>
        public bool IsDatabaseReady
        {
            get
            {
                return _databaseIsReady;
            }
            private set
            {
                _databaseIsReady = value;
            }
        }

        /// <summary>
        /// Initializes the IQuickImmoDataAccess object.
        /// </summary>
        /// <param name="taxYear">The actual tax year.</param>
        /// <returns><c>true</c> if the IQuickImmoDataAccess object has been corretly initialized;<br/>otherwise<c>false</c>.</returns>
        public bool Init(int taxYear)
        {
            // TaxYear must be set before the connection is opened, because every booking and
            // renter query below builds its date range from it.
            TaxYear = taxYear;
            InitDatabaseConnection();
            // The connection is only tried here and closed again; each public call opens its own.
            bool isReady = IsDatabaseReady;
            this.CloseDataProvider();
            return isReady;
        }

        /// <summary>
        /// Gets a ReadOnlyCollection of all building names.
        /// </summary>
        /// <returns>a ReadOnlyCollection of all building names.</returns>
        public ReadOnlyCollection<ListEntry> GetBuildingsNames()
        {
            List<ListEntry> ret = null;

            // Each call opens its own connection and always closes it at the end, so the calls do
            // not depend on each other's state.
            this.InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Get the BuildingList
                    Type typeBuildingList = _assemblyBO_Maindata.GetType("BoMaindata.BuildingList");
                    object buildingList = Activator.CreateInstance(typeBuildingList);
                    BaseObject.InvokeMethod(buildingList, "LoadList");

                    // Create the list with IBuilding objects
                    ret = new List<ListEntry>();

                    // Collect IBuilding objects in a new list and return this list.
                    foreach (object fromList in (System.Collections.IEnumerable)buildingList)
                    {
                        IBuilding building = new BuildingV17(fromList);
                        ret.Add(new ListEntry(building.Id, building.Description));
                    }
                }
                catch (Exception)
                {
                    // On a database error the list stays null, so a caller can tell a failure from
                    // a building list that is merely empty.
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            this.CloseDataProvider();

            // Null means the database was not ready or the load failed. An empty collection means
            // the load worked but found no entries.
            if (ret == null)
            {
                return null;
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Gets a ReadOnlyCollection of all flat names specified by building-ID.
        /// </summary>
        /// <param name="buildingId">The ID of the building.</param>
        /// <returns>a ReadOnlyCollection of all flat names specified by building-ID.</returns>
        public ReadOnlyCollection<ListEntry> GetFlatsNames(string buildingId)
        {
            List<ListEntry> ret = null;

            this.InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Get the building
                    IBuilding building = new BuildingV17();
                    building.Id = buildingId;
                    building.Load();

                    // Get the FlatList
                    Type typeFlatList = _assemblyBO_Maindata.GetType("BoMaindata.FlatList");
                    object flatList = Activator.CreateInstance(typeFlatList); 
                    
                    // The list is filtered by building through the Value of its GebId property. It
                    // must be set before LoadList.
                    object idObj = BaseObject.GetProperty(flatList, "GebId");
                    BaseObject.SetProperty(idObj, "Value", buildingId);

                    BaseObject.InvokeMethod(flatList, "LoadList");

                    // Create the list with flat objects
                    ret = new List<ListEntry>();

                    // Collect the flat entries in a new list and return this list.
                    foreach (object fromList in (System.Collections.IEnumerable)flatList)
                    {
                        Flat flat = new Flat(fromList);
                        ListEntry entry = new ListEntry(flat.Id, flat.Description);

                        // Add the renters

                        // First get all renters from flat in former years and this year
                        Type typeFlatRenterList = _assemblyBO_Maindata.GetType("BoMaindata.FlatRenterList");
                        object flatRenterList = Activator.CreateInstance(typeFlatRenterList);

                       idObj = BaseObject.GetProperty(flatRenterList, "WngId");
                        BaseObject.SetProperty(idObj, "Value", flat.Id);

                        // The renter query is limited to the building's NK_AZvon to NK_AZbis
                        // period.
                        object yearFromObj = BaseObject.GetProperty(flatRenterList, "MZvon");
                        BaseObject.SetProperty(yearFromObj, "Value", building.NK_AZvon);

                        object yearToObj = BaseObject.GetProperty(flatRenterList, "MZbis");
                        BaseObject.SetProperty(yearToObj, "Value", building.NK_AZbis);

                        BaseObject.InvokeMethod(flatRenterList, "LoadList");
                        
                        // The description shown is the flat's tenant text with dates from the list
                        // entry. The Flat description set above is replaced.
                        entry.Description = (string)BaseObject.GetProperty(fromList, "MieterMitDatum");

                        ret.Add(entry);
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            this.CloseDataProvider();

            if (ret == null)
            {
                return null;
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Gets the information for the given building ID.
        /// </summary>
        /// <param name="buildingId">The building ID.</param>
        /// <returns>the information for the given building ID.</returns>
        public BuildingInfo GetBuildingInformation(string buildingId)
        {
            BuildingInfo ret = null;

            this.InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Get the building
                    IBuilding building = new BuildingV17();
                    building.Id = buildingId;
                    building.Load();

                    // Copy the values
                    ret = new BuildingInfo();

                    ret.Id = buildingId;
                    ret.StreetName = building.Street;
                    ret.ZipCode = building.Zip;
                    ret.City = building.City;
                    ret.BuildYear = building.BuildYear;
                }
                catch (Exception)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any failure while loading or copying returns null rather than a half-filled
                    // BuildingInfo.
                    ret = null;
                }
            }

            this.CloseDataProvider();

            return ret;
        }

        /// <summary>
        /// Gets the information for the given flat ID.
        /// </summary>
        /// <param name="buildingId">The building ID.</param>
        /// <param name="flatId">The flat ID.</param>
        /// <returns>the information for the given flat ID.</returns>
        public FlatInfo GetFlatInformation(string buildingId, string flatId)
        {
            FlatInfo ret = null;

            this.InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Get the flat
                    Flat flat = new Flat();
                    flat.Id = flatId;
                    flat.Load();

                    // Copy the values
                    ret = new FlatInfo();

                    ret.Id = flatId;
                    ret.Area = flat.Area;

                    Type typeEtageList = _assemblyBO_Maindata.GetType("BoMaindata.EtageList");
                    object etageList = Activator.CreateInstance(typeEtageList);
                    // The parameterless LoadList overload is asked for by an empty type array,
                    // which makes the reflection lookup exact.
                    MethodInfo method = typeEtageList.GetMethod("LoadList", Type.EmptyTypes);
                    method.Invoke(etageList, null);

                    Type[] types = { typeof(string) };
                    method = typeEtageList.GetMethod("IndexOf", types);
                    object[] paramObjects = { flat.Floor };
                    // The list is searched by the flat's floor text, and the index found reads the
                    // floor entry back through the Item indexer.
                    int index = (int)method.Invoke(etageList, paramObjects);
                    PropertyInfo pro = typeEtageList.GetProperty("Item");
                    object floorObj = index < 0 ? null : pro.GetValue(etageList, new object[] { index });

                    // Only these exact floor names are mapped. Any other spelling or floor, or a
                    // floor missing from the list, becomes Floor.Others; the match is case-sensitive.
                    switch (floorObj == null ? null : floorObj.GetProperty("Bezeichnung").ToString())
                    {
                        case "EG rechts":
                        case "EG links":
                        case "Erdgeschoss":
                            ret.Floor = Floor.EG;
                            break;
                        case "OG rechts":
                        case "OG links":
                        case "1. OG":
                            ret.Floor = Floor.OG1;
                            break;
                        case "2. OG":
                            ret.Floor = Floor.OG2;
                            break;
                        default:
                            ret.Floor = Floor.Others;
                            break;
                    }

                    // The four amounts are income summed over all of the flat's renter accounts in
                    // the tax year, one query per income kind. The kind names must match members
                    // of the EinnahmeArt enum, or Enum.Parse throws and the whole flat result
                    // becomes null.
                    ret.RentCost = GetFlatCost(buildingId, flatId, "Miete");
                    ret.AdditionalCost = GetFlatCost(buildingId, flatId, "Nebenkosten");
                    ret.ParkingCost = GetFlatCost(buildingId, flatId, "Garage");
                    ret.HeatingCost = GetFlatCost(buildingId, flatId, "Heizkosten");
                }
                catch (Exception)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // If any step fails, including one of the cost queries, the caller gets null
                    // rather than partial figures.
                    ret = null;
                }
            }

            this.CloseDataProvider();

            return ret;
        }

        /// <summary>
        /// Gets the building service cost.
        /// </summary>
        /// <param name="buildingId">The building Id.</param>
        /// <returns>the building service cost.</returns>
        public ReadOnlyCollection<BuildingServiceInfo> GetBuildingServices(string buildingId)
        {
            List<BuildingServiceInfo> ret = null;

            this.InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Get the building
                    IBuilding building = new BuildingV17();
                    building.Id = buildingId;
                    building.Load();

                    Type typeBookingList = _assemblyBO_Maindata.GetType("BoMaindata.BookingList");
                    object bookingList = Activator.CreateInstance(typeBookingList);

                    object idObj = bookingList.GetProperty("GebId");
                    idObj.SetProperty("Value", buildingId);

                    Type typeBuchungstyp = _assemblyBO_Maindata.GetType("BoMaindata.Buchungstyp");

                    // The same filter appears in each booking query: expenses ("Ausgaben"),
                    // payments ("Zahlung"), cancellations skipped, dates limited to the tax year.
                    bookingList.SetProperty("BuchungsTyp", Enum.Parse(typeBuchungstyp, "Ausgaben"));

                    Type typeBuchungsart = _assemblyBO_Maindata.GetType("BoMaindata.Buchungsart");
                    bookingList.SetProperty("BuchungsArt", Enum.Parse(typeBuchungsart, "Zahlung"));

                    bookingList.SetProperty("IgnoreStornos", true);

                    object dateFromObj = bookingList.GetProperty("BuchungsDatumVon");
                    dateFromObj.SetProperty("Value", new DateTime(TaxYear, 1, 1));

                    object dateToObj = bookingList.GetProperty("BuchungsDatumBis");
                    dateToObj.SetProperty("Value", new DateTime(TaxYear, 12, 31));

                    bookingList.InvokeMethod("LoadList");
                    ret = new List<BuildingServiceInfo>();

                    foreach (object obj in (System.Collections.IEnumerable)bookingList)
                    {
                        object HndTypObj = obj.GetProperty("HndTyp");

                        int nr = (int)HndTypObj.GetProperty("Value");

                        // Only bookings with a non-zero HndTyp count as building services.
                        // Bookings with HndTyp 0 are left out.
                        if (nr != 0)
                        {
                            string id = (string)obj.GetProperty("Id").GetProperty("Value");
                            int type = (int)obj.GetProperty("HndTyp").GetProperty("Value");
                            double cost = (double)obj.GetProperty("HndValue").InvokeMethod("ToDouble");
                            ret.Add(new BuildingServiceInfo(id, type, cost));
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            this.CloseDataProvider();

            if (ret == null)
            {
                return null;
            }

            return ret.AsReadOnly();
        }

        /// <summary>
        /// Gets the running cost.
        /// </summary>
        /// <param name="buildingId">The building Id.</param>
        /// <param name="kontoNumber">The account number for which the costs should be calculated.</param>
        /// <returns>the running cost.</returns>
        public double GetRunningCost(string buildingId, string kontoNumber)
        {
            // The result is 0 both when nothing matches and when the database was not ready or
            // failed, so a zero cannot tell the two apart.
            double runningCost = 0;

            this.InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Get the running cost
                    IBuilding building = new BuildingV17();
                    building.Id = buildingId;
                    building.Load();

                    Type typeUmlagekontoList = _assemblyBO_Maindata.GetType("BoMaindata.UmlagekontoList");
                    object umlageKontoList = Activator.CreateInstance(typeUmlagekontoList);

                    object idObj = umlageKontoList.GetProperty("GebId");
                    idObj.SetProperty("Value", buildingId);

                    // The allocation accounts of the building are loaded once, before the
                    // bookings, so that each booking's account can be looked up in them.
                    umlageKontoList.InvokeMethod("LoadList");

                    Type typeBookingList = _assemblyBO_Maindata.GetType("BoMaindata.BookingList");
                    object bookingList = Activator.CreateInstance(typeBookingList);

                    idObj = bookingList.GetProperty("GebId");
                    idObj.SetProperty("Value", buildingId);

                    Type typeBuchungstyp = _assemblyBO_Maindata.GetType("BoMaindata.Buchungstyp");

                    bookingList.SetProperty("BuchungsTyp", Enum.Parse(typeBuchungstyp, "Ausgaben"));

                    Type typeBuchungsart = _assemblyBO_Maindata.GetType("BoMaindata.Buchungsart");
                    bookingList.SetProperty("BuchungsArt", Enum.Parse(typeBuchungsart, "Zahlung"));

                    bookingList.SetProperty("IgnoreStornos", true);

                    object dateFromObj = bookingList.GetProperty("BuchungsDatumVon");
                    dateFromObj.SetProperty("Value", new DateTime(TaxYear, 1, 1));

                    object dateToObj = bookingList.GetProperty("BuchungsDatumBis");
                    dateToObj.SetProperty("Value", new DateTime(TaxYear, 12, 31));

                    bookingList.InvokeMethod("LoadList");

                    foreach (object obj in (System.Collections.IEnumerable)bookingList)
                    {
                        Type[] types = { typeof(string) };
                        MethodInfo method = typeUmlagekontoList.GetMethod("IndexOf", types);
                        object[] paramObjects = { obj.GetProperty("Konto").ToString() };
                        // Each booking's Konto text is looked up in the allocation-account list to
                        // find the external number of its account; a booking on another account
                        // does not count.
                        int index = (int)method.Invoke(umlageKontoList, paramObjects);
                        if (index < 0)
                        {
                            continue;
                        }
                        PropertyInfo pro = typeUmlagekontoList.GetProperty("Item");
                        object kontoObj = pro.GetValue(umlageKontoList, new object[] { index });

                        // Only bookings whose account has UnrExtern equal to kontoNumber are
                        // added. For example, bookings of 100.50 and 49.50 on the matching account
                        // give 150.
                        if (kontoObj.GetProperty("UnrExtern").ToString() == kontoNumber)
                        {
                            runningCost = runningCost + (double)obj.GetProperty("Betrag").InvokeMethod("ToDouble");
                        }
                    }
                }
                catch (Exception)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    runningCost = 0;
                }
            }

            this.CloseDataProvider();

            return runningCost;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Return the specific flat cost.
        /// </summary>
        /// <param name="buildingId">The ID of the building.</param>
        /// <param name="flatId">The ID of the flat.</param>
        /// <param name="type">The cost type.</param>
        /// <returns>the summed cost of the given type.</returns>
        private double GetFlatCost(string buildingId, string flatId, string type)
        {
            // This must only be called while the connection is open, since it uses the loaded
            // assembly and makes no connection of its own.
            double cost = 0;

            // If there are no renter accounts, no query runs and the result is 0.
            List<string> renterKontoIds = GetRenters(flatId);

            // One booking query runs per renter account, and the sums add up across all of them.
            // For example, 1200 from one renter plus 600 from a later renter give 1800.
            foreach (string renterKontoId in renterKontoIds)
            {
                Type typeBookingList = _assemblyBO_Maindata.GetType("BoMaindata.BookingList");
                object bookingList = Activator.CreateInstance(typeBookingList);

                object idObj = bookingList.GetProperty("GebId");
                idObj.SetProperty("Value", buildingId);

                Type typeBuchungstyp = _assemblyBO_Maindata.GetType("BoMaindata.Buchungstyp");
                // These are income bookings ("Einnahmen"), unlike the expense queries. The type
                // argument chooses the EinnahmeArt.
                bookingList.SetProperty("BuchungsTyp", Enum.Parse(typeBuchungstyp, "Einnahmen"));

                Type typeBuchungsart = _assemblyBO_Maindata.GetType("BoMaindata.Buchungsart");
                bookingList.SetProperty("BuchungsArt", Enum.Parse(typeBuchungsart, "Zahlung"));

                bookingList.SetProperty("IgnoreStornos", true);

                object kontoObj = bookingList.GetProperty("Konto");
                kontoObj.SetProperty("Value", renterKontoId);

                Type typeEinnahmeArt = _assemblyBO_Maindata.GetType("BoMaindata.EinnahmeArt");
                bookingList.SetProperty("EinnahmeArt", Enum.Parse(typeEinnahmeArt, type));

                object dateFromObj = bookingList.GetProperty("BuchungsDatumVon");
                dateFromObj.SetProperty("Value", new DateTime(TaxYear, 1, 1));

                object dateToObj = bookingList.GetProperty("BuchungsDatumBis");
                dateToObj.SetProperty("Value", new DateTime(TaxYear, 12, 31));

                bookingList.InvokeMethod("LoadList");

                foreach (object obj in (System.Collections.IEnumerable)bookingList)
                {
                    cost = cost + (double)obj.GetProperty("Betrag").InvokeMethod("ToDouble");
                }
            }

            return cost;
        }

        /// <summary>
        /// Gets all renter kontos of a specified flat.
        /// </summary>
        /// <param name="flatId">The ID of the flat.</param>
        /// <returns>all renter kontos of a specified flat.</returns>
        private List<string> GetRenters(string flatId)
        {
            // Renters are those with a tenancy overlapping 1 January to 31 December of TaxYear, so
            // a change of tenant within the year gives several accounts.
            Type typeFlatRenterList = _assemblyBO_Maindata.GetType("BoMaindata.FlatRenterList");
            object flatRenterList = Activator.CreateInstance(typeFlatRenterList);

            object idObj = flatRenterList.GetProperty("WngId");
            BaseObject.SetProperty(idObj, "Value", flatId);

            object dateFromObj = BaseObject.GetProperty(flatRenterList, "MZvon");
            BaseObject.SetProperty(dateFromObj, "Value", new DateTime(TaxYear, 1, 1));

            object dateToObj = BaseObject.GetProperty(flatRenterList, "MZbis");
            BaseObject.SetProperty(dateToObj, "Value", new DateTime(TaxYear, 12, 31));

            BaseObject.InvokeMethod(flatRenterList, "LoadList");

            List<string> renterKontoIds = new List<string>();

            foreach (object obj in (System.Collections.IEnumerable)flatRenterList)
            {
                // The renter's Id value is used as the account key for the booking filter in
                // GetFlatCost.
                renterKontoIds.Add((string)BaseObject.GetProperty(BaseObject.GetProperty(obj, "Id"), "Value"));
            }

            return renterKontoIds;
        }

        /// <summary>
        /// Initializes the connection to the Quick-Immo database.
        /// </summary>
        private void InitDatabaseConnection()
        {
            // The database is not ready yet.
            IsDatabaseReady = false;

            // Check if the path for the installation is set
            if (!String.IsNullOrEmpty(InstallationPath))
            {
                // Try to initialize the database
                try
                {
                    // Load the dll's
                    _assemblyBLGlobal = Assembly.LoadFrom(Path.Combine(InstallationPath, "BLGlobal.dll"));
                    // Both assemblies are loaded from the install folder on every call. A missing
                    // or broken file ends up in the catch below with the not-installed message.
                    _assemblyBO_Maindata = Assembly.LoadFrom(Path.Combine(InstallationPath, "BO_Maindata.dll"));

                    // Set all types to be compatible
                    BuildingV17.TypeBuilding = _assemblyBO_Maindata.GetType("BoMaindata.Building");
                    // These static types must be set before any BuildingV17 or Flat object is
                    // created or loaded, since those classes build on them.
                    Flat.TypeFlat = _assemblyBO_Maindata.GetType("BoMaindata.Flat");

                    // Set the file for the database
                    string filePath = Path.Combine(InstallationPath, "QIHausverwaltung.hvd");

                    // Open the database
                    Type blglobalType = _assemblyBLGlobal.GetType("BLGlobal.BlGlobal");
                    // GetObject is static, so it is invoked with a null target. The object it
                    // returns opens the database file.
                    MethodInfo method = blglobalType.GetMethod("GetObject");
                    object[] paramObjects = new object[] { };

                    object blglobalObj = method.Invoke(null, paramObjects);
                    method = blglobalObj.GetType().GetMethod("InitDataProvider");
                    // Only the database file path is passed to InitDataProvider. The two other
                    // arguments are null.
                    paramObjects = new object[] { filePath, null, null };
                    method.Invoke(blglobalObj, paramObjects);

                    // The database is ready now.
                    IsDatabaseReady = true;
                }
                catch (Exception)
                {
                    // Any load or open failure leaves IsDatabaseReady false.
                    MessageBox.Show(Resources.QuickImmoNotInstalled, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }
            else
            {
                MessageBox.Show(Resources.QuickImmoNotInstalled, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        private void CloseDataProvider()
        {
            // Close the database in the Quick-Immo database, if the database is ready.
            if (IsDatabaseReady)
            {
                try
                {
                    // The same GetObject instance is asked to close every data provider it holds,
                    // not just the one opened by this class.
                    Type blglobalType = _assemblyBLGlobal.GetType("BLGlobal.BlGlobal");
                    MethodInfo method = blglobalType.GetMethod("GetObject");
                    object[] paramObjects = new object[] { };

                    object blglobalObj = method.Invoke(null, paramObjects);
                    method = blglobalObj.GetType().GetMethod("CloseAllDataProviders");
                    // Errors while closing are ignored so that the caller's result is still
                    // returned.
                    method.Invoke(blglobalObj, null);
                }
                catch
                {
                }

                // The database is not ready now.
                IsDatabaseReady = false;
            }
        }

        #endregion
    }
}
