/*
 * Config tables read from the "config.unity3d" bundle: one text asset per table, named after its
 * type, holding a JSON array of its records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace ETModel
{
    public class ConfigComponent : Component
    {
        public const string ConfigBundleName = "config.unity3d";

        private readonly Dictionary<Type, Dictionary<long, IConfig>> tables = new Dictionary<Type, Dictionary<long, IConfig>>();

        public T Get<T>(long id) where T : class, IConfig
        {
            if (!this.tables.TryGetValue(typeof(T), out Dictionary<long, IConfig> table))
            {
                ResourcesComponent.inst.LoadBundle(ConfigBundleName);
                try
                {
                    string text = (ResourcesComponent.inst.GetAsset(ConfigBundleName, typeof(T).Name) as TextAsset).text;
                    table = JsonHelper.FromJson<T[]>(text).ToDictionary(c => c.Id, c => (IConfig)c);
                }
                finally
                {
                    ResourcesComponent.inst.UnloadBundle(ConfigBundleName);
                }
                this.tables[typeof(T)] = table;
            }
            return table.TryGetValue(id, out IConfig config) ? (T)config : null;
        }
    }

    /// <summary>The chat filter word list: record 1 holds every word with its group.</summary>
    public class word_2filterwordConfig : IConfig
    {
        public long Id { get; set; }
        public List<word_2filterword> Words = new List<word_2filterword>();

        public Dictionary<int, word_2filterword> GetAll() => this.Words.ToDictionary(w => w.Id);
    }

    public class word_2filterword
    {
        public int Id;
        public string FilterGroup;
        public string FilterWord;
    }
}
