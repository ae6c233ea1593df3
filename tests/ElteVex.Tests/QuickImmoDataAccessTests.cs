/*
 * Runs the same checks against both data-access layouts that the installation key selects. The
 * factory must return the class that matches the key, and each query must give the same answers
 * for the sample data. Dispose unregisters the key after each case, and the shared collection
 * stops other test classes from changing the registration at the same time. The answerer replies
 * OK to any dialog, and none may appear.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DalraTo;
using DalraTo.DalraToImpl;
using DalraTo.DataObjects;
using ElteVex.Helper;
using Xunit;

namespace ElteVex.Tests
{
    [Collection("QuickImmo")]
    public class QuickImmoDataAccessTests : IDisposable
    {
        public void Dispose()
        {
            QuickImmoInstallation.Unregister();
        }

        [Theory]
        [InlineData(QuickImmoInstallation.Key2018, typeof(QuickImmoDataAccessV17))]
        [InlineData(QuickImmoInstallation.Key2016, typeof(QuickImmoDataAccess))]
        public void EachLayoutAnswersEveryCall(string key, Type layout)
        {
            QuickImmoInstallation.Register(key);
            var answerer = new DialogAnswerer(DialogResult.OK);
            IQuickImmoDataAccess dal = QuickImmoDataAccessFactory.CreateQuickImmoDataAccess();
            // The key alone decides which layout class the factory builds.
            Assert.IsType(layout, dal);
            // Init with the year 2025 must succeed before any query is made.
            Assert.True(dal.Init(2025));

            Assert.Equal(new[] { "G1 Mehrfamilienhaus Lindenstraße", "G2 Zweifamilienhaus Am Hang" },
                dal.GetBuildingsNames().Select(b => b.Id + " " + b.Name));
            Assert.Equal(new[] { "W5 Erdgeschosswohnung: Familie Yilmaz seit 01.05.2015", "W6 Obergeschosswohnung: Peter Lang seit 01.01.2024" },
                dal.GetFlatsNames("G2").Select(f => f.Id + " " + f.Name + ": " + f.Description));
            // G1 has five flats, more than G2's two.
            Assert.Equal(5, dal.GetFlatsNames("G1").Count);

            BuildingInfo building = dal.GetBuildingInformation("G1");
            Assert.Equal(new object[] { "G1", "Lindenstraße 12", "10115", "Berlin", 1965 },
                new object[] { building.Id, building.StreetName, building.ZipCode, building.City, building.BuildYear });

            // Rent, charges, parking and heating of the year over every tenancy; a charge order, a
            // cancelled booking and the year before are left out.
            Func<string, string, string> flat = (b, w) =>
            {
                FlatInfo f = dal.GetFlatInformation(b, w);
                // Amounts are joined as plain numbers with a decimal comma, such as "72,5".
                return string.Join(" ", f.Id, f.Floor, f.Area, f.RentCost, f.AdditionalCost, f.ParkingCost, f.HeatingCost);
            };
            // Floors come back as EG, OG1, OG2 or Others.
            Assert.Equal("W1 EG 72,5 1300 120 50 80", flat("G1", "W1"));
            Assert.Equal("W2 OG1 64 1220 100 0 70", flat("G1", "W2"));
            Assert.Equal("W3 OG2 58,25 550 0 0 0", flat("G1", "W3"));
            Assert.Equal("W4 Others 45 400 0 0 0", flat("G1", "W4"));
            Assert.Equal("W5 EG 95 900 150 0 0", flat("G2", "W5"));
            Assert.Equal("W6 OG1 80 800 0 60 0", flat("G2", "W6"));

            Assert.Equal(new[] { "B22 1 250 Gas und Elektro", "B23 3 180 Schornsteinfeger", "B24 5 120 Wartung" },
                dal.GetBuildingServices("G1").Select(s => string.Join(" ", s.Id, s.Type, s.Price, s.Name)));
            Assert.Equal("Heizöl", dal.GetBuildingServices("G2").Single().Name);

            // G1's booking on an account that is none of its allocation accounts counts nowhere.
            Assert.Equal(400.5, dal.GetRunningCost("G1", "4040"));
            // The same account gives a separate total for each building.
            Assert.Equal(210, dal.GetRunningCost("G2", "4040"));
            Assert.Equal(0, dal.GetRunningCost("G1", "4060"));
            // No message may appear on either layout, and the answerer is disposed only after this
            // check.
            Assert.Empty(answerer.Seen);
            answerer.Dispose();
        }
    }
}
