/*
 * Loads the model's sub-keyword table into ProfessionItem rows, grouped by a profession parsed
 * from each type name, for the view to edit. It also attaches each profession's comma-joined
 * system keywords and keeps the SubKeyword section of Keywords.xml under the work path as a
 * baseline. Updata writes the edited rows back into the shared RevitModel.Current() tables and
 * works out which Revit keywords differ from that baseline. It then merges those keywords into the
 * element keyword table. Export runs Updata and then WriteXML; Import and Reset run ReadXml to
 * replace the model tables from a file, then UpdataViewModel to refresh the existing rows in
 * place. Apart from the rows and the baseline, all state lives in the RevitModel singleton, so
 * each command's order of calls decides what the file and the view see.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Revit2GFCControls.ElementTransRule.Models;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using Revit2GFCCore.ElementTransformation;
using Revit2GFCModel;
using System.Collections.ObjectModel;
using System.Xml;
using Revit2GFCCore;

namespace Revit2GFCControls.ElementTransRule.ViewModels
{
    /// <summary>
    /// 构件转换规则的viewmodel
    /// </summary>
    public class TransRuleViewModel : NotificationObject
    {
        /// <summary>
        /// Each command is built in the constructor from a parameterless handler with no CanExecute
        /// predicate, so the view can run it at any time.
        /// </summary>
        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand ResetCommand { get; set; }

        /// <summary>
        /// ReadData assigns this field directly, so the initial collection is built without a
        /// change notification; only a later assignment through the property notifies the view.
        /// </summary>
        private ObservableCollection<ProfessionItem> professionItems;

        /// <summary>
        /// 各专业对应的关键字
        /// </summary>
        public ObservableCollection<ProfessionItem> ProfessionItems
        {
            get => professionItems;
            set
            {
                professionItems = value;
                // The property name is passed as a literal string, so renaming the property means
                // updating this text as well.
                RaisePropertyChanged("ProfessionItems");
            }
        }

        //原始的关键字表
        private HashSet<SubKeywordConfig> OriginalSubKeywords =
            new HashSet<SubKeywordConfig>(SubKeywordConfigComparer.Comparer);

        /// <summary>
        /// Construction is not passive: ReadData runs here, reading the model singleton and, if it
        /// exists, Keywords.xml from the work path. A malformed file makes the constructor throw.
        /// </summary>
        public TransRuleViewModel()
        {
            ExportCommand = new DelegateCommand(ExportCommandExecute);
            ImportCommand = new DelegateCommand(ImportCommandExecute);
            ResetCommand = new DelegateCommand(ResetCommandExecute);
            ReadData();
        }

        /// <summary>
        /// Only an exact match of one of the four abbreviations returns a name, for example "Elec"
        /// gives "Electrical". Any other text returns the empty string, which callers treat as a
        /// signal to ask ElementTransformator instead.
        /// </summary>
        private string GetProfession(string professionAbbr)
        {
            var profession = "";
            switch (professionAbbr)
            {
                case "PS":
                    profession = "Plumbing_Sanitary";
                    break;
                case "ACMV":
                    profession = "ACMV";
                    break;
                case "Elec":
                    profession = "Electrical";
                    break;
                case "Fire":
                    profession = "Fire Service";
                    break;
            }

            return profession;
        }

        /// <summary>
        /// 将关键字表格的数据绑定到控件上
        /// </summary>
        private void ReadData()
        {
            // The rows are rebuilt from the model's sub-keyword table on every construction.
            // Professions are appended in the order their first type appears in that table.
            professionItems = new ObservableCollection<ProfessionItem>();
            foreach (var subKeywordConfig in RevitModel.Current().SubKeywordTable)
            {
                var profession = "";
                var keyType = subKeywordConfig.NORMERIXType;
                // The profession is taken from after the last ASCII bracket, or the last
                // full-width one if there is none. For example, "Pipe (PS)" gives "PS)", which is
                // trimmed to "PS" and maps to "Plumbing_Sanitary". A type with no bracket keeps
                // the empty profession, so all such types gather under one row with an empty name.
                var leftIndex = keyType.LastIndexOf("(");
                if (leftIndex == -1)
                {
                    leftIndex = keyType.LastIndexOf("（");
                }

                if (leftIndex != -1)
                {
                    // Everything after the bracket is kept and only trailing brackets are trimmed.
                    // So "X (PS) Y" leaves "PS) Y", which GetProfession does not match, and the
                    // fallback below decides the profession.
                    var professionAbbr = keyType.Substring(leftIndex + 1);
                    professionAbbr = professionAbbr.TrimEnd(')', '）');
                    profession = GetProfession(professionAbbr);
                    if (string.IsNullOrEmpty(profession))
                    {
                        // The fallback result is used as it is; if it is also empty, the type
                        // joins the empty-named row.
                        profession = ElementTransformator.GetProfessionByArbitraryNormerixType(keyType);
                    }
                }


                // Rows are matched by profession name using string CompareTo, which is
                // culture-sensitive, and the first equal row wins.
                ProfessionItem professionItem = null;
                foreach (var item in professionItems)
                {
                    if (item.ProfessionName.CompareTo(profession) == 0)
                    {
                        professionItem = item;
                        break;
                    }
                }

                if (professionItem == null)
                {
                    professionItem = new ProfessionItem();
                    professionItem.ProfessionName = profession;

                    professionItems.Add(professionItem);
                }

                //将关键字转换为关键字对形式
                var pairs = new ObservableCollection<TransPair>();
                // Every keyword pair becomes a TransPair. Only names listed in EditWords are made
                // editable; every other pair keeps TransPair's default read-only setting.
                foreach (var pair in subKeywordConfig.Keywords)
                {
                    var pair1 = new TransPair(pair.Key, pair.Value);
                    if (subKeywordConfig.EditWords.Contains(pair.Key))
                    {
                        pair1.IsNameReadOnly = false;
                    }

                    pairs.Add(pair1);
                }

                //GQI构件类别信息
                var normeRixTypeItem = new NORMERIXTypeItem(keyType, pairs);
                // One type row is appended for each table entry, without checking whether the row
                // already holds the same type.
                professionItem.NormerixItems.Add(normeRixTypeItem);
            }

            // Professions in the keyword table that have no matching row are skipped. Because
            // Updata rebuilds the profession table only from rows, such professions are dropped on
            // the next update.
            foreach (var profession in RevitModel.Current().ProfessionKeywordTable)
            {
                ProfessionItem professionItem = null;
                foreach (var item in professionItems)
                {
                    if (item.ProfessionName.CompareTo(profession.Profession) == 0)
                    {
                        professionItem = item;
                        break;
                    }
                }

                // The keywords are joined with commas and the trailing comma is trimmed, so "A"
                // and "B" give "A,B". If two entries name the same profession, the later one
                // overwrites the row's SystemKeyword.
                var professionKeys = "";
                if (professionItem != null)
                {
                    foreach (var keyword in profession.Keywords)
                    {
                        professionKeys += keyword + ",";
                    }
                }

                professionKeys = professionKeys.TrimEnd(',');
                if (professionItem != null) professionItem.SystemKeyword = professionKeys;
            }

            #region 读取用户自定义的文件

            // Only the SubKeyword section of this file feeds the baseline. If the file is absent,
            // the method returns with an empty baseline, and Updata then treats every pair as new.
            XmlDocument doc = new XmlDocument();
            string fileFullPath = Global.Current().WorkPath + @"\Keywords.xml";
            if (!File.Exists(fileFullPath)) return;
            doc.Load(fileFullPath);
            var nodeList = doc.SelectNodes("KeywordConfig/SubKeyword/KeyNode");
            if (nodeList != null && nodeList.Count > 0)
            {
                foreach (var obj in nodeList)
                {
                    var keyNodeElement = obj as XmlElement;
                    if (keyNodeElement == null)
                    {
                        continue;
                    }

                    SubKeywordConfig keyConfig = new SubKeywordConfig();
                    XmlNodeList valueNodeNodeList = keyNodeElement.ChildNodes;
                    // A KeyNode without a value attribute makes this lookup throw, which aborts
                    // construction.
                    String keyType = keyNodeElement.Attributes["value"].Value;
                    keyConfig.NORMERIXType = keyType;
                    if (valueNodeNodeList != null && valueNodeNodeList.Count > 0)
                    {
                        foreach (var keyObj in valueNodeNodeList)
                        {
                            XmlElement valueNodeElement = keyObj as XmlElement;
                            if (valueNodeElement == null)
                            {
                                continue;
                            }

                            String strNameKeyWord = valueNodeElement.Attributes["value"].Value;
                            String strSystemKeyValue = valueNodeElement.Attributes["key"].Value;
                            // If a name repeats within one KeyNode, the first pair is kept. The
                            // IsEditable attribute counts by its presence alone, whatever its
                            // value.
                            if (!keyConfig.Keywords.ContainsKey(strNameKeyWord))
                            {
                                keyConfig.Keywords.Add(strNameKeyWord, strSystemKeyValue);
                                if (valueNodeElement.HasAttribute("IsEditable"))
                                {
                                    keyConfig.EditWords.Add(strNameKeyWord);
                                }
                            }
                        }
                    }

                    // An entry that the comparer judges equal to one already held is skipped, so
                    // the first such entry in the file stays in the baseline.
                    if (OriginalSubKeywords.Contains(keyConfig))
                    {
                        continue;
                    }

                    OriginalSubKeywords.Add(keyConfig);
                }
            }
            #endregion
        }

        /// <summary>
        /// 获取GLDType对应的关键字组
        /// </summary>
        /// <param name="normerixType"></param>
        /// <returns></returns>
        private SubKeywordConfig GetSubKeyword(string normerixType, HashSet<SubKeywordConfig> keywordTable)
        {
            // Scans the set in its enumeration order and returns the first entry whose type
            // compares equal, or null if there is none.
            foreach (var subkeyword in keywordTable)
            {
                if (subkeyword.NORMERIXType.CompareTo(normerixType) == 0)
                {
                    return subkeyword;
                }
            }

            return null;
        }

        /// <summary>
        /// 将修改的数据更新到 Revit2GFC.Model中去
        /// </summary>
        public void Updata()
        {
            // The profession table is rebuilt from the rows alone, so it ends up with exactly one
            // entry per row.
            RevitModel.Current().ProfessionKeywordTable.Clear();
            HashSet<SubKeywordConfig> keywordTable = new HashSet<SubKeywordConfig>(SubKeywordConfigComparer.Comparer);
            foreach (var proItem in professionItems)
            {
                ProfessionKeywordConfig professionKeyword = new ProfessionKeywordConfig();
                professionKeyword.Profession = proItem.ProfessionName;
                // SystemKeyword is split back on commas. An empty SystemKeyword yields a single
                // empty string, so that profession gets one empty keyword.
                String[] systemKeywords = proItem.SystemKeyword.Split(',');
                foreach (String systemKeyword in systemKeywords)
                {
                    professionKeyword.Keywords.Add(systemKeyword);
                }

                RevitModel.Current().ProfessionKeywordTable.Add(professionKeyword);
                foreach (var normerixType in proItem.NormerixItems)
                {
                    // Each type row becomes a fresh config. Pairs are written through the indexer,
                    // so a repeated GQIName keeps its last Keyword. The rows' read-only flags are
                    // not copied; EditWords is filled only by the comparison below.
                    SubKeywordConfig gClass = new SubKeywordConfig();
                    gClass.NORMERIXType = normerixType.NORMERIXTypeName;
                    foreach (var pair in normerixType.Pairs)
                    {
                        gClass.Keywords[pair.GQIName] = pair.Keyword;
                    }

                    // Rows that the comparer judges equal collapse to the first one added.
                    keywordTable.Add(gClass);
                }
            }

            //计算对应的Revit关键字的变化情况
            Dictionary<string, Dictionary<string, bool>> normerixKeywords = new Dictionary<string, Dictionary<string, bool>>();
            // For each type, this builds a map from Revit keyword to a flag. True marks a word
            // from a pair missing from the baseline; false marks a word newly added to a pair that
            // the baseline already had.
            foreach (var subKeywordConfig in keywordTable)
            {
                // One map serves all pairs of a type, so words from different pairs accumulate in
                // it. The type is recorded once any pair has contributed a word.
                var keywords = new Dictionary<string, bool>();
                // The lookup runs against the baseline read from Keywords.xml, not against the
                // model's current table. A type missing from the baseline has all its pairs new.
                SubKeywordConfig orginalConfig = GetSubKeyword(subKeywordConfig.NORMERIXType, OriginalSubKeywords);
                foreach (var pair in subKeywordConfig.Keywords)
                {
                    if (orginalConfig != null && orginalConfig.Keywords.ContainsKey(pair.Key))
                    {
                        // Only additions are detected. For example, if the baseline value is
                        // "P1,P2" and the edited value is "P2,P3", only P3 is recorded, as false.
                        // Removing P1 records nothing, so deletions never reach the element table.
                        var originalRevitKeywords = orginalConfig.Keywords[pair.Key].Split(',');
                        var atterRevitKeywords = pair.Value.Split(',');
                        foreach (var item in atterRevitKeywords)
                        {
                            if (!originalRevitKeywords.Contains(item))
                            {
                                keywords[item] = false;
                            }
                        }

                        if (keywords.Count > 0)
                        {
                            normerixKeywords[subKeywordConfig.NORMERIXType] = keywords;
                        }
                    }
                    else
                    {
                        // For a pair new against the baseline, every word is recorded as true, and
                        // the pair's name goes into EditWords so it is saved as editable. For
                        // example, "A,B" gives A and B both true. An empty value records one empty
                        // word.
                        var atterRevitKeywords = pair.Value.Split(',');
                        foreach (var item in atterRevitKeywords)
                        {
                            keywords[item] = true;
                        }

                        if (keywords.Count > 0)
                        {
                            subKeywordConfig.EditWords.Add(pair.Key);
                            normerixKeywords[subKeywordConfig.NORMERIXType] = keywords;
                        }
                    }
                }
            }

            // If a changed type's simplified name is in this list, the change reaches every
            // element entry with the same simplified name. Any other type updates only the element
            // entry whose full type name matches.
            List<string> normalSubKeywords = new List<string>()
            {
                "通头管件", "水管通头", "风管通头", "风管部件", "阀门法兰", "Pipe Accessories", "水管部件", "Valve_Flange",
                "Air Duct Fittings", "Pipe Fittings", "Duct Component", "Pipe Accessory"
            };
            // Before new words are added, previously user-added (editable) keywords are removed
            // from each element entry, once for all changed types, so that words added for one
            // type are not stripped again while the next is processed.
            if (normerixKeywords.Count > 0)
            {
                // Stripping removes each editable word from the entry's keywords but leaves
                // EditWords as it is. It runs only when at least one type changed.
                foreach (var keywordConfig in RevitModel.Current().KeywordTable)
                {
                    foreach (var item in keywordConfig.EditWords)
                    {
                        if (keywordConfig.Keywords.Contains(item))
                        {
                            keywordConfig.Keywords.Remove(item);
                        }
                    }
                }
            }

            foreach (var normerixKeyword in normerixKeywords)
            {
                // The simplified name is computed once per changed type and compared against each
                // element entry below.
                var simpleNormerixType = ElementTransformator.GetSimpleNormerixTypeName(normerixKeyword.Key);
                foreach (var keywordConfig in RevitModel.Current().KeywordTable)
                {
                    if (normalSubKeywords.Contains(simpleNormerixType))
                    {
                        var revitSimpleNormerix = ElementTransformator.GetSimpleNormerixTypeName(keywordConfig.NORMERIXType);
                        if (simpleNormerixType.CompareTo(revitSimpleNormerix) == 0)
                        {
                            foreach (var item in normerixKeyword.Value)
                            {
                                // Words flagged false are added without being marked editable, so
                                // later updates never strip them. Words flagged true are removed
                                // and added again on every update.
                                keywordConfig.Keywords.Add(item.Key);
                                if (item.Value)
                                {
                                    keywordConfig.EditWords.Add(item.Key);
                                }
                            }
                        }
                    }
                    else
                    {
                        if (normerixKeyword.Key.CompareTo(keywordConfig.NORMERIXType) == 0)
                        {
                            foreach (var item in normerixKeyword.Value)
                            {
                                keywordConfig.Keywords.Add(item.Key);
                                if (item.Value)
                                {
                                    keywordConfig.EditWords.Add(item.Key);
                                }
                            }
                        }
                    }
                }
            }

            // The sub-keyword table is replaced only after the comparison, which read the baseline
            // rather than this table, so the order of these steps does not affect the result.
            RevitModel.Current().SubKeywordTable.Clear();
            foreach (var subkeyword in keywordTable)
            {
                RevitModel.Current().SubKeywordTable.Add(subkeyword);
            }
        }

        /// <summary>
        /// Any existing file at the path is deleted first. The ElementKeyword section is always
        /// written, while ProfessionKeyword and SubKeyword appear only when their tables are not
        /// empty. The element and node names match those that ReadXml selects.
        /// </summary>
        public void WriteXML(String strFileFullPath)
        {
            if (File.Exists(strFileFullPath))
                File.Delete(strFileFullPath);
            XmlDocument doc = new XmlDocument();
            doc.CreateXmlDeclaration("1.0", "utf-8", "yes");
            XmlNode KeywordConfigNode = doc.CreateElement("KeywordConfig");

            //元素关键字
            XmlNode ElemKeywordNode = doc.CreateElement("ElementKeyword");
            foreach (var itemConfig in RevitModel.Current().KeywordTable)
            {
                XmlNode keyNode = doc.CreateElement("KeyNode");
                XmlAttribute keyAttri = doc.CreateAttribute("value");
                keyAttri.Value = itemConfig.NORMERIXType;
                keyNode.Attributes.Append(keyAttri);
                ElemKeywordNode.AppendChild(keyNode);
                // Element keywords carry only a value. Words in EditWords also get
                // IsEditable="true", which the readers treat by its presence alone.
                foreach (string item in itemConfig.Keywords)
                {
                    XmlNode valueNode = doc.CreateElement("ValueNode");
                    XmlAttribute valueAttri = doc.CreateAttribute("value");
                    valueAttri.Value = item;
                    valueNode.Attributes.Append(valueAttri);
                    if (itemConfig.EditWords.Contains(item))
                    {
                        XmlAttribute editAttri = doc.CreateAttribute("IsEditable");
                        editAttri.Value = "true";
                        valueNode.Attributes.Append(editAttri);
                    }

                    keyNode.AppendChild(valueNode);
                }
            }

            KeywordConfigNode.AppendChild(ElemKeywordNode);

            //专业关键字
            if (RevitModel.Current().ProfessionKeywordTable.Count > 0)
            {
                XmlNode ProKeywordNode = doc.CreateElement("ProfessionKeyword");
                foreach (var itemConfig in RevitModel.Current().ProfessionKeywordTable)
                {
                    XmlNode ProNode = doc.CreateElement("Profession");
                    XmlAttribute proAttri = doc.CreateAttribute("value");
                    proAttri.Value = itemConfig.Profession;
                    ProNode.Attributes.Append(proAttri);
                    ProKeywordNode.AppendChild(ProNode);
                    foreach (string item in itemConfig.Keywords)
                    {
                        XmlNode valueNode = doc.CreateElement("TypeNode");
                        XmlAttribute valueAttri = doc.CreateAttribute("value");
                        valueAttri.Value = item;
                        valueNode.Attributes.Append(valueAttri);
                        ProNode.AppendChild(valueNode);
                    }
                }

                KeywordConfigNode.AppendChild(ProKeywordNode);
            }

            //构件关键字
            if (RevitModel.Current().SubKeywordTable.Count > 0)
            {
                XmlNode SubKeywordNode = doc.CreateElement("SubKeyword");
                foreach (var itemConfig in RevitModel.Current().SubKeywordTable)
                {
                    XmlNode keyNode = doc.CreateElement("KeyNode");
                    XmlAttribute keyAttri = doc.CreateAttribute("value");
                    keyAttri.Value = itemConfig.NORMERIXType;
                    keyNode.Attributes.Append(keyAttri);
                    SubKeywordNode.AppendChild(keyNode);

                    // The value attribute holds the pair's name (the dictionary key) and the key
                    // attribute holds its Revit keywords (the dictionary value). This matches how
                    // ReadData and ReadXml read them back.
                    foreach (var item in itemConfig.Keywords)
                    {
                        XmlNode valueNode = doc.CreateElement("ValueNode");
                        XmlAttribute valueAttri = doc.CreateAttribute("value");
                        valueAttri.Value = item.Key;
                        XmlAttribute keyValueAttri = doc.CreateAttribute("key");
                        keyValueAttri.Value = item.Value;
                        valueNode.Attributes.Append(valueAttri);
                        valueNode.Attributes.Append(keyValueAttri);
                        if (itemConfig.EditWords.Contains(item.Key))
                        {
                            XmlAttribute editAttri = doc.CreateAttribute("IsEditable");
                            editAttri.Value = "true";
                            valueNode.Attributes.Append(editAttri);
                        }

                        keyNode.AppendChild(valueNode);
                    }
                }

                KeywordConfigNode.AppendChild(SubKeywordNode);
            }

            doc.AppendChild(KeywordConfigNode);
            // Save writes the document to the chosen path, and the file is deleted at the start of
            // the method if it already exists.
            doc.Save(strFileFullPath);
        }

        /// <summary>
        /// Updata runs before the dialog, so the model tables are overwritten from the rows even if
        /// the user then cancels.
        /// </summary>
        private void ExportCommandExecute()
        {
            Updata();
            var fileFullPath = "";
            var saveFileDialog = new System.Windows.Forms.SaveFileDialog();
            saveFileDialog.Filter = "XML File(*.xml)|*.xml";
            // The suggested file name is the current document's name followed by a fixed suffix.
            saveFileDialog.FileName = RevitController.GetDocName(RevitModel.Current().CurDocument) + "关键字";
            if (saveFileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                fileFullPath = saveFileDialog.FileName;
                // This fallback is reached only if the dialog returns OK with an empty name. It
                // then writes Keywords.xml under the user path, creating the folder if needed. On
                // cancel the path stays empty and the method returns below.
                if (string.IsNullOrEmpty(fileFullPath))
                {
                    if (!Directory.Exists(Global.Current().UserPath))
                        Directory.CreateDirectory(Global.Current().UserPath);
                    fileFullPath = Global.Current().UserPath + @"\Keywords.xml";
                }
            }

            if (string.IsNullOrEmpty(fileFullPath)) return;
            WriteXML(fileFullPath);
        }

        /// <summary>
        /// Refreshes rows in place instead of rebuilding them. A type whose profession has no row,
        /// or whose row lacks that type, is ignored, and rows for types missing from the table keep
        /// their old pairs.
        /// </summary>
        private void UpdataViewModel()
        {
            foreach (var subKeywordConfig in RevitModel.Current().SubKeywordTable)
            {
                var profession = "";
                var keyType = subKeywordConfig.NORMERIXType;
                // This uses the same profession parsing as ReadData; the two must stay in step, or
                // refreshed types will not find their rows.
                var leftIndex = keyType.LastIndexOf("(");
                if (leftIndex == -1)
                {
                    leftIndex = keyType.LastIndexOf("（");
                }

                if (leftIndex != -1)
                {
                    var professionAbbr = keyType.Substring(leftIndex + 1);
                    professionAbbr = professionAbbr.TrimEnd(')', '）');
                    profession = GetProfession(professionAbbr);
                    if (string.IsNullOrEmpty(profession))
                    {
                        profession = ElementTransformator.GetProfessionByArbitraryNormerixType(keyType);
                    }
                }

                //查找对应的专业
                ProfessionItem professionItem = null;
                foreach (var item in this.professionItems)
                {
                    if (item.ProfessionName.CompareTo(profession) == 0)
                    {
                        professionItem = item;
                        break;
                    }
                }

                if (professionItem == null)
                {
                    continue;
                }

                foreach (var normerixType in professionItem.NormerixItems)
                {
                    if (normerixType.NORMERIXTypeName.CompareTo(keyType) == 0)
                    {
                        // The pairs are cleared and rebuilt, so each name's editability again
                        // follows the table's EditWords.
                        normerixType.Pairs.Clear();
                        foreach (var pair in subKeywordConfig.Keywords)
                        {
                            var pair1 = new TransPair(pair.Key, pair.Value);
                            if (subKeywordConfig.EditWords.Contains(pair.Key))
                            {
                                pair1.IsNameReadOnly = false;
                            }

                            normerixType.Pairs.Add(pair1);
                        }

                        break;
                    }
                }
            }

            // Only rows named in the profession table are refreshed. Unlike ReadData, a row whose
            // profession is missing from the table keeps its previous SystemKeyword.
            foreach (var config in RevitModel.Current().ProfessionKeywordTable)
            {
                ProfessionItem professionItem = null;
                foreach (var item in professionItems)
                {
                    if (item.ProfessionName.CompareTo(config.Profession) == 0)
                    {
                        professionItem = item;
                        break;
                    }
                }

                var professionKeys = "";
                if (professionItem != null)
                {
                    foreach (var keyword in config.Keywords)
                    {
                        professionKeys += keyword + ",";
                    }
                }
                else
                {
                    continue;
                }

                professionKeys = professionKeys.TrimEnd(',');
                professionItem.SystemKeyword = professionKeys;
            }
        }

        /// <summary>
        /// Replaces all three model tables with the contents of the file. A file that is missing
        /// or cannot be loaded leaves the tables as they were.
        /// </summary>
        private void ReadXml(String filePath)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                // Any load failure, whether a missing file or malformed XML, returns here before
                // any table is touched.
                doc.Load(filePath);
            }
            catch (Exception)
            {
                return;
            }

            // All three tables are cleared together before parsing. A file that lacks a section
            // therefore leaves that table empty, and a missing attribute that throws later leaves
            // the tables partly filled.
            RevitModel.Current().ProfessionKeywordTable.Clear();
            RevitModel.Current().SubKeywordTable.Clear();
            RevitModel.Current().KeywordTable.Clear();

            XmlNodeList elementKeywordNodes = doc.SelectNodes("KeywordConfig/ElementKeyword/KeyNode");
            if (elementKeywordNodes != null && elementKeywordNodes.Count > 0)
            {
                foreach (var obj in elementKeywordNodes)
                {
                    var keyNodeElement = obj as XmlElement;
                    if (keyNodeElement == null)
                    {
                        continue;
                    }

                    KeywordConfig keyConfig = new KeywordConfig();
                    XmlNodeList valueNodeNodeList = keyNodeElement.ChildNodes;
                    String keyType = keyNodeElement.Attributes["value"].Value;
                    keyConfig.NORMERIXType = keyType;
                    if (valueNodeNodeList != null && valueNodeNodeList.Count > 0)
                    {
                        foreach (var keyObj in valueNodeNodeList)
                        {
                            XmlElement valueNodeElement = keyObj as XmlElement;
                            if (valueNodeElement == null)
                            {
                                continue;
                            }

                            // Each element keyword takes only its value attribute; IsEditable
                            // marks the word editable by its presence alone.
                            String word = valueNodeElement.Attributes["value"].Value;
                            keyConfig.Keywords.Add(word);
                            if (valueNodeElement.HasAttribute("IsEditable"))
                            {
                                keyConfig.EditWords.Add(word);
                            }
                        }
                    }

                    // An entry that the table already contains is skipped, so the first occurrence
                    // in the file is kept.
                    if (RevitModel.Current().KeywordTable.Contains(keyConfig))
                    {
                        continue;
                    }

                    RevitModel.Current().KeywordTable.Add(keyConfig);
                }
            }

            XmlNodeList professionKeywordNodes = doc.SelectNodes("KeywordConfig/ProfessionKeyword/Profession");
            if (professionKeywordNodes != null && professionKeywordNodes.Count > 0)
            {
                foreach (var obj in professionKeywordNodes)
                {
                    var professNodeElement = obj as XmlElement;
                    if (professNodeElement == null)
                    {
                        continue;
                    }

                    ProfessionKeywordConfig professionKeyword = new ProfessionKeywordConfig();
                    XmlNodeList valueNodeNodeList = professNodeElement.ChildNodes;
                    String profess = professNodeElement.Attributes["value"].Value;
                    professionKeyword.Profession = profess;
                    if (valueNodeNodeList != null && valueNodeNodeList.Count > 0)
                    {
                        foreach (var keyObj in valueNodeNodeList)
                        {
                            XmlElement valueNodeElement = keyObj as XmlElement;
                            if (valueNodeElement == null)
                            {
                                continue;
                            }

                            String word = valueNodeElement.Attributes["value"].Value;
                            professionKeyword.Keywords.Add(word);
                        }
                    }

                    if (RevitModel.Current().ProfessionKeywordTable.Contains(professionKeyword))
                    {
                        continue;
                    }

                    RevitModel.Current().ProfessionKeywordTable.Add(professionKeyword);
                }
            }

            XmlNodeList subKeywordNodes = doc.SelectNodes("KeywordConfig/SubKeyword/KeyNode");
            if (subKeywordNodes != null && subKeywordNodes.Count > 0)
            {
                foreach (var obj in subKeywordNodes)
                {
                    var keyNodeElement = obj as XmlElement;
                    if (keyNodeElement == null)
                    {
                        continue;
                    }

                    SubKeywordConfig keyConfig = new SubKeywordConfig();
                    XmlNodeList valueNodeNodeList = keyNodeElement.ChildNodes;
                    String keyType = keyNodeElement.Attributes["value"].Value;
                    keyConfig.NORMERIXType = keyType;
                    if (valueNodeNodeList != null && valueNodeNodeList.Count > 0)
                    {
                        foreach (var keyObj in valueNodeNodeList)
                        {
                            XmlElement valueNodeElement = keyObj as XmlElement;
                            if (valueNodeElement == null)
                            {
                                continue;
                            }

                            // This mirrors the SubKeyword parsing in ReadData, so a repeated name
                            // keeps the first pair. It fills the live table, not the baseline, so
                            // later updates still compare against the file read at construction.
                            String strNameKeyWord = valueNodeElement.Attributes["value"].Value;
                            String strSystemKeyValue = valueNodeElement.Attributes["key"].Value;
                            if (!keyConfig.Keywords.ContainsKey(strNameKeyWord))
                            {
                                keyConfig.Keywords.Add(strNameKeyWord, strSystemKeyValue);
                                if (valueNodeElement.HasAttribute("IsEditable"))
                                {
                                    keyConfig.EditWords.Add(strNameKeyWord);
                                }
                            }
                        }
                    }

                    if (RevitModel.Current().SubKeywordTable.Contains(keyConfig))
                    {
                        continue;
                    }

                    RevitModel.Current().SubKeywordTable.Add(keyConfig);
                }
            }
        }

        /// <summary>
        /// Import replaces the model tables from the chosen file and then refreshes the rows. The
        /// baseline is not reloaded, so a later update still compares against the file read at
        /// construction.
        /// </summary>
        private void ImportCommandExecute()
        {
            var fileFullPath = "";
            var fileDialog = new System.Windows.Forms.OpenFileDialog();
            fileDialog.Filter = "XML File(*.xml)|*.xml";
            if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                // CheckFileExists is a dialog option that defaults to true, so this branch runs
                // whenever the dialog returns OK.
                if (fileDialog.CheckFileExists)
                {
                    fileFullPath = fileDialog.FileName;
                    // Returning here skips the refresh. In every other path, including a cancelled
                    // dialog, the rows are refreshed from the current model tables.
                    if (string.IsNullOrEmpty(fileFullPath)) return;
                    ReadXml(fileFullPath);
                }
            }

            UpdataViewModel();
        }

        /// <summary>
        /// Prefers Keywords.xml under the work path and uses the user path only when the work path
        /// is empty. If the chosen file does not exist, it falls back to the work path again.
        /// </summary>
        private void ResetCommandExecute()
        {
            String fileFullPath = Global.Current().WorkPath;
            if (string.IsNullOrEmpty(fileFullPath))
                fileFullPath = Global.Current().UserPath;
            fileFullPath = fileFullPath + @"\Keywords.xml";
            if (!File.Exists(fileFullPath))
                fileFullPath = Global.Current().WorkPath + @"\Keywords.xml";
            // If neither file exists, the load fails and the tables stay as they were.
            ReadXml(fileFullPath);
            // The rows are refreshed even when loading failed, in which case they are rebuilt from
            // the unchanged model tables.
            UpdataViewModel();
        }
    }
}
