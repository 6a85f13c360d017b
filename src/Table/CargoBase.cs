/*
 * Declares the contract for a loaded table. Subclasses load from a file name, either directly or
 * as a coroutine that reads from an AssetBundle through a MonoBehaviour. They reload the same way,
 * unload, and report whether a row index exists. The base class itself keeps only a settable table
 * index.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace SynoVio.Table
{
    public abstract class CargoBase
    {
        #region PublicStruct
        /// <summary>
        /// Describes one file behind a table by its source name, file name and last-update text.
        /// GetLoadFiles returns a list of these.
        /// </summary>
        public struct LoadFile
        {
            public string _sourceFileName;
            public string _fileName;
            public string _lastUpdate;
        }
        #endregion

        #region PrivateMemberVariable
        private List<LoadFile> _loadFiles = null;
        private int _tableIndex = 0;
        #endregion

        #region PublicMemberVariable
        public int TableIndex
        {
            get
            {
                return _tableIndex;
            }

            set
            {
                _tableIndex = value;
            }
        }
        #endregion

        #region PublicMethod
        public abstract bool IsExistIndex(int index);

        public abstract bool Load(string fileName);
        public abstract IEnumerator LoadAsync(MonoBehaviour behaviour, AssetBundle bundle, string fileName);

        public abstract bool ReLoad(string fileName);
        public abstract IEnumerator ReLoadAsync(MonoBehaviour behaviour, AssetBundle bundle, string fileName);

        public abstract void Unload();

        public abstract List<LoadFile> GetLoadFiles();
        #endregion
    }
}
