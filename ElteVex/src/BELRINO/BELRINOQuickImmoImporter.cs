/*
 * Copies buildings and their flats from the QuickImmo data access into the tax case held by DMApi.
 * ImportFlats drives the run. It gathers the distinct parent buildings of the chosen flats and
 * asks before writing over a building already tagged with its source id. It writes each building
 * through ImportBuilding, which also fills the running costs, and then writes the flats one by one
 * through ImportFlat. ImportFlat keeps running totals in instance fields (previous floor and
 * building, counters, summed areas and parking), so its results depend on the order of the flat
 * list. Node paths are built as dotted strings under the root node.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using DalraTo;
using DmDotNETAccess;
using DmDotNetCS;
using DalraTo.DataObjects;
using ElteVex.Helper;
using System.Windows.Forms;
using ElteVex.Properties;

namespace ElteVex.BELRINO
{
    public class BELRINOQuickImmoImporter
    {
        // Variablen zur Ausgleichung verschiedener Stockwerke
        private double arearent = 0.0;      // Wohnflaeche
        /// <summary>
        /// Together with arearent above, this is reset when a new building starts and then summed
        /// over that building's flats.
        /// </summary>
        private double parkingrent = 0.0;   // Garagenmiete des Gebaeudes
        /// <summary>
        /// Floor area summed over consecutive flats on the same floor of the same building; the
        /// first such flat restarts it, and the result is written as the flat group's Wohnflaeche.
        /// </summary>
        private double areacum = 0.0;
        /// <summary>
        /// Counts the flats seen for the current building; a count of 1, 2 or more picks HausTypInd
        /// 2, 3 or 6.
        /// </summary>
        private int flatinbuild = 0;        // Lfd. Nummer der Wohnung im Gebaeude u. Anzahl der Wohnungen in dem Haus
        /// <summary>
        /// Index of the building node under the root, set by ImportBuilding and parsed again from
        /// the node path in ImportFlat.
        /// </summary>
        private int lfdNr = 0;
        /// <summary>
        /// Building index of the previous flat; a different index resets the per-building counters
        /// and totals.
        /// </summary>
        private int lastbuilding = 0;
        /// <summary>
        /// Compared with each flat's floor cast to int; a difference restarts stock and areacum.
        /// </summary>
        private int lastfloor = -1;         // Nummer des Stockwerks
        private int laufNr = 0;             // Laufende Nummer für jede Wohnung innerhalb des Gebaeudes
        /// <summary>
        /// In overwrite mode this holds the existing number of payment children; otherwise it holds
        /// the index of the appended heating entry.
        /// </summary>
        private int laufNrUml = 0;          // Laufende Nummer für jede Umlagenzahlung
        private int sonstlfNr = 0;          // Laufende Nummer für die Nebenkosten != Heizkosten
        /// <summary>
        /// Number of consecutive flats on the current floor of the current building, written as the
        /// group's Anzahl.
        /// </summary>
        private int stock = 1;
        /// <summary>
        /// Dotted path whose numbered children are the imported buildings.
        /// </summary>
        private readonly string _rootNode;
        private readonly IQuickImmoDataAccess _immoDAL;
        private readonly DMApi _dmApi;
        /// <summary>
        /// Set before each flat: true when the user confirmed the overwrite of the flat's building.
        /// </summary>
        private bool _overwrite;
        /// <summary>
        /// Flat group node of the previous flat, compared with the current one only when the floor
        /// maps to group 0.
        /// </summary>
        private string _lastFlatGroupNode;

        /// <summary>
        /// The data access object comes from the factory and is bound to the given tax year before
        /// any lookup is made through it.
        /// </summary>
        public BELRINOQuickImmoImporter(DMApi dmApi, string rootNode, int taxYear)
        {
            _rootNode = rootNode;
            _dmApi = dmApi;
            _immoDAL = QuickImmoDataAccessFactory.CreateQuickImmoDataAccess();
            _immoDAL.TaxYear = taxYear;
        }

        


        /// <summary>
        /// Push one set of QuickImmo building info into the datamanager
        /// </summary>
        /// <param name="qiBuildingInfo"></param>
        /// <returns>the created datamanager path of the import building under the root node</returns>
        private String ImportBuilding(BuildingInfo qiBuildingInfo, int lfdnr)
        {
            // An index above zero writes over that existing building node. Zero appends a new
            // child under the root and uses the index the append returns.
            lfdNr = lfdnr;
            if (lfdnr == 0) {
                lfdNr = _dmApi.AppendSubNode(_rootNode);
            }
            
            String currentImportNode = String.Format("{0}.{1}", _rootNode, lfdNr);
            
            // Tags the node with the source building id. IsBuildingAlreadyImported and
            // GetBuildingIndex find earlier imports by this tag.
            _dmApi.SetMetaData(currentImportNode, Resources.MetaDataQuickImmoId, new DmDataType(qiBuildingInfo.Id));
            _dmApi.SetNodeValue(String.Format("{0}.Strasse", currentImportNode), new DmDataType(qiBuildingInfo.StreetName));
            _dmApi.SetNodeValue(String.Format("{0}.PLZ", currentImportNode), new DmDataType(qiBuildingInfo.ZipCode));
            _dmApi.SetNodeValue(String.Format("{0}.Ort", currentImportNode), new DmDataType(qiBuildingInfo.City));
            Int64 region = 1; // Region Inland
            _dmApi.SetNodeValue(String.Format("{0}.RegionInd", currentImportNode), new DmDataType(region));
            _dmApi.SetNodeValue(String.Format("{0}.AfA.JahrFertig", currentImportNode), DmDataType.convert(qiBuildingInfo.BuildYear.ToString(), DmDataType.Types.INT));
            

            // Running costs are written on every import of the building, including one that writes
            // over an existing node.
            SetRunningCost(currentImportNode, qiBuildingInfo.Id);

            return currentImportNode;
        }



        /// <summary>
        /// Push one set of QuickImmo flat data into the Datamanager
        /// </summary>
        /// <param name="qiFlatInfo"></param>
        private String ImportFlat(FlatInfo qiFlatInfo, String buildingNode)
        {
            Int32 hausTypeGroup = 0;
            Int32 flatInStockFlag = 0;
            bool firstFlatInStock = false;

            // A new floor restarts the per-floor count at 1 and marks the flat as first on its
            // floor; the same floor adds one. Example: floors EG, EG, OG1 give stock 1, 2, 1.
            Int32 floorinteger = (Int32)qiFlatInfo.Floor;
            if (lastfloor != floorinteger)
            {
                stock = 1;
                firstFlatInStock = true;
            }
            else
            {
                stock++;
            }

            // Takes the last segment of the node path as the building index. For example,
            // ".EinkVV.3" gives 3 and ".EinkVV.12" gives 12.
            lfdNr = Convert.ToInt32(buildingNode.Substring(buildingNode.LastIndexOf('.') + 1));

            // Because of this reset, flats of one building have to arrive one after another to be
            // summed as one building.
            if (lfdNr != lastbuilding)
            {
                flatinbuild = 0;
                arearent = 0;
                parkingrent = 0;
                // A new building starts its floor count anew, even on the previous flat's floor.
                stock = 1;
                firstFlatInStock = true;
            }

            // HausTypInd is written again on each flat, so the building ends with the value for
            // its final count: one flat leaves 2, two leave 3, three or more leave 6.
            flatinbuild++;
            if (flatinbuild == 1)
            {
                _dmApi.SetNodeValue(String.Format("{0}.HausTypInd", buildingNode), new DmDataType(2L));
            }
            if (flatinbuild == 2)
            {
                _dmApi.SetNodeValue(String.Format("{0}.HausTypInd", buildingNode), new DmDataType(3L));
            }
            if (flatinbuild > 2)
            {
                _dmApi.SetNodeValue(String.Format("{0}.HausTypInd", buildingNode), new DmDataType(6L));
            }

            // Stored only after the reset checks above have compared against the previous flat's
            // values.
            lastfloor = floorinteger;
            lastbuilding = lfdNr;
            // Maps floors to flat groups: EG to 1, OG1 to 2, OG2 to 3 and Others to 5. Any other
            // value keeps group 0.
            switch (qiFlatInfo.Floor)
            {
                case Floor.EG://--> "EG": //Erdgeschoss
                    hausTypeGroup = 1;
                    break;
                case Floor.OG1://--> "1OG": //1. Obergeschoss
                    hausTypeGroup = 2;
                    break;
                case Floor.OG2://--> "2OG": //2. Obergeschoss
                    hausTypeGroup = 3;
                    break;
                case Floor.Others://--> "DG": //Dachgeschoss
                    hausTypeGroup = 5;
                    break;
            }

            if (hausTypeGroup == 1)
            {
                flatInStockFlag = 1;
            }

            // Flats on the same floor share one group node, whose Wohnflaeche and Anzahl hold
            // totals for that floor.
            String flatGroupNode = String.Format("{0}.Miet.Wohnungen.{1}", buildingNode, hausTypeGroup);

            // The counter rises only when two flats in a row both fall into group 0.
            if (_lastFlatGroupNode == flatGroupNode && hausTypeGroup == 0)
            {
                flatInStockFlag++;
            }

            _lastFlatGroupNode = flatGroupNode;


            // Overwrite mode reuses the children the building already has. laufNr and laufNrUml
            // start as the current child counts, so the last existing rent entry and payment
            // entries 1 and 2 receive the new values.
            if (_overwrite == true)
            {
                laufNr = _dmApi.GetNodeChildrenCount(String.Format("{0}.MietEinWohn.MietEinWohn", flatGroupNode));
                laufNrUml = _dmApi.GetNodeChildrenCount(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));

                // A rent child is appended only when none exists and there is rent to store.
                if ((laufNr == 0) && (qiFlatInfo.RentCost != 0))
                {
                    laufNr = _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.MietEinWohn", flatGroupNode));
                }

                String firstUmlageXpath = String.Format("{0}.MietEinWohn.Umlagen.{1}", flatGroupNode, 1);
                String secondUmlageXpath = String.Format("{0}.MietEinWohn.Umlagen.{1}", flatGroupNode, 2);
                // With both costs set, two payment children are needed and the checks add the
                // missing ones. One existing child gives one append, none gives two, and two or
                // more give none. Entry 1 then holds the additional cost and entry 2 the heating
                // cost.
                if ((qiFlatInfo.AdditionalCost != 0) && (qiFlatInfo.HeatingCost != 0))
                {
                    if (laufNrUml < 2)
                    {
                        _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));
                    }
                    if (laufNrUml == 0)
                    {
                        _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));
                    }
                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", firstUmlageXpath), DmDataType.convert(qiFlatInfo.AdditionalCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", firstUmlageXpath), DmDataType.convert("Zahlung Nebenkosten", DmDataType.Types.STRING));

                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", secondUmlageXpath), DmDataType.convert(qiFlatInfo.HeatingCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", secondUmlageXpath), DmDataType.convert("Zahlung Heizkosten", DmDataType.Types.STRING));
                }
                // With only the additional cost set, at least one child is ensured, entry 1 takes
                // the additional cost and entry 2 is written with the zero heating cost.
                if ((qiFlatInfo.HeatingCost == 0) && (qiFlatInfo.AdditionalCost != 0))
                {
                    if (laufNrUml == 0)
                    {
                        _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));
                    }
                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", firstUmlageXpath), DmDataType.convert(qiFlatInfo.AdditionalCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", firstUmlageXpath), DmDataType.convert("Zahlung Nebenkosten", DmDataType.Types.STRING));

                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", secondUmlageXpath), DmDataType.convert(qiFlatInfo.HeatingCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", secondUmlageXpath), DmDataType.convert("Zahlung Heizkosten", DmDataType.Types.STRING));
                }

                // With only the heating cost set, entry 1 takes the heating cost.
                if ((qiFlatInfo.HeatingCost != 0) && (qiFlatInfo.AdditionalCost == 0))
                {
                    if (laufNrUml == 0)
                    {
                        _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));
                    }
                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", firstUmlageXpath), DmDataType.convert(qiFlatInfo.HeatingCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", firstUmlageXpath), DmDataType.convert("Zahlung Heizkosten", DmDataType.Types.STRING));
                }

            }
            // Without overwrite, every nonzero amount gets a fresh child at the index the append
            // returns: rent in the rent list, then heating and then additional cost, each as a new
            // payment entry.
            if (_overwrite == false)
            {
                if (qiFlatInfo.RentCost != 0)
                    laufNr = _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.MietEinWohn", flatGroupNode));
                if (qiFlatInfo.HeatingCost != 0)
                {
                    laufNrUml = _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));

                    String xpath = String.Format("{0}.MietEinWohn.Umlagen.{1}", flatGroupNode, laufNrUml);
                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", xpath), DmDataType.convert(qiFlatInfo.HeatingCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", xpath), DmDataType.convert("Zahlung Heizkosten", DmDataType.Types.STRING));
                }

                if (qiFlatInfo.AdditionalCost != 0)
                {
                    sonstlfNr = _dmApi.AppendSubNode(String.Format("{0}.MietEinWohn.Umlagen", flatGroupNode));

                    String xpath = String.Format("{0}.MietEinWohn.Umlagen.{1}", flatGroupNode, sonstlfNr);
                    _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", xpath), DmDataType.convert(qiFlatInfo.AdditionalCost.ToString(), DmDataType.Types.CURRENCY));
                    _dmApi.SetNodeValue(String.Format("{0}.Bezeich", xpath), DmDataType.convert("Zahlung Nebenkosten", DmDataType.Types.STRING));
                }

            }

            // Rent is written to the rent child appended for this flat, or in overwrite mode to the
            // last existing one.
            String flatContentNode = String.Format("{0}.MietEinWohn.MietEinWohn.{1}", flatGroupNode, laufNr);
            // The first flat on a floor replaces the total and later ones add to it. Example:
            // areas 60 and 45 on EG write 60, then 105.
            if (firstFlatInStock == true)
            {
                areacum = qiFlatInfo.Area;
            }
            else
            {
                areacum += qiFlatInfo.Area;
            }

            // Wohnflaeche and Anzahl are written on each flat, so the group keeps the totals of
            // the last flat on that floor.
            _dmApi.SetNodeValue(String.Format("{0}.Wohnflaeche", flatGroupNode), DmDataType.convert(areacum.ToString(), DmDataType.Types.DOUBLE));


            //Anzahl Flaechelement Wohnungen:
            _dmApi.SetNodeValue(String.Format("{0}.Anzahl", flatGroupNode), new DmDataType((long)stock));
            // Rent is written only when it is nonzero, so a flat without rent leaves no rent
            // entry.
            if (qiFlatInfo.RentCost != 0)
            {
                _dmApi.SetNodeValue(String.Format("{0}.EinzelBetrag", flatContentNode), DmDataType.convert(qiFlatInfo.RentCost.ToString(), DmDataType.Types.CURRENCY));
                _dmApi.SetNodeValue(String.Format("{0}.Bezeich", flatContentNode), DmDataType.convert("Zahlung Miete", DmDataType.Types.STRING));
            }
            if (qiFlatInfo.ParkingCost != 0)
            {
                // Parking cost is stored once per building, as the sum over its flats.
                parkingrent += qiFlatInfo.ParkingCost;
                _dmApi.SetNodeValue(String.Format("{0}.Miet.WMiet.Garage", buildingNode), DmDataType.convert(parkingrent.ToString(), DmDataType.Types.CURRENCY));
            }
            // Total area of all of the building's flats so far, written as FA.VollVerm. Flats of
            // 60, 45 and 80 end at 185.
            arearent += qiFlatInfo.Area;
            _dmApi.SetNodeValue(String.Format("{0}.FA.VollVerm", buildingNode), DmDataType.convert(arearent.ToString(), DmDataType.Types.DOUBLE));

            // ImportFlats does not use the returned string.
            return "";
        }


        /// <summary>
        /// Scans children 1 up to the root's child count for the source id that ImportBuilding
        /// stores as STRING metadata. Nodes without the tag, or with a value of another type, never
        /// match.
        /// </summary>
        private bool IsBuildingAlreadyImported(string buildingID)
        {
            Int32 childrenCount = _dmApi.GetNodeChildrenCount(_rootNode);
            for (Int32 lfdNr = 1; lfdNr <= childrenCount; lfdNr++)
            {
                String dmNodePath = String.Format("{0}.{1}", _rootNode, lfdNr);
                DmDataType metaData = _dmApi.GetMetaData(dmNodePath, Resources.MetaDataQuickImmoId);
                if (metaData != null && metaData.getType() == DmDataType.Types.STRING && metaData.getString() == buildingID)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Runs the same scan as IsBuildingAlreadyImported. It returns the first matching child
        /// index, or 0 when none matches, which ImportBuilding takes as a request to append a new
        /// node.
        /// </summary>
        private Int32 GetBuildingIndex(string buildingID)
        {
            Int32 childrenCount = _dmApi.GetNodeChildrenCount(_rootNode);
            for (Int32 lfdNr = 1; lfdNr <= childrenCount; lfdNr++)
            {
                String dmNodePath = String.Format("{0}.{1}", _rootNode, lfdNr);
                DmDataType metaData = _dmApi.GetMetaData(dmNodePath, Resources.MetaDataQuickImmoId);
                if (metaData != null && metaData.getType() == DmDataType.Types.STRING && metaData.getString() == buildingID)
                {
                    return lfdNr;
                }
            }
            return 0;
        }

        /// <summary>
        /// Starts the flat Import
        /// </summary>
        /// <param name="flatsToImport"></param>
        /// <returns>Numbers of buildings imported</returns>
        internal int ImportFlats(List<ListEntry> flatsToImport)
        {
            // Every building is written before any flat, so each flat can find its building's
            // path.
            var buildingsToImport = flatsToImport.Select(flat => flat.Parent)
                .Distinct()
                .ToList();

            // Maps each source building id to its node path for the flat loop.
            Dictionary<string, string> buildingDMPath = new Dictionary<string, string>();
            // Ids of buildings the user agreed to write over, read per flat to set _overwrite.
            List<string> overwrittenBuildings = new List<string>();

            Int32 importCount = 0;
            foreach (ListEntry building in buildingsToImport)
            {
                BuildingInfo buildingInfo = _immoDAL.GetBuildingInformation(building.Id);

                Int32 buildingIndex = 0;
                // For a building already tagged with the same id, Cancel removes all of its flats
                // from the caller's list. The second loop therefore skips them, and the building
                // is neither written nor counted.
                if (IsBuildingAlreadyImported(building.Id) == true)
                {
                    DialogResult result = MessageBox.Show(string.Format(Resources.AskOverride, building.Name), 
                        Resources.TitleBarText, 
                        MessageBoxButtons.OKCancel,
                        MessageBoxIcon.Question);
                    // The existing index is looked up before the answer is checked. On OK it makes
                    // ImportBuilding write into that node instead of appending.
                    buildingIndex = GetBuildingIndex(building.Id);
                    if (result == DialogResult.Cancel)
                    {
                        flatsToImport
                            .RemoveAll(f => f.Parent.Id == building.Id);
                        continue;
                    }
                    if (result == DialogResult.OK)
                    {
                        overwrittenBuildings.Add(building.Id);
                    }
                }

                String buildingNodePath = ImportBuilding(buildingInfo, buildingIndex);
                buildingDMPath.Add(building.Id, buildingNodePath);

                // Import additional facility cost, only for a new building: the case holds those of
                // a building written over already.
                if (buildingIndex == 0)
                {
                    ImportBuildingServices(building.Id);
                }

                // Counts buildings written, new or written over, not flats.
                importCount++;
            }
            // Flats are written in list order, which drives the per-floor and per-building totals
            // in ImportFlat.
            foreach (ListEntry flat in flatsToImport)
            {                
                FlatInfo flatInfo = _immoDAL.GetFlatInformation(flat.Parent.Id, flat.Id);

                // A flat for which no data comes back is skipped and changes no running totals.
                if (flatInfo != null)
                {
                    _overwrite = overwrittenBuildings.Contains(flat.Parent.Id);
                    ImportFlat(flatInfo, buildingDMPath[flat.Parent.Id]);
                }
            }
            return importCount;
        }

        /// <summary>
        /// Import Building requated Services
        /// </summary>
        /// <param name="buildingId"></param>
        private void ImportBuildingServices(string buildingId)
        {
            // Service entries are always appended under fixed household-cost tables, so ImportFlats
            // calls this once per building. Types other than 1, 2, 3 and 5 are ignored.
            ReadOnlyCollection<BuildingServiceInfo> buildingServices = _immoDAL.GetBuildingServices(buildingId);

            // A null or empty service list writes nothing.
            if (buildingServices != null && buildingServices.Count > 0)
            {
                foreach (BuildingServiceInfo buildingService in buildingServices)
                {
                    DmDataType serviceText = DmDataType.convert(buildingService.Name, DmDataType.Types.STRING);
                    DmDataType serviceValue = DmDataType.convert(buildingService.Price.ToString(), DmDataType.Types.CURRENCY);

                    // Each service of these types appends its own row with name and price, so two
                    // type-1 services give two rows in the same table.
                    if (buildingService.Type == 1 || buildingService.Type == 2) //--> Gas, Elektro, Heizöl
                    {
                        string servicePath = "/.WeitereAng.HaHiNebenkosten.TABsozialversBeschaeft";
                        Int32 lfdNr = _dmApi.AppendSubNode(servicePath);
                        string serviceKostenPath = String.Format("{0}.{1}", servicePath, lfdNr);

                        _dmApi.SetNodeValue(String.Format("{0}.Text", serviceKostenPath), serviceText);
                        _dmApi.SetNodeValue(String.Format("{0}.Betrag", serviceKostenPath), serviceValue);
                    }

                    // Same row layout as above, in another fixed table.
                    if (buildingService.Type == 3) //--> Schornsteinfeger
                    {
                        string servicePath = "/.WeitereAng.HaHiNebenkosten.TABDienstleistung";
                        Int32 lfdNr = _dmApi.AppendSubNode(servicePath);
                        string serviceKostenPath = String.Format("{0}.{1}", servicePath, lfdNr);

                        _dmApi.SetNodeValue(String.Format("{0}.Text", serviceKostenPath), serviceText);
                        _dmApi.SetNodeValue(String.Format("{0}.Betrag", serviceKostenPath), serviceValue);
                    }

                    if (buildingService.Type == 5) //--> Wartung
                    {
                        string servicePath = "/.WeitereAng.HaHiNebenkosten.TABHandwerker";
                        Int32 lfdNr = _dmApi.AppendSubNode(servicePath);
                        string serviceKostenPath = String.Format("{0}.{1}", servicePath, lfdNr);

                        _dmApi.SetNodeValue(String.Format("{0}.Text", serviceKostenPath), serviceText);
                        _dmApi.SetNodeValue(String.Format("{0}.Betrag", serviceKostenPath), serviceValue);
                    }
                }
            }
        }

        /// <summary>
        /// Setting the running costs and the sum of nklosten.
        /// </summary>
        /// <param name="buildingNodePath">Dm Naviagation Path</param>
        /// <param name="buildingId">Haus Id.</param>
        private void SetRunningCost(string buildingNodePath, string buildingId)
        {
            // Each ZSumme slot gets the sum of GetRunningCost over a fixed group of codes. It is
            // set on every call, so an import that writes over a building sets the sums anew
            // rather than adding to them.
            Double betrag = (_immoDAL.GetRunningCost(buildingId, "4040") +
                _immoDAL.GetRunningCost(buildingId, "4041") +
                _immoDAL.GetRunningCost(buildingId, "4042"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.3.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4050") +
                _immoDAL.GetRunningCost(buildingId, "4055"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.2.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = _immoDAL.GetRunningCost(buildingId, "4060");
            this._dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.8.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4070") +
                _immoDAL.GetRunningCost(buildingId, "4100") +
                _immoDAL.GetRunningCost(buildingId, "4190") +
                _immoDAL.GetRunningCost(buildingId, "4300") +
                _immoDAL.GetRunningCost(buildingId, "4410") +
                _immoDAL.GetRunningCost(buildingId, "4521") +
                _immoDAL.GetRunningCost(buildingId, "4530") +
                _immoDAL.GetRunningCost(buildingId, "4531") +
                _immoDAL.GetRunningCost(buildingId, "4540") +
                _immoDAL.GetRunningCost(buildingId, "4597"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.10.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4080"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.1.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4200") +
                   _immoDAL.GetRunningCost(buildingId, "4210") +
                   _immoDAL.GetRunningCost(buildingId, "4220") +
                   _immoDAL.GetRunningCost(buildingId, "4230") +
                   _immoDAL.GetRunningCost(buildingId, "4240"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.7.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4400"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.9.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4490"));
            // EA.Wegfall is set to true whatever the amount, and the amount for this single code
            // goes to EA.Vollabzug.
            _dmApi.SetNodeValue(String.Format("{0}.EA.Wegfall", buildingNodePath), new DmDataType(true));
            _dmApi.SetNodeValue(String.Format("{0}.EA.Vollabzug", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4500") +
                _immoDAL.GetRunningCost(buildingId, "4510") +
                _immoDAL.GetRunningCost(buildingId, "4598") +
                _immoDAL.GetRunningCost(buildingId, "4599"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.5.Betrag", buildingNodePath), new DmDataType(betrag));

            betrag = (_immoDAL.GetRunningCost(buildingId, "4520"));
            _dmApi.SetNodeValue(String.Format("{0}.NK.ZSumme.6.Betrag", buildingNodePath), new DmDataType(betrag));
        }
    }
}
