namespace StandIns
{
    public static class CloudApiStandIn
    {
        public static void Start(int port, string dataDir) { }
    }
}
