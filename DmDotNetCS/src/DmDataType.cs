/*
 * Holds one typed value as a tagged union: the Types tag picks which field is live, and the
 * accessors, copying, serialization, formatting and equality all switch on it. Values come from
 * the overloaded constructors, from the string-parsing convert, or as containers of further
 * DmDataType items. The typed getters throw when the tag does not match. TypesFromParamList and
 * GetValue read text of the form "TYPE name" and return either the list of tags or the part after
 * the type word. Binary serialization writes the tag and only the live field, and the protected
 * constructor reads them back under the same keys.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace DmDotNetCS
{
    /// <summary>
    /// Uses custom ISerializable logic; KnownType declares the container's List type for
    /// serializers that need it named.
    /// </summary>
    [Serializable]
    [KnownType(typeof(List<DmDataType>))]
    public class DmDataType : ISerializable, IDisposable
    {
        /// <summary>
        /// Only the field that matches m_type holds a meaningful value. CHAR and STRING share
        /// m_stringVal, and DOUBLE and CURRENCY share m_dblVal.
        /// </summary>
        protected string m_stringVal;
        protected long m_intVal;
        protected double m_dblVal;
        protected bool m_boolVal;
        protected DateTime m_dateTime;
        protected List<DmDataType> m_container;
        protected Types m_type;
        /// <summary>
        /// new DateTime(1, 1, 1) equals DateTime.MinValue, so a DATE holding this value prints as
        /// empty text in ToString.
        /// </summary>
        public static DateTime InvalidDate { get { return new DateTime(1, 1, 1); } }
        /// <summary>
        /// The tag is serialized as its int value, so the order of these members decides what a
        /// stored number reads back as. NODE is rejected by TypesFromParamList and throws in
        /// serialization and in assign.
        /// </summary>
        public enum Types
        {
            INVALID,
            CHAR,
            INT,
            DOUBLE,
            STRING,
            DATE,
            BOOL,
            CURRENCY,
            CONTAINER,
            NODE
        };

        /// <summary>
        /// Turns a comma-separated list such as "STRING name, INT count" into the tag of each
        /// entry, here STRING and INT. Each entry needs a type word followed by at least one more
        /// word after a space.
        /// </summary>
        public static Types[] TypesFromParamList(string paramList)
        {
            string[] paramSplit = paramList.Split(',');

            Types[] retVal = new Types[paramSplit.Length];
            for (int i = 0; i < paramSplit.Length; i++)
            {
                string[] parts = paramSplit[i].Trim().Split(' ');
                // An entry with no word after the type, such as "INT", writes a trace message and
                // makes the whole result null.
                if (parts.Length < 2)
                {
                    System.Diagnostics.Trace.WriteLine("Üngültige Parameterliste. Beispiel für gültige Parameterliste: 'STRING Vorlage, STRING DocumentName, STRING Karl Mustermann'");
                    return null;
                }
                string typeStr = parts[0];
                // Enum.Parse is case-sensitive here and throws ArgumentException for an unknown
                // word, so "int" fails.
                DmDataType.Types currType = (DmDataType.Types)Enum.Parse(typeof(DmDataType.Types), typeStr);
                // Each parsed tag is passed through unchanged; only NODE reaches the default and
                // throws.
                switch (currType)
                {
                    case Types.INVALID:
                        retVal[i] = Types.INVALID;
                        break;
                    case Types.CHAR:
                        retVal[i] = Types.CHAR;
                        break;
                    case Types.STRING:
                        retVal[i] = Types.STRING;
                        break;
                    case Types.INT:
                        retVal[i] = Types.INT;
                        break;
                    case Types.CURRENCY:
                        retVal[i] = Types.CURRENCY;
                        break;
                    case Types.DOUBLE:
                        retVal[i] = Types.DOUBLE;
                        break;
                    case Types.DATE:
                        retVal[i] = Types.DATE;
                        break;
                    case Types.BOOL:
                        retVal[i] = Types.BOOL;
                        break;
                    case Types.CONTAINER:
                        retVal[i] = Types.CONTAINER;
                        break;
                    default:
                        throw new Exception(string.Format("Types {0} ist unbekannt", currType.ToString()));
                }
            }
            return retVal;

        }


        /// <summary>
        /// No resources are held here; the method only tells the GC to skip finalization, and
        /// subclasses may override it.
        /// </summary>
        public virtual void Dispose()
        {
            System.GC.SuppressFinalize(this);
        }

        public Types getType()
        {
            return m_type;
        }

        #region Serialisierung
		
        /// <summary>
        /// Writes the tag under "Type" and then only the live field under a short key. These keys
        /// must match the ones the deserializing constructor reads.
        /// </summary>
        [System.Security.Permissions.SecurityPermissionAttribute(
            System.Security.Permissions.SecurityAction.Demand, SerializationFormatter = true)]		
        public virtual void GetObjectData(SerializationInfo info,
            StreamingContext context)
        {
            // SetType makes a subclass instance deserialize as a plain DmDataType.
            info.SetType(typeof(DmDataType));
            info.AddValue("Type", (int)m_type);
            switch (m_type)
            {
                case Types.CHAR:
                case Types.STRING:
                    info.AddValue("s", m_stringVal);
                    break;
                case Types.INT:
                    info.AddValue("i", m_intVal);
                    break;
                case Types.CURRENCY:
                case Types.DOUBLE:
                    info.AddValue("d", m_dblVal);
                    break;
                case Types.DATE:
                    info.AddValue("date", m_dateTime);
                    break;
                case Types.BOOL:
                    info.AddValue("b", m_boolVal);
                    break;
                case Types.CONTAINER:
                    // The list is written as one object, so each of its items is serialized
                    // through this same method.
                    info.AddValue("cnt", m_container);
                    break;
                case Types.INVALID:
                    break;
                default:
                    throw new Exception("GetObjectData");
            }
        }
		
        /// <summary>
        /// The formatter calls this constructor. "Type" is read first because it decides which
        /// single key follows, and a tag outside the enum reaches the default and throws.
        /// </summary>
        protected DmDataType(SerializationInfo info, StreamingContext context)
        {
            m_type = ((DmDataType.Types)info.GetInt32("Type"));
            switch (m_type)
            {
                case Types.CHAR:
                case Types.STRING:
                    m_stringVal = info.GetString("s");
                    break;
                case Types.INT:
                    m_intVal = info.GetInt64("i");
                    break;
                case Types.CURRENCY:
                case Types.DOUBLE:
                    m_dblVal = info.GetDouble("d");
                    break;
                case Types.DATE:
                    m_dateTime = (DateTime)info.GetValue("date", typeof(DateTime));
                    break;
                case Types.BOOL:
                    m_boolVal = info.GetBoolean("b");
                    break;
                case Types.CONTAINER:
                    m_container = (List<DmDataType>)info.GetValue("cnt", typeof(List<DmDataType>));
                    break;
                case Types.INVALID:
                    break;
                default:
                    throw new Exception("DmDataType(SerializationInfo info, StreamingContext context)");
            }
        }
		
        #endregion Serialisierung
		
        #region Konstruktoren
        /// <summary>
        /// A default instance is INVALID, which is also what convert returns on failure.
        /// </summary>
        public DmDataType()
        {
            m_type = Types.INVALID;
        }

        public DmDataType(string val)
        {
            m_type = Types.STRING;
            m_stringVal = val;
        }

        public DmDataType(char val)
        {
            m_type = Types.CHAR;
            m_stringVal = new string(val, 1);
        }

        /// <summary>
        /// An int argument binds here rather than to the double overload, because int to long is
        /// the better conversion.
        /// </summary>
        public DmDataType(Int64 val)
        {
            m_type = Types.INT;
            m_intVal = val;
        }

        /// <summary>
        /// A lone double argument makes a CURRENCY value, not a DOUBLE; use the two-argument
        /// constructor with false to get DOUBLE.
        /// </summary>
        public DmDataType(double currency)
        {
            m_type = Types.CURRENCY;
            m_dblVal = currency;
        }

        public DmDataType(bool val)
        {
            m_type = Types.BOOL;
            m_boolVal = val;
        }

        public DmDataType(DateTime val)
        {
            m_type = Types.DATE;
            m_dateTime = val;
        }

        public DmDataType(double val, bool isCurrency)
        {
            m_type = isCurrency ? Types.CURRENCY : Types.DOUBLE;
            m_dblVal = val;
        }

        /// <summary>
        /// With a single DmDataType argument, C# picks this copy constructor over the params one,
        /// so new DmDataType(x) copies x instead of wrapping it in a container.
        /// </summary>
        public DmDataType(DmDataType other)
        {
            assign(other);
        }

        /// <summary>
        /// Building a container this way needs two or more arguments or an explicit array. Items
        /// are stored by reference, in argument order.
        /// </summary>
        public DmDataType(params DmDataType[] values)
        {
            m_type = Types.CONTAINER;
            m_container = new List<DmDataType>();

            for (int i = 0; i < values.Length; i++)
            {
                m_container.Add(values[i]);
            }
        }
        #endregion Konstruktoren

        /// <summary>
        /// Turns any value into an empty container; the old field values stay in place but are no
        /// longer read.
        /// </summary>
        public void initContainer()
        {
            m_type = Types.CONTAINER;
            m_container = new List<DmDataType>();
        }

        /// <summary>
        /// Works only once the tag is CONTAINER, set by the params constructor or by initContainer;
        /// otherwise it throws before adding anything.
        /// </summary>
        public void addToContainer(params DmDataType[] values)
        {
            if (m_type != Types.CONTAINER)
            {
                throw new Exception("m_type != Types.CONTAINER");
            }

            for (int i = 0; i < values.Length; i++)
            {
                m_container.Add(values[i]);
            }
        }

        #region TypAccess

        /// <summary>
        /// Copies the tag and then only the field that the tag selects.
        /// </summary>
        private void assign(DmDataType other)
        {
            m_type = other.m_type;

            switch (m_type)
            {
                case Types.BOOL:
                    m_boolVal = other.m_boolVal;
                    break;
                case Types.DOUBLE:
                case Types.CURRENCY:
                    m_dblVal = other.m_dblVal;
                    break;
                case Types.INT:
                    m_intVal = other.m_intVal;
                    break;
                case Types.CHAR:
                case Types.STRING:
                    m_stringVal = other.m_stringVal;
                    break;
                case Types.DATE:
                    m_dateTime = other.m_dateTime;
                    break;
                case Types.CONTAINER:
                    // The list reference is shared, so adding items through either instance
                    // changes both.
                    m_container = other.m_container;
                    break;
                case Types.INVALID:
                    break;
                default:
                    throw new Exception("DmDataType::assign " + m_type.ToString() + " Not implemented");
            }

        }

        /// <summary>
        /// Parses text into the requested tag using the current culture. A failed parse, an empty
        /// string for CHAR, or a tag with no case here (BOOL, CONTAINER, NODE, INVALID) returns an
        /// INVALID value instead of throwing.
        /// </summary>
        static public DmDataType convert(string val, Types destType)
        {
            switch (destType)
            {
                case Types.CHAR:
                    // CHAR keeps only the first character, so "abc" becomes 'a'.
                    if (val.Length > 0)
                        return new DmDataType(val[0]);
                    break;
                case Types.STRING:
                    return new DmDataType(val);
                case Types.INT:
                    // Parsed as 64-bit, as INT stores an Int64, so "3000000000" converts too.
                    Int64 intVal;
                    bool res = Int64.TryParse(val, out intVal);
                    if (res)
                        return new DmDataType(intVal);
                    break;
                case Types.DATE:
                    DateTime tmpDate = new DateTime();
                    res = DateTime.TryParse(val, out tmpDate);
                    if (res)
                        return new DmDataType(tmpDate);
                    break;
                case Types.CURRENCY:
                case Types.DOUBLE:
                    double doubleVal;
                    res = double.TryParse(val, out doubleVal);
                    if (res)
                        return new DmDataType(doubleVal, destType == Types.CURRENCY);
                    break;
            }
            return new DmDataType();
        }

        /// <summary>
        /// CHAR values are refused here even though they are stored as strings; ToString returns
        /// their text.
        /// </summary>
        public string getString()
        {
            if (m_type != Types.STRING)
            {
                throw new Exception("getString failed. Wrong type. Object is " + m_type.ToString());
            }

            return m_stringVal;
        }

        public Int64 getInt()
        {
            if (m_type != Types.INT)
            {
                throw new Exception("getInt failed. Wrong type. Object is " + m_type.ToString());
            }
            return m_intVal;
        }

        /// <summary>
        /// Serves both DOUBLE and CURRENCY, since the two share m_dblVal.
        /// </summary>
        public double getDouble()
        {
            if (m_type != Types.CURRENCY && m_type != Types.DOUBLE)
            {
                throw new Exception("getDouble failed. Wrong type. Object is " + m_type.ToString());
            }

            return m_dblVal;
        }

        public DateTime getDate()
        {
            if (m_type != Types.DATE)
            {
                throw new Exception("getDate failed. Wrong type. Object is " + m_type.ToString());
            }

            return m_dateTime;
        }

        public bool getBool()
        {
            if (m_type != Types.BOOL)
            {
                throw new Exception("getBool failed. Wrong type. Object is " + m_type.ToString());
            }
            return m_boolVal;
        }

        /// <summary>
        /// Returns the live list, so changes made through it affect this value and any copies that
        /// share the list.
        /// </summary>
        public List<DmDataType> getContainer()
        {
            if (m_type != Types.CONTAINER)
            {
                throw new Exception("getContainer failed. Wrong type. Object is " + m_type.ToString());
            }

            return m_container;
        }
        #endregion TypAccess

        #region ToString

        /// <summary>
        /// Sets the number of decimal digits ToString uses for DOUBLE; getDoublePrecision gives the
        /// same counts as numbers.
        /// </summary>
        public enum FormatOption
        {
            Default,
            Double_0,
            Double_2,
            Double_4,
        }
        public override string ToString()
        {
            return ToString(FormatOption.Default);
        }

        /// <summary>
        /// Formats with the current culture. opt affects only DOUBLE; CURRENCY always gets two
        /// decimals.
        /// </summary>
        public string ToString(FormatOption opt)
        {
            switch (m_type)
            {
                case Types.BOOL:
                    return Convert.ToString(m_boolVal);
                case Types.CURRENCY:
                    return string.Format("{0:F2}", m_dblVal); // special case
                case Types.DOUBLE:
                // For 3.14159, Default gives 3.1, Double_0 gives 3, Double_2 gives 3.14 and
                // Double_4 gives 3.1416. The inner default covers only values outside the enum.
                switch(opt)
                {
                   case FormatOption.Default:
                       return string.Format("{0:F1}", m_dblVal);
                   case FormatOption.Double_0:
                       return string.Format("{0:F0}", m_dblVal);
                   case FormatOption.Double_2:
                       return string.Format("{0:F2}", m_dblVal);
                   case FormatOption.Double_4:
                       return string.Format("{0:F4}", m_dblVal);
                   default:
                       return m_dblVal.ToString();
                }
                case Types.INT:
                    return Convert.ToString(m_intVal);
                case Types.CHAR:
                    return Convert.ToString(m_stringVal);
                case Types.STRING:
                    return m_stringVal;
                case Types.DATE:
                    // InvalidDate equals MinValue, so an unset date prints as empty text; any
                    // other date prints as day.month.year.
                    if (m_dateTime != DateTime.MinValue)
                    {
                        return m_dateTime.ToString("dd.MM.yyyy");
                    }
                    return "";
                case Types.CONTAINER:
                    {
                        bool first = true;
                        // A container holding STRING "a" and INT 5 prints as "[2]:{a,5}". Items
                        // use their default ToString, so opt is not passed down to them.
                        string retVal = "[" + Convert.ToString(m_container.Count) + "]:{";
                        foreach (DmDataType obj in m_container)
                        {
                            if (!first)
                            {
                                retVal += ",";
                            }
                            first = false;
                            retVal += obj.ToString();
                        }
                        retVal += "}";
                        return retVal;
                    }
                case Types.INVALID:
                    return "INVALID";
                default:
                    return "UNKNOWN TYPE";
            }
        }


        /// <summary>
        /// Default maps to 1 and values outside the enum map to 8. These match the F formats
        /// ToString uses for DOUBLE, except that ToString's own fallback uses the plain ToString.
        /// </summary>
        public static Int32 getDoublePrecision(FormatOption options)
        {
            switch(options)
            {
                   case FormatOption.Default:
                       return 1;
                   case FormatOption.Double_0:
                       return 0;
                   case FormatOption.Double_2:
                       return 2;
                   case FormatOption.Double_4:
                       return 4;
                   default:
                       return 8;
                }
        }
        #endregion ToString

        #region Equals und Getters
        /// <summary>
        /// Null, or any object that is not a DmDataType, gives false; otherwise equals decides.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }

            DmDataType other = obj as DmDataType;

            if (other == null)
            {
                return false;
            }

            return this.equals(other);
        }

        /// <summary>
        /// Values that equals finds equal hash alike: STRING as the current culture compares it,
        /// the other types by their text.
        /// </summary>
        public override int GetHashCode()
        {
            if (m_type == Types.STRING)
            {
                return m_stringVal == null ? 0 : System.Globalization.CultureInfo.CurrentCulture.CompareInfo.GetHashCode(m_stringVal, System.Globalization.CompareOptions.None);
            }
            return (ToString() ?? "").GetHashCode();
        }

        /// <summary>
        /// Values with different tags are never equal, so DOUBLE 2.0 and CURRENCY 2.0 differ.
        /// </summary>
        public bool equals(DmDataType other)
        {
            if (this.m_type != other.m_type)
            {
                return false;
            }

            switch (m_type)
            {
                case Types.BOOL:
                    return (m_boolVal == other.m_boolVal);
                case Types.DOUBLE:
                case Types.CURRENCY:
                    return (m_dblVal == other.m_dblVal);
                case Types.INT:
                    return (m_intVal == other.m_intVal);
                case Types.CHAR:
                    return (m_stringVal == other.m_stringVal);
                case Types.STRING:
                    return (0 == string.Compare(m_stringVal, other.m_stringVal));
                case Types.DATE:
                    return (m_dateTime == other.m_dateTime);
                case Types.CONTAINER:
                    {
                        // With equal counts, otherIt.MoveNext succeeds whenever it.MoveNext does,
                        // so the items are compared pairwise in order.
                        if (m_container.Count != other.m_container.Count)
                        {
                            return false;
                        }

                        List<DmDataType>.Enumerator it = m_container.GetEnumerator();
                        List<DmDataType>.Enumerator otherIt = other.m_container.GetEnumerator();

                        while (it.MoveNext())
                        {
                            otherIt.MoveNext();
                            if (!it.Current.equals(otherIt.Current))
                            {
                                return false;
                            }
                        }

                    }				
                    return true;
                // Any two INVALID values are equal.
                case Types.INVALID:
                    return true;
                default:
                    return true;
            }
        }

        /// <summary>
        /// Returns the text after the first whitespace of the trimmed input, trimmed again, so
        /// "STRING Hello World" gives "Hello World". Input without whitespace gives an empty match.
        /// </summary>
        public static string GetValue(string valueWithType)
        {
            // Matches from the first whitespace character to the end of that line.
            string fixStr = "\\s.*";
            string val = System.Text.RegularExpressions.Regex.Match(valueWithType.Trim(), fixStr).Value;
            if (!string.IsNullOrWhiteSpace(val))
            {
                val=val.Trim();
            }
            return val;
        }
    }

    #endregion Equals und Getters

}
