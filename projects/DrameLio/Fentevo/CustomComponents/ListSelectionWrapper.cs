using System.Collections.Generic;
using System.Linq;

namespace Fentevo.CustomComponents
{
    /// <summary>
    /// The items of a list, each with a Selected flag, as the data source of a CheckBoxComboBox:
    /// Name is the item's property named at construction, NameConcatenated the names of all the
    /// selected items.
    /// </summary>
    public class ListSelectionWrapper<T> : List<ObjectSelectionWrapper<T>>
    {
        public ListSelectionWrapper(IEnumerable<T> source, string displayNameProperty)
        {
            foreach (T item in source)
                Add(new ObjectSelectionWrapper<T>(item, this, displayNameProperty));
        }

        /// <summary>
        /// The wrapper of the item, or null when the item is not in the list.
        /// </summary>
        public ObjectSelectionWrapper<T> FindObjectWithItem(T item)
        {
            return Find(wrapper => Equals(wrapper.Item, item));
        }
    }

    /// <summary>
    /// One item of a ListSelectionWrapper.
    /// </summary>
    public class ObjectSelectionWrapper<T>
    {
        private readonly ListSelectionWrapper<T> list;
        private readonly string displayNameProperty;

        public ObjectSelectionWrapper(T item, ListSelectionWrapper<T> list, string displayNameProperty)
        {
            Item = item;
            this.list = list;
            this.displayNameProperty = displayNameProperty;
        }

        public T Item { get; }

        public bool Selected { get; set; }

        public string Name
        {
            get { return typeof(T).GetProperty(displayNameProperty)?.GetValue(Item, null)?.ToString() ?? Item?.ToString(); }
        }

        public string NameConcatenated
        {
            get { return string.Join(", ", list.Where(wrapper => wrapper.Selected).Select(wrapper => wrapper.Name)); }
        }
    }
}
