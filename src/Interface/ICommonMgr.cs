/*
 * Contract for managers started under a parent transform, later terminated.
 */
using UnityEngine;

namespace SynoVio.Interface
{
        public interface ICommonMgr
        {
                bool Initialize(Transform refParent);
                void Terminate();
        }
}
