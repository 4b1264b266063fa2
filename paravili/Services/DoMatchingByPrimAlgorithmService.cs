using System.Collections.Generic;

namespace paravili.Services
{
    /// <summary>
    /// Matches clusters along the maximum spanning forest that Prim's algorithm builds of the valid connections
    /// (input as for <see cref="DoMatchingByAFastSocialHeuristicService"/>); the forest's edges are taken best first.
    /// </summary>
    public class DoMatchingByPrimAlgorithmService
    {
        public Match[] FindMatch(int[,] input)
        {
            var count = input.GetLength(0);
            var inTree = new bool[count];
            // best[i] is the closest connection of cluster i to the growing tree, null if none
            var best = new Match[count];
            var edges = new List<Match>();
            for (var root = 0; root < count; root++)
            {
                var next = inTree[root] ? -1 : root;
                while (next >= 0)
                {
                    inTree[next] = true;
                    if (best[next] != null)
                        edges.Add(best[next]);
                    var added = next;
                    next = -1;
                    for (var other = 0; other < count; other++)
                    {
                        if (inTree[other])
                            continue;
                        var connection = Connect(input, added, other);
                        if (connection != null && (best[other] == null || connection.Closeness > best[other].Closeness))
                            best[other] = connection;
                        if (best[other] != null && (next < 0 || best[other].Closeness > best[next].Closeness))
                            next = other;
                    }
                }
            }
            return DoMatchingByAFastSocialHeuristicService.TakeBestFirst(edges);
        }

        /// <summary>
        /// The better direction between two clusters, or null if neither is connected to the other.
        /// </summary>
        private static Match Connect(int[,] input, int first, int second)
        {
            if (input[first, second] == int.MinValue && input[second, first] == int.MinValue)
                return null;
            return input[first, second] >= input[second, first]
                ? new Match(first, second, input[first, second])
                : new Match(second, first, input[second, first]);
        }
    }
}
