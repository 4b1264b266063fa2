using System.Collections.Generic;
using System.Linq;

namespace paravili.Services
{
    /// <summary>
    /// Matches clusters greedily: input[from, to] is how close cluster to is for cluster from
    /// (higher is closer, int.MinValue is no connection). The closest pairs win; each cluster is in at most one match.
    /// </summary>
    public class DoMatchingByAFastSocialHeuristicService
    {
        public Match[] FindMatch(int[,] input)
        {
            var connections = new List<Match>();
            for (var from = 0; from < input.GetLength(0); from++)
            {
                for (var to = 0; to < input.GetLength(1); to++)
                {
                    if (from != to && input[from, to] != int.MinValue)
                        connections.Add(new Match(from, to, input[from, to]));
                }
            }
            return TakeBestFirst(connections);
        }

        /// <summary>
        /// Takes the connections best first, each while both of its clusters are still free.
        /// </summary>
        internal static Match[] TakeBestFirst(IEnumerable<Match> connections)
        {
            var taken = new HashSet<int>();
            var matches = new List<Match>();
            foreach (var connection in connections.OrderByDescending(x => x.Closeness))
            {
                if (taken.Contains(connection.FromIndex) || taken.Contains(connection.ToIndex))
                    continue;
                taken.Add(connection.FromIndex);
                taken.Add(connection.ToIndex);
                matches.Add(connection);
            }
            return matches.ToArray();
        }
    }
}
