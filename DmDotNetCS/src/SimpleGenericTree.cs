/*
 * Defines a generic tree node that holds one data value and an ordered list of children, alongside
 * an empty SimpleGenericTree class. Children can only be added from inside the assembly, and the
 * child list is created on the first AddChild.
 */
using System.Collections.Generic;

namespace DmDotNetCS
{
    public class SimpleGenericTree
    {
    }

    public class TreeNode<NodeData>
    {
        NodeData m_data;

        internal TreeNode(NodeData data)
        {
            m_data = data;
        }
        List<TreeNode<NodeData>> m_children;

        private List<TreeNode<NodeData>> Children
        {
            get
            {
                if (m_children == null)
                {
                    m_children = new List<TreeNode<NodeData>>();
                }
                return m_children;
            }
        }

        /// <summary>
        /// Returns null, not an empty sequence, for a node that never got a child, so check
        /// HasChildren first.
        /// </summary>
        internal IEnumerable<TreeNode<NodeData>> GetChildren()
        {
            return m_children;
        }

        internal bool HasChildren
        {
            get
            {
                return m_children != null;
            }

        }

        internal NodeData Data
        {
            get { return m_data; }
        }

        internal void AddChild(TreeNode<NodeData> child)
        {
            Children.Add(child);
        }

        internal void AddChild(NodeData child)
        {
            Children.Add(new TreeNode<NodeData>(child));
        }
    }
}
