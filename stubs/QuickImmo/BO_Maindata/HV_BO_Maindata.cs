// Stand-in for BO_Maindata.dll of the property-management program before 2017: the names that
// DalraTo's QuickImmoDataAccess uses, over the shared records of Maindata.cs.
using System;
using QuickImmoStandIn;

namespace HV_BO_Maindata
{
    public enum Buchungstyp { Einnahmen, Ausgaben }

    public enum Buchungsart { Zahlung, Sollstellung }

    public enum FlatCostsType { Miete, NK, Garage, HK }

    public class Building : BuildingRecord
    {
        public string PLZ { get { return PostCode; } }
        public Field<DateTime> NK_AZvon { get { return AZvon; } }
        public Field<DateTime> NK_AZbis { get { return AZbis; } }
        public Field<DateTime> HK_AZbis { get { return HeatingAZbis; } }
    }

    public class BuildingList : RecordList<Building> { }

    public class Flat : FlatRecord { }

    public class FlatList : FlatRecordList<Flat>
    {
        public Field<string> GebID { get { return Building; } }
        public Field<string> WngID { get { return Flat; } }
    }

    public class FlatRenterList : TenancyList
    {
        public Field<string> WngID { get { return Flat; } }
    }

    public class EtageList : FloorList { }

    public class UmlagekontoList : AllocationAccountList
    {
        public Field<string> GebID { get { return Building; } }
    }

    public class Booking : BookingRecord
    {
        public Field<int> HNDtyp { get { return ServiceType; } }
        public Number HNDvalue { get { return ServiceValue; } }
    }

    public class BookingList : BookingRecordList<Booking, Buchungstyp, Buchungsart, FlatCostsType>
    {
        public Field<string> GebID { get { return Building; } }
    }
}
