/*
 * Finds a named element anywhere in an XML tree and wraps a found row node in a new DDataRow.
 */
using System;
using System.Xml;
using UnityEngine;

namespace SynoVio.Table
{

    public class DTable : BaseData
    {
        // 테이블 Row Element(전체 루프 돌며 존재 여부 체크)
        public XmlNode GetNode(XmlNode node, string name)
        {
            // Searches depth-first in pre-order: the node itself is tested first, then each child
            // subtree in turn. The first match in document order wins, and null comes back if
            // there is none.
            if (node != null && node.Name == name)
            {
                return node;
            }
            else
            {
                if (node != null && node.HasChildNodes)
                {
                    XmlNodeList subNodeList = node.ChildNodes;

                    for (int i = 0; i < subNodeList.Count; ++i)
                    {
                        XmlNode result = GetNode(subNodeList[i], name);
                        if (result != null)
                            return result;
                    }
                }
            }

            return null;
        }

        public DDataRow Fetch(XmlNode node)
        {
            if (node != null)
            {
                DDataRow dataRow = CreateInstance<DDataRow>();

                // A row node without children fails Init and raises InvalidOperationException
                // instead of returning null.
                if (dataRow.Init(node))
                    return dataRow;
                else
                    throw new InvalidOperationException();
            }
            return null;
        }
    }
}
