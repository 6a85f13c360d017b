/*
 * Checks the table loader. ItemTable gives "item" as its source name, and ContainerBase finds
 * Table/item.xml under the Resources folder or item.xml inside a bundle. Each row is read into an
 * ItemRow through DoField and filed under its getidx key. TempResources points Resources at a
 * fresh temporary folder for each test, and Row and Table build the XML. The tests cover
 * synchronous loads, coroutine loads, reloading in place and unloading.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using SynoVio.Interface;
using SynoVio.Table;
using Xunit;

namespace SynoVio.Tests
{
    class ItemRow : IContainer<DDataRow>
    {
        public int Index, Count;
        public float Price;
        public int[] Stats;
        public float[] Rates;
        public string Name;
        public string[] Tags;

        /// <summary>
        /// Each reader takes the row's element name. Array readers take the exact value count, 2
        /// here. String readers take a maximum length, 8 here; "Excalibur" at 9 characters fails at
        /// 8 and passes at 9.
        /// </summary>
        public void DoField(DDataRow row)
        {
            row.GetData(out Index, "index");
            row.GetData(out Count, "count");
            row.GetData(out Price, "price");
            row.GetArrayData(out Stats, 2, "stats");
            row.GetArrayData(out Rates, 2, "rates");
            row.GetStringData(out Name, 8, "name");
            row.GetArrayStringData(out Tags, 8, 2, "tags");
        }

        /// <summary>
        /// The container keys each row by this value; when two rows share an index, the first one
        /// read is kept.
        /// </summary>
        public int getidx()
        {
            return Index;
        }
    }

    class ItemTable : ContainerBase<ItemRow>
    {
        public override string SourceFileName
        {
            get { return "item"; }
        }
    }

    public class TableTests
    {
        private static string Row(int index, string name, string price)
        {
            // count is left empty and so is the second rates value, and these read back as 0 and
            // 0f; an empty price likewise reads as 0f.
            return "<row><index>" + index + "</index><name>" + name + "</name><price>" + price + "</price><count></count>"
                + "<stats><value>3</value><value>4</value></stats><rates><value>0.5</value><value></value></rates>"
                + "<tags><value>sharp</value><value>steel</value></tags></row>";
        }

        private static string Table(string lastUpdate, string rows)
        {
            // The file and lastupdate values become the table's LoadFile record together with the
            // source name.
            return "<table><file>item.xlsx</file><lastupdate>" + lastUpdate + "</lastupdate>"
                + "<colums><index>int</index><name>string</name></colums><data>" + rows + "</data></table>";
        }

        // Starts the coroutine on a MonoBehaviour, as a game script does; the host goes at
        // the end of the next frame.
        private static void StartOnHost(Func<MonoBehaviour, IEnumerator> routine)
        {
            GameObject obj = new GameObject();
            MonoBehaviour host = (MonoBehaviour)obj.AddComponent(typeof(MonoBehaviour));
            // Right after this call the table is still empty, so the loader yields before reading
            // rows; one EngineLoop.Step completes it.
            host.StartCoroutine(routine(host));
            UnityEngine.Object.Destroy(obj);
        }

        [Fact]
        public void LoadReadsEveryFieldAndKeepsTheFirstRowOfAnIndex()
        {
            using (TempResources resources = new TempResources())
            {
                resources.Write("Table/item.xml", Table("2026-12-01", Row(1, "Sword", "12.5") + Row(2, "Shield", "") + Row(1, "Copy", "1")));
                ItemTable table = new ItemTable();
                Assert.True(ContainerBase<ItemRow>.LoadContainer(table));

                // Three rows but two items, because the later row with index 1 ("Copy") is
                // dropped.
                Assert.Equal(2, table.Count());
                ItemRow sword = (ItemRow)table.Find(1);
                Assert.Equal("Sword", sword.Name);
                Assert.Equal(12.5f, sword.Price);
                Assert.Equal(0, sword.Count);
                Assert.Equal(new[] { 3, 4 }, sword.Stats);
                Assert.Equal(new[] { 0.5f, 0f }, sword.Rates);
                Assert.Equal(new[] { "sharp", "steel" }, sword.Tags);
                Assert.True(table.Get(2, out object shield));
                Assert.Equal(0f, ((ItemRow)shield).Price);
                Assert.False(table.Get(3, out object none));
                Assert.Null(table.Find(3));
                Assert.True(table.IsExistIndex(2));
                Assert.False(table.IsExistIndex(3));
                List<int> indexes = new List<int>();
                // Keys come back in ascending order, 1 then 2.
                var items = table.GetEnumrator();
                while (items.MoveNext())
                    indexes.Add(items.Current.Key);
                Assert.Equal(new[] { 1, 2 }, indexes);
                CargoBase.LoadFile file = Assert.Single(table.GetLoadFiles());
                Assert.Equal(("item", "item.xlsx", "2026-12-01"), (file._sourceFileName, file._fileName, file._lastUpdate));

                // A missing file, malformed XML and a table without data each make Load return
                // false and add no file record.
                resources.Write("Table/broken.xml", "<table><data>");
                resources.Write("Table/nodata.xml", "<table><file>item.xlsx</file></table>");
                Assert.False(table.Load("missing"));
                Assert.False(table.Load("broken"));
                Assert.False(table.Load("nodata"));
                Assert.Single(table.GetLoadFiles());
            }
        }

        [Fact]
        public void FieldReadersRefuseWrongArrayCountsAndTooLongText()
        {
            XmlDocument doc = new XmlDocument();
            doc.LoadXml("<row><stats><value>1</value></stats><name>Excalibur</name><tags><value>ok</value><value>too long</value></tags></row>");
            DDataRow row = ScriptableObject.CreateInstance<DDataRow>();
            // A row can be built straight from one XML element without a table around it.
            Assert.True(row.Init(doc.DocumentElement));

            // One value where two are expected throws instead of padding the array.
            Assert.Throws<InvalidOperationException>(() => row.GetArrayData(out int[] _, 2, "stats"));
            Assert.Throws<InvalidOperationException>(() => row.GetStringData(out string _, 8, "name"));
            // The tag "too long" has 8 characters and exceeds the limit of 4.
            Assert.Throws<InvalidOperationException>(() => row.GetArrayStringData(out string[] _, 4, 2, "tags"));
            row.GetStringData(out string name, 9, "name");
            Assert.Equal("Excalibur", name);
        }

        [Fact]
        public void LoadContainerAsyncReadsTheRowsFromABundleOverFrames()
        {
            using (TempResources resources = new TempResources())
            {
                resources.Write("bundle/item.xml", Table("2026-12-01", Row(1, "Sword", "12.5") + Row(2, "Shield", "8")));
                AssetBundle bundle = AssetBundle.CreateFromFile(Path.Combine(resources.Folder, "bundle"));
                ItemTable table = new ItemTable();
                StartOnHost(host => ContainerBase<ItemRow>.LoadContainerAsync(host, bundle, table));
                Assert.Equal(0, table.Count());
                EngineLoop.Step(0.01f);

                Assert.Equal(2, table.Count());
                Assert.Equal("Shield", ((ItemRow)table.Find(2)).Name);
                Assert.Equal("item.xlsx", Assert.Single(table.GetLoadFiles())._fileName);
            }
        }

        [Fact]
        public void ReLoadUpdatesHeldRecordsAddsNewOnesAndReplacesTheFileRecord()
        {
            using (TempResources resources = new TempResources())
            {
                resources.Write("Table/item.xml", Table("v1", Row(1, "Sword", "12.5")));
                ItemTable table = new ItemTable();
                Assert.True(table.Load("item"));
                ItemRow sword = (ItemRow)table.Find(1);

                resources.Write("Table/item.xml", Table("v2", Row(1, "Blade", "13") + Row(2, "Shield", "8")));
                Assert.True(table.ReLoad("item"));
                // ReLoad writes the new values into the row object already held, so outside
                // references stay valid.
                Assert.Same(sword, table.Find(1));
                Assert.Equal("Blade", sword.Name);
                Assert.Equal(2, table.Count());
                // The file record is replaced, not appended, so there is still exactly one.
                Assert.Equal("v2", Assert.Single(table.GetLoadFiles())._lastUpdate);

                resources.Write("bundle/item.xml", Table("v3", Row(1, "Axe", "1") + Row(3, "Bow", "2")));
                AssetBundle bundle = AssetBundle.CreateFromFile(Path.Combine(resources.Folder, "bundle"));
                StartOnHost(host => table.ReLoadAsync(host, bundle, "item"));
                EngineLoop.Step(0.01f);

                Assert.Same(sword, table.Find(1));
                Assert.Equal("Axe", sword.Name);
                // The count of 3 covers rows 1, 2 and 3; row 2 survives although the v3 file lacks
                // it.
                Assert.Equal(3, table.Count());
                Assert.Equal("v3", Assert.Single(table.GetLoadFiles())._lastUpdate);
            }
        }

        [Fact]
        public void UnloadLeavesNoItemsAndNoFileRecords()
        {
            using (TempResources resources = new TempResources())
            {
                resources.Write("Table/item.xml", Table("v1", Row(1, "Sword", "12.5")));
                ItemTable table = new ItemTable();
                Assert.True(table.Load("item"));
                // Unload clears both the rows and the file records.
                table.Unload();
                Assert.Equal(0, table.Count());
                Assert.Null(table.Find(1));
                Assert.Empty(table.GetLoadFiles());
            }
        }
    }
}
