namespace paravili.Services
{
    /// <summary>
    /// A match of cluster FromIndex to cluster ToIndex; Closeness is input[FromIndex, ToIndex] (higher is closer).
    /// </summary>
    public class Match
    {
        public Match(int fromIndex, int toIndex, int closeness)
        {
            FromIndex = fromIndex;
            ToIndex = toIndex;
            Closeness = closeness;
        }

        public int FromIndex { get; private set; }

        public int ToIndex { get; private set; }

        public int Closeness { get; private set; }
    }
}
