/*
 * Holds what all data managers of one schema share. initSchema loads the schema and creates the
 * global variables only when loading succeeds, createDataManager hands both to the engine for each
 * new instance, and dtor drops them.
 */
namespace LanriLin.DMDotNet
{
    public partial class DMSessionFactory
    {
        /// <summary>
        /// Loads the schema; false when the engine cannot read it.
        /// </summary>
        public bool initSchema(string baseDir, string schemaFileName, string helpFolder)
        {
            m_helpContainerFolder = helpFolder;
            m_pSharedSessionData = DataManagerAPI.Instance().initSchema(baseDir, schemaFileName);
            m_pGlobalVars = m_pSharedSessionData == null ? null : new DMIVariable();
            return m_pSharedSessionData != null;
        }

        internal DataManager createDataManager()
        {
            return DataManagerAPI.Instance().createDataManager(m_pSharedSessionData, m_pGlobalVars);
        }

        void dtor()
        {
            m_pSharedSessionData = null;
            m_pGlobalVars = null;
        }
    }
}
