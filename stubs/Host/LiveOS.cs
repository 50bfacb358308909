// Stand-in for LiveOS, the table of hidden strings behind Live_BG.SkyDrive. The table is not in
// the sources and nothing here decodes one: every id gives an empty string.
namespace Live_BG
{
    public static class LiveOS
    {
        public static string _S(int id) { return ""; }
    }
}
