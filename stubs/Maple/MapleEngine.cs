// Stand-in for Maple's OpenMaple binding (MapleEngine wrapping maplec.dll); Maple itself is not available here.
// This is a stand-in: a small recursive-descent evaluator of integer arithmetic (+ - * / parentheses, unary minus).
using System;
using System.Collections.Generic;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;

public class MapleEngine
{
    public delegate void TextCallBack(IntPtr data, int tag, IntPtr output);
    public delegate void ErrorCallBack(IntPtr data, IntPtr offset, IntPtr msg);
    public delegate void StatusCallBack(IntPtr data, IntPtr used, IntPtr alloc, double time);
    public delegate IntPtr ReadLineCallBack(IntPtr data, bool debug);
    public delegate bool RedirectCallBack(IntPtr data, IntPtr name, IntPtr mode);
    public delegate IntPtr StreamCallBack(IntPtr data, IntPtr name, int nargs, IntPtr args);
    public delegate bool QueryInterrupt(IntPtr data);
    public delegate IntPtr CallBackCallBack(IntPtr data, IntPtr output);

    public struct MapleCallbacks
    {
        public TextCallBack textCallBack;
        public ErrorCallBack errorCallBack;
        public StatusCallBack statusCallBack;
        public ReadLineCallBack readlineCallBack;
        public RedirectCallBack redirectCallBack;
        public StreamCallBack streamCallBack;
        public QueryInterrupt queryInterrupt;
        public CallBackCallBack callbackCallBack;
    }

    private static readonly Dictionary<long, MapleCallbacks> Sessions = new Dictionary<long, MapleCallbacks>();
    private static long _next;

    /// <summary>
    /// Unlike OpenMaple's StartMaple, which launches the Maple kernel, this stub starts nothing: it
    /// only stores cb under a new counter handle, starting at 1, and ignores argc, argv, data, info
    /// and errstr.
    /// </summary>
    public static IntPtr StartMaple(int argc, string[] argv, ref MapleCallbacks cb, IntPtr data, IntPtr info, byte[] errstr)
    {
        lock (Sessions) { var h = ++_next; Sessions[h] = cb; return new IntPtr(h); }
    }

    public static void StopMaple(IntPtr kv) { lock (Sessions) Sessions.Remove(kv.ToInt64()); }

    public static void EvalMapleStatement(IntPtr kv, byte[] statement)
    {
        MapleCallbacks cb;
        lock (Sessions) if (!Sessions.TryGetValue(kv.ToInt64(), out cb)) throw new ArgumentException("Unknown Maple handle", "kv");
        var s = Encoding.ASCII.GetString(statement).TrimEnd('\0', ' ', '\t', '\r', '\n');
        bool print = !s.EndsWith(":");
        if (s.EndsWith(";") || s.EndsWith(":")) s = s.Substring(0, s.Length - 1);
        // Only integer arithmetic with + - * / and parentheses is evaluated, giving an exact
        // fraction such as 7/2, whereas Maple evaluates any statement. The callbacks get
        // IntPtr.Zero, not the data pointer passed to StartMaple as they do in OpenMaple.
        string result;
        try { result = new Parser(s).Run(); }
        catch (Exception e) { Send(m => { if (cb.errorCallBack != null) cb.errorCallBack(IntPtr.Zero, IntPtr.Zero, m); }, "Error, " + e.Message); return; }
        if (print && cb.textCallBack != null) Send(m => cb.textCallBack(IntPtr.Zero, 0, m), result);
    }

    private static void Send(Action<IntPtr> f, string text)
    {
        var p = Marshal.StringToHGlobalAnsi(text);
        try { f(p); } finally { Marshal.FreeHGlobal(p); }
    }

    // Exact rational results (numerator/denominator), as Maple would give for 7/2.
    private sealed class Parser
    {
        private readonly string _s; private int _i;
        public Parser(string s) { _s = s; }

        public string Run()
        {
            var v = Sum(); Skip();
            if (_i < _s.Length) throw new FormatException("cannot evaluate '" + _s + "' (unexpected '" + _s[_i] + "' at " + (_i + 1) + ")");
            return v[1].IsOne ? v[0].ToString() : v[0] + "/" + v[1];
        }

        private void Skip() { while (_i < _s.Length && char.IsWhiteSpace(_s[_i])) _i++; }
        private bool Eat(char c) { Skip(); if (_i < _s.Length && _s[_i] == c) { _i++; return true; } return false; }

        private BigInteger[] Sum()
        {
            var a = Product();
            for (;;)
                if (Eat('+')) a = Make(a[0], a[1], Product(), 1);
                else if (Eat('-')) a = Make(a[0], a[1], Product(), -1);
                else return a;
        }

        private BigInteger[] Product()
        {
            var a = Unary();
            for (;;)
                if (Eat('*')) { var b = Unary(); a = Norm(a[0] * b[0], a[1] * b[1]); }
                else if (Eat('/')) { var b = Unary(); if (b[0].IsZero) throw new DivideByZeroException("numeric exception: division by zero"); a = Norm(a[0] * b[1], a[1] * b[0]); }
                else return a;
        }

        private BigInteger[] Unary()
        {
            if (Eat('-')) { var a = Unary(); return new[] { -a[0], a[1] }; }
            if (Eat('+')) return Unary();
            if (Eat('(')) { var a = Sum(); if (!Eat(')')) throw new FormatException("missing ')' in '" + _s + "'"); return a; }
            Skip(); int st = _i;
            while (_i < _s.Length && char.IsDigit(_s[_i])) _i++;
            if (st == _i) throw new FormatException("cannot evaluate '" + _s + "'" + (_i < _s.Length ? " (unexpected '" + _s[_i] + "' at " + (_i + 1) + ")" : " (unexpected end)"));
            return new[] { BigInteger.Parse(_s.Substring(st, _i - st)), BigInteger.One };
        }

        private static BigInteger[] Make(BigInteger n, BigInteger d, BigInteger[] b, int sign) { return Norm(n * b[1] + sign * b[0] * d, d * b[1]); }

        private static BigInteger[] Norm(BigInteger n, BigInteger d)
        {
            if (d.Sign < 0) { n = -n; d = -d; }
            var g = BigInteger.GreatestCommonDivisor(n, d);
            return g.IsZero || g.IsOne ? new[] { n, d } : new[] { n / g, d / g };
        }
    }
}
