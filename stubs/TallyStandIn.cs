namespace StandIns
{
    public static class TallyStandIn
    {
        public static void Start(int port, string dataDir) { }
    }
}
