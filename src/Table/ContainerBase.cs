/*
 * Holds one data table in memory as objects of type T, keyed by the integer each object's getidx
 * returns, filled from XML files parsed by DTableFile. Load and LoadAsync build a T from every
 * child of the file's data section and keep only the first object seen for each index. ReLoad and
 * ReLoadAsync go through MergeReLoaded, which instead refills existing objects in place and adds
 * new ones. Every loaded file is recorded in _loadFiles, and Unload empties both collections so a
 * later load starts from nothing.
 */
using UnityEngine;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using SynoVio.Interface;

namespace SynoVio.Table
{
    public class ContainerBase<T> : CargoBase where T :
       class, IContainer<DDataRow>, new()
    {
        /// <summary>
        /// One entry per distinct index. Values are stored as object, so callers of Find, Get and
        /// the enumerator cast them to T.
        /// </summary>
        protected Dictionary<int, System.Object> _dicItem;
        /// <summary>
        /// Load and LoadAsync always append here, while the reload path replaces the entry with the
        /// same source name.
        /// </summary>
        protected List<LoadFile> _loadFiles;

        public ContainerBase()
        {
            _dicItem = new Dictionary<int, System.Object>();
            _loadFiles = new List<LoadFile>();
        }

        ~ContainerBase()
        {
        }

        // 원본이 되는 xml이름 (ex : field.xml)
        public virtual string SourceFileName
        {
            get{return "";}
        }

        public override List<CargoBase.LoadFile> GetLoadFiles()
        {
            return _loadFiles;
        }

        /// <summary>
        /// Same lookup as Find, reported as a bool; value is null whenever the result is false.
        /// </summary>
        public bool Get(int index, out System.Object value)
        {
            if (_dicItem.ContainsKey(index))
            {
                value = _dicItem[index];
                return true;
            }
            else
            {
                value = null;
                return false;
            }
        }

        public System.Object Find(int index)
        {
            if (_dicItem.ContainsKey(index))
            {
                return _dicItem[index];
            }
            else
                return null;
        }

        public int Count()
        {
            return _dicItem.Count;
        }

        public override bool IsExistIndex(int index)
        {
            if (_dicItem.ContainsKey(index))
                return true;

            return false;
        }

        public override IEnumerator LoadAsync(MonoBehaviour behaviour, AssetBundle bundle, string fileName)
        {
            DTableFile tableFile = ScriptableObject.CreateInstance<DTableFile>();

            yield return behaviour.StartCoroutine(tableFile.LoadXmlAsync(bundle, fileName));

            DTable table = tableFile.DataTable;
            XmlNode node = tableFile.DataNode;

            // Also reached when the bundle asset was missing, unparsable or failed its metadata,
            // because LoadXmlAsync then leaves DataTable null; the file is not recorded.
            if (table == null || node == null)
            {
                Debug.LogError("no Data");
                GameObject.Destroy(tableFile);
                yield break;
            }

            XmlNodeList xList = node.ChildNodes;

            for(int i=0; i<xList.Count; i++)
            {
                // DoField reads the fetched row, so Release must come after it.
                DDataRow dataRow = table.Fetch(xList[i]);

                T tableData = new T();
                tableData.DoField(dataRow);
                    
                dataRow.Release();

                // First one wins: for rows with idx 5, 7, 5 the map ends with two records and
                // holds the first 5; a repeat from an earlier loaded file is dropped the same way.
                if(!_dicItem.ContainsKey(tableData.getidx()))
                {
                    _dicItem[tableData.getidx()] = tableData;
                }
            }

            // LoadFile is a value type, filled field by field without new; the name passed in is
            // kept beside the name and update text declared inside the file.
            LoadFile loadFile;
            loadFile._sourceFileName = fileName;
            loadFile._fileName = tableFile.FileName;
            loadFile._lastUpdate = tableFile.LastUpdate;
            _loadFiles.Add(loadFile);

            GameObject.Destroy(tableFile);
            tableFile = null;
        }

        public override bool Load(string fileName)
        {
            DTableFile tableFile = ScriptableObject.CreateInstance<DTableFile>();
            // LoadXml already returns false for a missing or unparsable file or failed metadata,
            // so only a missing data section remains for the check below.
            if (!tableFile.LoadXml(fileName))
            {
                Debug.LogError("DContainerBase Load xml file error!!");
                GameObject.Destroy(tableFile);
                return false;
            }

            DTable table = tableFile.DataTable;
            XmlNode node = tableFile.DataNode;

            if (table == null || node == null)
            {
                Debug.LogError("no Data");
                GameObject.Destroy(tableFile);
                return false;
            }

            XmlNodeList xList = node.ChildNodes;

            for(int i=0; i<xList.Count; i++)
            {
                DDataRow dataRow = table.Fetch(xList[i]);

                T tableData = new T();
                tableData.DoField(dataRow);
                    
                dataRow.Release();

                if(!_dicItem.ContainsKey(tableData.getidx()))
                {
                    _dicItem[tableData.getidx()] = tableData;
                }
            }

            LoadFile loadFile;
            loadFile._sourceFileName = fileName;
            loadFile._fileName = tableFile.FileName;
            loadFile._lastUpdate = tableFile.LastUpdate;
            _loadFiles.Add(loadFile);

            GameObject.Destroy(tableFile);
            tableFile = null;

            return true;
        }

        /// <summary>
        /// A failed merge is only logged here, since a coroutine cannot return MergeReLoaded's
        /// bool.
        /// </summary>
        public override IEnumerator ReLoadAsync(MonoBehaviour behaviour, AssetBundle bundle, string fileName)
        {
            DTableFile tableFile = ScriptableObject.CreateInstance<DTableFile>();

            yield return behaviour.StartCoroutine(tableFile.LoadXmlAsync(bundle, fileName));

            MergeReLoaded(tableFile, fileName);
        }

        public override bool ReLoad(string fileName)
        {
            DTableFile tableFile = ScriptableObject.CreateInstance<DTableFile>();
            if (!tableFile.LoadXml(fileName))
            {
                Debug.LogError("DContainerBase Load xml file error!!");
                GameObject.Destroy(tableFile);
                return false;
            }

            return MergeReLoaded(tableFile, fileName);
        }

        /// <summary>
        /// The merge that ReLoad and ReLoadAsync share: rows of the loaded file update or add
        /// records, and the file's record is replaced. False when the file has no data section.
        /// </summary>
        private bool MergeReLoaded(DTableFile tableFile, string fileName)
        {
            DTable table = tableFile.DataTable;
            XmlNode node = tableFile.DataNode;

            // MergeReLoaded owns tableFile and destroys it on this path and on success, so callers
            // must not use it afterwards.
            if (table == null || node == null)
            {
                Debug.LogError("no Data");
                GameObject.Destroy(tableFile);
                return false;
            }

            XmlNodeList xList = node.ChildNodes;

            for(int i=0; i<xList.Count; i++)
            {
                DDataRow dataRow = table.Fetch(xList[i]);

                T tableData = new T();
                tableData.DoField(dataRow);

                // 동일한 index가 존재하느냐? 판단
                int idx = tableData.getidx();
                // An existing index keeps its object and DoField rewrites it from the new row, so
                // references already returned by Find or Get see the new values. Loading rows 1, 2
                // and then reloading rows 2, 3 gives three records with record 2 refilled.
                if(!_dicItem.ContainsKey(idx))
                {
                    _dicItem[idx] = tableData;
                }
                else
                {
                    // 기존 Data 덮어 쓰기 방식
                    T tdata = (T)_dicItem[idx];
                    tdata.DoField(dataRow);
                }
               
                // Placed after both branches so the overwrite path can still read the row.
                dataRow.Release();
            }

            bool bExistFile = false;
            // Only the first entry with a matching source name is replaced, as a whole new value;
            // a file never loaded before is appended below.
            for(int i=0; i<_loadFiles.Count; i++)
            {
                if(_loadFiles[i]._sourceFileName != fileName)
                    continue;    
                LoadFile loadFile;
                loadFile._sourceFileName = fileName;
                loadFile._fileName = tableFile.FileName;
                loadFile._lastUpdate = tableFile.LastUpdate;
                _loadFiles[i] = loadFile;

                bExistFile = true;
                break;
            }

            if(!bExistFile)
            {
                LoadFile loadFile;
                loadFile._sourceFileName = fileName;
                loadFile._fileName = tableFile.FileName;
                loadFile._lastUpdate = tableFile.LastUpdate;
                _loadFiles.Add(loadFile);
            }

            GameObject.Destroy(tableFile);
            tableFile = null;

            return true;
        }

        // 현재 소유한 Data 해제.
        public override void Unload()
        {
            // Clearing both together keeps IsExistIndex and GetLoadFiles consistent; objects
            // already handed out are no longer found here.
            _loadFiles.Clear();
            _dicItem.Clear();
        }

        // static function
        public static bool LoadContainer(ContainerBase<T> container)
        {
            // Loads whatever file the subclass's SourceFileName names.
            if(container == null)
                return false;

            return container.Load(container.SourceFileName);
        }

        public static IEnumerator LoadContainerAsync(MonoBehaviour behaviour, AssetBundle bundle, ContainerBase<T> container)
        {
            // A null container only logs; otherwise a caller yielding on this coroutine resumes
            // after LoadAsync has finished.
            if(container == null)
            {
                Debug.LogError("DContainerBase - LoadContainer - container is null");
                yield break;
            }

            yield return behaviour.StartCoroutine(container.LoadAsync(behaviour, bundle, container.SourceFileName));
        }

        public Dictionary<int, System.Object>.Enumerator GetEnumrator()
        {
            // As with any Dictionary enumerator, loading or unloading while enumerating makes it
            // throw.
            return _dicItem.GetEnumerator();
        }
    }
}
