/*
 * Carries two plain get/set settings, a schema file name and a base path, and checks neither of
 * them.
 */
namespace DmDotNetCS
{
    public class DMInitParams
    {
        string m_schemaFileName;
        public string SchemaFileName
        {
            get { return m_schemaFileName; }
            set { m_schemaFileName = value; }
        }
        string m_DMBasePath;
        public string DMBasePath
        {
            get { return m_DMBasePath; }
            set { m_DMBasePath = value; }
        }

    }
}
