/*
 * End-to-end tests of the import application: its program entry point, the selection window, and
 * the import manager writing property data into a saved ESt tax case. The constructor registers
 * the 2018 installation key and saves an empty case to a unique temp file, and Dispose unregisters
 * the key and deletes the file. The shared collection keeps these tests from running at the same
 * time as others that change the same registration. DialogAnswerer answers modal dialogs with a
 * fixed result and records what each one showed, so messages can be checked without user input.
 * Flats rebuilds the window's selection, and LoadCase reads back what the import saved.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using DalraTo.DataObjects;
using DmDotNETAccess;
using DmDotNetCS;
using ElteVex.BELRINO;
using ElteVex.Helper;
using Xunit;

namespace ElteVex.Tests
{
    [Collection("QuickImmo")]
    public class ElteVexTests : IDisposable
    {
        /// <summary>
        /// Each imported building becomes a numbered sub-node below this path.
        /// </summary>
        const string Root = "/.Mann.Eink.EinkVV.EinkVV";
        static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        readonly string _caseFile = Path.Combine(Path.GetTempPath(), "fall-" + Guid.NewGuid().ToString("N") + ".dmt");

        public ElteVexTests()
        {
            QuickImmoInstallation.Register(QuickImmoInstallation.Key2018);
            var api = new DMApi(BaseDir, SchemaType.ESt);
            api.CreateNewTaxCase();
            api.SaveTaxFile(_caseFile);
        }

        public void Dispose()
        {
            QuickImmoInstallation.Unregister();
            File.Delete(_caseFile);
        }

        static List<string> RunMain(params string[] args)
        {
            // Message boxes are answered with OK, and the callback presses btnAbbrechen so that a
            // selection window closes instead of blocking the entry point.
            using (var answerer = new DialogAnswerer(DialogResult.OK, w => ((Button)w.Controls["btnAbbrechen"]).PerformClick()))
            {
                // The entry point is invoked by reflection, with the string array wrapped as its
                // single argument.
                typeof(ImmoSelectWindow).Assembly.EntryPoint.Invoke(null, new object[] { args });
                return answerer.Seen;
            }
        }

        /// <summary>
        /// The flats of the given buildings with their building as Parent, as the window hands them on.
        /// </summary>
        static List<ListEntry> Flats(params string[] buildingIds)
        {
            var dal = QuickImmoDataAccessFactory.CreateQuickImmoDataAccess();
            dal.Init(2025);
            // Buildings come in the order GetBuildingsNames returns them, not in the order of the
            // ids passed in.
            return dal.GetBuildingsNames().Where(b => buildingIds.Contains(b.Id))
                .SelectMany(b => dal.GetFlatsNames(b.Id).Select(f => { f.Parent = b; return f; })).ToList();
        }

        DMApi LoadCase()
        {
            // A fresh DMApi loads the file, so only what the import saved is checked.
            var api = new DMApi(BaseDir, SchemaType.ESt);
            Assert.True(api.LoadTaxFile(_caseFile));
            return api;
        }

        static string Value(DMApi api, string node)
        {
            // ToString gives decimal-comma text such as "289,8", which the expected strings below
            // use.
            return api.GetNodeValue(node).ToString();
        }

        [Fact]
        public void StartShowsTheMessageOrTheWindow()
        {
            // A single argument is the wrong count, so a message is shown instead of the window.
            Assert.Equal(new[] { "Die Anwendung wurde mit den falschen Parametern aufgerufen!" }, RunMain(_caseFile));
            // For a missing case file, the message quotes the path on a second line.
            Assert.Equal(new[] { "Der übergebene Steuerfall existiert nicht!\n/gibt/es/nicht.dmt" }, RunMain("/gibt/es/nicht.dmt", "2025"));
            // With a case and a year, the selection window opens and is recorded by name.
            Assert.Equal(new[] { "ImmoSelectWindow" }, RunMain(_caseFile, "2025"));

            // Without the registration, two messages appear and both say the program is not
            // installed.
            QuickImmoInstallation.Unregister();
            List<string> seen = RunMain(_caseFile, "2025");
            Assert.Equal(2, seen.Count);
            Assert.All(seen, message => Assert.Contains("nicht installiert", message));
        }

        [Fact]
        public void WindowListsFiltersTicksAndCancels()
        {
            var window = new ImmoSelectWindow(2025);
            var combo = (ComboBox)window.Controls["cbObjects"];
            var list = (ListView)window.Controls["listFlats"];
            Func<IEnumerable<string>> rows = () => list.Items.Cast<ListViewItem>()
                .Select(i => string.Join("|", i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text)));

            Assert.True(window.IsQuickImmoInstalled);
            // The combo box lists an all-objects entry first and then the buildings, and with it
            // selected all 7 flats show as name|building|tenancy|area.
            Assert.Equal(new[] { "<alle Objekte>", "Mehrfamilienhaus Lindenstraße", "Zweifamilienhaus Am Hang" }, combo.Items.Cast<object>().Select(o => o.ToString()));
            Assert.Equal(7, rows().Count());
            Assert.Equal("Wohnung 1|Mehrfamilienhaus Lindenstraße|Anna Schmidt seit 01.03.2019|72,5", rows().First());

            // Index 2 is the second building, so only its two flats remain.
            combo.SelectedIndex = 2;
            Assert.Equal(new[] { "Erdgeschosswohnung|Zweifamilienhaus Am Hang|Familie Yilmaz seit 01.05.2015|95",
                "Obergeschosswohnung|Zweifamilienhaus Am Hang|Peter Lang seit 01.01.2024|80" }, rows());

            // Because ShowDialog blocks, the checks run inside the callback. ticked starts at -1
            // so that a callback that never ran fails the assertion.
            int ticked = -1;
            using (new DialogAnswerer(DialogResult.OK, w =>
            {
                ((Button)w.Controls["btnSelectAll"]).PerformClick();
                ticked = list.CheckedItems.Count;
                ((Button)w.Controls["btnAbbrechen"]).PerformClick();
            }))
            {
                // Select all ticks the two visible rows, and cancel makes ShowDialog return
                // Cancel.
                Assert.Equal(DialogResult.Cancel, window.ShowDialog());
            }
            Assert.Equal(2, ticked);
            window.Dispose();
        }

        [Fact]
        public void ImportWritesBuildingsFlatsAndServicesAndSaves()
        {
            // StartImport returns the number of buildings written, 2 here.
            Assert.Equal(2, new BELRINOQuickImmoManager(2025).StartImport(_caseFile, Flats("G1", "G2")));

            DMApi api = LoadCase();
            Assert.Equal(2, api.GetNodeChildrenCount(Root));
            // Buildings are numbered in import order, and each one stores its source id as
            // metadata.
            string g1 = Root + ".1", g2 = Root + ".2";
            Assert.Equal("G2", api.GetMetaData(g2, "QuickImmoId").getString());
            // Parking rent summed over the flats, 50 of W1 and 40 of W7.
            Assert.Equal(new[] { "Lindenstraße 12", "10115", "Berlin", "1", "1965", "6", "289,8", "90,00" },
                new[] { "Strasse", "PLZ", "Ort", "RegionInd", "AfA.JahrFertig", "HausTypInd", "FA.VollVerm", "Miet.WMiet.Garage" }.Select(n => Value(api, g1 + "." + n)));
            // Running costs summed by account group, e.g. 4040 into ZSumme 3, 4080 into 1, 4520 into 6.
            Assert.Equal(new[] { "400,50", "250,00", "180,00", "500,00", "0,00", "75,00", "True" },
                new[] { "NK.ZSumme.3.Betrag", "NK.ZSumme.2.Betrag", "NK.ZSumme.1.Betrag", "NK.ZSumme.6.Betrag", "NK.ZSumme.10.Betrag", "EA.Vollabzug", "EA.Wegfall" }
                .Select(n => Value(api, g1 + "." + n)));
            // Floor area sums the flat areas, 95 + 80 = 175,0 for G2; G1's 289,75 is printed with
            // one decimal as "289,8".
            Assert.Equal(new[] { "95,00", "130,25", "3", "175,0" },
                new[] { "NK.ZSumme.8.Betrag", "NK.ZSumme.10.Betrag", "HausTypInd", "FA.VollVerm" }.Select(n => Value(api, g2 + "." + n)));

            // Flat groups by floor: ground floor 1, first floor 2, second floor 3, others 5. W1 and W7
            // share the ground floor, each with its own rent.
            string eg = g1 + ".Miet.Wohnungen.1";
            // G1's ground-floor group holds W1 and W7: area 72,5 + 50 = 122,5 and count 2. Each
            // flat's rent is a separate entry, and W1's heating (80) and charges (120) are
            // separate charge entries.
            Assert.Equal(new[] { "122,5", "2", "1300,00", "Zahlung Miete", "500,00", "80,00", "Zahlung Heizkosten", "120,00", "Zahlung Nebenkosten" },
                new[] { "Wohnflaeche", "Anzahl", "MietEinWohn.MietEinWohn.1.EinzelBetrag", "MietEinWohn.MietEinWohn.1.Bezeich", "MietEinWohn.MietEinWohn.2.EinzelBetrag",
                    "MietEinWohn.Umlagen.1.EinzelBetrag", "MietEinWohn.Umlagen.1.Bezeich", "MietEinWohn.Umlagen.2.EinzelBetrag", "MietEinWohn.Umlagen.2.Bezeich" }
                .Select(n => Value(api, eg + "." + n)));
            // Rents in the other floor groups: 2 for the first floor, 3 for the second, 5 for the
            // others, plus the first-floor flat of G2.
            Assert.Equal(new[] { "1220,00", "550,00", "400,00", "800,00" },
                new[] { g1 + ".Miet.Wohnungen.2", g1 + ".Miet.Wohnungen.3", g1 + ".Miet.Wohnungen.5", g2 + ".Miet.Wohnungen.2" }
                .Select(n => Value(api, n + ".MietEinWohn.MietEinWohn.1.EinzelBetrag")));

            const string services = "/.WeitereAng.HaHiNebenkosten.";
            // Services land in central lists by service type, each entry with a text and an
            // amount.
            Assert.Equal(new[] { "Gas und Elektro 250,00", "Heizöl 95,00", "Schornsteinfeger 180,00", "Wartung 120,00" },
                new[] { "TABsozialversBeschaeft.1", "TABsozialversBeschaeft.2", "TABDienstleistung.1", "TABHandwerker.1" }
                .Select(n => Value(api, services + n + ".Text") + " " + Value(api, services + n + ".Betrag")));

            // The floor count and area start anew in the next building, even on the same floor.
            api.CreateNewTaxCase();
            // Saving the reset case clears the earlier import, so buildings are numbered from 1
            // again.
            api.SaveTaxFile(_caseFile);
            new BELRINOQuickImmoManager(2025).StartImport(_caseFile, Flats("G1", "G2").Where(f => f.Id == "W7" || f.Id == "W5").ToList());
            // G2's ground-floor group holds only W5: count 1 and area 95,0, with nothing carried
            // over from W7's 50 in G1.
            Assert.Equal(new[] { "1", "95,0" }, new[] { "Anzahl", "Wohnflaeche" }.Select(n => Value(LoadCase(), g2 + ".Miet.Wohnungen.1." + n)));
        }

        [Fact]
        public void ImportAsksBeforeWritingOverABuilding()
        {
            new BELRINOQuickImmoManager(2025).StartImport(_caseFile, Flats("G1"));
            DMApi api = LoadCase();
            // Nine empty buildings are appended after the imported G1, giving 10 in total.
            for (int i = 2; i <= 10; i++)
            {
                api.AppendSubNode(Root);
            }
            api.SaveTaxFile(_caseFile);
            // These bytes are kept so the test can prove that a cancelled import leaves the file
            // untouched.
            byte[] saved = File.ReadAllBytes(_caseFile);

            using (var answerer = new DialogAnswerer(DialogResult.Cancel))
            {
                // Cancelling the one overwrite question stops the whole import, which returns 0.
                // The question names the building.
                Assert.Equal(0, new BELRINOQuickImmoManager(2025).StartImport(_caseFile, Flats("G1")));
                Assert.Contains("Mehrfamilienhaus Lindenstraße", answerer.Seen.Single());
            }
            Assert.Equal(saved, File.ReadAllBytes(_caseFile));

            using (var answerer = new DialogAnswerer(DialogResult.OK))
            {
                // Only G1 already exists, so there is one question; G2 is new and needs none.
                Assert.Equal(2, new BELRINOQuickImmoManager(2025).StartImport(_caseFile, Flats("G1", "G2")));
                Assert.Single(answerer.Seen);
            }
            api = LoadCase();
            // G1 is written over slot 1 and G2 is appended as slot 11, so there are 11 buildings
            // in total.
            Assert.Equal(11, api.GetNodeChildrenCount(Root));
            // Writing over replaces entries rather than adding to them: the ground-floor group
            // still has 2 rent entries and 2 charge entries.
            Assert.Equal(2, api.GetNodeChildrenCount(Root + ".1.Miet.Wohnungen.1.MietEinWohn.MietEinWohn"));
            Assert.Equal(2, api.GetNodeChildrenCount(Root + ".1.Miet.Wohnungen.1.MietEinWohn.Umlagen"));
            // The unrounded value behind the "289,8" shown earlier.
            Assert.Equal(289.75, api.GetNodeValue(Root + ".1.FA.VollVerm").getDouble());
            // Building 11 counts its own flats, apart from building 1, and is not written as one
            // written over: one charge entry for W5's charges.
            Assert.Equal("G2", api.GetMetaData(Root + ".11", "QuickImmoId").getString());
            Assert.Equal(new[] { "3", "175,0" }, new[] { ".11.HausTypInd", ".11.FA.VollVerm" }.Select(n => Value(api, Root + n)));
            Assert.Equal(1, api.GetNodeChildrenCount(Root + ".11.Miet.Wohnungen.1.MietEinWohn.Umlagen"));
            // The services of building 1 are not added twice: its gas and electricity, then G2's oil.
            Assert.Equal(2, api.GetNodeChildrenCount("/.WeitereAng.HaHiNebenkosten.TABsozialversBeschaeft"));
        }
    }
}
