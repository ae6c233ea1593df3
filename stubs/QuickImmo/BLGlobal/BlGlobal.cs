// Stand-in for the property-management program's BLGlobal.dll: the global object of each layout
// opens and closes the data file (see BO_Maindata/Maindata.cs).
using QuickImmoStandIn;

namespace QuickImmoStandIn
{
    public class DataProviders
    {
        public void InitDataProvider(string fileName, object user, object password)
        {
            Database.Open(fileName);
        }

        public void CloseAllDataProviders()
        {
            Database.Close();
        }
    }
}

namespace HV_BL
{
    /// <summary>
    /// Before 2017.
    /// </summary>
    public class blGlobal : DataProviders
    {
        static readonly blGlobal s_object = new blGlobal();

        public static blGlobal GetObject()
        {
            return s_object;
        }
    }
}

namespace BLGlobal
{
    /// <summary>
    /// From 2017 on.
    /// </summary>
    public class BlGlobal : DataProviders
    {
        static readonly BlGlobal s_object = new BlGlobal();

        public static BlGlobal GetObject()
        {
            return s_object;
        }
    }
}
