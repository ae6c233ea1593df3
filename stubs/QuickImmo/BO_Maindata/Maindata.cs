// Stand-in for the property-management program's BO_Maindata.dll, which cannot be had here: the
// records and lists that DalraTo reaches by reflection, read from the stand-in's own data file
// QIHausverwaltung.hvd. This file holds what both layouts share; HV_BO_Maindata.cs (before 2017)
// and BoMaindata.cs (2017 on) give them their names.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace QuickImmoStandIn
{
    /// <summary>
    /// The open data file: lines "Table;Id;field;...", lines starting with # are comments.
    /// </summary>
    public static class Database
    {
        static ILookup<string, string[]> s_tables;

        public static void Open(string fileName)
        {
            s_tables = File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
                .Select(l => l.Split(';')).ToLookup(f => f[0], f => f.Skip(1).ToArray());
        }

        public static void Close()
        {
            s_tables = null;
        }

        internal static IEnumerable<string[]> Rows(string table)
        {
            if (s_tables == null)
            {
                throw new InvalidOperationException("Die Datenbank ist nicht geöffnet");
            }
            return s_tables[table];
        }

        internal static DateTime Date(string text)
        {
            return text.Length == 0 ? DateTime.MaxValue : DateTime.ParseExact(text, "dd.MM.yyyy", CultureInfo.InvariantCulture);
        }

        internal static double Number(string text)
        {
            return double.Parse(text, CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// A key, filter or data field.
    /// </summary>
    public class Field<T>
    {
        public T Value { get; set; }

        internal bool IsSet { get { return !EqualityComparer<T>.Default.Equals(Value, default(T)); } }

        public override string ToString()
        {
            return Value == null ? "" : Value.ToString();
        }
    }

    public class Number : Field<double>
    {
        public int ToInt()
        {
            return (int)Value;
        }

        public double ToDouble()
        {
            return Value;
        }
    }

    /// <summary>
    /// A record of one table; Load reads the row whose Id was set.
    /// </summary>
    public abstract class Record
    {
        public Field<string> Id { get; } = new Field<string>();

        internal abstract string Table { get; }

        internal virtual void Fill(string[] row)
        {
            Id.Value = row[0];
        }

        public void Load()
        {
            Fill(Database.Rows(Table).Single(r => r[0] == Id.Value));
        }
    }

    /// <summary>
    /// A list of records; LoadList reads the rows that pass the filters that were set.
    /// </summary>
    public abstract class RecordList<T> : IEnumerable where T : Record, new()
    {
        readonly List<T> m_items = new List<T>();

        public T this[int index] { get { return m_items[index]; } }

        internal virtual bool Matches(string[] row)
        {
            return true;
        }

        internal static bool Matches(Field<string> filter, string value)
        {
            return !filter.IsSet || filter.Value == value;
        }

        public void LoadList()
        {
            m_items.Clear();
            foreach (string[] row in Database.Rows(new T().Table).Where(Matches))
            {
                T item = new T();
                item.Fill(row);
                m_items.Add(item);
            }
        }

        public int IndexOf(string id)
        {
            return m_items.FindIndex(i => i.Id.Value == id);
        }

        public IEnumerator GetEnumerator()
        {
            return m_items.GetEnumerator();
        }
    }

    /// <summary>
    /// Gebaeude;Id;Bezeichnung;Strasse;PLZ;Ort;Baujahr;NK_AZvon;NK_AZbis;HK_AZbis
    /// </summary>
    public class BuildingRecord : Record
    {
        public string Bezeichnung { get; private set; }
        public string Strasse { get; private set; }
        public string Ort { get; private set; }
        public Number Baujahr { get; } = new Number();
        protected string PostCode;
        protected readonly Field<DateTime> AZvon = new Field<DateTime>(), AZbis = new Field<DateTime>(), HeatingAZbis = new Field<DateTime>();

        internal override string Table { get { return "Gebaeude"; } }

        internal override void Fill(string[] row)
        {
            base.Fill(row);
            Bezeichnung = row[1];
            Strasse = row[2];
            PostCode = row[3];
            Ort = row[4];
            Baujahr.Value = Database.Number(row[5]);
            AZvon.Value = Database.Date(row[6]);
            AZbis.Value = Database.Date(row[7]);
            HeatingAZbis.Value = Database.Date(row[8]);
        }
    }

    /// <summary>
    /// Wohnung;Id;GebId;Bezeichnung;Etage;Flaeche;MieterMitDatum
    /// </summary>
    public class FlatRecord : Record
    {
        public string Bezeichnung { get; private set; }
        public string Etage { get; private set; }
        public Number Flaeche { get; } = new Number();
        public string MieterMitDatum { get; private set; }

        internal override string Table { get { return "Wohnung"; } }

        internal override void Fill(string[] row)
        {
            base.Fill(row);
            Bezeichnung = row[2];
            Etage = row[3];
            Flaeche.Value = Database.Number(row[4]);
            MieterMitDatum = row[5];
        }
    }

    public class FlatRecordList<T> : RecordList<T> where T : FlatRecord, new()
    {
        protected readonly Field<string> Building = new Field<string>(), Flat = new Field<string>();

        internal override bool Matches(string[] row)
        {
            return Matches(Building, row[1]) && Matches(Flat, row[0]);
        }
    }

    /// <summary>
    /// Mietzeit;Id;WngId;von;bis (empty: open). Its Id is the tenant's account for bookings.
    /// </summary>
    public class Tenancy : Record
    {
        internal override string Table { get { return "Mietzeit"; } }
    }

    /// <summary>
    /// The tenancies of a flat that overlap MZvon to MZbis.
    /// </summary>
    public class TenancyList : RecordList<Tenancy>
    {
        protected readonly Field<string> Flat = new Field<string>();
        public Field<DateTime> MZvon { get; } = new Field<DateTime>();
        public Field<DateTime> MZbis { get; } = new Field<DateTime>();

        internal override bool Matches(string[] row)
        {
            return Matches(Flat, row[1]) && (!MZbis.IsSet || Database.Date(row[2]) <= MZbis.Value)
                && (!MZvon.IsSet || Database.Date(row[3]) >= MZvon.Value);
        }
    }

    /// <summary>
    /// Etage;Id;Bezeichnung
    /// </summary>
    public class Floor : Record
    {
        public string Bezeichnung { get; private set; }

        internal override string Table { get { return "Etage"; } }

        internal override void Fill(string[] row)
        {
            base.Fill(row);
            Bezeichnung = row[1];
        }
    }

    public class FloorList : RecordList<Floor>
    {
    }

    /// <summary>
    /// Umlagekonto;Id;GebId;UnrExtern
    /// </summary>
    public class AllocationAccount : Record
    {
        public string UnrExtern { get; private set; }

        internal override string Table { get { return "Umlagekonto"; } }

        internal override void Fill(string[] row)
        {
            base.Fill(row);
            UnrExtern = row[2];
        }
    }

    public class AllocationAccountList : RecordList<AllocationAccount>
    {
        protected readonly Field<string> Building = new Field<string>();

        internal override bool Matches(string[] row)
        {
            return Matches(Building, row[1]);
        }
    }

    /// <summary>
    /// Buchung;Id;GebId;Konto;Typ;Art;EinnahmeArt;Datum;Betrag;HndTyp;HndValue;Storno. Konto is the
    /// tenancy for income and the allocation account (or another account) for expenses.
    /// </summary>
    public class BookingRecord : Record
    {
        public Field<string> Konto { get; } = new Field<string>();
        public Number Betrag { get; } = new Number();
        protected readonly Field<int> ServiceType = new Field<int>();
        protected readonly Number ServiceValue = new Number();

        internal override string Table { get { return "Buchung"; } }

        internal override void Fill(string[] row)
        {
            base.Fill(row);
            Konto.Value = row[2];
            Betrag.Value = Database.Number(row[7]);
            ServiceType.Value = int.Parse(row[8]);
            ServiceValue.Value = Database.Number(row[9]);
        }
    }

    /// <summary>
    /// The bookings that pass every filter that was set. The enums of both layouts list their names
    /// in the order of the arrays below.
    /// </summary>
    public class BookingRecordList<T, TTyp, TArt, TEinnahme> : RecordList<T>
        where T : BookingRecord, new() where TTyp : struct where TArt : struct where TEinnahme : struct
    {
        static readonly string[] Types = { "Einnahmen", "Ausgaben" };
        static readonly string[] Kinds = { "Zahlung", "Sollstellung" };
        static readonly string[] IncomeKinds = { "Miete", "Nebenkosten", "Garage", "Heizkosten" };

        protected readonly Field<string> Building = new Field<string>();
        public TTyp? BuchungsTyp { get; set; }
        public TArt? BuchungsArt { get; set; }
        public TEinnahme? EinnahmeArt { get; set; }
        public bool IgnoreStornos { get; set; }
        public Field<string> Konto { get; } = new Field<string>();
        public Field<DateTime> BuchungsDatumVon { get; } = new Field<DateTime>();
        public Field<DateTime> BuchungsDatumBis { get; } = new Field<DateTime>();

        static bool Matches(object filter, string[] names, string value)
        {
            return filter == null || Convert.ToInt32(filter) == Array.IndexOf(names, value);
        }

        internal override bool Matches(string[] row)
        {
            DateTime date = Database.Date(row[6]);
            return Matches(Building, row[1]) && Matches(Konto, row[2]) && Matches(BuchungsTyp, Types, row[3])
                && Matches(BuchungsArt, Kinds, row[4]) && Matches(EinnahmeArt, IncomeKinds, row[5])
                && (!BuchungsDatumVon.IsSet || date >= BuchungsDatumVon.Value)
                && (!BuchungsDatumBis.IsSet || date <= BuchungsDatumBis.Value)
                && !(IgnoreStornos && row[10] == "ja");
        }
    }
}
