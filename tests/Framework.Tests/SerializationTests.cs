using System;
using System.Collections.Generic;
using FrameworkNs.Serializtion;
using FrameworkNs.Serializtion.SVCNs;
using FrameworkNs.SerializtionNS.SNVNs;
using FrameworkNs.TableNs;
using UnityEngine;
using Xunit;

namespace Framework.Tests
{
    public class SerializationTests : TestBase
    {
        [Fact]
        public void SnvGroupRoundTripsNamedValuesThroughJson()
        {
            var group = new SNVGroup();
            group.SetValue("level", 3);
            group.SetValue("names", new List<string> { "a", "b" });
            // Setting a name again replaces its value even when the type changes; the last int, 4,
            // wins.
            group.SetValue("level", "three");
            group.SetValue("level", 4);

            var parsed = SNVUtil.Parse(SNVUtil.ToString(group));
            Assert.True(parsed.TryGetValue("level", out int level));
            Assert.Equal(4, level);
            Assert.True(parsed.TryGetValue("names", out List<string> names));
            Assert.Equal(new[] { "a", "b" }, names);
            // The stored value is an int now, so reading it as a string fails.
            Assert.False(parsed.TryGetValue("level", out string _));
            Assert.False(parsed.TryGetValue("missing", out int _));
            Assert.False(parsed.TryGetValue("names", out int _));
            // Parsing "null" gives a group that answers false instead of failing.
            Assert.False(SNVUtil.Parse("null").TryGetValue("level", out int _));
        }

        [Fact]
        public void SerializedDictionaryAndTuplesSurviveJsonUtility()
        {
            var data = new Data { Tuple = new SerializableTuple<string, int>("x", 1), Pair = new SerializableValueTuple<int, string>(2, "y") };
            data.Dict["a"] = 1;
            // Fill adds b without dropping a, so the copy holds two entries.
            data.Dict.Fill(new Dictionary<string, int> { { "b", 2 } });
            var json = JsonUtility.ToJson(data);
            // The entries are not written as plain JSON members, so "a":1 never appears.
            Assert.DoesNotContain("\"a\":1", json);

            var copy = JsonUtility.FromJson<Data>(json);
            Assert.Equal(2, copy.Dict.Count);
            Assert.Equal(2, copy.Dict.GetValueSafe("b", 0));
            // A null key returns the supplied default.
            Assert.Equal(-1, copy.Dict.GetValueSafe(null, -1));
            copy.Dict["stale"] = 9;
            // OnAfterDeserialize rebuilds from the serialized entries, dropping "stale": the count
            // is 2 again.
            copy.Dict.OnAfterDeserialize();
            Assert.Equal(2, copy.Dict.Count);
            var (name, count) = copy.Tuple;
            Assert.Equal(("x", 1), (name, count));
            Assert.Equal(data.Pair, copy.Pair);
            // The third element takes part in equality.
            Assert.NotEqual(new SerializableValueTuple<int, string, bool>(1, "a", true), new SerializableValueTuple<int, string, bool>(1, "a", false));
            // Equal tuples hash alike, so the set keeps one.
            Assert.Single(new HashSet<SerializableValueTuple<int, string>> { new SerializableValueTuple<int, string>(2, "y"), copy.Pair });
        }

        [Fact]
        public void TableFindsItsItemsThroughKeyedIndices()
        {
            var table = new ItemTable(new[] { new Row(1, "sword"), new Row(2, "shield") });
            Assert.Equal("shield", table.ById[2].Name);
            Assert.Equal(1, table.ByName.Get("sword").Id);
            Assert.False(table.ById.TryGet(3, out _));
            Assert.Null(table.ByName.Get("bow"));

            // Reload replaces the rows, so id 1 can no longer be found.
            table.Reload(new[] { new Row(3, "bow") });
            Assert.Equal("bow", table.ById[3].Name);
            Assert.False(table.ById.TryGet(1, out _));
        }

        [Serializable]
        private class Data
        {
            public SerializedDictionary<string, int> Dict = new SerializedDictionary<string, int>();
            public SerializableTuple<string, int> Tuple;
            public SerializableValueTuple<int, string> Pair;
        }

        private class Row
        {
            public Row(int id, string name)
            {
                Id = id;
                Name = name;
            }

            public int Id { get; }

            public string Name { get; }
        }

        private class ItemTable : Table<Row>
        {
            public ItemTable(IList<Row> rows)
            {
                // ById is built before Init; ByName is built in OnInit, which Init calls.
                ById = CreateTableIndex(r => r.Id);
                Init(rows);
            }

            public ITableIndex<int> ById { get; private set; }

            public ITableIndex<string> ByName { get; private set; }

            public void Reload(IList<Row> rows) => Init(rows);

            protected override void OnInit()
            {
                ByName = CreateTableIndex(r => r.Name);
            }
        }
    }
}
