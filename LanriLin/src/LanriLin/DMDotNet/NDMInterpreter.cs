/*
 * Defines an abstract contract for node lookup and schema context, and an interpreter wrapper
 * built on it. The wrapper creates its DMInterpreter from the instance's schema context when
 * constructed. On each evaluation it passes the instance's getNode as a delegate, so node names in
 * expressions resolve through that instance. Disposal releases the inner interpreter and nulls it.
 */
using System;
using DmDotNetCS;

namespace LanriLin.DMDotNet
{
    public abstract class IDMInstanceBase
    {
        public abstract Node getNode(string nodeName);
        public abstract DMSchemaContext getSchemaContext();
    };

    public class NDMInterpreter : IDisposable
    {
        private DMInterpreter m_ipr;
        private IDMInstanceBase m_DMInstance;

        public NDMInterpreter(IDMInstanceBase dmi) 
        {
            m_DMInstance = dmi;
            m_ipr = new DMInterpreter(dmi.getSchemaContext());
        }

        public DmDataType evaluate(string expression, EvalContext ctx)
        {
            return m_ipr.evaluate(expression, ctx, m_DMInstance.getNode);
        }

        public DmDataType containerFromParamList(string expression, EvalContext ctx)
        {
            return m_ipr.containerFromParamList(expression, ctx, m_DMInstance.getNode);
        }

        void dtor()
        {
            DestructorCleanup();
        }
	
	    void DestructorCleanup()
	    {
		    // The null check plus the reset below make repeated disposal harmless, whichever path
		    // triggers it.
		    if (m_ipr != null)
		    {
			    m_ipr.Dispose();
			    m_ipr = null;
		    }
	    }
	
	    protected virtual void Dispose(bool IsDisposing)  
	    {
            if (IsDisposing)
            {
                dtor();
                return;
            }
            DestructorCleanup();
        }

        public void Dispose() 
	    {
		    Dispose(true);
            GC.SuppressFinalize(this);
	    }
	    
    };
}
