// Stand-in for the old Math.NET Iridium `Fn` class (MathNet.Numerics.Fn); a stand-in forwarding to MathNet.Numerics 5's Euclid.
namespace MathNet.Numerics
{
    public static class Fn
    {
        public static int Gcd(int a, int b) { return (int)Euclid.GreatestCommonDivisor(a, b); }
    }
}
