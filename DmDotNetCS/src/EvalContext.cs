/*
 * Holds a root path, "/" by default, and a table of named DmDataType variables for evaluation.
 * addVariable only inserts new names and modifyVariable only replaces existing ones. The
 * KnownVariables calls address entries by the enum member's name.
 */
using System;
using System.Collections.Generic;

namespace DmDotNetCS
{
    public class EvalContext
    {
        string m_RootNode = "/";

        public string RootNode
        {
            get { return m_RootNode; }
            set { m_RootNode = value; }
        }

        Dictionary<string, DmDataType> m_variables = new Dictionary<string, DmDataType>();

        /// <summary>
        /// Dictionary.Add throws on a duplicate key; that is turned into false, and the existing
        /// value stays.
        /// </summary>
        public bool addVariable(string varName, DmDataType value)
        {
            try
            {
                m_variables.Add(varName, value);
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }

        public bool modifyVariable(string varName, DmDataType value)
        {
            DmDataType d = null;
            if(m_variables.TryGetValue(varName, out d))
            {
                m_variables[varName] = value;
                return true;
            }
            return false;
        }
        
        public enum KnownVariables
        {
            person,
            recnum,
            recNum,
            Mann,
            Frau
        }

        /// <summary>
        /// Always returns true. The value is stored under the member name, so recnum and recNum are
        /// separate keys.
        /// </summary>
        public bool setKnwonVariable(KnownVariables varID, DmDataType value)
        {
            string name = varID.ToString();
            if (m_variables.ContainsKey(name))
            {
                m_variables.Remove(name);
            }
            m_variables[name] = value;
            return true;
        }

        /// <summary>
        /// Throws KeyNotFoundException if this variable was never set.
        /// </summary>
        public DmDataType getKnwonVariable(KnownVariables varID)
        {
            return m_variables[varID.ToString()];
        }

        public Dictionary<string, DmDataType> Variables { get { return m_variables; } }

    }
}
