/*
 * Reads buildings, flats, tenant revenue and expense bookings from a QuickImmo installation by
 * loading its libraries at run time and driving their list objects through reflection. Every
 * public read follows the same pattern. First, InitDatabaseConnection loads the two assemblies,
 * hands the Building and Flat wrappers their types and initialises the data provider. The method
 * then sets a list object's filter properties, calls LoadList and enumerates the result. Finally,
 * CloseDataProvider shuts the provider and clears the ready flag. TaxYear, set by Init, bounds
 * every booking and tenant query to one calendar year, and errors appear in a message box and
 * become null or 0.0 results instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Windows.Forms;
using DalraTo.DataObjects;
using System.IO;
using DalraTo.PelneLinRefectionHelper;
using DalraTo.Properties;

namespace DalraTo.DalraToImpl
{
    /// <summary>
    /// Keeps no open connection between calls; across calls it keeps only the path, the tax year
    /// and the most recently loaded assemblies.
    /// </summary>
    public class QuickImmoDataAccess : IQuickImmoDataAccess
    {
        private bool _databaseIsReady;
        /// <summary>
        /// Loaded from BLGlobal.dll; it supplies the blGlobal type used to open and close the data
        /// provider. It stays null until a connection attempt loads it.
        /// </summary>
        private Assembly _assemblyBLGlobal;
        /// <summary>
        /// Loaded from BO_Maindata.dll; every list, enum and record type is looked up in it by full
        /// name. A name it lacks makes GetType return null, and the next reflection call on that
        /// null throws.
        /// </summary>
        private Assembly _assemblyBO_Maindata;

        /// <summary>
        /// Set by Init. While it is still 0, new DateTime(0, 1, 1) throws because years must lie
        /// between 1 and 9999, so any query that builds the year range fails into its error
        /// message.
        /// </summary>
        public int TaxYear { get; set; }

        /// <summary>
        /// Folder that must contain BLGlobal.dll, BO_Maindata.dll and the QIHausverwaltung.hvd
        /// database; an empty or null value makes every connection attempt show the not-installed
        /// message.
        /// </summary>
        public string InstallationPath { get; set; }

        /// <summary>
        /// True only between a successful InitDatabaseConnection and the next CloseDataProvider;
        /// the private setter keeps outside code from changing it.
        /// </summary>
        public bool IsDatabaseReady
        {
            get { return _databaseIsReady; }
            private set { _databaseIsReady = value; }
        }

        /// <summary>
        /// Only stores the path; nothing is loaded or opened until Init or a read runs.
        /// </summary>
        public QuickImmoDataAccess(string installationPath)
        {
            InstallationPath = installationPath;
        }

        /// <summary>
        /// Stores the tax year before connecting, because every booking and tenant query limits
        /// itself to that calendar year. The connection is only tried here and closed again; each
        /// public read opens its own.
        /// </summary>
        public bool Init(int taxYear)
        {
            TaxYear = taxYear;
            
            InitDatabaseConnection();
            // Read before CloseDataProvider, because closing resets the flag to false and would
            // make the result false every time.
            bool isReady = IsDatabaseReady;
            CloseDataProvider();
            
            return isReady;
        }
        #region Public Methods
        /// <summary>
        ///     QuickImmo static data: building data. The building data consist only of an ID and an description («name») attribute.
        ///     They can be used to match a housing of documents.
        /// </summary>
        /// <returns>static building data</returns>
        public ReadOnlyCollection<ListEntry> GetBuildingsNames()
        {
            //use reflection to generate a list of QuickImmo objects from DLL

            List<ListEntry> buildingList = null;

            InitDatabaseConnection();

            // When the connection failed the user has already seen a message, and the method
            // returns null without querying.
            if (IsDatabaseReady)
            {
                try
                {
                    object quickImmoBuildingsList;
                    

                    //Lies alle Gebäude-Datensätze ein
                    quickImmoBuildingsList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.BuildingList"));
                    // LoadList fills the list object itself, which is then enumerated as a plain
                    // IEnumerable.
                    BaseObject.InvokeMethod(quickImmoBuildingsList, "LoadList");

                    buildingList = new List<ListEntry>();

                    //durchlaufe alle Datensätze
                    foreach (object quickImmoBuilding in (System.Collections.IEnumerable)quickImmoBuildingsList)
                    {
                        // Each raw record is wrapped in Building only to read its Id and
                        // Description.
                        IBuilding building = new Building(quickImmoBuilding);
                        buildingList.Add(new ListEntry(building.Id, building.Description));
                    }
                }
                catch (Exception ex)
                {
                    // Once the list exists, a failure inside the loop still returns the entries
                    // collected before it; an earlier failure leaves the result null.
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            CloseDataProvider();

            // Null means not ready or failed before the list was created; an empty collection
            // means the query ran and found nothing.
            return buildingList == null ? null : buildingList.AsReadOnly();
        }

        /// <summary>
        ///     QuickImmo static data: flat data. The flat data consist only of an ID and an description («name») attribut.
        ///     They can be used to match a housing of documents.
        /// </summary>
        /// <returns>static flat data</returns>
        public ReadOnlyCollection<ListEntry> GetFlatsNames(string buildingId)
        {
            List<ListEntry> flatList = null;

            InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // The building is loaded first because its NK_AZvon and NK_AZbis values are
                    // passed to the tenant list below.
                    IBuilding building=new Building();
                    building.Id = buildingId;
                    building.Load();
                    //Lies alle Wohnungs-Datensätze ein

                    object quickImmoFlatList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.FlatList"));
                    // Filters are set on the Value property of the list's GebID field, not on the
                    // field itself; the loaded list then holds this building's flats.
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoFlatList, "GebID"), "Value", buildingId);
                    BaseObject.InvokeMethod(quickImmoFlatList, "LoadList");

                    flatList = new List<ListEntry>();

                    //durchlaufe alle Datensätze
                    foreach (object quickImmoFlat in (System.Collections.IEnumerable)quickImmoFlatList)
                    {
                        var flat = new Flat(quickImmoFlat);
                        
                        // Name keeps the flat's Description, which ToString returns; only the
                        // separate Description property is replaced below.
                        var description = new ListEntry(flat.Id, flat.Description);

                        //fetch the last tenant who stays in this flat 
                        object quickImmoLatestFlatRenterList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.FlatRenterList"));
                        // The tenant list's result is not read. The text shown comes from the flat's
                        // own MieterMitDatum value.
                        BaseObject.SetProperty(BaseObject.GetProperty(quickImmoLatestFlatRenterList, "WngID"), "Value", flat.Id);
                        BaseObject.SetProperty(BaseObject.GetProperty(quickImmoLatestFlatRenterList, "MZvon"), "Value", building.NK_AZvon);
                        BaseObject.SetProperty(BaseObject.GetProperty(quickImmoLatestFlatRenterList, "MZbis"), "Value", building.NK_AZbis);

                        BaseObject.InvokeMethod(quickImmoLatestFlatRenterList, "LoadList");

                        description.Description = (string)BaseObject.GetProperty(quickImmoFlat, "MieterMitDatum");

                        flatList.Add(description);
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            CloseDataProvider();

            return flatList == null ? null : flatList.AsReadOnly();
        }



        public BuildingInfo GetBuildingInformation(string buildingId)
        {
            BuildingInfo buildingInfo = null;

            InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // Id is assigned before Load; the loaded wrapper's address fields and build
                    // year are then copied into a plain BuildingInfo.
                    IBuilding building=new Building();
                    building.Id = buildingId;
                    building.Load();

                    buildingInfo = new BuildingInfo();
                    buildingInfo.Id = buildingId;
                    buildingInfo.StreetName = building.Street;
                    buildingInfo.ZipCode = building.Zip;
                    buildingInfo.City = building.City;
                    buildingInfo.BuildYear = building.BuildYear;
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Reset so a partly filled object is never returned; any failure yields null.
                    buildingInfo = null;
                }
            }

            CloseDataProvider();

            return buildingInfo;
        }

        public FlatInfo GetFlatInformation(string buildingId, string flatId)
        {
            FlatInfo flatInfo = null;

            InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    // The flat is loaded by flatId alone; buildingId is used only for the cost
                    // queries below.
                    Flat flat=new Flat();
                    flat.Id = flatId;
                    flat.Load();

                    flatInfo = new FlatInfo();
                    flatInfo.Id = flatId;
                    flatInfo.Area = flat.Area;

                    #region Prepare Floor
                    //get the specific definition from qucickimmo database 
                    var typeEtage = _assemblyBO_Maindata.GetType("HV_BO_Maindata.EtageList");
                    var quickImmoFloorList = Activator.CreateInstance(typeEtage);

                    //Lies alle Stockwerk-Datensätze ein
                    typeEtage.GetMethod("LoadList", Type.EmptyTypes).Invoke(quickImmoFloorList, null);

                    // IndexOf looks up the flat's Floor text in the floor list and returns -1 when
                    // it is absent.
                    int entryIndex = (int)typeEtage.GetMethod("IndexOf", new Type[] { typeof(string) }).Invoke(quickImmoFloorList, new object[] { flat.Floor });

                    // Item is the list's indexer, read with the index as its argument; a missing
                    // floor gives null here.
                    var quickImmoEtageItem = entryIndex < 0 ? null : typeEtage.GetProperty("Item").GetValue(quickImmoFloorList, new object[] { entryIndex });

                    // A null description reaches the switch below and falls to its default case.
                    var quickImmoItemDescription = quickImmoEtageItem == null ? null : BaseObject.GetProperty(quickImmoEtageItem, "Bezeichnung").ToString();

                    // The mapping matches the exact German floor labels. Any other label,
                    // including a different spelling or spacing, or a floor missing from the list,
                    // falls to Floor.Others.
                    switch (quickImmoItemDescription)
                    {
                        case "EG rechts":
                        case "EG links":
                        case "Erdgeschoss":
                            flatInfo.Floor = Floor.EG;
                            break;
                        case "OG rechts":
                        case "OG links":
                        case "1. OG":
                            flatInfo.Floor = Floor.OG1;
                            break;
                        // Example: a floor listed as "2. OG" gives OG2, while "3. OG" matches no
                        // case and becomes Others.
                        case "2. OG":
                            flatInfo.Floor = Floor.OG2;
                            break;
                        default:
                            flatInfo.Floor = Floor.Others;
                            break;
                    }
                    #endregion

                    #region Prepare Costs
                    //PrmAusg &"Miete"&"NK"&"Garage"&"HK"
                    flatInfo.RentCost = GetFlatCost(buildingId, flatId, "Miete");
                    // Each GetFlatCost call looks up the renters again and runs one booking query
                    // per renter, so four cost types with two renters make four renter queries and
                    // eight booking queries.
                    flatInfo.AdditionalCost = GetFlatCost(buildingId, flatId, "NK");
                    flatInfo.ParkingCost = GetFlatCost(buildingId, flatId, "Garage");
                    flatInfo.HeatingCost = GetFlatCost(buildingId, flatId, "HK");
                    #endregion
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Any failure, including one thrown inside GetFlatCost, discards the partly
                    // filled FlatInfo.
                    flatInfo = null;
                }
            }

            CloseDataProvider();

            return flatInfo;
        }

        public ReadOnlyCollection<BuildingServiceInfo> GetBuildingServices(string buildingId)
        {
            List<BuildingServiceInfo> buildingServices = null;

            InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    IBuilding building = new Building();
                    building.Id = buildingId;
                    building.Load();

                    // The filters below combine this building via GebID, BuchungsTyp Ausgaben,
                    // BuchungsArt Zahlung, IgnoreStornos true and the tax-year date range; all are
                    // set before LoadList runs.
                    var quickImmoExpensesList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.BookingList"));
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoExpensesList, "GebID"), "Value", buildingId);
                    //Search for Expenses
                    var expensesType = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Buchungstyp");
                    // Enum.Parse turns the name into a value of the enum type from the loaded
                    // assembly; an unknown name throws ArgumentException, which the catch below
                    // reports.
                    BaseObject.SetProperty(quickImmoExpensesList, "BuchungsTyp", Enum.Parse(expensesType ,"Ausgaben"));
                    //Search for payments
                    var realExpensesType = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Buchungsart");
                    BaseObject.SetProperty(quickImmoExpensesList, "BuchungsArt", Enum.Parse(realExpensesType, "Zahlung"));
                    BaseObject.SetProperty(quickImmoExpensesList, "IgnoreStornos", true);

                    //Limit the search for the current year
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoExpensesList, "BuchungsDatumVon"), "Value", new DateTime(TaxYear, 1, 1));
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoExpensesList, "BuchungsDatumBis"), "Value", new DateTime(TaxYear, 12, 31));

                    BaseObject.InvokeMethod(quickImmoExpensesList, "LoadList");

                    buildingServices = new List<BuildingServiceInfo>(); 
                    
                    foreach (var bookingExpense in (System.Collections.IEnumerable)quickImmoExpensesList)
                    {
                        //turn off deductions - this might break anything
                        if (((int)BaseObject.GetProperty(BaseObject.GetProperty(bookingExpense, "HNDtyp"), "Value")) == 0) 
                            continue;

                        buildingServices.Add(new BuildingServiceInfo(
                            (string)BaseObject.GetProperty(BaseObject.GetProperty(bookingExpense, "Id"), "Value"),
                            (int)BaseObject.GetProperty(BaseObject.GetProperty(bookingExpense, "HNDtyp"), "Value"),
                            (double)BaseObject.InvokeMethod(BaseObject.GetProperty(bookingExpense, "HNDvalue"), "ToDouble")));
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            CloseDataProvider();

            return buildingServices == null ? null : buildingServices.AsReadOnly();
        }


        /// <summary>
        /// Sums the tax year's payment expense bookings of a building whose account maps, through
        /// the building's UmlagekontoList, to an entry whose UnrExtern equals kontoNumber.
        /// </summary>
        public double GetRunningCost(string buildingId, string kontoNumber)
        {
            double cost = 0.0;

            InitDatabaseConnection();

            if (IsDatabaseReady)
            {
                try
                {
                    IBuilding building = new Building();
                    building.Id = buildingId;
                    building.Load();

                    //get the specific definition from qucickimmo database 
                    var typeUnrKonto = _assemblyBO_Maindata.GetType("HV_BO_Maindata.UmlagekontoList");
                    // The building's account list is loaded first so each booking's Konto can be
                    // looked up in it.
                    var quickImmoUnrKontoList = Activator.CreateInstance(typeUnrKonto);

                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoUnrKontoList, "GebID"), "Value", buildingId);

                    BaseObject.InvokeMethod(quickImmoUnrKontoList, "LoadList");
                    
                    var quickImmoExpensesList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.BookingList"));
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoExpensesList, "GebID"), "Value", buildingId);
                    //Search for Expenses
                    var expensesType = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Buchungstyp");
                    BaseObject.SetProperty(quickImmoExpensesList, "BuchungsTyp", Enum.Parse(expensesType, "Ausgaben"));
                    //Search for payments
                    var realExpensesType = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Buchungsart");
                    BaseObject.SetProperty(quickImmoExpensesList, "BuchungsArt", Enum.Parse(realExpensesType, "Zahlung"));
                    BaseObject.SetProperty(quickImmoExpensesList, "IgnoreStornos", true);

                    //Limit the search for the current year
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoExpensesList, "BuchungsDatumVon"), "Value", new DateTime(TaxYear, 1, 1));
                    BaseObject.SetProperty(BaseObject.GetProperty(quickImmoExpensesList, "BuchungsDatumBis"), "Value", new DateTime(TaxYear, 12, 31));

                    BaseObject.InvokeMethod(quickImmoExpensesList, "LoadList");

                    foreach (var bookingExpense in (System.Collections.IEnumerable)quickImmoExpensesList)
                    {
                        // IndexOf takes the booking's Konto as text and returns the entry's
                        // position, or -1 when the building's list has no such account.
                        int entryIndex = (int)typeUnrKonto.GetMethod("IndexOf", new Type[] { typeof(string) }).Invoke(quickImmoUnrKontoList, new object[] { BaseObject.GetProperty(bookingExpense, "Konto").ToString() });
                        // A booking on an account that is not one of the building's does not count.
                        if (entryIndex < 0)
                            continue;
                        var quickUnkoItem = typeUnrKonto.GetProperty("Item").GetValue(quickImmoUnrKontoList, new object[] { entryIndex });
                        var quickImmoItemUnkoExtern = BaseObject.GetProperty(quickUnkoItem, "UnrExtern").ToString();

                        // The comparison is an exact ordinal string match. Example: bookings of
                        // 120.0 and 30.5 whose accounts both map to UnrExtern "4" give 150.5 for
                        // kontoNumber "4" and 0.0 for any other.
                        if ( quickImmoItemUnkoExtern == kontoNumber)
                        {
                            cost += (double)BaseObject.InvokeMethod(BaseObject.GetProperty(bookingExpense, "Betrag"), "ToDouble");
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(Resources.QuickImmoDbError, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // A failure returns 0.0, the same value as a building with no matching
                    // bookings.
                    cost = 0.0;
                }
            }

            CloseDataProvider();

            return cost;
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// Sums revenue payment bookings of one FlatCostsType for every renter of the flat in the
        /// tax year. It checks no ready flag and runs inside GetFlatInformation while the provider
        /// is open, so its exceptions reach that method's catch. Example: renter A with bookings of
        /// 500 and 500 and renter B with 300 give 1300.0, and a flat without renters in the year
        /// gives 0.0.
        /// </summary>
        private double GetFlatCost(string buildingId, string flatId, string type)
        {
            var cost = 0.0;

            List<string> renters = GetRenters(flatId);

            foreach (var kontoNumber in renters)
            {
                var quickImmoRevenueList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.BookingList"));
                BaseObject.SetProperty(BaseObject.GetProperty(quickImmoRevenueList, "GebID"), "Value", buildingId);
                //Search for Revenue
                var typeRevenue = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Buchungstyp");
                BaseObject.SetProperty(quickImmoRevenueList, "BuchungsTyp", Enum.Parse(typeRevenue, "Einnahmen"));
                //Search for payments
                var realRevenue = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Buchungsart");
                BaseObject.SetProperty(quickImmoRevenueList, "BuchungsArt", Enum.Parse(realRevenue, "Zahlung"));
                BaseObject.SetProperty(quickImmoRevenueList, "IgnoreStornos", true);
                //Search for Rent
                BaseObject.SetProperty(BaseObject.GetProperty(quickImmoRevenueList, "Konto"), "Value", kontoNumber );
                // type must name a member of FlatCostsType; GetFlatInformation passes Miete, NK,
                // Garage and HK.
                var flatCostsType = _assemblyBO_Maindata.GetType("HV_BO_Maindata.FlatCostsType");
                BaseObject.SetProperty(quickImmoRevenueList,"EinnahmeArt",Enum.Parse(flatCostsType,type));

                //Limit the search for the current year
                BaseObject.SetProperty(BaseObject.GetProperty(quickImmoRevenueList, "BuchungsDatumVon"), "Value", new DateTime(TaxYear, 1, 1));
                BaseObject.SetProperty(BaseObject.GetProperty(quickImmoRevenueList, "BuchungsDatumBis"), "Value", new DateTime(TaxYear, 12, 31));

                BaseObject.InvokeMethod(quickImmoRevenueList, "LoadList");

                //Add all costs of this flat
                foreach (var revenue in (System.Collections.IEnumerable)quickImmoRevenueList)
                {
                    cost += (double)BaseObject.InvokeMethod(BaseObject.GetProperty(revenue, "Betrag"), "ToDouble");
                }
            }

            return cost;
        }

        /// <summary>
        /// Returns the Id values of the flat's tenancy records, with MZvon and MZbis set to the tax
        /// year's first and last day, in the order the list enumerates them; the list is empty when
        /// none match.
        /// </summary>
        private List<string> GetRenters(string flatId)
        {
            var quickImmoFlatRenterList = Activator.CreateInstance(_assemblyBO_Maindata.GetType("HV_BO_Maindata.FlatRenterList"));
            BaseObject.SetProperty(BaseObject.GetProperty(quickImmoFlatRenterList, "WngID"), "Value", flatId);
            BaseObject.SetProperty(BaseObject.GetProperty(quickImmoFlatRenterList, "MZvon"), "Value", new DateTime(TaxYear, 1, 1));
            BaseObject.SetProperty(BaseObject.GetProperty(quickImmoFlatRenterList, "MZbis"), "Value", new DateTime(TaxYear, 12, 31));

            BaseObject.InvokeMethod(quickImmoFlatRenterList, "LoadList");

            var flatRenterList = new List<string>();

            foreach (var quickImmoRenter in (System.Collections.IEnumerable)quickImmoFlatRenterList)
            {
                // Id is a field object; its Value holds the string that GetFlatCost uses as the
                // account number.
                flatRenterList.Add((string)BaseObject.GetProperty(BaseObject.GetProperty(quickImmoRenter, "Id"), "Value"));
            }
            return flatRenterList;
        }
        
        /// <summary>
        /// Starts out not ready and becomes ready only once the libraries and types have loaded
        /// and the provider is initialised. Callers test IsDatabaseReady before querying.
        /// </summary>
        private void InitDatabaseConnection()
        {
            IsDatabaseReady = false;

            // An empty or null path skips loading and shows the not-installed message.
            if (!String.IsNullOrEmpty(InstallationPath))
            {
                //Create Path
                try
                {
                    //load the DLLs
                    _assemblyBLGlobal = Assembly.LoadFrom(Path.Combine(InstallationPath, "BLGlobal.dll"));
                    _assemblyBO_Maindata = Assembly.LoadFrom(Path.Combine(InstallationPath, "BO_Maindata.dll"));

                    // The Building and Flat wrappers get their types here; the reads create
                    // wrappers only after this has run.
                    Building.TypeBuilding = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Building");
                    Flat.TypeFlat = _assemblyBO_Maindata.GetType("HV_BO_Maindata.Flat");

                    //create the path for the accessdb-file
                    var pathToQuickImmoHausverwaltung = Path.Combine(InstallationPath, "QIHausverwaltung.hvd");

                    //and initialize the database connection
                    var blGlobal = _assemblyBLGlobal.GetType("HV_BL.blGlobal");
                    // GetObject is invoked as a static method with no arguments, and
                    // InitDataProvider on its result receives the .hvd path with its two other
                    // arguments as null.
                    var globalObject = blGlobal.GetMethod("GetObject").Invoke(null, null);
                    globalObject.GetType().GetMethod("InitDataProvider").Invoke(globalObject, new object[] { pathToQuickImmoHausverwaltung, null, null });
                    // Set only once the provider is initialised, so a failure leaves the flag false.
                    IsDatabaseReady = true;
                }
                catch (Exception ex)
                {
                    // Any failure, whether a missing DLL, a missing type or the provider call,
                    // gives the same not-installed message.
                    MessageBox.Show(Resources.QuickImmoNotInstalled, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
            }
            else
            {
                MessageBox.Show(Resources.QuickImmoNotInstalled, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Does nothing when no connection is ready. Errors while closing are swallowed, and the
        /// flag is cleared either way so the next read starts a fresh connection.
        /// </summary>
        private void CloseDataProvider()
        {
            if (IsDatabaseReady)
            {
                try
                {
                    var blGlobal = _assemblyBLGlobal.GetType("HV_BL.blGlobal");
                    var globalObject = blGlobal.GetMethod("GetObject").Invoke(null, null);
                    globalObject.GetType().GetMethod("CloseAllDataProviders").Invoke(globalObject, null);
                }
                catch { /* ignore */ }
                IsDatabaseReady = false;
            }
        }
        #endregion
    }
}
