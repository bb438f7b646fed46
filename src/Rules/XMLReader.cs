/*
 * Loads rule data text and declares the parse state the XML reader keeps for each file and each
 * open element. ReadFileToText looks under the Unity persistent data path first. If the file is
 * not there, it falls back to a TextAsset fetched and released through the AssetManager singleton.
 * The nested classes hold that state: one FileScope per opened file with its text, read cursor,
 * stack of open element scopes and collected records, pooled RecordScope entries for open
 * elements, and RecordDesc/ElementDesc tables, cached per type, that map XML names onto reflected
 * members. ReportFileError prints a located message with nearby source lines, and ReadXmlFile
 * wraps a whole synchronous read that must yield one record.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;
using TalviNia;
using common.x;

namespace Rules
{
    public partial class XMLReader
    {
        /// <summary>
        /// Read-only pass-through to RulesManager.RULES_DATA_DIRECTORY, evaluated on every access.
        /// </summary>
        static public string XML_DATA_DIRECTORY { get { return RulesManager.RULES_DATA_DIRECTORY; } }

        /// <summary>
        /// Returns the file's text or an empty string. success turns false only when a
        /// FileNotFoundException escapes the read, so when the asset fallback finds no TextAsset it
        /// returns empty with success still true.
        /// </summary>
        public static string ReadFileToText(string filename, out bool success)
        {
            success = true;
            try
            {
                // A copy under persistentDataPath is read in preference to the bundled asset of
                // the same name.
                if (System.IO.File.Exists(UnityEngine.Application.persistentDataPath + "/" + filename))
                {
                    System.IO.TextReader textReader = new System.IO.StreamReader(UnityEngine.Application.persistentDataPath + "/" + filename);
                    string result = textReader.ReadToEnd();
                    textReader.Close();
                    return result;
                }
                else
                {
                    // Asset lookups use names without the extension: "rules/units.xml" becomes
                    // "rules/units", split into name "units" and path "rules/". The check i > 0
                    // leaves a name that begins with ".xml" unchanged.
                    int i = filename.LastIndexOf(".xml");
                    if (i > 0)
                        filename = filename.Substring(0, i);
                    string name = System.IO.Path.GetFileName(filename);
                    string path = System.IO.Path.GetDirectoryName(filename) + "/";
                    UnityEngine.Object unityObject = Singleton<AssetManager>.Instance.GetAsset(name, path);
                    UnityEngine.TextAsset textAsset = unityObject as UnityEngine.TextAsset;
                    string result = string.Empty;
                    // Prefer the asset's text; if that is empty, the raw bytes are decoded with
                    // the platform default encoding instead.
                    if (textAsset != null && textAsset.text != null)
                        result = textAsset.text;
                    if (result == string.Empty && textAsset != null)
                        result = System.Text.Encoding.Default.GetString(textAsset.bytes);
                    // The asset is released as soon as its text has been taken into result.
                    Singleton<AssetManager>.Instance.UnloadAsset(name, path);
                    return result;
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                success = false;
                return string.Empty;
            }
        }
    }
}

namespace Rules
{
    partial class XMLReader
    {
        /// <summary>
        /// Root container for each file: the shared root scope points its record at one of these,
        /// and its "record" element adds through the list's Add method, so top-level elements end
        /// up in records.
        /// </summary>
        class Results
        {
            [XmlElement("record")]
            public List<object> records = new List<object>();
        }

        /// <summary>
        /// Per-file parse state: offset is the read cursor into text and size is its length.
        /// recordStack holds the open element scopes with the shared root scope at index 0, and
        /// parentFS links an included file to the file that included it. The elapsed fields add up
        /// milliseconds across the pauses while included files are being read.
        /// </summary>
        class FileScope
        {
            public System.DateTime readStart;
            public double readElapsed;
            public System.DateTime xmlStart;
            public double xmlElapsed;
            public System.DateTime postProcessStart;
            public double postProcessElapsed;
            public bool isPostProcessed;
            public string name;
            public string text;
            /// <summary>
            /// Stays -1 until AddFile sets it to the text length.
            /// </summary>
            public int size = -1;
            public int offset;
            public int errors;

            /// <summary>
            /// lastCopyChangeCount is the CopyChange.count snapshot taken when this file last
            /// became current; copyChangeCount sums the increases seen while it was current and is
            /// stamped on its GameData records during post-processing.
            /// </summary>
            public int lastCopyChangeCount;
            public int copyChangeCount;

            public List<RecordScope> recordStack = new List<RecordScope>();
            public Results results = new Results();
            public FileScope parentFS;
            /// <summary>
            /// Grows by the size of every file included beneath this one, directly or through
            /// nested includes.
            /// </summary>
            public int projectedOffset;
            public int projectedSize;
            public bool fileFound;
        }

        /// <summary>
        /// One open element during parsing, taken from recordScopePool. elementName stays null
        /// until the token after '&lt;' names the element, record is the object or value being
        /// filled, and containerValue is the collection that receives record on close when the
        /// element goes through an Add method.
        /// </summary>
        class RecordScope
        {
            public string elementName;
            public object record;
            public RecordDesc recordDesc;
            public ElementDesc elementDesc;
            public object containerValue;
            public ScopeType scopeType;

            public enum ScopeType
            {
                RECORD,
                INCLUDEFILE,
                CONTAINER,
            }

            public static RecordScope Create()
            {
                RecordScope rs = new RecordScope();
                return rs;
            }

            /// <summary>
            /// Pool reset hook: every field is cleared so a reused scope starts like a new one,
            /// with scopeType back to RECORD.
            /// </summary>
            public static void Clear(RecordScope rs)
            {
                rs.elementName = null;
                rs.record = null;
                rs.recordDesc = null;
                rs.elementDesc = null;
                rs.containerValue = null;
                rs.scopeType = ScopeType.RECORD;
            }
        }

        /// <summary>
        /// How one XML name maps to a member. elementType is the type built for the element: the
        /// member's own type for a plain member, or the Add parameter or XmlArrayItem type for
        /// collection items. childElementsByName holds item names that may appear nested inside the
        /// member's element.
        /// </summary>
        class ElementDesc
        {
            public ReflectionCache.MemberEntry member;
            public ReflectionCache.TypeEntry memberType;
            public ReflectionCache.MethodEntry addMethod; // method of memberType class ( needed in case this is a container )
            public Type elementType;
            public XDictionary<string, ElementDesc> childElementsByName;
        }

        /// <summary>
        /// Name table for one C# type, keyed by member name, XmlElement name and XmlArrayItem name.
        /// </summary>
        class RecordDesc
        {
            public ReflectionCache.TypeEntry typeEntry;
            public XDictionary<string, ElementDesc> elementByName = new XDictionary<string, ElementDesc>(30); // mapping of element or attribute
        }

        private IPool<RecordScope> recordScopePool;
        private List<FileScope> fileScopes = new List<FileScope>();
        /// <summary>
        /// Index into fileScopes of the file being parsed; -1 before the first AddFile and again
        /// once the root file has been finished.
        /// </summary>
        private int currentFile = -1;
        private Results results = new Results();
        /// <summary>
        /// Lets AddRecordDesc reflect each type only once per reader.
        /// </summary>
        private XDictionary<Type, RecordDesc> recordDescByType = new XDictionary<Type, RecordDesc>(100);

        /// <summary>
        /// Counts the error on fs and sends it through the RulesManager error callback as
        /// name:line:column. It then prints the source lines before the error position, a caret
        /// drawn under the column, and the lines after it. Columns use the same four-space tab
        /// width as GetLines, so the caret lines up with the printed text.
        /// </summary>
        private void ReportFileError(FileScope fs, int previousOffset, string str)
        {
            fs.errors++;
            int lineNumber = GetLineNumber(fs.text, previousOffset);
            int charNumber = GetCharacterNumber(fs.text, previousOffset);
            RulesManager.instance.callbacks.Error(string.Format("XMLRead Error: {0}:{1}:{2} - {3}", fs.name, lineNumber, charNumber, str));

            int numLines = 4; // 2 lines before and 1 line up to the error char and that line ( above caret with the TXMLError : message )
            int firstLine = RewindLines(fs.text, previousOffset, numLines - 1);
            List<string> lines = GetLines(fs.text, firstLine, numLines);

            // Steps back by the number of context lines so their labels count upward toward the
            // error line.
            lineNumber -= lines.Count;
            for (int i = 0; i < lines.Count; i++)
            {
                RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, lineNumber, lines[i]));
                lineNumber++;
            }
            RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented("^", charNumber)));
            RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented("|", charNumber)));
            RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented("+-- YOUR ERROR", charNumber)));
            RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, string.Empty, GetIndented(string.Empty, charNumber)));
            // Reads lines.Count + numLines lines from the same start and prints only those past
            // the ones already shown, which gives the lines below the caret.
            List<string> restOfErrorLine = GetLines(fs.text, firstLine, lines.Count + numLines);
            for (int i = lines.Count; i < restOfErrorLine.Count; i++)
            {
                RulesManager.instance.callbacks.Error(string.Format("{0}:{1,4} {2}", fs.name, lineNumber, restOfErrorLine[i]));
                lineNumber++;
            }
            RulesManager.instance.callbacks.Error(string.Format("XMLRead Error:"));
        }

        /// <summary>
        /// Reads filename with T as the only root type. It returns default(T) when nothing was
        /// read, throws when more than one record was read, and otherwise casts the single record,
        /// which throws if it is not a T.
        /// </summary>
        public static T ReadXmlFile<T>(string filename)
        {
            XMLReader xmlReader = new XMLReader();
            xmlReader.ReadXMLSynchronous(filename, new Type[1] { typeof(T) });

            List<object> records = xmlReader.GetResults();

            if (records.Count < 1)
                return default(T);

            if (records.Count > 1)
                throw new Exception("Expected a single GameData resource in xmlFile : " + filename);

            return (T)records[0];
        }
    }
}
