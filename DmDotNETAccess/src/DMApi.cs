using System;
using LanriLin.DMDotNet;
using DmDotNETAccess.Properties;

namespace DmDotNETAccess
{
    public enum SchemaType
    {
        Custom,
        ESt,
        GewSt,
        FEST,
    }

    /// <summary>
    /// Wraps one schema-bound session factory and at most one open tax case; every case method
    /// needs Init to have run and a case to be created, loaded or imported first.
    /// </summary>
    public class DMApi
    {
        bool isInit = false;

        DMSessionFactory _factory = null;
        DMInstance _currentTaxcase = null;

        public string CurrentTaxFileName { get; set; }

        public SchemaType SchemaType { get; set; }

        public string CustomSchemaFileName { get; set; }

        public string BaseDir { get; set; }

        public DMApi(string baseDir)
        {
            this.BaseDir = baseDir;
        }

        public DMApi(string baseDir, SchemaType schemaType)
            : this(baseDir)
        {
            this.SchemaType = schemaType;
            this.Init(schemaType);
        }

        /// <summary>
        /// The finalizer reuses Dispose, which nulls both fields so a second call does nothing.
        /// </summary>
        ~DMApi()
        {
            this.Dispose();
        }

        public void Dispose()
        {
            // The tax case is disposed before the factory it was created from.
            if (_currentTaxcase != null)
            {
                _currentTaxcase.Dispose();
                _currentTaxcase = null;
            }

            if (_factory != null)
            {
                _factory.Dispose();
                _factory = null;
            }
        }

        /// <summary>
        /// Disposes a previous factory and replaces it; the result of initSchema is kept in isInit
        /// and returned, so false means the schema did not load.
        /// </summary>
        public bool Init(SchemaType schemaType)
        {
            if (_factory != null)
            {
                _factory.Dispose();
            }
            _factory = new DMSessionFactory();
            return this.isInit = _factory.initSchema(BaseDir, GetSchemaFilename(schemaType), GetHelpFolderName());
        }

        private string GetHelpFolderName()
        {
            return System.IO.Path.Combine(BaseDir, Properties.Resources.DMHelpFolderName);
        }

        private string GetSchemaFilename(SchemaType schema)
        {
            string dataDir = System.IO.Path.Combine(BaseDir, Properties.Resources.DMDataFolderName);

            string ret;
            switch (schema)
            {
                case SchemaType.ESt:
                    ret = Properties.Resources.DMSchemaNameESt;
                    break;
                case SchemaType.GewSt:
                    ret = Properties.Resources.DMSchemaNameGewSt;
                    break;
                case SchemaType.FEST:
                    ret = Properties.Resources.DMSchemaNameFEST;
                    break;
                case SchemaType.Custom:
                    // A Custom schema needs CustomSchemaFileName set before Init, otherwise this
                    // throws; the SchemaType-taking constructor cannot be used for Custom because
                    // it initialises before the name can be assigned. A relative name is checked
                    // under the data folder, where it is loaded from.
                    if (this.CustomSchemaFileName != null && System.IO.File.Exists(System.IO.Path.Combine(dataDir, this.CustomSchemaFileName)))
                    {
                        ret = this.CustomSchemaFileName;
                    }
                    else
                    {
                        throw new System.ApplicationException(string.Format("Die Schemadatei <{0}> existiert nicht", this.CustomSchemaFileName));
                    }
                    break;

                default:
                    throw new ApplicationException(string.Format("Das selektierte Schema ist nicht definiert!: {0}", schema.ToString()));
            }

            // Path.Combine returns the second part unchanged when it is rooted, so an absolute
            // custom schema path is used as is, while the built-in names resolve under the data
            // folder.
            return System.IO.Path.Combine(dataDir, ret);
        }

        /// <summary>
        /// Erstellt einen neuen leeren Steuerfall.
        /// </summary>
        public void CreateNewTaxCase()
        {
            // Disposes the previous case so that only one instance is held per factory.
            if (_currentTaxcase != null)
            {
                _currentTaxcase.Dispose();
            }

            _currentTaxcase = new DMInstance(_factory);
        }

        /// <summary>
        /// Lädt eine .dmt Datei.
        /// </summary>
        public bool LoadTaxFile(SchemaType schemaType = SchemaType.ESt)
        {
            return this.LoadTaxFile(this.CurrentTaxFileName, schemaType);
        }

        /// <summary>
        /// Lädt eine .dmt Datei.
        /// </summary>
        /// <returns>True wenn die Datei geladen werden konnte, ansonsten. False.</returns>
        public bool LoadTaxFile(string fileName, SchemaType schemaType = SchemaType.ESt)
        {
            // A missing file returns false and keeps the current case; only an existing file
            // discards it, even if reading then fails.
            if (System.IO.File.Exists(fileName))
            {
                if (_currentTaxcase != null)
                {
                    _currentTaxcase.Dispose();
                }

                _currentTaxcase = new DMInstance(this._factory);
                return _currentTaxcase.ReadDataFile(fileName);
            }

            return false;
        }

        /// <summary>
        /// Speichert eine .dmt Datei.
        /// </summary>
        public bool SaveTaxFile(SchemaType schemaType = SchemaType.ESt)
        {
            return this.SaveTaxFile(this.CurrentTaxFileName, schemaType);
        }

        /// <summary>
        /// Speichert eine .dmt Datei.
        /// </summary>
        public bool SaveTaxFile(string fileName, SchemaType schemaType = SchemaType.ESt)
        {
            // Returns false when no case is open rather than creating an empty file.
            if (this._currentTaxcase != null)
            {
                return this._currentTaxcase.WriteDataFile(fileName);
            }

            return false;
        }

        /// <summary>
        /// Importiert eine .dmt / .x31 / .x32 Datei.
        /// </summary>
        /// <remarks>
        /// Voraussetzung ist das die Skripte im Datenverzeichnis vorhanden sind.
        /// </remarks>
        public bool ImportTaxfileWithConversion(string fileName)
        {
            // The default conversion script runs only after a successful import, so a failed
            // import never touches the newly created case.
            bool bRet = ImportTaxFile(fileName);
            if (bRet)
            {
                bRet = CallDefaultImportScript();
            }

            return bRet;
        }

        /// <summary>
        /// Importiert eine .dmt / .x31 / .x32 Datei.
        /// </summary>
        public bool ImportTaxFile(string fileName)
        {
            if (System.IO.File.Exists(fileName))
            {
                // Both the file to import and the import script under the data folder must exist,
                // otherwise false is returned and the current case stays unchanged.
                string convertScript = System.IO.Path.Combine(System.IO.Path.Combine(BaseDir, Properties.Resources.DMDataFolderName), Properties.Resources.DMImportScript);
                if (System.IO.File.Exists(convertScript))
                {
                    return ImportTaxFile(fileName, convertScript);
                }
            }

            return false;
        }

        /// <summary>
        /// Importiert eine .dmt / .x31 / .x32 Datei.
        /// </summary>
        public bool ImportTaxFile(string fileName, string convertScript)
        {
            // As in LoadTaxFile, the old case is replaced only when the source file exists.
            if (System.IO.File.Exists(fileName))
            {
                if (_currentTaxcase != null)
                {
                    _currentTaxcase.Dispose();
                }

                _currentTaxcase = new DMInstance(this._factory);
                return _currentTaxcase.ImportDataFile(fileName, convertScript);
            }

            return false;
            }

        /// <summary>
        /// Aufruf des Importskripts.
        /// </summary>
        public bool CallImportScript(string fileName, DmDotNetCS.DmDataType param)
        {
            // False if either the script is missing or no case is open; the script works on the
            // current case in place.
            if (System.IO.File.Exists(fileName))
            {
                if (_currentTaxcase != null)
                {
                    return _currentTaxcase.CallImportScript(fileName, param);
                }
            }

            return false;
        }

        /// <summary>
        /// Aufruf des Importskripts.
        /// </summary>
        public bool CallDefaultImportScript()
        {
            string convertScript = System.IO.Path.Combine(System.IO.Path.Combine(BaseDir, Properties.Resources.DMDataFolderName), Properties.Resources.DMConvertScript);

            // Runs the convert script with the complete-conversion parameter from the resources,
            // which is a different script from the import script used by ImportTaxFile.
            return CallImportScript(convertScript, new DmDotNetCS.DmDataType(Properties.Resources.DMConvertScriptParamKomplett));
        }

        /// <summary>
        /// Gibt den Wert eines Knotens/attributes über XPath.
        /// </summary>
        public DmDotNetCS.DmDataType GetNodeValue(string nodeName)
        {
            return this._currentTaxcase.GetNodeValue(nodeName);
        }

        /// <summary>
        /// Setzt den Wert eines Knotens/attributes über XPath.
        /// </summary>
        public bool SetNodeValue(string nodeName, DmDotNetCS.DmDataType value)
        {
            return this._currentTaxcase.SetNodeValue(nodeName, value);
        }

        /// <summary>
        /// Liest die Metadaten eines Knotens/eines Attributs über XPath.
        /// </summary>
        public DmDotNetCS.DmDataType GetMetaData(string nodeName, string metaName)
        {
            return this._currentTaxcase.GetMetaData(nodeName, metaName);
        }

        /// <summary>
        /// Setzt die Metadaten eines Knotens/eines Attributs über XPath.
        /// </summary>
        public bool SetMetaData(string nodeName, string metaName, DmDotNetCS.DmDataType value)
        {
            return this._currentTaxcase.SetMetaData(nodeName, metaName, value);
        }

        /// <summary>
        /// Fügt einen neuen Unterknoten ein.
        /// </summary>
        /// <remarks>
        /// Kardinalität muss passen!
        /// </remarks>
        public int AppendSubNode(string nodeName)
        {
            return this._currentTaxcase.appendSubNode(nodeName);
        }

        /// <summary>
        /// Liefert die Anzahl der Unterknoten eines Knotens.
        /// </summary>
        public int GetNodeChildrenCount(string nodeName)
        {
            return this._currentTaxcase.GetNodeChildrenCount(nodeName);
        }

        /// <summary>
        /// Reports the error of the current case only, so errors from Init or a missing file leave
        /// no message here.
        /// </summary>
        public string GetLastError()
        {
            return this._currentTaxcase.GetErrorMsg();
        }
    }
}
