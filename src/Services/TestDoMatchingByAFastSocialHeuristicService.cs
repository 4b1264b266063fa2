/*
 * Unit tests for DoMatchingByAFastSocialHeuristicService.FindMatch, which receives a square int
 * matrix where cell [from, to] holds a link score and int.MinValue means no link. The helpers
 * address clusters by 1-based numbers and store distances negated, so a shorter distance gives a
 * higher score. The assertions fix that diagonal cells never yield a match, that the highest score
 * wins among competing links, and that in these cases a cluster appears in at most one returned
 * pair. Results are sorted by FromIndex before indexed assertions, and matched pairs are logged as
 * a 0/1 grid.
 */
using System;
using System.Linq;
using System.Text;
using paravili.Services;
using Microsoft.VisualStudio.TestTools.UnitTesting;
using Sebarf.Diagnostics.Interfaces;
namespace Tests.Basics.Services
{
	[TestClass()]
	public class TestDoMatchingByAFastSocialHeuristicService
	{
		[TestMethod()]
		public void TestOnlyOneValidConnectionBetweenTwoCluster()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = new int[,]{
				{int.MinValue, int.MinValue},
				{2, int.MinValue}
			};
			var result = service.FindMatch(input);
			Assert.AreEqual(result.Length, 1);
			// Only cell [1,0] is set, so the single match runs from row index 1 to column index 0;
			// indices are 0-based.
			Assert.IsTrue(result[0].FromIndex == 1 && result[0].ToIndex == 0);
		}

		[TestMethod()]
		public void TestNoOneValidConnectionBetweenTwoCluster()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = new int[,]{
				{int.MinValue, int.MinValue},
				{int.MinValue, int.MinValue}
			};
			var result = service.FindMatch(input);
			// With every cell at int.MinValue there is no usable link, and the result is an empty
			// array.
			Assert.AreEqual(result.Length, 0);
		}

		[TestMethod()]
		public void TestTwoValidConnectionDiagonalBetweenTwoCluster()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = new int[,]{
				{int.MinValue, -2},
				{-6, int.MinValue}
			};
			var result = service.FindMatch(input);
			Assert.AreEqual(result.Length, 1);
			// Both directions are set; 0->1 wins because -2 beats -6, and the reverse link is not
			// returned as a second pair.
			Assert.IsTrue(result[0].FromIndex == 0 && result[0].ToIndex == 1);
		}

		[TestMethod()]
		public void TestConnection3To1Deterministic()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = this.GenerateEmptyArrayOfSize(4);
			SetDistanceFromToCluster(input, 1, 2, 70);
			SetDistanceFromToCluster(input, 4, 2, 60);
			SetDistanceFromToCluster(input, 3, 2, 20);
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();
			Assert.AreEqual(result.Length, 1);
			// Clusters 1, 4 and 3 all link to cluster 2 with scores -70, -60 and -20; only the -20
			// link from cluster 3 survives, giving FromIndex 2 and ToIndex 1.
			Assert.IsTrue(result[0].FromIndex == 2 && result[0].ToIndex == 1);
		}

		[TestMethod()]
		public void TestConnectionSelfConnection()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = this.GenerateEmptyArrayOfSize(2);
			SetDistanceFromToCluster(input, 1, 1, 70);
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();
			// A diagonal cell alone yields no match, so a cluster is never paired with itself.
			Assert.AreEqual(result.Length, 0);
		}

		[TestMethod()]
		public void TestConnectionSelfConnectionAndAnotherOne()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = this.GenerateEmptyArrayOfSize(2);
			SetDistanceFromToCluster(input, 1, 1, 10);
			SetDistanceFromToCluster(input, 2, 1, 15);
			SetDistanceFromToCluster(input, 1, 2, 25);
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();
			Assert.AreEqual(result.Length, 1);
			// The diagonal -10 is ignored; of -15 (cluster 2 to 1) and -25 (cluster 1 to 2) the
			// higher score wins, giving 1->0.
			Assert.IsTrue(result[0].FromIndex == 1 && result[0].ToIndex == 0);
		}

		[TestMethod()]
		public void TestConnection4To1Deterministic()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = this.GenerateEmptyArrayOfSize(5);
			SetDistanceFromToCluster(input, 1, 2, 70);
			SetDistanceFromToCluster(input, 4, 2, 60);
			SetDistanceFromToCluster(input, 3, 2, 20);
			SetDistanceFromToCluster(input, 5, 2, 10);
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();
			Assert.AreEqual(result.Length, 1);
			Assert.IsTrue(result[0].FromIndex == 4 && result[0].ToIndex == 1);
		}

		[TestMethod()]
		public void TestConnection4Circle()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();

			var input = GenerateEmptyArrayOfSize(5);
			SetDistanceFromToCluster(input, 1, 2, 70);
			SetDistanceFromToCluster(input, 2, 3, 60);
			SetDistanceFromToCluster(input, 3, 4, 20);
			SetDistanceFromToCluster(input, 4, 1, 10);
			WriteData(input);
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

			input = this.GenerateNullArrayOfSize(4);
			foreach (var match in result)
				SetDistanceFromToCluster(input, match.FromIndex + 1, match.ToIndex + 1, -1);
			WriteData(input);

			Assert.AreEqual(result.Length, 2);
			Assert.IsTrue(result[1].FromIndex == 3 && result[1].ToIndex == 0);
			// From the ring 1->2->3->4->1, the pairs 2->3 (distance 60) and 4->1 (distance 10) are
			// chosen: two disjoint links covering all four clusters.
			Assert.IsTrue(result[0].FromIndex == 1 && result[0].ToIndex == 2);
		}

		[TestMethod()]
		public void TestConnectionFullMatrixOfFour()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();
			var input = new int[,]
			{
				{10, 42, 25, 22},
				{12, 47, 21, 37},
				{30, 43, 48, 7},
				{24, 9, 46, 45}
			};
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();
			Assert.AreEqual(result.Length, 2);
		}

		[TestMethod()]
		public void Test4ClustersFullyConnected()
		{
			var service = new DoMatchingByAFastSocialHeuristicService();

			var input = GenerateEmptyArrayOfSize(4);
			var random = new Random();
			for (var i = 0; i < input.GetLength(0); i++)
				for (var j = 0; j < input.GetLength(0); j++)
					input[i, j] = random.Next(1, 50);
			WriteData(input);
			var result = service.FindMatch(input).OrderBy(x => x.FromIndex).ToArray();

			input = this.GenerateNullArrayOfSize(4);
			foreach (var match in result)
				SetDistanceFromToCluster(input, match.FromIndex + 1, match.ToIndex + 1, -1);
			WriteData(input);

			// Four clusters allow at most two disjoint pairs.
			Assert.IsTrue(result.Length <= 2);
		}

		private Int32[,] GenerateNullArrayOfSize(int i)
		{
			return this.InitializeArrayWith(i, 0);
		}

		private int[,] InitializeArrayWith(int p, int defaultValue)
		{
			var input = new int[p, p];
			for (var i = 0; i < p; i++)
				for (var j = 0; j < p; j++)
					input[i, j] = defaultValue;
			return input;
		}

		private void WriteData(Int32[,] input)
		{
			// Each row starts with a newline and each value prints with at least two digits plus a
			// tab, e.g. -1 prints as "-01".
			var builder = new StringBuilder();
			for (int i = 0; i < input.GetLength(0); i++)
			{
				builder.AppendLine();
				for (int j = 0; j < input.GetLength(1); j++)
					builder.Append(input[i, j].ToString("00\t"));
			}
			builder.AppendLine();
			Logger.WriteDebug(builder.ToString());
		}

		private static void SetDistanceFromToCluster(int[,] input, int fromCluster, int toCluster, int distance)
		{
			// Distance 70 from cluster 1 to cluster 2 sets [0,1] = -70.
			input[fromCluster - 1, toCluster - 1] = -1 * distance;
		}

		private Int32[,] GenerateEmptyArrayOfSize(int p)
		{
			return this.InitializeArrayWith(p, int.MinValue);
		}
	}
}
