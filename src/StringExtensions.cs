namespace TileGame
{
    static class StringExtensions
    {
        // Returns the last n characters, or the whole string when it is shorter
        public static string GetLast(this string s, int n)
        {
            return (s.Length <= n) ? s : s.Substring(s.Length - n);
        }
    }
}
