/*
 * Wraps one import run into a tax case file. It builds a DMApi over the application's base
 * directory for the ESt schema and hands it to an importer rooted at VVRootNode. StartImport loads
 * the file, imports the selected flats and saves the file back.
 */
using System;
using System.Collections.Generic;
using DmDotNETAccess;
using DalraTo.DataObjects;
using DalraTo;
using ElteVex.Helper;
using System.Windows.Forms;

namespace ElteVex.BELRINO
{
    public class BELRINOQuickImmoManager
    {
        public static readonly String VVRootNode = "/.Mann.Eink.EinkVV.EinkVV";

        private DMApi _dmApi;
        private BELRINOQuickImmoImporter _immoImporter;
        private int _taxYear;

        public String BaseDir { get; set; }

        public BELRINOQuickImmoManager(int taxYear)
        {
            _taxYear = taxYear;

            // Order matters: InitDM reads BaseDir, and InitImporter needs the DMApi.
            InitBaseDir();
            InitDM();
            InitImporter();

        }

        private void InitImporter()
        {
            _immoImporter = new BELRINOQuickImmoImporter(_dmApi, VVRootNode, _taxYear);
        }

        private void InitDM()
        {
            _dmApi = new DMApi(BaseDir, SchemaType.ESt);
        }

        private void InitBaseDir()
        {
            BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        }

        public int StartImport(String targetTaxCaseFile, List<ListEntry> flatsToImport)
        {
            LoadTaxcase(targetTaxCaseFile);
            int importCount = _immoImporter.ImportFlats(flatsToImport);
            // The file is saved only when at least one building was written, so cancelling every
            // overwrite leaves it unchanged on disk.
            if (importCount > 0)
            {
               SaveTaxCase(targetTaxCaseFile);
            }

            return importCount;
        }                

        private void SaveTaxCase(String targetTaxCaseFile)
        {
            _dmApi.SaveTaxFile(targetTaxCaseFile,SchemaType.ESt);
        }

        private void LoadTaxcase(string targetTaxCaseFile)
        {
            _dmApi.LoadTaxFile(targetTaxCaseFile,SchemaType.ESt);
        }
    }
}
