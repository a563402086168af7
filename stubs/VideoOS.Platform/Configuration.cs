// Stand-in for the VideoOS.Platform SDK's items and configuration: the host puts its cameras into
// Configuration.Instance.Items and the plug-in reads them back with GetItems.
using System;
using System.Collections.Generic;

namespace VideoOS.Platform
{
    public static class Kind
    {
        public static readonly Guid Camera = Guid.NewGuid();
    }

    public enum ItemHierarchy
    {
        SystemDefined
    }

    public class FQID
    {
        public Guid Kind { get; set; }
    }

    public class Item
    {
        public FQID FQID { get; set; }
        public string Name { get; set; }
        public Dictionary<string, string> Properties { get; set; } = new Dictionary<string, string>();
    }

    public class Configuration
    {
        public static Configuration Instance { get; } = new Configuration();

        public List<Item> Items { get; } = new List<Item>();

        public List<Item> GetItems(ItemHierarchy hierarchy)
        {
            return new List<Item>(Items);
        }
    }
}
