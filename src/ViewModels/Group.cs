using System.Collections.Generic;

namespace metrOWE.ViewModels
{
    /// <summary>
    /// A titled group of items for the grouped lists. Groups with the same title are equal, so a
    /// union of groups keeps one per title.
    /// </summary>
    public class Group<T> : List<T>
    {
        public Group(string title, IEnumerable<T> items)
            : base(items)
        {
            Title = title;
        }

        public string Title { get; private set; }

        public override bool Equals(object obj)
        {
            var other = obj as Group<T>;
            return other != null && other.Title == Title;
        }

        public override int GetHashCode()
        {
            return Title.GetHashCode();
        }
    }
}
