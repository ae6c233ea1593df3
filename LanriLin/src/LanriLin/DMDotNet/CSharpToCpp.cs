/*
 * Keeps the instance interface passed to its constructor in a private field.
 */
using DmDotNetCS;
using msclr.interop;

namespace LanriLin.DMDotNet
{
    class CSharpToCpp
    {
		private IDMInstanceBase m_DMInstance;
		
        public CSharpToCpp(IDMInstanceBase dmi)
        {
            m_DMInstance = dmi;
        }
    }
}
