/*
 * View model for editing the keyword table held by the current RevitModel. It copies
 * KeywordTableGTJ into NormerixItems on construction. Export first writes the grid back into the
 * table and then saves the table as XML. Import and reset load a file into the table and then
 * refresh the grid rows whose type names are keys in it. Within one config, keywords are shown
 * joined by '、' and split back on the same character. The table is shared, so in each command the
 * order of table and grid steps decides which side's data wins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.Prism.ViewModel;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using System.Windows.Forms;
using System.Windows.Input;
using Revit2GFCControls.ElementTransRule.Models;
using Revit2GFCModel;
using Revit2GFCCore;

namespace Revit2GFCControls.ElementTransRule.ViewModels
{
    public class TransRuleViewModelGTJ : NotificationObject
    {
        public DelegateCommand ExportCommand { get; set; }
        public DelegateCommand ImportCommand { get; set; }
        public DelegateCommand ResetCommand { get; set; }

        #region Field
        /// <summary>
        /// Backing list for the grid. Each item is one table key; its pairs are that key's configs.
        /// </summary>
        private ObservableCollection<NORMERIXTypeItem> normerixItems;

        #endregion

        #region Properties
        public ObservableCollection<NORMERIXTypeItem> NormerixItems
        {
            get { return normerixItems; }
            set
            {
                normerixItems = value;
                RaisePropertyChanged("NormerixItems");
            }
        }        

        #endregion

        public TransRuleViewModelGTJ()
        {
            ExportCommand = new DelegateCommand(ExportCommandExecute);
            ImportCommand = new DelegateCommand(ImportCommandExecute);
            ResetCommand = new DelegateCommand(ResetCommandExecute);
            // ReadData writes the field rather than the property, so the initial rows raise no
            // PropertyChanged.
            ReadData();
        }

        private void ReadData()
        {
            normerixItems = new ObservableCollection<NORMERIXTypeItem>();
            // Each dictionary key becomes one row, and each KeywordConfig under it becomes one
            // TransPair.
            foreach (var item1 in RevitModel.Current().KeywordTableGTJ)
            {
                ObservableCollection<TransPair> pairs = new ObservableCollection<TransPair>();
                foreach (var item2 in item1.Value)
                {
                    // Keywords are joined with '、' and the trailing separators are trimmed. For
                    // example, a, b, c gives "a、b、c". With no keywords the text stays empty.
                    String keyword = "";
                    foreach (var item3 in item2.Keywords)
                    {
                        keyword += item3 + "、";
                    }
                    keyword = keyword.TrimEnd('、');
                    TransPair pair = new TransPair(item2.NORMERIXType, keyword);
                    pairs.Add(pair);
                }

                NORMERIXTypeItem normerixItem = new NORMERIXTypeItem(item1.Key, pairs);
                normerixItems.Add(normerixItem);
            }
        }

        /// <summary>
        /// Rebuilds the whole shared KeywordTableGTJ from the grid, so anything in the table that
        /// is not in normerixItems is lost.
        /// </summary>
        public void Updata()
        {
            RevitModel.Current().KeywordTableGTJ.Clear();

            foreach (var item0 in normerixItems)
            {
                // Each row's configs go into a set using KeywordConfigComparer, so pairs the
                // comparer treats as equal collapse into one entry.
                HashSet<KeywordConfig> keywordConfigs = new HashSet<KeywordConfig>(KeywordConfigComparer.Comparer);
                foreach (var item1 in item0.Pairs)
                {
                    KeywordConfig keywordconfig = new KeywordConfig();
                    keywordconfig.NORMERIXType = item1.GQIName;
                    // Splitting reverses the join, so "a、b" gives a and b. An empty keyword text
                    // gives one empty-string keyword, not zero keywords.
                    string[] temp = item1.Keyword.Split('、');
                    foreach (var item2 in temp)
                    {
                        keywordconfig.Keywords.Add(item2);
                    }
                    keywordConfigs.Add(keywordconfig);
                }
                // Add throws on a repeated type name, so two rows with the same NORMERIXTypeName
                // stop the rebuild partway through.
                RevitModel.Current().KeywordTableGTJ.Add(item0.NORMERIXTypeName, keywordConfigs);
            }
        }

        /// <summary>
        /// Writes the shared table, not the grid, as nested elements. Each element carries its text
        /// in a value attribute: KeywordConfig, then ElementKeyword, then Type, KeyNode and
        /// ValueNode. ReadXml reads back this same layout. Any exception is swallowed.
        /// </summary>
        public void WriteXML(string strFileFullPath)
        {
            try
            {
                //每添加一种元素的分类，就需要记录此分类的元素内容
                if (System.IO.File.Exists(strFileFullPath))
                    System.IO.File.Delete(strFileFullPath);

                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                //创建类型声明节点
                xmldoc.CreateXmlDeclaration("1.0", "utf-8", "yes");
                System.Xml.XmlNode root = xmldoc.CreateElement("KeywordConfig");
                System.Xml.XmlNode keyworks = xmldoc.CreateElement("ElementKeyword");
                foreach (var type in RevitModel.Current().KeywordTableGTJ)
                {
                    System.Xml.XmlNode normerixType = xmldoc.CreateElement("Type");
                    System.Xml.XmlAttribute att = xmldoc.CreateAttribute("value");
                    att.Value = type.Key;
                    normerixType.Attributes.Append(att);
                    keyworks.AppendChild(normerixType);

                    foreach (var gldtype in type.Value)
                    {
                        System.Xml.XmlNode GQIType = xmldoc.CreateElement("KeyNode");
                        System.Xml.XmlAttribute att1 = xmldoc.CreateAttribute("value");
                        att1.Value = gldtype.NORMERIXType;
                        GQIType.Attributes.Append(att1);
                        normerixType.AppendChild(GQIType);

                        foreach (var Key in gldtype.Keywords)
                        {
                            System.Xml.XmlNode key = xmldoc.CreateElement("ValueNode");
                            System.Xml.XmlAttribute att2 = xmldoc.CreateAttribute("value");
                            att2.Value = Key;
                            key.Attributes.Append(att2);
                            GQIType.AppendChild(key);
                        }
                    }
                }
                // The filled ElementKeyword node goes under root, and root becomes the document's
                // single element before saving.
                root.AppendChild(keyworks);
                xmldoc.AppendChild(root);
                xmldoc.Save(strFileFullPath);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 导出
        /// </summary>
        private void ExportCommandExecute()
        {
            // The grid is written into the table first so the file holds the current edits. Updata
            // is not inside a try, so a duplicate row name throws out of the command before any
            // file is written.
            Updata();
            string filepath = "";
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Filter = "XML File(*.xml)|*.xml";
            // The suggested file name is the current document's name followed by a fixed suffix.
            sfd.FileName = RevitController.GetDocName(RevitModel.Current().CurDocument) + "关键字";
            if (sfd.ShowDialog() == DialogResult.OK)
            {
                filepath = sfd.FileName;
                // Reached only after OK. An empty name falls back to Keywords.xml in the user
                // path, whose folder is created if missing.
                if (string.IsNullOrEmpty(filepath))
                {
                    if (!System.IO.Directory.Exists(Global.Current().UserPath))
                    {
                        System.IO.Directory.CreateDirectory(Global.Current().UserPath);
                    }
                    filepath = Global.Current().UserPath + "\\Keywords.xml";
                }
            }
            // This also runs when the dialog is cancelled, with filepath still empty. WriteXML
            // then fails inside its own catch and writes nothing.
            WriteXML(filepath);
        }

        /// <summary>
        /// Refreshes only rows whose name is a key in the table. Table keys with no row add no new
        /// rows, and rows with no matching key keep their current pairs.
        /// </summary>
        private void UpdataViewModel()
        {
            foreach (var item1 in normerixItems)
            {
                if (RevitModel.Current().KeywordTableGTJ.ContainsKey(item1.NORMERIXTypeName))
                {
                    HashSet<KeywordConfig> keywordconfigs = RevitModel.Current().KeywordTableGTJ[item1.NORMERIXTypeName];
                    // The row's pairs are cleared and rebuilt from the set with the same '、' join
                    // as ReadData. For example, a config with keywords x and y shows "x、y".
                    item1.Pairs.Clear();

                    foreach (var item2 in keywordconfigs)
                    {
                        String keyword = "";
                        foreach (var item3 in item2.Keywords)
                        {
                            keyword += item3 + "、";
                        }
                        keyword = keyword.TrimEnd('、');
                        TransPair pair = new TransPair(item2.NORMERIXType, keyword);
                        item1.Pairs.Add(pair);
                    }
                }
            }
        }

        /// <summary>
        /// The file is read into a table of its own, which replaces the model's table only once
        /// the whole file is read, so a file that fails to load or parse leaves the table as it
        /// was, with the error swallowed.
        /// </summary>
        private void ReadXml(string filePath)
        {
            try
            {
                Dictionary<string, HashSet<KeywordConfig>> table = new Dictionary<string, HashSet<KeywordConfig>>();

                System.Xml.XmlDocument xmldoc = new System.Xml.XmlDocument();
                // With no resolver, Load does not fetch external resources such as DTDs referenced
                // by the file.
                xmldoc.XmlResolver = null;
                xmldoc.Load(filePath);
                // Only Type elements under a KeywordConfig root and its ElementKeyword children
                // are read. Other layouts yield an empty table, which then replaces the model's
                // table.
                System.Xml.XmlNodeList colgq = xmldoc.SelectNodes("KeywordConfig/ElementKeyword/Type");
                if (colgq != null)
                {
                    if (colgq.Count > 0)
                    {
                        foreach (var gq in colgq)
                        {
                            // Comments, text and other non-element children are skipped at each of
                            // the three levels.
                            System.Xml.XmlElement elemgq = gq as System.Xml.XmlElement;
                            if (elemgq == null)
                            {
                                continue;
                            }
                            System.Xml.XmlNodeList colKeyNode = elemgq.ChildNodes;
                            HashSet<KeywordConfig> keywordconfigs = new HashSet<KeywordConfig>(KeywordConfigComparer.Comparer);
                            foreach (var keynode in colKeyNode)
                            {
                                System.Xml.XmlElement elemnode = keynode as System.Xml.XmlElement;
                                if (elemnode == null)
                                {
                                    continue;
                                }
                                else
                                {
                                    KeywordConfig keyconfig = new KeywordConfig();
                                    System.Xml.XmlNodeList colkeynode = elemnode.ChildNodes;
                                    // A KeyNode without a value attribute makes the indexer return
                                    // null. The Value access then throws, and the catch abandons
                                    // the whole import.
                                    string gqitype = elemnode.Attributes["value"].Value;
                                    keyconfig.NORMERIXType = gqitype;
                                    if (colkeynode != null && colkeynode.Count > 0)
                                    {
                                        foreach (var knode in colkeynode)
                                        {
                                            System.Xml.XmlElement elemk = knode as System.Xml.XmlElement;
                                            if (elemk == null)
                                            {
                                                continue;
                                            }
                                            string keyword = elemk.Attributes["value"].Value;
                                            keyconfig.Keywords.Add(keyword);
                                        }
                                    }
                                    // A config that the comparer treats as already present is
                                    // skipped, so the first one read wins.
                                    if (keywordconfigs.Contains(keyconfig))
                                    {
                                        continue;
                                    }
                                    keywordconfigs.Add(keyconfig);
                                }
                            }
                            // A repeated Type value keeps the configs read first; later elements
                            // with the same value are dropped.
                            if (table.ContainsKey(elemgq.Attributes["value"].Value))
                            {
                                continue;
                            }
                            table.Add(elemgq.Attributes["value"].Value, keywordconfigs);
                        }
                    }
                }
                RevitModel.Current().KeywordTableGTJ.Clear();
                foreach (var item in table)
                {
                    RevitModel.Current().KeywordTableGTJ.Add(item.Key, item.Value);
                }
            }
            catch (Exception)
            {
            }
        }
        

        /// <summary>
        /// 导入
        /// </summary>
        private void ImportCommandExecute()
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "XML File(*.xml)|*.xml";
            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // CheckFileExists is a dialog option, true by default. It is not a test of the
                // chosen file.
                if (ofd.CheckFileExists)
                {
                    string filepath = ofd.FileName;
                    if (string.IsNullOrEmpty(filepath))
                        return;
                    ReadXml(filepath);
                }
            }
            // Runs even after a cancelled dialog. Rows whose names are table keys then get the
            // table's pairs, replacing grid edits not yet written to the table.
            UpdataViewModel();
        }

        /// <summary>
        /// 重置
        /// </summary>
        private void ResetCommandExecute()
        {
            // Looks for Keywords.xml in WorkPath, or in UserPath when WorkPath is empty. If that
            // file is missing, WorkPath is tried again. For example, an empty WorkPath with no
            // user file gives "\\Keywords.xml", whose load fails and leaves the table unchanged.
            string filePath = Global.Current().WorkPath;
            if (string.IsNullOrEmpty(filePath))
                filePath = Global.Current().UserPath;
            string ketWordPath = filePath + "\\Keywords.xml";
            if (!System.IO.File.Exists(ketWordPath))
                ketWordPath = Global.Current().WorkPath + "\\Keywords.xml";
            ReadXml(ketWordPath);
            // The grid rows are refreshed from the table whether or not the load succeeded.
            this.UpdataViewModel();
        }
    }
}
