/*
 * Builds a tree of named nodes, each of which may hold a DmDataType value. A node adds itself to
 * its parent's child dictionary when it is constructed, so the tree is assembled by constructor
 * calls alone. The child dictionary is created only on the first registration, and the readers
 * treat a missing dictionary as zero children.
 */
using System.Collections.Generic;

namespace DmDotNetCS
{
    public class DMModelNode
    {
        Dictionary<string, DMModelNode> m_namedChildren;
        DmDataType m_data;
        DMModelNode m_parentNode;
        string m_nodeName;

        /// <summary>
        /// Passing null as the parent makes a root. A second child with the same name replaces the
        /// earlier entry, because the indexer assignment overwrites it.
        /// </summary>
        public DMModelNode(DMModelNode parent, string nodeName, DmDataType dt)
        {
            m_parentNode=parent;
            m_nodeName = nodeName;
            m_data = dt;
            if(m_parentNode!=null)
            {
                m_parentNode.SafeChildren[nodeName] = this;
            }
        }

        /// <summary>
        /// Numeric children are keyed by the decimal text of their index, so the child built with
        /// index 3 is found with getChild("3").
        /// </summary>
        public DMModelNode(DMModelNode parent, int nodeIndex, DmDataType dt)
            : this(parent, nodeIndex.ToString(), dt)
        {
        }
        private Dictionary<string, DMModelNode> SafeChildren
        {
            get
            {
                if (m_namedChildren == null)
                {
                    m_namedChildren = new Dictionary<string, DMModelNode>();
                }
                return m_namedChildren;
            }
        }

        public DMModelNode getChild(string childName)
        {
            DMModelNode child;
            // Checking ChildrenCount first keeps the lookup from touching a dictionary that was
            // never created.
            if (ChildrenCount > 0 && m_namedChildren.TryGetValue(childName, out child))
            {
                return child;
            }
            return null;
        }

        public int ChildrenCount
        {
            get
            {
                if (m_namedChildren != null)
                {
                    return m_namedChildren.Count;
                }
                return 0;
            }
        }

        public bool hasData { get { return m_data != null; } }
        public DmDataType Data { get { return m_data; } }
        public string NodeName { get { return m_nodeName; } }

        public IEnumerable<DMModelNode> Children
        {
            get
            {
                if (m_namedChildren != null)
                {
                    return m_namedChildren.Values;
                }
                // A fresh empty list is returned when there are no children, so callers can
                // enumerate without checking for null.
                return new List<DMModelNode>();
            }
        }
    }
}
