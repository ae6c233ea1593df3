/*
 * Wraps one engine data manager per instance. The constructor gets a new data manager from the
 * session factory and builds an interpreter around this instance, and dtor releases both. The
 * file, import, set and append calls go through Call, which turns an engine exception into a
 * fallback value. getNode, GetNodeValue, GetMetaData and GetNodeChildrenCount call the engine
 * directly, so their exceptions reach the caller. A node handle is the node's ToInt64, or 0 when
 * there is no node.
 */
using System;
using DmDotNetCS;

namespace LanriLin.DMDotNet
{
    /// <summary>
    /// The calls that hand on to the engine. On failure they give false, null or 0 and leave the
    /// reason in m_errorMsg.
    /// </summary>
    public partial class DMInstanceBase
    {
        /// <summary>
        /// The factory passes on the shared session data that initSchema sets, so initSchema should
        /// run before any instance is built.
        /// </summary>
        public DMInstanceBase(DMSessionFactory factory)
        {
            m_pDM = factory.createDataManager();
            m_Ipr = new NDMInterpreter(this);
        }

        void dtor()
        {
            // The flag is set before anything is released, so a second call does nothing and
            // nothing is released twice.
            if (!m_isDisposed)
            {
                m_isDisposed = true;
                m_Ipr.Dispose();
                DataManagerAPI.Instance().deleteDataManager(m_pDM);
            }
        }

        /// <summary>
        /// A success does not clear m_errorMsg, so it can still hold the reason for an earlier
        /// failure.
        /// </summary>
        T Call<T>(Func<T> call, T onFailure)
        {
            try
            {
                return call();
            }
            catch (Exception e)
            {
                m_errorMsg = e.Message;
                return onFailure;
            }
        }

        public override Node getNode(string nodeName)
        {
            return DataManagerAPI.Instance().getNode(m_pDM, nodeName);
        }

        public bool ReadDataFile(string fileName)
        {
            // The lambda gives true only when the engine call returns without throwing, so false
            // always comes from Call's fallback.
            return Call(() => { DataManagerAPI.Instance().ReadDataFile(m_pDM, fileName); return true; }, false);
        }

        public bool WriteDataFile(string fileName)
        {
            return Call(() => { DataManagerAPI.Instance().WriteDataFile(m_pDM, fileName); return true; }, false);
        }

        public bool ImportDataFile(string fileName, string convertScript)
        {
            return Call(() => { DataManagerAPI.Instance().ImportDataFile(m_pDM, fileName, convertScript); return true; }, false);
        }

        public bool CallImportScript(string fileName, DmDataType param)
        {
            return Call(() => { DataManagerAPI.Instance().CallImportScript(m_pDM, fileName, param); return true; }, false);
        }

        /// <summary>
        /// Null when the node does not exist; a node without a value gives INVALID.
        /// </summary>
        public DmDataType GetNodeValue(string nodeName, out long nodeHandle, out NodeTypes nodeType)
        {
            // For a missing node the handle is 0, the type None and the result null, and the
            // message is set although nothing threw.
            Node n = getNode(nodeName);
            nodeHandle = n == null ? 0 : n.ToInt64();
            DmDataType val = n == null ? null : DataManagerAPI.Instance().getNodeValue(n);
            // The engine's value types share their numbers with NodeTypes.
            nodeType = val == null ? NodeTypes.None : (NodeTypes)val.getType();
            if (n == null)
            {
                m_errorMsg = string.Format("Der Knoten <{0}> existiert nicht", nodeName);
            }
            return val;
        }

        public bool SetNodeValue(string nodeName, DmDataType val, out long nodeHandle)
        {
            // A failure gives a null node, which becomes handle 0 and false.
            Node n = Call(() => DataManagerAPI.Instance().setNodeValue(m_pDM, nodeName, val), null);
            nodeHandle = n == null ? 0 : n.ToInt64();
            return n != null;
        }

        /// <summary>
        /// Null when the node or the metadata is not set.
        /// </summary>
        public DmDataType GetMetaData(string nodeName, string metaName)
        {
            return DataManagerAPI.Instance().getMetaData(m_pDM, nodeName, metaName);
        }

        public bool SetMetaData(string nodeName, string metaName, DmDataType val, out long nodeHandle)
        {
            Node n = Call(() => DataManagerAPI.Instance().setMetaData(m_pDM, nodeName, metaName, val), null);
            nodeHandle = n == null ? 0 : n.ToInt64();
            return n != null;
        }

        public int appendSubNode(string nodeName)
        {
            // The result is 0 when the engine throws, so an engine result of 0 is told apart from
            // a failure only through m_errorMsg.
            return Call(() => DataManagerAPI.Instance().appendSubNode(m_pDM, nodeName), 0);
        }

        public int GetNodeChildrenCount(string nodeName)
        {
            return DataManagerAPI.Instance().getChildrenCount(m_pDM, nodeName);
        }
    }
}
