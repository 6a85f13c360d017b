/*
 * Parses one XML table file, read from Resources under a Table/ folder or from an asset bundle,
 * into DTable objects that ContainerBase reads. Both load paths walk the root element's children,
 * keeping the text of the file and lastupdate elements and a DTable built from each of the colums
 * and data sections. SetMetaData then builds one more DTable from the whole root, and if that
 * fails UnloadXml drops the tables and nodes. Callers read results through the properties, which
 * stay null for a section that was missing or dropped, and destroy the instance when done.
 */
using System;
using System.Collections;
using System.Xml;
using System.IO;
using UnityEngine;

namespace SynoVio.Table
{
    public class DTableFile : ScriptableObject
    {
        private string _fileName = null;
        private string _lastUpdate = null;

        private XmlNode _dataNode = null;
        private XmlNode _columNode = null;
        private XmlElement _mainElement = null;

        private DTable _dataTable = null; 
        private DTable _columTable = null; 
        private DTable _mainTable = null; 

        //
        // IEnumerator version
        //
        public IEnumerator LoadXmlAsync(AssetBundle bundle, string strFileName)
        {
            // Used only in the error message; the bundle lookup uses the bare file name.
            string strFullPath = @"Table/" + strFileName;

            AssetBundleRequest abr = bundle.LoadAsync(strFileName, typeof(TextAsset));
            yield return abr;

            // A missing or non-text asset ends the coroutine with DataNode and DataTable still
            // null, which the caller treats as no data.
            TextAsset textAsset = abr.asset as TextAsset;
            if (textAsset == null)
            {
                Debug.LogError("Xml File Load Fail - " + strFullPath);
                yield break;
            }

            XmlDocument xmlDocument = new XmlDocument();
            // A null resolver stops the parser from fetching external DTDs or entities named in
            // the text.
            xmlDocument.XmlResolver = null;

            try
            {
                xmlDocument.Load(new StringReader(textAsset.ToString()));
            }
            catch (Exception e)
            {
                // Malformed text is logged and the coroutine ends before any field is set.
                Debug.LogError(e);
                yield break;
            }

            _mainElement = xmlDocument.DocumentElement;
            if (_mainElement == null)
                yield break;

            XmlNodeList xList = _mainElement.ChildNodes;

            for (int i=0; i<xList.Count; i++)
            {
                XmlNode xnode = xList[i];
                string strName = xnode.Name;

                // Children with other names, including comments and whitespace nodes, are ignored;
                // if a name repeats, the last one read is what the properties return.
                switch(strName)
                {
                    case "file":
                        _fileName = xnode.InnerText;
                        break;
                    case "lastupdate":
                        _lastUpdate = xnode.InnerText;
                        break;
                    case "colums":
                        _columNode = xnode;
                        // The section node is kept as well as its DTable, because ContainerBase
                        // walks DataNode's children and passes each to DataTable.Fetch.
                        _columTable = ScriptableObject.CreateInstance<DTable>();
                        _columTable.Init(_columNode);
                        break;
                    case "data":
                        _dataNode = xnode;
                        _dataTable = ScriptableObject.CreateInstance<DTable>();             
                        _dataTable.Init(_dataNode);         
                        break;
                }
            }

            // Failure cannot be returned from the coroutine; UnloadXml nulls DataTable and
            // DataNode, which is how the caller notices.
            if (!SetMetaData())
            {
                UnloadXml();

                yield return 0;
            }
        }

        //
        // original smple version
        //
        public bool LoadXml(string strFileName)
        {
            string strFullPath = @"Table/" + strFileName;

            // Resources.Load resolves the path inside a Resources folder and gives null when
            // nothing is found there.
            TextAsset textAsset = (TextAsset)Resources.Load(strFullPath, typeof(TextAsset));
            if (textAsset == null)
            {
                Debug.LogError("Xml File Load Fail - " + strFullPath);
                return false;
            }

            XmlDocument xmlDocument = new XmlDocument();
            xmlDocument.XmlResolver = null;

            try
            {
                xmlDocument.Load(new StringReader(textAsset.ToString()));
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return false;
            }

            _mainElement = xmlDocument.DocumentElement;
            if (_mainElement == null)
                return false;

            XmlNodeList xList = _mainElement.ChildNodes;

            for (int i=0; i<xList.Count; i++)
            {
                XmlNode xnode = xList[i];
                string strName = xnode.Name;

                switch(strName)
                {
                    case "file":
                        _fileName = xnode.InnerText;
                        break;
                    case "lastupdate":
                        _lastUpdate = xnode.InnerText;
                        break;
                    case "colums":
                        _columNode = xnode;
                        _columTable = ScriptableObject.CreateInstance<DTable>();
                        _columTable.Init(_columNode);
                        break;
                    case "data":
                        _dataNode = xnode;
                        _dataTable = ScriptableObject.CreateInstance<DTable>();             
                        _dataTable.Init(_dataNode);         
                        break;
                }
            }

            // On failure the section tables built above are destroyed, so a false result never
            // leaves DataTable set.
            if (!SetMetaData())
            {
                UnloadXml();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Each table is nulled after Destroy, so a second call does nothing more; FileName,
        /// LastUpdate and the root element keep their values.
        /// </summary>
        public void UnloadXml()
        {
            if (_mainTable != null) 
            {
                Destroy(_mainTable);
                _mainTable = null;
            }

            if (_dataTable != null) 
            {
                Destroy(_dataTable);
                _dataTable = null;
            }

            if (_columTable != null)
            {
                Destroy(_columTable);
                _columTable = null;
            }

            _dataNode = null;
            _columNode = null;
        }


        public XmlNode DataNode 
        {
            get { return _dataNode; }
        }

        public XmlNode ColumnNode
        {
            get { return _columNode; }
        }

        public DTable DataTable
        {
            get { return _dataTable; }
        }

        public DTable ColumTable
        {
            get { return _columTable; }
        }

        /// <summary>
        /// Relies on _mainElement having been set by a load method; the result is whatever
        /// DTable.Init reports for the whole root.
        /// </summary>
        private bool SetMetaData()
        {
            _mainTable = ScriptableObject.CreateInstance<DTable>();

            if (!_mainTable.Init(_mainElement))
                return false;

            return true;
        }

        public string FileName
        {
            get { return _fileName; }
        }

        public string LastUpdate
        {
            get { return _lastUpdate; }
        }
    }
}
