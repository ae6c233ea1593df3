/*
 * Exercises the DMApi facade and the lower-level DMInstance with schema, script and case files
 * found under the test binary folder. It checks schema loading, saving and reloading tax cases,
 * import scripts, error reporting and node evaluation. Each test object gets its own temporary
 * folder: the constructor creates it and Dispose deletes it recursively, so files made by
 * WriteFile stay local to one test. NewCase gives a fresh ESt case that is ready for writes.
 * NewInstance builds a DMInstance from a session factory, but only after asserting that the schema
 * and the help folder loaded. Values are compared as DmDataType, so both the type and the value
 * must match.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DmDotNETAccess;
using DmDotNetCS;
using LanriLin.DMDotNet;
using Xunit;

namespace ElteVex.Tests
{
    public class DMApiTests : IDisposable
    {
        /// <summary>
        /// Schemas, scripts and the Daten folder are looked up relative to the folder the test
        /// assembly runs from.
        /// </summary>
        static readonly string BaseDir = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// The GUID in "N" form (32 hex digits, no dashes) keeps separate test objects from sharing
        /// a folder.
        /// </summary>
        readonly string _dir = Path.Combine(Path.GetTempPath(), "dmapi-" + Guid.NewGuid().ToString("N"));

        public DMApiTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            // The recursive delete removes every file the test wrote. Directory.Delete throws if
            // the folder no longer exists.
            Directory.Delete(_dir, true);
        }

        string WriteFile(string name, string text)
        {
            // Any earlier file of the same name is overwritten, and the full path is returned so
            // callers can pass an absolute path to the API.
            string file = Path.Combine(_dir, name);
            File.WriteAllText(file, text);
            return file;
        }

        static DMApi NewCase()
        {
            var api = new DMApi(BaseDir, SchemaType.ESt);
            // A case must exist before writes or saves; the failure test shows that a DMApi
            // without one cannot save.
            api.CreateNewTaxCase();
            return api;
        }

        static DMInstance NewInstance(string schemaFile)
        {
            var factory = new DMSessionFactory();
            // initSchema must succeed and report "Hilfe" as the help folder; if either assertion
            // fails, the test stops before the instance is built.
            Assert.True(factory.initSchema(BaseDir, schemaFile, "Hilfe"));
            Assert.Equal("Hilfe", factory.getHelpContainerFolder());
            return new DMInstance(factory);
        }

        [Fact]
        public void InitLoadsEachSchemaType()
        {
            var api = new DMApi(BaseDir);
            // Init is called repeatedly on one object, switching it between schema types.
            Assert.True(api.Init(SchemaType.ESt));
            Assert.True(api.Init(SchemaType.GewSt));
            Assert.True(api.Init(SchemaType.FEST));

            // The test expects a custom schema holding only a numeric Jahr line to load.
            api.CustomSchemaFileName = WriteFile("eigen.schema", "Jahr=2024\n");
            Assert.True(api.Init(SchemaType.Custom));
            // A relative name is found in the data folder, as it is loaded from there.
            api.CustomSchemaFileName = "GewSt.schema";
            Assert.True(api.Init(SchemaType.Custom));
            // A non-numeric year makes Init return false, whereas a missing file throws
            // ApplicationException, so bad content and an absent file are reported differently.
            api.CustomSchemaFileName = WriteFile("kaputt.schema", "Jahr=zwanzig\n");
            Assert.False(api.Init(SchemaType.Custom));
            api.CustomSchemaFileName = Path.Combine(_dir, "fehlt.schema");
            Assert.Throws<ApplicationException>(() => api.Init(SchemaType.Custom));
        }

        [Fact]
        public void CaseIsSavedAndLoadedWithValuesMetadataAndSubNodes()
        {
            var api = NewCase();
            // AppendSubNode returns the new 1-based index: the first call gives 1 and the second
            // gives 2.
            Assert.Equal(1, api.AppendSubNode("/.Mann.Eink.EinkVV.EinkVV"));
            Assert.Equal(2, api.AppendSubNode("/.Mann.Eink.EinkVV.EinkVV"));
            Assert.True(api.SetNodeValue("/.Mann.Eink.EinkVV.EinkVV.1.Strasse", new DmDataType("Hauptstraße 1")));
            // ZSumme.3 is written directly without creating 1 and 2 first; the reload below shows
            // that the value persists.
            Assert.True(api.SetNodeValue("/.Mann.Eink.EinkVV.EinkVV.1.NK.ZSumme.3.Betrag", new DmDataType(12.5)));
            Assert.True(api.SetNodeValue("/.Mann.Eink.EinkVV.EinkVV.1.EA.Wegfall", new DmDataType(true)));
            Assert.True(api.SetMetaData("/.Mann.Eink.EinkVV.EinkVV.1", "QuickImmoId", new DmDataType("G1")));
            // Both a missing metadata key on an existing node and any key on a path that does not
            // exist yield null, not an INVALID value.
            Assert.Null(api.GetMetaData("/.Mann.Eink.EinkVV.EinkVV.2", "QuickImmoId"));
            Assert.Null(api.GetMetaData("/.Gibt.Es.Nicht", "QuickImmoId"));
            // A sub-node appended after a gap takes the number above the highest one.
            api.SetNodeValue("/.Liste.5.Wert", new DmDataType(5L));
            // Index 5 is the highest in use, so the next append gives 6, and slots 1 to 4 stay
            // empty.
            Assert.Equal(6, api.AppendSubNode("/.Liste"));

            string file = Path.Combine(_dir, "fall.dmt");
            Assert.True(api.SaveTaxFile(file));

            // A separate DMApi reads the file, so these checks cover what was persisted rather
            // than what is still in memory.
            var loaded = new DMApi(BaseDir, SchemaType.ESt);
            Assert.True(loaded.LoadTaxFile(file));
            Assert.Equal(2, loaded.GetNodeChildrenCount("/.Mann.Eink.EinkVV.EinkVV"));
            Assert.Equal(new DmDataType("Hauptstraße 1"), loaded.GetNodeValue("/.Mann.Eink.EinkVV.EinkVV.1.Strasse"));
            Assert.Equal(new DmDataType(12.5), loaded.GetNodeValue("/.Mann.Eink.EinkVV.EinkVV.1.NK.ZSumme.3.Betrag"));
            Assert.Equal(new DmDataType(true), loaded.GetNodeValue("/.Mann.Eink.EinkVV.EinkVV.1.EA.Wegfall"));
            Assert.Equal(new DmDataType("G1"), loaded.GetMetaData("/.Mann.Eink.EinkVV.EinkVV.1", "QuickImmoId"));
            // Sub-node 2 was appended but never given a value. It reloads as an INVALID value, not
            // null, because the node itself exists.
            Assert.Equal(DmDataType.Types.INVALID, loaded.GetNodeValue("/.Mann.Eink.EinkVV.EinkVV.2").getType());
            // A missing path reports zero children instead of failing.
            Assert.Equal(0, loaded.GetNodeChildrenCount("/.Gibt.Es.Nicht"));
        }

        [Fact]
        public void ImportRunsTheDataFolderScripts()
        {
            var source = NewCase();
            source.SetNodeValue("/.Mann.Name", new DmDataType("Mustermann"));
            string file = Path.Combine(_dir, "quelle.dmt");
            source.SaveTaxFile(file);

            var api = new DMApi(BaseDir, SchemaType.ESt);
            // A plain import sets the Import marker but leaves Konvertierung unset; only
            // ImportTaxfileWithConversion writes "Komplett" to it.
            Assert.True(api.ImportTaxFile(file));
            Assert.Equal(new DmDataType("Mustermann"), api.GetNodeValue("/.Mann.Name"));
            Assert.Equal(new DmDataType("Datenübernahme"), api.GetNodeValue("/.Verwaltung.Import"));
            Assert.Null(api.GetNodeValue("/.Verwaltung.Konvertierung"));

            Assert.True(api.ImportTaxfileWithConversion(file));
            Assert.Equal(new DmDataType("Komplett"), api.GetNodeValue("/.Verwaltung.Konvertierung"));

            // Each script line assigns an expression to a target path. The first line uses a bare
            // name and the second a typed literal.
            string script = WriteFile("eigen.skript", "/.Mann.Kopie = Name\n/.Mann.Zahl = INT 5\n");
            Assert.True(api.CallImportScript(script, new DmDataType()));
            // Kopie exists afterwards but holds INVALID, so the bare Name did not resolve to the
            // person's name in the context CallImportScript uses.
            Assert.Equal(DmDataType.Types.INVALID, api.GetNodeValue("/.Mann.Kopie").getType());
            Assert.Equal(new DmDataType(5L), api.GetNodeValue("/.Mann.Zahl"));
            // A missing script or a missing case file returns false rather than throwing.
            Assert.False(api.CallImportScript(Path.Combine(_dir, "fehlt.skript"), new DmDataType()));
            Assert.False(api.ImportTaxFile(Path.Combine(_dir, "fehlt.dmt")));
        }

        [Fact]
        public void FailuresLeaveTheReason()
        {
            var api = NewCase();
            // A line with no assignment fails the script, and GetLastError quotes the offending
            // text.
            Assert.False(api.CallImportScript(WriteFile("falsch.skript", "keine Zuweisung\n"), new DmDataType()));
            Assert.Contains("keine Zuweisung", api.GetLastError());
            // A path without the leading "/." is rejected, and the error names that path.
            Assert.False(api.SetNodeValue("Mann.Name", new DmDataType("x")));
            Assert.Contains("Mann.Name", api.GetLastError());
            // AppendSubNode reports failure as 0, which cannot be confused with a real index
            // because indices start at 1.
            Assert.Equal(0, api.AppendSubNode("ohne Wurzel"));
            Assert.Null(api.GetNodeValue("/.Gibt.Es.Nicht"));
            Assert.Contains("/.Gibt.Es.Nicht", api.GetLastError());

            // Content that is not a case fails to load and leaves a non-empty reason.
            Assert.False(api.LoadTaxFile(WriteFile("kaputt.dmt", "kein Steuerfall")));
            Assert.False(string.IsNullOrEmpty(api.GetLastError()));
            // A DMApi that neither created nor loaded a case cannot save.
            Assert.False(new DMApi(BaseDir, SchemaType.ESt).SaveTaxFile(Path.Combine(_dir, "ohne.dmt")));
        }

        [Fact]
        public void InstanceAnswersFromTheCase()
        {
            // The schema sets the year 2025. CalculateModelChunk succeeds with it but fails with
            // the ESt schema from Daten.
            var dmi = NewInstance(WriteFile("jahr.schema", "Jahr=2025\nDumpLog=1\n"));
            Assert.Equal(2025, dmi.getDefaultYear(3));
            // A two-digit year gets a century (19 becomes 2019), while a four-digit year passes
            // through unchanged.
            Assert.Equal(2019, dmi.getYearWithCentury(19));
            Assert.Equal(1999, dmi.getYearWithCentury(1999));
            Assert.True(dmi.CalculateModelChunk());
            Assert.False(NewInstance(Path.Combine("Daten", "ESt.schema")).CalculateModelChunk());

            dmi.SetNodeValue("/.Mann.Name", new DmDataType("Mustermann"));
            dmi.SetNodeValue("/.Mann.Alter", new DmDataType(40L));
            // A handle identifies a node: it is non-zero for an existing node, unchanged when the
            // value changes, different for another node, and 0 for a path that does not exist.
            long handle = dmi.GetNodeHandle("/.Mann.Name");
            Assert.NotEqual(0, handle);
            dmi.SetNodeValue("/.Mann.Name", new DmDataType("Musterfrau"));
            Assert.Equal(handle, dmi.GetNodeHandle("/.Mann.Name"));
            Assert.NotEqual(handle, dmi.GetNodeHandle("/.Mann.Alter"));
            Assert.Equal(0, dmi.GetNodeHandle("/.Frau"));
            // GetNodeValues returns a dictionary keyed by the requested paths, holding their
            // current values.
            Assert.Equal(new Dictionary<string, DmDataType> { { "/.Mann.Name", new DmDataType("Musterfrau") }, { "/.Mann.Alter", new DmDataType(40L) } },
                dmi.GetNodeValues(new List<string> { "/.Mann.Name", "/.Mann.Alter" }));

            // RootNode makes a bare name such as Name resolve under /.Mann, and an absolute path
            // works even with an empty context.
            var ctx = new EvalContext { RootNode = "/.Mann" };
            ctx.addVariable("person", new DmDataType("Mann"));
            Assert.Equal(new DmDataType("Musterfrau"), dmi.Evaluate("Name", ctx));
            Assert.Equal(new DmDataType(40L), dmi.Evaluate("/.Mann.Alter", new EvalContext()));
            Assert.Equal(new DmDataType("Mann"), dmi.Evaluate("person", ctx));
            // A typed literal keeps all the text after the type word, inner spaces included.
            Assert.Equal(new DmDataType("Karl Mustermann"), dmi.Evaluate("STRING Karl Mustermann", ctx));
            // An unknown name yields INVALID, not null or an exception.
            Assert.Equal(DmDataType.Types.INVALID, dmi.Evaluate("unbekannt", ctx).getType());
            // The list is split on commas and each part is evaluated in the context, giving in
            // order a literal, a relative node and a variable.
            Assert.Equal(new DmDataType(new DmDataType(5L), new DmDataType(40L), new DmDataType("Mann")),
                dmi.containerFromParamList("INT 5, Alter, person", ctx));

            // A node written in memory is not clean, and neither is a missing one; writing the
            // file marks the written node clean.
            Assert.False(dmi.isNodeClean("/.Mann.Name"));
            Assert.False(dmi.isNodeClean("/.Frau"));
            Assert.True(dmi.WriteDataFile(Path.Combine(_dir, "sauber.dmt")));
            Assert.True(dmi.isNodeClean("/.Mann.Name"));
            // NewFile empties the case: values read back as null and handles as 0.
            Assert.True(dmi.NewFile());
            Assert.Null(dmi.GetNodeValue("/.Mann.Name"));
            Assert.Equal(0, dmi.GetNodeHandle("/.Mann"));
            // Reading the saved file restores the value and its clean state.
            Assert.True(dmi.ReadDataFile(Path.Combine(_dir, "sauber.dmt")));
            Assert.True(dmi.isNodeClean("/.Mann.Name"));
            Assert.Equal(new DmDataType("Musterfrau"), dmi.GetNodeValue("/.Mann.Name"));
            dmi.Dispose();
        }
    }
}
