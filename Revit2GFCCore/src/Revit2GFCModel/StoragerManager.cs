/*
 * Keeps the add-in's values for one Revit document as a string-keyed dictionary. GetInstance
 * creates the instance for a document on first request, and the constructor loads that dictionary
 * from an extensible-storage entity on the project information. The Get and Set methods only read
 * and change the dictionary in memory, and nothing reaches the document until
 * WriteUniversalExtendData calls Write. Tables are flattened into rows of strings by Row,
 * TagFields, FloorFields and TransFields, and ParseTag and ParseFloor read them back at fixed
 * column offsets. Rows of per-model tables begin with the RevitData UniqueID, which
 * GroupByDocument uses to regroup them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Web.Script.Serialization;
using Autodesk.Revit.DB;
using Autodesk.Revit.DB.ExtensibleStorage;
using Revit2GFCCore.ElementTransformation;
using Revit2GFCModel.Floor;
using RevitExport.GMP;

namespace Revit2GFCModel
{
    /// <summary>
    /// The add-in's data kept in a document: check results, export choices and reports, project
    /// and floor settings, type mappings and visibility states. One instance per document holds
    /// the values (read from the document when it is first asked for); Set methods change the
    /// held values and WriteUniversalExtendData stores them all in the document, as one string
    /// field of an extensible-storage entity on the project information, so that a save writes
    /// them into the model file. Tables are stored as JSON lists of text rows.
    /// </summary>
    public class StoragerManager
    {
        /// <summary>
        /// Identifies the schema both when Read looks it up and when Write creates it, so changing
        /// it hides every value already stored in existing models.
        /// </summary>
        private static readonly Guid SchemaGuid = new Guid("6B3E2A91-4C7D-4F08-9E15-2D8A7C4B1F63");
        private const string SchemaName = "CostModelExtendData";
        private const string FieldName = "Data";

        /// <summary>
        /// Keys of the held dictionary and of the stored JSON object; Read finds values only by
        /// these exact names, so renaming a key loses what models already hold under it.
        /// </summary>
        private const string CheckResultKey = "CheckResult";
        private const string IgnoreCheckResultKey = "IgnoreCheckResult";
        private const string GraphicTableKey = "GraphicTable";
        private const string ProjectSetInfoKey = "ProjectSetInfo";
        private const string ExportElementDataKey = "ExportElementData";
        private const string ExportFloorDataKey = "ExportFloorData";
        private const string ExportReportDataKey = "ExportReportData";
        private const string ExportReportNumKey = "ExportReportNum";
        private const string SymbolVisibleTableKey = "SymbolVisibleTable";
        private const string FloorVisibleTableKey = "FloorVisibleTable";
        private const string NORMERIXTypeTableKey = "NORMERIXTypeTable";
        private const string ElementTransDataKey = "ElementTransData";
        private const string FloorsKey = "Floors";
        private const string IsFirstOpenKey = "IsFirstOpen";
        private const string IsSplitColumnKey = "IsSplitColumn";
        private const string FloorSplitSetValKey = "FloorSplitSetVal";
        private const string FloorTypeKey = "FloorType";
        private const string WallFaceSetValKey = "WallFaceSetVal";
        private const string FloorFaceSetValKey = "FloorFaceSetVal";

        /// <summary>
        /// Entries do not keep a Document alive, and lookups match the Document object by
        /// reference, so each open Document object gets its own instance.
        /// </summary>
        private static readonly ConditionalWeakTable<Document, StoragerManager> instances = new ConditionalWeakTable<Document, StoragerManager>();

        private readonly Document document;
        private readonly Dictionary<string, string> values;
        /// <summary>
        /// The serializer's default length limit is far smaller than int.MaxValue; raising it lets
        /// large tables and the whole stored object serialize and deserialize.
        /// </summary>
        private readonly JavaScriptSerializer serializer = new JavaScriptSerializer { MaxJsonLength = int.MaxValue };

        private StoragerManager(Document document)
        {
            this.document = document;
            // Values are read only here, so this instance does not see later changes made to the
            // stored entity by other code.
            values = Read();
        }

        public static StoragerManager GetInstance(Document document)
        {
            // The factory runs only when no instance is yet registered for this document; later
            // calls return the same instance and its held, possibly unwritten, values.
            return instances.GetValue(document, d => new StoragerManager(d));
        }

        #region check results

        public string GetCheckResult()
        {
            return Get(CheckResultKey);
        }

        public void SetCheckResult(string result)
        {
            values[CheckResultKey] = result;
        }

        public string GetIgnoreCheckResult()
        {
            return Get(IgnoreCheckResultKey);
        }

        public void SetIgnoreCheckResult(string result)
        {
            values[IgnoreCheckResultKey] = result;
        }

        /// <summary>
        /// Null when nothing is stored.
        /// </summary>
        public Dictionary<string, string> GetGraphicTable()
        {
            string json = Get(GraphicTableKey);
            // Each call deserializes a new dictionary, so editing the result changes nothing held
            // until SetGraphicTable is called with it.
            return json == null ? null : serializer.Deserialize<Dictionary<string, string>>(json);
        }

        public void SetGraphicTable(Dictionary<string, string> graphics)
        {
            values[GraphicTableKey] = serializer.Serialize(graphics);
        }

        #endregion

        #region export

        /// <summary>
        /// A copy of the stored project settings; null when nothing is stored.
        /// </summary>
        public IDictionary<string, string> GetProjectSetInfo()
        {
            string json = Get(ProjectSetInfoKey);
            return json == null ? null : serializer.Deserialize<Dictionary<string, string>>(json);
        }

        public void SetProjectSetInfo(IDictionary<string, string> projectInfo)
        {
            // Copied into a concrete Dictionary so the JSON has the same shape that
            // GetProjectSetInfo deserializes back into a Dictionary.
            values[ProjectSetInfoKey] = serializer.Serialize(new Dictionary<string, string>(projectInfo));
        }

        /// <summary>
        /// The export tree's check states by RevitData.UniqueID; null when nothing is stored.
        /// </summary>
        public Dictionary<int, HashSet<QCElementInfo>> GetExportElementData()
        {
            // Each row is [document id, category, detail name, tag name, tag id, tag system type
            // name, state], as written by SetExportElementData.
            List<string[]> rows = GetRows(ExportElementDataKey);
            if (rows == null)
            {
                return null;
            }
            Dictionary<int, HashSet<QCElementInfo>> data = new Dictionary<int, HashSet<QCElementInfo>>();
            foreach (string[] row in rows)
            {
                HashSet<QCElementInfo> infos;
                int docId = ParseInt(row[0]);
                if (!data.TryGetValue(docId, out infos))
                {
                    data[docId] = infos = new HashSet<QCElementInfo>(QCElementInfoComparer.Comparer);
                }
                // Rows with the same document id and category merge into one info, and rows with
                // the same detail name merge into one detail, so the nesting is rebuilt from flat
                // rows.
                QCElementInfo info = infos.FirstOrDefault(i => i.Category == row[1]);
                if (info == null)
                {
                    info = new QCElementInfo { Category = row[1] };
                    infos.Add(info);
                }
                QCElementDetail detail = info.Detail.FirstOrDefault(d => d.Name == row[2]);
                if (detail == null)
                {
                    detail = new QCElementDetail { Name = row[2] };
                    info.Detail.Add(detail);
                }
                // A repeated tag under the same detail keeps the state of its last row; for
                // example, a row ending "12", "Walls", "False" sets that tag's state to false.
                detail.Tag[ParseTag(row, 3)] = ParseBool(row[6]);
            }
            return data;
        }

        public void SetExportElementData(Dictionary<int, HashSet<QCElementInfo>> data)
        {
            // Writes one row per tag; an info without details or a detail without tags yields no
            // row and is absent after a reload.
            SetRows(ExportElementDataKey,
                from doc in data
                from info in doc.Value
                from detail in info.Detail
                from tag in detail.Tag
                select Row(new[] { Format(doc.Key), info.Category, detail.Name }, TagFields(tag.Key), new[] { Format(tag.Value) }));
        }

        /// <summary>
        /// The floors chosen in the last export; null when nothing is stored.
        /// </summary>
        public List<GFloor> GetExportFloorData()
        {
            // Floor rows start at column 0 with the six FloorFields columns: id, description,
            // elevation, height, first-floor flag and export flag.
            return GetRows(ExportFloorDataKey)?.Select(row => ParseFloor(row, 0)).ToList();
        }

        public void SetExportFloorData(List<GFloor> floors)
        {
            SetRows(ExportFloorDataKey, floors.Select(FloorFields));
        }

        public string GetExportReportData()
        {
            return Get(ExportReportDataKey);
        }

        public void SetExportReportData(string data)
        {
            values[ExportReportDataKey] = data;
        }

        public string GetExportReportNum()
        {
            return Get(ExportReportNumKey);
        }

        public void SetExportReportNum(string data)
        {
            values[ExportReportNumKey] = data;
        }

        #endregion

        #region settings kept by WriteUniversalExtendData

        /// <summary>
        /// True until the export settings have been confirmed and written.
        /// </summary>
        public bool GetIsFirstOpen()
        {
            // A missing value counts as a first open, so a model that has never been written
            // reports true.
            string value = Get(IsFirstOpenKey);
            return value == null || ParseBool(value);
        }

        public bool GetIsSplitColumn()
        {
            string value = Get(IsSplitColumnKey);
            // A missing value means no split.
            return value != null && ParseBool(value);
        }

        public double GetFloorSplitSetVal()
        {
            // ParseDouble turns a missing value into 0, and the two face getters below behave the
            // same way.
            return ParseDouble(Get(FloorSplitSetValKey));
        }

        public string GetFloorType()
        {
            // A missing value, or a null floor type written by WriteUniversalExtendData, comes
            // back as an empty string.
            return Get(FloorTypeKey) ?? "";
        }

        public double GetWallFaceSetVal()
        {
            return ParseDouble(Get(WallFaceSetValKey));
        }

        public double GetFloorFaceSetVal()
        {
            return ParseDouble(Get(FloorFaceSetValKey));
        }

        #endregion

        #region tables of the open model's RevitData

        /// <summary>
        /// Takes the cost-model types of the open model's family types.
        /// </summary>
        public void SetNORMERIXTypeTable()
        {
            // Stored rows are [UniqueID, tag name, tag id, system type name, type]; a null type is
            // stored as an empty string and so reads back as "" rather than null.
            SetDocumentRows(NORMERIXTypeTableKey, data => data.NORMERIXTypeTable.Select(item => Row(TagFields(item.Key), new[] { item.Value ?? "" })));
        }

        /// <summary>
        /// The visibility pane's type states by RevitData.UniqueID; null when nothing is stored.
        /// </summary>
        public Dictionary<int, Dictionary<FamilyTag, int>> GetSymbolVisibleTable()
        {
            List<string[]> rows = GetRows(SymbolVisibleTableKey);
            // Rows are [UniqueID, tag name, tag id, system type name, state], so the state is in
            // column 4.
            return rows == null ? null : GroupByDocument(rows, row => ParseTag(row, 1), row => ParseInt(row[4]), FamilyTagComparer.Comparer);
        }

        /// <summary>
        /// Takes the visibility pane's type states of the open model.
        /// </summary>
        public void SetSymbolVisibleTable()
        {
            SetDocumentRows(SymbolVisibleTableKey, data => data.VData.SymbolVisibleTable.Select(item => Row(TagFields(item.Key), new[] { Format(item.Value) })));
        }

        /// <summary>
        /// The visibility pane's floor states by RevitData.UniqueID; null when nothing is stored.
        /// </summary>
        public Dictionary<int, Dictionary<GFloor, int>> GetFloorVisibleTable()
        {
            List<string[]> rows = GetRows(FloorVisibleTableKey);
            // Rows are [UniqueID, six floor columns, state], so the floor starts at column 1 and
            // the state is in column 7.
            return rows == null ? null : GroupByDocument(rows, row => ParseFloor(row, 1), row => ParseInt(row[7]), GFloor.FloorComparer);
        }

        /// <summary>
        /// Takes the visibility pane's floor states of the open model.
        /// </summary>
        public void SetFloorVisibleTable()
        {
            SetDocumentRows(FloorVisibleTableKey, data => data.VData.FloorVisibleTable.Select(item => Row(FloorFields(item.Key), new[] { Format(item.Value) })));
        }

        #endregion

        /// <summary>
        /// Takes the open model's settings (first setup done, floor split, elevation type, face
        /// ranges) and, once the export settings have been confirmed, its type table, its
        /// confirmed type mappings, its project settings and its floors; then stores all held
        /// values in the document, inside a transaction of its own when none is open.
        /// </summary>
        public void WriteUniversalExtendData()
        {
            // The open model's settings are taken only when this instance's document is the one
            // RevitModel considers current; otherwise the held values are written unchanged.
            if (IsCurrentDocument())
            {
                RevitModel model = RevitModel.Current();
                // Format gives "True" or "False", which ParseBool in the getters reads back.
                values[IsFirstOpenKey] = Format(model.IsFirstSetProject);
                values[IsSplitColumnKey] = Format(model.BreakByFloor);
                values[FloorSplitSetValKey] = Format(model.FloorBelongValue);
                values[FloorTypeKey] = FloorModel.Current().CurFloorType;
                values[WallFaceSetValKey] = Format(model.WallRefValue);
                values[FloorFaceSetValKey] = Format(model.GroundRefValue);
                // Until the settings are confirmed, the tables below keep whatever values are
                // already held.
                if (!model.IsFirstSetProject)
                {
                    SetNORMERIXTypeTable();
                    // Only mappings marked IsTrans are stored, so GetElementTransData returns only
                    // confirmed mappings; rows are [UniqueID, three tag columns, category, type,
                    // grade, material, flag].
                    SetDocumentRows(ElementTransDataKey, data => data.ElementTransData.Where(item => item.Value.IsTrans)
                        .Select(item => Row(TagFields(item.Key), TransFields(item.Value))));
                    SetProjectSetInfo(model.ProjectInfoSettingTable);
                    SetRows(FloorsKey, GFloorManager.Instance().GFloors.Select(FloorFields));
                }
            }
            // Runs for every document, current or not, so pending Set calls are always stored.
            Write();
        }

        /// <summary>
        /// The stored cost-model types by RevitData.UniqueID (see SetNORMERIXTypeTable).
        /// </summary>
        internal Dictionary<int, Dictionary<FamilyTag, string>> GetNORMERIXTypeTable()
        {
            // Returns an empty table rather than null when nothing is stored, unlike the public
            // getters.
            return GroupByDocument(GetRows(NORMERIXTypeTableKey) ?? new List<string[]>(), row => ParseTag(row, 1), row => row[4], FamilyTagComparer.Comparer);
        }

        /// <summary>
        /// The stored confirmed type mappings by RevitData.UniqueID.
        /// </summary>
        internal Dictionary<int, Dictionary<FamilyTag, ElementTransInfo>> GetElementTransData()
        {
            return GroupByDocument(GetRows(ElementTransDataKey) ?? new List<string[]>(), row => ParseTag(row, 1), row => new ElementTransInfo
            {
                NormerixCategory = row[4],
                NormerixType = row[5],
                ConcGrade = row[6],
                OriginalMaterial = row[7],
                IsTrans = ParseBool(row[8])
            }, FamilyTagComparer.Comparer);
        }

        /// <summary>
        /// The floors of the last confirmed export settings; null when none are stored.
        /// </summary>
        internal List<GFloor> GetFloors()
        {
            return GetRows(FloorsKey)?.Select(row => ParseFloor(row, 0)).ToList();
        }

        private bool IsCurrentDocument()
        {
            Document current = RevitModel.Current().CurDocument;
            // A null current document, for example when no model is open, never matches.
            return current != null && current.Equals(document);
        }

        private string Get(string key)
        {
            string value;
            // A key held with a null value reads as missing, the same as an absent key.
            return values.TryGetValue(key, out value) ? value : null;
        }

        private List<string[]> GetRows(string key)
        {
            string json = Get(key);
            return json == null ? null : serializer.Deserialize<List<string[]>>(json);
        }

        private void SetRows(string key, IEnumerable<string[]> rows)
        {
            // ToList runs any lazy query now, so the stored rows reflect the model at the moment
            // of the Set call rather than at Write.
            values[key] = serializer.Serialize(rows.ToList());
        }

        /// <summary>
        /// Takes rows from each RevitData of the open model, each led by the data's UniqueID.
        /// </summary>
        private void SetDocumentRows(string key, Func<RevitData, IEnumerable<string[]>> rows)
        {
            if (IsCurrentDocument())
            {
                // Each row gets the UniqueID of the RevitData it came from as column 0, which
                // GroupByDocument and ParseTag(row, 1) rely on.
                SetRows(key, RevitModel.Current().RevitDataCollection.SelectMany(data => rows(data).Select(row => Row(new[] { Format(data.UniqueID) }, row))));
            }
        }

        /// <summary>
        /// Rows led by a RevitData.UniqueID, as key → value tables per UniqueID.
        /// </summary>
        private static Dictionary<int, Dictionary<TKey, TValue>> GroupByDocument<TKey, TValue>(List<string[]> rows, Func<string[], TKey> key,
            Func<string[], TValue> value, IEqualityComparer<TKey> comparer)
        {
            Dictionary<int, Dictionary<TKey, TValue>> table = new Dictionary<int, Dictionary<TKey, TValue>>();
            foreach (string[] row in rows)
            {
                Dictionary<TKey, TValue> items;
                int docId = ParseInt(row[0]);
                if (!table.TryGetValue(docId, out items))
                {
                    // Each per-UniqueID table uses the given comparer; rows with equal keys under
                    // the same UniqueID keep the value of the last row.
                    table[docId] = items = new Dictionary<TKey, TValue>(comparer);
                }
                items[key(row)] = value(row);
            }
            return table;
        }

        private Dictionary<string, string> Read()
        {
            Dictionary<string, string> stored = new Dictionary<string, string>();
            Element projectInfo = document.ProjectInformation;
            // Lookup returns null when the schema is not registered in the session, which is the
            // case before anything has been stored; an empty dictionary is returned then.
            Schema schema = Schema.Lookup(SchemaGuid);
            if (projectInfo == null || schema == null)
            {
                return stored;
            }
            Entity entity = projectInfo.GetEntity(schema);
            // GetEntity gives an invalid entity when the project information has no entity of this
            // schema.
            if (!entity.IsValid())
            {
                return stored;
            }
            string json = entity.Get<string>(FieldName);
            // An empty stored string yields an empty dictionary, and any other content must be a
            // JSON object of strings or deserialization throws.
            return string.IsNullOrEmpty(json) ? stored : serializer.Deserialize<Dictionary<string, string>>(json);
        }

        private void Write()
        {
            // Linked documents are never written; the method returns without storing anything.
            Element projectInfo = document.IsLinked ? null : document.ProjectInformation;
            if (projectInfo == null)
            {
                return;
            }
            // A new entity replaces the whole field each time, so all held values are written
            // together and keys removed from the dictionary disappear from the model.
            Entity entity = new Entity(Schema.Lookup(SchemaGuid) ?? CreateSchema());
            entity.Set<string>(FieldName, serializer.Serialize(values));
            // IsModifiable is true while a transaction is already open, and starting a second
            // transaction then would throw, so the entity is set within the caller's transaction.
            if (document.IsModifiable)
            {
                projectInfo.SetEntity(entity);
                return;
            }
            // The transaction name is the label that Revit's undo list shows for this change.
            using (Transaction transaction = new Transaction(document, "保存扩展数据"))
            {
                transaction.Start();
                projectInfo.SetEntity(entity);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Registers the schema in the session with public read and write access and a single
        /// string field holding the whole JSON object.
        /// </summary>
        private static Schema CreateSchema()
        {
            SchemaBuilder builder = new SchemaBuilder(SchemaGuid);
            builder.SetSchemaName(SchemaName);
            builder.SetReadAccessLevel(AccessLevel.Public);
            builder.SetWriteAccessLevel(AccessLevel.Public);
            builder.AddSimpleField(FieldName, typeof(string));
            return builder.Finish();
        }

        /// <summary>
        /// Concatenates the parts in order; for example, ["3"], ["A","12","B"] and ["True"] give
        /// ["3","A","12","B","True"].
        /// </summary>
        private static string[] Row(params string[][] parts)
        {
            return parts.SelectMany(part => part).ToArray();
        }

        private static string[] TagFields(FamilyTag tag)
        {
            return new[] { tag.Name, Format(tag.ID), tag.SystemTypeName };
        }

        private static FamilyTag ParseTag(string[] row, int start)
        {
            // Reads three columns from start, matching TagFields' order of name, id and system
            // type name.
            return new FamilyTag(row[start], ParseInt(row[start + 1]), row[start + 2]);
        }

        private static string[] FloorFields(GFloor floor)
        {
            return new[] { Format(floor.RevitId), floor.Description, Format(floor.Elevation), Format(floor.Height), Format(floor.FirstFloor), Format(floor.ExportElement) };
        }

        private static GFloor ParseFloor(string[] row, int start)
        {
            // The constructor takes the first four columns, and the two flags are set afterwards
            // from columns start+4 and start+5, mirroring FloorFields.
            GFloor floor = new GFloor(ParseInt(row[start]), row[start + 1], ParseDouble(row[start + 2]), ParseDouble(row[start + 3]));
            floor.FirstFloor = ParseBool(row[start + 4]);
            floor.ExportElement = ParseBool(row[start + 5]);
            return floor;
        }

        private static string[] TransFields(ElementTransInfo info)
        {
            return new[] { info.NormerixCategory ?? "", info.NormerixType ?? "", info.ConcGrade ?? "", info.OriginalMaterial ?? "", Format(info.IsTrans) };
        }

        private static string Format(IConvertible value)
        {
            // Invariant culture keeps numbers such as 2.5 as "2.5" on any system locale, so the
            // parse methods below read them back unchanged.
            return value.ToString(CultureInfo.InvariantCulture);
        }

        private static int ParseInt(string value)
        {
            // Throws on malformed or missing text, so a damaged row stops the whole read.
            return int.Parse(value, CultureInfo.InvariantCulture);
        }

        private static double ParseDouble(string value)
        {
            // A null value becomes 0; malformed text still throws.
            return value == null ? 0 : double.Parse(value, CultureInfo.InvariantCulture);
        }

        private static bool ParseBool(string value)
        {
            // Accepts "True" or "False" in any letter case and throws on other text or null.
            return bool.Parse(value);
        }
    }
}
