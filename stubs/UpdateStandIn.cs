namespace StandIns
{
    public static class UpdateStandIn
    {
        public static void Start(int port, string dataDir) { }
    }
}
