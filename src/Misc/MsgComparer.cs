/*
 * Orders float keys by the sign of their difference: Compare(2.5, 1.0) is 1, and equal keys give
 * 0.
 */
using System.Collections.Generic;
using SynoVio.Event;

namespace SynoVio.Misc
{
        public class MsgComparer : IComparer<float>
        {
                public int Compare (float x, float y)
                {
                        return (x - y > 0) ? 1 : ((x - y < 0) ? -1 : 0);
                }
        }
}
