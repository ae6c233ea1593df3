// Stand-in for BO_Maindata.dll of the property-management program from 2017 on: the names that
// DalraTo's QuickImmoDataAccessV17 uses, over the shared records of Maindata.cs.
using System;
using QuickImmoStandIn;

namespace BoMaindata
{
    public enum Buchungstyp { Einnahmen, Ausgaben }

    public enum Buchungsart { Zahlung, Sollstellung }

    public enum EinnahmeArt { Miete, Nebenkosten, Garage, Heizkosten }

    public class Building : BuildingRecord
    {
        public string Plz { get { return PostCode; } }
        public Field<DateTime> NkAZvon { get { return AZvon; } }
        public Field<DateTime> NkAZbis { get { return AZbis; } }
        public Field<DateTime> HkAZbis { get { return HeatingAZbis; } }
    }

    public class BuildingList : RecordList<Building> { }

    public class Flat : FlatRecord { }

    public class FlatList : FlatRecordList<Flat>
    {
        public Field<string> GebId { get { return Building; } }
        public Field<string> WngId { get { return Flat; } }
    }

    public class FlatRenterList : TenancyList
    {
        public Field<string> WngId { get { return Flat; } }
    }

    public class EtageList : FloorList { }

    public class UmlagekontoList : AllocationAccountList
    {
        public Field<string> GebId { get { return Building; } }
    }

    public class Booking : BookingRecord
    {
        public Field<int> HndTyp { get { return ServiceType; } }
        public Number HndValue { get { return ServiceValue; } }
    }

    public class BookingList : BookingRecordList<Booking, Buchungstyp, Buchungsart, EinnahmeArt>
    {
        public Field<string> GebId { get { return Building; } }
    }
}
