/*
 * Describes one building service booking by its ID, numeric type and price, with a display name
 * derived from the type.
 */
using DalraTo.Properties;
using System;

namespace DalraTo.DataObjects
{
    public class BuildingServiceInfo
    {
        public string Id { get; set; }

        public int Type { get; set; }

        public double Price { get; set; }

        /// <summary>
        /// Types 1, 2, 3 and 5 map to resource strings; any other type, such as 0 or 4, gives an
        /// empty string.
        /// </summary>
        public string Name
        {
            get {
                string retVal = "";

                switch (Type)
                {
                    case 1: retVal = Resources.BuildingServiceName1; break;
                    case 2: retVal = Resources.BuildingServiceName2; break;
                    case 3: retVal = Resources.BuildingServiceName3; break;
                    case 5: retVal = Resources.BuildingServiceName5; break;
                }

                return retVal;
            }
        }

        public BuildingServiceInfo(string id, int type, double price)
        {
            Id = id;
            Type = type;
            Price = price;
        }
    }
}
