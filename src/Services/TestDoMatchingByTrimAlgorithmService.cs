/*
 * Exercises DoMatchingByPrimAlgorithmService.FindMatch, which takes a square int matrix where cell
 * [from, to] scores a link between two clusters. It returns matches that carry zero-based
 * FromIndex and ToIndex. Test matrices start filled with int.MinValue, the marker for no link.
 * SetDistanceFromToCluster takes one-based cluster numbers and stores each distance negated, so a
 * shorter distance becomes a larger score. Taken together, the expectations say the diagonal is
 * never matched, the higher score wins, and no index appears in two matches. WriteData logs
 * matrices before and after matching, and the result is redrawn as a zero matrix with the matched
 * cells marked.
 */
using System;
using System.Linq;
using System.Text;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using paravili.Services;
using Sebarf.Diagnostics.Interfaces;

namespace Tests.Basics.Services
{
    /// <summary>
    /// Summary description for TestDoMatchingByTrimAlgorithmService
    /// </summary>
    [TestClass]
    public class TestDoMatchingByTrimAlgorithmService
    { 
        [TestMethod]
        public void TestOnlyOneValidConnectionBetweenTwoCluster()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            // Only cell [1,0] holds a score, so the single match must run from index 1 to index 0;
            // a plain positive value works as well as a negated distance.
            var input = new int[,]
            {
                {int.MinValue, int.MinValue},
                { 2, int.MinValue }
            };

            var matches = trimAlgorithmService.FindMatch(input);

            Assert.AreEqual(matches.Length, 1);
            Assert.IsTrue(matches[0].FromIndex == 1 && matches[0].ToIndex == 0);
        }

        [TestMethod]
        public void TestNoOneValidConnectionBetweenTwoCluster()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            var input = new int[,]
            {
                { int.MinValue, int.MinValue },
                { int.MinValue, int.MinValue }
            };

            var matches = trimAlgorithmService.FindMatch(input);

            Assert.AreEqual(matches.Length, 0);
        }


        [TestMethod]
        public void TestTwoValidConnectionDiagonalBetweenTwoCluster()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            // Both off-diagonal cells are linked; -2 outranks -6, so only the 0 to 1 link is kept
            // and neither cluster is used twice.
            var input = new int[,]{ 
                { int.MinValue, -2 },
                { -6, int.MinValue } };

            var matches = trimAlgorithmService.FindMatch(input);

            Assert.AreEqual(matches.Length, 1);
            Assert.IsTrue(matches[0].FromIndex == 0 && matches[0].ToIndex == 1);
        }


        [TestMethod]
        public void TestConnection3To1Deterministic()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            var input = GenerateEmptyArrayOfSize(4);

            // Clusters 1, 4 and 3 all point at cluster 2 with distances 70, 60 and 20, stored as
            // -70, -60 and -20. The expected single match is cluster 3 to 2 (zero-based 2 to 1),
            // because -20 scores highest and cluster 2 can be used only once.
            SetDistanceFromToCluster(input, 1, 2, 70);
            SetDistanceFromToCluster(input, 4, 2, 60);
            SetDistanceFromToCluster(input, 3, 2, 20);

            var matches = trimAlgorithmService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            Assert.AreEqual(matches.Length, 1);
            Assert.IsTrue(matches[0].FromIndex == 2 && matches[0].ToIndex == 1);
        }
        [TestMethod]
        public void TestConnectionSelfConnection()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            var input = GenerateEmptyArrayOfSize(2);

            // Only the diagonal cell [0,0] is set, and a cluster is never matched with itself, so
            // no match is expected.
            SetDistanceFromToCluster(input, 1, 1, 70);

            var matches = trimAlgorithmService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            Assert.AreEqual(matches.Length, 0);
        }

        [TestMethod]
        public void TestConnectionSelfConnectionAndAnotherOne()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            var input = GenerateEmptyArrayOfSize(2);

            // The self link of distance 10 scores best but is ignored; of the other two, 2 to 1
            // (distance 15) beats 1 to 2 (distance 25), giving zero-based 1 to 0.
            SetDistanceFromToCluster(input, 1, 1, 10);
            SetDistanceFromToCluster(input, 2, 1, 15);
            SetDistanceFromToCluster(input, 1, 2, 25);

            var matches = trimAlgorithmService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            Assert.AreEqual(matches.Length, 1);

            Assert.IsTrue(matches[0].FromIndex == 1 && matches[0].ToIndex == 0);
        }

        [TestMethod]
        public void TestConnection4To1Deterministic()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            var input = GenerateEmptyArrayOfSize(5);
            // Adds cluster 5 at distance 10 to the links of the 3-to-1 case, so the winner moves
            // to zero-based 4 to 1.
            SetDistanceFromToCluster(input, 1, 2, 70);
            SetDistanceFromToCluster(input, 4, 2, 60);
            SetDistanceFromToCluster(input, 3, 2, 20);
            SetDistanceFromToCluster(input, 5, 2, 10);

            var matches = trimAlgorithmService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            Assert.AreEqual(matches.Length, 1);
            Assert.IsTrue(matches[0].FromIndex == 4 && matches[0].ToIndex == 1);
        }

        [TestMethod]
        public void TestConnection4Circle()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            var input = GenerateEmptyArrayOfSize(5);

            // Cluster 5 stays unlinked. Scores are [0,1]=-70, [1,2]=-60, [2,3]=-20 and [3,0]=-10.
            // The best link, 3 to 0, uses indices 3 and 0, which rules out 2 to 3 and 0 to 1 and
            // leaves 1 to 2, hence two matches.
            SetDistanceFromToCluster(input, 1, 2, 70);
            SetDistanceFromToCluster(input, 2, 3, 60);
            SetDistanceFromToCluster(input, 3, 4, 20);
            SetDistanceFromToCluster(input, 4, 1, 10);

            WriteData(input);

            var matches = trimAlgorithmService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            // Rebuilds a 4x4 zero matrix for logging. Indices are shifted back to one-based, and
            // distance -1 negated stores 1 in each matched cell.
            input = GenerateNullArrayOfSize(4);

            foreach(var match in matches)
                SetDistanceFromToCluster(input, match.FromIndex + 1, match.ToIndex + 1, -1);

            WriteData(input);

            Assert.AreEqual(matches.Length, 2);
            Assert.IsTrue(matches[1].FromIndex == 3 && matches[1].ToIndex == 0);
            Assert.IsTrue(matches[0].FromIndex == 1 && matches[0].ToIndex == 2);
        }

        [TestMethod]
        public void TestConnectionFullMatrixOfFour()
        {
            var trimAlgorithmService = new DoMatchingByPrimAlgorithmService();

            // Raw scores with every cell set, diagonal included; four clusters, each used at most
            // once, pair up into two matches.
            var input = new int[,]{
                {10, 42, 25, 22 },
                {12, 47, 21, 37 },
                {30, 43, 48, 7},
                {24, 9, 46, 45 }
            };

            var matches = trimAlgorithmService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            Assert.AreEqual(matches.Length, 2);
        }

        [TestMethod]
        public void Test4ClustersFullyConnected()
        {
            var matchService = new DoMatchingByPrimAlgorithmService();

            var input = GenerateEmptyArrayOfSize(4);

            // The generator is unseeded, so each run differs. Next(1, 50) yields 1 to 49, and the
            // assertion only checks the limit of two matches that four clusters allow.
            var random = new Random();

            for (int i = 0; i < input.GetLength(0); i++)
            {
                for (int j = 0; j < input.GetLength(0); j++)
                {
                    input[i, j] = random.Next(1, 50);
                }
            }
            WriteData(input);
            var matches = matchService.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

            input = GenerateNullArrayOfSize(4);

            foreach (var match in matches)
                SetDistanceFromToCluster(input, match.FromIndex + 1, match.ToIndex + 1, -1);

            WriteData(input);

            Assert.IsTrue(matches.Length <= 2);
        }

        private int[,] GenerateNullArrayOfSize(int i)
        {
            return InitializeArrayWith(i, 0);
        }

        /// <summary>
        /// Builds a p by p matrix with every cell set to defaultValue. GenerateNullArrayOfSize
        /// passes 0 and GenerateEmptyArrayOfSize passes int.MinValue.
        /// </summary>
        private int[,] InitializeArrayWith(int p, int defaultValue)
        {
            var input = new int[p, p];

            for (int i = 0; i < p; i++)
            {
                for (int j = 0; j < p; j++)
                {
                    input[i, j] = defaultValue;
                }
            }

            return input;
        }

        private void WriteData(int[,] input)
        {
            var builder = new StringBuilder();
            // Each row starts on a new line. The custom format "00\t" pads to two digits and
            // appends a tab, so 7 prints as 07 and -70 as -70.
            for (int i = 0; i < input.GetLength(0); i++)
            {
                builder.AppendLine();
                for (int j = 0; j < input.GetLength(1); j++)
                {
                    builder.Append(input[i, j].ToString("00\t"));
                }
            }
            builder.AppendLine();
            Logger.WriteDebug(builder.ToString());
        }


        private static void SetDistanceFromToCluster(int[,] input, int fromCluster, int toCluster, int distance)
        {
            // Cluster numbers are one-based, so cluster 1 maps to index 0. Negating turns distance
            // 20 into score -20, which outranks -70.
            input[fromCluster - 1, toCluster - 1] = -1 * distance;
        }

        private int[,] GenerateEmptyArrayOfSize(int p)
        {
            return InitializeArrayWith(p, int.MinValue);
        }
    }
}
