/*
 * Pairs an ID with a display text for list entries, through IListItemEntryBase. Equality uses the
 * ID alone, so two items with the same ID but different texts count as equal.
 */
using System;

namespace DmDotNetCS
{
    public class DropDownListItemProperty : IListItemEntryBase
    {
        string m_ID;
        string m_DisplayValue;
        public DropDownListItemProperty(string id, string displayValue)
        {
            m_ID = id;
            m_DisplayValue = displayValue;
        }

        public string DisplayValue { get { return m_DisplayValue; } }
        public string ID { get { return m_ID; } }

        /// <summary>
        /// Hashes the ID alone, as Equals compares it, so hashed collections find equal items.
        /// </summary>
        public override int GetHashCode()
        {
            return ID.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            DropDownListItemProperty objA = obj as DropDownListItemProperty;
            if (objA == default(DropDownListItemProperty))
            {
                return false;
            }
            // objA has the static type DropDownListItemProperty here, so this calls the typed
            // overload rather than this method again.
            return this.Equals(objA);
        }

        public bool Equals(DropDownListItemProperty other)
        {
            return this.m_ID.Equals(other.m_ID);
        }
    }

}
