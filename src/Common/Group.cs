namespace CPIXML.Model.Common
{
    /// <summary>
    /// One group of a GroupBy: the key it was grouped on and its points.
    /// </summary>
    public class Group<K, V>
    {
        public K CodeName { get; }
        public V Points { get; }

        public Group(K key, V points)
        {
            CodeName = key;
            Points = points;
        }
    }
}
