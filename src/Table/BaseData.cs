/*
 * Wraps one XML table row element and reads its named child elements as trimmed text. Init must
 * run first to store the row node. Each getter then looks up a child by name through the XmlNode
 * indexer and throws InvalidOperationException when that child is missing. Array getters expect
 * the named child to hold elements whose names contain "value", read in document order. The public
 * getters also enforce a maximum text length, while the protected ones feed the typed parsers in
 * derived rows.
 */
using System;
using System.Xml;
using UnityEngine;

namespace SynoVio.Table
{

    public class BaseData : ScriptableObject
    {
        // XML Node( 테이블 Row Root Element )
        protected XmlNode _mainNode = null;

        /// <summary>
        /// The node is stored even when it has no children, so a false return for a childless node
        /// still leaves _mainNode set, while a null node leaves the previous value in place.
        /// </summary>
        public bool Init(XmlNode node)
        {
            if (node == null)
                return false;

            _mainNode = node;

            if (!_mainNode.HasChildNodes)
                return false;

            return true;
        }

        public void Release()
        {
            // Instances made with CreateInstance are Unity objects, so they are removed here
            // through Object.Destroy.
            Destroy(this);
        }

        public void GetStringData(out string strDest, int destSize, string name)
        {
            XmlNode dataNode = _mainNode[name];
            if (dataNode == null)
                throw new InvalidOperationException();

            strDest = dataNode.InnerText.Trim();

            // The length is checked after trimming, so surrounding whitespace does not count
            // toward destSize.
            if (strDest.Length > destSize)
            {
                throw new InvalidOperationException();
            }
        }

        public void GetArrayStringData(out string[] strDest, int destSize, int arraySize, string name)
        {
            XmlNode mainNode = _mainNode[name];
            if (mainNode == null)
                throw new InvalidOperationException();

            if (!mainNode.HasChildNodes)
                throw new InvalidOperationException();

            XmlNodeList nodeList = mainNode.ChildNodes;
            // The array is sized by arraySize, not by the child count: with two children and an
            // arraySize of 4, slots 2 and 3 stay null.
            strDest = new string[arraySize];

            for (int i = 0; i < nodeList.Count; ++i)
            {
                XmlNode node = nodeList[i];
                // This is a substring match, so names such as value0 or myvalue both pass.
                if (!node.Name.Contains("value"))
                    throw new InvalidOperationException();

                strDest[i] = node.InnerText.Trim();
                if (strDest[i].Length > destSize)
                {
                    throw new InvalidOperationException();
                }
            }
        }

        protected void _GetData(out string strDest, string name)
        {
            XmlNode dataNode = _mainNode[name];
            if (dataNode == null)
                throw new InvalidOperationException();

            strDest = dataNode.InnerText.Trim();
        }

        protected void _GetArrayData(string[] strDest, int arraySize, string name)
        {
            XmlNode mainNode = _mainNode[name];
            if (mainNode == null)
                throw new InvalidOperationException();

            if (!mainNode.HasChildNodes)
                throw new InvalidOperationException();

            XmlNodeList nodeList = mainNode.ChildNodes;
            // Unlike the public array getter, this one requires the child count to equal arraySize
            // exactly.
            if (nodeList.Count != arraySize)
                throw new InvalidOperationException();

            for (int i = 0; i < nodeList.Count; ++i)
            {
                XmlNode node = nodeList[i];
                if (!node.Name.Contains("value"))
                    throw new InvalidOperationException();

                strDest[i] = node.InnerText.Trim();
            }
        }
    }

}
