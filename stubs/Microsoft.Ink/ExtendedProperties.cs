// Stand-in for Microsoft.Ink, the Tablet PC ink library: the Guid-keyed values kept on a stroke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Ink
{
    public class ExtendedProperty
    {
        private readonly Guid id;
        internal object data;

        internal ExtendedProperty(Guid id, object data)
        {
            this.id = id;
            this.data = data;
        }

        public Guid Id
        {
            get { return id; }
        }

        public object Data
        {
            get { return data; }
        }
    }

    public class ExtendedProperties : IEnumerable
    {
        private readonly List<ExtendedProperty> items = new List<ExtendedProperty>();

        /// <summary>Adds the value, or replaces the value already kept under that Guid.</summary>
        public ExtendedProperty Add(Guid id, object data)
        {
            ExtendedProperty p = Find(id);
            if (p != null)
            {
                p.data = data;
                return p;
            }
            p = new ExtendedProperty(id, data);
            items.Add(p);
            return p;
        }

        public void Remove(Guid id)
        {
            ExtendedProperty p = Find(id);
            if (p != null)
                items.Remove(p);
        }

        public bool DoesPropertyExist(Guid id)
        {
            return Find(id) != null;
        }

        public int Count
        {
            get { return items.Count; }
        }

        /// <summary>Enumerates a copy, so a property can be removed inside the loop.</summary>
        public IEnumerator GetEnumerator()
        {
            return new List<ExtendedProperty>(items).GetEnumerator();
        }

        private ExtendedProperty Find(Guid id)
        {
            foreach (ExtendedProperty p in items)
                if (p.Id == id)
                    return p;
            return null;
        }
    }
}
