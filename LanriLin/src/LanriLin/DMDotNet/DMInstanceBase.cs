/*
 * Implements the dispose pattern for the session factory and the instance base class. The public
 * Dispose runs Dispose(true), which calls dtor, and then suppresses finalization. Dispose(false)
 * does nothing. The instance base also looks up the schema context for its data manager handle
 * through the DataManagerAPI singleton.
 */
using System;
using LanriLin.DMDotNet;
using DmDotNetCS;

namespace LanriLin.DMDotNet
{
    public partial class DMSessionFactory : IDisposable
    {
        protected DMIVariable m_pGlobalVars;
        protected DMSharedSessionData m_pSharedSessionData;

        protected string m_helpContainerFolder;
        public string getHelpContainerFolder()
        {
            return m_helpContainerFolder;
        }

        protected virtual void Dispose(bool IsDisposing)
        {
            if (IsDisposing)
            {
                dtor();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }

    public partial class DMInstanceBase : IDMInstanceBase, IDisposable  
    {
        protected string	m_errorMsg;
	    protected DataManager m_pDM;
	    protected NDMInterpreter m_Ipr;

        private bool m_isDisposed = false;

	    public override DMSchemaContext getSchemaContext()
	    {
		    // The singleton is asked again on every call; the context is not cached here.
		    return DataManagerAPI.Instance().getSchemaContext(m_pDM);
	    }


        protected virtual void Dispose(bool IsDisposing)
        {
            if (IsDisposing)
            {
                dtor();
            }
        }

        public void Dispose() 
	    {
            Dispose(true);
            GC.SuppressFinalize(this);
	    }
    };
}
