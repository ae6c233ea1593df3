/*
 * Wraps a data manager session for callers. Most methods pass the protected handle m_pDM to the
 * DataManagerAPI singleton, or hand expressions to the interpreter m_Ipr; both fields are held by
 * the base class. The short GetNodeValue, SetNodeValue and SetMetaData forms call overloads that
 * also report through out parameters, and they discard those outputs. Nodes are looked up by name
 * through getNode. A missing node yields 0 or false rather than an exception.
 */
using System.Collections.Generic;
using DmDotNetCS;
using LanriLin.DMDotNet;

namespace LanriLin.DMDotNet
{
    public partial class DMInstance : DMInstanceBase
    {
        public DMInstance(DMSessionFactory factory) : base(factory)
	    {
	    }
	
	    /// <summary>
	    /// The result of the API call is not checked, so this returns true in every case.
	    /// </summary>
	    public bool NewFile()
	    {
		    DataManagerAPI.Instance().NewFile(m_pDM);
            return true;
	    }
        public DmDataType GetNodeValue(string nodeName)
        {
            return GetNodeValue(nodeName, out _, out _);
        }
        public bool SetNodeValue(string nodeName, DmDataType val)
        {
            return SetNodeValue(nodeName, val, out _);
        }
        public bool SetMetaData(string nodeName, string metaName, DmDataType val)
        {
            return SetMetaData(nodeName, metaName, val, out _);
        }
        public Dictionary<string, DmDataType> GetNodeValues(List<string> nodeNames)
        {
            // Dictionary.Add throws ArgumentException on a repeated key, so a list such as ["a",
            // "a"] fails on its second entry.
            Dictionary<string, DmDataType> ret = new Dictionary<string,DmDataType>();
            foreach (string nodeName in nodeNames)
            {
                ret.Add(nodeName, this.GetNodeValue(nodeName));
            }
            return ret;
        }
        public DmDataType Evaluate(string expression, EvalContext ctx)
        {
	        return m_Ipr.evaluate(expression, ctx);
        }
        public DmDataType containerFromParamList(string expression, EvalContext ctx)
        {
	        return m_Ipr.containerFromParamList(expression, ctx);
        }
        public string GetErrorMsg()
        {
	        return m_errorMsg;
        }
        public long GetNodeHandle(string nodeName)
        {
	        Node n = getNode(nodeName);
	        if (n == null)
	        {
		        // A handle of 0 stands for "no node with that name"; any other value is the node
		        // converted to Int64.
		        return 0;
	        }
            return n.ToInt64();
        }
        public int getDefaultYear(int month)
        {
	        // The cast to ushort is unchecked, so out-of-range input wraps: -1 becomes 65535
	        // before it reaches the schema context.
	        return DataManagerAPI.Instance().getSchemaContext(m_pDM).getDefaultYear((ushort)month);
        }
        public int getYearWithCentury(int year)
        {
	        return DataManagerAPI.Instance().getSchemaContext(m_pDM).getYearWithCentury((ushort)year);
        }
        public bool CalculateModelChunk()
        {
	        // Returns true exactly when the schema context's dump-log value is nonzero.
	        return DataManagerAPI.Instance().getSchemaContext(m_pDM).getDumpLog() != 0;
        }
        public bool isNodeClean(string nodeName)
        {
	        Node n = getNode(nodeName);
	        if (n != null)
	        {
		        return DataManagerAPI.Instance().isClean(n);
	        }
	        else 
	        {
		        return false;
	        }
        }
        protected override void Dispose(bool IsDisposing)  
	    {
            // On the finalizer path, only the base cleanup runs.
            if (!IsDisposing) {
                base.Dispose(false);
                return; 
            }
            try {
            }
            finally
            {
                // The base cleanup sits in finally, so it still runs if work placed in the try
                // block throws.
                base.Dispose(true); 
            }
	    }
    };

}
