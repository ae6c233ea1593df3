// Stand-in for the native data-manager engine that LanriLin (LanriLin.DMDotNet) wraps; the
// engine itself cannot be had here. It keeps a tax case as a tree of nodes addressed by paths such
// as "/.Mann.Eink.EinkVV.EinkVV.1.Strasse", each with a DmDataType value and named metadata, reads
// and writes it as a data file and runs import scripts of lines "path = expression". Native types
// have no .NET namespace, so these types stand in the global namespace.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using DmDotNetCS;

/// <summary>
/// What a schema file tells: the tax year and the dump-log switch, as lines "Jahr=2025" and "DumpLog=0".
/// </summary>
public class DMSchemaContext
{
    readonly int m_year;
    readonly int m_dumpLog;

    internal DMSchemaContext(int year, int dumpLog)
    {
        m_year = year;
        m_dumpLog = dumpLog;
    }

    /// <summary>
    /// The schema's tax year, whatever the month.
    /// </summary>
    public int getDefaultYear(ushort month)
    {
        return m_year;
    }

    /// <summary>
    /// A two-digit year takes the century of the schema's tax year.
    /// </summary>
    public int getYearWithCentury(ushort year)
    {
        return year < 100 ? m_year - m_year % 100 + year : year;
    }

    public int getDumpLog()
    {
        return m_dumpLog;
    }
}

/// <summary>
/// What the sessions of one schema share.
/// </summary>
public class DMSharedSessionData
{
    internal DMSchemaContext SchemaContext;
}

/// <summary>
/// The global variables of a session factory; the bridge only hands them on.
/// </summary>
public class DMIVariable
{
}

/// <summary>
/// One node of a tax case. Its handle stays the same for the node's life.
/// </summary>
public class Node
{
    internal readonly string Name;
    internal readonly List<Node> Children = new List<Node>();
    internal readonly Dictionary<string, DmDataType> MetaData = new Dictionary<string, DmDataType>();
    internal DmDataType Value;
    internal bool Clean;
    readonly int m_handle;

    internal Node(string name, int handle)
    {
        Name = name;
        m_handle = handle;
    }

    public long ToInt64()
    {
        return m_handle;
    }

    internal IEnumerable<KeyValuePair<string, Node>> WithPaths(string path)
    {
        yield return new KeyValuePair<string, Node>(path, this);
        foreach (Node child in Children)
        {
            foreach (var pair in child.WithPaths(path.TrimEnd('.') + "." + child.Name))
            {
                yield return pair;
            }
        }
    }
}

/// <summary>
/// One open tax case.
/// </summary>
public class DataManager
{
    internal readonly DMSchemaContext SchemaContext;
    internal Node Root;
    internal int LastHandle;

    internal DataManager(DMSchemaContext schemaContext)
    {
        SchemaContext = schemaContext;
        Root = new Node("", ++LastHandle) { Clean = true };
    }

    /// <summary>
    /// Finds the node of an absolute path; with create, missing nodes on the way are added.
    /// </summary>
    internal Node Find(string path, bool create)
    {
        if (path == null || !path.StartsWith("/"))
        {
            if (create)
            {
                throw new ArgumentException(string.Format("Ungültiger Knotenpfad <{0}>", path));
            }
            return null;
        }

        Node node = Root;
        foreach (string name in path.Substring(1).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
        {
            Node child = node.Children.FirstOrDefault(c => c.Name == name);
            if (child == null)
            {
                if (!create)
                {
                    return null;
                }
                child = new Node(name, ++LastHandle);
                node.Children.Add(child);
            }
            node = child;
        }
        return node;
    }

    internal void MarkAllClean()
    {
        foreach (var pair in Root.WithPaths("/"))
        {
            pair.Value.Clean = true;
        }
    }
}

/// <summary>
/// One node as the data file holds it.
/// </summary>
[DataContract(Name = "Knoten", Namespace = "")]
class NodeRecord
{
    [DataMember(Order = 1)] public string Pfad;
    [DataMember(Order = 2)] public DmDataType Wert;
    [DataMember(Order = 3)] public Dictionary<string, DmDataType> Metadaten;
}

/// <summary>
/// Evaluates expressions: a variable of the context, a typed literal such as "INT 5", or a node
/// path, absolute or relative to the context's root node. Anything else is INVALID.
/// </summary>
public class DMInterpreter : IDisposable
{
    public DMInterpreter(DMSchemaContext schemaContext)
    {
    }

    public DmDataType evaluate(string expression, EvalContext ctx, Func<string, Node> getNode)
    {
        string expr = expression.Trim();
        DmDataType value;
        if (ctx != null && ctx.Variables.TryGetValue(expr, out value))
        {
            return value;
        }

        DmDataType.Types type;
        string[] parts = expr.Split(new[] { ' ' }, 2);
        if (parts.Length == 2 && char.IsLetter(parts[0][0]) && Enum.TryParse(parts[0], out type))
        {
            return DmDataType.convert(DmDataType.GetValue(expr), type);
        }

        string path = expr.StartsWith("/") ? expr : (ctx == null ? "/" : ctx.RootNode).TrimEnd('.') + "." + expr;
        Node node = getNode(path);
        return node != null && node.Value != null ? node.Value : new DmDataType();
    }

    public DmDataType containerFromParamList(string expression, EvalContext ctx, Func<string, Node> getNode)
    {
        DmDataType container = new DmDataType();
        container.initContainer();
        foreach (string item in expression.Split(','))
        {
            container.addToContainer(evaluate(item, ctx, getNode));
        }
        return container;
    }

    public void Dispose()
    {
    }
}

/// <summary>
/// The engine's entry point. Failures throw, with the reason in the message.
/// </summary>
public class DataManagerAPI
{
    static readonly DataManagerAPI s_instance = new DataManagerAPI();

    public static DataManagerAPI Instance()
    {
        return s_instance;
    }

    /// <summary>
    /// Reads a schema file; null when it is missing or holds no valid tax year.
    /// </summary>
    public DMSharedSessionData initSchema(string baseDir, string schemaFileName)
    {
        string file = Path.Combine(baseDir, schemaFileName);
        if (!File.Exists(file))
        {
            return null;
        }

        var settings = File.ReadAllLines(file).Select(l => l.Split(new[] { '=' }, 2)).Where(p => p.Length == 2)
            .ToDictionary(p => p[0].Trim(), p => p[1].Trim());
        int year, dumpLog = 0;
        string text;
        if (!settings.TryGetValue("Jahr", out text) || !int.TryParse(text, out year)
            || (settings.TryGetValue("DumpLog", out text) && !int.TryParse(text, out dumpLog)))
        {
            return null;
        }
        return new DMSharedSessionData { SchemaContext = new DMSchemaContext(year, dumpLog) };
    }

    public DataManager createDataManager(DMSharedSessionData sharedData, DMIVariable globalVars)
    {
        if (sharedData == null)
        {
            throw new InvalidOperationException("Es ist kein Schema geladen");
        }
        return new DataManager(sharedData.SchemaContext);
    }

    public void deleteDataManager(DataManager dm)
    {
        dm.Root = null;
    }

    public DMSchemaContext getSchemaContext(DataManager dm)
    {
        return dm.SchemaContext;
    }

    public void NewFile(DataManager dm)
    {
        dm.Root = new Node("", ++dm.LastHandle) { Clean = true };
    }

    public bool isClean(Node node)
    {
        return node.Clean;
    }

    public Node getNode(DataManager dm, string path)
    {
        return dm.Find(path, false);
    }

    /// <summary>
    /// A node without a value gives INVALID.
    /// </summary>
    public DmDataType getNodeValue(Node node)
    {
        return node.Value ?? new DmDataType();
    }

    public Node setNodeValue(DataManager dm, string path, DmDataType value)
    {
        Node node = dm.Find(path, true);
        node.Value = value;
        node.Clean = false;
        return node;
    }

    public DmDataType getMetaData(DataManager dm, string path, string metaName)
    {
        Node node = dm.Find(path, false);
        DmDataType value;
        return node != null && node.MetaData.TryGetValue(metaName, out value) ? value : null;
    }

    public Node setMetaData(DataManager dm, string path, string metaName, DmDataType value)
    {
        Node node = dm.Find(path, true);
        node.MetaData[metaName] = value;
        node.Clean = false;
        return node;
    }

    /// <summary>
    /// Adds the child numbered one above the highest numbered child and returns its number.
    /// </summary>
    public int appendSubNode(DataManager dm, string path)
    {
        Node node = dm.Find(path, true);
        int number;
        int next = node.Children.Select(c => int.TryParse(c.Name, out number) ? number : 0).DefaultIfEmpty(0).Max() + 1;
        node.Children.Add(new Node(next.ToString(), ++dm.LastHandle));
        node.Clean = false;
        return next;
    }

    public int getChildrenCount(DataManager dm, string path)
    {
        Node node = dm.Find(path, false);
        return node == null ? 0 : node.Children.Count;
    }

    static DataContractSerializer Serializer()
    {
        return new DataContractSerializer(typeof(List<NodeRecord>));
    }

    /// <summary>
    /// Replaces the case with the file's nodes, values and metadata.
    /// </summary>
    public void ReadDataFile(DataManager dm, string fileName)
    {
        List<NodeRecord> records;
        using (var stream = File.OpenRead(fileName))
        {
            records = (List<NodeRecord>)Serializer().ReadObject(stream);
        }

        NewFile(dm);
        foreach (NodeRecord record in records)
        {
            Node node = dm.Find(record.Pfad, true);
            node.Value = record.Wert;
            foreach (var meta in record.Metadaten)
            {
                node.MetaData[meta.Key] = meta.Value;
            }
        }
        dm.MarkAllClean();
    }

    public void WriteDataFile(DataManager dm, string fileName)
    {
        var records = dm.Root.WithPaths("/")
            .Select(p => new NodeRecord { Pfad = p.Key, Wert = p.Value.Value, Metadaten = p.Value.MetaData }).ToList();
        using (var stream = File.Create(fileName))
        {
            Serializer().WriteObject(stream, records);
        }
        dm.MarkAllClean();
    }

    /// <summary>
    /// Runs a script of lines "path = expression" over the case; the parameter is the variable "param".
    /// </summary>
    public void CallImportScript(DataManager dm, string fileName, DmDataType param)
    {
        var ctx = new EvalContext();
        if (param != null)
        {
            ctx.addVariable("param", param);
        }

        using (var interpreter = new DMInterpreter(dm.SchemaContext))
        {
            foreach (string line in File.ReadAllLines(fileName).Where(l => l.Trim().Length > 0))
            {
                string[] parts = line.Split(new[] { '=' }, 2);
                if (parts.Length < 2)
                {
                    throw new FormatException(string.Format("Keine Zuweisung im Skript <{0}>: {1}", fileName, line));
                }
                setNodeValue(dm, parts[0].Trim(), interpreter.evaluate(parts[1], ctx, path => getNode(dm, path)));
            }
        }
    }

    public void ImportDataFile(DataManager dm, string fileName, string convertScript)
    {
        ReadDataFile(dm, fileName);
        CallImportScript(dm, convertScript, null);
    }
}

public static class HashMapHelpers
{
    public static unsafe void FreeNativeBuffer(void* buffer)
    {
        if (buffer != null)
        {
            Marshal.FreeHGlobal((IntPtr)buffer);
        }
    }
}
